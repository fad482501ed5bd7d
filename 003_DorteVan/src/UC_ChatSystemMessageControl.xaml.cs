/*
 * One system notice in the chat that can be ticked for bulk deletion. Only a notice with a MsgId
 * shows its tick box or offers the delete context menu. Each tick and untick adjusts the chat
 * screen's DeleteMessgaeCount, and an untick also clears the screen's select-all box.
 * GetMsgIdforDelete hands the id to the bulk delete only while the notice is ticked and its box is
 * shown.
 */
using DorteVan.Data;
using SeldaTra;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DorteVan
{
    /// <summary>
    /// One system notice in the conversation (member added, muted, ...). It takes part in the
    /// bulk delete like the message bubbles do.
    /// </summary>
    public partial class UC_ChatSystemMessageControl : UserControl
    {
        /// <summary>
        /// An empty MsgId keeps the notice out of selection, the context menu and deletion.
        /// </summary>
        public string MsgId { get; set; }
        private ChatScreen chatScreenObj;
        private chatContextMenu moContextMenu;

        public UC_ChatSystemMessageControl(ChatScreen chatScreen, MessageData message)
        {
            InitializeComponent();
            this.chatScreenObj = chatScreen;
        }

        /// <summary>
        /// Shows the tick box of the delete selection. Notices made here have no id and stay out.
        /// </summary>
        internal void CheckForDelete()
        {
            try
            {
                if (string.IsNullOrEmpty(MsgId))
                {
                    return;
                }
                chkDelete.Visibility = Visibility.Visible;
                // An unticked notice means not everything is selected, so the screen's select-all
                // box is cleared, with DeleteSelectAll held false only while that box changes.
                if (chkboxDelete.IsChecked == false)
                {
                    chatScreenObj.DeleteSelectAll = false;
                    chatScreenObj.chkSelectAll.IsChecked = false;
                    chatScreenObj.DeleteSelectAll = true;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_ChatSystemMessageControl CheckForDelete Ex_" + ex.Message);
            }
        }

        internal void CheckForDeleteCheck()
        {
            // Only notices whose box is shown can be ticked this way; notices without an id stay
            // unticked during select-all.
            if (chkDelete.Visibility == Visibility.Visible)
            {
                chkboxDelete.IsChecked = true;
            }
        }

        internal void CheckForDeleteUncheck()
        {
            if (chkDelete.Visibility == Visibility.Visible)
            {
                chkboxDelete.IsChecked = false;
            }
        }

        internal string GetMsgIdforDelete()
        {
            // Returns an empty string unless the notice is both ticked and showing its box, so
            // unselected notices add nothing to the delete.
            return chkboxDelete.IsChecked == true && chkDelete.Visibility == Visibility.Visible ? MsgId : string.Empty;
        }

        public void deleteMessage()
        {
            if (chatScreenObj != null && !string.IsNullOrEmpty(MsgId))
            {
                chatScreenObj.DeleteMessage(MsgId, this);
            }
        }

        private void chkboxDelete_Checked(object sender, RoutedEventArgs e)
        {
            // Every tick adds one to the screen's count of messages selected for deletion.
            chatScreenObj.DeleteMessgaeCount++;
        }

        private void chkboxDelete_Unchecked(object sender, RoutedEventArgs e)
        {
            // The count is only lowered while it is above zero, so it never goes negative.
            // Clearing any tick also clears select-all.
            if (chatScreenObj.DeleteMessgaeCount > 0)
            {
                chatScreenObj.DeleteMessgaeCount--;
                chatScreenObj.DeleteSelectAll = false;
                chatScreenObj.chkSelectAll.IsChecked = false;
                chatScreenObj.DeleteSelectAll = true;
            }
        }

        /// <summary>
        /// Offers "Delete Message" unless a leave confirmation is pending or the notice is ticked.
        /// </summary>
        private void UserControl_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // A pending leave confirmation, a ticked notice, a missing id or a missing screen
                // removes any open menu instead of showing one.
                if (chatScreenObj == null || chatScreenObj.leaveConfirmation || chkboxDelete.IsChecked == true || string.IsNullOrEmpty(MsgId))
                {
                    if (moContextMenu != null)
                    {
                        moContextMenu.DeleteContextMenu(this);
                        moContextMenu = null;
                    }
                    return;
                }
                if (moContextMenu == null)
                {
                    // The menu object is created on the first right click and reused on later
                    // clicks until it is removed.
                    moContextMenu = new chatContextMenu();
                }
                moContextMenu.CreateContextMenu(this);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_ChatSystemMessageControl UserControl_MouseRightButtonUp Ex_" + ex.Message);
            }
        }
    }
}
