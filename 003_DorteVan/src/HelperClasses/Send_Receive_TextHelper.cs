/*
 * Turns chat message text into WPF flow content. The text is split on spaces, and each token is
 * scanned for the emoji codes listed in MainFrame.smileyMapping. The token is then rebuilt as
 * Image inlines for emoji, Hyperlink inlines for URL-like tokens and Run inlines for other text.
 * GetData and the RichTextBox overload of GetMessageWithEmoji go through CheckEmoji, which
 * installs the finished paragraph as the document of the shared txtReceiveBlock box and passes the
 * emoji count to whichever owning control the constructor stored; the Paragraph overload only
 * appends to the caller's paragraph. GetParaGraph drives the per-token work, combining
 * GetEmojiAnalysis, GetAllCoveredIndex and GetEmojiAnalysisWithChar to split a token into ordered
 * emoji and text pieces before CreateText renders the text pieces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Documents;
using SeldaTra;
using System.Diagnostics;
using DorteVan.Data;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace DorteVan.HelperClasses
{
    public class Send_Receive_TextHelper
    {
        private UC_ChatReceiveMessageControl uC_ChatReceiveMessageControl;
        private UC_ChatSendMessageControl uC_ChatSendMessageControl;
        private MessageData Receivemessage;
        private RichTextBox txtReceiveBlock;
        private bool Send;
        /// <summary>
        /// Rebuilt for every token in GetParaGraph, so after a call it holds only the pieces of the
        /// last token processed, or an empty list if that token had no emoji code.
        /// </summary>
        public List<EmojiAnalysis> listCountEmoji;
        private UC_CommonNotificationPopup uC_MessageNotificationBalloon;
        private string strBodyMessage;
        private RichTextBox rtbNotificationBody;
        private bool p;
        /// <summary>
        /// Reset at the start of every GetParaGraph call; it counts emoji entries found, including
        /// those whose image path is null and so draw nothing.
        /// </summary>
        private int emojiTotal;

        /// <summary>
        /// Side length, in device-independent pixels, of each emoji image: 18 for instances bound
        /// to a control, 16 for the parameterless one.
        /// </summary>
        private int imageHeight = 18;

        /// <summary>
        /// Binds output to a received-message control; Send decides whether hyperlinks get the
        /// white style and hover handlers in CreateText.
        /// </summary>
        public Send_Receive_TextHelper(UC_ChatReceiveMessageControl uC_ChatReceiveMessageControl, MessageData Receivemessage, RichTextBox txtReceiveBlock, bool Send)
        {
            this.uC_ChatReceiveMessageControl = uC_ChatReceiveMessageControl;
            this.Receivemessage = Receivemessage;
            this.txtReceiveBlock = txtReceiveBlock;
            this.Send = Send;
            imageHeight = 18;
        }

        public Send_Receive_TextHelper(UC_ChatSendMessageControl uC_ChatReceiveMessageControl, MessageData Receivemessage, RichTextBox txtReceiveBlock, bool Send)
        {
            this.uC_ChatSendMessageControl = uC_ChatReceiveMessageControl;
            this.Receivemessage = Receivemessage;
            this.txtReceiveBlock = txtReceiveBlock;
            this.Send = Send;
            imageHeight = 18;
        }
        /// <summary>
        /// Notification variant: p is accepted but not stored, so Send stays false and links keep
        /// default styling.
        /// </summary>
        public Send_Receive_TextHelper(UC_CommonNotificationPopup uC_MessageNotificationBalloon,MessageData strBodyMessage, RichTextBox rtbNotificationBody, bool p = false)
        {
            this.uC_MessageNotificationBalloon = uC_MessageNotificationBalloon;
            this.Receivemessage = strBodyMessage;
            this.txtReceiveBlock = rtbNotificationBody;
            imageHeight = 18;
        }

        /// <summary>
        /// Standalone instance with its own RichTextBox and no owning control, so CheckEmoji
        /// updates no emoji count.
        /// </summary>
        public Send_Receive_TextHelper()
        {
            txtReceiveBlock = new RichTextBox();
            imageHeight = 16;
        }

        /// <summary>
        /// Appends the rendered message to the caller's paragraph and returns it; no RichTextBox or
        /// control count is touched, though emojiTotal is reset. On an exception the paragraph
        /// comes back with whatever was added before the failure.
        /// </summary>
        internal Paragraph GetMessageWithEmoji(string msg, Paragraph para)
        {
            try
            {
                string lstrMessage = msg;

                // Padding line breaks with spaces makes each break a token of its own after Split,
                // e.g. "hi\r\nyou" becomes "hi", "\r\n", "you", so a break never merges with an
                // emoji code or URL. When the text holds any \r\n, lone \n characters stay
                // unpadded because of the else branch.
                if (lstrMessage.Contains("\r\n"))
                {
                    lstrMessage = lstrMessage.Replace("\r\n", " " + "\r\n" + " ");
                }
                else if (lstrMessage.Contains("\n"))
                {
                    lstrMessage = lstrMessage.Replace("\n", " " + "\n" + " ");
                }

                string[] tokens = lstrMessage.Split(' ');

                para = GetParaGraph(tokens, para);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("setSendChatMessageControl GetMessageWithEmoji Ex_" + ex.Message, LoggingLevel.Normal, null, true);
            }
            return para;
        }

        /// <summary>
        /// Replaces txtReceiveBlock with box for the rest of this instance's life, so later GetData
        /// calls also write into box; box is returned with its new document.
        /// </summary>
        internal RichTextBox GetMessageWithEmoji(string msg, RichTextBox box)
        {
            try
            {
                txtReceiveBlock = box;
                string lstrMessage = msg;
                Paragraph para = new Paragraph();
                if (lstrMessage.Contains("\r\n"))
                {
                    lstrMessage = lstrMessage.Replace("\r\n", " " + "\r\n" + " ");
                }
                else if (lstrMessage.Contains("\n"))
                {
                    lstrMessage = lstrMessage.Replace("\n", " " + "\n" + " ");
                }

                string[] tokens = lstrMessage.Split(' ');
                txtReceiveBlock = CheckEmoji(tokens, para);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("setSendChatMessageControl GetMessageWithEmoji Ex_" + ex.Message, LoggingLevel.Normal, null, true);
            }
            return txtReceiveBlock;
        }

        /// <summary>
        /// Renders Receivemessage.body into txtReceiveBlock; returns null when no message was given
        /// or when anything throws, such as a null body.
        /// </summary>
        internal RichTextBox GetData()
        {
            try
            {
                if (Receivemessage != null)
                {
                    string lstrMessage = Receivemessage.body;
                    if (Receivemessage != null)
                    {
                        Paragraph para = new Paragraph();
                        if (lstrMessage.Contains("\r\n"))
                        {
                            lstrMessage = lstrMessage.Replace("\r\n", " " + "\r\n" + " ");
                        }
                        else if (lstrMessage.Contains("\n"))
                        {
                            lstrMessage = lstrMessage.Replace("\n", " " + "\n" + " ");
                        }

                        string[] tokens = lstrMessage.Split(' ');
                        return CheckEmoji(tokens, para);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("setSendChatMessageControl LookUp Ex_" + ex.Message, LoggingLevel.Normal, null, true);
            }
            return null;
        }

        /// <summary>
        /// Installs a new FlowDocument holding only para, discarding earlier content, then stores
        /// the count on the first non-null owner, checked in receive, send, notification order.
        /// </summary>
        private RichTextBox CheckEmoji(string[] tokens, Paragraph para)
        {
            try
            {
                para = GetParaGraph(tokens, para);

                txtReceiveBlock.Document = new FlowDocument(para);

                if (uC_ChatReceiveMessageControl != null)
                {
                    uC_ChatReceiveMessageControl.emojiCount = emojiTotal;
                }
                else if (uC_ChatSendMessageControl != null)
                {
                    uC_ChatSendMessageControl.emojiCount = emojiTotal;
                }
                else if (uC_MessageNotificationBalloon != null)
                {
                    uC_MessageNotificationBalloon.emojiCount = emojiTotal;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("setSendChatMessageControl CheckEmoji Ex_" + ex.Message, LoggingLevel.Normal, null, true);
            }
            return txtReceiveBlock;
        }

        /// <summary>
        /// Each token is rendered on its own: tokens with no emoji code go straight to CreateText,
        /// others are broken into pieces first.
        /// </summary>
        private Paragraph GetParaGraph(string[] tokens, Paragraph para)
        {
            try
            {
                emojiTotal = 0;
                for (int i = 0; i < tokens.Length; i++)
                {
                    listCountEmoji = new List<EmojiAnalysis>();
                    listCountEmoji = GetEmojiAnalysis(tokens[i], listCountEmoji);

                    if (listCountEmoji != null && listCountEmoji.Count > 0)
                    {
                        // The loop below emits pieces in the order Sort leaves them, so the
                        // ordering defined by EmojiAnalysis decides the visual order; sorting
                        // again after text pieces are added merges them into that order.
                        listCountEmoji.Sort();
                        //Handle the character at start or end, or not taken by emoji
                        listCountEmoji = GetEmojiAnalysisWithChar(listCountEmoji, tokens[i]);
                        listCountEmoji.Sort();
                        foreach (EmojiAnalysis countEmoji in listCountEmoji)
                        {
                            if (countEmoji.emoji)
                            {
                                emojiTotal++;
                                // An emoji with no image path still counts towards emojiTotal but
                                // adds nothing to the paragraph.
                                if (countEmoji.colorEmoji != null)
                                {
                                    Image emojiIcon = new Image();
                                    // The path must form an absolute URI; a relative or malformed
                                    // one throws here and is caught outside the loop in
                                    // GetParaGraph, abandoning the remaining tokens.
                                    emojiIcon.Source = new BitmapImage(new Uri(countEmoji.colorEmoji, UriKind.Absolute));
                                    emojiIcon.VerticalAlignment = VerticalAlignment.Bottom;
                                    emojiIcon.Stretch = Stretch.Uniform;
                                    emojiIcon.Width = emojiIcon.Height = imageHeight;
                                    emojiIcon.Margin = new Thickness(0, 0, 0, 2);
                                    para.Inlines.Add(emojiIcon);
                                }
                            }
                            else
                            {
                                para = CreateText(countEmoji.text, para);
                            }
                        }
                    }
                    else
                    {
                        para = CreateText(tokens[i], para);
                    }
                }

                return para;
            }
            catch (Exception ex)
            { Helper.WriteToLogFile("setSendChatMessageControl GetParaGraph Ex_" + ex.Message, LoggingLevel.Normal, null, true); }
            return para;
        }

        /// <summary>
        /// Renders one text piece: URL-like tokens without line breaks become a Hyperlink,
        /// everything else a Run with a trailing space.
        /// </summary>
        private Paragraph CreateText(string token, Paragraph para)
        {
            Run text = null;
            try
            {
                string regex1 = @"((www\.|(http|https|ftp|news|file)+\:\/\/)[&#95;.a-z0-9-]+\.[a-z0-9\/&#95;:@=.+?,##%&~-]*[^.|\'|\# |!|\(|?|,| |>|<|;|\)])";

                if (Regex.IsMatch(token, regex1, RegexOptions.IgnoreCase) && !token.Contains('\n') && !token.Contains('\r'))
                {
                    string hyperlinkString = token;

                    if (hyperlinkString.IndexOf("http") != 0)
                    {
                        hyperlinkString = "http://" + hyperlinkString;
                    }

                    try
                    {
                        text = new Run(token);
                        Hyperlink hyperl = new Hyperlink(text);
                        hyperl.NavigateUri = new Uri(hyperlinkString, UriKind.RelativeOrAbsolute);
                        // DataContext carries the target string to hyperl_Click, which reads it
                        // rather than NavigateUri.
                        hyperl.DataContext = hyperlinkString;
                        if (Send)
                        {
                            hyperl.Foreground = Brushes.White;
                            hyperl.MouseEnter += new MouseEventHandler(hyperl_MouseEnter);
                            hyperl.MouseLeave += new MouseEventHandler(hyperl_MouseLeave);
                        }
                        hyperl.Click += new RoutedEventHandler(hyperl_Click);
                        para.Inlines.Add(hyperl);
                        // Hyperlinks bypass CreateTextComponent, so the separating space is added
                        // as its own Run.
                        para.Inlines.Add(new Run(" "));
                    }
                    catch (Exception)
                    {
                        // If the Uri cannot be built, the token is shown as plain text instead.
                        Run hyperConverted = CreateTextComponent(token);
                        para.Inlines.Add(hyperConverted);
                    }
                }
                else
                {
                    text = CreateTextComponent(token);
                    para.Inlines.Add(text);
                }
            }
            catch (Exception ex)
            { Helper.WriteToLogFile("setSendChatMessageControl CreateText Ex_" + ex.Message, LoggingLevel.Normal, null, true); }

            return para;
        }

        /// <summary>
        /// Opens the link only when the stored string parses as an absolute http or https URI;
        /// other schemes the regex accepts are rendered, but clicking them does nothing.
        /// Process.Start hands the URI to the shell, and launch failures are logged.
        /// </summary>
        private static void hyperl_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Hyperlink hyperl = sender as Hyperlink;
                if (hyperl != null)
                {
                    string url = hyperl.DataContext as string;
                    Uri uri;
                    if (!String.IsNullOrEmpty(url) && Uri.TryCreate(url, UriKind.Absolute, out uri)
                        && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                    {
                        try
                        {
                            Process.Start(uri.AbsoluteUri);
                        }
                        catch (Exception ex)
                        {
                            Helper.WriteToLogFile("Helper hyperl_Click ex_1::" + ex.Message, LoggingLevel.Normal, null, true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Helper hyperl_Click" + ex.Message, LoggingLevel.Normal, null, true);
            }
        }

        /// <summary>
        /// Wired only for sent messages, toggling the link between blue and the white it starts
        /// with; sender is cast to Hyperlink.
        /// </summary>
        public static void hyperl_MouseEnter(object sender, MouseEventArgs e)
        {
            Hyperlink hyperl = sender as Hyperlink;
            hyperl.Foreground = Brushes.Blue;
        }

        public static void hyperl_MouseLeave(object sender, MouseEventArgs e)
        {
            Hyperlink hyperl = sender as Hyperlink;
            hyperl.Foreground = Brushes.White;
        }

        /// <summary>
        /// Adds a text entry for each run of characters not covered by an emoji code. Example:
        /// token "a:)b" with ":)" at 1 gives covered {1,2}; i=0 takes "a" up to index 1 and jumps
        /// so the loop resumes at 1, indices 1 and 2 are consumed, and i=3 takes the rest "b",
        /// giving a, :), b after sorting. The list passed in is modified in place and returned.
        /// </summary>
        private List<EmojiAnalysis> GetEmojiAnalysisWithChar(List<EmojiAnalysis> listCountEmoji, string tokens)
        {
            try
            {
                List<EmojiAnalysis> listCountEmoji_Temp = listCountEmoji;
                List<int> coveredIndex = GetAllCoveredIndex(listCountEmoji_Temp);
                coveredIndex.Sort();
                char[] testArr = tokens.Trim().ToCharArray();
                for (int i = 0; i < testArr.Length; i++)
                {
                    // Covered indices are removed as they are passed, so coveredIndex[0] holds the
                    // next covered index ahead of i, which bounds the current text run.
                    if (coveredIndex.Contains(i))
                    {
                        coveredIndex.RemoveAll(x => x == i);
                        continue;
                    }
                    string test = string.Empty;
                    if (coveredIndex.Count > 0)
                    {
                        int indexLimit = coveredIndex[0];
                        test = tokens.Substring(i, indexLimit - i);

                    }
                    else
                    {
                        test = tokens.Substring(i);
                        i = testArr.Length;
                    }
                    // ASCII encoding turns any non-ASCII character into '?' (63), so a lone
                    // leftover character that is non-ASCII, or a literal '?', is dropped rather
                    // than shown; longer pieces are kept.
                    var bytes = Encoding.ASCII.GetBytes(test);
                    Console.WriteLine(bytes);
                    if (bytes[0] == 63 && bytes.Length <= 1)//#unknown
                    {
                        continue;
                    }
                    else//#known char
                    {
                        EmojiAnalysis countEmoji = new EmojiAnalysis(i, test, false);
                        listCountEmoji.Add(countEmoji);
                        // Jumping to one before the next covered index lets the loop's increment
                        // land on it.
                        if (coveredIndex.Count > 0) i = coveredIndex[0] - 1;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("setSendChatMessageControl GetEmojiAnalysisWithChar Ex_" + ex.Message, LoggingLevel.Normal, null, true);
            }
            return listCountEmoji;
        }

        /// <summary>
        /// Expands each entry into every index it spans: position plus the following
        /// positionCapture - 1 indices, e.g. position 4 with capture 3 gives 4, 5, 6. Overlapping
        /// codes give repeated indices, which the caller's RemoveAll clears together.
        /// </summary>
        private List<int> GetAllCoveredIndex(List<EmojiAnalysis> listCountEmoji_Temp)
        {
            List<int> coveredIndex = new List<int>();
            try
            {
                foreach (EmojiAnalysis countEmoji in listCountEmoji_Temp)
                {
                    coveredIndex.Add(countEmoji.position);
                    if (countEmoji.positionCapture > 1)
                    {
                        for (int j = countEmoji.position + 1; j < countEmoji.position + countEmoji.positionCapture; j++)
                        {
                            coveredIndex.Add(j);
                        }
                    }
                }
            }
            catch (Exception ex)
            { Helper.WriteToLogFile("setSendChatMessageControl GetAllCoveredIndex Ex_" + ex.Message, LoggingLevel.Normal, null, true); }
            return coveredIndex;
        }

        /// <summary>
        /// The incoming list is ignored and replaced. Each mapping entry is split on '='; part 0 is
        /// the code looked for and part 2 the image path, and every occurrence of the code adds an
        /// emoji entry spanning the code's length. An entry with fewer than three parts throws,
        /// ending the scan with only the entries found so far.
        /// </summary>
        private List<EmojiAnalysis> GetEmojiAnalysis(string tokens, List<EmojiAnalysis> listCountEmoji)
        {
            try
            {
                listCountEmoji = new List<EmojiAnalysis>();
                foreach (String map in MainFrame.smileyMapping)//(emoji=unicode=emojipath)
                {
                    string[] ary1 = map.Split('=');
                    string u = ary1[1];
                    string s = ary1[0];
                    string emoji = ary1[2];
                    if (tokens.Contains(s))
                    {
                        IEnumerable<int> positions = GetPositions(tokens, s);
                        foreach (var position in positions)
                        {
                            EmojiAnalysis countEmoji = new EmojiAnalysis(position, emoji, s, s.ToCharArray().Length, true);
                            listCountEmoji.Add(countEmoji);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("setSendChatMessageControl GetEmojiAnalysis Ex_" + ex.Message, LoggingLevel.Normal, null, true);
            }

            return listCountEmoji;

        }

        /// <summary>
        /// The search string is regex-escaped so codes containing characters such as ( or ) match
        /// literally; matches are non-overlapping, left to right, and an empty list is returned if
        /// anything throws.
        /// </summary>
        public IEnumerable<int> GetPositions(string source, string searchString)
        {
            List<int> emojiPositions = new List<int>();
            try
            {
                Regex regex = new Regex(Regex.Escape(searchString));
                MatchCollection allMatchResults = regex.Matches(source);
                return from Match o in allMatchResults select o.Index;
            }
            catch (Exception)
            {
            }
            return emojiPositions;
        }
        /// <summary>
        /// The trailing space restores the separator removed by Split(' '), so consecutive tokens
        /// stay spaced.
        /// </summary>
        public static Run CreateTextComponent(String text)
        {
            return new Run
            {
                BaselineAlignment = BaselineAlignment.Top,
                Text = text + " "
            };
        }
        /// <summary>
        /// Same as the overload above, with explicit colour, size and weight.
        /// </summary>
        public static Run CreateTextComponent(String text, Brush colorBrush, int fontSize, FontWeight fweight)
        {
            return new Run
            {
                BaselineAlignment = BaselineAlignment.Top,
                Text = text + " ",
                Foreground = colorBrush,
                FontSize = fontSize,
                FontWeight = fweight
            };
        }
    }
}
