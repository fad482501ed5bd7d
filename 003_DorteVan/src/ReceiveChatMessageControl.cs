/*
 * Fills in one received-message bubble (a UC_ChatReceiveMessageControl) from a MessageData,
 * reading width, font size, colours, resources, handlers and shared message dictionaries from the
 * ChatScreen given to the constructor. SetReceiveChatMessageControl is the public entry point. It
 * calls Init to set identifiers and hook events, then picks a body layout by subType: rich text
 * through Helper.AddedURLS, a layout built around the first link in CheckLinkFinder, or an
 * attachment card in AttachmentMessage. It then sets the sender name and calls SetData for the
 * photo and time. Errors caught in the try blocks are logged and not rethrown, so a failure leaves
 * the bubble partly filled. For image and video previews, AttachmentMessage starts a background
 * STA thread, so the preview picture can arrive after the call has returned.
 */
using DorteVan.Data;
using DorteVan.HelperClasses;
using SeldaTra;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DorteVan
{
    /// <summary>
    /// Keeps no per-message state of its own; everything about a message is written onto the
    /// control passed to each call.
    /// </summary>
    public class ReceiveChatMessageControl
    {
        /// <summary>
        /// The screen that every step reads from or writes to; it is set once by the constructor.
        /// </summary>
        ChatScreen chatScreen = null;

        /// <summary>
        /// Created the first time an attachment caption needs emoji rendering, then reused for
        /// later captions handled by this instance.
        /// </summary>
        Send_Receive_TextHelper send_Receive_TextHelper = null;

        public ReceiveChatMessageControl(ChatScreen chatScreen)
        {
            this.chatScreen = chatScreen;
        }

        /// <summary>
        /// The steps run in a fixed order. Init comes first so MsgId, userID and the event hookups
        /// exist before any body is rendered; then the body is built, then the name is set, then
        /// SetData runs. An exception anywhere in this try is logged and skips the remaining steps,
        /// including the name, photo and time.
        /// </summary>
        public void SetReceiveChatMessageControl(MessageData pmessage, UC_ChatReceiveMessageControl pucChatMessageControl, bool pblnisSent, bool isTypedMessage)
        {
            try
            {
                Init(pmessage, pucChatMessageControl, pblnisSent, isTypedMessage);

                // Any subType other than these four codes, null included, takes the plain path.
                // The body is rendered into txtReceiveBlock with the screen's width, font size and
                // receive colours.
                if (pmessage.subType != "UFO" && pmessage.subType != "HIR" && pmessage.subType != "UJH" && pmessage.subType != "EIM")
                {
                    Helper.AddedURLS(pucChatMessageControl.txtReceiveBlock, pmessage.body, chatScreen.ActualWidth, false, pucChatMessageControl.txtTotalAcknowlegedStatus, pmessage.is_ack_required, chatScreen.ConfiguredFontSize, chatScreen.ConfiguredChatReceiveBubbleColor, chatScreen.ConfiguredChatReceiveBubbleForegroundColor, pucChatMessageControl.brdrReceiveMSGGrid,
                        pucChatMessageControl.FileControlBorder, pucChatMessageControl.HuddeleControl, pucChatMessageControl.grdshareBorder);
                    // Only this path clears the share text; CheckLinkFinder fills it with the raw
                    // body instead.
                    pucChatMessageControl.txtchatReceiveShareMessage.Text = String.Empty;
                }
                else
                {
                    // check multiple link
                    List<SeldaTra.LinkItem> list = SeldaTra.LinkFinder.Find(pmessage.body);
                    // For the four listed codes the body is first scanned for links. When at least
                    // one is found, CheckLinkFinder builds the layout around the first link only,
                    // whatever the subType.
                    if (list.Count > 0)
                    {
                        pucChatMessageControl = CheckLinkFinder(pmessage, pucChatMessageControl, pblnisSent, isTypedMessage, list);
                    }
                    else if (pmessage.subType == "HIR" || pmessage.subType == "UJH")
                    {
                        // HIR and UJH messages with no link fall back to the same AddedURLS
                        // rendering as plain messages. An EIM message with no link gets no body
                        // rendering in this method.
                        Helper.AddedURLS(pucChatMessageControl.txtReceiveBlock, pmessage.body, chatScreen.ActualWidth, false, pucChatMessageControl.txtTotalAcknowlegedStatus, pmessage.is_ack_required, chatScreen.ConfiguredFontSize, chatScreen.ConfiguredChatReceiveBubbleColor, chatScreen.ConfiguredChatReceiveBubbleForegroundColor, pucChatMessageControl.brdrReceiveMSGGrid,
                        pucChatMessageControl.FileControlBorder, pucChatMessageControl.HuddeleControl, pucChatMessageControl.grdshareBorder);
                    }
                    // This test does not depend on the link branch, so a UFO message whose body
                    // holds a link goes through both CheckLinkFinder and AttachmentMessage.
                    if (pmessage.subType == "UFO")
                    {
                        // Both helpers return the same control they were given, so this
                        // reassignment keeps the same instance.
                        pucChatMessageControl = AttachmentMessage(pmessage, pucChatMessageControl, pblnisSent, isTypedMessage);
                    }
                }

                // Set for every subType, provided no earlier step threw inside this try.
                pucChatMessageControl.txtchatUseName.Text = pmessage.userName;
                SetData(pmessage, pucChatMessageControl, pblnisSent, isTypedMessage);
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("ReceiveChatMessageControl.cs SetReceiveChatMessageControl::" + ex.Message, LoggingLevel.Exception, null, true);
            }
        }

        /// <summary>
        /// Picks the sender picture from the first source that applies: the group image for EIM,
        /// the colleague master-list row, a cached file in the data path's Temp folder, or the
        /// bundled default plus a placeholder. The time text is set after the catch, so it is
        /// filled even when the picture lookup failed.
        /// </summary>
        private void SetData(MessageData pmessage, UC_ChatReceiveMessageControl pucChatMessageControl, bool pblnisSent, bool isTypedMessage)
        {
            // Stays null when the colleague table is missing or a fetch has started, which sends
            // the code to the file fallback below.
            DataRow[] filterdRows = null;

            try
            {
                // The code is compared after ToUpper, so "eim" also matches; a null or empty
                // subType goes to the colleague path.
                if (!string.IsNullOrEmpty(pmessage.subType) && pmessage.subType.ToUpper() == "EIM")
                {
                    // Bundled pack resource, used as the group picture unless the message carries
                    // a different groupImage.
                    string huddleImgUrl = "pack://application:,,,/Resources/UserControl/s.png";

                    // Only a groupImage that differs from the bundled URI is downloaded, through
                    // ImageThumbnail.DownlodChatImage, and the returned string becomes the image
                    // URI. A null groupImage makes Equals throw; the catch then shows the default
                    // user picture.
                    if (!pmessage.groupImage.Equals(huddleImgUrl))
                    {
                        huddleImgUrl = ImageThumbnail.DownlodChatImage(pmessage.from, pmessage.groupImage);
                    }

                    if (huddleImgUrl.StartsWith("/"))
                    {
                        pucChatMessageControl.imgchatUserPhoto.Source = new BitmapImage(new Uri(huddleImgUrl));
                    }
                    else
                    {
                        pucChatMessageControl.imgchatUserPhoto.Source = new BitmapImage(new Uri(huddleImgUrl));
                    }
                    // Shows the photo grid and collapses the placeholder grid, the same pair of
                    // settings the colleague branch uses.
                    pucChatMessageControl.gridProfileImage.Visibility = Visibility.Visible;
                    pucChatMessageControl.gridProfilePlaceHolder.Visibility = Visibility.Collapsed;
                }
                else
                {
                    // The table is read only while UC_ChatColleaguesList.IsFetchStarted is false.
                    if (chatScreen.MainFrameControl.chatColleaguesListControl.chatColleagueMasterList != null && !UC_ChatColleaguesList.IsFetchStarted)
                    {
                        // In a DataTable.Select filter, a single quote inside a quoted literal is
                        // written twice. An id such as ab'c becomes ab''c, so the quote cannot end
                        // the literal early. A null sender produces '' and compares against an
                        // empty string.
                        string fromFilterValue = pmessage.from == null ? null : pmessage.from.Replace("'", "''");
                        // Matches this sender's rows limited to chatconversation_type 'chat'; only
                        // the first row found is used below.
                        filterdRows = chatScreen.MainFrameControl.chatColleaguesListControl.chatColleagueMasterList.Select("[chatColleagueID] = '" + fromFilterValue + "' and chatconversation_type='chat'");
                    }
                    if (filterdRows != null && filterdRows.Length > 0)
                    {                        
                        // Both flags are read as strings and compared after ToUpper, so "True" and
                        // "true", or "Visible" and "VISIBLE", count the same.
                        string has_default_photo_Variable = filterdRows[0]["has_default_photo"].ToString();
                        // visibility for displaying the placeholder for the chatsection 
                        string gridProfilePlaceHolderVisibility = filterdRows[0]["gridProfilePlaceHolderVisibility"].ToString();
                        // verifying whether the the photo is the default photo
                        if (has_default_photo_Variable.ToUpper() == "TRUE" || gridProfilePlaceHolderVisibility.ToUpper() == "Visible".ToUpper())
                        {
                            // Either flag shows the ChatScreen placeholder for this sender instead
                            // of a photo.
                            chatScreen.setChatReceiveControlPlaceHolder(pucChatMessageControl, pmessage.from);
                        }
                        else
                        {
                            // Otherwise the row's chatPhoto string is loaded as the picture.
                            if (filterdRows[0]["chatPhoto"].ToString().StartsWith("/"))
                            {
                                pucChatMessageControl.imgchatUserPhoto.Source = new BitmapImage(new Uri(filterdRows[0]["chatPhoto"].ToString()));
                            }
                            else
                            {
                                pucChatMessageControl.imgchatUserPhoto.Source = new BitmapImage(new Uri(filterdRows[0]["chatPhoto"].ToString()));
                            }
                            // assigning the values for making the visibility of the components 
                            pucChatMessageControl.gridProfileImage.Visibility = Visibility.Visible;
                            pucChatMessageControl.gridProfilePlaceHolder.Visibility = Visibility.Collapsed;
                        }
                    }
                    else
                    {
                        // Reached when no colleague row was found. The file name is the
                        // conversation's userID in a one-to-one 'chat' conversation, and the
                        // message sender otherwise.
                        string userid = string.Empty;
                        if (chatScreen.conversation.type == "chat")
                        {
                            userid = chatScreen.conversation.userID;
                        }
                        else
                        {
                            userid = pmessage.from;
                        }
                        // First candidate is Temp\<userid>.png under Helper.GetFenroDorDataPath();
                        // for userid 42 that ends in \Temp\42.png.
                        string file_path = Helper.GetFenroDorDataPath() + "\\Temp\\" + userid + ".png";
                        if (File.Exists(file_path))
                        {
                            // Helper.GetMaxImagePathID derives a second path from the .png path.
                            // That path replaces the .png only when a file exists there; otherwise
                            // the .png itself is loaded.
                            string maxImagePathID = Helper.GetMaxImagePathID(file_path);
                            if (File.Exists(maxImagePathID))
                            {
                                file_path = maxImagePathID;
                            }
                            pucChatMessageControl.imgchatUserPhoto.Source = new BitmapImage(new Uri(file_path));
                        }
                        else
                        {
                            // Second candidate is the same name without an extension.
                            file_path = Helper.GetFenroDorDataPath() + "\\Temp\\" + userid;
                            if (File.Exists(file_path))
                            {
                                pucChatMessageControl.imgchatUserPhoto.Source = new BitmapImage(new Uri(file_path));
                            }
                            else
                            {
                                // When no cached file exists, the bundled default picture is set
                                // and the ChatScreen placeholder is also applied for the sender.
                                pucChatMessageControl.imgchatUserPhoto.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/chat_defaultuser.png"));
                                chatScreen.setChatReceiveControlPlaceHolder(pucChatMessageControl, pmessage.from);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("ReceiveChatMessageControl.cs SetData::" + ex.Message, LoggingLevel.Exception, null, true);
                // Any failure in the lookup still leaves the bundled default picture in place.
                pucChatMessageControl.imgchatUserPhoto.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/chat_defaultuser.png"));
            }

            // Typed messages get no timestamp here. For other messages, msgID is parsed as a
            // number and integer-divided by 1000 before Helper.GetDateTime; for example, 1234567
            // becomes 1234, dropping the last three digits. A non-numeric msgID throws from here,
            // and the caller's try logs it.
            if (!isTypedMessage)
            {
                pucChatMessageControl.txtchatReceiveTime.Text = chatScreen.GetDateFormat(Helper.GetDateTime(Convert.ToInt64(pmessage.msgID) / 1000), false);
            }
        }

        /// <summary>
        /// Builds one of two layouts around items[0] only; any later links stay inside the
        /// surrounding text. HIR and UJH get the huddle panel, and every other subType gets a
        /// FlowDocument with a hyperlink. The StringBuilder sd collects the plain text, either for
        /// the panel or for measuring the document width.
        /// </summary>
        private UC_ChatReceiveMessageControl CheckLinkFinder(MessageData pmessage, UC_ChatReceiveMessageControl pucChatMessageControl, bool pblnisSent, bool isTypedMessage, List<SeldaTra.LinkItem> items)
        {
            try
            {
                StringBuilder sd = new StringBuilder();
                // The raw body is copied to the share text in both layouts.
                pucChatMessageControl.txtchatReceiveShareMessage.Text = pmessage.body;
                bool isclickPresent = false;
                // Only HIR and UJH set isclickPresent, so EIM and UFO always take the hyperlink
                // branch.
                if (pmessage.subType == "HIR" || pmessage.subType == "UJH")
                {
                    if (items.Count > 0)
                    {
                        // The link text must occur in the body, or IndexOf returns -1 and
                        // Substring throws into the catch. Worked example: body "abcLINKxyz" with
                        // link "LINK" gives index 3 and prefix "abc". The remainder starts at
                        // 3+4=7 with length 10-4-3=3, which is "xyz". The panel text becomes "abc
                        // Clickxyz".
                        sd.Append(pmessage.body.Substring(0, pmessage.body.IndexOf(items[0].Value))).Append(" ");
                        sd.Append("Click");
                        int startindex = pmessage.body.IndexOf(items[0].Value);
                        sd.Append(pmessage.body.Substring(startindex + items[0].Value.Length, pmessage.body.Length - items[0].Value.Length - startindex));

                        isclickPresent = true;
                    }
                }
                if (isclickPresent)
                {
                    // The message goes on btnJoinHuddle's DataContext. The text border and text
                    // block are collapsed and the huddle panel shows the rewritten text.
                    pucChatMessageControl.btnJoinHuddle.DataContext = pmessage;
                    pucChatMessageControl.Textborder.Visibility = Visibility.Collapsed;
                    pucChatMessageControl.txtReceiveBlock.Visibility = Visibility.Collapsed;
                    pucChatMessageControl.HuddleControl.Visibility = Visibility.Visible;
                    pucChatMessageControl.tblkhuddlemsg.Text = sd.ToString();
                }
                else
                {
                    // The paragraph is built as text before the link, then the hyperlink, then
                    // text after it. sd mirrors it with "Click here " even when the link reads
                    // "View Details", and that text is what gets measured.
                    Paragraph paragraph = new Paragraph();
                    paragraph.Inlines.Add(Helper.CreateTextComponent(pmessage.body.Substring(0, pmessage.body.IndexOf(items[0].Value))));
                    sd.Append(pmessage.body.Substring(0, pmessage.body.IndexOf(items[0].Value))).Append(" ");
                    string linkmessge = "Click here";
                    // EIM links read "View Details"; all others read "Click here".
                    if (pmessage.subType == "EIM")
                    {
                        linkmessge = "View Details";
                    }
                    Run run = new Run(linkmessge);
                    Hyperlink linkClick = new Hyperlink(run);
                    linkClick.Foreground = (SolidColorBrush)chatScreen.MainFrameControl.Resources["DefaultMSForegroundColor"];
                    // HIR, UJH and EIM are routed to hyperLinkHuddle_Click, and everything else to
                    // hyperLink_Click.
                    if (pmessage.subType == "HIR" || pmessage.subType == "UJH" || pmessage.subType == "EIM")
                    {
                        linkClick.Click += new RoutedEventHandler(chatScreen.hyperLinkHuddle_Click);
                    }
                    else
                    {
                        linkClick.Click += new RoutedEventHandler(chatScreen.hyperLink_Click);
                    }

                    // The message travels to the click handler on the hyperlink's DataContext.
                    linkClick.DataContext = pmessage;
                    paragraph.Inlines.Add(linkClick);
                    sd.Append("Click here ");
                    int startindex = pmessage.body.IndexOf(items[0].Value);
                    paragraph.Inlines.Add(Helper.CreateTextComponent(pmessage.body.Substring((startindex + items[0].Value.Length), pmessage.body.Length - items[0].Value.Length - startindex)));
                    sd.Append(pmessage.body.Substring((startindex + items[0].Value.Length), pmessage.body.Length - items[0].Value.Length - startindex));
                    FlowDocument document = new FlowDocument();
                    document.Blocks.Add(paragraph);
                    pucChatMessageControl.txtReceiveBlock.Document = document;

                    // The page width is the measured plain text plus 35. For example, a
                    // measurement of 300 gives 335.
                    pucChatMessageControl.txtReceiveBlock.Document.PageWidth = SeldaTra.Helper.MeasureString(sd.ToString(), pucChatMessageControl.txtReceiveBlock, chatScreen.ConfiguredFontSize) + 35;
                    double width = chatScreen.ActualWidth;
                    // ActualWidth is 0 before the screen has been laid out, so 450 stands in as
                    // the screen width.
                    if (width == 0)
                    {
                        width = 450;
                    }
                    // Caps the bubble near 60% of the screen. With width 450 the limit is 270;
                    // 335+20=355 exceeds it, so the page width becomes 270+20=290.
                    if (pucChatMessageControl.txtReceiveBlock.Document.PageWidth + 20 > width * 0.6)
                        pucChatMessageControl.txtReceiveBlock.Document.PageWidth = width * 0.6 + 20;
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("ReceiveChatMessageControl.cs CheckLinkFinder " + ex.Message, LoggingLevel.Exception, null, true);
            }
            // Returns the control it was given, also after a logged exception.
            return pucChatMessageControl;
        }

        // Attachmentmethod
        private UC_ChatReceiveMessageControl AttachmentMessage(MessageData pmessage, UC_ChatReceiveMessageControl pucChatMessageControl, bool pblnisSent, bool isTypedMessage)
        {
            // Attachment layouts. The text areas are collapsed first in every path. The preview
            // card is used when a preview is available; otherwise a video card or a generic file
            // card is built.
            try
            {
                pucChatMessageControl.Textborder.Visibility = Visibility.Collapsed;
                pucChatMessageControl.txtReceiveBlock.Visibility = Visibility.Collapsed;

                // The preview card needs an image, video or audio contentType, plus a small
                // preview or an audio type, and an attachmentName whose extension is not .PSD in
                // any letter case. Everything else falls through to the video or file layout
                // below.
                if (pmessage.contentType.StartsWith("image") || pmessage.contentType.StartsWith("video") || pmessage.contentType.StartsWith("audio"))
                {
                    if (!string.IsNullOrEmpty(pmessage.preview_small) || pmessage.contentType.StartsWith("audio"))
                    {
                        if (!Path.GetExtension(pmessage.attachmentName).ToUpper().Equals(".PSD"))
                        {
                            // The message goes on imgshare's Tag and the control on its
                            // DataContext; the play overlay below uses the same click handler and
                            // the same pair.
                            pucChatMessageControl.grdshare.Visibility = Visibility.Visible;
                            pucChatMessageControl.imgshare.Tag = pmessage;
                            pucChatMessageControl.imgshare.DataContext = pucChatMessageControl;
                            pucChatMessageControl.imgshare.MouseLeftButtonUp += new MouseButtonEventHandler(chatScreen.imgshare_MouseLeftButtonUp);
                            string[] contentTypes = pmessage.contentType.Split('/');

                            // Video and audio get the play overlay and a "Play" menu. The
                            // open-location entry stays hidden unless the cache check below finds
                            // the file on disk.
                            if (pmessage.contentType.StartsWith("video") || pmessage.contentType.StartsWith("audio"))
                            {
                                pucChatMessageControl.imgVideoPlay.Visibility = Visibility.Visible;
                                pucChatMessageControl.imgVideoPlay.Tag = pmessage;
                                pucChatMessageControl.imgVideoPlay.DataContext = pucChatMessageControl;
                                pucChatMessageControl.imgVideoPlay.MouseLeftButtonUp += new MouseButtonEventHandler(chatScreen.imgshare_MouseLeftButtonUp);
                                pucChatMessageControl.imgfileupdown.Visibility = Visibility.Collapsed;
                                pucChatMessageControl.manuOpenFilelocImage.Visibility = Visibility.Collapsed;
                                pucChatMessageControl.manuOpenImage.Header = " Play";
                                pucChatMessageControl.menuVideoImageFileDownload.Visibility = Visibility.Visible;
                            }

                            // FileUtilities.FenrodorShareChatImages_Cache maps a download_url to a
                            // local path. Only an entry whose file still exists calls
                            // DownloadedDone and, for video or audio, shows the open-location
                            // entry. A missing or stale entry calls Defaultmenu.
                            if (FileUtilities.FenrodorShareChatImages_Cache != null && pmessage.download_url != null && FileUtilities.FenrodorShareChatImages_Cache.ContainsKey(pmessage.download_url) && FileUtilities.FenrodorShareChatImages_Cache[pmessage.download_url] != null)
                            {
                                if (File.Exists(FileUtilities.FenrodorShareChatImages_Cache[pmessage.download_url]))
                                {
                                    if (pmessage.contentType.StartsWith("video") || pmessage.contentType.StartsWith("audio"))
                                    {
                                        pucChatMessageControl.manuOpenFilelocImage.Visibility = Visibility.Visible;
                                        pucChatMessageControl.menuVideoImageFileDownload.Visibility = Visibility.Collapsed;
                                    }
                                    pucChatMessageControl.imgfileupdown.Visibility = Visibility.Collapsed;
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

                            // For image and video, the preview is fetched on a new thread set to
                            // STA before Start, as WPF objects require. preview_medium is used
                            // when it is non-empty, otherwise preview_small. The file is saved as
                            // "chat_Prev" plus attachmentId, in png form, under Temp.
                            if (!pmessage.contentType.StartsWith("audio"))
                            {
                                ImageThumbnail imgthumbnail = new ImageThumbnail(chatScreen.MainFrameControl, pucChatMessageControl.imageProgressBar, pucChatMessageControl.imgshare, pucChatMessageControl.FileControl, pucChatMessageControl.imgfileupdown, pucChatMessageControl.FilegridMoreMenuImage, pucChatMessageControl.menuVideoImageFileDownload, pucChatMessageControl.manuOpenFilelocImage, pucChatMessageControl);
                                Thread th_getLoginThumb = new Thread(delegate ()
                                {
                                    if (pmessage.preview_medium != string.Empty && pmessage.preview_medium != null)
                                        imgthumbnail.DownlodChatShareImage("chat_Prev" + pmessage.attachmentId, pmessage.preview_medium, "Preview", "png", Helper.GetFenroDorDataPath() + "\\Temp", false);
                                    else
                                        imgthumbnail.DownlodChatShareImage("chat_Prev" + pmessage.attachmentId, pmessage.preview_small, "Preview", "png", Helper.GetFenroDorDataPath() + "\\Temp", false);
                                });
                                th_getLoginThumb.SetApartmentState(ApartmentState.STA);
                                th_getLoginThumb.Start();
                            }
                            else
                            {
                                // Audio has no picture preview and gets a fixed 190 by 100
                                // placeholder image.
                                pucChatMessageControl.imgshare.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/audio_placeholder_image.png"));
                                pucChatMessageControl.imgshare.Width = 190;
                                pucChatMessageControl.imgshare.Height = 100;
                            }

                            // A non-empty body without that anchor markup is shown as a caption
                            // with emoji. A null body passes the first test, throws in Contains
                            // and ends in the catch.
                            if (pmessage.body != string.Empty && !pmessage.body.Contains("<a target='_blank' href=\""))
                            {
                                if (send_Receive_TextHelper == null)
                                {
                                    send_Receive_TextHelper = new Send_Receive_TextHelper();
                                }
                                pucChatMessageControl.txtSendBlock_Img = send_Receive_TextHelper.GetMessageWithEmoji(pmessage.body, pucChatMessageControl.txtSendBlock_Img);
                                pucChatMessageControl.txtSendBlock_Img.Visibility = Visibility.Visible;
                            }
                            // This early return keeps the preview path out of the ReceiveMessages
                            // registration and the analytics event below.
                            return pucChatMessageControl;
                        }
                    }
                }
                // Reached by video without a small preview, or by a .PSD video.
                if (pmessage.contentType.StartsWith("video"))
                {
                    pucChatMessageControl.isVideoConverted = false;
                    pucChatMessageControl.FileControl.Visibility = Visibility.Collapsed;
                    pucChatMessageControl.grdshare.Visibility = Visibility.Visible;
                    pucChatMessageControl.imgshare.Cursor = Cursors.Hand;
                    pucChatMessageControl.imgshare.Tag = pmessage;
                    pucChatMessageControl.FileControl.Tag = pmessage;
                    pucChatMessageControl.imgshare.DataContext = pucChatMessageControl;
                    pucChatMessageControl.imgshare.MouseLeftButtonUp += new MouseButtonEventHandler(chatScreen.imgshare_MouseLeftButtonUp);
                    string[] contentTypes = pmessage.contentType.Split('/');

                    pucChatMessageControl.manuOpenFileloc.Visibility = Visibility.Collapsed;
                    pucChatMessageControl.menuVideoFileDownload.Visibility = Visibility.Visible;
                    pucChatMessageControl.manuOpen.Header = " Play";

                    // Records attachmentId against the message id only once, since Add would throw
                    // on a duplicate key.
                    if (!chatScreen.sentAttachmentMessages.Keys.Contains(pmessage.attachmentId))
                    {
                        chatScreen.sentAttachmentMessages.Add(pmessage.attachmentId, pmessage.id);
                    }
                    pucChatMessageControl.imgVideoPlay.IsEnabled = true;
                    pucChatMessageControl.imgVideoPlay.Opacity = 1;
                    pucChatMessageControl.imgVideoPlay.Visibility = Visibility.Visible;
                    pucChatMessageControl.imgVideoPlay.Tag = pmessage;
                    pucChatMessageControl.imgVideoPlay.DataContext = pucChatMessageControl;
                    pucChatMessageControl.imgVideoPlay.MouseLeftButtonUp += new MouseButtonEventHandler(chatScreen.imgshare_MouseLeftButtonUp);
                    pucChatMessageControl.manuOpenImage.Header = " Play";
                    pucChatMessageControl.manuOpenFilelocImage.Visibility = Visibility.Collapsed;
                    pucChatMessageControl.menuVideoImageFileDownload.Visibility = Visibility.Visible;
                    pucChatMessageControl.imgfileupdown.Visibility = Visibility.Collapsed;

                    // With no preview to fetch, a white bundled image stands in as the thumbnail.
                    string defaultVideothumb = "pack://application:,,,/Resources/UserControl/whiteimage.png";

                    if (defaultVideothumb != null && defaultVideothumb != "")
                    {
                        pucChatMessageControl.imgshare.Source = new BitmapImage(new Uri(defaultVideothumb));
                    }
                    //code used to check if the file is already downloaded in the user machine
                    if (FileUtilities.FenrodorShareChatImages_Cache != null && pmessage.download_url != null && FileUtilities.FenrodorShareChatImages_Cache.ContainsKey(pmessage.download_url) && FileUtilities.FenrodorShareChatImages_Cache[pmessage.download_url] != null)
                    {
                        if (File.Exists(FileUtilities.FenrodorShareChatImages_Cache[pmessage.download_url]))
                        {
                            if (pmessage.contentType.StartsWith("video") || pmessage.contentType.StartsWith("audio"))
                            {
                                pucChatMessageControl.manuOpenFileloc.Visibility = Visibility.Visible;
                                pucChatMessageControl.menuVideoFileDownload.Visibility = Visibility.Collapsed;
                            }
                            // The more-menu is shown once the file is known to be on disk.
                            pucChatMessageControl.FilegridMoreMenu.Visibility = Visibility.Visible;
                            pucChatMessageControl.imgfileupdown.Visibility = Visibility.Collapsed;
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

                    // The new bubble is scrolled into view in ChatListBox.
                    chatScreen.ChatListBox.ScrollIntoView(pucChatMessageControl);
                    // Registered under msgID only the first time, since Add would throw on a
                    // repeated key.
                    if (!chatScreen.ReceiveMessages.ContainsKey(pmessage.msgID))
                    {
                        chatScreen.ReceiveMessages.Add(pmessage.msgID, pucChatMessageControl);
                    }
                    if (pmessage.body != string.Empty && !pmessage.body.Contains("<a target='_blank' href=\""))
                    {
                        if (send_Receive_TextHelper == null)
                        {
                            send_Receive_TextHelper = new Send_Receive_TextHelper();
                        }
                        pucChatMessageControl.txtSendBlock_Img = send_Receive_TextHelper.GetMessageWithEmoji(pmessage.body, pucChatMessageControl.txtSendBlock_Img);
                        pucChatMessageControl.txtSendBlock_Img.Visibility = Visibility.Visible;
                    }
                }
                else
                {
                    // Generic file card for the remaining types (audio among them, when its name
                    // ends in .PSD); it is registered in ReceiveMessages under msgID like the
                    // video card.
                    if (!chatScreen.ReceiveMessages.ContainsKey(pmessage.msgID))
                    {
                        chatScreen.ReceiveMessages.Add(pmessage.msgID, pucChatMessageControl);
                    }
                    pucChatMessageControl.grdshare.Visibility = Visibility.Collapsed;
                    pucChatMessageControl.FileControl.Visibility = Visibility.Visible;
                    pucChatMessageControl.FileControl.Cursor = Cursors.Hand;
                    pucChatMessageControl.FileControl.Tag = pmessage;

                    pucChatMessageControl.FileControl.DataContext = pucChatMessageControl;
                    // Clicking the card goes to FileControl_MouseLeftButtonUp, which receives the
                    // message through Tag and the control through DataContext.
                    pucChatMessageControl.FileControl.MouseLeftButtonUp += new MouseButtonEventHandler(chatScreen.FileControl_MouseLeftButtonUp);

                    // Audio or video gets the "Play" menu and the download entry; open-location
                    // starts hidden.
                    if (pmessage.contentType.StartsWith("video") || pmessage.contentType.StartsWith("audio"))
                    {
                        pucChatMessageControl.FilegridMoreMenu.Visibility = Visibility.Visible;
                        pucChatMessageControl.imgfileupdown.Visibility = Visibility.Collapsed;
                        pucChatMessageControl.manuOpenFileloc.Visibility = Visibility.Collapsed;
                        pucChatMessageControl.manuOpen.Header = " Play";
                        pucChatMessageControl.menuVideoFileDownload.Visibility = Visibility.Visible;
                    }

                    if (pmessage.body != string.Empty && !pmessage.body.Contains("<a target='_blank' href=\""))
                    {
                        if (send_Receive_TextHelper == null)
                        {
                            send_Receive_TextHelper = new Send_Receive_TextHelper();
                        }
                        // The same caption is written to both the file and the image caption
                        // blocks.
                        pucChatMessageControl.txtSendBlock_File = send_Receive_TextHelper.GetMessageWithEmoji(pmessage.body, pucChatMessageControl.txtSendBlock_File);
                        pucChatMessageControl.txtSendBlock_File.Visibility = Visibility.Visible;

                        pucChatMessageControl.txtSendBlock_Img = send_Receive_TextHelper.GetMessageWithEmoji(pmessage.body, pucChatMessageControl.txtSendBlock_Img);
                        pucChatMessageControl.txtSendBlock_Img.Visibility = Visibility.Visible;
                    }

                    //code used to check if the file is already downloaded in the user machine
                    if (FileUtilities.FenrodorShareChatImages_Cache != null && pmessage.download_url != null && FileUtilities.FenrodorShareChatImages_Cache.ContainsKey(pmessage.download_url) && FileUtilities.FenrodorShareChatImages_Cache[pmessage.download_url] != null)
                    {
                        if (File.Exists(FileUtilities.FenrodorShareChatImages_Cache[pmessage.download_url]))
                        {
                            if (pmessage.contentType.StartsWith("video") || pmessage.contentType.StartsWith("audio"))
                            {
                                pucChatMessageControl.manuOpenFileloc.Visibility = Visibility.Visible;
                                pucChatMessageControl.menuVideoFileDownload.Visibility = Visibility.Collapsed;
                            }
                            pucChatMessageControl.FilegridMoreMenu.Visibility = Visibility.Visible;
                            pucChatMessageControl.imgfileupdown.Visibility = Visibility.Collapsed;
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

                    // The extension is passed without its dot; "report.pdf" gives "pdf", and the
                    // returned name is appended to the resource folder URI.
                    string fileIcon = "pack://application:,,,/Resources/UserControl/" + Helper.GetChatMediaFileIconFromExtension(Path.GetExtension(pmessage.attachmentName).TrimStart('.'),false);

                    if (fileIcon != null && fileIcon != "")
                    {
                        pucChatMessageControl.imgfile.Source = new BitmapImage(new Uri(fileIcon));
                        // The size string is parsed as a number for Helper.GetFileSize, and the
                        // result is shown after the name in parentheses.
                        pucChatMessageControl.filename.Text = pmessage.attachmentName + " (" + Helper.GetFileSize(Convert.ToInt64(pmessage.size)) + ")";
                    }

                    // Only the generic file path logs this analytics event, and it records the
                    // contentType.
                    SeldaTra.GoogleAnalyticsLogger.LogEvent("Message", "Attachment Received", "file type : " + pmessage.contentType.ToString());
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("ReceiveChatMessageControl.cs AttachmentMessage " + ex.Message, LoggingLevel.Exception, null, true);
            }
            return pucChatMessageControl;
        }


        /// <summary>
        /// Makes the receive grid visible, stores the sender, the screen and msgID on the control,
        /// and subscribes three ChatScreen handlers to the control's events.
        /// </summary>
        private void Init(MessageData pmessage, UC_ChatReceiveMessageControl pucChatMessageControl, bool pblnisSent, bool isTypedMessage)
        {
            try
            {
                pucChatMessageControl.RecieveMessageGrid.Visibility = Visibility.Visible;
                pucChatMessageControl.userID = pmessage.from;
                pucChatMessageControl.chatScreenObj = chatScreen;
                pucChatMessageControl.MsgId = pmessage.msgID;
                // Handlers are added with +=, so each call adds one more subscription to this
                // control.
                pucChatMessageControl.AcknowledgementReportRequest += new RoutedEventHandler(chatScreen.pucChatMessageControl_AcknowledgementReportRequest);
                pucChatMessageControl.MessageTap += new RoutedEventHandler(chatScreen.ChatMessageControl_MessageTap);
                pucChatMessageControl.MessageInitialsEntered += new RoutedEventHandler(chatScreen.ChatMessageControlOnMessageInitialsEntered);
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("ReceiveChatMessageControl.cs Init::" + ex.Message, LoggingLevel.Exception, null, true);
            }
        }
    }
}
