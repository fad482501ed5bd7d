/*
 * Starts a background download of a chat message's attachment and binds it to that message's
 * on-screen controls. It first picks the progress bar, cancel image, file grid, more-menu grid and
 * two menu items from either a receive or a send message control. The image set is used for images
 * and video previews, and the file set for everything else. It then disables the cancel image and
 * file grid and passes those controls to a new ImageThumbnail. A new STA thread calls
 * DownlodChatShareImage on it, using the caller's folder or the main frame's default download
 * path. Both the thread and the ImageThumbnail are added to the chat screen's lists before the
 * thread starts.
 */
namespace DorteVan
{
    using System;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using DorteVan.Data;
    using SeldaTra;
    using System.IO;
    public class DownloadChat_Files_Media
    {
        /// <summary>
        /// Supplies MainFrameControl and the two download lists; while it is null,
        /// DownloadChatFiles does nothing.
        /// </summary>
        private ChatScreen chatScreen;
        public DownloadChat_Files_Media(ChatScreen chatScreen)
        {
            this.chatScreen = chatScreen;
        }

        /// <summary>
        /// selectLocation is read with .Length, so it must not be null; an empty string means "use
        /// the default download path".
        /// </summary>
        public void DownloadChatFiles(object chatmessagecontrol, MessageData Messagedata, bool IsVideoPreview, string selectLocation)
        {
            try
            {
                if (this.chatScreen != null)
                {
                    ProgressBar prgDwn = null;
                    Image imgCancelFileDown = null;
                    Grid FileGridPop = null;
                    Image imgFileDwn = null;
                    Grid filegridMoreMenu1 = null;
                    MenuItem menuVideoFileDownload = null;
                    MenuItem manuOpenFileLocation = null;
                    if (chatmessagecontrol != null && Messagedata != null)
                    {
                        // The receive control is tried first, and the send control only when that
                        // cast fails.
                        UC_ChatReceiveMessageControl receivemessagecontrol = chatmessagecontrol as UC_ChatReceiveMessageControl;
                        if (receivemessagecontrol == null)
                        {
                            UC_ChatSendMessageControl sendmessagecontrol = chatmessagecontrol as UC_ChatSendMessageControl;
                            if (sendmessagecontrol != null)
                            {
                                // On the send side an image whose attachment ends in .PSD in any
                                // letter case (for example "logo.psd") still uses the file
                                // controls rather than the image controls.
                                if (Messagedata.contentType.StartsWith("image") || IsVideoPreview == true)
                                {
                                    if (!Path.GetExtension(Messagedata.attachmentName).ToUpper().Equals(".PSD"))
                                    {
                                        prgDwn = sendmessagecontrol.imageProgressBar;
                                        filegridMoreMenu1 = sendmessagecontrol.FilegridMoreMenuImage;
                                        menuVideoFileDownload = sendmessagecontrol.menuVideoImageFileDownload;
                                        manuOpenFileLocation = sendmessagecontrol.manuOpenFilelocImage;
                                    }
                                    else
                                    {
                                        prgDwn = sendmessagecontrol.fileProgressBar;
                                        filegridMoreMenu1 = sendmessagecontrol.FilegridMoreMenu;
                                        menuVideoFileDownload = sendmessagecontrol.menuVideoFileDownload;
                                        manuOpenFileLocation = sendmessagecontrol.manuOpenFileloc;
                                    }
                                }
                                else
                                {
                                    prgDwn = sendmessagecontrol.fileProgressBar;
                                    filegridMoreMenu1 = sendmessagecontrol.FilegridMoreMenu;
                                    menuVideoFileDownload = sendmessagecontrol.menuVideoFileDownload;
                                    manuOpenFileLocation = sendmessagecontrol.manuOpenFileloc;
                                }
                                imgCancelFileDown = sendmessagecontrol.imgshare;
                                FileGridPop = sendmessagecontrol.FileControl;
                                imgFileDwn = sendmessagecontrol.imgfileupdown;
                            }
                        }
                        else
                        {
                            // Unlike the send side, the receive side has no .PSD case: every image
                            // or video preview uses the image controls.
                            if (Messagedata.contentType.StartsWith("image") || IsVideoPreview == true)
                            {
                                prgDwn = receivemessagecontrol.imageProgressBar;
                                filegridMoreMenu1 = receivemessagecontrol.FilegridMoreMenuImage;
                                menuVideoFileDownload = receivemessagecontrol.menuVideoImageFileDownload;
                                manuOpenFileLocation = receivemessagecontrol.manuOpenFilelocImage;
                            }
                            else
                            {
                                prgDwn = receivemessagecontrol.fileProgressBar;
                                filegridMoreMenu1 = receivemessagecontrol.FilegridMoreMenu;
                                menuVideoFileDownload = receivemessagecontrol.menuVideoFileDownload;
                                manuOpenFileLocation = receivemessagecontrol.manuOpenFileloc;
                            }
                            imgCancelFileDown = receivemessagecontrol.imgshare;
                            FileGridPop = receivemessagecontrol.FileControl;
                            imgFileDwn = receivemessagecontrol.imgfileupdown;
                        }
                        string downloadurl = string.Empty;
                        downloadurl = Messagedata.download_url;
                        // Extension without its dot, for example "report.pdf" gives "pdf"; a name
                        // with no extension gives an empty string.
                        string URLextension = Path.GetExtension(Messagedata.attachmentName).TrimStart('.');
                        // Both stay disabled from here on; nothing in this method turns them back
                        // on.
                        imgCancelFileDown.IsEnabled = false;
                        FileGridPop.IsEnabled = false;
                        // The same control objects picked above are passed in, so the download
                        // reports its progress on the clicked message's own bar and menu.
                        ImageThumbnail imgthumbnail = new ImageThumbnail(this.chatScreen.MainFrameControl, prgDwn, imgCancelFileDown, FileGridPop, imgFileDwn, filegridMoreMenu1, menuVideoFileDownload, manuOpenFileLocation, chatmessagecontrol);

                        // The lambda captures Messagedata, downloadurl, URLextension and
                        // selectLocation, and reads them on the worker thread after this method
                        // has returned.
                        Thread thread = new Thread((ThreadStart)(() =>
                        {
                            string SubPath = "Download";
                            // Only a content type beginning with "video" changes the subfolder;
                            // images and other files all go under "Download".
                            if (Messagedata.contentType.StartsWith("video"))
                                SubPath = "DownloadVideo";
                            // The last argument is true only when the caller supplied its own
                            // folder.
                            if (selectLocation.Length > 0)
                            {
                                imgthumbnail.DownlodChatShareImage(Path.GetFileNameWithoutExtension(Messagedata.attachmentName), downloadurl, SubPath, URLextension, selectLocation, true);
                            }
                            else
                            {
                                imgthumbnail.DownlodChatShareImage(Path.GetFileNameWithoutExtension(Messagedata.attachmentName), downloadurl, SubPath, URLextension, this.chatScreen.MainFrameControl.downloadDefaultPath, false);
                            }
                        }));
                        // Both are registered on the chat screen before Start, so they are already
                        // listed while the thread runs.
                        this.chatScreen.downloadthread.Add(thread);
                        this.chatScreen.backdownloadthred.Add(imgthumbnail);
                        // SetApartmentState must be called before Start; once the thread has
                        // started, the call throws.
                        thread.SetApartmentState(ApartmentState.STA);
                        thread.Start();
                    }
                }
            }
            catch (Exception Ex)
            {
                // Only the message text is logged, and the exception does not reach the caller.
                Helper.WriteToLogFile("DownloadChat_Files_Media.cs DownloadChatFiles" + Ex.Message, LoggingLevel.Error);
            }
        }
    }
}
