/*
 * Downloads images for the chat and notification UI, keeps local copies in URL-to-file
 * dictionaries on FileUtilities, and pushes results into WPF controls through MainFrameControl's
 * dispatcher. The static helpers fetch a profile or preview image synchronously and return a local
 * path, reusing a cached file while it still exists on disk. Shared chat files go through
 * DownlodChatShareImage, which stores the request in instance fields and then either serves the
 * cached copy or calls BeginDownload. BeginDownload's BackgroundWorker handlers read those same
 * fields to show progress, update the cache and open or display the file. Thumbnail batches start
 * with CallBacgroundThredtoSetThumbnail: each item is checked against the cache, downloaded
 * asynchronously by DownloadImage if needed, and applied by SetImageSource to every list entry
 * with the same URL.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.ComponentModel;
using System.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;
using System.Linq;
using System.Windows;
using System.Net;
using System.Windows.Threading;
using DorteVan.HelperClasses;
using SeldaTra;
using static SeldaTra.Helper;

namespace DorteVan
{
    /// <summary>
    /// An instance is used either for a thumbnail batch (ImageParamList) or for shared-file
    /// downloads. DownlodChatShareImage overwrites the URL, destination, type and Nocache fields,
    /// so a second call before the first worker completes changes what the first worker's handlers
    /// read.
    /// </summary>
    public class ImageThumbnail
    {
        /// <summary>
        /// The batch of thumbnail requests. SetImageSource scans it to give one decoded image to
        /// every entry that shares a profile image URL.
        /// </summary>
        List<ImageThumbnailList> ImageParamList;
        MainFrame mobjMainFrameControl = null;
        public MainFrame MainFrameControl
        {
            get
            {
                return mobjMainFrameControl;
            }
            set
            {
                mobjMainFrameControl = value;
            }
        }
        /// <summary>
        /// Drives the thumbnail batch. DownloadImage and DownLoadFilesandCreateThumbnail also treat
        /// it as the cancellation switch: when it is null, or cancellation is pending, they
        /// download nothing.
        /// </summary>
        public BackgroundWorker Imagedownloadthred;
        MenuItem menuVideoFileDownload;
        MenuItem manuOpenFileloc;
        /// <summary>
        /// Set together by DownlodChatShareImage; these are the request id and the share URL after
        /// RemoveUnUsedImagePath. The stripped URL is also the key into
        /// RalvoliasShareChatImages_Cache.
        /// </summary>
        string ChtsharephotoId, chatsharephoto;
        Image Imagecontrol;
        /// <summary>
        /// ChatShareType selects the behaviour: "Preview" shows the image in Imagecontrol,
        /// "DownloadVideo" only downloads, and any other value opens the file once it is available.
        /// DestiPath is the unique local target and DownloadURL is the URL fetched by the worker.
        /// </summary>
        string ChatShareType, DestiPath, DownloadURL;
        ProgressBar Progresslabel;
        Grid FileControl;
        Image imgfileupdown;
        Grid FilegridMoreMenu;
        /// <summary>
        /// When true, the cache is neither read nor written for this download, and on completion
        /// the chat control gets Defaultmenu instead of DownloadedDone.
        /// </summary>
        bool Nocache;
        public object chatmessagecontrol;
        public BackgroundWorker mobjBackgroundWorker;
        /// <summary>
        /// Written by the worker's DoWork on a pool thread and read in RunWorkerCompleted, which
        /// runs only after DoWork returns.
        /// </summary>
        bool Isdownloadsuccess;
        /// <summary>
        /// Public flag that RunWorkerCompleted reads: when true, a finished download updates
        /// neither the cache nor the display, and no fallback is tried.
        /// </summary>
        public bool IsdownloadCancelled;
        /// <summary>
        /// Minimal form for the static-style helpers that only need MainFrameControl, such as the
        /// Google and second chat-image downloads.
        /// </summary>
        public ImageThumbnail(MainFrame MainFrameControl)
        {
            this.MainFrameControl = MainFrameControl;
        }
        /// <summary>
        /// Form for a thumbnail batch; CallBacgroundThredtoSetThumbnail must be called afterwards
        /// to start the work.
        /// </summary>
        public ImageThumbnail(List<ImageThumbnailList> ImageParamList, MainFrame MainFrameControl)
        {
            this.ImageParamList = ImageParamList;
            this.MainFrameControl = MainFrameControl;
        }
        /// <summary>
        /// Form for a single shared-file download. All controls are stored for later dispatcher
        /// callbacks, and PogressPercent must be non-null because its Value is reset here.
        /// </summary>
        public ImageThumbnail(MainFrame MainFrameControl,ProgressBar PogressPercent,Image ImageControl,Grid FileControl, Image imgfileupdown, Grid FilegridMoreMenu, MenuItem menuVideoFileDownload, MenuItem manuOpenFileloc, object chatmessagecontrol)
        {
            this.MainFrameControl = MainFrameControl;
            this.menuVideoFileDownload = menuVideoFileDownload;
            this.manuOpenFileloc = manuOpenFileloc;
            this.Imagecontrol = ImageControl;
            this.Progresslabel = PogressPercent;
            this.Progresslabel.Value = 0;
            this.FileControl = FileControl;
            this.imgfileupdown = imgfileupdown;
            this.FilegridMoreMenu = FilegridMoreMenu;
            this.chatmessagecontrol = chatmessagecontrol;
        }

        #region Chat Download Cache
        /// <summary>
        /// Returns a local path for a profile or chat image, downloading it into the Temp folder if
        /// no cached file exists, or an empty string when the URL is empty or any step fails. The
        /// cache key is the URL with size parts removed by RemoveUnUsedImagePath, so size variants
        /// of one image share one file.
        /// </summary>
        public static string DownlodChatImage(string photoId, string photo)
        {
            string defaultPhotoUrl = string.Empty;
            try
            {
                Byte[] imageBytes = null;
                WebClient webClient = new WebClient();

                // defaultPhotoUrl is assigned before the try body can fail, so the catch can
                // include it in the log line.
                defaultPhotoUrl = photo.RemoveUnUsedImagePath(); //To remove Height and width in photourl

                // The Temp folder is created on demand because the download below saves into it.
                string strBaseDirectory = SeldaTra.Helper.GetRalvoLiasDataPath() + "\\" + "Temp";
                if (!Directory.Exists(strBaseDirectory))
                {
                    Directory.CreateDirectory(strBaseDirectory);
                }

                // Server default images get a "Default" file-name prefix. For example, id 42 is
                // saved as Default42.png, which lets the cache-hit branch recognise a default
                // image by "\Default" in its local path.
                if (photo.Contains("/images/users/default/1.gif") || photo.Contains("/images/default_images"))
                {
                    photoId = "Default" + photoId;
                }

                // Cache hit: the entry exists, is non-null and its file is still on disk. In that
                // case no network request is made.
                if (FileUtilities.RalvoliasImages_Cache != null && FileUtilities.RalvoliasImages_Cache.ContainsKey(defaultPhotoUrl) && FileUtilities.RalvoliasImages_Cache[defaultPhotoUrl] != null && File.Exists(FileUtilities.RalvoliasImages_Cache[defaultPhotoUrl]))
                {
                    string CachePath = FileUtilities.RalvoliasImages_Cache[defaultPhotoUrl];
                    // A cached default image also becomes the process-wide STR_DEFAULT_IMAGE_PATH
                    // when it differs from the current value. The comparison is case-insensitive,
                    // so only a real path change rewrites the constant.
                    if ((CachePath.Contains("\\Default") || photo.Contains("/images/users/default/1.gif") || photo.Contains("/images/default_images")) && (SeldaTra.Constants.STR_DEFAULT_IMAGE_PATH.ToUpper()) != (CachePath.ToUpper()))
                    {// Default Profile Image Local path Form DB to constants
                        SeldaTra.Constants.STR_DEFAULT_IMAGE_PATH = CachePath;
                    }
                    return CachePath;
                }
                else
                {
                    // A cache entry whose file has been deleted is dropped, so the download below
                    // can add a fresh entry; the Add at the end skips keys that are already
                    // present.
                    if (FileUtilities.RalvoliasImages_Cache != null && FileUtilities.RalvoliasImages_Cache.ContainsKey(defaultPhotoUrl) && FileUtilities.RalvoliasImages_Cache[defaultPhotoUrl] != null && !File.Exists(FileUtilities.RalvoliasImages_Cache[defaultPhotoUrl]))
                    {
                        FileUtilities.RalvoliasImages_Cache.Remove(defaultPhotoUrl);
                    }
                }

                string strURL = photo;

                // An empty URL skips the download, leaves imageBytes null and returns an empty
                // string at the end.
                if (strURL != string.Empty)
                {
                    if (strURL.Contains("?"))
                    {
                        if (!strURL.Contains("_felix_session_id="))
                        {
                            strURL = strURL + "&" + SeldaTra.Constants.COOKIE;
                        }
                    }
                    else
                    {
                        if (!strURL.Contains("_felix_session_id="))
                        {
                            strURL = strURL + "?" + SeldaTra.Constants.COOKIE;
                        }
                    }
                    // DownloadData blocks the calling thread until the whole image arrives or
                    // throws; a throw lands in the catch and yields an empty string.
                    webClient.Proxy = Helper.CreateProxyFromSettings();
                    imageBytes = webClient.DownloadData(strURL);
                }

                // image bytes is not null,
                // it means we have successfully retreived the
                // user's profile picture from the server.
                // Now set it to the UI.
                if (imageBytes != null)
                {
                    // The bytes are decoded with System.Drawing before saving, so data that is not
                    // a readable image throws here and nothing is written or cached.
                    MemoryStream ms = new MemoryStream(imageBytes);
                    System.Drawing.Image returnImage = System.Drawing.Image.FromStream(ms);

                    //Getting unique name on collision
                    string uniqueDestinationFilePath = MakeUnique(SeldaTra.Helper.GetRalvoLiasDataPath() + "\\" + "Temp" + "\\" + photoId + ".png");
                    // The target is Temp\<photoId>.png, renamed by MakeUnique if taken. For
                    // example, 42.png becomes 42 (1).png, so an older file for the same id is
                    // never overwritten.
                    returnImage.Save(uniqueDestinationFilePath);
                    // The cache keeps the first path stored for a key; a later download of the
                    // same URL still returns its own new file but does not replace the entry.
                    if (FileUtilities.RalvoliasImages_Cache != null && defaultPhotoUrl != null && !FileUtilities.RalvoliasImages_Cache.Keys.Contains(defaultPhotoUrl)) // A file is added as value in the key
                    {
                        FileUtilities.RalvoliasImages_Cache.Add(defaultPhotoUrl, uniqueDestinationFilePath);
                    }
                    SeldaTra.Helper.WriteToLogFile("Thubnail issue imagethumbnail DownlodChatImage ProfilePIC  UserID :: " + photoId + "Local Path :: " + uniqueDestinationFilePath + "Default PhotoUrl- >  Server Path :: " + defaultPhotoUrl);
                    return uniqueDestinationFilePath;
                }
            }
            catch (Exception Ex)
            {
                SeldaTra.Helper.WriteToLogFile("DownlodChatImage ex::" + Ex.Message + "::" + photoId + "::" + photo + "::" + defaultPhotoUrl, LoggingLevel.ERROR, null, true);
            }
            // Reached on failure or when the URL was empty.
            return string.Empty;
        }

        /// <summary>
        /// Entry point for a shared chat file. It records the request in fields, serves a cached
        /// copy when allowed, and otherwise starts BeginDownload. UI changes are posted to
        /// MainFrameControl's dispatcher, so this may run on any thread. URLExtension becomes the
        /// local file extension, and image, when given, replaces Imagecontrol as the preview target
        /// for a cache hit.
        /// </summary>
        public void DownlodChatShareImage(string ChtsharephotoId, string chatsharephoto, string ChatShareType, string URLExtension, string DownloaddefaultPath, bool Nocache = false, Image image = null)
        {
            this.ChtsharephotoId = ChtsharephotoId;
            // The stripped URL is both the download URL and the cache key used later by
            // RunWorkerCompleted.
            this.chatsharephoto = chatsharephoto.RemoveUnUsedImagePath(); //To remove Height and width in photourl
            this.ChatShareType = ChatShareType;
            this.Nocache = Nocache;
            try
            {
                string baseDirectory = DownloaddefaultPath;
                if (!Directory.Exists(baseDirectory))
                {
                    Directory.CreateDirectory(baseDirectory);
                }
                DownloadURL = this.chatsharephoto;
                // The unique destination is chosen even on a cache hit. For example, with id 7,
                // extension pdf and 7.pdf present, DestiPath becomes 7 (1).pdf.
                DestiPath = MakeUnique(baseDirectory + "\\" + ChtsharephotoId + "." + URLExtension);
                // The cache is used only when Nocache is false and the entry is non-null;
                // otherwise the file is always downloaded again.
                if (FileUtilities.RalvoliasShareChatImages_Cache != null && FileUtilities.RalvoliasShareChatImages_Cache.ContainsKey(this.chatsharephoto) && FileUtilities.RalvoliasShareChatImages_Cache[this.chatsharephoto] != null && Nocache == false)
                {
                    if (File.Exists(FileUtilities.RalvoliasShareChatImages_Cache[this.chatsharephoto]))
                    {
                        // Preview shows the cached file in the image control. Any other type
                        // re-enables the controls and, except for "DownloadVideo", opens the
                        // cached file with the shell.
                        if (ChatShareType == "Preview")
                        {
                            MainFrameControl.Dispatcher.BeginInvoke((Action)(() =>
                            {
                                try
                                {
                                    this.Imagecontrol.IsEnabled = true;
                                    this.FileControl.IsEnabled = true;
                                    try
                                    {
                                        // A BitmapImage created from a file Uri loads lazily; if
                                        // creating it throws, the packaged chat-media placeholder
                                        // is shown instead.
                                        if (image == null)
                                            this.Imagecontrol.Source = new BitmapImage(new Uri(FileUtilities.RalvoliasShareChatImages_Cache[this.chatsharephoto]));
                                        else
                                            image.Source = new BitmapImage(new Uri(FileUtilities.RalvoliasShareChatImages_Cache[this.chatsharephoto]));
                                    }
                                    catch (Exception)
                                    {
                                        this.Imagecontrol.Source = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chatmedia_image.png", UriKind.RelativeOrAbsolute);
                                    }

                                }
                                catch (Exception Ex)
                                {
                                    Helper.WriteToLogFile("ImageThumbnail.cs  DownlodChatShareImage Ex_1::" + Ex.Message, LoggingLevel.ERROR, null, false);
                                }
                            }));
                        }
                        else
                        {
                            MainFrameControl.Dispatcher.BeginInvoke((Action)(() =>
                            {
                                try
                                {
                                    this.Imagecontrol.IsEnabled = true;
                                    this.FileControl.IsEnabled = true;
                                }
                                catch (Exception Ex)
                                {
                                    Helper.WriteToLogFile("ImageThumbnail.cs  DownlodChatShareImage Ex_2::" + Ex.Message, LoggingLevel.ERROR, null, false);
                                }
                            }));
                            // For "DownloadVideo" a cache hit only re-enables the controls;
                            // nothing is opened.
                            if (ChatShareType == "DownloadVideo")
                            {

                            }
                            else
                            {
                                Helper.StartProcess(FileUtilities.RalvoliasShareChatImages_Cache[this.chatsharephoto]);
                            }
                        }

                    }
                    else
                    {
                        // The cache entry points to a missing file, so the file is fetched again.
                        // The stale entry stays until RunWorkerCompleted overwrites it with
                        // DestiPath.
                        BeginDownload();
                    }
                }
                else
                {
                    BeginDownload();
                }
            }
            catch (Exception Ex)
            {
                // On failure the progress border is hidden and the controls are re-enabled, so the
                // message does not stay in a disabled state.
                MainFrameControl.Dispatcher.BeginInvoke((Action)(() =>
                {
                    try
                    {
                        Border Newborder = this.Progresslabel.Parent as Border;
                        Newborder.Visibility = Visibility.Hidden;
                        this.Progresslabel.Visibility = Visibility.Hidden;
                        this.FileControl.IsEnabled = true;
                        this.Imagecontrol.IsEnabled = true;
                    }
                    catch (Exception Ex1)
                    {
                        Helper.WriteToLogFile("ImageThumbnail.cs  DownlodChatShareImage Ex_3::" + Ex1.Message, LoggingLevel.ERROR, null, false);
                    }
                }));
                Helper.WriteToLogFile("DownlodChatShareImage ex::" + Ex.Message, LoggingLevel.ERROR, null, true);
            }
        }

        /// <summary>
        /// Starts the background download of DownloadURL to DestiPath and requires
        /// DownlodChatShareImage to have set both first. If DownloadURL is empty, nothing happens.
        /// </summary>
        public void BeginDownload()
        {
            // Unlike DownlodChatImage, the cookie is appended here without checking for a session
            // id, and the field itself is changed.
            if (DownloadURL != string.Empty)
            {
                if (DownloadURL.Contains("?"))
                {
                    DownloadURL = DownloadURL + "&" + SeldaTra.Constants.COOKIE;
                }
                else
                {
                    DownloadURL = DownloadURL + "?" + SeldaTra.Constants.COOKIE;
                }
				// Preview downloads show no progress bar. Other types reveal the progress border
				// and the up/down icon and hide the more-menu grid until completion swaps them
				// back.
				MainFrameControl.Dispatcher.BeginInvoke((Action)(() =>
				{
					try
					{
						// Newborder is the progress bar's parent cast to Border; if the parent is
						// not a Border, the null reference is caught and logged.
						if (ChatShareType != "Preview")
						{
                            Border Newborder = this.Progresslabel.Parent as Border;
                            Newborder.Visibility = Visibility.Visible;
							this.Progresslabel.Visibility = Visibility.Visible;
							this.FilegridMoreMenu.Visibility = Visibility.Collapsed;
							this.imgfileupdown.Visibility = Visibility.Visible;
						}
					}
					catch (Exception Ex1)
					{
						Helper.WriteToLogFile("ImageThumbnail.cs  BeginDownload Ex_::" + Ex1.Message, LoggingLevel.ERROR, null, false);
					}
					
				}));
				// A new worker is created on each call, and mobjBackgroundWorker is public so
				// other code can reach the current one. WorkerReportsProgress must be true before
				// DoWork calls ReportProgress.
				mobjBackgroundWorker = new BackgroundWorker();
                mobjBackgroundWorker.WorkerSupportsCancellation = true;
                mobjBackgroundWorker.WorkerReportsProgress = true;
                mobjBackgroundWorker.DoWork += new DoWorkEventHandler(mobjBackgroundWorker_DoWork);
                mobjBackgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(mobjBackgroundWorker_RunWorkerCompleted);
                // RunWorkerAsync queues DoWork on a pool thread; ProgressChanged and
                // RunWorkerCompleted are raised through the synchronization context captured when
                // RunWorkerAsync is called.
                mobjBackgroundWorker.RunWorkerAsync();
                mobjBackgroundWorker.ProgressChanged += new ProgressChangedEventHandler(mobjBackgroundWorker_ProgressChanged);
            }
        }

        /// <summary>
        /// Runs on the worker thread. It performs the blocking download and records the outcome in
        /// Isdownloadsuccess for RunWorkerCompleted.
        /// </summary>
        private void mobjBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            var worker = sender as BackgroundWorker;
            try
            {
                FileUtilities objFileup = new FileUtilities(MainFrameControl);
                // The worker is passed by reference to FileUtilities.DownloadFile together with
                // the URL and destination; its boolean result becomes the success flag.
                Isdownloadsuccess = objFileup.DownloadFile(DownloadURL, DestiPath, ref worker, false);
				// The progress UI is hidden as soon as the download returns. RunWorkerCompleted
				// hides it again, so both paths leave the same state.
				MainFrameControl.Dispatcher.BeginInvoke((Action)(() =>
				{
					try
					{
						Border Newborder = this.Progresslabel.Parent as Border;
						Newborder.Visibility = Visibility.Hidden;
						this.Progresslabel.Visibility = Visibility.Hidden;
						this.Imagecontrol.IsEnabled = true;
						this.FileControl.IsEnabled = true;
					}
					catch(Exception Ex)
					{
						Helper.WriteToLogFile("ImageThumbnail.cs  mobjBackgroundWorker_DoWork Ex_::" + Ex.Message, LoggingLevel.ERROR, null, false);
					}
					
                }));
            }
            catch (Exception Ex)
            {
                Isdownloadsuccess = false;
                SeldaTra.Helper.WriteToLogFile("DownlodChatShareImage DowORK ex::" + Ex.Message, LoggingLevel.ERROR, null, true);
            }
        }
        /// <summary>
        /// Forwards the reported percentage to the progress bar on the UI thread. Preview downloads
        /// skip this because their bar was never shown.
        /// </summary>
        private void mobjBackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                MainFrameControl.Dispatcher.BeginInvoke((Action)(() =>
                {
                    try
                    {
                        if (ChatShareType != "Preview")
                            this.Progresslabel.Value = e.ProgressPercentage;
					}
                    catch (Exception Ex)
					{
						Helper.WriteToLogFile("ImageThumbnail.cs  mobjBackgroundWorker_ProgressChanged Ex_::" + Ex.Message, LoggingLevel.ERROR, null, false);
					}


                }));
            }
            catch (Exception Ex)
            {
                SeldaTra.Helper.WriteToLogFile("DownlodChatShareImage ProgressChanged ex::" + Ex.Message, LoggingLevel.ERROR, null, true);
            }
        }

        /// <summary>
        /// Finishes a share download on the thread that started the worker. It restores the
        /// controls, updates the share cache, and then shows, opens or falls back depending on the
        /// outcome and ChatShareType.
        /// </summary>
        void mobjBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                MainFrameControl.Dispatcher.BeginInvoke((Action)(() =>
                {
                    try
                    {
                        Border Newborder = this.Progresslabel.Parent as Border;
                        Newborder.Visibility = Visibility.Hidden;
                        this.Progresslabel.Visibility = Visibility.Hidden;
                        this.FileControl.IsEnabled = true;
                        this.Imagecontrol.IsEnabled = true;
                    }
                    catch (Exception Ex)
                    {
                        Helper.WriteToLogFile("ImageThumbnail.cs  mobjBackgroundWorker_RunWorkerCompleted Ex_1::" + Ex.Message, LoggingLevel.ERROR, null, false);
                    }
                }));
                // Success needs all three: no exception escaped DoWork, DownloadFile returned
                // true, and IsdownloadCancelled is false.
                if (e.Error == null && Isdownloadsuccess == true && IsdownloadCancelled == false)
                {
                    // With Nocache false, a new URL is added mapping to DestiPath, and an existing
                    // URL is repointed to DestiPath when that file exists. With Nocache true the
                    // cache is left untouched.
                    if (FileUtilities.RalvoliasShareChatImages_Cache != null && chatsharephoto != null && !FileUtilities.RalvoliasShareChatImages_Cache.TryGetValue(chatsharephoto, out string Cachedata))  // A file is added as value in the key
                    {
                        if (Nocache == false)
                            FileUtilities.RalvoliasShareChatImages_Cache.Add(chatsharephoto, DestiPath);
                    }
                    else if (FileUtilities.RalvoliasShareChatImages_Cache.TryGetValue(chatsharephoto, out Cachedata) && File.Exists(DestiPath) && Nocache == false)
                        FileUtilities.RalvoliasShareChatImages_Cache[chatsharephoto] = DestiPath;

                    // Preview loads the image from whatever path the cache now holds for the URL;
                    // nothing is shown if no entry exists.
                    if (ChatShareType == "Preview")
                    {
                        MainFrameControl.Dispatcher.BeginInvoke((Action)(() =>
                        {
                            try
                            {
                                if (FileUtilities.RalvoliasShareChatImages_Cache.TryGetValue(chatsharephoto, out Cachedata))
                                {
                                    if (File.Exists(FileUtilities.RalvoliasShareChatImages_Cache[chatsharephoto]))
                                    {
                                        try
                                        {
                                            this.Imagecontrol.Source = Helper.GetBitmapImage(FileUtilities.RalvoliasShareChatImages_Cache[chatsharephoto],UriKind.Absolute);
                                        }
                                        catch (Exception)
                                        {
                                            this.Imagecontrol.Source = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chatmedia_image.png", UriKind.RelativeOrAbsolute);
                                        }
                                    }
                                }
                            }
                            catch (Exception Ex)
                            {
                                Helper.WriteToLogFile("ImageThumbnail.cs  mobjBackgroundWorker_RunWorkerCompleted Ex_2::" + Ex.Message, LoggingLevel.ERROR, null, false);
                            }
                        }));
                    }
                    else
                    {
                        // A cache entry exists here only when Nocache is false, or when an earlier
                        // download cached the same URL.
                        if (FileUtilities.RalvoliasShareChatImages_Cache.TryGetValue(chatsharephoto, out Cachedata))
                        {
                            MainFrameControl.Dispatcher.BeginInvoke((Action)(() =>
                            {
								try
								{

									this.FilegridMoreMenu.Visibility = Visibility.Visible;
									this.imgfileupdown.Visibility = Visibility.Collapsed;
									this.menuVideoFileDownload.Visibility = Visibility.Collapsed;
									this.manuOpenFileloc.Visibility = Visibility.Visible;

									// The owner is tested as UC_ChatReceiveMessageControl first
									// and then as UC_ChatSendMessageControl. Nocache false calls
									// DownloadedDone and Nocache true calls Defaultmenu; any other
									// owner type gets neither.
									if (this.chatmessagecontrol as UC_ChatReceiveMessageControl != null)
									{
										UC_ChatReceiveMessageControl objSenduc = this.chatmessagecontrol as UC_ChatReceiveMessageControl;
										if (objSenduc != null && Nocache == false)
										{
											objSenduc.DownloadedDone();
										}
										else if (objSenduc != null && Nocache == true)
										{
											objSenduc.Defaultmenu();
										}
									}
									else
									{
										UC_ChatSendMessageControl objreceiveuc = this.chatmessagecontrol as UC_ChatSendMessageControl;
										if (objreceiveuc != null && Nocache == false)
										{
											objreceiveuc.DownloadedDone();
										}
										else if (objreceiveuc != null && Nocache == true)
										{
											objreceiveuc.Defaultmenu();
										}

									}
								}
								catch(Exception Ex)
								{
                                        Helper.WriteToLogFile("ImageThumbnail.cs  mobjBackgroundWorker_RunWorkerCompleted Ex_3::" + Ex.Message, LoggingLevel.ERROR, null, false);
                                    }

								}));

								// The downloaded file is opened only for cached downloads whose
								// type is not "DownloadVideo".
								if (Nocache == false)
                            {
                                if (ChatShareType == "DownloadVideo")
                                {

                                }
                                else
                                {
                                    Helper.StartProcess(DestiPath);
                                }
                            }
                        }
                        else
                        {
                            // Without a cache entry, as after a Nocache download of a new URL,
                            // only the menu state is restored: the up/down icon is collapsed and
                            // the more-menu grid shown.
                            MainFrameControl.Dispatcher.BeginInvoke((Action)(() =>
                            {
                                try
                                {
                                    if (Nocache == true) // to set Default Image and permission to download then for Uploded files
                                    {
                                        this.imgfileupdown.Visibility = Visibility.Collapsed;
                                        this.FilegridMoreMenu.Visibility = Visibility.Visible;
                                    }
                                }
                                catch (Exception Ex)
                                {
                                    Helper.WriteToLogFile("ImageThumbnail.cs  mobjBackgroundWorker_RunWorkerCompleted Ex_3::" + Ex.Message, LoggingLevel.ERROR, null, false);
                                }
                            }));

                        }
                    }


                }
                else
                {
                    // Failure path. A cancelled download gets no fallback beyond hiding the
                    // progress UI.
                    if (IsdownloadCancelled == false)
                    {
                        if (ChatShareType == "Preview")
                        {
                            MainFrameControl.Dispatcher.BeginInvoke((Action)(() =>
                            {
                                try
                                {
                                    // A failed preview tries to show the image straight from its
                                    // remote URL and falls back to the packaged placeholder if
                                    // that throws.
                                    this.Imagecontrol.Source = Helper.GetBitmapImage(this.chatsharephoto, UriKind.RelativeOrAbsolute);
                                }
                                catch (Exception)
                                {
                                    this.Imagecontrol.Source = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chatmedia_image.png", UriKind.RelativeOrAbsolute);
                                }
                            }));
                        }
                        else
                        {
                            Uri shareUri;
                            // A failed non-preview download hands the URL to the shell, but only
                            // when it parses as an absolute http or https URI; anything else is
                            // logged instead.
                            if (Uri.TryCreate(this.chatsharephoto, UriKind.Absolute, out shareUri) && (shareUri.Scheme == Uri.UriSchemeHttp || shareUri.Scheme == Uri.UriSchemeHttps))
                            {
                                Helper.StartProcess(shareUri.AbsoluteUri);
                            }
                            else
                            {
                                SeldaTra.Helper.WriteToLogFile("DownlodChatShareImage RunWorkerCompleted unsupported share url::" + this.chatsharephoto, LoggingLevel.ERROR, null, true);
                            }
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                MainFrameControl.Dispatcher.BeginInvoke((Action)(() =>
                {
                    try
                    {
                        Border Newborder = this.Progresslabel.Parent as Border;
                        Newborder.Visibility = Visibility.Hidden;
                        this.Progresslabel.Visibility = Visibility.Hidden;
                        this.FileControl.IsEnabled = true;
                        this.Imagecontrol.IsEnabled = true;
                    }
                    catch (Exception Ex1)
                    {
                        Helper.WriteToLogFile("ImageThumbnail.cs  mobjBackgroundWorker_RunWorkerCompleted Ex_5::" + Ex1.Message, LoggingLevel.ERROR, null, false);
                    }
                }));
                SeldaTra.Helper.WriteToLogFile("DownlodChatShareImage RunWorkerCompleted ex::" + Ex.Message, LoggingLevel.ERROR, null, true);
            }
        }

        #endregion

        /// <summary>
        /// Returns a local preview image for photoId, using cacheTable (columns id and preview_url)
        /// to decide whether an existing file is current, or null when nothing is returned. All
        /// exceptions are swallowed and give null.
        /// </summary>
        public static string DownlodeImage(string photoId, string photo, DataTable cacheTable, string version = "")
        {
            Byte[] imageBytes = null;
            WebClient webClient = new WebClient();
            try
            {
                string strBaseDirectory = SeldaTra.Helper.GetRalvoLiasDataPath() + "\\" + "FileImage";
                if (!Directory.Exists(strBaseDirectory))
                {
                    Directory.CreateDirectory(strBaseDirectory);
                }

                // strFileName is the text after the last "/"; a URL ending in "/" gives an empty
                // name and no download.
                string strFileName = photo.Substring(photo.LastIndexOf("/") + 1);
                string strVersion = photo;
                // The file checked for reuse is <photoId>_<version>.png in FileImage, while a
                // fresh download is saved as <photoId>.png below.
                string file = SeldaTra.Helper.GetRalvoLiasDataPath() + "\\" + "FileImage" + "\\" + photoId + "_" + version + ".png";
                string strUrl = string.Empty;

                // The download runs only when the versioned file is missing or no table was given.
                // If the file exists but its preview_url differs from photo, nothing is fetched
                // and null is returned.
                if (File.Exists(file) && cacheTable != null)
                {
                    // Single quotes in the id are doubled for the DataTable.Select filter, so an
                    // id such as o'b becomes 'o''b'; a null id matches the empty string.
                    var current = cacheTable.Select("id = '" + (photoId ?? string.Empty).Replace("'", "''") + "'");
                    if (current.Count() > 0)
                    {
                        strUrl = current[0]["preview_url"].ToString();
                        if (strUrl.Equals(photo))
                        {
                            return file;
                        }
                    }
                }
                else
                {
                    if (strFileName != string.Empty)
                    {
                        // "&" and the cookie are appended without checking for "?", so the URL is
                        // expected to already have a query string.
                        strVersion = strVersion + "&" + SeldaTra.Constants.COOKIE;
                        webClient.Proxy = Helper.CreateProxyFromSettings();
                        imageBytes = webClient.DownloadData(strVersion);
                    }
                }

                if (imageBytes != null)
                {
                    MemoryStream ms = new MemoryStream(imageBytes);
                    System.Drawing.Image returnImage = System.Drawing.Image.FromStream(ms);
                    // The downloaded image replaces any existing <photoId>.png with no MakeUnique,
                    // and that path is returned.
                    string uniqueDestinationFilePath = SeldaTra.Helper.GetRalvoLiasDataPath() + "\\" + "FileImage" + "\\" + photoId + ".png";
                    returnImage.Save(uniqueDestinationFilePath);
                    file = SeldaTra.Helper.GetRalvoLiasDataPath() + "\\" + "FileImage" + "\\" + photoId + ".png";
                    return file;
                }
            }
            catch (Exception Ex)
            {
            }
            return null;
        }

        /// <summary>
        /// Starts the thumbnail batch on a BackgroundWorker with ImageParamList as its argument.
        /// Imagedownloadthred must be set here before any item runs, because the later steps refuse
        /// to work while it is null.
        /// </summary>
        public void CallBacgroundThredtoSetThumbnail()
        {
            Imagedownloadthred = new BackgroundWorker();
            Imagedownloadthred.WorkerReportsProgress = true;
            Imagedownloadthred.WorkerSupportsCancellation = true;
            Imagedownloadthred.DoWork += new DoWorkEventHandler(Imagedownloadthred_DoWork);
            Imagedownloadthred.RunWorkerAsync(ImageParamList);
        }

        /// <summary>
        /// Hands each list item to DownLoadFilesandCreateThumbnail through the delegate's
        /// asynchronous BeginInvoke, so items download in parallel and this worker finishes once
        /// all are dispatched. A pending cancellation stops further items from being dispatched.
        /// </summary>
        private void Imagedownloadthred_DoWork(object sender, DoWorkEventArgs e)
        {
            List<ImageThumbnailList> ImageLists = e.Argument as List<ImageThumbnailList>;

            try
            {
                foreach (ImageThumbnailList Info in ImageLists)
                {
                    if ((Imagedownloadthred != null) && (!Imagedownloadthred.CancellationPending))
                    {
                        try
                        {
                            DoWorkDownLoadImage eachthred = null;
                            eachthred = new DoWorkDownLoadImage(DownLoadFilesandCreateThumbnail);
                            // No EndInvoke follows, so the returned item is not collected here;
                            // results reach the UI through SetImageSource and DownloadImage.
                            eachthred.BeginInvoke(Info, null, null);
                        }
                        catch (Exception Exp)
                        {
                            // If dispatching an item throws, the exception is stored on that item
                            // and it becomes the worker's result; a later failure replaces an
                            // earlier one.
                            Info.imageException = Exp;
                            e.Result = Info;
                        }

                    }
                }
            }
            catch (Exception Ex)
            {
                SeldaTra.Helper.WriteToLogFile(" In Function CallBacgroundThredtoSetThumbnail() ex::" + Ex.Message, LoggingLevel.ERROR, null, true);
            }
        }

        /// <summary>
        /// Signature used to run DownLoadFilesandCreateThumbnail asynchronously.
        /// </summary>
        private delegate ImageThumbnailList DoWorkDownLoadImage(ImageThumbnailList Imageparam);

        /// <summary>
        /// Resolves one thumbnail. It uses the cached file when its name matches the sender,
        /// otherwise it starts a download, and it returns the same item. An exception clears the
        /// item's cache entry and is recorded in imageException.
        /// </summary>
        public ImageThumbnailList DownLoadFilesandCreateThumbnail(ImageThumbnailList Imageparam)
        {
            string CacheImagePath = string.Empty;
            
            try
            {
                // The cache key is the profile URL with size parts removed, matching the keys that
                // DownloadImage adds.
                CacheImagePath = Imageparam.SenderUserProfileImageURL.RemoveUnUsedImagePath();
                if ((Imagedownloadthred != null) && (!Imagedownloadthred.CancellationPending))
                {
                    // Without a cache entry, the image is always downloaded.
                    if (FileUtilities.RalvoliasImages_Cache != null && FileUtilities.RalvoliasImages_Cache.ContainsKey(CacheImagePath))
                    {
                        Imageparam.ImageFilePath = FileUtilities.RalvoliasImages_Cache[CacheImagePath];
                        try
                        {
                            FileInfo fileinfo = new FileInfo(Imageparam.ImageFilePath);
                            if (fileinfo != null)
                            {
                                if (fileinfo.Name.Contains(Imageparam.SenderUserId ?? ""))
                                {
                                    SetImageSource(Imageparam);
                                }
                                else
                                {
                                    DownloadImage(Imageparam.SenderUserProfileImageURL, Imageparam, Imageparam.SenderUserId);
                                }
                            }
                        }
                        catch
                        {
                            DownloadImage(Imageparam.SenderUserProfileImageURL, Imageparam, Imageparam.SenderUserId);
                        }
                    }
                    else
                    {
                        DownloadImage(Imageparam.SenderUserProfileImageURL, Imageparam, Imageparam.SenderUserId);
                    }
                }
            }
            catch (Exception Ex)
            {
                // The cache entry is removed on the UI thread at Render priority, which puts the
                // removal on the dispatcher thread instead of this pool thread.
                var vobjDispatcher = MainFrameControl.Dispatcher;
                int prirority = (int)DispatcherPriority.Render;

                vobjDispatcher.BeginInvoke((DispatcherPriority)prirority, (Delegate)(UpdateImageUIDelegate)delegate ()
                {
                    try
                    {
                        if (FileUtilities.RalvoliasImages_Cache != null)
                            FileUtilities.RalvoliasImages_Cache.Remove(CacheImagePath);
                    }
                    catch (Exception Ex2)
                    {
                        SeldaTra.Helper.WriteToLogFile("ImageThumbnail.cs  DownLoadFilesandCreateThumbnail Ex_::" + Ex2.Message, LoggingLevel.ERROR, null, false);
                    }
                });
                Imageparam.imageException = Ex;
            }
            return Imageparam;
        }

        private delegate void UpdateImageUIDelegate();

        /// <summary>
        /// Decodes the item's file and assigns the result to every list entry with the same profile
        /// URL. It also updates the header picture for the logged-in user and the placeholder state
        /// of feed controls. Nothing happens when the path is null or an exception is already
        /// recorded, and errors outside the UI callback are swallowed.
        /// </summary>
        public void SetImageSource(ImageThumbnailList Imageparam)
        {
            try
            {
                if (((Imageparam.ImageFilePath != null) && (Imageparam.imageException == null)))
                {
                    BitmapImage imagesource = new BitmapImage();
                    byte[] fileData = File.ReadAllBytes(Imageparam.ImageFilePath);
                    // The bytes are read fully and decoded from memory; CacheOption OnLoad makes
                    // EndInit finish decoding, so the stream can be disposed and the file is not
                    // left locked.
                    using (MemoryStream ms = new MemoryStream(fileData))
                    {
                        ms.Position = 0;
                        imagesource.BeginInit();
                        imagesource.CreateOptions = BitmapCreateOptions.IgnoreColorProfile;
                        // IgnoreColorProfile skips embedded colour profiles during decoding.
                        imagesource.CacheOption = BitmapCacheOption.OnLoad;
                        imagesource.UriSource = null;
                        imagesource.StreamSource = ms;
                        imagesource.EndInit();
                    }
                    // Freezing lets the bitmap, built on a pool thread, be used by the UI thread
                    // in the Invoke below.
                    imagesource.Freeze();
                    // Invoke is synchronous, so this thread waits at Render priority until all
                    // matching controls are updated.
                    MainFrameControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Render, new UpdateImageUIDelegate(delegate ()
                    {
                        try
                        {
                            // Matching is by exact profile URL, so entries for the same user with
                            // a different size suffix are not updated by this call.
                            var User = from List in ImageParamList where List.SenderUserProfileImageURL == Imageparam.SenderUserProfileImageURL select List;
                            string strIsFeedNotificationMsg = string.Empty;
                            foreach (ImageThumbnailList Info in User)
                            {
                                if (Info.userControl != null && Info.userControl is UcNotificationFeedControl)
                                {
                                    UcNotificationFeedControl obnfc = (UcNotificationFeedControl)Info.userControl;
                                    strIsFeedNotificationMsg = obnfc.StrFeedCategory;
                                }
                                Info.ImageControl.Source = imagesource;
                                // The header picture changes only for the logged-in user's own
                                // non-default image, when the feed category is not "Z", and only
                                // if the header's current source does not already contain this
                                // file path.
                                if ((Info.SenderUserId == SeldaTra.Constants.LOGGED_IN_USER_ID) && (Info.SenderUserProfileImageURL != null) && (!Info.SenderUserProfileImageURL.Contains("/images/default_images")) && (strIsFeedNotificationMsg.ToUpper() != "Z"))
                                {
                                    string HeaderProfilePicPath = string.Empty;
									if (MainFrameControl.headertabUserControl.imgUser.Source != null)
									{
                                        HeaderProfilePicPath = MainFrameControl.headertabUserControl.imgUser.Source.ToString();
                                    }
									if (Info.ImageFilePath != null && !HeaderProfilePicPath.Contains(Info.ImageFilePath))
									{
                                        SeldaTra.Helper.WriteToLogFile("Thubnail issue imagethumbnail SetImageSource ProfilePIC  UserID :: " + Info.SenderUserId + "Local Path :: " + Info.ImageFilePath + "Default PhotoUrl- > " + MainFrameControl.headertabUserControl.has_default_photo + " Server Path :: " + Info.SenderUserProfileImageURL);
                                        MainFrameControl.headertabUserControl.setHearderProfileImage(Info.ImageFilePath);
									}
                                    
                                }
                                // Feed controls hide their placeholder grid for real photos and
                                // for the two named system images. Other default images leave the
                                // placeholder as it is and mark IsProfileImageSet false.
                                if (Info.userControl != null && Info.userControl is UcNotificationFeedControl)
                                {
                                    UcNotificationFeedControl Feedcontrol = (UcNotificationFeedControl)Info.userControl;
                                    if (!Info.SenderUserProfileImageURL.Contains("/images/default_images"))
                                    {
                                        Feedcontrol.TabProfilePlaceHolderGrid.Visibility = Visibility.Collapsed;
                                        Feedcontrol.gridProfileImage.Visibility = Visibility.Visible;
                                        Feedcontrol.IsProfileImageSet = true;
                                    }
                                    else
                                    {
                                        if ((Info.SenderUserProfileImageURL.EndsWith("external_user50-50.png")) || (Info.SenderUserProfileImageURL.EndsWith("system_user.png")))
                                        {
                                            Feedcontrol.TabProfilePlaceHolderGrid.Visibility = Visibility.Collapsed;
                                            Feedcontrol.gridProfileImage.Visibility = Visibility.Visible;
                                            Feedcontrol.IsProfileImageSet = true;
                                        }
                                        else
                                        {
                                            Feedcontrol.IsProfileImageSet = false; ;
                                        }
                                    }
                                }
                            }
                        }
                        catch(Exception Ex)
                        {
                            Helper.WriteToLogFile("ImageThumbnail.cs  SetImageSource Ex_::" + Ex.Message, LoggingLevel.ERROR, null, false);
                        }
                    }));
                }
            }
            catch (Exception Ex) { }
        }
        /// <summary>
        /// Starts an asynchronous download of a profile image to a unique Temp file named after
        /// pstrFileName. The completion handler caches the file and calls SetImageSource. When the
        /// URL is empty or the batch worker is absent or cancelling, the default user picture is
        /// shown instead. It always returns null, and exceptions are rethrown.
        /// </summary>
        public string DownloadImage(string lstrSourceFile, ImageThumbnailList Imageparam, string pstrFileName = null)
        {
            try
            {
                // Because the guard needs Imagedownloadthred, calling this without a running batch
                // always takes the default-picture branch.
                if (lstrSourceFile != string.Empty && (Imagedownloadthred != null) && (!Imagedownloadthred.CancellationPending))
                {
                        //if local thumbnail is not available download the image to Temp
                        string lstrFullDestinationFilePath = MakeUnique(SeldaTra.Helper.GetTempPath() + "\\" + pstrFileName + ".png");
                        string lstrHeightAndWidth = "";
                        Uri lobjUri = null;


                        WebClient webClient = new WebClient();
                        // The cookie is added as a query string: "?" when the URL has none and "&"
                        // otherwise.
                        if (lstrSourceFile.Contains("?"))
                        {
                            lstrHeightAndWidth = "&" + SeldaTra.Constants.COOKIE;
                        }
                        else
                        {
                            lstrHeightAndWidth = "?" + SeldaTra.Constants.COOKIE;
                        }

                        lobjUri = new Uri(lstrSourceFile + lstrHeightAndWidth, UriKind.RelativeOrAbsolute);

                        // Runs when the async download completes. The item was passed as
                        // userState, so args.UserState is the same object given to SetImageSource.
                        webClient.DownloadFileCompleted += new AsyncCompletedEventHandler((object sender, AsyncCompletedEventArgs args) =>
                        {
                            try
                            {
                                // If the batch was cancelled meanwhile, the finished file is left
                                // as it is and no UI or cache change is made.
                                if ((Imagedownloadthred != null) && (!Imagedownloadthred.CancellationPending))
                                {
                                    if (args.Error == null)
                                    {
                                        SeldaTra.Helper.WriteToLogFile("Thubnail issue imagethumbnail DownloadImage ProfilePIC  UserID :: " + Imageparam.SenderUserId + "Local Path :: " + lstrFullDestinationFilePath + "Default PhotoUrl- > " + MainFrameControl.headertabUserControl.has_default_photo + " Server Path :: " + lstrSourceFile);
                                        if (File.Exists(lstrFullDestinationFilePath))
                                        {
                                            Imageparam.ImageFilePath = lstrFullDestinationFilePath;
                                            // For a profile-owned item, the owner is told the new
                                            // file, and the stored account is added again with the
                                            // current cookie, session id and this source URL
                                            // alongside its existing values.
                                            if (Imageparam.profile != null)
                                            {
                                                Imageparam.profile.AfterUpload(lstrFullDestinationFilePath);
                                                AccountConfiguration obj = new AccountConfiguration(false);
                                                if (obj != null)
                                                {
                                                    var objAccountBO = obj.GetDocumentDetails();
                                                    if (objAccountBO != null)
                                                    {
                                                        obj.Add(objAccountBO.pstrName, objAccountBO.pstrURL, objAccountBO.pstrUserID, objAccountBO.pstrPassword, objAccountBO.pstrDomain,
                                                            objAccountBO.pstrAuthenticationKey, objAccountBO.pintRank, objAccountBO.pblnStatus, objAccountBO.pblnisAD,
                                                            objAccountBO.pblnIsInviteSetting, objAccountBO.pblnemployeeInvitFlag, objAccountBO.pblnemployeeModeratorFlag,
                                                            SeldaTra.Constants.COOKIE, objAccountBO.pblnisRalvoLiaSite, lstrSourceFile, objAccountBO.pUserName, objAccountBO.pUserPrimaryID, SeldaTra.Constants.SESSION_ID, 
                                                            objAccountBO.ppushURL, objAccountBO.EmailID, objAccountBO.userType, objAccountBO.domain_email_name, objAccountBO.domain_plan, objAccountBO.domainenable_sync, objAccountBO.has_default_photo, objAccountBO.userenable_sync, objAccountBO.psecondaryPushUrl,
                                                            objAccountBO.lastSuccessPushURL,objAccountBO.ISPremiumAccount,objAccountBO.pstrUsersDomainURLS,objAccountBO.domain_setting_delete_chat,objAccountBO.domain_setting_delete_team,objAccountBO.domain_enable_messages,
                                                            objAccountBO.domain_enable_poll,objAccountBO.domain_enable_question,objAccountBO.enable_status_update,objAccountBO.profile_label_singular,objAccountBO.profile_label_plural,
                                                            objAccountBO.msg_settings,objAccountBO.huddle_enabled,objAccountBO.storage_location,objAccountBO.user_logged_into_box,
                                                            objAccountBO.user_date_format,objAccountBO.user_time_format,objAccountBO.DomainStarttrial,objAccountBO.DomainEndtrial);
                                                    }
                                                }
                                            }
                                            // The file is cached under the size-stripped URL only
                                            // if that key is not present yet, so an older entry
                                            // for the URL is kept.
                                            string lstrCacheImagePath = Imageparam.SenderUserProfileImageURL.RemoveUnUsedImagePath();
                                            if (FileUtilities.RalvoliasImages_Cache != null && Imageparam.ImageFilePath != null && !FileUtilities.RalvoliasImages_Cache.Keys.Contains(lstrCacheImagePath)) // A file is added as value in the key
                                            {
                                                FileUtilities.RalvoliasImages_Cache.Add(lstrCacheImagePath, Imageparam.ImageFilePath);
                                            }
                                            SetImageSource(args.UserState as ImageThumbnailList);
                                        }
                                    }
                                    else
                                    {
                                        // A failed download removes the partly written destination
                                        // file; a failure to delete it is only logged.
                                        try
                                        {
                                            File.Delete(lstrFullDestinationFilePath);
                                        }
                                        catch (Exception Ex)
                                        {
                                            SeldaTra.Helper.WriteToLogFile("DownloadImage ex1::" + Ex.Message + "::" + lstrFullDestinationFilePath, LoggingLevel.ERROR, null, true);
                                        }
                                    }
                                }
                            }
                            catch (Exception Ex)
                            {
                                SeldaTra.Helper.WriteToLogFile("webClient.DownloadFileCompleted ex::" + Ex.Message, LoggingLevel.ERROR, null, true);
                            }
                        });
                        webClient.Proxy = Helper.CreateProxyFromSettings();
                        // The proxy from the settings is applied before DownloadFileAsync; the
                        // call returns at once and the handler above does the rest.
                        webClient.DownloadFileAsync(lobjUri, lstrFullDestinationFilePath, (Object)Imageparam);
                }
                else
                {
                    // Application.Current's dispatcher is used here, not MainFrameControl's.
                    Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        try
                        {
                            Imageparam.ImageControl.Source = SeldaTra.Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chat_defaultuser.png", UriKind.Absolute);
                        }
                        catch (Exception Ex)
                        {
                            Helper.WriteToLogFile("ImageThumbnail.cs  DownloadImage Ex_::" + Ex.Message, LoggingLevel.ERROR, null, false);
                        }
                    }));
                }
            }
            catch (Exception Exp)
            {
                throw;
            }
            return null;
        }

        /// <summary>
        /// Returns the cached local path for a photo URL (size parts removed) only while the file
        /// exists, or "" otherwise. It never downloads.
        /// </summary>
        internal static string CheckIsImageLocallyAvailable(string photoId, string photo)
        {
            string CachePath = "";
            string defaultPhotoUrl = photo.RemoveUnUsedImagePath(); //To remove Height and width in photourl

            if (FileUtilities.RalvoliasImages_Cache != null && FileUtilities.RalvoliasImages_Cache.ContainsKey(defaultPhotoUrl) && FileUtilities.RalvoliasImages_Cache[defaultPhotoUrl] != null && File.Exists(FileUtilities.RalvoliasImages_Cache[defaultPhotoUrl]))
            {
                CachePath = FileUtilities.RalvoliasImages_Cache[defaultPhotoUrl];
            }
            return CachePath;
        }

        /// <summary>
        /// Returns path unchanged if no file exists there; otherwise it tries "name (1).ext", "name
        /// (2).ext" and so on in the same folder until a free name is found. Each candidate is
        /// built from the original name, for example a.png, then a (1).png, then a (2).png, not a
        /// (1) (2).png. The loop has no upper bound, and another writer can still take the name
        /// after it returns.
        /// </summary>
        public static string MakeUnique(string path)
        {
            string dir = Path.GetDirectoryName(path);
            string fileName = Path.GetFileNameWithoutExtension(path);
            string fileExt = Path.GetExtension(path);

            // No exit condition: the only way out is the return when a name is free.
            for (int i = 1; ; ++i)
            {
                if (!File.Exists(path))
                    return path;

                // If this file name exist
                // Add a serial number to its file name
                string uniqueFileName = fileName + " (" + i + ")" + fileExt;
                path = Path.Combine(dir, uniqueFileName);
            }
        }
        /// <summary>
        /// Fetches a Google contact photo with the bearer token held by MainFrameControl and saves
        /// it as Temp\Google_&lt;id&gt;.png (made unique). It returns that path, the packaged
        /// default-user URI when the error message contains "Not Found", or "" on other failures.
        /// </summary>
        public string GetGoogleContactImage(string ContatctID)
        {
            string UniqueFilepath = string.Empty;
            try
            {


                string PhotoURL = "https://www.google.com/m8/feeds/photos/media/default/" + ContatctID;
                AuthenticationAccesstoken StaticAccessToken = new AuthenticationAccesstoken(MainFrameControl);
                // The Temp folder is not created here, so callers such as DownlodChatImage_Google
                // create it first.
                Stream downloadData = StaticAccessToken.GoogleWebRequest_image("GET", PhotoURL, string.Empty, "Bearer " + MainFrameControl.Google_AccessToken);
                if (downloadData != null)
                {
                    string GooglphotoDestinationFilePath = SeldaTra.Helper.GetRalvoLiasDataPath() + "\\" + "Temp" + "\\" + "Google_" + ContatctID + ".png";
                    GooglphotoDestinationFilePath = MakeUnique(GooglphotoDestinationFilePath);


                    // The response stream is copied into the new file and closed inside the using
                    // block; on an exception the stream may stay open.
                    using (Stream file = File.Create(GooglphotoDestinationFilePath))
                    {
                        downloadData.CopyTo(file);
                        downloadData.Close();
                    }
                    UniqueFilepath = GooglphotoDestinationFilePath;
                }
            }
            catch (Exception Ex)
            {
                // Only the message text tells a missing photo from other errors; the default
                // resource URI then acts as a result that callers can cache.
                if (Ex.Message != null && Ex.Message.ToString().Contains("Not Found"))
                {
                    UniqueFilepath = "pack://application:,,,/Resources/UserControl/chat_defaultuser.png";
                }
                else
                {
                    SeldaTra.Helper.WriteToLogFile("GetGoogleContactImage Ex_" + Ex.Message.ToString(), LoggingLevel.ERROR, null, true);
                }

            }

            return UniqueFilepath;
        }

        #region LinkedInChatImageDownload
        /// <summary>
        /// Same cache-then-download flow as DownlodChatImage, but keyed by the raw URL with no size
        /// stripping, without the cookie query, and returning null instead of "" on failure.
        /// </summary>
        public string DownlodChatImage_Linkedin(string photoId, string PictureURL)
        {
            Byte[] imageBytes = null;
            WebClient webClient = new WebClient();
            string strURL = PictureURL;
            try
            {
                string strBaseDirectory = SeldaTra.Helper.GetRalvoLiasDataPath() + "\\" + "Temp";
                if (!Directory.Exists(strBaseDirectory))
                {
                    Directory.CreateDirectory(strBaseDirectory);
                }

                // A hit requires the cached file to still exist; a stale entry is removed so the
                // new download can be cached.
                if (FileUtilities.RalvoliasImages_Cache != null && FileUtilities.RalvoliasImages_Cache.ContainsKey(strURL) && FileUtilities.RalvoliasImages_Cache[strURL] != null && File.Exists(FileUtilities.RalvoliasImages_Cache[strURL]))
                {
                    return FileUtilities.RalvoliasImages_Cache[strURL];
                }
                else
                {
                    if (FileUtilities.RalvoliasImages_Cache != null && FileUtilities.RalvoliasImages_Cache.ContainsKey(strURL) && FileUtilities.RalvoliasImages_Cache[strURL] != null && !File.Exists(FileUtilities.RalvoliasImages_Cache[strURL]))
                    {
                        FileUtilities.RalvoliasImages_Cache.Remove(strURL);
                    }
                }

                // A null or empty URL skips the download and leads to the null return.
                if (strURL != null && strURL != string.Empty)
                {
                    webClient.Proxy = Helper.CreateProxyFromSettings();
                    imageBytes = webClient.DownloadData(strURL);
                }

                // image bytes is not null,
                // it means we have successfully retreived the
                // user's profile picture from the server.
                // Now set it to the UI.
                if (imageBytes != null)
                {
                    // Decoding through System.Drawing means a response that is not an image throws
                    // before any file is written.
                    MemoryStream ms = new MemoryStream(imageBytes);
                    System.Drawing.Image returnImage = System.Drawing.Image.FromStream(ms);

                    //Getting unique name on collision
                    string uniqueDestinationFilePath = SeldaTra.Helper.GetRalvoLiasDataPath() + "\\" + "Temp" + "\\" + photoId + ".png";
                    uniqueDestinationFilePath = MakeUnique(uniqueDestinationFilePath);
                    returnImage.Save(uniqueDestinationFilePath);

                    // First stored path wins; an existing key keeps its older file path.
                    if (FileUtilities.RalvoliasImages_Cache != null && strURL != null && !FileUtilities.RalvoliasImages_Cache.Keys.Contains(strURL)) // A file is added as value in the key
                    {
                        FileUtilities.RalvoliasImages_Cache.Add(strURL, uniqueDestinationFilePath);
                    }

                    return uniqueDestinationFilePath;
                }
            }
            catch (Exception Ex)
            {
                SeldaTra.Helper.WriteToLogFile("DownloadChatImage ex::" + Ex.Message + "::" + photoId + "::" + strURL + "::", LoggingLevel.ERROR, null, true);
            }
            // Reached when the URL was empty or any step failed.
            return null;
        }
        #endregion

        #region GoogleChatImageDownload
        /// <summary>
        /// Returns a cached or freshly fetched Google contact photo path for photoURL, or "" when
        /// the contact is known to have no photo or the fetch fails. The cache key is photoURL,
        /// while the fetch itself uses photoId.
        /// </summary>
        public string DownlodChatImage_Google(string photoId, string photoURL)
        {
            string file = string.Empty;
            try
            {
                string strBaseDirectory = SeldaTra.Helper.GetRalvoLiasDataPath() + "\\" + "Temp";
                if (!Directory.Exists(strBaseDirectory))
                {
                    Directory.CreateDirectory(strBaseDirectory);
                }
                // A cache value equal to the default-user resource URI marks a contact already
                // found to have no photo, so "" is returned without another request.
                if (FileUtilities.RalvoliasImages_Cache != null && FileUtilities.RalvoliasImages_Cache.ContainsKey(photoURL) && FileUtilities.RalvoliasImages_Cache[photoURL] != null && FileUtilities.RalvoliasImages_Cache[photoURL].ToString() == "pack://application:,,,/Resources/UserControl/chat_defaultuser.png")
                {// For Empty Resource Image for select from DB.
                    return string.Empty;
                }
                else if (FileUtilities.RalvoliasImages_Cache != null && FileUtilities.RalvoliasImages_Cache.ContainsKey(photoURL) && FileUtilities.RalvoliasImages_Cache[photoURL] != null && File.Exists(FileUtilities.RalvoliasImages_Cache[photoURL])) // Normal Scenario
                {
                    return FileUtilities.RalvoliasImages_Cache[photoURL];
                }
                else
                {
                    if (FileUtilities.RalvoliasImages_Cache != null && FileUtilities.RalvoliasImages_Cache.ContainsKey(photoURL) && FileUtilities.RalvoliasImages_Cache[photoURL] != null && !File.Exists(FileUtilities.RalvoliasImages_Cache[photoURL]))
                    {
                        FileUtilities.RalvoliasImages_Cache.Remove(photoURL);
                    }

                }
                // For a missing photo GetGoogleContactImage returns the resource URI, which is
                // cached below under photoURL. That call returns the URI, and later calls hit the
                // check above and get "".
                file = GetGoogleContactImage(photoId);
                // Only a non-empty result is cached, and only when photoURL is not already a key.
                if (file != string.Empty) // If file and cache file not equals to empty then return file
                {
                    if (FileUtilities.RalvoliasImages_Cache != null && photoURL != null && !FileUtilities.RalvoliasImages_Cache.Keys.Contains(photoURL)) // A file is added as value in the key
                    {
                        FileUtilities.RalvoliasImages_Cache.Add(photoURL, file);
                    }
                    return file;
                }
            }
            catch (Exception Ex)
            {
                SeldaTra.Helper.WriteToLogFile("DownlodChatImage_Google ex::" + Ex.Message + "::" + photoId + "::" + photoURL + "::", LoggingLevel.ERROR, null, true);
            }
            // Holds "" here unless an exception followed the fetch.
            return file;
        }
        #endregion
    }
}
