/*
 * Runs a popup where the user picks an emoji from six category lists, or searches for a GIF,
 * previews it and sends it. Choices reach listeners through EmojiSelectedEvent and
 * GifSelectedEvent. The constructor fills six string lists by looking up each token of a fixed
 * comma-separated emoji string in Constants.EMOJITABLE. It binds the lists to six ListViews and
 * selects the first category. Six header images switch between the lists through EmojiSelect and
 * the ImgNAction methods. GIF paging and search go through a GifHelper built with this popup, and
 * searches run on a pool thread behind BlockSearchUI; picking a GIF downloads its preview through
 * GifDownloader and plays it until the user sends it or goes back.
 */
using Microsoft.Win32;
using FenroDorCommons;
using SeldaTra;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for EmojiBoard_GIF.xaml
    /// </summary>
    public partial class EmojiBoard_GIF : Popup, IDisposable
    {
        #region Delegate
        /// <summary>
        /// Listeners get the emoji table's blackimage value for the picked list item. When a list
        /// gets a left mouse-button release, they get an empty EmojiSelectedMessage instead.
        /// </summary>
        public delegate void NotifyEmojiSelectedEvent(object sender, EmojiSelectedEventArgs updateInformation);
        public event NotifyEmojiSelectedEvent EmojiSelectedEvent;
        /// <summary>
        /// Raised only from btnSend_Click, with the preview URL of the GIF shown in the full view
        /// at that moment.
        /// </summary>
        public delegate void NotifyGifSelectedEvent(string URL);
        public event NotifyGifSelectedEvent GifSelectedEvent;
        #endregion

        #region Class Varriables
        #region List Of Emojis
        /// <summary>
        /// Six category lists, each filled once by a LoadLists method with colorimage values.
        /// CreateEmojiPanel binds PEOPLE, NATURE, FOOD, PLACES, SYMBOLS and OBJECTS to
        /// EmojisListView1 through EmojisListView6, in that order.
        /// </summary>
        List<string> NATURE = new List<string>();
        List<string> OBJECTS = new List<string>();
        List<string> PEOPLE = new List<string>();
        List<string> PLACES = new List<string>();
        List<string> SYMBOLS = new List<string>();
        List<string> FOOD = new List<string>();
        #endregion

        /// <summary>
        /// Created in the constructor with this popup and set to null by Dispose. Every GIF paging,
        /// search and preview call goes through it.
        /// </summary>
        GifHelper gifHelpr = null;
        public MainFrame mainFrameControl;
        /// <summary>
        /// Set by SelectGif from the clicked thumbnail and passed to GifSelectedEvent by
        /// btnSend_Click.
        /// </summary>
        string previewURL = string.Empty;
        #region Searching Objects
        /// <summary>
        /// Guards both search triggers, Return in the search box and the timer tick, so neither
        /// starts a search while one is flagged as running. UnblockSearchUI resets it to false.
        /// </summary>
        public bool searchProcessStarted = false;
        /// <summary>
        /// May be null. BlockSearchUI and UnblockSearchUI stop it only when it exists and is
        /// enabled. Its Tick handler starts a search with the box's current text.
        /// </summary>
        public DispatcherTimer searchTimer;
        #endregion
        #endregion

        public EmojiBoard_GIF(MainFrame mainFrameControl)
        {
            InitializeComponent();

            this.mainFrameControl = mainFrameControl;
            // The helper must exist before the tab call below. bedEmoji_MouseLeftButtonDown goes
            // through imgCloseSearch_MouseLeftButtonDown to gifHelpr.ChangeToNormalMode; if the
            // helper were created later, that call would throw and only be logged.
            gifHelpr = new GifHelper(this);

            // Hands the six list objects to their ListViews. The LoadLists calls after it then
            // fill those same objects: LoadListsNature fills NATURE, LoadListsPlace fills PLACES,
            // LoadListsSymbol fills SYMBOLS and LoadListsNumber fills OBJECTS.
            CreateEmojiPanel();
            LoadListsPeople();
            LoadListsNature();
            LoadListsFood();
            LoadListsPlace();
            LoadListsSymbol();
            LoadListsNumber();
            // Starts on the emoji tab with the search box closed. The null arguments are fine
            // because the handler never reads them.
            bedEmoji_MouseLeftButtonDown(null, null);
            // Acts like a click on img1. The first category icon turns colour, the other five turn
            // grey, and EmojisListView1 (PEOPLE) becomes the only visible list.
            EmojiSelect(false, false, true, "img1");
            CheckGifSetting();
        }

        /// <summary>
        /// This method to check Gif setting and open in which tab
        /// </summary>
        void CheckGifSetting()
        {
            try
            {
                // With GIFs enabled the two header tabs split 150 + 150. With GIFs disabled, the
                // GIF tab collapses to width 0 and the emoji tab takes all 300 with no border, so
                // the header is 300 wide either way.
                if (DocUserConfig.document.EnableGIF)
                {
                    bedGif.Visibility = Visibility.Visible;
                    bedEmoji.Width = 150;
                    bedGif.Width = 150;
                }
                else
                {
                    bedGif.Visibility = Visibility.Collapsed;
                    bedEmoji.Width = 300;
                    bedGif.Width = 0;
                    bedEmoji.BorderThickness = new System.Windows.Thickness(0);
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from reading the setting, is logged, and the header
                // keeps its XAML layout.
                Helper.WriteToLogFile("EmojiBoard_GIF.cs CheckGifSetting :: " + ex.Message, LoggingLevel.Fatal);
            }
        }

        #region Manage EmojiBoard ,GifBoard And Other Common controls Method
        /// <summary>
        /// Shows the emoji grid and marks the emoji tab with the DefaultMSForegroundColor brush. It
        /// also closes the GIF search box and clears its text.
        /// </summary>
        private void bedEmoji_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // FindResource throws when the key is missing. The catch then logs it, and the
                // grids below keep their previous visibility.
                bedEmoji.BorderBrush = (SolidColorBrush)FindResource("DefaultMSForegroundColor");
                bedGif.BorderBrush = System.Windows.Media.Brushes.Transparent;
                gridEmoji.Visibility = Visibility.Visible;
                gridGif.Visibility = Visibility.Collapsed;
                imgCloseSearch_MouseLeftButtonDown(null, null);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("EmojiBoard_GIF.cs bedEmoji_MouseLeftButtonDown :: " + ex.Message, LoggingLevel.Fatal);
            }
        }

        /// <summary>
        /// Works like the emoji tab handler but leaves the search box alone, so an open search is
        /// still there after switching to the GIF tab.
        /// </summary>
        private void bedGif_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                bedGif.BorderBrush = (SolidColorBrush)FindResource("DefaultMSForegroundColor");
                bedEmoji.BorderBrush = System.Windows.Media.Brushes.Transparent;
                gridEmoji.Visibility = Visibility.Collapsed;
                gridGif.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("EmojiBoard_GIF.cs bedGif_MouseLeftButtonDown :: " + ex.Message, LoggingLevel.Fatal);
            }
        }

        private void imgClose_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Closes the popup. btnSend_Click also calls this, with null arguments, to close after
            // a GIF is sent.
            IsOpen = false;
        }

        /// <summary>
        /// The three handlers below differ only in which of EmojiSelect's three flags they set.
        /// Each acts only on an Image sender, whose XAML Name picks the category.
        /// </summary>
        private void EmojiSelect_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            try
            {
                Image currentimage = sender as Image;
                if (currentimage != null)
                {
                    EmojiSelect(true, false, false, ((Image)sender).Name);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("EmojiBoard_GIF.cs img1_MouseEnter :: " + ex.Message, LoggingLevel.Fatal);
            }
        }

        private void EmojiSelect_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            try
            {
                Image currentimage = sender as Image;
                if (currentimage != null)
                {
                    EmojiSelect(false, true, false, ((Image)sender).Name);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("EmojiBoard_GIF.cs img1_MouseLeave :: " + ex.Message, LoggingLevel.Fatal);
            }
        }

        private void EmojiSelect_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                Image currentimage = sender as Image;
                if (currentimage != null)
                {
                    EmojiSelect(false, false, true, ((Image)sender).Name);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("EmojiBoard_GIF.cs img1_MouseLeave :: " + ex.Message, LoggingLevel.Fatal);
            }
        }
        #endregion

        #region Emoji Action
        /// <summary>
        /// Sends an event on a header image to its ImgNAction method. The actions test the flags in
        /// the order enter, leave, click, so if more than one flag were true the first one would
        /// win.
        /// </summary>
        private void EmojiSelect(bool MouseEnter, bool MouseLeave, bool MouseClick, string ImageName)
        {
            try
            {
                // ToUpper makes the match case-insensitive, so the constructor's "img1" reaches
                // IMG1. A null name throws and is logged. An unknown name does nothing.
                switch (ImageName.ToUpper())
                {
                    case "IMG1":
                        {
                            Img1Action(MouseEnter, MouseLeave, MouseClick, ImageName);
                        }
                        break;
                    case "IMG2":
                        {
                            Img2Action(MouseEnter, MouseLeave, MouseClick, ImageName);
                        }
                        break;
                    case "IMG3":
                        {
                            Img3Action(MouseEnter, MouseLeave, MouseClick, ImageName);
                        }
                        break;
                    case "IMG4":
                        {
                            Img4Action(MouseEnter, MouseLeave, MouseClick, ImageName);
                        }
                        break;
                    case "IMG5":
                        {
                            Img5Action(MouseEnter, MouseLeave, MouseClick, ImageName);
                        }
                        break;
                    case "IMG6":
                        {
                            Img6Action(MouseEnter, MouseLeave, MouseClick, ImageName);
                        }
                        break;
                    default:
                        {
                            // do nothing
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("EmojiBoard_GIF.cs EmojiSelect :: " + ex.Message, LoggingLevel.Fatal);
            }
        }

        /// <summary>
        /// Hovering shows img1 in colour. On leave, the grey image comes back only if
        /// EmojisListView1 is hidden, so the selected category keeps its colour icon. A click
        /// colours img1, greys img2 to img6 and makes EmojisListView1 the only visible list.
        /// </summary>
        private void Img1Action(bool mouseEnter, bool mouseLeave, bool mouseClick, string imageName)
        {
            try
            {
                if (mouseEnter)
                {
                    img1.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/Common/images/emoticons/png_64/1f60c.png", UriKind.Absolute));
                }
                else if (mouseLeave)
                {
                    // Example: after a click on img1 its list is visible, so moving the pointer
                    // off img1 leaves it in colour. Moving off img2 afterwards greys img2, because
                    // EmojisListView2 is collapsed.
                    if (EmojisListView1.Visibility != Visibility.Visible)
                    {
                        img1.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/Common/images/emoticons/1f60cbw.png", UriKind.Absolute));
                    }
                }
                else if (mouseClick)
                {
                    img1.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/Common/images/emoticons/png_64/1f60c.png", UriKind.Absolute));
                    img2.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/Common/images/emoticons/png_64/1F388bw.png", UriKind.Absolute));
                    img3.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/Common/images/emoticons/png_64/1F355bw.png", UriKind.Absolute));
                    img4.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/Common/images/emoticons/png_64/2708bw.png", UriKind.Absolute));
                    img5.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/Common/images/emoticons/png_64/26C5bw.png", UriKind.Absolute));
                    img6.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/Common/images/emoticons/png_64/2049bw.png", UriKind.Absolute));

                    // After any click exactly one list is visible, and that is the state the leave
                    // branches of all six actions test.
                    EmojisListView1.Visibility = Visibility.Visible;
                    EmojisListView2.Visibility = Visibility.Collapsed;
                    EmojisListView3.Visibility = Visibility.Collapsed;
                    EmojisListView4.Visibility = Visibility.Collapsed;
                    EmojisListView5.Visibility = Visibility.Collapsed;
                    EmojisListView6.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("EmojiBoard_GIF.cs Img1Action :: " + ex.Message, LoggingLevel.Fatal);
            }
        }

        /// <summary>
        /// Same pattern as Img1Action, for the second icon and EmojisListView2 (NATURE).
        /// </summary>
        private void Img2Action(bool mouseEnter, bool mouseLeave, bool mouseClick, string imageName)
        {
            try
            {
                if (mouseEnter)
                {
                    img2.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/Common/images/emoticons/png_64/1F388.png", UriKind.Absolute));
                }
                else if (mouseLeave)
                {
                    if (EmojisListView2.Visibility != Visibility.Visible)
                    {
                        img2.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/Common/images/emoticons/1F388bw.png", UriKind.Absolute));
                    }
                }
                else if (mouseClick)
                {
                    img1.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/Common/images/emoticons/png_64/1f60cbw.png", UriKind.Absolute));
                    img2.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/Common/images/emoticons/png_64/1F388.png", UriKind.Absolute));
                    img3.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/Common/images/emoticons/png_64/1F355bw.png", UriKind.Absolute));
                    img4.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/Common/images/emoticons/png_64/2708bw.png", UriKind.Absolute));
                    img5.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/Common/images/emoticons/png_64/26C5bw.png", UriKind.Absolute));
                    img6.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/Common/images/emoticons/png_64/2049bw.png", UriKind.Absolute));

                    EmojisListView2.Visibility = Visibility.Visible;
                    EmojisListView1.Visibility = Visibility.Collapsed;
                    EmojisListView3.Visibility = Visibility.Collapsed;
                    EmojisListView4.Visibility = Visibility.Collapsed;
                    EmojisListView5.Visibility = Visibility.Collapsed;
                    EmojisListView6.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("EmojiBoard_GIF.cs Img2Action :: " + ex.Message, LoggingLevel.Fatal);
            }
        }

        /// <summary>
        /// Same pattern as Img1Action, for the third icon and EmojisListView3 (FOOD).
        /// </summary>
        private void Img3Action(bool mouseEnter, bool mouseLeave, bool mouseClick, string imageName)
        {
            try
            {
                if (mouseEnter)
                {
                    img3.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/Common/images/emoticons/png_64/1F355.png", UriKind.Absolute));
                }
                else if (mouseLeave)
                {
                    if (EmojisListView3.Visibility != Visibility.Visible)
                    {
                        img3.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/Common/images/emoticons/1F355bw.png", UriKind.Absolute));
                    }
                }
                else if (mouseClick)
                {
                    img1.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/Common/images/emoticons/png_64/1f60cbw.png", UriKind.Absolute));
                    img2.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/Common/images/emoticons/png_64/1F388bw.png", UriKind.Absolute));
                    img3.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/Common/images/emoticons/png_64/1F355.png", UriKind.Absolute));
                    img4.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/Common/images/emoticons/png_64/2708bw.png", UriKind.Absolute));
                    img5.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/Common/images/emoticons/png_64/26C5bw.png", UriKind.Absolute));
                    img6.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/Common/images/emoticons/png_64/2049bw.png", UriKind.Absolute));

                    EmojisListView3.Visibility = Visibility.Visible;
                    EmojisListView2.Visibility = Visibility.Collapsed;
                    EmojisListView1.Visibility = Visibility.Collapsed;
                    EmojisListView4.Visibility = Visibility.Collapsed;
                    EmojisListView5.Visibility = Visibility.Collapsed;
                    EmojisListView6.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("EmojiBoard_GIF.cs Img3Action :: " + ex.Message, LoggingLevel.Fatal);
            }
        }

        /// <summary>
        /// Same pattern as Img1Action, for the fourth icon and EmojisListView4 (PLACES).
        /// </summary>
        private void Img4Action(bool mouseEnter, bool mouseLeave, bool mouseClick, string imageName)
        {
            try
            {
                if (mouseEnter)
                {
                    img4.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/Common/images/emoticons/png_64/2708.png", UriKind.Absolute));
                }
                else if (mouseLeave)
                {
                    if (EmojisListView4.Visibility != Visibility.Visible)
                    {
                        img4.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/Common/images/emoticons/2708bw.png", UriKind.Absolute));
                    }
                }
                else if (mouseClick)
                {
                    img1.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/Common/images/emoticons/png_64/1f60cbw.png", UriKind.Absolute));
                    img2.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/Common/images/emoticons/png_64/1F388bw.png", UriKind.Absolute));
                    img3.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/Common/images/emoticons/png_64/1F355bw.png", UriKind.Absolute));
                    img4.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/Common/images/emoticons/png_64/2708.png", UriKind.Absolute));
                    img5.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/Common/images/emoticons/png_64/26C5bw.png", UriKind.Absolute));
                    img6.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/Common/images/emoticons/png_64/2049bw.png", UriKind.Absolute));

                    EmojisListView4.Visibility = Visibility.Visible;
                    EmojisListView2.Visibility = Visibility.Collapsed;
                    EmojisListView1.Visibility = Visibility.Collapsed;
                    EmojisListView3.Visibility = Visibility.Collapsed;
                    EmojisListView5.Visibility = Visibility.Collapsed;
                    EmojisListView6.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("EmojiBoard_GIF.cs Img4Action :: " + ex.Message, LoggingLevel.Fatal);
            }
        }

        /// <summary>
        /// Same pattern as Img1Action, for the fifth icon and EmojisListView5 (SYMBOLS).
        /// </summary>
        private void Img5Action(bool mouseEnter, bool mouseLeave, bool mouseClick, string imageName)
        {
            try
            {
                if (mouseEnter)
                {
                    img5.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/Common/images/emoticons/png_64/26C5.png", UriKind.Absolute));
                }
                else if (mouseLeave)
                {
                    if (EmojisListView5.Visibility != Visibility.Visible)
                    {
                        img5.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/Common/images/emoticons/26C5bw.png", UriKind.Absolute));
                    }
                }
                else if (mouseClick)
                {
                    img1.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/Common/images/emoticons/png_64/1f60cbw.png", UriKind.Absolute));
                    img2.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/Common/images/emoticons/png_64/1F388bw.png", UriKind.Absolute));
                    img3.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/Common/images/emoticons/png_64/1F355bw.png", UriKind.Absolute));
                    img4.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/Common/images/emoticons/png_64/2708bw.png", UriKind.Absolute));
                    img5.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/Common/images/emoticons/png_64/26C5.png", UriKind.Absolute));
                    img6.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/Common/images/emoticons/png_64/2049bw.png", UriKind.Absolute));

                    EmojisListView5.Visibility = Visibility.Visible;
                    EmojisListView2.Visibility = Visibility.Collapsed;
                    EmojisListView1.Visibility = Visibility.Collapsed;
                    EmojisListView4.Visibility = Visibility.Collapsed;
                    EmojisListView3.Visibility = Visibility.Collapsed;
                    EmojisListView6.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("EmojiBoard_GIF.cs Img5Action :: " + ex.Message, LoggingLevel.Fatal);
            }
        }

        /// <summary>
        /// Same pattern as Img1Action, for the sixth icon and EmojisListView6 (OBJECTS).
        /// </summary>
        private void Img6Action(bool mouseEnter, bool mouseLeave, bool mouseClick, string imageName)
        {
            try
            {
                if (mouseEnter)
                {
                    img6.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/Common/images/emoticons/png_64/2049.png", UriKind.Absolute));
                }
                else if (mouseLeave)
                {
                    if (EmojisListView6.Visibility != Visibility.Visible)
                    {
                        img6.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/Common/images/emoticons/2049bw.png", UriKind.Absolute));
                    }
                }
                else if (mouseClick)
                {
                    img1.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/Common/images/emoticons/png_64/1f60cbw.png", UriKind.Absolute));
                    img2.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/Common/images/emoticons/png_64/1F388bw.png", UriKind.Absolute));
                    img3.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/Common/images/emoticons/png_64/1F355bw.png", UriKind.Absolute));
                    img4.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/Common/images/emoticons/png_64/2708bw.png", UriKind.Absolute));
                    img5.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/Common/images/emoticons/png_64/26C5bw.png", UriKind.Absolute));
                    img6.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/Common/images/emoticons/png_64/2049.png", UriKind.Absolute));

                    EmojisListView6.Visibility = Visibility.Visible;
                    EmojisListView2.Visibility = Visibility.Collapsed;
                    EmojisListView1.Visibility = Visibility.Collapsed;
                    EmojisListView4.Visibility = Visibility.Collapsed;
                    EmojisListView5.Visibility = Visibility.Collapsed;
                    EmojisListView3.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("EmojiBoard_GIF.cs Img6Action :: " + ex.Message, LoggingLevel.Fatal);
            }
        }
        #endregion

        #region Get Emoji Info methods
        /// <summary>
        /// this method to get selected Emoji data row
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        DataRow[] GetSelectedEmoji(string token)
        {
            // Stays null if the lookup throws. Callers must therefore check for null, and also for
            // an empty array, which is what Select returns when no row matches.
            DataRow[] dataRow = null;
            try
            {
                // Single quotes are doubled, so a token such as a'b becomes the literal 'a''b'
                // inside the DataTable filter instead of ending the literal early.
                dataRow = Constants.EMOJITABLE.Select("colorimage = '" + token.Replace("'", "''") + "'");
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("EmojiBoard_GIF.cs GetSelectedEmoji :: " + ex.Message, LoggingLevel.Fatal);
            }
            return dataRow;
        }
        #endregion

        #region Emoji ListViewControl SelectionChanged
        /// <summary>
        /// Turns a picked colorimage into its blackimage value and raises EmojiSelectedEvent with
        /// it. Nothing is raised when no listener is attached or no row matches, but the selection
        /// is still cleared.
        /// </summary>
        private void EmojisListView1_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                if (e.AddedItems.Count > 0 && !string.IsNullOrEmpty(e.AddedItems[0].ToString()))
                {
                    if (EmojiSelectedEvent != null)
                    {
                        // Only the first matching row is used. The list items are colorimage
                        // values that the LoadLists methods took from rows of this same table.
                        DataRow[] rows = GetSelectedEmoji(e.AddedItems[0].ToString());
                        if (rows != null && rows.Count() > 0)
                        {
                            EmojiSelectedEventArgs emojiSelEventArgs = new EmojiSelectedEventArgs()
                            {
                                EmojiSelectedMessage = rows[0]["blackimage"].ToString()
                            };
                            EmojiSelectedEvent(this, emojiSelEventArgs);
                        }
                    }
                    var lst = sender as ListView;
                    if (lst != null)
                    {
                        // Clearing the selection lets the same emoji be picked twice in a row,
                        // because SelectionChanged fires only when the selection changes. The
                        // clear raises this handler again with no added items, and the Count > 0
                        // test ignores that call.
                        lst.SelectedIndex = -1;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("EmojiBoard_GIF.cs EmojisListView1_SelectionChanged :: " + ex.Message, LoggingLevel.Fatal);
            }
        }

        /// <summary>
        /// On every left-button release over the sender, raises EmojiSelectedEvent with an empty
        /// message if a listener is attached. It then clears the selection when the sender is a
        /// ListView.
        /// </summary>
        private void EmojisTabControl_OnMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                if (EmojiSelectedEvent != null)
                {
                    EmojiSelectedEventArgs emojiSelEventArgs = new EmojiSelectedEventArgs()
                    {
                        EmojiSelectedMessage = ""
                    };
                    EmojiSelectedEvent(this, emojiSelEventArgs);
                }
                var lst = sender as ListView;
                if (lst != null)
                {
                    lst.SelectedIndex = -1;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("EmojiBoard_GIF.cs EmojisTabControl_OnMouseLeftButtonUp :: " + ex.Message, LoggingLevel.Fatal);
            }
        }
        #endregion

        #region SetEmojeeListView
        /// <summary>
        /// Fills OBJECTS. Each comma-separated token is looked up by blackimage, and the colorimage
        /// of the first matching row is added. Tokens with no matching row are skipped. There is no
        /// try block, so an exception from Select reaches the constructor.
        /// </summary>
        private void LoadListsNumber()
        {
            String mms = "⁉,‼,❓,❔,❕,❗,☑,✅,✔,❌,❎,➕,➖,✖,➗,⚾,©,®,™,🌏,🗻,🗼,🗽,🗾,🗿,➰,➿,⤴,⤵,⬛,⬜,〰,〽,💠,💡,💢,💣,💤,💥,💦,💧,💨,💩,💪,💫,💬,💮,💯,💰,💱,💲,💳,💴,💵,💸,💹,🔙,🔚,🔛,🔜,🔝,↔,↕,↖,↗,↘,↙,↩,↪,➡,⬅,⬆,⬇,🔲,🔳,🔴,🔵,🔶,🔷,🔸,🔹,▪,▫,▶,◀,◻,◼,◽,◾,🔟,ℹ,🔞,Ⓜ,⚪,⚫,🉐,🉑,㊗,㊙,🅰,🅱,🅾,🆎,🆑,🆒,🆓,🆔,🆕,🆖,🆗,🆘,🆙,🆚,🈁,🈂,🈚,🈯,🈲,🈳,🈴,🈵,🈶,🈷,🈸,🈹,🈺,🔃,🔊,🔋,🔌,🔍,🔎,🔏,🔐,🔑,🔒,🔓,🔔,🔖,🔗,�,�,�,🔠,🔡,🔢,🔣,🔤,🔺,🔻,🔼,🔽,⌚,⌛,⏩,⏪,⏫,⏬,⏰,⏳,♈,♉,♊,♋,♌,♍,♎,♏,♐,♑,♒,♓,⛎,,📝,📞,📟,📠,📡,📢,📣,📤,📥,📦,📧,📨,📩,📪,📫,📮,📰,📱,📲,📳,📴,📶,🔥,🔦,🔧,🔨,🔩,🔫,🔮,🔯,🔱,👑,👒,👓,👔,👕,👖,👗,👘,👙,👚,👛,👜,👝,👞,👟,👠,👡,👢,👣,💺,💻,💼,💽,💾,💿,📀,📁,📂,📃,📄,📅,📆,📇,📈,📉,📊,📋,📌,📍,📎,�,�,�,�,📑,📐,📒,📓,📔,📕,📖,📗,📘,📙,📚,📛,📜,☎,✂,✉,✏,✒,🕐,🕑,🕒,🕓,🕔,🕕,🕖,🕗,🕘,🕙,🕚,🕛";
            string[] arr = mms.Split(',');

            DataRow[] dataRow;
            foreach (var s in arr)
            {
                // Select returns rows in table order, and only the first row is used below.
                dataRow = Constants.EMOJITABLE.Select("blackimage = '" + s + "'");
                if (dataRow.Count() > 0)
                {
                    string colorimage = dataRow[0]["colorimage"].ToString();
                    string blackimage = dataRow[0]["blackimage"].ToString();
                    // The exact string comparison checks the filter's match again, because
                    // DataTable filter comparisons are case-insensitive by default. A row that
                    // fails this check is skipped.
                    if (blackimage.Equals(s))
                    {
                        OBJECTS.Add(colorimage);
                    }
                }
            }
        }

        /// <summary>
        /// Same lookup as LoadListsNumber; matches go into SYMBOLS, which EmojisListView5 shows.
        /// </summary>
        private void LoadListsSymbol()
        {
            string mms = "⛅,🌀,🌁,🌂,🌃,🌄,🌅,🌆,🌇,🌈,🌉,🌊,🌋,🌌,🌑,🌓,🌔,🌕,🌙,🌛,🌟,🌠,☀,☁,☔,⛄,✨,✳,✴,❄,❇,⭐,🐌,🐍,🐎,🐑,🐒,🐔,🐗,🐘,🐙,🐚,🐛,🐜,🐝,🐞,🐟,🐠,🐡,🐢,🐣,🐤,🐥,🐦,🐧,🐨,🐩,🐫,🐬,🐭,🐮,🐯,🐰,🐱,🐲,🐳,🐴,🐵,🐶,🐷,🐸,🐹,🐺,🐻,🐼,🐽,🐾,😸,😹,😺,😻,😼,😽,😾,😿,🙀,🌰,🌱,🌴,🌵,🌷,🌸,🌹,🌺,🌻,🌼,🌽,🌾,🌿,🍀,🍁,🍂,🍃,🍄,♻";
            string[] arr = mms.Split(',');

            DataRow[] dataRow;
            foreach (var s in arr)
            {
                dataRow = Constants.EMOJITABLE.Select("blackimage = '" + s + "'");
                if (dataRow.Count() > 0)
                {
                    string colorimage = dataRow[0]["colorimage"].ToString();
                    string blackimage = dataRow[0]["blackimage"].ToString();
                    if (blackimage.Equals(s))
                    {
                        SYMBOLS.Add(colorimage);
                    }
                }
            }
        }

        /// <summary>
        /// Same lookup as LoadListsNumber; matches go into PLACES, which EmojisListView4 shows.
        /// </summary>
        private void LoadListsPlace()
        {
            string mms = "✈,🚀,🚃,🚄,🚅,🚇,🚉,🚌,🚏,🚑,🚒,🚓,🚕,🚗,🚙,🚚,🚢,🚤,🚥,🚧,🚨,⛔,🅿,⭕,🔰,🚩,🚪,🚫,🚬,🚭,🚲,🚶,🚹,🚺,🚻,🚼,🚽,🚾,🛀,♿,⚠,⚡,🏠,🏡,🏢,🏣,🏥,🏦,🏧,🏨,🏩,🏪,🏫,🏬,🏭,🏮,🏯,🏰,♨,⚓";
            string[] arr = mms.Split(',');

            DataRow[] dataRow;
            foreach (var s in arr)
            {
                dataRow = Constants.EMOJITABLE.Select("blackimage = '" + s + "'");
                if (dataRow.Count() > 0)
                {
                    string colorimage = dataRow[0]["colorimage"].ToString();
                    string blackimage = dataRow[0]["blackimage"].ToString();
                    if (blackimage.Equals(s))
                    {
                        PLACES.Add(colorimage);
                    }
                }
            }
        }

        /// <summary>
        /// Same lookup as LoadListsNumber; matches go into FOOD, which EmojisListView3 shows.
        /// </summary>
        private void LoadListsFood()
        {
            string mms = "🍕,🍔,🍖,🍗,🍘,🍙,🍚,🍛,🍜,🍝,🍞,🍟,🍠,🍡,🍢,🍣,🍤,🍥,🍦,🍧,🍨,🍩,🍪,🍫,🍬,🍭,🍮,🍯,🍰,🍱,🍲,🍳,🔪,🍴,🍵,🍶,🍷,🍸,🍹,🍺,🍻,☕,🍅,🍆,🍇,🍈,🍉,🍊,🍌,🍍,🍎,🍏,🍑,🍒,🍓";
            string[] arr = mms.Split(',');

            DataRow[] dataRow;
            foreach (var s in arr)
            {
                dataRow = Constants.EMOJITABLE.Select("blackimage = '" + s + "'");
                if (dataRow.Count() > 0)
                {
                    string colorimage = dataRow[0]["colorimage"].ToString();
                    string blackimage = dataRow[0]["blackimage"].ToString();
                    if (blackimage.Equals(s))
                    {
                        FOOD.Add(colorimage);
                    }
                }
            }
        }

        /// <summary>
        /// Same lookup as LoadListsNumber; matches go into NATURE, which EmojisListView2 shows.
        /// </summary>
        private void LoadListsNature()
        {
            string mms = "🎈,🎀,🎁,🎂,🎃,🎄,🎅,🎆,🎇,🎉,🎊,🎌,🎍,🎎,🎏,🎋,🎐,🎑,🎒,🎓,💋,💌,💍,💎,💏,💐,💑,💒,👸,👹,👺,👻,👼,👽,👾,👿,💀,🎽,🎾,🎿,🏀,🏁,🏂,🏃,🏄,🏆,🏈,🏊,⚽,⚾,💄,💅,💆,💇,💈,💉,💊,🃏,🎠,🎡,🎢,🎣,🎤,🎥,🎦,🎧,🎨,🎩,🎪,🎫,🎬,🎭,🎮,🎯,🎰,🎱,🎲,🎳,🎴,🀄,🎵,🎶,🎷,🎸,🎹,🎺,🎻,🎼,📷,📹,📺,📻,📼,♠,♣,♥,♦";
            string[] arr = mms.Split(',');

            DataRow[] dataRow;
            foreach (var s in arr)
            {
                dataRow = Constants.EMOJITABLE.Select("blackimage = '" + s + "'");
                if (dataRow.Count() > 0)
                {
                    string colorimage = dataRow[0]["colorimage"].ToString();
                    string blackimage = dataRow[0]["blackimage"].ToString();
                    if (blackimage.Equals(s))
                    {
                        NATURE.Add(colorimage);
                    }
                }
            }
        }

        /// <summary>
        /// Same lookup, filling PEOPLE for EmojisListView1. Some tokens appear twice in this
        /// string, and each occurrence that matches adds its colorimage again, so the list can hold
        /// the same item more than once.
        /// </summary>
        private void LoadListsPeople()
        {
            string mms = "😃,😊,😞,😉,😁,😂,😄,😅,😆,😇,😈,😋,😌,😍,😎,😏,😐,😒,😓,😔,😖,😘,😚,😜,😝,😠,😡,😢,😣,😤,😥,😨,😩,😪,😫,😭,😰,😱,😲,😳,😵,😶,😷,☺,☹,👀,👂,👃,👄,👅,👆,👇,👈,👉,👊,👋,👌,👍,👎,👏,👐,🙈,🙉,🙊,🙅,🙆,🙇,🙋,🙌,🙍,🙎,🙏,☝,✊,✋,✌,❤,💓,💔,💕,💖,💗,💘,💙,💚,💛,💜,💝,💞,💟,💖,💗,💘,👤,👦,👧,👨,👩,👪,👫,👮,👯,👰,👱,👲,👳,👴,👵,👶,👷,💁,💂,💃";
            string[] arr = mms.Split(',');

            DataRow[] dataRow;
            foreach (var s in arr)
            {
                dataRow = Constants.EMOJITABLE.Select("blackimage = '" + s + "'");
                if (dataRow.Count() > 0)
                {
                    string colorimage = dataRow[0]["colorimage"].ToString();
                    string blackimage = dataRow[0]["blackimage"].ToString();
                    if (blackimage.Equals(s))
                    {
                        PEOPLE.Add(colorimage);
                    }
                }
            }
        }
        /// <summary>
        /// Binds each ListView directly to the list object that the LoadLists methods fill. Dispose
        /// later sets these sources back to null.
        /// </summary>
        private void CreateEmojiPanel()
        {
            EmojisListView1.ItemsSource = PEOPLE;
            EmojisListView2.ItemsSource = NATURE;
            EmojisListView3.ItemsSource = FOOD;
            EmojisListView4.ItemsSource = PLACES;
            EmojisListView5.ItemsSource = SYMBOLS;
            EmojisListView6.ItemsSource = OBJECTS;
        }
        #endregion

        #region GIF Methods
        /// <summary>
        /// All paging is done by gifHelpr. An exception there, including the one from a null helper
        /// after Dispose, is only logged.
        /// </summary>
        private void Previous_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                gifHelpr.Previous();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("EmojiBoard_GIF.cs Previous_MouseLeftButtonDown :: " + ex.Message, LoggingLevel.Fatal);
            }
        }

        /// <summary>
        /// This method to handle Next button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Next_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Same as Previous, moving forward through gifHelpr.
            try
            {
                gifHelpr.Next();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("EmojiBoard_GIF.cs Next_MouseLeftButtonDown :: " + ex.Message, LoggingLevel.Fatal);
            }
        }
        #endregion

        #region Search Methods
        /// <summary>
        /// This method to hide search box and change to normal mode
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void imgCloseSearch_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Returns the search area to its idle state: collapses the input panel, shows the
            // search label, empties the box and calls the helper's ChangeToNormalMode. The emoji
            // tab, Popup_Closed and LostFocus handlers call it with null arguments.
            try
            {
                stcSearchBox.Visibility = Visibility.Collapsed;
                txtSearch.Visibility = Visibility.Visible;
                txtboxSearch.Text = string.Empty;
                gifHelpr.ChangeToNormalMode();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("EmojiBoard_GIF.cs imgCloseSearch_MouseLeftButtonDown :: " + ex.Message, LoggingLevel.Fatal);
            }
        }

        /// <summary>
        /// This method to Show search box
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Shows the search input in place of the label and moves keyboard focus into it, so
            // typing and Return go straight to txtboxSearch_PreviewKeyDown.
            try
            {
                stcSearchBox.Visibility = Visibility.Visible;
                txtSearch.Visibility = Visibility.Collapsed;
                txtboxSearch.Focus();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("EmojiBoard_GIF.cs Image_MouseLeftButtonDown :: " + ex.Message, LoggingLevel.Fatal);
            }
        }

        private void Popup_Closed(object sender, EventArgs e)
        {
            // Each time the popup closes, the search is reset the same way as by the close-search
            // image.
            imgCloseSearch_MouseLeftButtonDown(null, null);
        }

        private void txtboxSearch_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                string searchText = txtboxSearch.Text;
                // Only Return starts a search, and only when no search is flagged as running. The
                // key is never marked handled, so every key still reaches the text box.
                if (e.Key == System.Windows.Input.Key.Return && !searchProcessStarted)
                {
                    StartSearch(searchText);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("EmojiBoard_GIF.cs txtboxSearch_PreviewKeyDown :: " + ex.Message, LoggingLevel.Fatal);
            }
        }

        /// <summary>
        /// This method will fire when the search timer ticks
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void searchTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // Skips the tick while a search is flagged as running. Otherwise it searches with
                // whatever text the box holds at that moment.
                if (!searchProcessStarted)
                {
                    string searchText = txtboxSearch.Text;
                    StartSearch(searchText);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("EmojiBoard_GIF.cs searchTimer_Tick :: " + ex.Message, LoggingLevel.Fatal);
            }
        }

        /// <summary>
        /// This method to start search in background thread while running UI in loader mode
        /// </summary>
        /// <param name="strSearchText"></param>
        private void StartSearch(string strSearchText)
        {
            try
            {
                // Empty or whitespace-only text starts nothing and does not block the UI. Example:
                // "  cat " passes this check and is searched as given, untrimmed.
                if (strSearchText.Trim() != string.Empty)
                {
                    // Blocking happens on the UI thread before the task is queued, so the loading
                    // state is shown before any result can arrive.
                    BlockSearchUI();
                    // The search runs on a thread-pool thread. The catch below sees only failures
                    // in blocking and queuing; an exception inside the task body stays with the
                    // task.
                    Task.Run(() =>
                    {
                        gifHelpr.Search(strSearchText, true);
                    });
                }
            }
            catch (Exception ex)
            {
                // Undoes BlockSearchUI when starting the search fails, so the close control and
                // footer are not left hidden or disabled.
                UnblockSearchUI();
                Helper.WriteToLogFile("EmojiBoard_GIF.cs StartSearch :: " + ex.Message, LoggingLevel.Fatal);
            }
        }

        /// <summary>
        /// This method to block search UI while updating UI from background thread
        /// </summary>
        internal void BlockSearchUI()
        {
            try
            {
                // Stopping the timer first keeps its Tick from starting a second search while this
                // one runs.
                if (searchTimer != null && searchTimer.IsEnabled)
                {
                    searchTimer.Stop();
                    searchTimer.IsEnabled = false;
                }
                // Hides the close-search control, shows the progress bar and disables the footer.
                // UnblockSearchUI reverses all three.
                gridCloseSearch.Visibility = System.Windows.Visibility.Collapsed;
                SearchProgressBar.Visibility = System.Windows.Visibility.Visible;
                gridFotter.IsEnabled = false;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("EmojiBoard_GIF.cs BlockSearchUI :: " + ex.Message, LoggingLevel.Fatal);
            }
        }

        /// <summary>
        /// This method to unblock search UI after completion of background task
        /// </summary>
        internal void UnblockSearchUI()
        {
            try
            {

                gridCloseSearch.Visibility = System.Windows.Visibility.Visible;
                SearchProgressBar.Visibility = System.Windows.Visibility.Collapsed;
                gridFotter.IsEnabled = true;
                // Clearing the flag lets Return and the timer start searches again.
                searchProcessStarted = false;
                if (searchTimer != null && searchTimer.IsEnabled)
                {
                    searchTimer.Stop();
                    searchTimer.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("EmojiBoard_GIF.cs BlockSearchUI :: " + ex.Message, LoggingLevel.Fatal);
            }
        }

        /// <summary>
        /// This method to close search box UI and Ticon when text box empty and it clicked somewhere else
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtboxSearch_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Closes the search only when the box is empty or whitespace, so a typed query
                // keeps the search panel open when focus moves away.
                if (txtboxSearch.Text.Trim() == string.Empty)
                {
                    imgCloseSearch_MouseLeftButtonDown(null,null);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("EmojiBoard_GIF.cs txtboxSearch_LostFocus :: " + ex.Message, LoggingLevel.Fatal);
            }
        }
        #endregion

        #region Select Gif
        /// <summary>
        /// Switches to full preview for the clicked GIF thumbnail: the header, emoji and GIF grids
        /// are hidden, and the send bar and preview are shown. The Tag must hold a string for
        /// gifHelpr.GetPreviewURL; any other Tag fails the cast and is logged after the grids have
        /// already switched.
        /// </summary>
        private void SelectGif(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var gifImg = sender as Image;
                if (gifImg != null)
                {
                    gridEmojiGifHeader.Visibility = Visibility.Collapsed;
                    gridEmoji.Visibility = Visibility.Collapsed;
                    gridGif.Visibility = Visibility.Collapsed;
                    gridSend.Visibility = Visibility.Visible;
                    gridFullViewGif.Visibility = Visibility.Visible;
                    previewURL = gifHelpr.GetPreviewURL((String)gifImg.Tag);
                    // Removing the handler before adding it keeps a single subscription however
                    // many GIFs are opened, so one download does not update the preview twice.
                    GifDownloader.GifDownloaded -= GifDownloader_GifDownloaded;
                    GifDownloader.GifDownloaded += GifDownloader_GifDownloaded;
                    // Requests a single-URL download. GifDownloader reports the finished row
                    // through GifDownloaded.
                    GifDownloader.DownloadGif(new List<string>() { previewURL });
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("EmojiBoard_GIF.cs SelectGif :: " + ex.Message, LoggingLevel.Fatal);
            }
        }
        #region Downloader Methods
        private void GifDownloader_GifDownloaded(DataRow row)
        {
            try
            {
                // The event may arrive on another thread. BeginInvoke queues UpdateGifThumb on the
                // popup's dispatcher so it can touch the media element, and the raising thread
                // does not wait.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    UpdateGifThumb(row);
                }));
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("EmojiBoard_GIF.cs GifDownloader_GifDownloaded :: " + ex.Message, LoggingLevel.Fatal);
            }
        }

        private void UpdateGifThumb(DataRow row)
        {
            try
            {
                // If the user has already gone back through imgBack, the row is ignored and the
                // handler stays attached until a later preview or Dispose removes it.
                if (gridFullViewGif.Visibility == Visibility.Visible)
                {
                    // giflocal must hold an absolute path or URI, because new Uri throws on a
                    // relative string. The exception is logged and nothing is shown.
                    var gifurl = row["giflocal"].ToString();
                    imgFullPreview.Source = new Uri(gifurl);
                    imgFullPreview.Play();
                    // Once detached, later downloaded rows no longer reach the preview until
                    // SelectGif subscribes again.
                    GifDownloader.GifDownloaded -= GifDownloader_GifDownloaded;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("EmojiBoard_GIF.cs UpdateGifThumb :: " + ex.Message, LoggingLevel.Fatal);
            }
        }
        #endregion
        #endregion

        #region GIF Full Preview Events
        /// <summary>
        /// This method to play gif infinetly
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void imgFullPreview_MediaEnded(object sender, RoutedEventArgs e)
        {
            try
            {
                // When playback ends, seeking back to just after the start makes the preview loop
                // for as long as it stays loaded.
                imgFullPreview.Position = System.TimeSpan.FromMilliseconds(1);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("EmojiBoard_GIF.cs imgFullPreview_MediaEnded :: " + ex.Message, LoggingLevel.Fatal);
            }
        }

        /// <summary>
        /// Leaves full preview: shows the header, gridEmoji and gridGif, hides the send bar and
        /// preview, and clears the source so the media is released. btnSend_Click also calls it
        /// before closing the popup.
        /// </summary>
        internal void imgBack_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                gridEmojiGifHeader.Visibility = Visibility.Visible;
                gridEmoji.Visibility = Visibility.Visible;
                gridGif.Visibility = Visibility.Visible;
                gridSend.Visibility = Visibility.Collapsed;
                gridFullViewGif.Visibility = Visibility.Collapsed;
                imgFullPreview.Source = null;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("EmojiBoard_GIF.cs imgBack_MouseLeftButtonDown :: " + ex.Message, LoggingLevel.Fatal);
            }
        }

       

        private void btnSend_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // With no GifSelectedEvent listener the click does nothing: the preview stays up
                // and no analytics event is logged.
                if (GifSelectedEvent != null)
                {
                    GifSelectedEvent(previewURL);
                    // The URL is reported first, then the view is reset and the popup closed.
                    // Last, GoogleAnalyticsLogger logs an event with the values Message and GIF.
                    imgBack_MouseLeftButtonDown(null, null);
                    imgClose_MouseLeftButtonDown(null, null);
                    GoogleAnalyticsLogger.LogEvent("Message", "GIF");
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("EmojiBoard_GIF.cs btnSend_Click :: " + ex.Message, LoggingLevel.Fatal);
            }
        }

        private void btnSend_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                // Hovering turns the send button's text black. btnSend_MouseLeave turns it back to
                // white.
                var btn = sender as Button;
                if (btn != null)
                {
                    btn.Foreground = Brushes.Black;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("EmojiBoard_GIF.cs btnSend_MouseEnter :: " + ex.Message, LoggingLevel.Fatal);
            }
        }

        private void btnSend_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                var btn = sender as Button;
                if (btn != null)
                {
                    btn.Foreground = Brushes.White;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("EmojiBoard_GIF.cs btnSend_MouseLeave :: " + ex.Message, LoggingLevel.Fatal);
            }
        }
        #endregion

        #region Objects Disposal Method
        /// <summary>
        /// Detaches from GifDownloader so its event no longer points at this popup. It also unbinds
        /// the six lists and header images, and has the helper clear its GIF UI before the field is
        /// dropped. After this, handlers that use gifHelpr throw NullReferenceException, which
        /// their catch blocks log.
        /// </summary>
        public void Dispose()
        {
            try
            {
                //Remove event
                GifDownloader.GifDownloaded -= GifDownloader_GifDownloaded;
                EmojisListView1.ItemsSource = null;
                EmojisListView2.ItemsSource = null;
                EmojisListView3.ItemsSource = null;
                EmojisListView4.ItemsSource = null;
                EmojisListView5.ItemsSource = null;
                EmojisListView6.ItemsSource = null;

                img1.Source = null;
                img2.Source = null;
                img3.Source = null;
                img4.Source = null;
                img5.Source = null;
                img6.Source = null;
                // ClearAllGifUI must run before the field is set to null. In the other order the
                // call would throw, be logged, and leave the helper's UI uncleared.
                gifHelpr.ClearAllGifUI();
                gifHelpr = null;

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("EmojiBoard_GIF.cs Dispose :: " + ex.Message, LoggingLevel.Fatal);
            }
        }
        #endregion
    }
}
