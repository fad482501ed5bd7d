/*
 * Turns a chat message control into a video attachment tile with a preview image.
 * SetVideoThumbnailForcontrol picks the send or receive path from isSent. Each path hides the
 * generic file block and shows the share block, and copies the preview addresses from pmessage
 * onto the message object the control already holds. It then wires the play click to the
 * ChatScreen handler and sets the Play, download and open-location menu items. When the
 * download_url is in the shared cache and that file exists, video tiles offer open location
 * instead of download. Each path then starts a new thread that fetches the preview through
 * ImageThumbnail into the Temp folder.
 */
using DorteVan.Data;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Threading;
using SeldaTra;

namespace DorteVan
{
    /// <summary>
    /// For SetVideoThumbnailForControl Class
    /// </summary>
    public class SetVideoThumbnailForControl
    {
        /// <summary>
        /// Supplies the click handler and MainFrameControl used by the tiles; when null,
        /// SetVideoThumbnailForcontrol does nothing.
        /// </summary>
        ChatScreen chatScreen;

        /// <summary>
        /// For setting video thumnail
        /// </summary>
        public SetVideoThumbnailForControl(ChatScreen chatScreen)
        {
            this.chatScreen = chatScreen;
        }

        /// <summary>
        /// For SetVideoThumbnailForcontrol to set thumbnail for attachments
        /// </summary>
        /// <param name="pucChatMessageControl">pucChatMessageControl</param>
        /// <param name="pmessage">pmessage</param>
        /// <param name="isSent">isSent</param>
        public void SetVideoThumbnailForcontrol(object pucChatMessageControl, Data.MessageData pmessage, bool isSent)
        {
            // Each path has its own catch, so a failure inside it is logged under that path's name
            // rather than here.
            try
            {
                if (chatScreen != null)
                {
                    // These stay null; each path assigns its own parameter from
                    // pucChatMessageControl, so nothing flows back into these locals.
                    UC_ChatSendMessageControl pSendMessageControl = null;
                    UC_ChatReceiveMessageControl pReceiveMessageControl = null;
                    // isSent must match the control's real type: the as casts in the paths yield
                    // null for a mismatch, and the first member access then throws and is logged.
                    if (isSent)
                    {
                        SendMessageControl(pSendMessageControl, pucChatMessageControl, pmessage, isSent);
                    }
                    else
                    {
                        ReceiveMessageControl(pReceiveMessageControl, pucChatMessageControl, pmessage, isSent);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SetVideoThumbnailForControl.cs SetVideoThumbnailForcontrol" + ex.Message);
            }
        }

        /// <summary>
        /// For ReceiveMessageControl
        /// </summary>
        private void ReceiveMessageControl(UC_ChatReceiveMessageControl pReceiveMessageControl, object pucChatMessageControl, Data.MessageData pmessage, bool isSent)
        {
            try
            {
                pReceiveMessageControl = pucChatMessageControl as UC_ChatReceiveMessageControl;
                pReceiveMessageControl.grdshare.Visibility = Visibility.Visible;
                pReceiveMessageControl.FileControl.Visibility = System.Windows.Visibility.Collapsed;
                // The control's FileControl must already carry a MessageData in Tag. Only the two
                // preview fields of pmessage are copied onto it, and that object, not pmessage, is
                // what the click handlers receive through Tag.
                Data.MessageData chatMessage = pReceiveMessageControl.FileControl.Tag as Data.MessageData;
                chatMessage.preview_medium = pmessage.preview_medium;
                chatMessage.preview_small = pmessage.preview_small;
                pReceiveMessageControl.imgshare.Tag = chatMessage;
                pReceiveMessageControl.imgshare.DataContext = pucChatMessageControl;
                // Subscribed with +=, so a second call for the same control makes one click invoke
                // the handler twice.
                pReceiveMessageControl.imgshare.MouseLeftButtonUp += new MouseButtonEventHandler(chatScreen.imgshare_MouseLeftButtonUp);
                // The play icon and video menu setup apply only to a content type beginning with
                // 'video', for example 'video/mp4'; a null contentType throws here.
                if (pmessage.contentType.StartsWith("video"))
                {
                    pReceiveMessageControl.imgVideoPlay.Visibility = System.Windows.Visibility.Visible;
                    pReceiveMessageControl.imgVideoPlay.Tag = chatMessage;
                    pReceiveMessageControl.imgVideoPlay.DataContext = pucChatMessageControl;
                    pReceiveMessageControl.imgVideoPlay.MouseLeftButtonUp += new MouseButtonEventHandler(chatScreen.imgshare_MouseLeftButtonUp);
                    pReceiveMessageControl.manuOpenImage.Header = " Play";
                    pReceiveMessageControl.manuOpenFilelocImage.Visibility = Visibility.Collapsed;
                    pReceiveMessageControl.menuVideoImageFileDownload.Visibility = Visibility.Visible;
                    pReceiveMessageControl.imgfileupdown.Visibility = Visibility.Collapsed;
                    pReceiveMessageControl.txtSendBlock_Img = pReceiveMessageControl.txtSendBlock_File;
                }
                // A cache entry counts only when its file still exists on disk; an entry whose
                // file is gone leaves the download menu in place.
                if (FileUtilities.FenrodorShareChatImages_Cache != null && pmessage.download_url != null && FileUtilities.FenrodorShareChatImages_Cache.ContainsKey(pmessage.download_url) && (FileUtilities.FenrodorShareChatImages_Cache[pmessage.download_url] != null && File.Exists(FileUtilities.FenrodorShareChatImages_Cache[pmessage.download_url])))
                {
                    if (pmessage.contentType.StartsWith("video"))
                    {
                        pReceiveMessageControl.manuOpenFilelocImage.Visibility = Visibility.Visible;
                        pReceiveMessageControl.menuVideoImageFileDownload.Visibility = Visibility.Collapsed;
                    }
                    pReceiveMessageControl.imgfileupdown.Visibility = Visibility.Collapsed;
                }
                // ImageThumbnail gets the progress bar, image, menus and the control itself so the
                // download can update them; this path passes imageProgressBar where the send path
                // passes fileProgressBar.
                ImageThumbnail imgthumbnail = new ImageThumbnail(chatScreen.MainFrameControl, pReceiveMessageControl.imageProgressBar, pReceiveMessageControl.imgshare, pReceiveMessageControl.FileControl, pReceiveMessageControl.imgfileupdown, pReceiveMessageControl.FilegridMoreMenuImage, pReceiveMessageControl.menuVideoImageFileDownload, pReceiveMessageControl.manuOpenFilelocImage, pucChatMessageControl);
                Thread th = new Thread(() =>
                {
                    // preview_medium is used when non-empty, otherwise preview_small even if that
                    // is empty too. The file name is 'chat_Prev' plus attachmentId, so attachment
                    // 42 is saved as 'chat_Prev42'.
                    if (pmessage.preview_medium != string.Empty && pmessage.preview_medium != null)
                        imgthumbnail.DownlodChatShareImage("chat_Prev" + pmessage.attachmentId, pmessage.preview_medium, "Preview", "png", Helper.GetFenroDorDataPath() + "\\Temp", false);
                    else
                        imgthumbnail.DownlodChatShareImage("chat_Prev" + pmessage.attachmentId, pmessage.preview_small, "Preview", "png", Helper.GetFenroDorDataPath() + "\\Temp", false);
                });
                // WPF objects need an STA thread. The thread is not marked as background, so a
                // download still running keeps the process alive until it ends.
                th.SetApartmentState(ApartmentState.STA);
                th.Start();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SetVideoThumbnailForControl.cs ReceiveMessageControl" + ex.Message);
            }
        }

        /// <summary>
        /// For SendMessageControl
        /// </summary>
        private void SendMessageControl(UC_ChatSendMessageControl pSendMessageControl, object pucChatMessageControl, Data.MessageData pmessage, bool isSent)
        {
            try
            {
                pSendMessageControl = pucChatMessageControl as UC_ChatSendMessageControl;
                // The send control gets a back reference to the screen, which the receive path
                // does not set.
                pSendMessageControl.chatScreenObj = chatScreen;
                pSendMessageControl.imgVideoPlay.Visibility = System.Windows.Visibility.Visible;
                pSendMessageControl.FileControl.Visibility = System.Windows.Visibility.Collapsed;
                pSendMessageControl.grdshare.Visibility = Visibility.Visible;
                pSendMessageControl.imgshare.Cursor = Cursors.Hand;
                pSendMessageControl.imgVideoPlay.Visibility = Visibility.Visible;
                // Sent tiles take the message from Sentmessage rather than from a Tag; it must be
                // non-null or the copy below throws.
                Data.MessageData chatMessage = pSendMessageControl.Sentmessage;
                chatMessage.preview_medium = pmessage.preview_medium;
                chatMessage.preview_small = pmessage.preview_small;
                pSendMessageControl.imgVideoPlay.Tag = chatMessage;
                // DataContext is the send control itself, the same object passed in as
                // pucChatMessageControl.
                pSendMessageControl.imgVideoPlay.DataContext = pSendMessageControl;
                // Only the play icon gets a click handler here; imgshare gets a hand cursor but,
                // unlike the receive path, no handler in this method.
                pSendMessageControl.imgVideoPlay.MouseLeftButtonUp += new MouseButtonEventHandler(chatScreen.imgshare_MouseLeftButtonUp);
                // The Play header and download menu are set without checking contentType; here the
                // video check applies only inside the cache branch below.
                pSendMessageControl.manuOpenImage.Header = " Play";
                pSendMessageControl.manuOpenFilelocImage.Visibility = Visibility.Collapsed;
                pSendMessageControl.menuVideoImageFileDownload.Visibility = Visibility.Visible;
                pSendMessageControl.imgfileupdown.Visibility = Visibility.Collapsed;
                pSendMessageControl.txtSendBlock_Img = pSendMessageControl.txtSendBlock_File;
                if (FileUtilities.FenrodorShareChatImages_Cache != null && pmessage.download_url != null && FileUtilities.FenrodorShareChatImages_Cache.ContainsKey(pmessage.download_url) && (FileUtilities.FenrodorShareChatImages_Cache[pmessage.download_url] != null && File.Exists(FileUtilities.FenrodorShareChatImages_Cache[pmessage.download_url])))
                {
                    if (pmessage.contentType.StartsWith("video"))
                    {
                        pSendMessageControl.manuOpenFilelocImage.Visibility = Visibility.Visible;
                        pSendMessageControl.menuVideoImageFileDownload.Visibility = Visibility.Collapsed;
                    }
                    pSendMessageControl.imgfileupdown.Visibility = Visibility.Collapsed;
                }
                // Same thumbnail setup as the receive path, but with the send control's
                // fileProgressBar.
                ImageThumbnail imgthumbnail = new ImageThumbnail(chatScreen.MainFrameControl, pSendMessageControl.fileProgressBar, pSendMessageControl.imgshare, pSendMessageControl.FileControl, pSendMessageControl.imgfileupdown, pSendMessageControl.FilegridMoreMenuImage, pSendMessageControl.menuVideoImageFileDownload, pSendMessageControl.manuOpenFilelocImage, pucChatMessageControl);
                Thread th = new Thread(() =>
                {
                    if (pmessage.preview_medium != string.Empty && pmessage.preview_medium != null)
                        imgthumbnail.DownlodChatShareImage("chat_Prev" + pmessage.attachmentId, pmessage.preview_medium, "Preview", "png", Helper.GetFenroDorDataPath() + "\\Temp", false);
                    else
                        imgthumbnail.DownlodChatShareImage("chat_Prev" + pmessage.attachmentId, pmessage.preview_small, "Preview", "png", Helper.GetFenroDorDataPath() + "\\Temp", false);
                });
                // Same STA, non-background download thread as in the receive path.
                th.SetApartmentState(ApartmentState.STA);
                th.Start();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SetVideoThumbnailForControl.cs SendMessageControl" + ex.Message);
            }
        }
    }
}
