/*
 * Handles video playback for a chat message this user sent, reading a local copy or downloading
 * one. GetVideoPath builds a cookie-bearing request URL and looks up the plain URL in the static
 * FileUtilities cache. An entry whose file exists is played directly; any other entry is removed,
 * and Download then switches the control to its progress view and starts a BackgroundWorker.
 * DoWork chooses a local path and calls FileUtilities.DownloadFile. The progress and completion
 * handlers hand their UI changes to the control's Dispatcher, and completion plays and caches the
 * file or shows the play icon again. Fields set in GetVideoPath carry the request's state between
 * threads.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using SeldaTra;
using System.IO;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Forms;

namespace DorteVan
{
    /// <summary>
    /// Bound to a single send-message control. It reads only that control's progress bars, menu and
    /// play images, chatScreenObj and PlayVideo.
    /// </summary>
    class SendChatMessageVideoPlayHelper
    {
        /// <summary>
        /// Set once in the constructor. Every step that touches the UI or the download folder goes
        /// through this reference.
        /// </summary>
        UC_ChatSendMessageControl uC_ChatSendMessageControl;
        #region Initiatilisation
        /// <summary>
        /// Only stores the control.
        /// </summary>
        public SendChatMessageVideoPlayHelper(UC_ChatSendMessageControl uC_ChatSendMessageControl)
        {
            try
            {
                
                this.uC_ChatSendMessageControl = uC_ChatSendMessageControl;
            }

            catch (Exception ex)
            {
                Helper.WriteToLogFile("ReceiveChatMessageVideoPlayHelper ReceiveChatMessageVideoPlayHelper" + ex.Message, LoggingLevel.Debug, null, true);

            }
        }

        #endregion
        #region Video play functionality

        // Variable declaration
        #region variable declaration

      
        private BackgroundWorker mobjBackgroundWorker;
        /// <summary>
        /// Assigned on the worker thread in DoWork and read by the completion callback on the
        /// dispatcher.
        /// </summary>
        bool Isdownloadsuccess;
        /// <summary>
        /// The URL exactly as received. It is both the cache lookup key and the key later stored.
        /// </summary>
        private string DownloadURL = string.Empty;
        /// <summary>
        /// Set in DoWork. It is the file that completion checks, plays and records in the cache.
        /// </summary>
        private string DestiPath = string.Empty;
        /// <summary>
        /// Only the final path segment of this value ever names the saved file.
        /// </summary>
        private string Name = string.Empty;
        /// <summary>
        /// The request URL with the cookie attached. It is what DownloadFile fetches.
        /// </summary>
        private string URL_Felix = string.Empty;
        #endregion

        /// <summary>
        /// Download file for video play
        /// </summary>
        internal void GetVideoPath(string URL, string name)
        {
            try
            {
                DownloadURL = URL;
                URL_Felix = DownloadURL;
                Name = name;
                // An empty string ends the call quietly. A null URL passes this check, fails at
                // Contains, and is only logged.
                if (URL_Felix != string.Empty)
                {
                    // The cookie is joined with "&" when a query string exists and with "?"
                    // otherwise. For example, "b/clip.mp4?x=1" gets "&" plus COOKIE and
                    // "b/clip.mp4" gets "?" plus COOKIE.
                    if (URL_Felix.Contains("?"))
                    {
                        URL_Felix = URL_Felix + "&" + Constants.COOKIE;
                    }
                    else
                    {
                        URL_Felix = URL_Felix + "?" + Constants.COOKIE;
                    }
                    // The key is the URL without the cookie, so a change in the cookie text does
                    // not stop a cache hit.
                    if (FileUtilities.FenrodorShareChatImages_Cache != null && DownloadURL != null && FileUtilities.FenrodorShareChatImages_Cache.ContainsKey(DownloadURL))
                    {
                        // A cached path counts only if its file is still present.
                        if (File.Exists(FileUtilities.FenrodorShareChatImages_Cache[DownloadURL]))
                        {
                            string filepath = FileUtilities.FenrodorShareChatImages_Cache[DownloadURL];
                            // Plays from disk at once. No worker starts and the visibility of the
                            // icons is left alone.
                            uC_ChatSendMessageControl.PlayVideo(filepath);
                        }
                        else
                        {
                            // Removing the dead entry first lets completion add the freshly
                            // downloaded path under the same key.
                            FileUtilities.FenrodorShareChatImages_Cache.Remove(DownloadURL);
                            Download();
                        }

                    }
                    else
                    {
                        Download();

                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ReceiveChatMessageVideoPlayHelper GetVideoPath" + ex.Message, LoggingLevel.Debug, null, true);
            }
        }


        /// <summary>
        /// Start the download
        /// </summary>
        private void Download()
        {
            try
            {
                // Switches to the progress view. The failure branch of completion undoes exactly
                // these four visibility changes.
                uC_ChatSendMessageControl.FilegridMoreMenuImage.Visibility =
                    System.Windows.Visibility.Collapsed;
                uC_ChatSendMessageControl.SendProgressBar.Visibility = System.Windows.Visibility.Visible;
                uC_ChatSendMessageControl.imgVideoPlay.Visibility =
                System.Windows.Visibility.Collapsed;
                uC_ChatSendMessageControl.imageProgressBar.Visibility =
                System.Windows.Visibility.Visible;

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ImageThumbnail.cs  BeginDownload Ex_::" + ex.Message, LoggingLevel.Debug);
            }
            mobjBackgroundWorker = new BackgroundWorker();
            mobjBackgroundWorker.WorkerSupportsCancellation = true;
            // Required for ReportProgress to be allowed on this worker.
            mobjBackgroundWorker.WorkerReportsProgress = true;
            // DoWork runs off the UI thread. The completion handler is wired before
            // RunWorkerAsync, so it always fires.
            mobjBackgroundWorker.DoWork += new DoWorkEventHandler(mobjBackgroundWorker_DoWork);
            mobjBackgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(mobjBackgroundWorker_RunWorkerCompleted);
            mobjBackgroundWorker.RunWorkerAsync();
            mobjBackgroundWorker.ProgressChanged += new ProgressChangedEventHandler(mobjBackgroundWorker_ProgressChanged);

        }


        /// <summary>
        /// To Download file in background worker
        /// </summary>
        private void mobjBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker w = sender as BackgroundWorker;
            try
            {
                // With one argument Path.Combine just returns it, so Path1 equals
                // downloadDefaultPath.
                string Path1 = System.IO.Path.Combine(new string[] {
                    uC_ChatSendMessageControl.chatScreenObj.MainFrameControl.downloadDefaultPath
               });
                if (!System.IO.Directory.Exists(Path1))
                {
                    // Missing parent folders are created as well.
                    System.IO.Directory.CreateDirectory(Path1);
                }

                // GetFileName keeps only the last segment, so "dir/y.mp4" yields "y.mp4". Null,
                // empty, "." and ".." all lead to a generated name.
                string fileName = string.IsNullOrEmpty(Name) ? string.Empty : System.IO.Path.GetFileName(Name);
                if (string.IsNullOrEmpty(fileName) || fileName == "." || fileName == "..")
                {
                    // The generated name is DateTime.Now.Ticks followed by ".mp4". Either name
                    // passes through ImageThumbnail.MakeUnique.
                    DestiPath = ImageThumbnail.MakeUnique(Path1 + "\\" + DateTime.Now.Ticks + ".mp4");
                }
                else
                {
                    DestiPath = ImageThumbnail.MakeUnique(Path1 + "\\" + fileName);
                }

                FileUtilities objFileDownload = new FileUtilities(uC_ChatSendMessageControl.chatScreenObj.MainFrameControl);
                // The worker is handed over because nothing in this helper reports progress
                // itself. The progress bar can only move through calls made on w.
                Isdownloadsuccess = objFileDownload.DownloadFile(URL_Felix, DestiPath, ref w, false);

            }
            catch (Exception ex)
            {
                // After an exception Isdownloadsuccess is false. Completion still runs and looks
                // at it along with whether the file exists.
                Isdownloadsuccess = false;
                Helper.WriteToLogFile("DownlodChatShareImage DowORK ex::" + ex.Message, LoggingLevel.Debug, null, true);
            }


        }

        /// <summary>
        /// Handles progress reports from the worker.
        /// </summary>
        void mobjBackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                // Sets the bar through the control's dispatcher, since WPF elements may only be
                // changed on their owning thread.
                uC_ChatSendMessageControl.Dispatcher.BeginInvoke((Action)(() =>
                {
                    try
                    {
                        // With the default 0 to 100 range, ProgressBar clamps any value outside it
                        // to the nearest end.
                        uC_ChatSendMessageControl.imageProgressBar.Value = e.ProgressPercentage;

                    }
                    catch (Exception ex)
                    {
                        Helper.WriteToLogFile("ImageThumbnail.cs  mobjBackgroundWorker_ProgressChanged Ex_::" + ex.Message, LoggingLevel.Debug);

                    }

                }), DispatcherPriority.Normal);

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("DownlodChatShareImage ProgressChanged ex::" + ex.Message, LoggingLevel.Debug, null, true);

            }
        }
        /// <summary>
        /// Play the downloaded video and cache its local path
        /// </summary>
        private void mobjBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // The outer try guards only the BeginInvoke call. Failures in the queued UI code
                // are caught by the inner try.
                uC_ChatSendMessageControl.Dispatcher.BeginInvoke((Action)(() =>
                {
                    try
                    {
                     
                        // Whether to play and cache depends on Isdownloadsuccess and on DestiPath
                        // existing.
                        if (Isdownloadsuccess && File.Exists(DestiPath))
                        {
                            // The cache entry is added only after PlayVideo returns. If playback
                            // throws, the path stays uncached.
                            uC_ChatSendMessageControl.PlayVideo(DestiPath);
                            
                                string value;
                                // Add throws on an existing key, so TryGetValue guards it. A path
                                // already stored for this URL is kept.
                                if (FileUtilities.FenrodorShareChatImages_Cache != null && DownloadURL != null && !FileUtilities.FenrodorShareChatImages_Cache.TryGetValue(DownloadURL, out value))
                                {
                                    FileUtilities.FenrodorShareChatImages_Cache.Add(DownloadURL, DestiPath);

                                    
                                }
                           
                        }
                        else
                        {
                            // Undoes each change Download made: the menu and play icons return and
                            // both progress indicators are hidden.
                            uC_ChatSendMessageControl.FilegridMoreMenuImage.Visibility = System.Windows.Visibility.Visible;
                            uC_ChatSendMessageControl.SendProgressBar.Visibility = System.Windows.Visibility.Collapsed;
                            uC_ChatSendMessageControl.imgVideoPlay.Visibility = System.Windows.Visibility.Visible;
                            uC_ChatSendMessageControl.imageProgressBar.Visibility = System.Windows.Visibility.Collapsed;
                        }
                        


                    }
                    catch (Exception ex)
                    {
                        Helper.WriteToLogFile("ImageThumbnail.cs  mobjBackgroundWorker_ProgressChanged Ex_::" + ex.Message, LoggingLevel.Debug);

                    }

                }), DispatcherPriority.Normal);


            }

            catch (Exception ex)
            {
                Helper.WriteToLogFile("DownlodChatShareImage RunWorkerCompleted ex::" + ex.Message, LoggingLevel.Debug, null, true);
            }
        }
    }
    #endregion
}
