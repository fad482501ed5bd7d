/*
 * Runs the search bar of a chat screen, both inside the loaded messages and on the website.
 * Opening the bar hides the header and fills txtSearch with a gray "Search" placeholder.
 * Cancelling restores the header, empties the text and clears any highlights. On each key release
 * the typed text is split on spaces, and each word is matched against whole words in the text
 * boxes of every send and receive control in ChatListBox. Matches get a gray background, and the
 * list scrolls to the first item with a match. The shared searchExecuted flag records that
 * highlights exist, so the next key release or a cancel knows to clear them first.
 */
namespace DorteVan.WPFWindow.ChatScreen_SubHelper
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using SeldaTra;
    public class ChatScreen_Search
    {
        /// <summary>
        /// Owner of txtSearch, ChatListBox, the grids and the searchExecuted flag; every handler
        /// does nothing while it is null.
        /// </summary>
        private ChatScreen chatScreen;
        public ChatScreen_Search(ChatScreen chatScreen)
        {
            this.chatScreen = chatScreen;
        }
        /// <summary>
        /// Opens the site's chat-history page in the system's default handler for the URL, adding
        /// the search text as q only when there is a real query.
        /// </summary>
        internal void btnSearchOnWeb_Click()
        {

            try
            {
                if (this.chatScreen != null)
                {
                    // Only a loggedInState of 1 opens the browser; any other value calls
                    // launchFenroDorClientApplication instead.
                    if (Constants.loggedInState == 1)
                    {
                        string site_url = this.chatScreen.MainFrameControl.CurrentSite.URL;
                        if (!site_url.StartsWith("http"))
                        {
                            site_url = "https://" + site_url;
                        }
                        string URL = string.Empty;
                        // The bar opens with the placeholder "Search", which is not empty. While
                        // it is still shown, it is treated as no query.
                        string qString = this.chatScreen.txtSearch.Text;
                        // Foreground is compared by reference, which matches because
                        // gridSearchButton_MouseLeftButtonDown assigns this same Brushes.Gray
                        // object.
                        if (qString == "Search" && this.chatScreen.txtSearch.Foreground == Brushes.Gray)
                        {
                            qString = string.Empty;
                        }
                        // A "chat" conversation uses the user's ID under /oc/users, and a
                        // "groupchat" uses the conversation ID under /oc/teams; any other type
                        // leaves URL empty.
                        if (this.chatScreen.conversation.type == "chat")
                        {
                            if (string.IsNullOrEmpty(qString))
                            {
                                URL = string.Format("{0}/oc/users/{1}/chat_history?request_token={2}", site_url, this.chatScreen.conversation.userID, Constants.SESSION_ID);
                            }
                            else
                            {
                                // The query is escaped with Uri.EscapeDataString, so "a b&c" is
                                // sent as "a%20b%26c" and cannot break the query string.
                                URL = string.Format("{0}/oc/users/{1}/chat_history?q={2}&request_token={3}", site_url, this.chatScreen.conversation.userID, Uri.EscapeDataString(qString), Constants.SESSION_ID);
                            }
                        }
                        else if (this.chatScreen.conversation.type == "groupchat")
                        {
                            if (string.IsNullOrEmpty(qString))
                            {
                                URL = string.Format("{0}/oc/teams/{1}/chat_history?request_token={2}", site_url, this.chatScreen.conversation.id, Constants.SESSION_ID);
                            }
                            else
                            {
                                URL = string.Format("{0}/oc/teams/{1}/chat_history?q={2}&request_token={3}", site_url, this.chatScreen.conversation.id, Uri.EscapeDataString(qString), Constants.SESSION_ID);
                            }
                        }
                        ProcessStartInfo sInfo = new ProcessStartInfo
                        {
                            FileName = URL
                        };
                        // A failed launch is caught and logged here under its own tag, so it never
                        // reaches the outer handler.
                        try
                        {
                            Process.Start(sInfo);
                        }
                        catch (Exception ex_1)
                        {
                            Helper.WriteToLogFile("btnSearchOnWeb_Click ex_1::" + ex_1.Message, LoggingLevel.Error);
                        }
                    }
                    else
                    {
                        Helper.launchFenroDorClientApplication();
                    }
                }
            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("ChatScreen_Search.cs  btnSearchOnWeb_Click Ex_" + Ex.Message.ToString(), LoggingLevel.Error);
            }
        }
        /// <summary>
        /// Re-runs the whole search on each key release: old highlights are cleared and the flag
        /// reset before any new match is applied. For example, "hello world" makes two passes over
        /// all items, one for "hello" and one for "world". Because Scrolled is carried across every
        /// word and item, only the first match found scrolls the list. Words are the outer loop, so
        /// that first match belongs to the earliest word that matches anywhere.
        /// </summary>
        internal void txtSearch_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                if (this.chatScreen != null)
                {
                    string stringToSearch = this.chatScreen.txtSearch.Text;
                    if (this.chatScreen.searchExecuted)
                        this.chatScreen.clearSearchBackgroundProperty();
                    this.chatScreen.searchExecuted = false;
                    bool Scrolled = false;
                    // Empty text only clears the old highlights. Double spaces produce empty
                    // words, which SetBackground skips through its length check.
                    if (stringToSearch != string.Empty)
                    {
                        foreach (var word in stringToSearch.Split(' '))
                        {
                            foreach (var item in this.chatScreen.ChatListBox.Items)
                            {
                                // Both checks run on every item; each one ignores items of the
                                // other control type and returns Scrolled unchanged.
                                Scrolled = CheckReceiveControl(item, word, Scrolled);
                                Scrolled = CheckSendControl(item, word, Scrolled);
                            }
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("ChatScreen_Search.cs  txtSearch_PreviewKeyUp Ex_" + Ex.Message.ToString(), LoggingLevel.Error);
            }
        }
        /// <summary>
        /// Searches up to three rich text boxes of a sent message (text, file and image captions),
        /// skipping any that are null, and passes the scroll state through each.
        /// </summary>
        private bool CheckSendControl(object item, string stringToSearch, bool Scrolled)
        {
            try
            {
                RichTextBox rtb = null;
                if (item is UC_ChatSendMessageControl)
                {
                    UC_ChatSendMessageControl sendMsgControl = item as UC_ChatSendMessageControl;
                    rtb = sendMsgControl.txtSendBlock;
                    if (rtb != null)
                        Scrolled = SetBackground(rtb, stringToSearch, Scrolled, item);
                    rtb = sendMsgControl.txtSendBlock_File;
                    if (rtb != null)
                        Scrolled = SetBackground(rtb, stringToSearch, Scrolled, item);
                    rtb = sendMsgControl.txtSendBlock_Img;
                    if (rtb != null)
                        Scrolled = SetBackground(rtb, stringToSearch, Scrolled, item);
                }
            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("ChatScreen_Search.cs  CheckSendControl Ex_" + Ex.Message.ToString(), LoggingLevel.Error);
            }
            return Scrolled;
        }
        /// <summary>
        /// Mirror of CheckSendControl for received messages, starting with txtReceiveBlock instead
        /// of txtSendBlock.
        /// </summary>
        private bool CheckReceiveControl(object item, string stringToSearch, bool Scrolled)
        {
            try
            {
                RichTextBox rtb = null;
                if (item is UC_ChatReceiveMessageControl)
                {
                    UC_ChatReceiveMessageControl receiveMsgControl = item as UC_ChatReceiveMessageControl;
                    rtb = receiveMsgControl.txtReceiveBlock;
                    if (rtb != null)
                        Scrolled = SetBackground(rtb, stringToSearch, Scrolled, item);
                    rtb = receiveMsgControl.txtSendBlock_File;
                    if (rtb != null)
                        Scrolled = SetBackground(rtb, stringToSearch, Scrolled, item);
                    rtb = receiveMsgControl.txtSendBlock_Img;
                    if (rtb != null)
                        Scrolled = SetBackground(rtb, stringToSearch, Scrolled, item);
                }
            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("ChatScreen_Search.cs  CheckReceiveControl Ex_" + Ex.Message.ToString(), LoggingLevel.Error);
            }
            return Scrolled;
        }
        /// <summary>
        /// Matches whole word ranges from ChatScreen.GetAllWordRanges, ignoring case, so "Hello"
        /// matches "hello" but "hell" does not match "hello". Each match is shaded gray and sets
        /// searchExecuted. The first match scrolls to its item and returns true, so later calls do
        /// not scroll again.
        /// </summary>
        private bool SetBackground(RichTextBox rtb, string stringToSearch, bool Scrolled, object item)
        {
            try
            {
                if (stringToSearch.Length > 0)
                {
                    IEnumerable<TextRange> wordRanges = ChatScreen.GetAllWordRanges(rtb.Document);
                    foreach (TextRange wordRange in wordRanges)
                    {
                        if (wordRange.Text.ToLower() == stringToSearch.ToLower())
                        {
                            this.chatScreen.searchExecuted = true;
                            wordRange.ApplyPropertyValue(TextElement.BackgroundProperty, Brushes.Gray);
                            if (Scrolled == false)
                            {
                                this.chatScreen.ScrollToItem(item);
                                Scrolled = true;
                            }
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("ChatScreen_Search.cs  SetBackground Ex_" + Ex.Message.ToString(), LoggingLevel.Error);
            }
            return Scrolled;
        }
        /// <summary>
        /// Shows the bar with the gray placeholder that btnSearchOnWeb_Click and the user later
        /// tell apart from real text. SelectionLength is set after Focus so that no placeholder
        /// text is left selected.
        /// </summary>
        internal void gridSearchButton_MouseLeftButtonDown()
        {
            try
            {
                if (this.chatScreen != null)
                {
                    this.chatScreen.gridSearch.Visibility = Visibility.Visible;
                    this.chatScreen.gridHeader.Visibility = Visibility.Collapsed;
                    this.chatScreen.gridSearch.IsEnabled = true;
                    this.chatScreen.txtSearch.Text = "Search";
                    this.chatScreen.txtSearch.Foreground = Brushes.Gray;
                    this.chatScreen.txtSearch.Focus();
                    this.chatScreen.txtSearch.SelectionLength = 0;
                }
            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("ChatScreen_Search.cs  gridSearchButton_MouseLeftButtonDown Ex_" + Ex.Message.ToString(), LoggingLevel.Error);
            }
        }
        /// <summary>
        /// e may be null, so this can also be called from code. When present, it is marked handled
        /// so the click goes no further.
        /// </summary>
        internal void imgCancelSearch_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (this.chatScreen != null)
                {
                    this.chatScreen.gridSearch.Visibility = Visibility.Collapsed;
                    this.chatScreen.gridHeader.Visibility = Visibility.Visible;
                    this.chatScreen.gridSearch.IsEnabled = false;
                    this.chatScreen.txtSearch.Text = "";
                    this.chatScreen.txtSearch.Text = string.Empty;
                    // Highlights are cleared only when a search actually applied some.
                    if (this.chatScreen.searchExecuted)
                    {
                        this.chatScreen.searchExecuted = false;
                        this.chatScreen.clearSearchBackgroundProperty();
                    }
                    if (e != null)
                    {
                        e.Handled = true;
                    }
                }
            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("ChatScreen_Search.cs  imgCancelSearch_MouseLeftButtonDown Ex_" + Ex.Message.ToString(), LoggingLevel.Error);
            }
        }
    }
}
