/*
 * Renders one message the current user sent as a WPF chat bubble, with text, file, image or video,
 * GIF and huddle-link layouts all held in the same control. The data comes from the MessageData
 * passed to the main constructor and from the ChatScreen stored in chatScreenObj after
 * construction; most handlers dereference that ChatScreen, so it must be assigned before the user
 * interacts. Context-menu clicks turn into ChatScreen download, delete and attachment-URL calls,
 * and CheckBox_Client chooses between a direct download and GetAttachmentURL. Multi-select
 * deletion runs through chkDelete: its Checked and Unchecked handlers keep ChatScreen's
 * DeleteMessgaeCount in step, and GetMsgIdforDelete later reads back the id to delete. GIFs are
 * fetched through the static GifDownloader event, and videos through a lazily created
 * SendChatMessageVideoPlayHelper, with PlayVideo and the media handlers switching player and
 * placeholder visibility.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Hardcodet.Wpf.TaskbarNotification;
using DorteVan.Data;
using DorteVan.HelperClasses;
using SeldaTra;
using MessageBox = System.Windows.Forms.MessageBox;
using MenuItem = System.Windows.Controls.MenuItem;

namespace DorteVan
{
    public partial class UC_ChatSendMessageControl : UserControl, IDisposable
    {
        /// <summary>
        /// Bubbling routed event raised by UIElement_OnMouseDown, so an ancestor element can react
        /// to a request for this message's acknowledgement report without holding a reference to
        /// the bubble.
        /// </summary>
        public static readonly RoutedEvent AcknowledgementReportRequestEvent =
         EventManager.RegisterRoutedEvent("AcknowledgementReportRequest", RoutingStrategy.Bubble,
         typeof(RoutedEventHandler), typeof(UC_ChatSendMessageControl));

        public string MsgId { get; set; }

        public int AcknowlegedCount { get; set; }
        private string _totalAcknowleged;
        /// <summary>
        /// Context menu helper. The main constructor leaves it null and DeleteMessageSettings
        /// creates it on demand, while several right-click paths remove the menu and drop the
        /// reference again.
        /// </summary>
        public chatContextMenu moContextMenu;
        /// <summary>
        /// The message this bubble shows. Only the parameterized constructor sets it, and Dispose
        /// clears it, after which handlers that read it throw into their catch blocks.
        /// </summary>
        public MessageData Sentmessage;
        /// <summary>
        /// Owning chat screen, assigned from outside after construction. Nearly every handler goes
        /// through it for downloads, deletes, settings and sizing.
        /// </summary>
        public ChatScreen chatScreenObj;
        /// <summary>
        /// Emoji count in the message text. UserControl_SizeChanged widens the document page by 18
        /// units for each emoji.
        /// </summary>
        public int emojiCount;
        /// <summary>
        /// Copied from SetImage's argument, so that UpdateGifThumb, which runs later from the
        /// download callback, knows whether to start playback at once.
        /// </summary>
        private bool AutoplayGif;
        /// <summary>
        /// Created on the first play request and reused for every later one.
        /// </summary>
        private SendChatMessageVideoPlayHelper videoPlayHelper;
        /// <summary>
        /// Created on the first text change only. Later TextChanged events find it non-null and
        /// schedule no new pass.
        /// </summary>
        private DispatcherTimer _timer;
        public bool isVideoConverted = true;

        /// <summary>
        /// CLR wrapper that lets code and XAML attach handlers to the routed event with += and -=.
        /// </summary>
        public event RoutedEventHandler AcknowledgementReportRequest
        {
            add { AddHandler(AcknowledgementReportRequestEvent, value); }
            remove { RemoveHandler(AcknowledgementReportRequestEvent, value); }
        }
        /// <summary>
        /// Builds a bubble without message data. IntiUI is skipped, so the acknowledgement panel
        /// and delete notices keep their XAML defaults, and a context menu helper is created up
        /// front.
        /// </summary>
        public UC_ChatSendMessageControl()
        {
            InitializeComponent();
            // Runs right after InitializeComponent, because refreshResourceBundleUI needs the
            // named bubble elements to exist.
            refreshResourceBundleUI();
            moContextMenu = new chatContextMenu();
            // The checkbox handlers keep ChatScreen's delete count equal to the number of ticked
            // bubbles.
            chkDelete.Unchecked += chkDelete_Unchecked;
            chkDelete.Checked += chkDelete_Checked;
        }
        /// <summary>
        /// Main constructor. It stores the message and adapts the acknowledgement and auto-delete
        /// UI to it. The context menu helper stays null until the first right-click.
        /// </summary>
        public UC_ChatSendMessageControl(MessageData Sentmessage)
        {
            InitializeComponent();
            refreshResourceBundleUI();
            // Must be set before IntiUI, which reads is_ack_required, ack_type, type and
            // is_team_chat from it.
            this.Sentmessage = Sentmessage;
            IntiUI();
            chkDelete.Unchecked += chkDelete_Unchecked;
            chkDelete.Checked += chkDelete_Checked;
        }
        /// <summary>
        /// Returns true only when the account document has storage_location BOX and
        /// user_logged_into_box TRUE, both compared after upper-casing. A missing document gives
        /// false, and any exception, such as a null field reaching ToUpper, is logged and also
        /// gives false. Callers treat true as "fetch through GetAttachmentURL" rather than
        /// DownloadChatFiles.
        /// </summary>
        private bool CheckBox_Client()
        {
            try
            {
                AccountConfiguration objAC = new AccountConfiguration(false);
                if (objAC != null)
                {
                    AccountDocument reqDoc = objAC.GetDocumentDetails();
                    if (reqDoc != null)
                    {
                        // Both values are upper-cased first, so for example box and true also
                        // match.
                        if (reqDoc.storage_location.ToUpper() == "BOX" && reqDoc.user_logged_into_box.ToUpper() == "TRUE")
                        {
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SendChatMessageControl CheckBox_Client" + ex.Message);

            }
            return false;
        }

        /// <summary>
        /// Sets the acknowledgement panel and the auto-delete notices from the message. The panel
        /// starts collapsed. ack_type T shows the light acknowledgement icon and hides the text
        /// delete notice. ack_type D shows the timer icon and the delete notices for the text,
        /// share and file layouts. A null or other ack_type leaves the XAML state as it is.
        /// </summary>
        private void IntiUI()
        {
            try
            {
                PnlAcknowledgement.Visibility = Visibility.Collapsed;
                string is_ack_required = Sentmessage.is_ack_required;
                // true.ToString() yields True, so together with the ignore-case comparison this
                // accepts Y, y, true and TRUE. A null value skips the check and the panel stays
                // hidden.
                if (is_ack_required != null && (is_ack_required.ToUpper() == "Y" ||
                                               string.Equals(is_ack_required, true.ToString(),
                                                   StringComparison.CurrentCultureIgnoreCase)))
                {
                    PnlAcknowledgement.Visibility = Visibility.Visible;
                }

                if (Sentmessage.ack_type != null)
                {
                    if (Sentmessage.ack_type.ToUpper() == "T")
                    {
                        stackStrDelete.Visibility = Visibility.Collapsed;
                        ImgAcknowledgement.Source = new BitmapImage(new Uri(
               "pack://application:,,,/Resources/UserControl/ChatAcknowledgementLight.png",
               UriKind.Absolute));
                    }
                    else if (Sentmessage.ack_type.ToUpper() == "D")
                    {
                        stackStrDelete.Visibility = Visibility.Visible;
                        ImgAcknowledgement.Source = new BitmapImage(new Uri(
               "pack://application:,,,/Resources/UserControl/timerBlack.png",
               UriKind.Absolute));
                        stackStrShareDelete.Visibility = Visibility.Visible;
                        stackStrFile.Visibility = Visibility.Visible;
                    }
                }
                // For a one-to-one chat (type chat, or is_team_chat N), all three notices get
                // wording about the recipient reading the message. Other conversations keep the
                // XAML text.
                if (Sentmessage.type == "chat" || Sentmessage.is_team_chat == "N")
                {
                    txtDeleteMsg.Text = "This message will auto delete when the recipient has read it.";
                    _txtDeleteMsg.Text = "This message will auto delete when the recipient has read it.";
                    txtDeleteFileMsg.Text = "This message will auto delete when the recipient has read it.";
                }

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("IntiUI() Ex_1::" + ex.Message);
            }
        }


        /// <summary>
        /// The send time is shown only while the pointer is over the bubble.
        /// </summary>
        private void SendMessageGrid_MouseEnter(object sender, MouseEventArgs e)
        {
            txtchatSendTime.Visibility = Visibility.Visible;
        }

        private void SendMessageGrid_MouseLeave(object sender, MouseEventArgs e)
        {
            // Hidden rather than Collapsed keeps the time's layout space, so the bubble does not
            // change size as the pointer enters and leaves.
            txtchatSendTime.Visibility = Visibility.Hidden;
        }

        private void btnJoinHuddle_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MessageData row = btnJoinHuddle.DataContext as MessageData;
                if (row != null)
                {
                    // LinkFinder scans the body text. Only the first match is used, and a body
                    // with no link does nothing.
                    List<LinkItem> list = LinkFinder.Find(row.body);
                    if (list.Count > 0)
                    {
                        string url = chatScreenObj.MainFrameControl.CurrentSite.URL + list[0].Href;
                        if (!url.StartsWith("http"))
                            url = "https://" + url;

                        if (!string.IsNullOrEmpty(url))
                        {
                            Helper.StartProcess(url, string.Empty, false);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("setSendChatMessageControl btnJoinHuddle_Click Ex_" + ex.Message);
            }
        }

        /// <summary>
        /// Hands the opening of the attached file to ChatScreen, passing FileControl as the clicked
        /// element and null for the mouse arguments.
        /// </summary>
        private void mnuOpen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (chatScreenObj != null)
                {
                    chatScreenObj.FileControl_MouseLeftButtonUp(FileControl, null);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("setSendChatMessageControl mnuOpen_Click Ex_" + ex.Message);
            }
        }

        /// <summary>
        /// Mouse-button overload of the image Open handler. Both overloads start the same play path
        /// as clicking the video overlay, with null arguments.
        /// </summary>
        private void mnuOpenImage_Click(object sender, MouseButtonEventArgs e)
        {
            try
            {
                imgVideoPlay_MouseLeftButtonUp(null, null);
            }

            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_ChatReceiveMessageControl mnuOpenImage_Click1" + ex.Message);
            }
        }

        /// <summary>
        /// Menu Click overload, with the same behavior as the mouse-button version above it.
        /// </summary>
        private void mnuOpenImage_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                imgVideoPlay_MouseLeftButtonUp(null, null);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("setSendChatMessageControl mnuOpenImage_Click Ex_2::" + ex.Message);
            }
        }

        /// <summary>
        /// Shows the file-layout attachment in Explorer, using the MessageData stored in
        /// FileControl.Tag. When OpenFileLocation finds no local copy, ChatScreen shows its
        /// not-found message and the menu is reset. For a video the menu stays, Open is relabelled
        /// Play and download is offered again. Any other file hides the menu and shows
        /// imgfileupdown instead.
        /// </summary>
        private void mnuOpenFileloc_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MessageData msgdataobj = null;
                if (FileControl != null && FileControl.Tag != null)
                {
                    msgdataobj = FileControl.Tag as MessageData;
                    if (!OpenFileLocation(msgdataobj))
                    {
                        chatScreenObj.FileNotExistsMessage();
                        if (msgdataobj.contentType.StartsWith("video"))
                        {
                            FilegridMoreMenu.Visibility = Visibility.Visible;
                            imgfileupdown.Visibility = Visibility.Collapsed;
                            manuOpenFileloc.Visibility = Visibility.Collapsed;
                            manuOpen.Header = " Play";
                            menuVideoFileDownload.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            FilegridMoreMenu.Visibility = Visibility.Collapsed;
                            imgfileupdown.Visibility = Visibility.Visible;
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("setSendChatMessageControl mnuOpenFileloc_Click Ex_" + ex.Message);
            }
        }

        /// <summary>
        /// Image-layout counterpart of mnuOpenFileloc_Click; it reads the message from
        /// imgshare.Tag. On a miss imgfileupdown is hidden in both branches. For a video, the image
        /// menu's Open-location item is also hidden, Open becomes Play and the image download item
        /// is shown.
        /// </summary>
        private void mnuOpenFilelocImage_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MessageData msgdataobj = null;
                if (imgshare != null && imgshare.Tag != null)
                {
                    msgdataobj = imgshare.Tag as MessageData;
                    if (!OpenFileLocation(msgdataobj))
                    {
                        chatScreenObj.FileNotExistsMessage();
                        if (msgdataobj.contentType.StartsWith("video"))
                        {
                            imgfileupdown.Visibility = Visibility.Collapsed;
                            manuOpenFilelocImage.Visibility = Visibility.Collapsed;
                            manuOpenImage.Header = " Play";
                            menuVideoImageFileDownload.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            imgfileupdown.Visibility = Visibility.Collapsed;
                        }
                    }

                }

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("setSendChatMessageControl mnuOpenFilelocImage_Click Ex_" + ex.Message);
            }
        }

        /// <summary>
        /// Looks up the message's download_url in the shared cache that maps download URLs to local
        /// paths. When the cached path exists on disk, it opens Explorer with that file selected
        /// and returns true. It returns false for a null cache, message or URL, a missing key, a
        /// null entry or a file that is no longer on disk. A failure to start Explorer is logged
        /// but still returns true, because the file was found.
        /// </summary>
        public bool OpenFileLocation(MessageData msgdataobj)
        {
            try
            {
                if (FileUtilities.FenrodorShareChatImages_Cache != null && msgdataobj != null)
                {
                    if (msgdataobj.download_url != null)
                    {
                        if (
                            FileUtilities.FenrodorShareChatImages_Cache.ContainsKey(
          msgdataobj.download_url))
                        {
                            if (FileUtilities.FenrodorShareChatImages_Cache[msgdataobj.download_url] != null)
                            {
                                // The file is checked on disk as well as in the cache, because a
                                // cached path can outlive the file it names.
                                if (File.Exists(FileUtilities.FenrodorShareChatImages_Cache[msgdataobj.download_url]))
                                {



                                    string filename_new = FileUtilities.FenrodorShareChatImages_Cache[msgdataobj.download_url];
                                    // A stored path that uses two backslashes between folders is
                                    // reduced to single backslashes before it is handed to
                                    // Explorer.
                                    if (filename_new.Contains("\\\\"))
                                    {
                                        filename_new = filename_new.Replace("\\\\", "\\");
                                    }

                                    // Explorer's /select, switch opens the containing folder with
                                    // this file highlighted.
                                    string argument = "/select, " + filename_new;
                                    try
                                    {
                                        Process.Start("explorer.exe", argument);
                                    }
                                    catch (Exception ex)
                                    {
                                        Helper.WriteToLogFile("OpenFileLocation ex_1::" + ex.Message);
                                    }
                                    return true;
                                }
                                return false;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("setSendChatMessageControl OpenFileLocation Ex_" + ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Downloads the attachment shown in the file layout. When CheckBox_Client is false,
        /// ChatScreen.DownloadChatFiles gets FileControl's DataContext, the MessageData in its Tag,
        /// false and an empty folder. Otherwise only the attachment id goes to GetAttachmentURL.
        /// Nothing happens until FileControl has both Tag and DataContext.
        /// </summary>
        private void manuVideoFileDownload_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (chatScreenObj != null)
                {
                    Grid gridobj = FileControl;
                    if (gridobj.Tag != null && gridobj.DataContext != null)
                    {
                        if (!CheckBox_Client())
                        {
                            chatScreenObj.DownloadChatFiles(gridobj.DataContext, gridobj.Tag as MessageData, false, "");

                        }
                        else
                        {
                            chatScreenObj.GetAttachmentURL((gridobj.Tag as MessageData).attachmentId);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SendChatMessageControl manuVideoFileDownload_Click" + ex.Message);
            }
        }


        /// <summary>
        /// Image-layout counterpart of manuVideoFileDownload_Click. It takes data from imgshare and
        /// passes true instead of false to DownloadChatFiles.
        /// </summary>
        private void menuVideoImageFileDownload_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (chatScreenObj != null)
                {
                    Image imgobj = imgshare;
                    if (imgobj.Tag != null && imgobj.DataContext != null)
                    {
                        if (!CheckBox_Client())
                        {
                            chatScreenObj.DownloadChatFiles(imgobj.DataContext, imgobj.Tag as MessageData, true, "");
                        }
                        else
                        {

                            chatScreenObj.GetAttachmentURL((imgobj.Tag as MessageData).attachmentId);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("setSendChatMessageControl menuVideoImageFileDownload_Click Ex_" + ex.Message);
            }
        }


        private void menuTextDeleteMessage_Click(object sender, RoutedEventArgs e)
        {
        }
        private void menuImageDeleteMessage_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Asks ChatScreen to delete the file-layout message, passing its msgID, this control and
        /// the MessageData from FileControl.Tag. It is a no-op until the file layout has both Tag
        /// and DataContext.
        /// </summary>
        private void menuFileControlDeleteMessage_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (chatScreenObj != null)
                {
                    Grid gridobj = FileControl;
                    if (gridobj.Tag != null && gridobj.DataContext != null)
                    {
                        chatScreenObj.DeleteMessage((gridobj.Tag as MessageData).msgID, this, gridobj.Tag as MessageData);

                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("setSendChatMessageControl menuFileControlDeleteMessage_Click Ex_" + ex.Message);
            }
        }

        /// <summary>
        /// On right-click, any existing context menu is removed when ChatScreen's own
        /// CheckBox_Client reports true. Otherwise DeleteMessageSettings decides whether to build a
        /// menu. A null chatScreenObj throws here and is only logged.
        /// </summary>
        private void UserControl_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (chatScreenObj.CheckBox_Client())
                {
                    if (moContextMenu != null)
                    {
                        moContextMenu.DeleteContextMenu(this);
                        moContextMenu = null;
                    }
                    return;
                }
                else
                {
                    DeleteMessageSettings();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("setSendChatMessageControl UserControl_MouseRightButtonUp Ex_" + ex.Message);
            }
        }
        /// <summary>
        /// Decides whether this bubble gets a context menu on right-click. No menu is built while
        /// ChatScreen has leaveConfirmation set, while text is selected in the message, while this
        /// bubble is ticked for deletion, when ChatScreen's client check is true, or when
        /// EnterpriceSetting forbids deleting. Otherwise a helper is created if needed and
        /// CreateContextMenu builds the menu, with false passed as given.
        /// </summary>
        private void DeleteMessageSettings()
        {
            try
            {
                if (chatScreenObj.leaveConfirmation || txtSendBlock.Selection.Text.Length > 0 || chkDelete.IsChecked == true)
                {
                    if (moContextMenu != null)
                    {
                        moContextMenu.DeleteContextMenu(this);

                    }
                    // Cleared even when it was already null, so the next allowed right-click
                    // builds a fresh helper.
                    moContextMenu = null;
                    return;
                }

                if ((chatScreenObj != null) && (chatScreenObj.MainFrameControl != null))
                {
                    if (chatScreenObj.CheckBox_Client())
                    {
                        if (moContextMenu != null)
                        {
                            moContextMenu.DeleteContextMenu(this);
                            moContextMenu = null;
                        }
                        return;
                    }

                    // When deleting is not allowed, the reference is dropped without calling
                    // DeleteContextMenu, unlike in the two branches above.
                    if (EnterpriceSetting())
                    {

                        moContextMenu = null;
                        return;
                    }

                    if (moContextMenu == null)
                    {
                        moContextMenu = new chatContextMenu();
                    }
                    moContextMenu.CreateContextMenu(this, false);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SendChatMessageControl UserControl_MouseRightButtonUp" + ex.Message);
            }

        }
        /// <summary>
        /// Returns true when the current user may not delete messages in this conversation. For
        /// groupchat or huddle conversations, setting A allows only userType S or the conversation
        /// creator, N blocks everyone, and any other value allows. For other types, U allows, N
        /// blocks and other values allow. Comparisons ignore case. An exception, such as a null
        /// setting, is logged and returns false. Example: a huddle with setting A, where the user
        /// is neither type S nor the creator, returns true.
        /// </summary>
        private bool EnterpriceSetting()
        {
            try
            {
                if (chatScreenObj.conversation.type.ToUpper() == "groupchat".ToUpper() || chatScreenObj.conversation.type.ToUpper() == "huddle".ToUpper())
                {
                    if (chatScreenObj.MainFrameControl.CurrentSite.domain_setting_delete_team.ToUpper() == "A")
                    {
                        if ((chatScreenObj.MainFrameControl.CurrentSite.userType.ToUpper() == "S") || chatScreenObj.conversation.creator_id == chatScreenObj.MainFrameControl.CurrentSite.UserPrimaryID)
                        {
                            return false;
                        }
                        return true;
                    }
                    else if (chatScreenObj.MainFrameControl.CurrentSite.domain_setting_delete_team.ToUpper() == "N")
                    {
                        return true;
                    }
                }
                else
                {
                    if (chatScreenObj.MainFrameControl.CurrentSite.domain_setting_delete_chat.ToUpper() == "U")
                    {
                        return false;
                    }
                    else if (chatScreenObj.MainFrameControl.CurrentSite.domain_setting_delete_chat.ToUpper() == "N")
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SendChatMessageControl EnterpriceSetting" + ex.Message);

            }
            return false;

        }
        /// <summary>
        /// Handles a delete request from the delete icon or a Delete menu item. A UJH message only
        /// asks for confirmation, using plural wording when ChatScreen's deleteMessgaeCount is
        /// above 1, and collapses this control on Yes; nothing is passed to ChatScreen. Any other
        /// message calls sub_ChatScreen.MnuDeleteMessage and then ticks this bubble's delete box,
        /// whichever layout (image, file or text) holds its data.
        /// </summary>
        public void deleteMessage()
        {
            try
            {
                if (Sentmessage.subType == "UJH")
                {

                    if (chatScreenObj.deleteMessgaeCount > 1)
                        SeldaTra.ConnectorHelper.ShowMessage("This will permanently delete the messages from the history. Are you sure you want to delete ?", "Office Chat", "YesNo", "Question", chatScreenObj.MainFrameControl.tabchatscreen, "", true, false, false);
                    else
                        SeldaTra.ConnectorHelper.ShowMessage("This will permanently delete the message from the history. Are you sure you want to delete this message?", "Office Chat", "YesNo", "Question", chatScreenObj.MainFrameControl.tabchatscreen, "", true, false, false);
                    // The dialog's answer is read from the static ConnectorHelper.mstrResult. Only
                    // YES, in any case, hides the bubble.
                    if (ConnectorHelper.mstrResult.ToUpper() == "YES")
                    {
                        this.Visibility = Visibility.Collapsed;
                    }
                    return;
                }
                if (chatScreenObj != null)
                {

                    // The three branches differ only in which element they test first. Each ends
                    // in the same MnuDeleteMessage and CheckForDeleteCheck pair, and with no
                    // sub_ChatScreen nothing happens.
                    Image imgobj = imgshare;
                    if (imgobj.Tag != null && imgobj.DataContext != null)
                    {
                        if (chatScreenObj.sub_ChatScreen != null)
                        {
                            chatScreenObj.sub_ChatScreen.MnuDeleteMessage();
                            // CheckForDeleteCheck ticks the box only when it is enabled and
                            // visible. When that changes its state, chkDelete_Checked fires and
                            // the ChatScreen count rises by one.
                            CheckForDeleteCheck();

                        }

                    }
                    else
                    {
                        Grid gridobj = FileControl;
                        if (gridobj.Tag != null && gridobj.DataContext != null)
                        {
                            if (chatScreenObj.sub_ChatScreen != null)
                            {
                                chatScreenObj.sub_ChatScreen.MnuDeleteMessage();
                                CheckForDeleteCheck();

                            }
                        }
                        else
                        {
                            if (Sentmessage != null)
                            {
                                if (chatScreenObj.sub_ChatScreen != null)
                                {
                                    chatScreenObj.sub_ChatScreen.MnuDeleteMessage();
                                    CheckForDeleteCheck();

                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("setSendChatMessageControl menuVideoImageFileDownload_Click Ex_" + ex.Message);
            }

        }

        /// <summary>
        /// Requests the acknowledgement report when the bubble is clicked. Clicks are ignored while
        /// either progress element is visible.
        /// </summary>
        private void UIElement_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (SendProgressBar.Visibility == Visibility.Visible || brderfilepogress.Visibility == Visibility.Visible)
                return;
            if (!e.Handled)
            {
                // Marking the event handled stops the mouse-down from being processed again along
                // its route, so the report request is raised once per click.
                e.Handled = true;
                RaiseEvent(new RoutedEventArgs(AcknowledgementReportRequestEvent));
            }
        }

        /// <summary>
        /// The finalizer calls Dispose, which only clears fields and unsubscribes and touches no UI
        /// element.
        /// </summary>
        ~UC_ChatSendMessageControl()
        {
            Dispose();
        }

        /// <summary>
        /// Drops the chat screen, message and menu helper references and unsubscribes from the
        /// static GifDownloader event. Calling it more than once is harmless, because clearing
        /// fields and removing a handler that is not attached both do nothing.
        /// </summary>
        public void Dispose()
        {
            if (chatScreenObj != null)
            {
                chatScreenObj = null;
            }

            Sentmessage = null;
            moContextMenu = null;
            GifDownloader.GifDownloaded -= GifDownloader_GifDownloaded;
        }
        /// <summary>
        /// Paints the text, file, share and huddle bubbles with the configured send-bubble
        /// background, and the message text and file name with the configured foreground. The
        /// colour strings go through BrushConverter, so any format it accepts, such as #FF0000,
        /// works. An unparsable value throws, and that brush and every later one keep their XAML
        /// values while the error is logged.
        /// </summary>
        public void refreshResourceBundleUI()
        {
            try
            {
                brdSendMSGGrid.Background = (SolidColorBrush)new BrushConverter().ConvertFrom(
                    DocUserConfig.document.ConfiguredChatSendBubbleColor);
                FileControlBorder.Background = (SolidColorBrush)new BrushConverter().ConvertFrom(
                    DocUserConfig.document.ConfiguredChatSendBubbleColor);
                grdshareBorder.Background = (SolidColorBrush)new BrushConverter().ConvertFrom(
                    DocUserConfig.document.ConfiguredChatSendBubbleColor);
                HuddleControl.Background = (SolidColorBrush)new BrushConverter().ConvertFrom(
    DocUserConfig.document.ConfiguredChatSendBubbleColor);
                txtSendBlock.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom(
                    DocUserConfig.document.ConfiguredChatSendBubbleForegroundColor);
                filename.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom(
                    DocUserConfig.document.ConfiguredChatSendBubbleForegroundColor);

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_ChatReceiveMessageControl refreshResourceBundleUI" + ex.Message);
            }

        }

        /// <summary>
        /// Once the share grid has a real width (over 5 units, which excludes the zero width before
        /// layout), the delete notice under it is set to the same width. A narrow image, under 200
        /// units, gets a 200-unit caption block.
        /// </summary>
        private void imgshare_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (grdshare.ActualWidth > 5)
                {
                    stackStrShareDelete.Width = grdshare.ActualWidth;
                    if (imgshare.ActualWidth < 200)
                        txtSendBlock_Img.Width = 200;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_ChatReceiveMessageControl imgshare_SourceUpdated " + ex.Message);
            }
        }

        /// <summary>
        /// The delete icon in the bubble runs the same path as the Delete menu items.
        /// </summary>
        private void imgDelete_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                deleteMessage();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_ChatReceiveMessageControl imgDelete_MouseLeftButtonUp " + ex.Message);
            }
        }

        /// <summary>
        /// Asks for a folder and downloads the attachment into it. The dialog result itself is not
        /// checked; an empty SelectedPath, as when no folder was chosen, ends the call. When
        /// CheckBox_Client is true, the chosen folder is ignored and GetAttachmentURL is called
        /// instead.
        /// </summary>
        public void SaveAsAttachment()
        {
            try
            {
                System.Windows.Forms.FolderBrowserDialog myDialog = new System.Windows.Forms.FolderBrowserDialog();
                myDialog.ShowDialog();
                if (myDialog.SelectedPath != string.Empty)
                {
                    if (!CheckBox_Client())
                    {
                        // Same layout test as mnuSave_Click: true is passed while the file layout
                        // is hidden and false while it is shown.
                        if (FileControl.Visibility != Visibility.Visible)
                        {
                            chatScreenObj.DownloadChatFiles(this, Sentmessage, true, myDialog.SelectedPath);
                        }
                        else
                        {
                            chatScreenObj.DownloadChatFiles(this, Sentmessage, false, myDialog.SelectedPath);
                        }
                    }
                    else
                    {
                        chatScreenObj.GetAttachmentURL(Sentmessage.attachmentId);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_ChatReceiveMessageControl SaveAsAttachment " + ex.Message);
            }
        }

        /// <summary>
        /// Saves without asking for a folder by passing an empty path. The flag is true when
        /// FileControl is not visible (image layout) and false when it is. When CheckBox_Client is
        /// true, GetAttachmentURL is used instead.
        /// </summary>
        private void mnuSave_Click(object sender, RoutedEventArgs e)
        {
            if (!CheckBox_Client())
            {
                if (FileControl.Visibility != Visibility.Visible)
                {
                    chatScreenObj.DownloadChatFiles(this, Sentmessage, true, "");
                    return;
                }

                chatScreenObj.DownloadChatFiles(this, Sentmessage, false, "");
                return;
            }
            chatScreenObj.GetAttachmentURL(Sentmessage.attachmentId);
        }

        private void mnuSaveAs_Click(object sender, RoutedEventArgs e)
        {
            SaveAsAttachment();
        }

        private void mnuDelete_Click(object sender, RoutedEventArgs e)
        {
            deleteMessage();
        }

        /// <summary>
        /// The image menu reuses the file menu's save logic. The null arguments are never read
        /// there.
        /// </summary>
        private void mnuSaveImage_Click(object sender, RoutedEventArgs e)
        {
            mnuSave_Click(null, null);
        }

        private void mnuSaveAsImage_Click(object sender, RoutedEventArgs e)
        {
            SaveAsAttachment();
        }

        private void mnuDeleteImage_Click(object sender, RoutedEventArgs e)
        {
            deleteMessage();
        }

        /// <summary>
        /// Puts both the file and the image menus into their state after a download. Open and
        /// Open-location appear, the video download and Save items are hidden, Save As and Delete
        /// stay visible, imgfileupdown is hidden, and both more-menu buttons are shown.
        /// </summary>
        public void DownloadedDone()
        {
            manuOpen.Visibility = Visibility.Visible;
            manuOpenFileloc.Visibility = Visibility.Visible;
            menuVideoFileDownload.Visibility = Visibility.Collapsed;
            mnuSave.Visibility = Visibility.Collapsed;
            mnuSaveAs.Visibility = Visibility.Visible;
            mnuDelete.Visibility = Visibility.Visible;

            manuOpenImage.Visibility = Visibility.Visible;
            manuOpenFilelocImage.Visibility = Visibility.Visible;
            menuVideoImageFileDownload.Visibility = Visibility.Collapsed;
            mnuSaveImage.Visibility = Visibility.Collapsed;
            mnuSaveAsImage.Visibility = Visibility.Visible;
            mnuDeleteImage.Visibility = Visibility.Visible;

            imgfileupdown.Visibility = Visibility.Collapsed;
            FilegridMoreMenu.Visibility = Visibility.Visible;
            FilegridMoreMenuImage.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Puts both menus into their state before a download. Open, Open-location and video
        /// download are hidden, and Save, Save As and Delete are shown. The icon and more-menu
        /// buttons are set exactly as in DownloadedDone.
        /// </summary>
        public void Defaultmenu()
        {
            manuOpen.Visibility = Visibility.Collapsed;
            manuOpenFileloc.Visibility = Visibility.Collapsed;
            menuVideoFileDownload.Visibility = Visibility.Collapsed;
            mnuSave.Visibility = Visibility.Visible;
            mnuSaveAs.Visibility = Visibility.Visible;
            mnuDelete.Visibility = Visibility.Visible;

            manuOpenImage.Visibility = Visibility.Collapsed;
            manuOpenFilelocImage.Visibility = Visibility.Collapsed;
            menuVideoImageFileDownload.Visibility = Visibility.Collapsed;
            mnuSaveImage.Visibility = Visibility.Visible;
            mnuSaveAsImage.Visibility = Visibility.Visible;
            mnuDeleteImage.Visibility = Visibility.Visible;

            imgfileupdown.Visibility = Visibility.Collapsed;
            FilegridMoreMenu.Visibility = Visibility.Visible;
            FilegridMoreMenuImage.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Recomputes Delete item visibility from EnterpriceSetting on each preview mouse-down, so
        /// the current delete settings apply without rebuilding the control. Without a ChatScreen
        /// or main frame, the items keep their current visibility.
        /// </summary>
        private void MenuItem_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (chatScreenObj != null)
            {
                if ((chatScreenObj.MainFrameControl != null))
                {
                    if (EnterpriceSetting())
                    {
                        mnuDelete.Visibility = Visibility.Collapsed;
                        mnuDeleteImage.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        mnuDelete.Visibility = Visibility.Visible;
                        mnuDeleteImage.Visibility = Visibility.Visible;
                    }
                }
            }
        }
        /// <summary>
        /// Prepares this bubble for multi-select deletion. The box is enabled first, then hidden
        /// and disabled when EnterpriceSetting forbids deleting. When it is still enabled and
        /// unticked (IsChecked exactly false, not null), it is shown and ChatScreen's select-all
        /// box is cleared.
        /// </summary>
        internal void CheckForDelete()
        {
            try
            {
                chkDelete.IsEnabled = true;
                if (EnterpriceSetting())
                {
                    chkDelete.IsEnabled = false;
                    chkDelete.Visibility = Visibility.Collapsed;
                }

                if (chkDelete.IsEnabled && chkDelete.IsChecked == false)
                {
                    chkDelete.Visibility = Visibility.Visible;

                    // DeleteSelectAll is set to false before select-all is unticked and back to
                    // true afterwards. chkDelete_Unchecked brackets the same change this way too.
                    chatScreenObj.DeleteSelectAll = false;
                    chatScreenObj.chkSelectAll.IsChecked = false;
                    chatScreenObj.DeleteSelectAll = true;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("setSendChatMessageControl CheckForDelete Ex_" + ex.Message);
            }
        }

        /// <summary>
        /// Unticks the box only when it is enabled and visible, so bubbles excluded by
        /// EnterpriceSetting are left alone. When the state changes, chkDelete_Unchecked fires and
        /// lowers the count.
        /// </summary>
        internal void CheckForDeleteUncheck()
        {
            try
            {
                if (chkDelete.IsEnabled && chkDelete.Visibility == Visibility.Visible)
                {
                    chkDelete.IsChecked = false;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("setSendChatMessageControl CheckForDeleteUncheck Ex_" + ex.Message);
            }
        }

        /// <summary>
        /// Mirror of CheckForDeleteUncheck. It ticks only an enabled, visible box, and a real state
        /// change raises chkDelete_Checked.
        /// </summary>
        internal void CheckForDeleteCheck()
        {
            try
            {
                if (chkDelete.IsEnabled && chkDelete.Visibility == Visibility.Visible)
                {
                    chkDelete.IsChecked = true;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("setSendChatMessageControl CheckForDeleteUncheck Ex_" + ex.Message);
            }
        }
        /// <summary>
        /// Lowers ChatScreen's DeleteMessgaeCount, never below zero, and clears the select-all box,
        /// because not every bubble is ticked any more. Example: a count of 3 becomes 2 and
        /// select-all is unticked. At 0 nothing changes at all.
        /// </summary>
        private void chkDelete_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {

                if (chatScreenObj.DeleteMessgaeCount > 0)
                {
                    chatScreenObj.DeleteMessgaeCount--;

                    chatScreenObj.DeleteSelectAll = false;
                    chatScreenObj.chkSelectAll.IsChecked = false;
                    chatScreenObj.DeleteSelectAll = true;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("setSendChatMessageControl chkDelete_Unchecked Ex_" + ex.Message);
            }
        }

        /// <summary>
        /// Counts this bubble as selected. It is paired with chkDelete_Unchecked so the count
        /// follows the ticked bubbles. If chatScreenObj is not yet set, the exception is logged and
        /// nothing is counted.
        /// </summary>
        private void chkDelete_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                chatScreenObj.DeleteMessgaeCount++;

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("setSendChatMessageControl chkDelete_Checked Ex_" + ex.Message);
            }
        }

        /// <summary>
        /// Returns the id to delete, or an empty string when this bubble is not ticked, enabled and
        /// visible. A ticked bubble with ack_type D whose acknowledgement image Tag reads DONE, or
        /// a UJH message, is only collapsed and returns empty, so it leaves the view without an id
        /// being sent. Otherwise the id comes from imgshare's Tag, then FileControl's Tag, then
        /// Sentmessage.msgID.
        /// </summary>
        internal string GetMsgIdforDelete()
        {
            string msgId = string.Empty;
            try
            {


                if (chkDelete.IsChecked == true && chkDelete.IsEnabled && chkDelete.Visibility == Visibility.Visible)
                {
                    // The Tag null check comes first, so ack_type is upper-cased only when the
                    // icon carries a Tag. Tag text is compared after upper-casing, so done also
                    // matches.
                    if (ImgAcknowledgement.Tag != null && Sentmessage.ack_type.ToUpper() == "D" &&
                        ImgAcknowledgement.Tag.ToString().ToUpper() == "DONE")
                    {
                        this.Visibility = Visibility.Collapsed;
                        return msgId;
                    }

                    if (Sentmessage.subType == "UJH")
                    {
                        this.Visibility = Visibility.Collapsed;
                        return msgId;
                    }
                    // Same precedence as deleteMessage: the image layout wins over the file
                    // layout, which wins over the plain text message.
                    Image imgobj = imgshare;

                    if (imgobj.Tag != null && imgobj.DataContext != null)
                    {
                        MessageData tagInfo = (imgobj.Tag as MessageData);
                        msgId = tagInfo.msgID;

                    }
                    else
                    {
                        Grid gridobj = FileControl;
                        if (gridobj.Tag != null && gridobj.DataContext != null)
                        {
                            MessageData tagInfo = (gridobj.Tag as MessageData);
                            msgId = tagInfo.msgID;

                        }
                        else
                        {
                            if (Sentmessage != null)
                            {
                                msgId = Sentmessage.msgID;

                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("setSendChatMessageControl GetMsgIdforDelete Ex_" + ex.Message);
            }

            return msgId;
        }

        /// <summary>
        /// Moves text processing out of TextChanged onto a background-priority dispatcher tick.
        /// With a zero interval, the tick fires as soon as the dispatcher reaches background work.
        /// The timer is created only while _timer is null, and LookUp stops it, so text changes
        /// after the first schedule no further pass.
        /// </summary>
        private void txtSendBlock_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (_timer == null)
                {
                    _timer = new DispatcherTimer(DispatcherPriority.Background);
                    _timer.Interval = TimeSpan.FromSeconds(0.0);
                    _timer.Tick += LookUp;
                    _timer.Stop();
                    _timer.Start();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("setSendChatMessageControl txtSendBlock_TextChanged Ex_" + ex.Message);
            }
        }

        /// <summary>
        /// Runs once per timer start. It stops the timer, has Send_Receive_TextHelper process the
        /// text box for this message (passing true), adopts the box it returns as txtSendBlock, and
        /// then re-runs the width calculation for the new content.
        /// </summary>
        private void LookUp(object sender, EventArgs e)
        {
            _timer.Stop();

            Send_Receive_TextHelper senddata = new Send_Receive_TextHelper(this, Sentmessage, txtSendBlock, true);
            txtSendBlock = senddata.GetData();
            UserControl_SizeChanged(null, null);
        }
        /// <summary>
        /// Fits the message document's page width to the chat area. The reference width is the chat
        /// tab's ActualWidth, or the ChatScreen's when there is no tab.
        /// Helper.ChangeRichtextboxWidth sizes the page from the text and font size, and each emoji
        /// then adds 18. Public, and called with null arguments from LookUp; the arguments are
        /// never read.
        /// </summary>
        public void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                if ((chatScreenObj != null) && (chatScreenObj.MainFrameControl != null) && (txtSendBlock != null) && (txtSendBlock.Document != null))
                {
                    double width = chatScreenObj.MainFrameControl.tabchatscreen != null ? chatScreenObj.MainFrameControl.tabchatscreen.ActualWidth : chatScreenObj.ActualWidth;
                    Helper.ChangeRichtextboxWidth(Helper.StringFromRichTextBox(txtSendBlock), txtSendBlock, width, txtTotalAcknowlegedStatus, "True", chatScreenObj.ConfiguredFontSize);

                    txtSendBlock.Document.PageWidth = txtSendBlock.Document.PageWidth + (emojiCount * 18);
                    // Pages wider than 80% of the area are capped at 60%. Example: width 1000 and
                    // page 750 with 5 emojis gives 840, which exceeds 800, so the page becomes
                    // 600.
                    if (txtSendBlock.Document.PageWidth > (width - (width * 0.2)))
                    {
                        txtSendBlock.Document.PageWidth = width * 0.6;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("setSendChatMessageControl UserControl_SizeChanged Ex_" + ex.Message);
            }
        }
        /// <summary>
        /// Keeps the delete notice under a shared image as wide as the share grid. Widths of 5 or
        /// less, as before layout, are ignored.
        /// </summary>
        private void grdshare_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                if (grdshare.ActualWidth > 5)
                {
                    stackStrShareDelete.Width = grdshare.ActualWidth;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("setSendChatMessageControl grdshare_SizeChanged Ex_" + ex.Message);
            }
        }


        /// <summary>
        /// Marks the send as failed: imgRefreshSend and both acknowledgement images are hidden and
        /// imgChatClose is shown.
        /// </summary>
        internal void ShowMessageFailed()
        {
            try
            {
                imgRefreshSend.Visibility = Visibility.Collapsed;
                imgFullAck.Visibility = Visibility.Collapsed;
                imgHalfAck.Visibility = Visibility.Collapsed;

                imgChatClose.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("setSendChatMessageControl ShowMessageFailed Ex_" + ex.Message);
            }
        }


        /// <summary>
        /// Shows the Edit item when Helper.GetOfficeSupportExtention accepts the attachment's
        /// extension. GetExtension keeps the dot, so for example .docx is what gets checked. The
        /// item is never hidden here, so for unsupported types it keeps its XAML visibility.
        /// </summary>
        private void CheckOfficeFile()
        {
            try
            {
                string ext = System.IO.Path.GetExtension(Sentmessage.attachmentName);
                bool bOffice = Helper.GetOfficeSupportExtention(ext);
                if (bOffice)
                {
                    mnuEdit.Visibility = Visibility.Visible;

                }

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("CheckOfficeFile() Ex_1::" + ex.Message);
            }
        }

        /// <summary>
        /// Requests document details for the attachment from the current site, and the reply is
        /// handled in OnDocumentInfoResponse. Edit stays disabled while the request is pending and
        /// is re-enabled there or in the catch, so repeated clicks do not start parallel requests.
        /// An empty or null attachment id does nothing.
        /// </summary>
        private void mnuEdit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Sentmessage.attachmentId != null && Sentmessage.attachmentId != string.Empty && chatScreenObj.MainFrameControl != null)
                {
                    mnuEdit.IsEnabled = false;
                    FenroDorJsonConnector mangoconnector = new FenroDorJsonConnector(chatScreenObj.MainFrameControl.CurrentSite.URL);
                    // The response handler is attached before the request starts.
                    // OnDocumentInfoResponse detaches it through the connector held by the
                    // response object.
                    mangoconnector.GetDocumentInfoResponseEvent += OnDocumentInfoResponse;
                    mangoconnector.getDocumentInfoList(Sentmessage.attachmentId, null);
                }
            }
            catch (Exception ex)
            {
                mnuEdit.IsEnabled = true;
                Helper.WriteToLogFile("mnuEdit_Click() Ex_1::" + ex.Message);
            }
        }

        /// <summary>
        /// Handles the document-info reply. All work, including re-enabling Edit, is posted to this
        /// control's dispatcher at background priority. It reads the first row of the file table
        /// from the JSON reply. An edit URL column opens the site URL plus that value. With only a
        /// view URL column, a view-only notice is shown and the view URL opens. Empty replies, a
        /// missing table or no rows open nothing.
        /// </summary>
        public void OnDocumentInfoResponse(object sender)
        {
            Helper.WriteToLogFile("calling SaveMangoSyncSummary----1", LoggingLevel.Debug, null, false);
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    mnuEdit.IsEnabled = true;
                    string response = string.Empty;

                    if (sender != null)
                    {
                        SoldaFen soldaFenObj = (SoldaFen)sender;
                        soldaFenObj.mobjConnector.GetDocumentInfoResponseEvent -= OnDocumentInfoResponse;
                        response = soldaFenObj.requestData.strResponse;
                        DataSet dsChatObj = null;
                        string err = string.Empty;
                        string document_id = (string)soldaFenObj.requestData.associateObject;
                        if (response != string.Empty)
                        {
                            Helper.WriteToLogFile("OnDocumentInfoResponse() Ex_1::", LoggingLevel.Debug);

                            dsChatObj = soldaFenObj.mobjConnector.GetDataSetFromJSON(response);

                            if (dsChatObj != null && dsChatObj.Tables["file"] != null)
                            {
                                DataTable dttabledocument = dsChatObj.Tables["file"];
                                if (dttabledocument.Rows.Count > 0)
                                {
                                    DataRow foundRow = dttabledocument.Rows[0];
                                    // Edit is preferred: the view branch runs only when the table
                                    // has no wopi_edit_url column.
                                    if (dttabledocument.Columns.Contains("wopi_edit_url"))
                                    {
                                        string strurl = chatScreenObj.MainFrameControl.CurrentSite.URL +
                                                foundRow["wopi_edit_url"].ToString();
                                        Helper.WriteToLogFile("OnDocumentInfoResponse() URL: " + strurl, LoggingLevel.Debug);
                                        Process.Start(strurl);

                                    }
                                    else if (dttabledocument.Columns.Contains("wopi_view_url"))
                                    {
                                        ConnectorHelper.ShowMessage("Only View permission", "FenroDor", "OK", "Exclamation", chatScreenObj.MainFrameControl.tabchatscreen,
                                        "", false, false, false);
                                        string strurl = chatScreenObj.MainFrameControl.CurrentSite.URL + foundRow["wopi_view_url"].ToString();

                                        Process.Start(chatScreenObj.MainFrameControl.CurrentSite.URL + foundRow["wopi_view_url"]);

                                    }

                                }
                            }
                        }
                        // The response object is cleared whether or not a URL was opened.
                        soldaFenObj.nullifySoldaFenDataObject(soldaFenObj);
                    }
                    else
                    {
                        Helper.WriteToLogFile("OnDocumentInfoResponse() Sender null", LoggingLevel.Debug);
                    }
                }
                catch (Exception ex)
                {
                    mnuEdit.IsEnabled = true;
                    Helper.WriteToLogFile("RenameSyncRootFolderHandler.cs  OnDocumentInfoResponse Ex_" + ex.Message, LoggingLevel.Error, null, false);
                }

            }), DispatcherPriority.Background);
        }


        /// <summary>
        /// Static, so the subscribe-and-download step in SetImage is serialized across all bubbles
        /// on a single lock.
        /// </summary>
        static object lockGif = new object();
        /// <summary>
        /// For messages whose message_sub_type or subType is GIF, in any case, it switches to the
        /// share layout with a placeholder, attaches click-to-play on the image, and starts loading
        /// the GIF. Other messages are left unchanged. The Autoplay flag is carried through
        /// SetImage into AutoplayGif.
        /// </summary>
        internal void CheckGifControl(bool Autoplay = false)
        {
            try
            {
                if ((Sentmessage.message_sub_type != null && Sentmessage.message_sub_type.ToUpper() == "GIF") || (Sentmessage.subType != null && Sentmessage.subType.ToUpper() == "GIF"))
                {
                    Textborder.Visibility = Visibility.Collapsed;
                    grdshare.Visibility = Visibility.Visible;
                    FilegridMoreMenuImage.Visibility = Visibility.Collapsed;
                    imgGifPlaceholder.Visibility = Visibility.Visible;

                    imgshare.MouseLeftButtonUp += new MouseButtonEventHandler(imgshare_MouseLeftButtonUp);
                    // The helper thread only sleeps about 100 ms and then posts SetImage back to
                    // this control's dispatcher, so SetImage itself runs on the UI thread.
                    Thread trd = new Thread(() =>
                    {
                        Thread.Sleep(100);
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            SetImage(Autoplay);

                        }));

                    });
                    trd.SetApartmentState(ApartmentState.STA);
                    trd.Start();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("setSendChatMessageControl CheckGifMessage" + ex.Message);
            }
        }

        /// <summary>
        /// Plays the GIF in elementGif, from the local file in gifRow's giflocal column or, when
        /// that is empty, from the message body. Until UpdateGifThumb has stored gifRow it is null,
        /// so a click before the download completes is only logged. UpdateGifThumb also calls it
        /// with null arguments for autoplay.
        /// </summary>
        private void imgshare_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var path = gifRow["giflocal"].ToString();
                imgGifPlay.Visibility = Visibility.Collapsed;
                elementGif.Visibility = Visibility.Visible;

                if (!string.IsNullOrEmpty(path))
                {
                    elementGif.Source = new Uri(path);
                }
                else
                {
                    elementGif.Source = new Uri(Sentmessage.body);
                }

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("setSendChatMessageControl imgshare_MouseLeftButtonUp" + ex.Message);
            }
        }

        /// <summary>
        /// Subscribes this bubble to the static GifDownloaded event and asks GifDownloader to fetch
        /// the message body. Removing the handler before adding it keeps a single subscription
        /// across repeated calls. With a null Sentmessage nothing happens.
        /// </summary>
        private void SetImage(bool Autoplay = false)
        {
            try
            {
                if (Sentmessage != null)
                {
                    lock (lockGif)
                    {
                        AutoplayGif = Autoplay;
                        // The event is static and shared, so each subscribed bubble hears every
                        // download; GifDownloader_GifDownloaded filters by URL.
                        GifDownloader.GifDownloaded -= GifDownloader_GifDownloaded;
                        GifDownloader.GifDownloaded += new GifDownloader.NotifyGifAfterDownload(GifDownloader_GifDownloaded);
                        GifDownloader.DownloadGif(new System.Collections.Generic.List<string> { Sentmessage.body });
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("setSendChatMessageControl SetImage" + ex.Message);
            }
        }

        /// <summary>
        /// Reacts only to the row whose gif column equals this message's body, so downloads
        /// belonging to other bubbles are ignored here. The thumbnail update and the white share
        /// border are posted to the dispatcher.
        /// </summary>
        private void GifDownloader_GifDownloaded(DataRow row)
        {
            try
            {
                var path = row["gif"].ToString();
                if (Sentmessage != null && Sentmessage.body == path)
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        UpdateGifThumb(row);
                        grdshareBorder.Background = Brushes.White;
                    }));
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("setSendChatMessageControl GifDownloader_GifDownloaded" + ex.Message);
            }
        }

        /// <summary>
        /// Last download row for this bubble, kept so that a later click can play its local copy.
        /// </summary>
        DataRow gifRow = null;
        /// <summary>
        /// Shows the GIF's still image in imgshare with the play overlays visible and the animation
        /// hidden. With a local copy (giflocal not empty), the row's thumbnail is shown; otherwise
        /// the gif value itself is loaded as the image source. When AutoplayGif is set, playback
        /// starts at once through the click handler.
        /// </summary>
        private void UpdateGifThumb(DataRow row)
        {
            try
            {
                gifRow = row;
                var path = row["giflocal"].ToString();
                imgGifPlay.Visibility = Visibility.Visible;
                imgGifTenor.Visibility = Visibility.Visible;
                if (!string.IsNullOrEmpty(path))
                {
                    var thumb = row["thumbnail"].ToString();
                    imgshare.Visibility = Visibility.Visible;
                    elementGif.Visibility = Visibility.Collapsed;
                    imgshare.Source = new BitmapImage(new Uri(thumb));
                }
                else
                {
                    var url = row["gif"].ToString();
                    imgshare.Visibility = Visibility.Visible;
                    elementGif.Visibility = Visibility.Collapsed;
                    imgshare.Source = new BitmapImage(new Uri(url));
                }
                if (AutoplayGif)
                    imgshare_MouseLeftButtonUp(null, null);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("setSendChatMessageControl UpdateGifThumb" + ex.Message);
            }
        }

        /// <summary>
        /// After one pass, the animation is hidden and the play overlay returns. Source is cleared
        /// and Position is moved to 1 ms for the next play.
        /// </summary>
        private void elementGif_MediaEnded(object sender, RoutedEventArgs e)
        {
            try
            {
                elementGif.Visibility = Visibility.Collapsed;
                imgGifPlay.Visibility = Visibility.Visible;
                elementGif.Source = null;
                elementGif.Position = TimeSpan.FromMilliseconds(1);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("setSendChatMessageControl elementGif_MediaEnded" + ex.Message);
            }
        }



        /// <summary>
        /// Play request for the shared attachment. The helper is created once and asked to resolve
        /// a local path from download_url and attachmentName. Messages without a download_url do
        /// nothing. Also reached with null arguments from the image Open menu handlers.
        /// </summary>
        private void imgVideoPlay_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (videoPlayHelper == null)
                {
                    videoPlayHelper = new SendChatMessageVideoPlayHelper(this);
                }
                if (Sentmessage != null && !string.IsNullOrEmpty(Sentmessage.download_url))
                {
                    videoPlayHelper.GetVideoPath(Sentmessage.download_url, Sentmessage.attachmentName);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("setSendChatMessageControl imgVideoPlay_MouseLeftButtonUp" + ex.Message);
            }
        }

        /// <summary>
        /// Restores the idle look after playback. The player is hidden, the play overlay and image
        /// menu are shown, the progress bar is hidden, and for audio the idle placeholder image
        /// comes back. elementVideo_MediaFailed repeats every one of these steps.
        /// </summary>
        private void elementVideo_MediaEnded(object sender, RoutedEventArgs e)
        {
            try
            {
                elementVideo.Visibility = Visibility.Collapsed;
                imgVideoPlay.Visibility = Visibility.Visible;
                elementVideo.Source = null;
                SendProgressBar.Visibility = Visibility.Collapsed;
                elementVideo.Position = TimeSpan.FromMilliseconds(1);
                FilegridMoreMenuImage.Visibility = Visibility.Visible;
                if (Sentmessage.contentType.StartsWith("audio"))
                {
                    imgshare.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/audio_placeholder_image.png"));
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("setSendChatMessageControl elementVideo_MediaEnded" + ex.Message);
            }
        }
        /// <summary>
        /// Plays a resolved local file. An image is handed to Process.Start instead of the
        /// in-control player. Video and audio show elementVideo and hide the play overlay, and an
        /// empty path shows the player without a source. Audio also swaps in the active
        /// placeholder, which the ended and failed handlers swap back.
        /// </summary>
        internal void PlayVideo(string DestiPath)
        {
            try
            {
                SendProgressBar.Visibility = Visibility.Collapsed;
                if (Sentmessage.contentType.StartsWith("image"))
                {
                    Process.Start(DestiPath);
                    FilegridMoreMenuImage.Visibility = Visibility.Visible;
                    return;
                }
                elementVideo.Visibility = Visibility.Visible;
                imgVideoPlay.Visibility = Visibility.Collapsed;
                if (!string.IsNullOrEmpty(DestiPath))
                {
                    elementVideo.Source = new Uri(DestiPath);
                }

                if (Sentmessage.contentType.StartsWith("audio"))
                {
                    imgshare.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/audio_placeholder_image_on.png"));
                }

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("setSendChatMessageControl PlayVideo" + ex.Message);
            }
        }

        /// <summary>
        /// A playback failure resets the player exactly as a normal end does, so the play overlay
        /// is available again. The error in e is not logged.
        /// </summary>
        private void elementVideo_MediaFailed(object sender, ExceptionRoutedEventArgs e)
        {
            try
            {
                elementVideo.Visibility = Visibility.Collapsed;
                imgVideoPlay.Visibility = Visibility.Visible;
                elementVideo.Source = null;
                SendProgressBar.Visibility = Visibility.Collapsed;
                elementVideo.Position = TimeSpan.FromMilliseconds(1);
                FilegridMoreMenuImage.Visibility = Visibility.Visible;
                if (Sentmessage.contentType.StartsWith("audio"))
                {
                    imgshare.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/audio_placeholder_image.png"));
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("setSendChatMessageControl elementVideo_MediaFailed" + ex.Message);
            }
        }
    }
}
