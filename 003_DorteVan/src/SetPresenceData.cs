/*
 * Shows a chat partner's presence on a ChatScreen. SetPresenceImage maps a status string to one of
 * five private helpers. Each helper sets the status icon on the screen and on its tab header, the
 * banner colours and the banner text. The banner text each helper writes also records the last
 * status shown: SetPresenceImage compares it with the text it would write to decide whether the
 * presence really changed. After the branch it updates the 'Active' line from strActiveAt, stops
 * the hide timer that OnlinePresence starts, and shows the banner only for a real change.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;


using System.Windows.Ink;
using DorteVan.Data;
using System.Runtime.ConstrainedExecution;
using System.Windows.Threading;
using Newtonsoft.Json;
using SeldaTra;
using System.Security.Cryptography;
using System.Web;

namespace DorteVan
{
    /// <summary>
    /// All state it uses lives on the ChatScreen passed to the constructor; the class keeps nothing
    /// else between calls.
    /// </summary>
    public class SetPresenceData
    {
        /// <summary>
        /// Target screen; when null, SetPresenceImage returns without doing anything, and the
        /// private helpers are only reached after that check.
        /// </summary>
        ChatScreen chatScreen;

        public SetPresenceData(ChatScreen chatScreen)
        {
            this.chatScreen = chatScreen;
        }

        /// <summary>
        /// For setting presence image
        /// </summary>
        /// <param name="pstatusText">user status</param>
        /// <param name="puserName">username of presence updated user</param>
        /// <param name="showPresencePopup">showPresencePopup</param>
        /// <param name="strActiveAt">strActiveAt</param>
        /// <param name="strPresenceString">strPresenceString</param>
        internal void SetPresenceImage(string pstatusText, string puserName, bool showPresencePopup, string strActiveAt, string strPresenceString)
        {
            // Any failure is caught below and only logged, which can leave the screen half
            // updated. This includes a null pstatusText or puserName, or touching the WPF controls
            // from a thread other than the screen's.
            try
            {
                if (chatScreen != null)
                {
                    // The name is unescaped first, so a value such as 'a%20b' appears as 'a b' in
                    // every banner text built below.
                    string userName = SeldaTra.Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(puserName));
                    // Starts true and is cleared by any branch that finds the banner already
                    // showing that branch's text.
                    bool IsPresenceChnged = true;
                    // Matching is case-insensitive through ToLower, so 'ONLINE' and 'online' both
                    // take this branch; a string matching none of the four names falls to the
                    // offline branch.
                    if (pstatusText.ToLower() == "Online".ToLower())
                    {
                        // The banner must equal exactly what OnlinePresence writes; if the two
                        // strings drift apart, every Online update counts as a change.
                        if (chatScreen.txtStatusMessage.Text != string.Format("{0} is now 'Online'", userName))
                            OnlinePresence(userName);
                        else
                        {
                            IsPresenceChnged = false;
                        }
                        // Online ignores strActiveAt and formats an empty time, and leaves this
                        // line's Tag and Visibility as they were.
                        chatScreen.txtChatUserActiveAt.Text = string.Format("Active {0}", SeldaTra.Helper.formatMessegeTime(""));
                    }
                    else if (pstatusText.ToLower() == "Online On Mobile".ToLower())
                    {
                        // MobilePresence always returns false, so even a first switch to mobile
                        // never stops the hide timer or shows the banner in the block below.
                        if (chatScreen.txtStatusMessage.Text != string.Format("{0} is presently 'Online On Mobile'. Any messages sent by you will be sent over the mobile notification channel. We will deliver your messages again when {1} comes online.", userName, userName))
                            IsPresenceChnged = MobilePresence(IsPresenceChnged, userName);
                        else
                        {

                            IsPresenceChnged = false;
                            // A repeated mobile update clears and hides the banner, running
                            // synchronously on the screen's dispatcher. Since the text is then
                            // empty, the next mobile update counts as new again, so successive
                            // mobile updates alternate between writing the mobile text and
                            // clearing it.
                            chatScreen.Dispatcher.Invoke(() =>
                            {
                                try
                                {
                                    chatScreen.txtStatusMessage.Text = string.Empty;
                                    chatScreen.gridStatusMessage.Visibility = Visibility.Collapsed;
                                }
                                catch (Exception ex)
                                {
                                    Helper.WriteToLogFile("SetPresenceData.cs  SetPresenceImage Ex_" + ex.Message, LoggingLevel.Error, null, false);
                                }
                            });
                        }
                        // The raw strActiveAt is kept in Tag next to the formatted text; the
                        // Online branch does not refresh this Tag.
                        chatScreen.txtChatUserActiveAt.Tag = strActiveAt;
                        chatScreen.txtChatUserActiveAt.Text = string.Format("Active {0}", SeldaTra.Helper.formatMessegeTime(strActiveAt));
                        chatScreen.txtChatUserActiveAt.Visibility = Visibility.Visible;
                    }
                    else if (pstatusText.ToLower() == "Busy".ToLower())
                    {
                        if (chatScreen.txtStatusMessage.Text != string.Format("{0} has changed presence to 'Busy'. Any message sent by you will be delivered, however {1} may not respond right away.", userName, userName))
                            BusyPresence(userName);
                        else
                        {
                            IsPresenceChnged = false;
                        }
                        chatScreen.txtChatUserActiveAt.Tag = strActiveAt;
                        // Unlike the Idle, mobile and dated offline branches, Busy does not make
                        // this line visible, so it keeps whatever visibility it had.
                        chatScreen.txtChatUserActiveAt.Text = string.Format("Active {0}", SeldaTra.Helper.formatMessegeTime(strActiveAt));
                    }
                    else if (pstatusText.ToLower() == "Idle".ToLower())
                    {
                        if (chatScreen.txtStatusMessage.Text != string.Format("{0}'s computer seems to be 'Idle' and may not be able to respond right away to your messages.", userName))
                            IdlePresence(userName);
                        else
                        {
                            IsPresenceChnged = false;
                        }
                        chatScreen.txtChatUserActiveAt.Tag = strActiveAt;
                        chatScreen.txtChatUserActiveAt.Text = string.Format("Active {0}", SeldaTra.Helper.formatMessegeTime(strActiveAt));
                        chatScreen.txtChatUserActiveAt.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        // Any unrecognised status, not only 'Offline', lands here and shows the
                        // offline text.
                        if (chatScreen.txtStatusMessage.Text != string.Format("{0} is currently 'Offline' and can not receive IM. Messages sent by you now will be delivered when {1} comes back online.", userName, userName))
                            OfflinePresence(userName);
                        else
                        {
                            IsPresenceChnged = false;
                        }
                        chatScreen.txtChatUserActiveAt.Tag = strActiveAt;
                        // An empty value or '0' hides the 'Active' line, so no time is formatted
                        // for them.
                        if (string.IsNullOrEmpty(strActiveAt) || strActiveAt == "0")
                        {
                            chatScreen.txtChatUserActiveAt.Visibility = Visibility.Collapsed;
                        }
                        else
                        {
                            chatScreen.txtChatUserActiveAt.Visibility = Visibility.Visible;
                            chatScreen.txtChatUserActiveAt.Text = string.Format("Active {0}", SeldaTra.Helper.formatMessegeTime(strActiveAt));
                        }
                    }
                    if (IsPresenceChnged)
                    {
                        // OnlinePresence starts this timer; a real change to any other status
                        // stops it so it does not keep running under the new banner.
                        if (pstatusText.ToLower() != "Online".ToLower() && chatScreen.ChatStatusMessageGridHideTimer.IsEnabled)
                            chatScreen.ChatStatusMessageGridHideTimer.Stop();
                        // The banner is made visible only for a real change and only when the
                        // caller asks; otherwise its visibility is left as it was.
                        if (showPresencePopup)
                            chatScreen.gridStatusMessage.Visibility = Visibility.Visible;
                    }
                    // Runs after every branch, so an empty strPresenceString hides the 'Active'
                    // line even where a branch just made it visible.
                    if (string.IsNullOrEmpty(strPresenceString))
                    {
                        chatScreen.txtChatUserActiveAt.Visibility = Visibility.Collapsed;
                    }
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("SetPresenceData.cs SetPresenceImage ::" + ex.Message + " :: " + ex.StackTrace, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// For Offline Presence
        /// </summary>
        private void OfflinePresence(string userName)
        {
            chatScreen.imgStatus.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/chat_offline.png"));
            TabItem parentTabItem = chatScreen.Parent as TabItem;
            // Only this helper skips the tab icon when the conversation's userID is '#NEW#'; the
            // other four update it for any non-null conversation.
            if (parentTabItem != null && chatScreen.conversation != null && chatScreen.conversation.userID != "#NEW#")
            {
                TabScreenHeader puTabscreen = parentTabItem.Header as TabScreenHeader;
                if (puTabscreen != null)
                {
                    puTabscreen.imgStatus.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/chat_offline.png"));
                }
            }
            // FindResource throws when the key is not found in the screen's resource scope; that
            // stops the remaining assignments and ends in SetPresenceImage's catch.
            chatScreen.imgStatus.Style = (Style)chatScreen.FindResource("Image14StyleHighQuality");
            // SetPresenceImage compares the banner against this exact text in its offline branch,
            // so the two strings must stay identical.
            chatScreen.txtStatusMessage.Text = String.Format("{0} is currently 'Offline' and can not receive IM. Messages sent by you now will be delivered when {1} comes back online.", userName, userName);
            chatScreen.imgstausgridMessage.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/chat_offline.png"));
            chatScreen.imgstausgridMessage.Style = (Style)chatScreen.FindResource("Image14StyleHighQuality");
            chatScreen.gridStatusMessage.Background = (SolidColorBrush)chatScreen.FindResource("OfflineGridColor");
            chatScreen.gridStatusMessage.BorderBrush = (SolidColorBrush)chatScreen.FindResource("OfflineBorderColor");
        }

        /// <summary>
        /// For Idle Presence
        /// </summary>
        private void IdlePresence(string userName)
        {
            chatScreen.imgStatus.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/chat_idle.png"));
            TabItem parentTabItem = chatScreen.Parent as TabItem;
            // The tab icon changes only when the screen's direct parent is a TabItem whose Header
            // is a TabScreenHeader; otherwise only the icons inside the screen change.
            if (parentTabItem != null && chatScreen.conversation != null)
            {
                TabScreenHeader puTabscreen = parentTabItem.Header as TabScreenHeader;
                if (puTabscreen != null)
                {
                    puTabscreen.imgStatus.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/chat_idle.png"));
                }
            }
            chatScreen.imgStatus.Style = (Style)chatScreen.FindResource("Image14StyleHighQuality");
            // Must match the Idle comparison in SetPresenceImage character for character.
            chatScreen.txtStatusMessage.Text = String.Format("{0}'s computer seems to be 'Idle' and may not be able to respond right away to your messages.", userName);
            chatScreen.imgstausgridMessage.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/chat_idle.png"));
            chatScreen.imgstausgridMessage.Style = (Style)chatScreen.FindResource("Image14StyleHighQuality");
            chatScreen.gridStatusMessage.Background = (SolidColorBrush)chatScreen.FindResource("IdleGridColor");
            chatScreen.gridStatusMessage.BorderBrush = (SolidColorBrush)chatScreen.FindResource("IdleBorderColor");
        }

        /// <summary>
        /// For Busy Presence
        /// </summary>
        private void BusyPresence(string userName)
        {
            chatScreen.imgStatus.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/chat_busy.png"));
            TabItem parentTabItem = chatScreen.Parent as TabItem;
            if (parentTabItem != null && chatScreen.conversation != null)
            {
                TabScreenHeader puTabscreen = parentTabItem.Header as TabScreenHeader;
                if (puTabscreen != null)
                {
                    puTabscreen.imgStatus.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/chat_busy.png"));
                }
            }
            chatScreen.imgStatus.Style = (Style)chatScreen.FindResource("Image14StyleHighQuality");
            // Must match the Busy comparison in SetPresenceImage character for character.
            chatScreen.txtStatusMessage.Text = String.Format("{0} has changed presence to 'Busy'. Any message sent by you will be delivered, however {1} may not respond right away.", userName, userName);
            chatScreen.imgstausgridMessage.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/chat_busy.png"));
            chatScreen.imgstausgridMessage.Style = (Style)chatScreen.FindResource("Image14StyleHighQuality");
            chatScreen.gridStatusMessage.Background = (SolidColorBrush)chatScreen.FindResource("BusyGridColor");
            chatScreen.gridStatusMessage.BorderBrush = (SolidColorBrush)chatScreen.FindResource("BusyBorderColor");
        }

        /// <summary>
        /// For Mobile Presence
        /// </summary>
        private bool MobilePresence(bool IsPresenceChnged, string userName)
        {
            chatScreen.imgStatus.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/chat_mobile.png"));
            TabItem parentTabItem = chatScreen.Parent as TabItem;
            if (parentTabItem != null && chatScreen.conversation != null)
            {
                TabScreenHeader puTabscreen = parentTabItem.Header as TabScreenHeader;
                if (puTabscreen != null)
                {
                    puTabscreen.imgStatus.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/chat_mobile.png"));
                }
            }
            chatScreen.imgStatus.Style = (Style)chatScreen.FindResource("Image14StyleHighQuality");
            chatScreen.txtStatusMessage.Text = String.Format("{0} is presently 'Online On Mobile'. Any messages sent by you will be sent over the mobile notification channel. We will deliver your messages again when {1} comes online.", userName, userName);
            chatScreen.imgstausgridMessage.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/chat_mobile.png"));
            chatScreen.imgstausgridMessage.Style = (Style)chatScreen.FindResource("Image14StyleHighQuality");
            // Mobile reuses the offline banner colours; only the icon and text differ from the
            // offline look.
            chatScreen.gridStatusMessage.Background = (SolidColorBrush)chatScreen.FindResource("OfflineGridColor");
            chatScreen.gridStatusMessage.BorderBrush = (SolidColorBrush)chatScreen.FindResource("OfflineBorderColor");
            // Returns false whatever was passed in; the assignment only changes the local
            // parameter.
            return IsPresenceChnged = false;
        }

        /// <summary>
        /// For Online Presence
        /// </summary>
        private void OnlinePresence(string userName)
        {
            chatScreen.imgStatus.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/chat_online.png"));
            chatScreen.imgStatus.Style = (Style)chatScreen.FindResource("Image14StyleHighQuality");
            TabItem parentTabItem = chatScreen.Parent as TabItem;
            if (parentTabItem != null && chatScreen.conversation != null)
            {
                TabScreenHeader puTabscreen = parentTabItem.Header as TabScreenHeader;
                if (puTabscreen != null)
                {
                    puTabscreen.imgStatus.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/chat_online.png"));
                }
            }
            chatScreen.gridStatusMessage.Background = (SolidColorBrush)chatScreen.FindResource("OnlineGridColor");
            chatScreen.gridStatusMessage.BorderBrush = (SolidColorBrush)chatScreen.FindResource("OnlineBorderColor");
            chatScreen.txtStatusMessage.Text = String.Format("{0} is now 'Online'", userName);
            // Started on every Online change; SetPresenceImage stops it when a later real change
            // brings a non-online status.
            chatScreen.ChatStatusMessageGridHideTimer.Start();
            chatScreen.imgstausgridMessage.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/chat_online.png"));
            chatScreen.imgstausgridMessage.Style = (Style)chatScreen.FindResource("Image14StyleHighQuality");
        }
    }
}
