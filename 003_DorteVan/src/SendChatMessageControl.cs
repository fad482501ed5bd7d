/*
 * Sets up a sent-message bubble (UC_ChatSendMessageControl) for a chat message posted by the
 * current user, and sends the files queued on the chat screen. SetSendChatMessageControl is the
 * entry point. Based on the message subType, it renders plain text, renders a link through
 * CheckLinkFinder, or renders an attachment through AttachmentMessage. It then passes locally sent
 * and self-pushed messages to SetSend, which sets the delivery icons and the timestamp.
 * AttachmentMessage splits further by contentType into image previews, PSD and local file cards
 * (NormalFile), media with thumbnails downloaded on STA threads, and generic file cards, and it
 * checks the shared download cache to pick the menu state. Every method except the constructor
 * catches and logs its own exceptions on the calling thread, so a failure leaves the bubble partly
 * set up instead of propagating to the caller.
 */
using System;
using System.IO;
using System.Threading;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using DorteVan.Data;
using SeldaTra;
using System.Windows.Documents;
using System.Windows.Media.Animation;
namespace DorteVan
{
    /// <summary>
    /// Holds no state of its own beyond the owning ChatScreen and a lazily created text helper. All
    /// layout settings, click handlers and shared dictionaries come from the ChatScreen passed to
    /// the constructor.
    /// </summary>
    public class SendChatMessageControl
    {
        /// <summary>
        /// Owning screen. It supplies the configured font size and bubble colours, the click
        /// handlers wired onto the bubble, the sentMessages and sentAttachmentMessages
        /// dictionaries, the socket state and the pending upload list.
        /// </summary>
        ChatScreen chatScreen;
        /// <summary>
        /// Created on first use by whichever method first needs to render a caption with emoji,
        /// then reused for every later message handled by this instance.
        /// </summary>
        DorteVan.HelperClasses.Send_Receive_TextHelper send_Receive_TextHelper;
       
        public SendChatMessageControl(ChatScreen chatScreen)
        {
            this.chatScreen = chatScreen;
        }
        /// <summary>
        /// Entry point for one bubble. pblnisSent marks a message just sent from this client, and
        /// isTypedMessage is only passed through to the helpers. The control is reassigned from
        /// each helper's return value, but those helpers return the same instance they were given.
        /// </summary>
        public void SetSendChatMessageControl(MessageData pmessage, UC_ChatSendMessageControl pucChatMessageControl, Boolean pblnisSent, Boolean isTypedMessage)
        {
            try
            {
                 
                // The handler is added rather than replaced, so each call on the same control adds
                // another subscription to AcknowledgementReportRequest.
                pucChatMessageControl.AcknowledgementReportRequest += new RoutedEventHandler(chatScreen.pucChatMessageControl_AcknowledgementReportRequest);

                pucChatMessageControl.MsgId = pmessage.msgID;
                chatScreen.DisplaySendMessageAcknowledgementStatus(pmessage, pucChatMessageControl);
                // A message counts as a self push when the sender is the signed-in user but this
                // client did not just send it. Such a message gets delivered or seen icons in
                // SetSend instead of the resend or failure markers.
                Boolean isselfPushMessage = false ;
                if (pmessage.from == chatScreen.MainFrameControl.CurrentSite.UserPrimaryID && !pblnisSent)
                {
                    isselfPushMessage = true;
                }

                pucChatMessageControl.SendMessageGrid.Visibility = System.Windows.Visibility.Visible;
                pucChatMessageControl.chatScreenObj = chatScreen;

                // Subtypes other than UFO, HIR and UJH are treated as plain text. Only those three
                // take the link and attachment paths below.
                if (pmessage.subType != "UFO" && pmessage.subType != "HIR" && pmessage.subType != "UJH")
                {
                    // Wraps text against the chat tab's width when the tab exists and falls back
                    // to the screen's own width otherwise, so the bubble follows the visible area.
                    double actualWidth = chatScreen.MainFrameControl.tabchatscreen!=null? chatScreen.MainFrameControl.tabchatscreen.ActualWidth:chatScreen.ActualWidth;
                    SeldaTra.Helper.AddedURLS(pucChatMessageControl.txtSendBlock, pmessage.body, actualWidth, true, pucChatMessageControl.txtTotalAcknowlegedStatus, pmessage.is_ack_required, chatScreen.ConfiguredFontSize, chatScreen.ConfiguredChatSendBubbleColor, chatScreen.ConfiguredChatSendBubbleForegroundColor, pucChatMessageControl.brdSendMSGGrid, pucChatMessageControl.FileControlBorder, pucChatMessageControl.HuddeleControl, pucChatMessageControl.grdshareBorder);
                    // Clears any share text left from a previous use of the control, because this
                    // path never fills it.
                    pucChatMessageControl.txtchatSendShareMessage.Text = string.Empty;
                }
                else
                {
                    // Only the first found link is used later. Any further items are ignored by
                    // CheckLinkFinder.
                    List<LinkItem> items = LinkFinder.Find(pmessage.body);
                    if (items.Count > 0)
                    {
                        // When links are found, CheckLinkFinder takes over text rendering
                        // entirely. For HIR and UJH that means a huddle panel instead of the
                        // AddedURLS text.
                        pucChatMessageControl = CheckLinkFinder(pmessage, pucChatMessageControl, pblnisSent, isTypedMessage, isselfPushMessage, items);
                    }
                    else if (pmessage.subType == "HIR" || pmessage.subType == "UJH")
                    {
                        // Huddle subtypes whose body contains no link are rendered as ordinary
                        // text. This call uses the screen width, not the tab width used for plain
                        // messages.
                        SeldaTra.Helper.AddedURLS(pucChatMessageControl.txtSendBlock, pmessage.body, chatScreen.ActualWidth, true, pucChatMessageControl.txtTotalAcknowlegedStatus, pmessage.is_ack_required, chatScreen.ConfiguredFontSize, chatScreen.ConfiguredChatSendBubbleColor, chatScreen.ConfiguredChatSendBubbleForegroundColor, pucChatMessageControl.brdSendMSGGrid, pucChatMessageControl.FileControlBorder, pucChatMessageControl.HuddeleControl, pucChatMessageControl.grdshareBorder);
                    }
                    // Runs whether or not CheckLinkFinder ran, so a UFO body with a link gets both
                    // the clickable text and the attachment layout.
                    if (pmessage.subType == "UFO")
                    {
                        pucChatMessageControl = AttachmentMessage(pmessage, pucChatMessageControl, pblnisSent, isTypedMessage);
                    }
                }
                // Messages that are neither sent locally nor self pushed skip SetSend and only
                // receive a timestamp derived from msgID.
                if (pblnisSent || isselfPushMessage)
                {
                    pucChatMessageControl = SetSend(pmessage, pucChatMessageControl, pblnisSent, isTypedMessage, isselfPushMessage);
                }
                else if (pmessage.msgID != null && pmessage.msgID != "")
                {
                    // msgID is parsed as a 64-bit number and divided by 1000 before conversion.
                    // For example, "123456789000" becomes 123456789. A non-numeric msgID makes
                    // Convert.ToInt64 throw, and the catch below logs it, leaving the time text
                    // unset.
                    pucChatMessageControl.txtchatSendTime.Text = chatScreen.GetDateFormat(Helper.GetDateTime(Convert.ToInt64(pmessage.msgID) / 1000), false);
                }
            }
            catch (Exception ex)
            {
                // Logs message and stack trace. Steps after the failing one are skipped, but
                // everything already applied to the control stays visible.
                Helper.WriteToLogFile("SendChatMessageControl.cs SetSendChatMessageControl ::" + ex.Message + " :: " + ex.StackTrace, LoggingLevel.Error, null, true);
            }
        }
        /// <summary>
        /// Lays out an attachment bubble by contentType. "Sendimage" and "Sendpsd" prefixes come
        /// before the general image, video and audio checks. The text bubble is hidden up front so
        /// only the attachment parts and an optional caption show.
        /// </summary>
        private UC_ChatSendMessageControl AttachmentMessage(MessageData pmessage, UC_ChatSendMessageControl pucChatMessageControl, Boolean pblnisSent, Boolean isTypedMessage)
        {
            try
            {
                pucChatMessageControl.Textborder.Visibility = System.Windows.Visibility.Collapsed;
                pucChatMessageControl.txtSendBlock.Visibility = System.Windows.Visibility.Collapsed;
                // The "Sendimage" branch tries to show preview_small directly as a picture. If
                // that fails, it falls back to a media placeholder or a plain file card.
                if (pmessage.contentType.StartsWith("Sendimage"))
                {
                    pucChatMessageControl.grdshare.Visibility = System.Windows.Visibility.Visible;
                    pucChatMessageControl.imgshare.Cursor = System.Windows.Input.Cursors.Arrow;
                    pucChatMessageControl.imgshare.Tag = pmessage;
                    pucChatMessageControl.imgshare.DataContext = pucChatMessageControl;
                    // A preview is attempted only when preview_small is non-empty and attachmentId
                    // is not "TIF". Otherwise the attachment is shown as a file card through
                    // NormalFile.
                    if (pmessage.preview_small != null && pmessage.preview_small != "" && pmessage.attachmentId != "TIF")
                    {
                        try
                        {
                            // preview_small is used as a URI to a bitmap. If it cannot be parsed
                            // or decoded as an image, the exception lands in the inner catch,
                            // which chooses a fallback layout.
                            pucChatMessageControl.imgshare.Source = new BitmapImage(new Uri(pmessage.preview_small));
                            // Images under 100 units in a dimension are pinned to their natural
                            // size in that dimension, so they are not stretched. For example, a 60
                            // by 300 preview gets Height and MinHeight 60 while its width stays as
                            // laid out.
                            if (pucChatMessageControl.imgshare.Source.Height < 100)
                            {
                                pucChatMessageControl.imgshare.MinHeight = pucChatMessageControl.imgshare.Source.Height;
                                pucChatMessageControl.imgshare.Height = pucChatMessageControl.imgshare.Source.Height;
                                pucChatMessageControl.imgshare.Margin = new Thickness(10, 10, 40, 10);
                            }
                            if (pucChatMessageControl.imgshare.Source.Width < 100)
                            {
                                pucChatMessageControl.imgshare.MinWidth = pucChatMessageControl.imgshare.Source.Width;
                                pucChatMessageControl.imgshare.Width = pucChatMessageControl.imgshare.Source.Width;
                                pucChatMessageControl.imgshare.Margin = new Thickness(10, 10, 40, 10);
                            }
                            // A caption is shown only for a non-empty body that does not already
                            // contain an HTML anchor tag. The body must be non-null here, because
                            // Contains is called on it.
                            if (pmessage.body != string.Empty && !pmessage.body.Contains("<a target='_blank' href=\""))
                            {
                                 
                                // Created lazily on the first caption. The same pattern repeats
                                // before each caption in this class, so whichever branch runs
                                // first creates the helper.
                                if (send_Receive_TextHelper == null)
                                {
                                    send_Receive_TextHelper = new global::DorteVan.HelperClasses.Send_Receive_TextHelper();
                                }
                                pucChatMessageControl.txtSendBlock_Img = send_Receive_TextHelper.GetMessageWithEmoji(pmessage.body, pucChatMessageControl.txtSendBlock_Img);
                                pucChatMessageControl.txtSendBlock_Img.Visibility = System.Windows.Visibility.Visible;
                            }
                        }
                        catch (Exception plocEx)
                        {
                            // Reached when the preview could not be loaded as an image. If
                            // preview_small's extension maps to an audio or video content type, a
                            // placeholder with a play overlay is shown instead of a file card.
                            if (IsAudioVideo(pmessage.preview_small))
                            {
                                pucChatMessageControl.FileControl.Visibility = System.Windows.Visibility.Collapsed;
                                pucChatMessageControl.grdshare.Visibility = System.Windows.Visibility.Visible;
                                pucChatMessageControl.imgshare.Cursor = System.Windows.Input.Cursors.Hand;
                                pucChatMessageControl.imgshare.Tag = pmessage;
                                pucChatMessageControl.imgshare.DataContext = pucChatMessageControl;
                                pucChatMessageControl.imgshare.MouseLeftButtonUp += new MouseButtonEventHandler(chatScreen.imgshare_MouseLeftButtonUp);

                                {
                                    // The play overlay is shown but disabled and half transparent,
                                    // so it reads as unavailable while the placeholder image is
                                    // displayed.
                                    pucChatMessageControl.imgVideoPlay.Visibility = System.Windows.Visibility.Visible;
                                    pucChatMessageControl.imgVideoPlay.IsEnabled = false;
                                    pucChatMessageControl.imgVideoPlay.Opacity = 0.5;
                                    string[] typelist = pmessage.contentType.Split('/');
                                    // For video or audio content, the overlay also gets the
                                    // message and the click handler, and the context menu switches
                                    // to Play with a download entry instead of open-location.
                                    if (pmessage.contentType.StartsWith("video") || pmessage.contentType.StartsWith("audio"))
                                    {
                                        pucChatMessageControl.imgVideoPlay.Visibility = System.Windows.Visibility.Visible;


                                        pucChatMessageControl.imgVideoPlay.Tag = pmessage;
                                        pucChatMessageControl.imgVideoPlay.DataContext = pucChatMessageControl;
                                        pucChatMessageControl.imgVideoPlay.MouseLeftButtonUp += new MouseButtonEventHandler(chatScreen.imgshare_MouseLeftButtonUp);
                                        pucChatMessageControl.manuOpenImage.Header = " Play";
                                        pucChatMessageControl.manuOpenFilelocImage.Visibility = System.Windows.Visibility.Collapsed;
                                        pucChatMessageControl.menuVideoImageFileDownload.Visibility = System.Windows.Visibility.Visible;
                                        pucChatMessageControl.imgfileupdown.Visibility = System.Windows.Visibility.Collapsed;
                                    }

                                    // White placeholder image that takes the place of the failed
                                    // preview in the picture slot.
                                    string imgVideoPlay = "pack://application:,,,/Resources/UserControl/whiteimage.png";

                                    if (imgVideoPlay != null && imgVideoPlay != "")
                                    {
                                        pucChatMessageControl.imgshare.Source = new BitmapImage(new Uri(imgVideoPlay));

                                    }
                                }
                            }
                            else
                            {
                                // Not audio or video, so the attachment is shown as a file card
                                // built from the local preview_small path.
                                NormalFile(pucChatMessageControl, pmessage);
                            }
                            // Shows the caption in this fallback case as well, since the caption
                            // step inside the try was skipped when the bitmap failed to load.
                            if (pmessage.body != string.Empty && !pmessage.body.Contains("<a target='_blank' href=\""))
                            {

                                if (send_Receive_TextHelper == null)
                                {
                                    send_Receive_TextHelper = new global::DorteVan.HelperClasses.Send_Receive_TextHelper();
                                }
                                pucChatMessageControl.txtSendBlock_Img = send_Receive_TextHelper.GetMessageWithEmoji(pmessage.body, pucChatMessageControl.txtSendBlock_Img);
                                pucChatMessageControl.txtSendBlock_Img.Visibility = System.Windows.Visibility.Visible;
                            }
                        }
                    }
                    else
                    {
                        // With no usable preview, or for "TIF" attachment ids, the file card is
                        // used directly.
                        NormalFile(pucChatMessageControl, pmessage);
                    }
                    // Scrolls the chat list so the newly filled bubble is visible.
                    if (pucChatMessageControl != null)
                        chatScreen.ChatListBox.ScrollIntoView(pucChatMessageControl);
                }
                else if (pmessage.contentType.StartsWith("Sendpsd"))
                {
                    // PSD sends always appear as a file card, never as a picture, with the preview
                    // grid collapsed and an arrow cursor because no click handler is attached.
                    pucChatMessageControl.imgshare.Cursor = System.Windows.Input.Cursors.Arrow;
                    pucChatMessageControl.imgshare.Tag = pmessage;
                    pucChatMessageControl.imgshare.DataContext = pucChatMessageControl;
                    pucChatMessageControl.grdshare.Visibility = System.Windows.Visibility.Collapsed;
                    pucChatMessageControl.FileControl.Visibility = System.Windows.Visibility.Visible;
                    pucChatMessageControl.FileControl.Cursor = System.Windows.Input.Cursors.Arrow;

                    pucChatMessageControl.FileControl.Tag = pmessage;
                    pucChatMessageControl.FileControl.DataContext = pucChatMessageControl;
                    // The icon comes from the Common resource folder, chosen from preview_small's
                    // extension without its leading dot. For example, "x.psd" gives "psd".
                    string chatMediaSendIconString = "pack://application:,,,/Resources/Common/" + Helper.GetChatMediaFileIconFromExtension(Path.GetExtension(pmessage.preview_small).TrimStart('.'), false);

                    if (chatMediaSendIconString != null && chatMediaSendIconString != "")
                    {
                        pucChatMessageControl.imgfile.Source = new BitmapImage(new Uri(chatMediaSendIconString));
                        // preview_small must be an existing local file, because FileInfo.Length
                        // throws FileNotFoundException otherwise. The catch then logs it, leaving
                        // the icon set but no name shown.
                        pucChatMessageControl.filename.Text = Path.GetFileName(pmessage.preview_small) + " (" + Helper.GetFileSize(new FileInfo(pmessage.preview_small).Length) + ")";
                        if (pmessage.body != string.Empty && !pmessage.body.Contains("<a target='_blank' href=\""))
                        {

                             
                            if (send_Receive_TextHelper == null)
                            {
                                send_Receive_TextHelper = new global::DorteVan.HelperClasses.Send_Receive_TextHelper();
                            }
                            pucChatMessageControl.txtSendBlock_File = send_Receive_TextHelper.GetMessageWithEmoji(pmessage.body, pucChatMessageControl.txtSendBlock_File);
                            pucChatMessageControl.txtSendBlock_File.Visibility = System.Windows.Visibility.Visible;
                        }
                    }

                }
                else
                {
                    // The media preview path needs an image, video or audio type, a non-empty
                    // preview_small (audio is exempt), and an attachment name that does not end in
                    // .PSD. Anything else falls to the file-card or bare-video layouts below.
                    if ((pmessage.contentType.StartsWith("image") || pmessage.contentType.StartsWith("video") ||pmessage.contentType.StartsWith("audio")) && (!String.IsNullOrEmpty(pmessage.preview_small) || pmessage.contentType.StartsWith("audio")) && !Path.GetExtension(pmessage.attachmentName).ToUpper().Equals(".PSD"))
                    {
                        pucChatMessageControl.FileControl.Visibility = System.Windows.Visibility.Collapsed;
                        pucChatMessageControl.grdshare.Visibility = System.Windows.Visibility.Visible;
                        pucChatMessageControl.imgshare.Cursor = System.Windows.Input.Cursors.Hand;
                        pucChatMessageControl.imgshare.Tag = pmessage;
                        pucChatMessageControl.imgshare.DataContext = pucChatMessageControl;
                        // Clicking the picture goes to the screen's shared handler, which can
                        // reach the message through Tag and the bubble through DataContext.
                        pucChatMessageControl.imgshare.MouseLeftButtonUp += new MouseButtonEventHandler(chatScreen.imgshare_MouseLeftButtonUp);
                        string[] typelist = pmessage.contentType.Split('/');
                        // Video and audio get an enabled, fully opaque play overlay wired to the
                        // same handler. Image previews leave the overlay as it was.
                        if (pmessage.contentType.StartsWith("video") || pmessage.contentType.StartsWith("audio"))
                        {
                            pucChatMessageControl.imgVideoPlay.IsEnabled = true;
                            pucChatMessageControl.imgVideoPlay.Opacity = 1;
                            pucChatMessageControl.imgVideoPlay.Visibility = System.Windows.Visibility.Visible;
                            pucChatMessageControl.imgVideoPlay.Tag = pmessage;
                            pucChatMessageControl.imgVideoPlay.DataContext = pucChatMessageControl;
                            pucChatMessageControl.imgVideoPlay.MouseLeftButtonUp += new MouseButtonEventHandler(chatScreen.imgshare_MouseLeftButtonUp);
                            pucChatMessageControl.manuOpenImage.Header = " Play";
                            pucChatMessageControl.manuOpenFilelocImage.Visibility = System.Windows.Visibility.Collapsed;
                            pucChatMessageControl.menuVideoImageFileDownload.Visibility = System.Windows.Visibility.Visible;
                            pucChatMessageControl.imgfileupdown.Visibility = System.Windows.Visibility.Collapsed;
                        }

                        // The cache maps download_url to a local file path. A cached entry counts
                        // only if the file still exists on disk. Otherwise, and with no entry, the
                        // bubble gets its default menu.
                        if (FileUtilities.FenrodorShareChatImages_Cache != null && pmessage.download_url != null && FileUtilities.FenrodorShareChatImages_Cache.ContainsKey(pmessage.download_url) && FileUtilities.FenrodorShareChatImages_Cache[pmessage.download_url] != null)
                        {
                            if (File.Exists(FileUtilities.FenrodorShareChatImages_Cache[pmessage.download_url]))
                            {
                                // Once the media is downloaded, video and audio offer
                                // open-location instead of download.
                                if (pmessage.contentType.StartsWith("video") || pmessage.contentType.StartsWith("audio"))
                                {
                                    pucChatMessageControl.manuOpenFilelocImage.Visibility = System.Windows.Visibility.Visible;
                                    pucChatMessageControl.menuVideoImageFileDownload.Visibility = System.Windows.Visibility.Collapsed;

                                }
                                pucChatMessageControl.imgfileupdown.Visibility = System.Windows.Visibility.Collapsed;
                                pucChatMessageControl.DownloadedDone();
                            }
                            else
                            {
                                pucChatMessageControl.Defaultmenu();
                            }
                        }
                        else
                        {
                            pucChatMessageControl.Defaultmenu();
                        }

                        // Thumbnails for images and videos are fetched off the UI thread. Audio
                        // never starts a thread and shows a fixed placeholder instead.
                        Thread imgthumbnail;

                        if (!pmessage.contentType.StartsWith("audio"))
                        {

                            // Receives every control it must update after the download. It is
                            // created here on the calling thread, before the worker thread starts.
                            ImageThumbnail imgthumbnail1 = new ImageThumbnail(this.chatScreen.MainFrameControl, pucChatMessageControl.fileProgressBar, pucChatMessageControl.imgshare, pucChatMessageControl.FileControl, pucChatMessageControl.imgfileupdown, pucChatMessageControl.FilegridMoreMenuImage, pucChatMessageControl.menuVideoImageFileDownload, pucChatMessageControl.manuOpenFilelocImage, pucChatMessageControl);
                            imgthumbnail = new Thread
                            (
                            () =>
                            {
                                // Prefers the medium preview and falls back to the small one. The
                                // file is saved as "chat_Prev" plus attachmentId, as PNG, in the
                                // Temp folder under the app data path.
                                if (pmessage.preview_medium != string.Empty && pmessage.preview_medium != null)
                                {
                                    imgthumbnail1.DownlodChatShareImage("chat_Prev" + pmessage.attachmentId, pmessage.preview_medium, "Preview", "png", Helper.GetFenroDorDataPath() + "\\Temp", false, pucChatMessageControl.imgshare);
                                }
                                else
                                {
                                    imgthumbnail1.DownlodChatShareImage("chat_Prev" + pmessage.attachmentId, pmessage.preview_small, "Preview", "png", Helper.GetFenroDorDataPath() + "\\Temp", false, pucChatMessageControl.imgshare);
                                }
                            }
                            );
                            // The thread is made single-threaded apartment before Start, as WPF
                            // objects require, because the download target is the imgshare image.
                            imgthumbnail.SetApartmentState(ApartmentState.STA);
                            imgthumbnail.Start();
                        }
                        else
                        {
                            // Audio has no visual preview, so a fixed 190 by 100 placeholder image
                            // fills the picture slot.
                            pucChatMessageControl.imgshare.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/audio_placeholder_image.png"));
                            pucChatMessageControl.imgshare.Width = 190;
                            pucChatMessageControl.imgshare.Height = 100;
                        }

                        if (pmessage.body != string.Empty && !pmessage.body.Contains("<a target='_blank' href=\""))
                        {

                             
                            if (send_Receive_TextHelper == null)
                            {
                                send_Receive_TextHelper = new global::DorteVan.HelperClasses.Send_Receive_TextHelper();
                            }
                            pucChatMessageControl.txtSendBlock_Img = send_Receive_TextHelper.GetMessageWithEmoji(pmessage.body, pucChatMessageControl.txtSendBlock_Img);
                            pucChatMessageControl.txtSendBlock_Img.Visibility = System.Windows.Visibility.Visible;
                        }


                        // Scrolls after layout choices are made. Thumbnails may still arrive later
                        // from the worker thread.
                        if (pucChatMessageControl != null)
                            chatScreen.ChatListBox.ScrollIntoView(pucChatMessageControl);
                    }
                    else
                    {
                        // Reached for a video that has no preview_small, or one whose attachment
                        // name ends in .PSD. It gets the picture slot with a play overlay but no
                        // thumbnail download and no caption.
                        if (pmessage.contentType.StartsWith("video"))
                        {

                            pucChatMessageControl.isVideoConverted = false;
                            pucChatMessageControl.FileControl.Visibility = System.Windows.Visibility.Collapsed;
                            pucChatMessageControl.grdshare.Visibility = System.Windows.Visibility.Visible;
                            pucChatMessageControl.imgshare.Cursor = System.Windows.Input.Cursors.Hand;
                            pucChatMessageControl.imgshare.Tag = pmessage;
                            pucChatMessageControl.imgshare.DataContext = pucChatMessageControl;
                            pucChatMessageControl.imgshare.MouseLeftButtonUp += new MouseButtonEventHandler(chatScreen.imgshare_MouseLeftButtonUp);
                            string[] typelist = pmessage.contentType.Split('/');
                            pucChatMessageControl.manuOpenFileloc.Visibility = System.Windows.Visibility.Collapsed;
                            pucChatMessageControl.menuVideoFileDownload.Visibility = System.Windows.Visibility.Visible;
                            pucChatMessageControl.manuOpen.Header = " Play";
                            // Records attachmentId against the message id at most once, so a
                            // repeated render of the same attachment does not add it again.
                            if (!chatScreen.sentAttachmentMessages.Keys.Contains(pmessage.attachmentId))
                            {
                                chatScreen.sentAttachmentMessages.Add(pmessage.attachmentId, pmessage.id);
                            }
                            {
                                pucChatMessageControl.imgVideoPlay.IsEnabled = true;
                                pucChatMessageControl.imgVideoPlay.Opacity = 1;
                                pucChatMessageControl.imgVideoPlay.Visibility = System.Windows.Visibility.Visible;
                                pucChatMessageControl.imgVideoPlay.Tag = pmessage;

                                pucChatMessageControl.imgVideoPlay.DataContext = pucChatMessageControl;
                                pucChatMessageControl.imgVideoPlay.MouseLeftButtonUp += new MouseButtonEventHandler(chatScreen.imgshare_MouseLeftButtonUp);

                                pucChatMessageControl.manuOpenImage.Header = " Play";

                                pucChatMessageControl.manuOpenFilelocImage.Visibility = System.Windows.Visibility.Collapsed;
                                pucChatMessageControl.menuVideoImageFileDownload.Visibility = System.Windows.Visibility.Visible;
                                pucChatMessageControl.imgfileupdown.Visibility = System.Windows.Visibility.Collapsed;
                                // Same cache test as the media path. It additionally reveals the
                                // file-grid menu and the open-location entry once the file is on
                                // disk.
                                if (FileUtilities.FenrodorShareChatImages_Cache != null && pmessage.download_url != null && FileUtilities.FenrodorShareChatImages_Cache.ContainsKey(pmessage.download_url) && FileUtilities.FenrodorShareChatImages_Cache[pmessage.download_url] != null)
                                {
                                    if (File.Exists(FileUtilities.FenrodorShareChatImages_Cache[pmessage.download_url]))
                                    {
                                        if (pmessage.contentType.StartsWith("video") || pmessage.contentType.StartsWith("audio"))
                                        {
                                            pucChatMessageControl.manuOpenFileloc.Visibility = System.Windows.Visibility.Visible;
                                            pucChatMessageControl.menuVideoFileDownload.Visibility = System.Windows.Visibility.Collapsed;

                                        }
                                        pucChatMessageControl.FilegridMoreMenu.Visibility = System.Windows.Visibility.Visible;
                                        pucChatMessageControl.imgfileupdown.Visibility = System.Windows.Visibility.Collapsed;
                                        pucChatMessageControl.DownloadedDone();
                                    }
                                    else
                                    {
                                        pucChatMessageControl.Defaultmenu();
                                    }
                                }
                                else
                                {
                                    pucChatMessageControl.Defaultmenu();
                                }
                            }

                            // Scrolls without the null check used elsewhere, since the control has
                            // already been dereferenced many times above.
                            chatScreen.ChatListBox.ScrollIntoView(pucChatMessageControl);
                        }
                        else
                        {

                            // Only audio can reach this check, since video took the branch above.
                            // Audio ends up here when its attachment name has a .PSD extension.
                            if (pmessage.contentType.StartsWith("video") || pmessage.contentType.StartsWith("audio"))
                            {

                                pucChatMessageControl.isVideoConverted = false;
                                pucChatMessageControl.FilegridMoreMenu.Visibility = System.Windows.Visibility.Visible;
                                pucChatMessageControl.imgfileupdown.Visibility = System.Windows.Visibility.Collapsed;
                                pucChatMessageControl.manuOpenFileloc.Visibility = System.Windows.Visibility.Collapsed;
                                pucChatMessageControl.menuVideoFileDownload.Visibility = System.Windows.Visibility.Visible;
                                pucChatMessageControl.manuOpen.Header = " Play";
                                if (!chatScreen.sentAttachmentMessages.Keys.Contains(pmessage.attachmentId))
                                {
                                    chatScreen.sentAttachmentMessages.Add(pmessage.attachmentId, pmessage.id);
                                }

                            }
                            // The caption is written to both the file and image text blocks, since
                            // either layout slot may be the one shown.
                            if (pmessage.body != string.Empty && !pmessage.body.Contains("<a target='_blank' href=\""))
                            {

                                if (send_Receive_TextHelper == null)
                                {
                                    send_Receive_TextHelper = new global::DorteVan.HelperClasses.Send_Receive_TextHelper();
                                }
                                pucChatMessageControl.txtSendBlock_File = send_Receive_TextHelper.GetMessageWithEmoji(pmessage.body, pucChatMessageControl.txtSendBlock_File);
                                pucChatMessageControl.txtSendBlock_File.Visibility = System.Windows.Visibility.Visible;

                                pucChatMessageControl.txtSendBlock_Img = send_Receive_TextHelper.GetMessageWithEmoji(pmessage.body, pucChatMessageControl.txtSendBlock_Img);
                                pucChatMessageControl.txtSendBlock_Img.Visibility = System.Windows.Visibility.Visible;
                            }

                            pucChatMessageControl.FileControl.Visibility = System.Windows.Visibility.Visible;
                            pucChatMessageControl.FileControl.Cursor = System.Windows.Input.Cursors.Hand;
                            pucChatMessageControl.FileControl.Tag = pmessage;
                            pucChatMessageControl.FileControl.DataContext = pucChatMessageControl;
                            // Generic files open through the screen's file click handler rather
                            // than the media handler used for pictures.
                            pucChatMessageControl.FileControl.MouseLeftButtonUp += new MouseButtonEventHandler(chatScreen.FileControl_MouseLeftButtonUp);
                            // A cached, existing local copy switches the menu to the downloaded
                            // state. Without one, the default menu stays available.
                            if (FileUtilities.FenrodorShareChatImages_Cache != null && pmessage.download_url != null && FileUtilities.FenrodorShareChatImages_Cache.ContainsKey(pmessage.download_url) && FileUtilities.FenrodorShareChatImages_Cache[pmessage.download_url] != null)
                            {
                                if (File.Exists(FileUtilities.FenrodorShareChatImages_Cache[pmessage.download_url]))
                                {
                                    if (pmessage.contentType.StartsWith("video") || pmessage.contentType.StartsWith("audio"))
                                    {
                                        pucChatMessageControl.manuOpenFileloc.Visibility = System.Windows.Visibility.Visible;
                                        pucChatMessageControl.menuVideoFileDownload.Visibility = System.Windows.Visibility.Collapsed;

                                    }
                                    pucChatMessageControl.FilegridMoreMenu.Visibility = System.Windows.Visibility.Visible;
                                    pucChatMessageControl.imgfileupdown.Visibility = System.Windows.Visibility.Collapsed;

                                    pucChatMessageControl.DownloadedDone();
                                }
                                else
                                {
                                    pucChatMessageControl.Defaultmenu();
                                }
                            }
                            else
                            {
                                pucChatMessageControl.Defaultmenu();
                            }

                            string[] typelist = pmessage.contentType.Split('/');



                            // The icon is chosen from the attachment name's extension in the
                            // UserControl resources, unlike the Sendpsd branch, which uses the
                            // Common folder.
                            string chatMediaSendIconString = "pack://application:,,,/Resources/UserControl/" + Helper.GetChatMediaFileIconFromExtension(Path.GetExtension(pmessage.attachmentName).TrimStart('.'), false);

                            if (chatMediaSendIconString != null && chatMediaSendIconString != "")
                            {
                                pucChatMessageControl.imgfile.Source = new BitmapImage(new Uri(chatMediaSendIconString));
                                // Size comes from the message's size field, not from disk. A value
                                // that Convert.ToInt64 cannot parse throws into the catch below,
                                // after the icon is already set.
                                pucChatMessageControl.filename.Text = pmessage.attachmentName + " (" + Helper.GetFileSize(Convert.ToInt64(pmessage.size)) + ")";
                            }
                        }
                    }
                }
             }
            #region "Getting_Excepion"	
            catch (Exception ex)
            {
                // Logs only the exception message. The control is still returned, carrying
                // whatever settings were applied before the failure.
                Helper.WriteToLogFile("setSendChatMessageControl Image share Error Ex_" + ex.Message, LoggingLevel.Error, null, true);
            }
            #endregion
            return pucChatMessageControl;
        }
        /// <summary>
        /// Shows the attachment as a clickable-looking file card built from the local file at
        /// preview_small: an icon by extension, a name with its size, and an optional caption. No
        /// click handler is attached here.
        /// </summary>
        private void NormalFile(UC_ChatSendMessageControl pucChatMessageControl, MessageData pmessage)
        {
            try
            {
                pucChatMessageControl.grdshare.Visibility = System.Windows.Visibility.Collapsed;
                pucChatMessageControl.FileControl.Visibility = System.Windows.Visibility.Visible;
                pucChatMessageControl.FileControl.Cursor = System.Windows.Input.Cursors.Arrow;
                pucChatMessageControl.FileControl.Tag = pmessage;
                pucChatMessageControl.FileControl.DataContext = pucChatMessageControl;
                // The extension is taken from preview_small without its dot. For example,
                // "report.pdf" becomes "pdf" before the icon lookup.
                string chatMediaSendIconString = "pack://application:,,,/Resources/UserControl/" + Helper.GetChatMediaFileIconFromExtension(Path.GetExtension(pmessage.preview_small).TrimStart('.'), false);
                if (chatMediaSendIconString != null && chatMediaSendIconString != "")
                {
                    pucChatMessageControl.imgfile.Source = new BitmapImage(new Uri(chatMediaSendIconString));
                    // Reads the file length from disk, so preview_small must point to an existing
                    // file. If it does not, the exception is logged and the name and caption stay
                    // unset.
                    pucChatMessageControl.filename.Text = Path.GetFileName(pmessage.preview_small) + " (" + Helper.GetFileSize(new FileInfo(pmessage.preview_small).Length) + ")";
                    if (pmessage.body != string.Empty && !pmessage.body.Contains("<a target='_blank' href=\""))
                    {

                        if (send_Receive_TextHelper == null)
                        {
                            send_Receive_TextHelper = new global::DorteVan.HelperClasses.Send_Receive_TextHelper();
                        }
                        pucChatMessageControl.txtSendBlock_File = send_Receive_TextHelper.GetMessageWithEmoji(pmessage.body, pucChatMessageControl.txtSendBlock_File);
                        pucChatMessageControl.txtSendBlock_File.Visibility = System.Windows.Visibility.Visible;
                    }
                }
            }
            #region "Getting_Excepion"	
            catch (Exception ex)
            {
                Helper.WriteToLogFile("setSendChatMessageControl NormalFile Error Ex_" + ex.Message, LoggingLevel.Error, null, true);
            }
            #endregion
        }

        /// <summary>
        /// Classifies a path as audio or video by mapping its extension to a content type and
        /// checking for those words. For example, a type such as "video/mp4" yields true. The file
        /// itself is never opened.
        /// </summary>
        private bool IsAudioVideo(string FileName)
        {
            try
            {

                // FileInfo only parses the path here. A null or malformed path makes it throw, and
                // the catch then logs the error and the method returns false.
                FileInfo fi = new FileInfo(FileName);
                string contentType = Helper.GetContentType(fi.Extension);
                if (contentType.Contains("video") || contentType.Contains("audio"))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Any failure counts as not audio or video, which sends the caller down the plain
                // file-card path.
                Helper.WriteToLogFile("setSendChatMessageControl IsAudioVideo Ex_" + ex.Message, LoggingLevel.Error, null, true);
            }
            return false;
        }
        /// <summary>
        /// Renders a message whose body contains at least one link, using the first link only.
        /// Huddle subtypes get a join panel, and other subtypes get a FlowDocument with a "Click
        /// here" hyperlink sized to the text. The first link's Value must occur in the body, or
        /// IndexOf returns -1 and Substring throws into the catch.
        /// </summary>
        private UC_ChatSendMessageControl CheckLinkFinder(MessageData pmessage, UC_ChatSendMessageControl pucChatMessageControl, Boolean pblnisSent, Boolean isTypedMessage, Boolean isselfPushMessage, List<LinkItem> items)
        {
            try
            {
                StringBuilder sbMessage = new StringBuilder();
                // The raw body is kept in the share text block, whichever layout is chosen below.
                pucChatMessageControl.txtchatSendShareMessage.Text = pmessage.body;

                Boolean ishuddlemsg = false;
                if (pmessage.subType == "HIR" || pmessage.subType == "UJH")
                {
                    if (items.Count > 0)
                    {
                        // Replaces the link with "Click". For example, body "Join LINK now" with
                        // link "LINK" at index 5 gives "Join " plus a space, "Click", and
                        // Substring(9, 13 - 4 - 5) = " now", producing "Join  Click now".
                        sbMessage.Append(pmessage.body.Substring(0, pmessage.body.IndexOf(items[0].Value))).Append(" ");
                        sbMessage.Append("Click");
                        int index = pmessage.body.IndexOf(items[0].Value);
                        sbMessage.Append(pmessage.body.Substring(index + items[0].Value.Length, pmessage.body.Length - items[0].Value.Length - index));
                        ishuddlemsg = true;
                    }
                }
               
                    if (ishuddlemsg)
                    {
                        // The join button carries the whole message as its DataContext, so its
                        // handler can read the huddle details from it.
                        pucChatMessageControl.btnJoinHuddle.DataContext = pmessage;
                        pucChatMessageControl.Textborder.Visibility = System.Windows.Visibility.Collapsed;
                        pucChatMessageControl.txtSendBlock.Visibility = System.Windows.Visibility.Collapsed;
                        pucChatMessageControl.HuddleControl.Visibility = System.Windows.Visibility.Visible;
                        pucChatMessageControl.tblkhuddlemsg.Text = sbMessage.ToString();
                    }
                    else
                    {

                        // Builds the text before the link, the hyperlink and the text after it as
                        // separate inlines. sbMessage mirrors the same plain text so its width can
                        // be measured.
                        Paragraph paragraph = new Paragraph();
                        //Create a run of text
                        paragraph.Inlines.Add(Helper.CreateTextComponent(pmessage.body.Substring(0, pmessage.body.IndexOf(items[0].Value))));
                        //append the first part of the message to string
                        sbMessage.Append(pmessage.body.Substring(0, pmessage.body.IndexOf(items[0].Value))).Append(" ");
                        //Create hyper link
                        Run linkHypr = new Run("Click here");
                        // The link shows "Click here" in place of the raw URL. The hyperlink's
                        // DataContext holds the message so the handler can recover the target.
                        Hyperlink hypLink = new Hyperlink(linkHypr);
                        //check if the link is huddle link or normal link
                        if (pmessage.subType == "HIR" || pmessage.subType == "UJH")
                        {
                            // Huddle subtypes would get the huddle handler. All other subtypes
                            // open the link through the screen's general hyperlink handler.
                            hypLink.Click += new RoutedEventHandler(chatScreen.hyperLinkHuddle_Click);
                        }
                        else
                        {
                            hypLink.Click += new RoutedEventHandler(chatScreen.hyperLink_Click);
                        }
                        hypLink.DataContext = pmessage;

                        paragraph.Inlines.Add(hypLink);
                        sbMessage.Append("Click here ");
                        int index = pmessage.body.IndexOf(items[0].Value);
                        //append the second part of the message to string
                        paragraph.Inlines.Add(Helper.CreateTextComponent(pmessage.body.Substring(index + items[0].Value.Length, pmessage.body.Length - items[0].Value.Length - index)));
                        sbMessage.Append(pmessage.body.Substring(index + items[0].Value.Length, pmessage.body.Length - items[0].Value.Length - index));
                        FlowDocument fd = new FlowDocument();
                        fd.Blocks.Add(paragraph);
                        pucChatMessageControl.txtSendBlock.Document = fd;
                        // Page width is the measured text width plus 20, so short messages get a
                        // narrow bubble instead of filling the row.
                        pucChatMessageControl.txtSendBlock.Document.PageWidth = Helper.MeasureString(sbMessage.ToString(), pucChatMessageControl.txtSendBlock, chatScreen.ConfiguredFontSize) + 20;
                        double actualWidth = chatScreen.ActualWidth;
                        // ActualWidth is 0 before layout has run, so 400 is used as a fallback
                        // width.
                        if (actualWidth == 0)
                        {
                            actualWidth = 400;
                        }
                        // Caps the bubble at 60 percent of the screen. For example, with width 400
                        // and measured text 300, PageWidth is 320; since 340 exceeds 240, it is
                        // reset to 260.
                        if (pucChatMessageControl.txtSendBlock.Document.PageWidth + 20 > (actualWidth * 0.6))
                        {
                            pucChatMessageControl.txtSendBlock.Document.PageWidth = (actualWidth * 0.6) + 20;
                        }
                    }
                
            }
            catch (Exception ex)
            {
                // On failure, the control keeps the share text and any inlines set so far, and the
                // error is logged with its stack trace.
                Helper.WriteToLogFile("SendChatMessageControl.cs CheckLinkFinder ::" + ex.Message + " :: " + ex.StackTrace, LoggingLevel.Error, null, true);
            }
            return pucChatMessageControl;
        }
        /// <summary>
        /// Sets delivery icons and the timestamp for a sent or self-pushed message, and registers
        /// locally sent bubbles in chatScreen.sentMessages keyed by message id. One-to-one chats
        /// can show seen status. Group and huddle chats always show the half acknowledgement for
        /// self pushes.
        /// </summary>
        private UC_ChatSendMessageControl SetSend(MessageData pmessage, UC_ChatSendMessageControl pucChatMessageControl, Boolean pblnisSent, Boolean isTypedMessage, Boolean isselfPushMessage)
        {
            try
            {

                // Conversations whose type is neither "groupchat" nor "huddle" are treated as
                // one-to-one and can show a seen state.
                if (chatScreen.conversation.type != "groupchat" && chatScreen.conversation.type != "huddle")
                {
                    // Only locally sent messages are registered, and only once per id, so later
                    // status updates can find their bubble.
                    if (!isselfPushMessage && !chatScreen.sentMessages.ContainsKey(pmessage.id))
                    {
                        chatScreen.sentMessages.Add(pmessage.id, pucChatMessageControl);
                    }
                    if (isselfPushMessage == true)
                    {
                        // An empty delivery status on a self push is treated as "Delivered", so
                        // the half acknowledgement shows. A null status is left as is and falls
                        // through to the same half acknowledgement.
                        if (pmessage.msg_delivery_status == string.Empty)
                        {
                            pmessage.msg_delivery_status = "Delivered";
                        }
                        pucChatMessageControl.imgRefreshSend.Visibility = System.Windows.Visibility.Collapsed;
                        pucChatMessageControl.imgChatClose.Visibility = System.Windows.Visibility.Collapsed;
                        // The comparison ignores case, so "seen" and "Seen" both switch to the
                        // full acknowledgement icon.
                        if (pmessage.msg_delivery_status != null && pmessage.msg_delivery_status.ToUpper() == "SEEN")
                        {
                            pucChatMessageControl.imgHalfAck.Visibility = System.Windows.Visibility.Collapsed;
                            pucChatMessageControl.imgFullAck.Visibility = System.Windows.Visibility.Visible;
                        }
                        else
                        {
                            pucChatMessageControl.imgHalfAck.Visibility = System.Windows.Visibility.Visible;
                            pucChatMessageControl.imgFullAck.Visibility = System.Windows.Visibility.Collapsed;
                        }
                    }
                    else
                    {

                        // WebSocketState.Open shows the resend icon. Any other state shows the
                        // close marker and logs a failed attachment send.
                        if (ChatScreen.MySocketEngine.ConnectionStatus == System.Net.WebSockets.WebSocketState.Open)
                        {
                            pucChatMessageControl.imgRefreshSend.Visibility = System.Windows.Visibility.Visible;
                        }
                        else
                        {

                            pucChatMessageControl.imgChatClose.Visibility = System.Windows.Visibility.Visible;
                            SeldaTra.GoogleAnalyticsLogger.LogEvent("Message", "Attachment Sent", "Failed");
                        }

                    }
                }
                else
                {
                    // Group and huddle chats register sent bubbles the same way as one-to-one
                    // chats.
                    if (!isselfPushMessage && !chatScreen.sentMessages.ContainsKey(pmessage.id))
                    {
                        chatScreen.sentMessages.Add(pmessage.id, pucChatMessageControl);
                    }
                    // Self pushes in group and huddle chats always show the half acknowledgement,
                    // whatever their delivery status.
                    if (isselfPushMessage == true)
                    {
                        pucChatMessageControl.imgRefreshSend.Visibility = System.Windows.Visibility.Collapsed;
                        pucChatMessageControl.imgChatClose.Visibility = System.Windows.Visibility.Collapsed;
                        pucChatMessageControl.imgFullAck.Visibility = System.Windows.Visibility.Collapsed;
                        pucChatMessageControl.imgHalfAck.Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        // The same socket check as for one-to-one chats. An open socket shows the
                        // resend icon, and any other state shows the close marker and logs the
                        // failed send event.
                        if (ChatScreen.MySocketEngine.ConnectionStatus == System.Net.WebSockets.WebSocketState.Open)
                        {
                            pucChatMessageControl.imgRefreshSend.Visibility = System.Windows.Visibility.Visible;
                        }
                        else
                        {

                            pucChatMessageControl.imgChatClose.Visibility = System.Windows.Visibility.Visible;
                            SeldaTra.GoogleAnalyticsLogger.LogEvent("Message", "Attachment Sent", "Failed");
                        }

                    }
                }
                // A message just sent uses the current time. Otherwise the time is derived from
                // msgID as in SetSendChatMessageControl, and a missing msgID falls back to now.
                if (pblnisSent)
                {
                    pucChatMessageControl.txtchatSendTime.Text = chatScreen.GetDateFormat(System.DateTime.Now, false);
                }
                else
                {
                    if (pmessage.msgID != null && pmessage.msgID != "")
                    {
                        pucChatMessageControl.txtchatSendTime.Text = chatScreen.GetDateFormat(Helper.GetDateTime(Convert.ToInt64(pmessage.msgID) / 1000), false);
                    }
                    else
                    {
                        pucChatMessageControl.txtchatSendTime.Text = chatScreen.GetDateFormat(System.DateTime.Now, false);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SendChatMessageControl.cs SetSend ::" + ex.Message + " :: " + ex.StackTrace, LoggingLevel.Error, null, true);
            }
            return pucChatMessageControl;
        }
        /// <summary>
        /// Sends the files queued on the chat screen. A conversation marked "#NEW#" is first
        /// created from the chosen recipients on a separate thread. Otherwise the existing
        /// conversation's upload is triggered and the pending list and attachment strip are
        /// cleared.
        /// </summary>
        public void SendFileChatMessage()
        {
            try
            {
                if (chatScreen != null)
                {
                    // "#NEW#" marks a conversation that does not exist yet, so recipients must be
                    // collected before anything can be sent.
                    if (chatScreen.conversation.userID == "#NEW#")
                    {
                        string strUSERIDs = string.Empty;
                        string strMailIDs = string.Empty;
                        int singlegroupChat = -1;
                        string conversationID = string.Empty;
                        string conversatinScreenName = string.Empty;
                        // Fills the recipient user ids, mail ids, conversation id and screen name
                        // from the screen's current selection. The group flag is received but not
                        // used here.
                        chatScreen.GetUserIDs(out strUSERIDs, out strMailIDs, out singlegroupChat, out conversationID, out conversatinScreenName);
                        // Nothing is started when neither user ids nor mail ids were found, and
                        // the queued files are left in place.
                        if (strUSERIDs != string.Empty || strMailIDs != string.Empty)
                        {
                            Thread thrd = new Thread(() =>
                          {
                              chatScreen.handleStartNewConversation(null, string.Empty, strUSERIDs, strMailIDs, conversationID, conversatinScreenName);
                          });
                            // The thread is single-threaded apartment before Start, so code it
                            // runs can create WPF objects.
                            thrd.SetApartmentState(ApartmentState.STA);
                            thrd.Start();
                        }
                    }
                    else
                    {
                        // The upload list and attachment strip are reset only after UpdataChatFile
                        // returns, so their contents are still in place while it runs.
                        chatScreen.UpdataChatFile(string.Empty, false);
                        chatScreen.listFileToUpload = new List<string>();
                        if (chatScreen.stkAttach.Children.Count > 0)
                        {
                            // Removes every attachment preview from the strip in one call. The
                            // count check skips the call when the strip is already empty.
                            chatScreen.stkAttach.Children.RemoveRange(0, chatScreen.stkAttach.Children.Count);
                        }
                    }
                }
            }
            #region "Getting_Excepion"	
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SendChatMessageControl.cs SendFileChatMessage ::" + ex.Message + " :: " + ex.StackTrace, LoggingLevel.Error, null, true);
            }
            #endregion
        }
    }
}
