/*
 * Displays one notification feed entry as a WPF user control with a sender image area, a rich-text
 * body, a relative timestamp and a tooltip. A caller builds it with the owning MainFrame, sets
 * properties such as StrFeedCategory, FeedId and FeedMLink, then calls
 * CreateNotificationBodyControl. That call stores the texts, writes the time and renders the body
 * either as emoji-processed plain text or with mention chips looked up in MainFrame.MentionTags.
 * Mouse handlers send read/unread, close and sender clicks back to MainFrame and its
 * NotificationControl. View Details opens the feed link in the default browser, adding the session
 * token when the link is on the current site's host. The "SPD" category hides the time and the
 * View Details link, and only for that category does clicking the sender open a private-message
 * compose window.
 */
using FenroDorCommons;
using DorteVan.HelperClasses;
using DorteVan.WPFWindow;
using System;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Documents;
using System.Windows.Media;
using SeldaTra;


namespace DorteVan
{
    /// <summary>
    /// Interaction logic for UC_NotificationControl.xaml
    /// </summary>
    /// 
    public partial class UcNotificationFeedControl : UserControl, IDisposable
    {
        /*Delegate declaration*/
        public delegate void CustomnotificationClickedHandler(object sender, EventArgs e);

        /// <summary>
        /// Identifies the feed for removal and for opening details; while it is null or empty, View
        /// Details neither shows nor opens anything.
        /// </summary>
        public string FeedId { get; set; }

        public string Id { get; set; }

        public string FeedMLink { get; set; }

        /// <summary>
        /// Rebuilt on every View Details click from FeedMLink, so any value set from outside is
        /// overwritten there.
        /// </summary>
        public string FlyOutUrl { get; set; }
        public bool IsUnReadFeed { get; set; }
        public MainFrame MainFrameControl { get; set; }
        public string SenderUserId { get; set; }
        public string SenderUserProfileImageUrl { get; set; }
        /// <summary>
        /// Compared against "SPD" in UpdateTime, CheckUser and the mouse-enter handler, so it must
        /// be set before CreateNotificationBodyControl for the time to be hidden.
        /// </summary>
        public string StrFeedCategory { get; set; }
        public string StrPresenceStatus { get; set; }
        public string StrStatus { get; set; }

        public bool showContactCard { get; set; }
        public bool donotOpenBrowser { get; set; }
        public bool isPrivateMessage { get; set; }

        public bool pisMentionTagAvailable { get; set; }

        public string Updated_at { get; set; }

        /// <summary>
        /// Holds the body text, or the tooltip text when the notification content passed in was
        /// null or empty.
        /// </summary>
        public string Content;
        public bool IsProfileImageSet;
        public string NotificationToolTip;
        public string UserName;

        /// <summary>
        /// Replaced with a new helper on every GetMessages call.
        /// </summary>
        private Send_Receive_TextHelper send_Receive_TextHelper;

        //Explicit memeber declaration
        private CustomnotificationClickedHandler customNotificationClicked;

        ///<summary>
        ///Event Delegate Creation
        ///</summary>
        public event CustomnotificationClickedHandler CustomNotificationClicked
        {
            // Adds a handler without a lock: reads the current delegate, builds the combined
            // delegate and installs it only if the field still holds the value that was read;
            // otherwise it retries with the newer value so that no concurrent add or remove is
            // lost.
            add
            {
                CustomnotificationClickedHandler customnotificationClickedHandler;

                var oldNotificationHandler = customNotificationClicked;
                do
                {
                    customnotificationClickedHandler = oldNotificationHandler;
                    var newNotificationHandler = (CustomnotificationClickedHandler) Delegate.Combine(
                        customnotificationClickedHandler, value);
                    // CompareExchange returns the value that was in the field; if it differs from
                    // the snapshot, another thread changed it and the loop repeats.
                    oldNotificationHandler =
                        System.Threading.Interlocked.CompareExchange(ref customNotificationClicked, newNotificationHandler,
                            customnotificationClickedHandler);
                } while (oldNotificationHandler != customnotificationClickedHandler);
            }


            // Mirrors add, using Delegate.Remove inside the same compare-and-retry loop; removing
            // a handler that was never added leaves the delegate unchanged.
            remove
            {
                CustomnotificationClickedHandler customnotificationClickedHandler;

                var oldNotificationHandler = customNotificationClicked;
                do
                {
                    customnotificationClickedHandler = oldNotificationHandler;
                    CustomnotificationClickedHandler newNotificationHandler =
                        (CustomnotificationClickedHandler) Delegate.Remove(customnotificationClickedHandler, value);
                    oldNotificationHandler =
                        System.Threading.Interlocked.CompareExchange(ref customNotificationClicked, newNotificationHandler,
                            customnotificationClickedHandler);
                } while (oldNotificationHandler != customnotificationClickedHandler);
            }
        }

        /// <summary>
        /// Defaults let the contact card show and the browser open; callers may change both after
        /// construction.
        /// </summary>
        public UcNotificationFeedControl(MainFrame mainFrameControl)
        {
            InitializeComponent();
            MainFrameControl = mainFrameControl;
            showContactCard = true;
            donotOpenBrowser = false;
        }

        /// <summary>
        /// Must run once after construction and after StrFeedCategory is set. It stores the inputs,
        /// writes the relative time, adds body paragraphs to NotificationBody and configures the
        /// tooltip. Calling it again adds further paragraphs instead of replacing them. Any
        /// exception is logged and leaves the control partly filled.
        /// </summary>
        public void CreateNotificationBodyControl(string userName, string notificationContent, string notificationToolTip, string notificationType,string senderUserId,string imageUrl,bool pisMentionTagAvailable,string Updated_at)
        {
            try
            {
                UserName = userName;

                

                // Empty content falls back to the tooltip text, so a tooltip-only notification
                // still shows a body.
                if (string.IsNullOrEmpty(notificationContent))
                {
                    Content = notificationToolTip;
                }
                else
                {
                    Content = notificationContent;
                }
                NotificationToolTip = notificationToolTip;

                SenderUserId = senderUserId;

                // Both elements point back to this control through Tag, so handlers that receive
                // only the element can reach the feed's data.
                UserImage.Tag = this;
                TabProfilePlaceHolderGrid.Tag = this;

                SenderUserProfileImageUrl = imageUrl;

                UpdateTime(Updated_at);

                this.pisMentionTagAvailable = pisMentionTagAvailable;
                this.Updated_at = Updated_at;

                if (!string.IsNullOrEmpty(Content))
                {
                    // Chips are built only when the caller flags mentions, the text actually
                    // contains '@' and the mention table is loaded; otherwise the text goes
                    // through the emoji helper as a single paragraph.
                    if (pisMentionTagAvailable && Content.Contains("@") && MainFrameControl.MentionTags != null)
                    {
                        //UI mentions
                        FormatMentionsUi(Content);
                    }
                    else
                    {
                        Paragraph para = GetNewParagraph();
                        para = GetMessages(Content, para);
                        NotificationBody.Blocks.Add(para);
                    }
                }

                if (!string.IsNullOrEmpty(notificationToolTip))
                {
                    // The tooltip gets the same mention check, but here mentions are replaced by
                    // display names as plain text, because the tooltip is a TextBlock.
                    if (pisMentionTagAvailable && notificationToolTip.Contains("@") &&
                        MainFrameControl.MentionTags != null)
                    {
                        try
                        {
                            // If formatting throws, the exception is swallowed and the original
                            // tooltip text is shown unchanged.
                            notificationToolTip = formatNotificationToolTip(notificationToolTip);
                        }
                        catch (Exception ex1)
                        {
                        }
                    }
                    // Shows the tooltip to the left of the whole control and keeps it up for 10000
                    // ms (10 seconds).
                    ToolTipService.SetPlacementTarget(LayoutControlRoot, LayoutControlRoot);
                    ToolTipService.SetPlacement(LayoutControlRoot, System.Windows.Controls.Primitives.PlacementMode.Left);
                    ToolTipService.SetShowDuration(LayoutControlRoot, 10000);

                    tooltiptextblock.Text = notificationToolTip;
                }
                else
                {
                    // With no tooltip text, the tooltip is switched off entirely rather than
                    // showing an empty box.
                    ToolTipService.SetIsEnabled(LayoutControlRoot, false);
                }
            }
            catch (Exception exCreateNotificationBodyControl)
            {
                Helper.WriteToLogFile("CreateNotificationBodyControl Ex_::" + exCreateNotificationBodyControl.Message, true);
            }
        }

        /// <summary>
        /// Expects Unix seconds as a string. SPD feeds hide the time. Otherwise the age picks the
        /// text: 1 day exactly gives "1 day ago", 2 or more days give the absolute local time such
        /// as "03:15 PM, Mar 04", 90 minutes gives "1 hour ago", 5 hours gives "5 hours ago", 1
        /// minute gives "a moment ago" and 7 minutes gives "7 minutes ago". Under one minute,
        /// txtTime keeps its previous text.
        /// </summary>
        private void UpdateTime(string Updated_at)
        {
            try
            {
                if (!string.IsNullOrEmpty(Updated_at))
                {

                    if (StrFeedCategory == "SPD")
                    {
                        txtTime.Visibility = Visibility.Hidden;
                        return;
                    }

                    // Convert.ToInt64 throws on non-numeric input; the catch below logs it and
                    // leaves txtTime untouched.
                    var time = GetDateTime(Convert.ToInt64(Updated_at));
                    var timeNow = DateTime.Now.Subtract(time);
                    // TimeSpan.Hours and Minutes are components (0–23, 0–59), not totals, which is
                    // why days are checked first, then hours, then minutes.
                    if (timeNow.Days >= 1)
                    {

                        if (timeNow.Days == 1)
                        {
                            txtTime.Text = "1 day ago";

                        }
                        else
                        {
                            txtTime.Text = time.ToString("hh:mm tt, MMM dd");

                        }
                    }
                    else if (timeNow.Hours >= 1)
                    {
                        if (timeNow.Hours == 1)
                        {
                            txtTime.Text = "1 hour ago";

                        }
                        else
                        {
                            txtTime.Text = timeNow.Hours + " hours ago";

                        }

                    }
                    else if (timeNow.Minutes >= 1)
                    {
                        if (timeNow.Minutes == 1)
                        {
                            txtTime.Text = "a moment ago";

                        }
                        else
                        {
                            txtTime.Text = timeNow.Minutes + " minutes ago";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UpdateTime Ex_::" + ex.Message, true);
            }
        }

        /// <summary>
        /// Adds the seconds to the UTC epoch and converts to local time, e.g. 86400 gives 2 Jan
        /// 1970 00:00 UTC shown in the machine's local zone. Values outside DateTime's range make
        /// AddSeconds throw.
        /// </summary>
        public static DateTime GetDateTime(long pintUnixTimeStamp)
        {
            DateTime dtUTCDateTime = new DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
            dtUTCDateTime = dtUTCDateTime.AddSeconds(pintUnixTimeStamp).ToLocalTime();
            return dtUTCDateTime;
        }

        /// <summary>
        /// Delegates emoji handling to Send_Receive_TextHelper and returns the paragraph it
        /// produces; if the helper throws, the paragraph passed in is returned as it was.
        /// </summary>
        public Paragraph GetMessages(string msg, Paragraph para)
        {

            try
            {
                send_Receive_TextHelper = new Send_Receive_TextHelper();
                if (send_Receive_TextHelper != null)
                {
                    return send_Receive_TextHelper.GetMessageWithEmoji(msg, para);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_InboxControl GetMessages = " + ex.Message);
            }
            return para;
        }

        /// <summary>
        /// Always clears the grid first, so calling with false removes a spinner that an earlier
        /// call added.
        /// </summary>
        internal void LoadSearchProgressBar(bool isVisible)
        {
            profileImageAnimationGrid.Children.Clear();
            if (isVisible)
            {
                CircularProgressBar circularProgressBar = new CircularProgressBar();
                circularProgressBar.Height = 24;
                circularProgressBar.Margin = new Thickness(5, 0, 0, 0);
                circularProgressBar.VerticalAlignment = VerticalAlignment.Center;
                profileImageAnimationGrid.Children.Add(circularProgressBar);
            }
        }

        /// <summary>
        /// Any change in the unread marker's visibility asks the notification list to refresh its
        /// "mark all as read" menu state.
        /// </summary>
        private void imgReadUnread_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

            MainFrameControl.NotificationControl.setMarkAllAsReadMenu();
        }

        private void LayoutControlRoot_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Reacts only when the press came from the read/unread image; marking the event
            // handled stops the press from also acting as a click on the row.
            if (Equals(sender as Image, imgReadUnread))
            {
                e.Handled = true;
                MainFrameControl.NotificationControl.markasReadClicked(this, "FeedControlScreen");
            }
        }

        private void usenamewrapPanelgrid_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Sender clicks do nothing unless the current site has messaging enabled.
            if (MainFrameControl.CurrentSite.domain_enable_messages)
            {
                CheckUser();
            }
        }

        /// <summary>
        /// For SPD feeds only, it opens a modal private-message compose window when the sender is
        /// listed as a 'chat' colleague. Any exception is swallowed without logging.
        /// </summary>
        private void CheckUser()
        {
            try
            {
                if (StrFeedCategory == "SPD"
                    && MainFrameControl != null
                    && MainFrameControl.chatColleaguesListControl != null
                    && MainFrameControl.chatColleaguesListControl.chatColleagueMasterList != null)
                {
                    // Single quotes in the id are doubled to keep the DataTable filter literal
                    // valid, and a null id becomes an empty string, which matches no row unless
                    // one has an empty id.
                    DataRow[]
                        chatColleagueMasterRow =
                            MainFrameControl.chatColleaguesListControl.chatColleagueMasterList.Select("chatColleagueID='" +
                                                                                                      (SenderUserId ?? string.Empty).Replace("'", "''") +
                                                                                                      "' and chatconversation_type='chat'");
                    if (chatColleagueMasterRow.Count() > 0)
                    {

                        ComposeWindow composepopupwindow = new ComposeWindow(this.MainFrameControl, "PRIVATEMESSAGE", SenderUserId, "",
                            "", "False");
                        // ShowDialog blocks until the compose window closes.
                        composepopupwindow.ShowDialog();
                    }
                }
            }
            catch (Exception exab)
            { }
       }

        /// <summary>
        /// Center baseline alignment keeps an embedded chip level with the surrounding text line.
        /// </summary>
        private static InlineUIContainer GetNewInlineUiContainer(UIElement childObject)
        {
            var inlineUiContainer = new InlineUIContainer
            {
                BaselineAlignment = BaselineAlignment.Center,
                Child = childObject

            };
            return inlineUiContainer;
        }
        private static Paragraph GetNewParagraph()
        {
            var paragraph = new Paragraph
            {
                LineHeight = 0.04
            };
            return paragraph;
        }
        private static Run GetNewRun(string text)
        {
            var run = new Run
            {
                Text = text,
            };
            return run;
        }
        /// <summary>
        /// WrapWithOverflow lets long display names break at spaces inside a mention chip.
        /// </summary>
        private static TextBlock GetNewTextBlock(string textBlock)
        {
            var textObject = new TextBlock()
            {
                Text = textBlock,
                TextWrapping = TextWrapping.WrapWithOverflow
            };

            return textObject;
        }

        private string formatNotificationToolTip(string notificationToolTip)
        {
            string newMessage = string.Empty;
            //Remove consecutive duplicate white space
            notificationToolTip = Regex.Replace(notificationToolTip, "\\s+", " ").Trim();
            if (!string.IsNullOrEmpty(notificationToolTip))
            {
                //Split the messages based on new line character
                var lines = notificationToolTip.Split(new[] {'\r', '\n'});

                foreach (var line in lines)
                {
                    string[] words = line.Split(' ');
                    string newMsg = string.Empty;
                    foreach (string word in words)
                    {
                        string nWord = word;
                        if (nWord.Contains("@"))
                        {
                            //Mentions
                            bool isComma = false, isApostrophe = false;
                            // A trailing comma is stripped first and 's second, so "@dev's," loses
                            // both before the lookup.
                            if (nWord.EndsWith(","))
                            {
                                nWord = nWord.Substring(0, nWord.Length - 1);
                                isComma = true;
                            }
                            if (nWord.EndsWith("'s"))
                            {
                                nWord = nWord.Substring(0, nWord.Length - 2);
                                isApostrophe = true;
                            }

                            bool isUserMention = false;
                            // Linear scan over the mention rows with a case-insensitive compare;
                            // the first match wins.
                            for (int i = 0; i < MainFrameControl.MentionTags.Rows.Count; i++)
                            {
                                if (nWord.Equals("@" + MainFrameControl.MentionTags.Rows[i]["UserMention"],
                                    StringComparison.OrdinalIgnoreCase))
                                {
                                    // Restores the stripped comma and possessive after the display
                                    // name; when neither was present this appends two spaces.
                                    newMsg = newMsg + MainFrameControl.MentionTags.Rows[i]["HumanMention"] +
                                             (isComma ? "," : " ") + (isApostrophe ? "'s " : " ");
                                    isUserMention = true;
                                    break;
                                }
                            }
                            // A word with '@' that matches no row is kept in its stripped form.
                            if (!isUserMention)
                            {
                                newMsg = string.Format("{0}{1} ", newMsg, nWord);
                            }
                        }
                        else
                        {
                            newMsg = string.Format("{0}{1} ", newMsg, nWord);
                        }
                    }
                    newMessage = newMessage + newMsg + "\n";
                }
            }
            return newMessage;
        }

        /// <summary>
        /// Renders each line as a paragraph in NotificationBody with known mentions as coloured
        /// chips. Plain words accumulate in newMsg; before each '@' word they are flushed as an
        /// unformatted Run, and only the words after the last '@' word go through GetMessages for
        /// emoji handling. As in the tooltip formatter, whitespace collapsing leaves a single line.
        /// </summary>
        private void FormatMentionsUi(string notificationContent)
        {
            //Remove consecutive duplicate white space
            notificationContent = Regex.Replace(notificationContent, "\\s+", " ").Trim();
            if (!string.IsNullOrEmpty(notificationContent))
            {
                //Split the messages based on new line character
                var lines = notificationContent.Split(new[] { '\r', '\n' });
                
                foreach (var line in lines)
                {
                    var paragraph = GetNewParagraph();
                    string[] words = line.Split(' ');
                    string newMsg = string.Empty;
                    foreach (string word in words)
                    {
                        string nWord = word;
                        if (nWord.Contains("@"))
                        {
                            //Mentions
                            bool isComma = false, isApostrophe = false;
                            if (nWord.EndsWith(","))
                            {
                                nWord = nWord.Substring(0, nWord.Length - 1);
                                isComma = true;
                            }
                            if (nWord.EndsWith("'s"))
                            {
                                nWord = nWord.Substring(0, nWord.Length - 2);
                                isApostrophe = true;
                            }

                            // Flushing here keeps the words in their original order around the
                            // chip.
                            if (!string.IsNullOrEmpty(newMsg))
                            {
                                paragraph.Inlines.Add(GetNewRun(newMsg));
                                newMsg = "";
                            }

                            bool isUserMention = false;
                            for (int i = 0; i < MainFrameControl.MentionTags.Rows.Count; i++)
                            {
                                if (nWord.Equals("@" + MainFrameControl.MentionTags.Rows[i]["UserMention"],
                                    StringComparison.OrdinalIgnoreCase))
                                {
                                    // The chip is an inline UI element, so it flows with the text
                                    // but cannot be selected or copied as text.
                                    var mentionControl = GetMentionControl(MainFrameControl.MentionTags.Rows[i]);
                                    paragraph.Inlines.Add(GetNewInlineUiContainer(mentionControl));
                                    // The comma or space and the possessive or space are added as
                                    // separate inlines, matching the spacing of the tooltip text.
                                    paragraph.Inlines.Add(isComma ? "," : " ");
                                    paragraph.Inlines.Add(isApostrophe ? "'s " : " ");
                                    isUserMention = true;
                                    break;
                                }
                            }
                            if (!isUserMention)
                            {
                                newMsg = string.Format("{0}{1} ", newMsg, nWord);
                            }
                        }
                        else
                        {
                            newMsg = string.Format("{0}{1} ", newMsg, nWord);
                        }
                    }
                    // Text after the last mention, or the whole line if it had no known mention,
                    // is passed through the emoji helper into the same paragraph.
                    if (!string.IsNullOrEmpty(newMsg))
                    {
                        paragraph = GetMessages(newMsg, paragraph);
                    }
                    NotificationBody.Blocks.Add(paragraph);
                }

            }
        }

        /// <summary>
        /// Chooses brushes by comparing the row's Id with the logged-in user's id, so the user's
        /// own mentions get the LoggedInUser colours. FindResource throws if a key is not defined
        /// in reachable resources; the exception reaches CreateNotificationBodyControl's catch,
        /// which logs it.
        /// </summary>
        private Border GetMentionControl(DataRow mention)
        {
            var textBlockObject = GetNewTextBlock(mention["HumanMention"].ToString());

            bool isLoggedInUserMention = mention["Id"].ToString() == Constants.LOGGED_IN_USER_ID;
            var backgroundColor =
                (SolidColorBrush)
                (isLoggedInUserMention
                    ? FindResource("MentionText_BackgroundColor_ForLoggedInUser")
                    : FindResource("MentionText_BackgroundColor_ForUser"));
            var foregroundColor =
                (SolidColorBrush)
                (isLoggedInUserMention
                    ? FindResource("MentionText_ForegroundColor_ForLoggedInUser")
                    : FindResource("MentionText_ForegroundColor_ForUser"));

            textBlockObject.Foreground = foregroundColor;

            var mentionControl = new Border()
            {
                CornerRadius = new CornerRadius(3),
                Padding = new Thickness(3, 2, 3, 2),
                Background = backgroundColor,
                Child = textBlockObject,
            };
            return mentionControl;
        }

        /// <summary>
        /// Finalizer that releases the control's resources
        /// </summary>
        /// 
        ~UcNotificationFeedControl()
        {
            // Runs Dispose from the finalizer thread as well, so Dispose may be called twice.
            Dispose();
        }

        /// <summary>
        /// Only drops the reference to the sender image element; no other resources or handlers are
        /// released.
        /// </summary>
        public void Dispose()
        {
            UserImage = null;
        }

        /// <summary>
        /// Hides the special event and removes its feed from the notification list
        /// </summary>
        /// <param name="sender"> </param>
        /// <param name="e"></param>
        private void imgCloseEvent_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Acts only on the close image; handling the event keeps the release from also
            // counting as a click on the row.
            if (Equals(sender as Image, imgCloseEvent))
            {
                e.Handled = true;
                // The special event is saved and hidden first, then the feed with this FeedId is
                // removed from the notification list.
                MainFrameControl.saveAndHideSpeicalEvent(this);
                MainFrameControl.NotificationControl.RemoveFeedIfPResent(this.FeedId);
            }
        }

        private void ViewDetails_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                try
                {
                    if (!string.IsNullOrEmpty(FeedId))
                    {
                        // UriBuilder assumes http when no scheme is given, so host comparison
                        // works for links without a scheme; a link that cannot be parsed throws
                        // and is logged by the inner catch.
                        FlyOutUrl = FeedMLink + (string.Equals(new UriBuilder(FeedMLink).Host, new UriBuilder(MainFrameControl.CurrentSite.URL).Host, StringComparison.OrdinalIgnoreCase) ? "?request_token=" + Constants.SESSION_ID : string.Empty);
                        if (!FlyOutUrl.StartsWith("http://", StringComparison.OrdinalIgnoreCase)
                            && !FlyOutUrl.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                        {
                            // Links without a scheme get https, not http.
                            FlyOutUrl = "https://" + FlyOutUrl;
                        }
                        Uri flyOutUri;
                        // Only absolute http or https URIs are started, so Process.Start never
                        // receives other schemes from the feed link.
                        if (Uri.TryCreate(FlyOutUrl, UriKind.Absolute, out flyOutUri)
                            && (flyOutUri.Scheme == Uri.UriSchemeHttp || flyOutUri.Scheme == Uri.UriSchemeHttps))
                        {
                            Process.Start(flyOutUri.AbsoluteUri);
                        }
                        else
                        {
                            Helper.WriteToLogFile("ShowPopUp - invalid feed link");
                        }
                    }

                }
                catch (Exception exc)
                {
                    Helper.WriteToLogFile("ShowPopUp -" + exc.Message);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_InboxControl ViewDetails_Click = " + ex.Message);

            }
        }


        private void LayoutControlRoot_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                // The View Details link appears on hover only for feeds with an id and never for
                // SPD feeds; the leave handler hides it unconditionally.
                if (!string.IsNullOrEmpty(FeedId) && StrFeedCategory != "SPD")
                {
                    txtViewDetails.Visibility = System.Windows.Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_InboxControl LayoutControlRoot_MouseEnter = " + ex.Message);

            }
        }

        private void LayoutControlRoot_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                txtViewDetails.Visibility = System.Windows.Visibility.Hidden;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_InboxControl LayoutControlRoot_MouseEnter = " + ex.Message);
            }
        }
        /// <summary>
        /// Builds a new control for the same feed and copies state onto it. The body is built from
        /// this instance's UserName, Content, tooltip and time, while the remaining settings come
        /// from uc1. StrFeedCategory is assigned after the body is built, so UpdateTime inside that
        /// call sees the new control's category unset. Any exception makes it return null.
        /// </summary>
        internal UcNotificationFeedControl ShallowCopy(UcNotificationFeedControl uc1, MainFrame MainFrameControl)
        {
            try
            {
                UcNotificationFeedControl uc_new = new UcNotificationFeedControl(MainFrameControl);
                uc_new.showContactCard = uc1.showContactCard;
                uc_new.SenderUserId = uc1.SenderUserId;
                uc_new.CreateNotificationBodyControl(this.UserName, this.Content, this.NotificationToolTip, string.Empty,this.SenderUserId, this.SenderUserProfileImageUrl,this.pisMentionTagAvailable,this.Updated_at);
                uc_new.StrFeedCategory = uc1.StrFeedCategory;
                uc_new.SenderUserProfileImageUrl = uc1.SenderUserProfileImageUrl;
                uc_new.TabProfilePlaceHolderGrid.Visibility = uc1.TabProfilePlaceHolderGrid.Visibility;
                uc_new.gridProfileImage.Visibility = uc1.gridProfileImage.Visibility;
                uc_new.TabProfilePlaceHolderGrid.Background = uc1.TabProfilePlaceHolderGrid.Background;
                uc_new.profilePlaceHolderName.Text = uc1.profilePlaceHolderName.Text;
                uc_new.FeedMLink = uc1.FeedMLink;
                uc_new.FeedId = uc1.FeedId;
                uc_new.IsUnReadFeed = uc1.IsUnReadFeed;
                uc_new.imgReadUnread.Visibility = uc1.imgReadUnread.Visibility;
                // Shares the same image source object with the original instead of loading the
                // image again.
                uc_new.UserImage.Source = uc1.UserImage.Source;
                // Replaces only the field reference: later uses of TabProfilePlaceHolderGrid in
                // the new control act on uc1's grid, while the new control's own grid element
                // stays in its layout.
                uc_new.TabProfilePlaceHolderGrid = uc1.TabProfilePlaceHolderGrid;

                return uc_new;
            }
            catch (Exception ex)
            {

            }
            return null;
        }


    }
}
