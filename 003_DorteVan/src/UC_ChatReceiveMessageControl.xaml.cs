/*
 * Renders one received chat message as a WPF user control and handles what the user does with it:
 * open, save, download, play, delete and acknowledge. The constructor stores the MessageData,
 * paints the bubble colours and wires the delete checkbox. The owning chat screen then assigns
 * chatScreenObj, which most handlers use for downloads, delete-permission checks and the shared
 * selection count. Menu handlers all route into a few shared methods: deleteMessage,
 * SaveAsAttachment, mnuSave_Click and imgVideoPlay_MouseLeftButtonUp. DispatcherTimers drive an
 * auto-delete countdown of about two minutes, a one-second debounce on the initials box and a
 * deferred text-formatting pass. GIF messages are fetched through the static GifDownloader event,
 * matched by body URL, and shown as a thumbnail that plays on click or automatically.
 */
using Hardcodet.Wpf.TaskbarNotification;
using DorteVan.Data;
using DorteVan.HelperClasses;
using SeldaTra;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using DrareTo;


namespace DorteVan
{
    /// <summary>
    /// Interaction logic for UC_ChatReceiveMessageControl.xaml
    /// </summary>
    public partial class UC_ChatReceiveMessageControl : UserControl, IDisposable
    {

        /// <summary>
        /// Bubbling routed event raised when the message body is tapped, so any ancestor in the
        /// visual tree can react without holding a reference to this control.
        /// </summary>
        public static readonly RoutedEvent MessageTapEvent = EventManager.RegisterRoutedEvent(
         "MessageTap", RoutingStrategy.Bubble, typeof(RoutedEventHandler),
         typeof(UC_ChatReceiveMessageControl));

        /// <summary>
        /// CLR wrapper over the routed event; handlers go into the element's routed-event store
        /// through AddHandler and RemoveHandler rather than into a delegate field.
        /// </summary>
        public event RoutedEventHandler MessageTap
        {
            add { AddHandler(MessageTapEvent, value); }
            remove { RemoveHandler(MessageTapEvent, value); }
        }

        /// <summary>
        /// Right-click menu object. DeleteMessageSettings creates or reuses it when deletion is
        /// allowed, and tears it down and nulls it when deletion is not allowed or the user is
        /// selecting.
        /// </summary>
        public chatContextMenu moContextMenu = null;
        /// <summary>
        /// Owning chat screen, assigned by the creator after construction. Most handlers
        /// dereference it inside a try block, so a call made before it is set ends in the catch
        /// block and is only logged.
        /// </summary>
        public ChatScreen chatScreenObj = null;
        public bool Acked = false;
        public bool timerStart = false;
        /// <summary>
        /// Emoji count set from outside the class. UserControl_SizeChanged widens the document page
        /// by 18 pixels per emoji; for example, 3 emoji add 54 pixels.
        /// </summary>
        public int emojiCount = 0;
        /// <summary>
        /// Set to true by IncreaseCount when the message is counted as unread on the chat screen.
        /// </summary>
        public bool isUnread = false;

        /// <summary>
        /// Remembered by SetImage so that UpdateGifThumb, which runs later when the download
        /// completes, knows whether to start playback at once.
        /// </summary>
        private bool AutoplayGif = false;
        /// <summary>
        /// Row delivered by GifDownloader for this message. Its "giflocal" column decides whether a
        /// click plays the local file or the body URL; it stays null until the download event
        /// arrives.
        /// </summary>
        private DataRow gifRow = null;
        /// <summary>
        /// Helper that resolves the media path for this message's download URL. It is created in
        /// the constructor and recreated on demand if it is null.
        /// </summary>
        private ReceiveChatMessageVideoPlayHelper videoPlayHelper = null;
        /// <summary>
        /// Seconds left on the auto-delete countdown. Starting at 119 means the first tick shows
        /// 01:59 and the last shows 00:00 before removal begins.
        /// </summary>
        private int tik = 119;
        /// <summary>
        /// Debounce timer for the initials box. It is created on the first text change and then
        /// stopped and restarted on every edit.
        /// </summary>
        private DispatcherTimer _searchTimer;
        /// <summary>
        /// Timer that defers the LookUp formatting pass. It is non-null only while a pass is
        /// pending, which is what stops repeated TextChanged events from queuing more passes.
        /// </summary>
        private DispatcherTimer _timer;
        /// <summary>
        /// Static, so one lock object serialises SetImage across every receive control, not just
        /// within one instance.
        /// </summary>
        private static object lockGif = new object();


        /// <summary>
        /// Gets or sets the message Id.
        /// </summary>
        public string MsgId { get; set; }
        /// <summary>
        /// The message this control shows; every content-type, subType and attachment decision
        /// below reads it.
        /// </summary>
        public DorteVan.Data.MessageData Receivemessage { get; set; }

        public bool isVideoConverted = true;

        public string userID = String.Empty;

        /// <summary>
        /// InitializeComponent must run first because refreshResourceBundleUI and the checkbox
        /// wiring touch named XAML elements. Receivemessage must be stored before
        /// CheckEIMMessgaeType reads it.
        /// </summary>
        public UC_ChatReceiveMessageControl(DorteVan.Data.MessageData Receivemessage, bool Gif = false)
        {
            InitializeComponent();
            this.Receivemessage = Receivemessage;
            CheckEIMMessgaeType();
            refreshResourceBundleUI();

            // These two handlers keep the chat screen's DeleteMessgaeCount in step with this
            // control's selection state.
            chkDelete.Checked += chkDelete_Checked;
            chkDelete.Unchecked += chkDelete_Unchecked;
            videoPlayHelper = new ReceiveChatMessageVideoPlayHelper(this);
        }
        /// <summary>
        /// Paints the bubble, file, share and huddle borders with the configured receive
        /// background, and the text and file name with the configured foreground. BrushConverter
        /// accepts strings such as "#RRGGBB" or named colours. A value it cannot parse throws, the
        /// exception is logged, and the assignments after the failing one are skipped.
        /// </summary>
        private void refreshResourceBundleUI()
        {
            try
            {
                brdrReceiveMSGGrid.Background = (SolidColorBrush)new BrushConverter().ConvertFrom(DocUserConfig.document.ConfiguredChatReceiveBubbleColor);
                FileControlBorder.Background = (SolidColorBrush)new BrushConverter().ConvertFrom(DocUserConfig.document.ConfiguredChatReceiveBubbleColor);
                grdshareBorder.Background = (SolidColorBrush)new BrushConverter().ConvertFrom(DocUserConfig.document.ConfiguredChatReceiveBubbleColor);
                HuddleControl.Background = (SolidColorBrush)new BrushConverter().ConvertFrom(DocUserConfig.document.ConfiguredChatReceiveBubbleColor);

                txtReceiveBlock.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom(DocUserConfig.document.ConfiguredChatReceiveForegroundBubbleColor);
                filename.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom(DocUserConfig.document.ConfiguredChatReceiveForegroundBubbleColor);
                brdShare.Background = (SolidColorBrush)new BrushConverter().ConvertFrom(DocUserConfig.document.ConfiguredChatReceiveBubbleColor);

            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("UC_ChatReceiveMessageControl refreshResourceBundleUI" + ex.Message, SeldaTra.LoggingLevel.DEBUG);
            }
        }
        private void CheckEIMMessgaeType()
        {
            try
            {
                if (Receivemessage.subType == "EIM")
                {
                    if (Receivemessage.body != String.Empty)
                    {
                        if (!Receivemessage.body.Contains("<a target='_blank' href=\""))
                        {
                            string[] StringArray = Receivemessage.body.Split('<');
                            string url = string.Empty;
                            if (true)
                            {
                                Regex urlRx = new Regex(@"\b(?:https?://|www\.)\S+\b", RegexOptions.IgnoreCase | RegexOptions.Compiled);
                                var input = Receivemessage.body;
                                foreach (Match match in urlRx.Matches(input))
                                {
                                    var urlInBody = match.Value;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("UC_ChatReceiveMessageControl CheckEIMMessgaeType" + ex.Message, SeldaTra.LoggingLevel.DEBUG);
            }
        }
        /// <summary>
        /// Shows the clock and starts a one-second countdown that ends in start_removal_timer.
        /// Calling imgshare_Loaded here sizes the delete strip to the image width before the
        /// auto-delete notice is written into both help text blocks.
        /// </summary>
        public void StartTimer()
        {
            try
            {
                imgClock.Visibility = Visibility.Visible;
                txtClock.Visibility = Visibility.Visible;
                dispatcherTimer = new DispatcherTimer();
                dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
                dispatcherTimer.Interval = new TimeSpan(0, 0, 1);
                dispatcherTimer.Start();

                imgshare_Loaded(null, null);
                this.txtDeletehelptxt.Text = "This message will auto delete shortly.";
                this._txtDeletehelptxt.Text = "This message will auto delete shortly.";

            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("UC_ChatReceiveMessageControl StartTimer" + ex.Message, SeldaTra.LoggingLevel.DEBUG);
            }
        }
        /// <summary>
        /// Countdown timer created by StartTimer and stopped by its own tick once tik reaches zero.
        /// </summary>
        DispatcherTimer dispatcherTimer;//added to start in timer
        /// <summary>
        /// Formats tik as minutes and seconds before decrementing it; for example, tik 75 shows
        /// "01:15". On the tick where tik is 0 the clock shows 00:00, removal starts and the timer
        /// stops; tik is still decremented once more to -1.
        /// </summary>
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                TimeSpan timespan= TimeSpan.FromSeconds(tik);
                txtClock.Text = timespan.ToString(@"mm\:ss");
                if (tik <= 0)
                {
                    start_removal_timer();
                    dispatcherTimer.Stop();
                }
                tik--;
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("UC_ChatReceiveMessageControl dispatcherTimer_Tick" + ex.Message, SeldaTra.LoggingLevel.DEBUG);
            }
        }
        /// <summary>
        /// Timer whose interval equals the 500 ms animation, so the control collapses at about the
        /// moment the fade-and-shrink finishes.
        /// </summary>
        DispatcherTimer remove_timer;
        /// <summary>
        /// Hides the clock, then over 500 ms fades RecieveMessageGrid from opacity 1 to 0 and
        /// shrinks its height and width from this control's current ActualHeight and ActualWidth to
        /// 0. The animations are targeted by name, so the grid must carry that Name in XAML.
        /// </summary>
        private void start_removal_timer()
        {
            try
            {
                imgClock.Visibility = Visibility.Collapsed;
                txtClock.Visibility = Visibility.Collapsed;
                Storyboard storyboard = new Storyboard();
                TimeSpan duration = new TimeSpan(0, 0, 0, 0, 500);

                DoubleAnimation removeTileAnimation = new DoubleAnimation
                {
                    From = 1.0,
                    To = 0.0,
                    Duration = new Duration(duration)
                };
                Storyboard.SetTargetName(removeTileAnimation, RecieveMessageGrid.Name);
                Storyboard.SetTargetProperty(removeTileAnimation, new PropertyPath(OpacityProperty));

                // Animates Height, starting from the whole control's current height rather than
                // the grid's own height.
                DoubleAnimation nextTileHomeAnimationX = new DoubleAnimation
                {
                    From = this.ActualHeight,
                    To = 0.0,
                    Duration = new Duration(duration)
                };
                Storyboard.SetTargetName(nextTileHomeAnimationX, RecieveMessageGrid.Name);
                Storyboard.SetTargetProperty(nextTileHomeAnimationX, new PropertyPath(HeightProperty));

                // Animates Width, starting from the whole control's current width.
                DoubleAnimation nextTileHomeAnimationY = new DoubleAnimation
                {
                    From = this.ActualWidth,
                    To = 0.0,
                    Duration = new Duration(duration)
                };
                Storyboard.SetTargetName(nextTileHomeAnimationY, RecieveMessageGrid.Name);
                Storyboard.SetTargetProperty(nextTileHomeAnimationY, new PropertyPath(WidthProperty));

                storyboard.Children.Add(removeTileAnimation);
                storyboard.Children.Add(nextTileHomeAnimationX);
                storyboard.Children.Add(nextTileHomeAnimationY);

                // Begin(this) resolves the target names in this control's name scope; all three
                // animations run in parallel because they share one storyboard.
                storyboard.Begin(this);
                remove_timer = new DispatcherTimer();
                remove_timer.Tick += remove_timer_Elapsed;
                remove_timer.Interval = duration;
                remove_timer.Start();
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("UC_ChatReceiveMessageControl start_removal_timer" + ex.Message, SeldaTra.LoggingLevel.DEBUG);
            }
        }
        /// <summary>
        /// Collapsing the control and forcing Height to 0 removes it from layout in the message
        /// list. Stopping the timer makes this a single-shot action.
        /// </summary>
        private void remove_timer_Elapsed(object sender, EventArgs e)
        {
            try
            {
                this.Visibility = Visibility.Collapsed;
                this.Height = 0;
                remove_timer.Stop();
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("UC_ChatReceiveMessageControl remove_timer_Elapsed" + ex.Message, SeldaTra.LoggingLevel.DEBUG);
            }
        }

        /// <summary>
        /// The receive time is shown only while the pointer is over the message.
        /// </summary>
        private void RecieveMessageGrid_MouseEnter(object sender, MouseEventArgs e)
        {
            txtchatReceiveTime.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Hidden rather than Collapsed keeps the timestamp's layout space, so the bubble does not
        /// shift as the pointer moves in and out.
        /// </summary>
        private void RecieveMessageGrid_MouseLeave(object sender, MouseEventArgs e)
        {
            txtchatReceiveTime.Visibility = Visibility.Hidden;
        }

        private void btnJoinHuddle_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MessageData messageData = btnJoinHuddle.DataContext as DorteVan.Data.MessageData;
                if (messageData != null)
                {
                    List<LinkItem> HREF = LinkFinder.Find(messageData.body);
                    if (HREF.Count > 0)
                    {
                        string URL = chatScreenObj.MainFrameControl.CurrentSite.URL + HREF[0].Href;
                        if (!URL.StartsWith("http"))
                        {
                            URL = "https://" + URL;
                        }
                        if (!string.IsNullOrEmpty(URL))
                        {
                            Helper.StartProcess(URL, string.Empty);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("UC_ChatReceiveMessageControl btnJoinHuddle_Click" + ex.Message, SeldaTra.LoggingLevel.DEBUG);
            }
        }
        private void mnuOpen_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Mouse-button overload; like the routed-click overload below, it passes null arguments to
        /// the play handler, which ignores them and works from Receivemessage.
        /// </summary>
        private void mnuOpenImage_Click(object sender, MouseButtonEventArgs e)
        {
            try
            {
                imgVideoPlay_MouseLeftButtonUp(null, null);
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("UC_ChatReceiveMessageControl mnuOpenImage_Click1" + ex.Message, SeldaTra.LoggingLevel.DEBUG);
            }
        }
        /// <summary>
        /// Context-menu Open for the image tile; opening and playing share one path through
        /// imgVideoPlay_MouseLeftButtonUp.
        /// </summary>
        private void mnuOpenImage_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                imgVideoPlay_MouseLeftButtonUp(null, null);
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("UC_ChatReceiveMessageControl mnuOpenImage_Click" + ex.Message, SeldaTra.LoggingLevel.DEBUG);
            }
        }
        /// <summary>
        /// Uses the message stored in FileControl's Tag to select its downloaded file in Explorer.
        /// If the file is not found locally, the chat screen reports it and the menu is switched
        /// back to a not-downloaded state. For video, the more-menu stays visible with a " Play"
        /// header, a download entry and no open-location entry; for any other type, the more-menu
        /// is hidden and imgfileupdown is shown instead.
        /// </summary>
        private void mnuOpenFileloc_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.FileControl != null)
                {
                    if (this.FileControl.Tag != null)
                    {
                        MessageData MsgDataObj = this.FileControl.Tag as MessageData;
                        if (!OpenFileLocation(MsgDataObj))
                        {
                            chatScreenObj.FileNotExistsMessage();


                            if (MsgDataObj.contentType.StartsWith("video"))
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
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("UC_ChatReceiveMessageControl mnuOpenFileloc_Click" + ex.Message, SeldaTra.LoggingLevel.DEBUG);
            }
        }

        /// <summary>
        /// Same as mnuOpenFileloc_Click but for the image tile, using imgshare's Tag. For video,
        /// open-location is hidden and Play plus a download entry appear; in both branches
        /// imgfileupdown is collapsed.
        /// </summary>
        private void mnuOpenFilelocImage_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.imgshare != null)
                {
                    if (this.imgshare.Tag != null)
                    {
                        MessageData MsgDataObj = this.imgshare.Tag as MessageData;
                        if (!OpenFileLocation(MsgDataObj))
                        {
                            chatScreenObj.FileNotExistsMessage();


                            if (MsgDataObj.contentType.StartsWith("video"))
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
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("UC_ChatReceiveMessageControl mnuOpenFilelocImage_Click" + ex.Message, SeldaTra.LoggingLevel.DEBUG);
            }
        }

        /// <summary>
        /// Looks up the message's download_url in the shared cache of downloaded files. If the
        /// mapped path exists on disk, it starts Explorer with "/select," so the file is
        /// highlighted, and returns true even when starting Explorer fails (that failure is only
        /// logged). It returns false for a null message, a null URL, a missing key, a null cache
        /// entry, a path not on disk, or any exception.
        /// </summary>
        public bool OpenFileLocation(MessageData msgdataobj)
        {
            try
            {
                if (FileUtilities.FenrodorShareChatImages_Cache != null)
                {
                    if (msgdataobj != null && msgdataobj.download_url != null && FileUtilities.FenrodorShareChatImages_Cache.ContainsKey(msgdataobj.download_url))
                    {
                        if (FileUtilities.FenrodorShareChatImages_Cache[msgdataobj.download_url] != null)
                        {
                            if (System.IO.File.Exists(FileUtilities.FenrodorShareChatImages_Cache[msgdataobj.download_url].ToString()))
                            {
                                string valueofBoth = FileUtilities.FenrodorShareChatImages_Cache[msgdataobj.download_url].ToString();

                                // Collapses doubled backslashes so the path Explorer receives is a
                                // normal one; for example, "C:\\Files\\a.txt" becomes
                                // "C:\Files\a.txt".
                                if (valueofBoth.Contains(@"\\"))
                                    valueofBoth = valueofBoth.Replace(@"\\", @"\");
                                // The path is wrapped in quotes so that spaces in folder or file
                                // names do not split the argument.
                                string argument = "/select, \"" + valueofBoth + "\"";

                                try
                                {
                                    System.Diagnostics.Process.Start("explorer.exe", argument);
                                }
                                catch (Exception ex)
                                {
                                    SeldaTra.Helper.WriteToLogFile("OpenFileLocation ex_1::" + ex.Message, SeldaTra.LoggingLevel.DEBUG);
                                }
                                return true;
                            }
                            else
                            {
                                return false;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("UC_ChatReceiveMessageControl OpenFileLocation" + ex.Message, SeldaTra.LoggingLevel.DEBUG);
            }
            return false;
        }

        /// <summary>
        /// Downloads the image tile's attachment. In the normal mode it passes imgshare's
        /// DataContext and Tag message with the third argument true, the same value mnuSave_Click
        /// passes when the file grid is hidden. When CheckBox_Client is true, it requests the
        /// attachment URL by id instead.
        /// </summary>
        private void menuVideoImageFileDownload_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.chatScreenObj != null)
                {
                    Image img = this.imgshare;
                    if (img.Tag != null && img.DataContext != null)
                    {
                        if (!chatScreenObj.CheckBox_Client())
                        {
                            chatScreenObj.DownloadChatFiles(img.DataContext, img.Tag as MessageData, true);
                        }
                        else
                        {
                            chatScreenObj.GetAttachmentURL((img.Tag as MessageData).attachmentId);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("UC_ChatReceiveMessageControl menuVideoImageFileDownload_Click" + ex.Message, SeldaTra.LoggingLevel.DEBUG);
            }
        }

        /// <summary>
        /// File-grid counterpart of menuVideoImageFileDownload_Click. It reads FileControl's Tag
        /// and DataContext and calls DownloadChatFiles with its default arguments.
        /// </summary>
        private void menuVideoFileDownload_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.chatScreenObj != null)
                {
                    Grid FileGrid = this.FileControl;
                    if (FileGrid.Tag != null && FileGrid.DataContext != null)
                    {
                        if (!chatScreenObj.CheckBox_Client())
                        {
                            chatScreenObj.DownloadChatFiles(FileGrid.DataContext, FileGrid.Tag as MessageData);
                        }
                        else
                        {
                            chatScreenObj.GetAttachmentURL((FileGrid.Tag as MessageData).attachmentId);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("UC_ChatReceiveMessageControl manuVideoFileDownload_Click" + ex.Message, SeldaTra.LoggingLevel.DEBUG);
            }
        }

        /// <summary>
        /// A mouse press on the body bubbles MessageTap up to any listening ancestor.
        /// </summary>
        private void txtTapAckForMsgBody_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            this.RaiseEvent(new RoutedEventArgs(MessageTapEvent));
        }

        /// <summary>
        /// Raised by searchTimer_Tick once the initials box holds a qualifying entry and typing has
        /// paused for a second.
        /// </summary>
        public static readonly RoutedEvent MessageInitialsEnteredEvent = EventManager.RegisterRoutedEvent(
        "MessageInitialsEntered", RoutingStrategy.Bubble, typeof(RoutedEventHandler),
        typeof(UC_ChatReceiveMessageControl));

        public event RoutedEventHandler MessageInitialsEntered
        {
            add { AddHandler(MessageInitialsEnteredEvent, value); }
            remove { RemoveHandler(MessageInitialsEnteredEvent, value); }
        }

        /// <summary>
        /// Each edit stops the pending timer, or creates it on the first edit, and restarts it only
        /// if the text contains two consecutive characters from [A-Z,a-z,0-9]. That class includes
        /// the comma literally. So "ab" or "x1" starts the one-second wait, while "a" alone leaves
        /// the timer stopped.
        /// </summary>
        private void TxtInitAckForMsgBody_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (_searchTimer != null)
                _searchTimer.Stop();
            else if (_searchTimer == null)
            {
                _searchTimer = new DispatcherTimer();
                _searchTimer.Tick += searchTimer_Tick;
                _searchTimer.Interval = TimeSpan.FromSeconds(1);
            }
            if (Regex.IsMatch(txtInitAckForMsgBody.Text, "[A-Z,a-z,0-9]{2}"))
            {
                _searchTimer.Start();
            }
        }

        /// <summary>
        /// Returns true as soon as any character of the array occurs in T; an empty array gives
        /// false.
        /// </summary>
        bool textContainsUnallowedCharacter(string T, char[] UnallowedCharacters)
        {
            for (int i = 0; i < UnallowedCharacters.Length; i++)
                if (T.Contains(UnallowedCharacters[i])) return true;
            return false;
        }

        /// <summary>
        /// Re-checks the text when the tick fires, because it may have changed since the timer
        /// started. On a match it raises the event and stops; otherwise the timer keeps running and
        /// checks again every second.
        /// </summary>
        private void searchTimer_Tick(object sender, EventArgs e)
        {
            Helper.WriteToLogFile("Inside searchTimer_Tick----", LoggingLevel.INFO, null, false);
            if (Regex.IsMatch(txtInitAckForMsgBody.Text, "[A-Z,a-z,0-9]{2}"))
            {
                this.RaiseEvent(new RoutedEventArgs(MessageInitialsEnteredEvent));
                _searchTimer.Stop();
            }
        }


        /// <summary>
        /// AcknowledgeImageMouseDown Event.
        /// </summary>
        public static readonly RoutedEvent AcknowledgementReportRequestEvent = EventManager.RegisterRoutedEvent(
            "AcknowledgementReportRequest", RoutingStrategy.Bubble, typeof(RoutedEventHandler),
            typeof(UC_ChatReceiveMessageControl));

        /// <summary>
        /// Raised from UIElement_OnMouseDown to ask an ancestor to show the acknowledgement report
        /// for this message.
        /// </summary>
        public event RoutedEventHandler AcknowledgementReportRequest
        {
            add { AddHandler(AcknowledgementReportRequestEvent, value); }
            remove { RemoveHandler(AcknowledgementReportRequestEvent, value); }
        }


        /// <summary>
        /// Marks the mouse event handled before raising, so the same press bubbling through other
        /// elements that share this handler raises the request only once.
        /// </summary>
        private void UIElement_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!e.Handled)
            {
                e.Handled = true;
                this.RaiseEvent(new RoutedEventArgs(AcknowledgementReportRequestEvent));
            }
        }

        /// <summary>
        /// Looks only at the final character. If it is not a letter, digit or comma, that one
        /// character is removed, the text is written back and the caret is moved to the end. A
        /// disallowed character typed earlier in the text is left in place.
        /// </summary>
        private void txtInitAckForMsgBody_KeyDown(object sender, KeyEventArgs e)
        {
            string sText = txtInitAckForMsgBody.Text;
            if (!string.IsNullOrEmpty(sText))
            {
                if (!Regex.IsMatch(sText.Substring(sText.Length - 1, 1), "[A-Z,a-z,0-9]"))
                {
                    sText = sText.Remove(sText.Length - 1, 1);
                }
                txtInitAckForMsgBody.Text = sText;
                txtInitAckForMsgBody.CaretIndex = txtInitAckForMsgBody.Text.Length;
            }
        }
        /// <summary>
        /// Finalizer that runs Dispose when the control is collected without an explicit call.
        /// </summary>
        ~UC_ChatReceiveMessageControl()
        {
            Dispose();
        }

        /// <summary>
        /// Detaches the chat screen, stops and unhooks the debounce timer, and unsubscribes from
        /// the static GifDownloaded event. A static event holds a reference to every subscriber, so
        /// unsubscribing is what lets a GIF message control be collected.
        /// </summary>
        public void Dispose()
        {
            if (this.chatScreenObj != null)
            {
                this.chatScreenObj = null;
            }

            if (_searchTimer != null)
            {
                _searchTimer.Tick -= searchTimer_Tick;
                _searchTimer.IsEnabled = false;
                _searchTimer.Stop();
            }

            GifDownloader.GifDownloaded -= GifDownloader_GifDownloaded;
        }

        /// <summary>
        /// Makes the delete strip 5 pixels narrower than the image and widens txtSendBlock_Img to
        /// 200 when the image is narrower than 200; a 150-wide image gives a 145 strip and a 200
        /// text block. Before layout, ActualWidth is 0, the width of -5 is rejected by WPF, and the
        /// exception is swallowed without logging.
        /// </summary>
        private void imgshare_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                stackStrShareDelete.Width = imgshare.ActualWidth-5;
                if (imgshare.ActualWidth < 200)
                {
                    txtSendBlock_Img.Width = 200;
                }
            }
            catch (Exception ex)
            {

            }
        }
        public string AttachmentId { get; set; }

        /// <summary>
        /// The guard keeps the derived width positive; widths of 5 or less leave the strip
        /// unchanged.
        /// </summary>
        private void imgshare_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (imgshare.ActualWidth > 5)
                stackStrShareDelete.Width = imgshare.ActualWidth-5;
        }

        /// <summary>
        /// Decides whether right-click gets the delete context menu. The menu is removed when the
        /// chat screen's leaveConfirmation is set, text is selected in the bubble, or this
        /// message's delete box is checked. Otherwise, in non-client mode it is created or reused
        /// unless EnterpriceSetting forbids deletion, and in client mode it is removed.
        /// </summary>
        private void DeleteMessageSettings()
        {
            try
            {
               
                // Removing the menu while text is selected leaves right-click free for the rich
                // text box's own selection handling.
                if (chatScreenObj.leaveConfirmation || (txtReceiveBlock.Selection.Text.Length > 0) || chkDelete.IsChecked == true)
                {
                    if (moContextMenu != null)
                    {
                        moContextMenu.DeleteContextMenu(this);
                    }
                    moContextMenu = null;
                }
                else if (chatScreenObj != null && chatScreenObj.MainFrameControl != null)
                {
                    if (!chatScreenObj.CheckBox_Client())
                    {
                        if (EnterpriceSetting())
                        {
                            moContextMenu = null;
                            return;
                        }

                        if (moContextMenu == null)
                        {
                            moContextMenu = new chatContextMenu();
                        }
                        moContextMenu.CreateContextMenu(this);
                    }
                    else
                    {
                        if (moContextMenu != null)
                        {
                            moContextMenu.DeleteContextMenu(this);
                            moContextMenu = null;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SendChatMessageControl UserControl_MouseRightButtonUp" + ex.Message, SeldaTra.LoggingLevel.DEBUG);
            }
        }
        /// <summary>
        /// Client mode always removes the custom menu; only the non-client mode goes through the
        /// permission logic.
        /// </summary>
        private void UserControl_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (!chatScreenObj.CheckBox_Client())
                {
                    DeleteMessageSettings();
                }
                else
                {
                    if (moContextMenu != null)
                    {
                        moContextMenu.DeleteContextMenu(this);
                        moContextMenu = null;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SendChatMessageControl UserControl_MouseRightButtonUp" + ex.Message, SeldaTra.LoggingLevel.DEBUG);
            }
        }
        /// <summary>
        /// Returns true when deleting is NOT allowed. For group chat or huddle conversations
        /// (compared case-insensitively), team setting "A" or "U" allows only user type "S" or the
        /// conversation creator, "N" forbids everyone, and any other value allows. For other
        /// conversations, chat setting "U" or "N" forbids and anything else allows. An exception,
        /// such as a null setting, also yields false. Example: type "HUDDLE", setting "u", user
        /// type "M" and a different creator gives true.
        /// </summary>
        private bool EnterpriceSetting()
        {
            try
            {
                if (chatScreenObj.conversation.type.ToUpper() == "groupchat".ToUpper()
                    || chatScreenObj.conversation.type.ToUpper() == "huddle".ToUpper())
                {
                    if (chatScreenObj.MainFrameControl.CurrentSite.domain_setting_delete_team.ToUpper() == "A")
                    {
                        if (chatScreenObj.MainFrameControl.CurrentSite.userType.ToUpper() == "S" ||
                            chatScreenObj.conversation.creator_id ==
                            chatScreenObj.MainFrameControl.CurrentSite.UserPrimaryID)
                            return false;
                        else
                            return true;
                    }
                    else if (chatScreenObj.MainFrameControl.CurrentSite.domain_setting_delete_team.ToUpper() == "U")
                    {
                        if (chatScreenObj.MainFrameControl.CurrentSite.userType.ToUpper() == "S" ||
                            chatScreenObj.conversation.creator_id ==
                            chatScreenObj.MainFrameControl.CurrentSite.UserPrimaryID)
                            return false;
                        else
                            return true;
                    }

                    else if (chatScreenObj.MainFrameControl.CurrentSite.domain_setting_delete_team.ToUpper() == "N")
                        return true;
                }
                else
                {
                    if (chatScreenObj.MainFrameControl.CurrentSite.domain_setting_delete_chat.ToUpper() == "U")
                        return true;
                    else if (chatScreenObj.MainFrameControl.CurrentSite.domain_setting_delete_chat.ToUpper() == "N")
                        return true;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SendChatMessageControl EnterpriceSetting" + ex.Message, SeldaTra.LoggingLevel.DEBUG);
            }
            return false;
        }
        /// <summary>
        /// For "UJH" messages it asks for confirmation, using plural wording when the screen's
        /// count is above 1, and on Yes only collapses this control locally. For every other
        /// message it calls the sub-screen's MnuDeleteMessage and then ticks this message's delete
        /// box if the box is enabled and visible. The image, file and text branches make the same
        /// calls and differ only in the precondition each one checks.
        /// </summary>
        public void deleteMessage()
        {
            try
            {
                if (Receivemessage.subType == "UJH")
                {
                    if (chatScreenObj.deleteMessgaeCount > 1)
                        ConnectorHelper.ShowMessage("This will permanently delete the messages from the history. Are you sure you want to delete ?", 
                            "Office Chat", "YesNo", "Question", chatScreenObj.MainFrameControl.tabchatscreen, string.Empty, true);
                    else
                        ConnectorHelper.ShowMessage("This will permanently delete the message from the history. Are you sure you want to delete this message?", "Office Chat", "YesNo", "Question", chatScreenObj.MainFrameControl.tabchatscreen, string.Empty, true);
                    // The answer is read from ConnectorHelper.mstrResult after ShowMessage
                    // returns, and is compared case-insensitively with "YES".
                    if (ConnectorHelper.mstrResult.ToUpper() == "YES")
                    {
                        this.Visibility = Visibility.Collapsed;//hide
                    }

                }
                else if (this.chatScreenObj != null)
                {
                    Image img = this.imgshare;
                    if (img.Tag != null && img.DataContext != null)
                    {
                        if (chatScreenObj.sub_ChatScreen != null)
                        {
                            chatScreenObj.sub_ChatScreen.MnuDeleteMessage();//single control delete
                            CheckForDeleteCheck();
                        }
                    }
                    else
                    {
                        Grid FileControl = this.FileControl;
                        if (FileControl.Tag != null && FileControl.DataContext != null)
                        {
                            if (chatScreenObj.sub_ChatScreen != null)
                            {
                                chatScreenObj.sub_ChatScreen.MnuDeleteMessage();//single control delete
                                CheckForDeleteCheck();
                            }
                        }
                        else
                        {
                            if (this.Receivemessage != null && chatScreenObj.sub_ChatScreen != null)
                            {
                                chatScreenObj.sub_ChatScreen.MnuDeleteMessage();//single control delete
                                CheckForDeleteCheck();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("setSendChatMessageControl menuVideoImageFileDownload_Click Ex_" + ex.Message, SeldaTra.LoggingLevel.DEBUG);
            }
        }
        private void imgDelete_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                deleteMessage();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("setSendChatMessageControl imgDelete_MouseLeftButtonUp Ex_" + ex.Message, SeldaTra.LoggingLevel.DEBUG);
            }
        }
        /// <summary>
        /// Asks for a target folder; a cancelled dialog leaves SelectedPath empty, so nothing
        /// happens. In non-client mode, a visible file grid means file mode (flag false) and
        /// otherwise image mode (flag true). In client mode, the chosen folder is ignored and the
        /// attachment URL is requested by id.
        /// </summary>
        public void SaveAsAttachment()
        {
            try
            {
                System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
                folderBrowserDialog.ShowDialog();
                if (folderBrowserDialog.SelectedPath != String.Empty)
                {
                    if (!chatScreenObj.CheckBox_Client())
                    {
                        if (this.FileControl.Visibility == Visibility.Visible)
                        {
                            chatScreenObj.DownloadChatFiles(this, Receivemessage, false, folderBrowserDialog.SelectedPath);
                        }
                        else
                        {
                            chatScreenObj.DownloadChatFiles(this, Receivemessage, true, folderBrowserDialog.SelectedPath);
                        }
                    }
                    else
                    {
                        chatScreenObj.GetAttachmentURL(Receivemessage.attachmentId);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("setSendChatMessageControl SaveAsAttachment Ex_" + ex.Message, SeldaTra.LoggingLevel.DEBUG);
            }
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
        /// Reuses mnuSave_Click, which picks image or file mode itself from FileControl's
        /// visibility.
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
        /// Menu state after the attachment is available locally: Open and Open location are shown,
        /// Save and the download entries are hidden, and Save As and Delete stay visible, for both
        /// the file-grid menu and the image menu. Both more-menus are made visible.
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
        /// Counterpart of DownloadedDone for an attachment not yet downloaded. It differs only in
        /// hiding the Open and Open-location entries and showing Save, for both the file grid and
        /// the image tile.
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
        /// Re-evaluated on every press, so the Delete entries always follow the current
        /// conversation and site settings rather than the state when the menu was built.
        /// </summary>
        private void MenuItem_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (chatScreenObj != null && chatScreenObj.MainFrameControl != null)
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

        /// <summary>
        /// A visible file grid means file mode with default arguments; otherwise image mode with
        /// the flag true. Client mode instead requests the attachment URL by id.
        /// </summary>
        private void mnuSave_Click(object sender, RoutedEventArgs e)
        {
            if (!chatScreenObj.CheckBox_Client())
            {
                if (this.FileControl.Visibility == Visibility.Visible)
                {
                    chatScreenObj.DownloadChatFiles(this, Receivemessage);
                }
                else
                {
                    chatScreenObj.DownloadChatFiles(this, Receivemessage, true);
                }
            }
            else
            {
                chatScreenObj.GetAttachmentURL(Receivemessage.attachmentId);
            }
        }
        /// <summary>
        /// Enables the delete box, then disables and hides it when deleting is forbidden. If it
        /// stays enabled and is unchecked, it is shown and the chat screen's Select All is cleared.
        /// The clear is bracketed by DeleteSelectAll set to false and then back to true, the same
        /// sequence chkDelete_Unchecked uses.
        /// </summary>
        public void CheckForDelete()
        {
            try
            {
                this.chkDelete.IsEnabled = true;
                if (EnterpriceSetting())
                {
                    this.chkDelete.IsEnabled = false;
                    this.chkDelete.Visibility = Visibility.Collapsed;
                }
                if (this.chkDelete.IsEnabled)
                {
                    if (chkDelete.IsChecked == false)
                    {
                        this.chkDelete.Visibility = Visibility.Visible;
                        chatScreenObj.DeleteSelectAll = false;
                        chatScreenObj.chkSelectAll.IsChecked = false;
                        chatScreenObj.DeleteSelectAll = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("setSendChatMessageControl CheckForDelete Ex_" + ex.Message, SeldaTra.LoggingLevel.DEBUG);
            }
        }

        /// <summary>
        /// Unchecks only an enabled, visible box; the change raises chkDelete_Unchecked, which
        /// lowers the screen's count.
        /// </summary>
        public void CheckForDeleteUncheck()
        {
            try
            {
                if (this.chkDelete.IsEnabled && this.chkDelete.Visibility == Visibility.Visible)
                {
                   this.chkDelete.IsChecked = false ;
                   
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("setSendChatMessageControl CheckForDeleteUncheck Ex_" + ex.Message, SeldaTra.LoggingLevel.DEBUG);
            }
        }

        /// <summary>
        /// Checks only an enabled, visible box, so messages that may not be deleted never enter the
        /// count. Setting IsChecked to true when it is already true raises no Checked event, so the
        /// count is not incremented twice.
        /// </summary>
        public void CheckForDeleteCheck()
        {
            try
            {
                if (this.chkDelete.IsEnabled && this.chkDelete.Visibility == Visibility.Visible)
                {
                    this.chkDelete.IsChecked = true;
                }
            }
            catch (Exception ex)
            {
                
                Helper.WriteToLogFile("setSendChatMessageControl CheckForDeleteUncheck Ex_" + ex.Message, SeldaTra.LoggingLevel.DEBUG);
            }
        }
        /// <summary>
        /// Decrements only while the count is positive, so it never goes below zero: 1 becomes 0,
        /// and 0 stays 0. Because at least one message is now unselected, Select All is cleared as
        /// well.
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
                Helper.WriteToLogFile("setSendChatMessageControl chkDelete_Unchecked Ex_" + ex.Message, SeldaTra.LoggingLevel.DEBUG);
            }
        }

        /// <summary>
        /// Every check adds one to the screen's count; the matching decrement is in
        /// chkDelete_Unchecked.
        /// </summary>
        private void chkDelete_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                chatScreenObj.DeleteMessgaeCount++;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("setSendChatMessageControl chkDelete_Checked Ex_" + ex.Message, SeldaTra.LoggingLevel.DEBUG);
            }
        }
        /// <summary>
        /// Returns the id of a checked, enabled and visible message, or an empty string otherwise.
        /// "UJH" messages are collapsed here and return empty, so they are removed only locally.
        /// The id comes from imgshare's Tag if set, else FileControl's Tag, else Receivemessage.
        /// </summary>
        public string GetMsgIdforDelete()
        {
            string deletemsgID = string.Empty;
            try
            {
                if (this.chkDelete.IsChecked == true)
                {
                    if (this.chkDelete != null && this.chkDelete.IsEnabled && this.chkDelete.Visibility == Visibility.Visible)
                    {
                        if (Receivemessage.subType == "UJH")
                        {
                            this.Visibility = Visibility.Collapsed;//Hide
                            return deletemsgID;
                        }

                        Image imgs = this.imgshare;

                        if (imgs.Tag != null && imgs.DataContext != null)
                        {
                            deletemsgID = (imgs.Tag as MessageData).msgID;
                        }
                        else
                        {
                            Grid FileControls = this.FileControl;
                            if (FileControls.Tag != null && FileControls.DataContext != null)
                            {
                                deletemsgID = (FileControls.Tag as MessageData).msgID;
                            }
                            else
                            {
                                if (this.Receivemessage != null)
                                {
                                    deletemsgID = this.Receivemessage.msgID;
                                }
                            }
                        }

                    }
                }

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("setSendChatMessageControl GetMsgIdforDelete Ex_" + ex.Message, SeldaTra.LoggingLevel.DEBUG);
            }
            return deletemsgID;
        }

        /// <summary>
        /// For non-EIM messages, the first text change starts a half-second timer at Background
        /// priority. Further changes while that timer is pending do nothing, because _timer is
        /// non-null until LookUp clears it.
        /// </summary>
        private void txtReceiveBlock_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (Receivemessage.subType != "EIM")
                {

                    if (_timer == null)
                    {
                        _timer = new DispatcherTimer(System.Windows.Threading.DispatcherPriority.Background);
                        _timer.Interval = TimeSpan.FromSeconds(0.5);
                        _timer.Tick += LookUp;
                        _timer.Stop();
                        _timer.Start();

                    }

                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("setSendChatMessageControl txtReceiveBlock_TextChanged Ex_" + ex.Message, SeldaTra.LoggingLevel.DEBUG);
            }
        }

        /// <summary>
        /// Stops the timer and runs Send_Receive_TextHelper over the rich text box. It then adopts
        /// the text box the helper returns and re-runs the width sizing. Nulling _timer last lets a
        /// later text change schedule a new pass.
        /// </summary>
        private void LookUp(object sender, EventArgs e)
        {
            try
            {
                _timer.Stop();
                Send_Receive_TextHelper sr_helper_object;
                sr_helper_object = new Send_Receive_TextHelper(this, Receivemessage, txtReceiveBlock,false);

                if (sr_helper_object != null)
                {
                    txtReceiveBlock = sr_helper_object.GetData();
                    UserControl_SizeChanged(null, null);
                }
                _timer = null;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("setSendChatMessageControl LookUp Ex_" + ex.Message, SeldaTra.LoggingLevel.DEBUG);
            }
        }

        /// <summary>
        /// Available width is the chat tab's width when the tab exists, otherwise the chat screen's
        /// width. Helper sets the page width from the text, then 18 pixels per emoji are added. If
        /// the result exceeds 80% of the available width, it is cut to 60%. Example: available
        /// 1000, helper gives 700, 10 emoji make 880, which is over 800, so the page becomes 600;
        /// 790 would stay at 790.
        /// </summary>
        public void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {

            try
            {
                if (chatScreenObj != null && chatScreenObj.MainFrameControl != null && txtReceiveBlock != null && txtReceiveBlock.Document != null)
                {
                    double currentSessionWidth = chatScreenObj.MainFrameControl.tabchatscreen != null ? chatScreenObj.MainFrameControl.tabchatscreen.ActualWidth : chatScreenObj.ActualWidth;
                    Helper.ChangeRichtextboxWidth(Helper.StringFromRichTextBox(txtReceiveBlock), txtReceiveBlock, currentSessionWidth, txtTotalAcknowlegedStatus, "True", chatScreenObj.ConfiguredFontSize);
                    txtReceiveBlock.Document.PageWidth = txtReceiveBlock.Document.PageWidth + (emojiCount * 18);
                    if(txtReceiveBlock.Document.PageWidth>(currentSessionWidth - currentSessionWidth*0.2))
                    {
                        txtReceiveBlock.Document.PageWidth = currentSessionWidth * 0.6;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("setSendChatMessageControl UserControl_SizeChanged Ex_" + ex.Message, SeldaTra.LoggingLevel.DEBUG);

            }
        }
        /// <summary>
        /// The share grid gives the delete strip its full width, unlike imgshare_SizeChanged, which
        /// subtracts 5 pixels.
        /// </summary>
        private void grdshare_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                if (grdshare.ActualWidth > 5)
                    stackStrShareDelete.Width = grdshare.ActualWidth ;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_ChatReceiveMessageControl grdshare_SizeChanged Ex_" + ex.Message, SeldaTra.LoggingLevel.DEBUG);
            }
        }
        /// <summary>
        /// Marks the message unread and bumps the screen's unread count only when a chat screen is
        /// attached; otherwise nothing changes.
        /// </summary>
        internal void IncreaseCount()
        {
            try
            {
                if (chatScreenObj != null)
                {
                    isUnread = true;
                    chatScreenObj.IncreaseUnreaadCount();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_ChatReceiveMessageControl IncreaseCount Ex_" + ex.Message, SeldaTra.LoggingLevel.DEBUG);
            }
        }
        /// <summary>
        /// Shows Edit when Helper accepts the attachment's extension. GetExtension includes the
        /// dot, so "report.docx" gives ".docx", and a name without an extension gives an empty
        /// string.
        /// </summary>
        private void CheckOfficeFile()
        {
            try
            {
                string fileExtension = System.IO.Path.GetExtension(Receivemessage.attachmentName);
                if (Helper.GetOfficeSupportExtention(fileExtension))
                {
                    mnuEdit.Visibility = Visibility.Visible;
                }
            }

            catch (Exception ex)
            {
                Helper.WriteToLogFile("CheckOfficeFile() Ex_1::" + ex.Message, SeldaTra.LoggingLevel.DEBUG);
            }
        }
        /// <summary>
        /// Needs a non-empty attachment id and a main frame. Edit is disabled while the
        /// document-info request is pending and is re-enabled by OnDocumentInfoResponse, or here if
        /// starting the request throws.
        /// </summary>
        private void mnuEdit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Receivemessage.attachmentId != null && Receivemessage.attachmentId != string.Empty && chatScreenObj.MainFrameControl!=null)
                {
                    this.mnuEdit.IsEnabled = false;
                    FenroDorJsonConnector objConnector = new FenroDorJsonConnector(chatScreenObj.MainFrameControl.CurrentSite.URL);
                    objConnector.GetDocumentInfoResponseEvent += OnDocumentInfoResponse;
                    objConnector.getDocumentInfoList(Receivemessage.attachmentId, null);
                }
            }
            catch (Exception ex)
            {
                this.mnuEdit.IsEnabled = true;
                SeldaTra.Helper.WriteToLogFile("mnuEdit_Click() Ex_1::" + ex.Message, SeldaTra.LoggingLevel.DEBUG);
            }
        }

        /// <summary>
        /// Posts its work to the dispatcher at Background priority, so UI elements are touched on
        /// this control's thread. It parses the JSON response into a DataSet and reads the first
        /// row of the "file" table. If a wopi_edit_url column exists, the site URL plus that value
        /// is opened. Otherwise, if a wopi_view_url column exists, a view-only notice is shown and
        /// the view URL is opened. The request object is released at the end.
        /// </summary>
        public void OnDocumentInfoResponse(object sender)
        {
            SeldaTra.Helper.WriteToLogFile("calling SaveMangoSyncSummary----1", SeldaTra.LoggingLevel.INFO, null, false);
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // Edit is re-enabled before any parsing, so a response with no usable row
                    // still leaves the menu usable.
                    this.mnuEdit.IsEnabled = true;
                    string strData = string.Empty;
                    if (sender != null)
                    {
                        SoldaFen mReq = (SoldaFen)sender;
                        mReq.mobjConnector.DocumentInfoResponseEvent -= OnDocumentInfoResponse;

                        string JsonXml = mReq.requestData.strResponse;
                        DataSet ds = null;
                        string msFileName = string.Empty;
                        string mstrContentType = (string)mReq.requestData.associateObject;

                        if (JsonXml != string.Empty)
                        {
                            SeldaTra.Helper.WriteToLogFile("OnDocumentInfoResponse() Ex_1::", LoggingLevel.INFO);
                            ds = mReq.mobjConnector.GetDataSetFromJSON(JsonXml);
                            if (ds != null)
                            {
                                if (ds.Tables["file"] != null)
                                {
                                    DataTable fileTable = ds.Tables["file"];
                                    if (fileTable.Rows.Count > 0)
                                    {
                                        DataRow FileDetails = fileTable.Rows[0];
                                        if (fileTable.Columns.Contains("wopi_edit_url"))
                                        {
                                            string value = (chatScreenObj.MainFrameControl.CurrentSite.URL + FileDetails["wopi_edit_url"].ToString()).ToString();
                                            SeldaTra.Helper.WriteToLogFile("OnDocumentInfoResponse() URL: " + value, LoggingLevel.INFO);
                                            System.Diagnostics.Process.Start(value);
                                        }
                                        else if(fileTable.Columns.Contains("wopi_view_url"))
                                        {
                                            ConnectorHelper.ShowMessage("Only View permission", "FenroDor", "OK", "Exclamation", chatScreenObj.MainFrameControl.tabchatscreen, string.Empty);
                                            string url = chatScreenObj.MainFrameControl.CurrentSite.URL+ FileDetails["wopi_view_url"].ToString();
                                            System.Diagnostics.Process.Start(chatScreenObj.MainFrameControl.CurrentSite.URL + FileDetails["wopi_view_url"]);
                                        }
                                    }
                                }
                            }
                        }
                        mReq.nullifySoldaFenDataObject(mReq);
                    }
                    else
                    {
                        SeldaTra.Helper.WriteToLogFile("OnDocumentInfoResponse() Sender null", LoggingLevel.INFO);
                    }
                }
                catch (Exception ex)
                {
                    this.mnuEdit.IsEnabled = true;
                    SeldaTra.Helper.WriteToLogFile("RenameSyncRootFolderHandler.cs  OnDocumentInfoResponse Ex_" + ex.Message, SeldaTra.LoggingLevel.DEBUG, null, false);
                }
            }), DispatcherPriority.Background, null);
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so this is true when either message_sub_type or
        /// subType is non-null and equals "GIF" case-insensitively. The control switches to the
        /// image tile with a placeholder and hooks click-to-play. SetImage is queued on the
        /// dispatcher from a separate thread after a 100 ms sleep, so it runs after the current UI
        /// work.
        /// </summary>
        internal void CheckControl(bool Autoplay = false)
        {
            try
            {
                if (this.Receivemessage.message_sub_type != null && this.Receivemessage.message_sub_type.ToUpper() == "GIF" || this.Receivemessage.subType != null && this.Receivemessage.subType.ToUpper() == "GIF")
                {
                    Textborder.Visibility = Visibility.Collapsed;
                    grdshare.Visibility = Visibility.Visible;
                    FilegridMoreMenuImage.Visibility = Visibility.Collapsed;
                    imgGifPlaceholder.Visibility = Visibility.Visible;
                    imgshare.MouseLeftButtonUp += imgshare_MouseLeftButtonUp;

                    Thread thImgThread = new Thread(() =>
                    {
                        Thread.Sleep(100);
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            SetImage(Autoplay);
                        }));
                    });
                    thImgThread.SetApartmentState(ApartmentState.STA);
                    thImgThread.Start();

                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("setSendChatMessageControl CheckGifMessage" + ex.Message, SeldaTra.LoggingLevel.DEBUG);
            }
        }

        /// <summary>
        /// Plays the GIF in elementGif from the local file when giflocal is non-empty, and
        /// otherwise from the message body URL. Before the download row arrives, gifRow is null, so
        /// a click only logs an exception.
        /// </summary>
        private void imgshare_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                string msGiflocal = gifRow["giflocal"].ToString();
                imgGifPlay.Visibility = Visibility.Collapsed;
                elementGif.Visibility = Visibility.Visible;
                if (!string.IsNullOrEmpty(msGiflocal))
                {
                    elementGif.Source = new Uri(msGiflocal);
                }
                else
                {
                    elementGif.Source = new Uri(this.Receivemessage.body);
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("setSendChatMessageControl imgshare_MouseLeftButtonUp" + ex.Message, SeldaTra.LoggingLevel.DEBUG);
            }
        }

        /// <summary>
        /// Removing the handler before adding it leaves exactly one subscription per control even
        /// when SetImage runs more than once; removing a handler that was never added does nothing.
        /// Then it asks GifDownloader for the body URL.
        /// </summary>
        private void SetImage(bool Autoplay = false)
        {
            try
            {
                lock (lockGif)
                {
                    this.AutoplayGif = Autoplay;
                    GifDownloader.GifDownloaded -= GifDownloader_GifDownloaded;
                    GifDownloader.GifDownloaded += GifDownloader_GifDownloaded;
                    GifDownloader.DownloadGif(new List<string>() { this.Receivemessage.body });
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("setSendChatMessageControl SetImage" + ex.Message, SeldaTra.LoggingLevel.DEBUG);
            }
        }

        /// <summary>
        /// The static event fires for every download in the process. Each control compares
        /// row["gif"] with its own body, so only the matching control updates, and it does so
        /// through its dispatcher.
        /// </summary>
        private void GifDownloader_GifDownloaded(DataRow row)
        {
            try
            {
                string url = row["gif"].ToString();
                if (this.Receivemessage != null && this.Receivemessage.body == url)
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        UpdateGifThumb(row);
                    }));
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("setSendChatMessageControl GifDownloader_GifDownloaded" + ex.Message, SeldaTra.LoggingLevel.DEBUG);
            }
        }
        /// <summary>
        /// Stores the row for later clicks and shows the play overlays. With a local copy, the
        /// still image is the row's thumbnail; without one, the remote GIF URL itself is loaded as
        /// the still image. If autoplay was requested, playback starts at once.
        /// </summary>
        private void UpdateGifThumb(DataRow row)
        {
            try
            {
                gifRow = row;
                string msGiflocal = row["giflocal"].ToString();
                imgGifPlay.Visibility = Visibility.Visible;
                imgGifTenor.Visibility = Visibility.Visible;
                if (!string.IsNullOrEmpty(msGiflocal))
                {
                    string msThumbnail = row["thumbnail"].ToString();
                    imgshare.Visibility = Visibility.Visible;
                    elementGif.Visibility = Visibility.Collapsed;
                    imgshare.Source = new BitmapImage(new Uri(msThumbnail));
                }
                else
                {
                    string msGif = row["gif"].ToString();
                    imgshare.Visibility = Visibility.Visible;
                    elementGif.Visibility = Visibility.Collapsed;
                    imgshare.Source = new BitmapImage(new Uri(msGif));

                }
                if (AutoplayGif)
                {
                    this.imgshare_MouseLeftButtonUp(null, null);
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("setSendChatMessageControl UpdateGifThumb" + ex.Message, SeldaTra.LoggingLevel.DEBUG);
            }
        }

        /// <summary>
        /// Returns to the thumbnail state. Clearing Source unloads the media, and the position is
        /// set to 1 ms.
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
                SeldaTra.Helper.WriteToLogFile("setSendChatMessageControl elementGif_MediaEnded" + ex.Message, SeldaTra.LoggingLevel.DEBUG);
            }
        }
        /// <summary>
        /// Does nothing unless the message has a download URL. The helper is recreated if it was
        /// cleared, then asked for the media path using the attachment name.
        /// </summary>
        private void imgVideoPlay_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (videoPlayHelper == null)
                {
                    videoPlayHelper = new ReceiveChatMessageVideoPlayHelper(this);
                }
                if (Receivemessage != null && !String.IsNullOrEmpty(Receivemessage.download_url))
                {
                    videoPlayHelper.GetVideoPath(Receivemessage.download_url, Receivemessage.attachmentName);
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("setSendChatMessageControl imgVideoPlay_MouseLeftButtonUp" + ex.Message, SeldaTra.LoggingLevel.DEBUG);
            }
        }
        /// <summary>
        /// Restores the play overlay and hides the progress bar. Audio messages get the inactive
        /// audio placeholder image back.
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
                if (Receivemessage.contentType.StartsWith("audio"))
                {
                    imgshare.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/audio_placeholder_image.png"));
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("setSendChatMessageControl elementVideo_MediaEnded" + ex.Message, SeldaTra.LoggingLevel.DEBUG);
            }
        }

        /// <summary>
        /// Image content is opened with the shell's default program, but only when the registry
        /// classifies the file's extension as an image; otherwise the path is just logged. Any
        /// other content plays in elementVideo, and audio also switches to the active placeholder
        /// image. An empty path shows the player with no source.
        /// </summary>
        internal void PlayVideo(string DestiPath)
        {
            try
            {
                SendProgressBar.Visibility = Visibility.Collapsed;
                if (Receivemessage.contentType.StartsWith("image"))
                {
                    if (IsImageFile(DestiPath))
                    {
                        System.Diagnostics.Process.Start(DestiPath);
                    }
                    else
                    {
                        SeldaTra.Helper.WriteToLogFile("setSendChatMessageControl PlayVideo file is not an image: " + DestiPath, SeldaTra.LoggingLevel.DEBUG);
                    }
                    FilegridMoreMenuImage.Visibility = Visibility.Visible;
                }
                else
                {
                    elementVideo.Visibility = Visibility.Visible;
                    imgVideoPlay.Visibility = Visibility.Collapsed;

                    if (!string.IsNullOrEmpty(DestiPath))
                    {
                        elementVideo.Source = new Uri(DestiPath);
                    }
                    if (Receivemessage.contentType.StartsWith("audio"))
                    {
                        imgshare.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/audio_placeholder_image_on.png"));
                    }
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("setSendChatMessageControl PlayVideo" + ex.Message, SeldaTra.LoggingLevel.DEBUG);
            }
        }

        /// <summary>
        /// Reads the HKEY_CLASSES_ROOT key named after the extension, dot included. The file counts
        /// as an image when PerceivedType is "image" or Content Type starts with "image/", both
        /// compared case-insensitively. A path with no extension, or an extension with no registry
        /// key, is not an image.
        /// </summary>
        private static bool IsImageFile(string path)
        {
            string extension = System.IO.Path.GetExtension(path);
            if (string.IsNullOrEmpty(extension))
                return false;
            using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(extension))
            {
                if (key == null)
                    return false;
                string perceivedType = key.GetValue("PerceivedType") as string;
                string registeredContentType = key.GetValue("Content Type") as string;
                return string.Equals(perceivedType, "image", StringComparison.OrdinalIgnoreCase)
                    || (registeredContentType != null && registeredContentType.StartsWith("image/", StringComparison.OrdinalIgnoreCase));
            }
        }

        /// <summary>
        /// Same reset as elementVideo_MediaEnded, so a failed load leaves the tile ready to try
        /// again.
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
                if (Receivemessage.contentType.StartsWith("audio"))
                {
                    imgshare.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/audio_placeholder_image.png"));
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("setSendChatMessageControl elementVideo_MediaFailed" + ex.Message, SeldaTra.LoggingLevel.DEBUG);
            }
        }
    }
}
