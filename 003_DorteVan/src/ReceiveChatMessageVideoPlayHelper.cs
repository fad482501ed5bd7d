/*
 * Gets a received chat video ready to play and plays it, either from a local file or after
 * downloading it. GetVideoPath adds the cookie to the query string and looks up the raw URL in the
 * shared static FileUtilities cache. If the cached file still exists it plays at once; if not, the
 * stale entry is dropped and Download swaps the control's icons for progress indicators and starts
 * a BackgroundWorker. DoWork picks a destination in the download folder and calls
 * FileUtilities.DownloadFile. ProgressChanged and RunWorkerCompleted send their UI work through
 * the control's Dispatcher, and completion either plays the file and caches its path or restores
 * the icons. The fields set by GetVideoPath carry a download's state to the worker thread and to
 * completion.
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
    /// Serves a single receive-message control. All of its members read or write that control's
    /// named elements: the progress bars, the menu and play images, chatScreenObj and PlayVideo.
    /// </summary>
    class ReceiveChatMessageVideoPlayHelper
    {
        #region Initiatilisation
        /// <summary>
        /// Only stores the control reference. Every later step goes through it.
        /// </summary>
        public  ReceiveChatMessageVideoPlayHelper(UC_ChatReceiveMessageControl uC_ChatReceiveMessageControl)
        {
            try
            {
                this.uC_ChatReceiveMessageControl = uC_ChatReceiveMessageControl;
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

        UC_ChatReceiveMessageControl uC_ChatReceiveMessageControl;
        /// <summary>
        /// A new worker is built on every call to Download.
        /// </summary>
        private BackgroundWorker mobjBackgroundWorker;
        /// <summary>
        /// Written by DoWork on the worker thread and read only in the dispatched completion
        /// callback.
        /// </summary>
        bool Isdownloadsuccess;
        /// <summary>
        /// The raw URL with no cookie. It serves as the cache key, both for the lookup and for the
        /// later Add.
        /// </summary>
        private string DownloadURL = string.Empty;
        /// <summary>
        /// Chosen in DoWork. Completion checks that it exists, plays it and caches it.
        /// </summary>
        private string DestiPath = string.Empty;
        /// <summary>
        /// Only the last path segment of this name is used when the local file is named.
        /// </summary>
        private string Name = string.Empty;
        /// <summary>
        /// The same URL with the cookie appended. This is the one actually handed to DownloadFile.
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
                // An empty URL does nothing at all: no playback, no download and no log. A null
                // URL gets past this test, throws at Contains, and ends up only in the log.
                if (URL_Felix != string.Empty)
                {
                    // The separator depends on whether a query already exists. For example,
                    // "a/v.mp4?id=5" becomes "a/v.mp4?id=5&" plus COOKIE, and "a/v.mp4" becomes
                    // "a/v.mp4?" plus COOKIE.
                    if (URL_Felix.Contains("?"))
                    {
                        URL_Felix = URL_Felix + "&" + Constants.COOKIE;
                    }
                    else
                    {
                        URL_Felix = URL_Felix + "?" + Constants.COOKIE;
                    }
                    // The lookup uses DownloadURL, not URL_Felix, so the cookie text never affects
                    // a cache hit.
                    if (FileUtilities.FenrodorShareChatImages_Cache != null && DownloadURL != null && FileUtilities.FenrodorShareChatImages_Cache.ContainsKey(DownloadURL))
                    {
                        // A cache entry is trusted only while its file is still on disk.
                        if (File.Exists(FileUtilities.FenrodorShareChatImages_Cache[DownloadURL]))
                        {
                            string filepath = FileUtilities.FenrodorShareChatImages_Cache[DownloadURL];
                            // A cache hit plays straight from disk. No worker starts and the
                            // progress UI is left unchanged.
                            uC_ChatReceiveMessageControl.PlayVideo(filepath);
                        }
                        else
                        {
                            // The stale entry is removed before downloading again, so that
                            // completion's TryGetValue check does not see it and can store the new
                            // path.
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
                // Hides the menu and play icons and shows both progress indicators. If completion
                // finds a failure, it sets these same four elements back.
                uC_ChatReceiveMessageControl.FilegridMoreMenuImage.Visibility =
                    System.Windows.Visibility.Collapsed;
                uC_ChatReceiveMessageControl.SendProgressBar.Visibility = System.Windows.Visibility.Visible;
                uC_ChatReceiveMessageControl.imgVideoPlay.Visibility =
                System.Windows.Visibility.Collapsed;
                uC_ChatReceiveMessageControl.imageProgressBar.Visibility =
                System.Windows.Visibility.Visible;

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ImageThumbnail.cs  BeginDownload Ex_::" + ex.Message, LoggingLevel.Debug);
            }
            mobjBackgroundWorker = new BackgroundWorker();
            mobjBackgroundWorker.WorkerSupportsCancellation = true;
            // Must be true, because ReportProgress on a worker that does not report progress
            // throws.
            mobjBackgroundWorker.WorkerReportsProgress = true;
            // DoWork runs on a thread-pool thread. The completed handler is attached before the
            // run starts, so completion is never missed.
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
                // Path.Combine with a single element returns that element, so Path1 is simply the
                // configured download folder.
                string Path1 = System.IO.Path.Combine(new string[] {
                    uC_ChatReceiveMessageControl.chatScreenObj.MainFrameControl.downloadDefaultPath
               });
                if (!System.IO.Directory.Exists(Path1))
                {
                    // CreateDirectory also creates any missing parent folders.
                    System.IO.Directory.CreateDirectory(Path1);
                }

                // GetFileName drops any folders in Name, so "clips/x.mp4" gives "x.mp4". An empty
                // result, "." or "..", is not a usable file name and falls back to a generated
                // one.
                string fileName = string.IsNullOrEmpty(Name) ? string.Empty : System.IO.Path.GetFileName(Name);
                if (string.IsNullOrEmpty(fileName) || fileName == "." || fileName == "..")
                {
                    // The fallback name is the current tick count with ".mp4" appended. Both kinds
                    // of name go through ImageThumbnail.MakeUnique.
                    DestiPath = ImageThumbnail.MakeUnique(Path1 + "\\" + DateTime.Now.Ticks + ".mp4");
                }
                else
                {
                    DestiPath = ImageThumbnail.MakeUnique(Path1 + "\\" + fileName);
                }

                FileUtilities objFileDownload = new FileUtilities(uC_ChatReceiveMessageControl.chatScreenObj.MainFrameControl);
                // The worker is passed to DownloadFile because this helper never calls
                // ReportProgress itself. Any progress the bar shows has to be raised through w.
                Isdownloadsuccess = objFileDownload.DownloadFile(URL_Felix, DestiPath, ref w, false);

            }
            catch (Exception ex)
            {
                // An exception leaves Isdownloadsuccess false. Completion still runs and checks
                // it along with whether the file exists.
                Isdownloadsuccess = false;
                Helper.WriteToLogFile("DownlodChatShareImage DowORK ex::" + ex.Message, LoggingLevel.Debug, null, true);
            }


        }

        /// <summary>
        /// Runs whenever the worker reports progress.
        /// </summary>
        void mobjBackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                // Queues the percentage onto the control's own dispatcher, so the progress bar is
                // only set on the thread that owns it.
                uC_ChatReceiveMessageControl.Dispatcher.BeginInvoke((Action)(() =>
                {
                    try
                    {
                        // ProgressBar.Value is clamped to the bar's Minimum and Maximum, so with
                        // the default 0 to 100 range, out-of-range percentages pin to an end.
                        uC_ChatReceiveMessageControl.imageProgressBar.Value = e.ProgressPercentage;
            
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
                // The outer catch covers only queuing the work. The inner catch covers the UI
                // changes that run later on the dispatcher.
                uC_ChatReceiveMessageControl.Dispatcher.BeginInvoke((Action)(() =>
                {
                    try
                    {
                     
                        // Playback and caching depend on Isdownloadsuccess and on DestiPath
                        // existing.
                        if (Isdownloadsuccess && File.Exists(DestiPath))
                        {
                            // Playback comes before caching, so an exception in PlayVideo jumps to
                            // the inner catch and the path is never cached.
                            uC_ChatReceiveMessageControl.PlayVideo(DestiPath);
                            
                                string value;
                                // TryGetValue keeps Add from throwing on a duplicate key. If the
                                // URL is already cached, the earlier path is kept.
                                if (FileUtilities.FenrodorShareChatImages_Cache != null && DownloadURL != null && !FileUtilities.FenrodorShareChatImages_Cache.TryGetValue(DownloadURL, out value))
                                {
                                    FileUtilities.FenrodorShareChatImages_Cache.Add(DownloadURL, DestiPath);

                                    
                                }
                           
                        }
                        else
                        {
                            // The failure branch reverses each of the four changes Download made,
                            // bringing back the play icon and menu and hiding the progress
                            // indicators.
                            uC_ChatReceiveMessageControl.FilegridMoreMenuImage.Visibility = System.Windows.Visibility.Visible;
                            uC_ChatReceiveMessageControl.SendProgressBar.Visibility = System.Windows.Visibility.Collapsed;
                            uC_ChatReceiveMessageControl.imgVideoPlay.Visibility = System.Windows.Visibility.Visible;
                            uC_ChatReceiveMessageControl.imageProgressBar.Visibility = System.Windows.Visibility.Collapsed;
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
