/*
 * Pulls GIF listings from the Tenor v1 API, either trending or by search text, into two DataTables
 * and shows them twelve at a time in the fixed image slots of an EmojiBoard_GIF control. Trending
 * rows collect in FullGifData and search rows in SearchGifData, and CurrentMode decides which
 * table paging, display and preview lookup read. Each response's next token is kept in nextTokan
 * and sent as pos on the following request. A displayed trending page therefore starts one more
 * background fetch, and a displayed search page triggers one more search without UI. Work that
 * touches controls is posted to the MainFrame.Current task scheduler, while trending requests run
 * through Task.Run.
 */
using SeldaTra;
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using WpfAnimatedGif;

namespace DorteVan
{
    /// <summary>
    /// Holds the fetched rows and the paging window for one GIF board; all control access goes
    /// through the board passed to the constructor.
    /// </summary>
    public class GifHelper
    {
        /// <summary>
        /// The board whose twelve gif/gif_thumb slots, stcNext/stcPrevious panels and search flag
        /// this class drives.
        /// </summary>
        private EmojiBoard_GIF emojiBoard_GIF;
        /// <summary>
        /// Set before a trending fetch is queued and cleared once its response or failure comes
        /// back, so GetGifFromServer drops calls made while a fetch is pending; it is written on a
        /// thread-pool thread and read by callers on other threads.
        /// </summary>
        private volatile bool AlreadyGettingData;
        /// <summary>
        /// Trending rows accumulated across fetches; rows are only appended here and never cleared.
        /// </summary>
        private DataTable FullGifData;
        /// <summary>
        /// Rows for the current search; emptied when Search starts a new search with ShowUI true.
        /// </summary>
        private DataTable SearchGifData;

        /// <summary>
        /// Paging token from the last response, shared by trending and search requests; reset to
        /// empty as soon as it is appended to a URL.
        /// </summary>
        private string nextTokan = string.Empty;
        /// <summary>
        /// One-based page number; in Search mode Previous recomputes the window from it.
        /// </summary>
        private int pagination = 1;
        /// <summary>
        /// Index of the first row shown, inclusive.
        /// </summary>
        private int startGifpagination = 0;
        /// <summary>
        /// Index one past the last row shown; start 0 and end 12 put rows 0 to 11 into slots 1 to
        /// 12.
        /// </summary>
        private int endGifPagination = 12;
        private Mode CurrentMode = Mode.Normal;

        /// <summary>
        /// Selects which table and paging rules apply; Recent has no branch in Next, Previous or
        /// GetPreviewURL, so those do nothing or return an empty string in it.
        /// </summary>
        private enum Mode
        {
            Normal,
            Recent,
            Search
        };

        /// <summary>
        /// Last search text, reused when Search calls itself to fetch the following batch.
        /// </summary>
        private string searchString = string.Empty;

        /// <summary>
        /// Sent as the key query parameter on every Tenor request.
        /// </summary>
        private string APIKEY = "YOUR_TENOR_API_KEY";

        /// <summary>
        /// Builds the empty tables and starts the first trending fetch in the background; the
        /// constructor returns before any data arrives.
        /// </summary>
        public GifHelper(EmojiBoard_GIF emojiBoard_GIF)
        {
            try
            {
                this.emojiBoard_GIF = emojiBoard_GIF;
                // The tables must exist before GetGifFromServer, because the posted AddDatatoTable
                // appends to FullGifData.
                InitTable();
                GetGifFromServer();
                CurrentMode = Mode.Normal;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GifHelper.cs bedEmoji_MouseLeftButtonDown :: " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Gives both tables the same four string columns, the result id and the nanogif, tinygif
        /// and gif URLs, each defaulting to an empty string.
        /// </summary>
        private void InitTable()
        {
            try
            {
                FullGifData = new DataTable();
                AddColumnsToDT("id", FullGifData, "");
                AddColumnsToDT("nanogif", FullGifData, "");
                AddColumnsToDT("tinygif", FullGifData, "");
                AddColumnsToDT("gif", FullGifData, "");

                SearchGifData = new DataTable();
                AddColumnsToDT("id", SearchGifData, "");
                AddColumnsToDT("nanogif", SearchGifData, "");
                AddColumnsToDT("tinygif", SearchGifData, "");
                AddColumnsToDT("gif", SearchGifData, "");
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GifHelper.cs InitTable :: " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Adds a string column with the given default unless a column of that name already exists,
        /// so repeated calls on one table leave it unchanged instead of throwing.
        /// </summary>
        public void AddColumnsToDT(string clmName, DataTable pdtDatatable, string defaultvalue = "")
        {
            if (!pdtDatatable.Columns.Contains(clmName))
            {
                DataColumn clmIndex = new DataColumn(clmName)
                {
                    DataType = typeof(System.String),
                    DefaultValue = defaultvalue
                };

                pdtDatatable.Columns.Add(clmIndex);
            }
        }

        /// <summary>
        /// Runs a Tenor search on the calling thread and hands the parsed result to AddDatatoTable.
        /// With ShowUI true it starts a fresh search at page 1; with ShowUI false it continues the
        /// same search from the stored token and only appends rows.
        /// </summary>
        internal void Search(string strSearchText, bool ShowUI = true)
        {
            try
            {
                if (ShowUI)
                {
                    // Reset before the token check below, so a new search never sends a pos left
                    // over from trending or an older search.
                    SearchGifData.Rows.Clear();
                    this.nextTokan = string.Empty;
                    this.pagination = 1;
                    startGifpagination = 0;
                    endGifPagination = 12;
                }

                this.searchString = strSearchText;
                this.CurrentMode = Mode.Search;
                // Marks the board busy; ReleaseSearchUI clears this on the failure paths, while on
                // success AddDatatoTable's finally only posts UnblockSearchUI.
                this.emojiBoard_GIF.searchProcessStarted = true;
                string strURL = "https://api.tenor.com/v1/search?key=" + APIKEY + "&limit=48&safesearch=strict&tag=" + Uri.EscapeDataString(strSearchText);

                // Only the follow-up call with ShowUI false reaches here with a token, since the
                // ShowUI branch above empties it.
                if (this.nextTokan != string.Empty)
                {
                    strURL = strURL + "&pos=" + this.nextTokan;
                    this.nextTokan = string.Empty;
                }

                FenroDorJsonConnector _MangoJsoConnector = new FenroDorJsonConnector(this.emojiBoard_GIF.mainFrameControl.CurrentSite.URL);
                string strdata = _MangoJsoConnector.Gettenor(strURL);
                DataSet Data = null;
                // A null body or a DataSet that cannot be built leaves Data null, which releases
                // the search UI instead of leaving it blocked.
                if (strdata != null)
                {
                    Data = FenroDorJsonConnector.GetDataSetFromJSON(strdata, "tenor");
                    if (Data != null)
                    {
                        AddDatatoTable(Data, ShowUI);
                    }
                }
                if (Data == null)
                {
                    ReleaseSearchUI();
                }
            }
            catch (Exception ex)
            {
                ReleaseSearchUI();
                Helper.WriteToLogFile("GifHelper.cs Search :: " + ex.Message, LoggingLevel.Error);
            }


        }



        /// <summary>
        /// Clears the busy flag and posts UnblockSearchUI onto the MainFrame.Current scheduler,
        /// since the caller may be on a background thread.
        /// </summary>
        private void ReleaseSearchUI()
        {
            this.emojiBoard_GIF.searchProcessStarted = false;
            Task.Factory.StartNew(() =>
            {
                emojiBoard_GIF.UnblockSearchUI();
            }, CancellationToken.None, TaskCreationOptions.None, MainFrame.Current);
        }

        /// <summary>
        /// Queues GetData on the thread pool unless a fetch is already pending; ShowUI is passed
        /// through and decides whether the results are shown or only stored.
        /// </summary>
        internal void GetGifFromServer(bool ShowUI = true)
        {
            try
            {
                if (!AlreadyGettingData)
                {
                    AlreadyGettingData = true;

                    // The guard flag is set before this task starts and cleared inside GetData, so
                    // two quick calls yield only one request.
                    Task.Run(() =>
                    {
                        GetData(ShowUI);
                    });
                }
            }
            catch (Exception ex)
            {
                AlreadyGettingData = false;
                Helper.WriteToLogFile("GifHelper.cs GetGifFromServer :: " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Requests up to 48 trending GIFs, continuing from the stored token if there is one, and
        /// posts the parsed DataSet to AddDatatoTable on the UI scheduler.
        /// </summary>
        private void GetData(bool ShowUI)
        {
            try
            {
                string strURL = "https://api.tenor.com/v1/trending?key=" + APIKEY + "&limit=48&safesearch=strict";

                if (this.nextTokan != string.Empty)
                {
                    strURL = strURL + "&pos=" + this.nextTokan;
                    this.nextTokan = string.Empty;
                }
                FenroDorJsonConnector _MangoJsoConnector = new FenroDorJsonConnector(this.emojiBoard_GIF.mainFrameControl.CurrentSite.URL);
                string strdata = _MangoJsoConnector.Gettenor(strURL);
                if (strdata != null)
                {
                    // Cleared before the rows are added so that AddDatatoTable's own
                    // GetGifFromServer(false) call is not dropped by the guard.
                    AlreadyGettingData = false;

                    DataSet Data = FenroDorJsonConnector.GetDataSetFromJSON(strdata, "tenor");
                    if (Data != null)
                    {
                        Task.Factory.StartNew(() =>
                        {
                            AddDatatoTable(Data, ShowUI);
                        }, CancellationToken.None, TaskCreationOptions.None, MainFrame.Current);
                    }
                }
                else
                {
                    AlreadyGettingData = false;
                }


            }
            catch (Exception ex)
            {
                AlreadyGettingData = false;
                Helper.WriteToLogFile("GifHelper.cs GetData :: " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Copies a parsed Tenor response into the table for the current mode, pairing row i of the
        /// results table with row i of the nanogif, tinygif and gif tables, and stores the
        /// response's next token. In Normal mode with ShowUI true it shows the current window and
        /// prefetches one more trending batch without UI. In Search mode with ShowUI true it clears
        /// the board, shows page 1 and fetches one more batch of the same search without UI.
        /// </summary>
        private void AddDatatoTable(DataSet Data, bool ShowUI)
        {
            try
            {
                if (this.CurrentMode == Mode.Normal)
                {
                    // Read before the loop so the follow-up fetch below continues where this
                    // response ended.
                    this.nextTokan = Data.Tables["tenor"].Rows[0]["next"].ToString();

                    DataTable dtdata = Data.Tables["results"];
                    DataTable dtdata2 = Data.Tables["nanogif"];
                    DataTable dtdata3 = Data.Tables["tinygif"];
                    DataTable dtdata5 = Data.Tables["gif"];

                    // Expects the media tables to have at least as many rows as results; a shorter
                    // one throws into the catch, which logs it and keeps the rows already added.
                    for (int i = 0; i < dtdata.Rows.Count; i++)
                    {
                        DataRow row = FullGifData.NewRow();
                        row["id"] = dtdata.Rows[i]["id"];
                        row["nanogif"] = dtdata2.Rows[i]["url"];
                        row["gif"] = dtdata5.Rows[i]["url"];
                        row["tinygif"] = dtdata3.Rows[i]["url"];

                        FullGifData.Rows.Add(row);
                    }

                    if (FullGifData != null)
                    {
                        if (ShowUI)
                        {
                            Task.Factory.StartNew(() =>
                            {
                                ShowEmojiOnUI(FullGifData);
                            }, CancellationToken.None, TaskCreationOptions.None, MainFrame.Current);

                            // This prefetch passes ShowUI false, so its response is appended
                            // without display and does not fetch again; with 48-row responses the
                            // board starts with up to 96 trending rows.
                            GetGifFromServer(false);
                        }
                    }
                }
                else
                {
                    // The column is checked because a response can omit it; if absent, nextTokan
                    // stays empty because Search emptied it before the request, which ends the
                    // chain below.
                    if (Data.Tables["tenor"].Columns.Contains("next"))
                    {
                        this.nextTokan = Data.Tables["tenor"].Rows[0]["next"].ToString();
                    }

                    DataTable dtdata = Data.Tables["results"];
                    DataTable dtdata2 = Data.Tables["nanogif"];
                    DataTable dtdata3 = Data.Tables["tinygif"];
                    DataTable dtdata5 = Data.Tables["gif"];

                    if (dtdata != null && dtdata2 != null && dtdata5 != null)
                    {
                        for (int i = 0; i < dtdata.Rows.Count; i++)
                        {
                            DataRow row = SearchGifData.NewRow();
                            row["id"] = dtdata.Rows[i]["id"];
                            row["nanogif"] = dtdata2.Rows[i]["url"];
                            row["gif"] = dtdata5.Rows[i]["url"];
                            row["tinygif"] = dtdata3.Rows[i]["url"];

                            SearchGifData.Rows.Add(row);
                        }

                        if (SearchGifData != null)
                        {
                            if (ShowUI)
                            {
                                // These three steps run together on the UI thread: clear all
                                // twelve slots, size the window to at most 12 rows, then draw it.
                                Task.Factory.StartNew(() =>
                                {
                                    ClearAllGifUI();
                                    CheckStartEndPagination(SearchGifData);
                                    ShowEmojiOnUI(SearchGifData);
                                }, CancellationToken.None, TaskCreationOptions.None, MainFrame.Current);

                                // An empty, null or "0" token stops here; any other value fetches
                                // one more batch of this search with ShowUI false, which only
                                // appends rows.
                                if (this.nextTokan != null && this.nextTokan != string.Empty && this.nextTokan != "0")
                                {
                                    this.Search(this.searchString, false);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Reached when the response has no results, nanogif or gif table, leaving
                        // the board blank.
                        ClearAllGifUI();
                    }
                }


            }
            catch (Exception ex)
            {
                AlreadyGettingData = false;
                Helper.WriteToLogFile("GifHelper.cs AddDatatoTable :: " + ex.Message, LoggingLevel.Error);

            }
            finally
            {
                // Runs after every Search-mode call, on success or after a caught exception, so
                // the search UI is unblocked even when parsing throws.
                if (this.CurrentMode == Mode.Search)
                {
                    Task.Factory.StartNew(() =>
                    {
                        emojiBoard_GIF.UnblockSearchUI();
                    }, CancellationToken.None, TaskCreationOptions.None, MainFrame.Current);
                }
            }
        }

        /// <summary>
        /// Sizes the first search page: more than 12 rows gives end 12 and a visible Next panel,
        /// otherwise end equals the row count (7 rows give end 7) and Next is hidden. It leaves
        /// startGifpagination alone, relying on Search having reset it to 0.
        /// </summary>
        private void CheckStartEndPagination(DataTable SearchGifData)
        {
            try
            {
                if (SearchGifData.Rows.Count > 12)
                {
                    endGifPagination = 12;
                    emojiBoard_GIF.stcNext.Visibility = Visibility.Visible;
                }
                else
                {
                    endGifPagination = SearchGifData.Rows.Count;
                    emojiBoard_GIF.stcNext.Visibility = Visibility.Hidden;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GifHelper.cs CheckStartEndPagination :: " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Empties all twelve slots: clears each Source, hides each thumb and clears the animated
        /// source set through ImageBehavior.
        /// </summary>
        public void ClearAllGifUI()
        {
            try
            {
                emojiBoard_GIF.gif1.Source = null;
                emojiBoard_GIF.gif2.Source = null;
                emojiBoard_GIF.gif3.Source = null;
                emojiBoard_GIF.gif4.Source = null;
                emojiBoard_GIF.gif5.Source = null;
                emojiBoard_GIF.gif6.Source = null;
                emojiBoard_GIF.gif7.Source = null;
                emojiBoard_GIF.gif8.Source = null;
                emojiBoard_GIF.gif9.Source = null;
                emojiBoard_GIF.gif10.Source = null;
                emojiBoard_GIF.gif11.Source = null;
                emojiBoard_GIF.gif12.Source = null;

                emojiBoard_GIF.gif1_thumb.Visibility = Visibility.Hidden;
                emojiBoard_GIF.gif2_thumb.Visibility = Visibility.Hidden;
                emojiBoard_GIF.gif3_thumb.Visibility = Visibility.Hidden;
                emojiBoard_GIF.gif4_thumb.Visibility = Visibility.Hidden;
                emojiBoard_GIF.gif5_thumb.Visibility = Visibility.Hidden;
                emojiBoard_GIF.gif6_thumb.Visibility = Visibility.Hidden;
                emojiBoard_GIF.gif7_thumb.Visibility = Visibility.Hidden;
                emojiBoard_GIF.gif8_thumb.Visibility = Visibility.Hidden;
                emojiBoard_GIF.gif9_thumb.Visibility = Visibility.Hidden;
                emojiBoard_GIF.gif10_thumb.Visibility = Visibility.Hidden;
                emojiBoard_GIF.gif11_thumb.Visibility = Visibility.Hidden;
                emojiBoard_GIF.gif12_thumb.Visibility = Visibility.Hidden;

                ImageBehavior.SetAnimatedSource(emojiBoard_GIF.gif1, null);
                ImageBehavior.SetAnimatedSource(emojiBoard_GIF.gif2, null);
                ImageBehavior.SetAnimatedSource(emojiBoard_GIF.gif3, null);
                ImageBehavior.SetAnimatedSource(emojiBoard_GIF.gif4, null);
                ImageBehavior.SetAnimatedSource(emojiBoard_GIF.gif5, null);
                ImageBehavior.SetAnimatedSource(emojiBoard_GIF.gif6, null);
                ImageBehavior.SetAnimatedSource(emojiBoard_GIF.gif7, null);
                ImageBehavior.SetAnimatedSource(emojiBoard_GIF.gif8, null);
                ImageBehavior.SetAnimatedSource(emojiBoard_GIF.gif9, null);
                ImageBehavior.SetAnimatedSource(emojiBoard_GIF.gif10, null);
                ImageBehavior.SetAnimatedSource(emojiBoard_GIF.gif11, null);
                ImageBehavior.SetAnimatedSource(emojiBoard_GIF.gif12, null);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GifHelper.cs ClearAllGifUI :: " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Loads the nanogif URL of each row in the window into slots numbered from 1, so start 12
        /// and end 24 put rows 12 to 23 into slots 1 to 12, then sets Previous and Next for the
        /// current mode. Slots past the window keep whatever they showed; the Search-mode callers
        /// clear the board first.
        /// </summary>
        private void ShowEmojiOnUI(DataTable table)
        {
            try
            {
                int gifPlaceholder = 0;

                for (int i = startGifpagination; i < endGifPagination; i++)
                {
                    gifPlaceholder++;

                    // An end index beyond the row count throws here; the catch logs it and slots
                    // already filled stay as they are.
                    BitmapFrame bitmapimage = BitmapFrame.Create(new Uri(table.Rows[i]["nanogif"].ToString()), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);

                    SetGifToImage(bitmapimage, gifPlaceholder, table.Rows[i]["id"].ToString());
                }

                if (this.CurrentMode == Mode.Normal)
                {
                    // Previous is only ever hidden here; Next is what makes it visible again.
                    if (startGifpagination == 0)
                    {
                        emojiBoard_GIF.stcPrevious.Visibility = Visibility.Hidden;
                    }

                    // Exact equality: Next is hidden only when the window ends precisely at the
                    // last row.
                    if (endGifPagination == FullGifData.Rows.Count)
                    {
                        emojiBoard_GIF.stcNext.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        emojiBoard_GIF.stcNext.Visibility = Visibility.Visible;
                    }
                }
                else if (this.CurrentMode == Mode.Search)
                {
                    if (startGifpagination == 0)
                    {
                        emojiBoard_GIF.stcPrevious.Visibility = Visibility.Hidden;
                    }

                    if (endGifPagination == SearchGifData.Rows.Count)
                    {
                        emojiBoard_GIF.stcNext.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        emojiBoard_GIF.stcNext.Visibility = Visibility.Visible;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GifHelper.cs ShoeEmojiOnUI :: " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Puts one frame into slot 1 to 12: shows that slot's thumb, stores the row's id in the
        /// image's Tag (GetPreviewURL matches rows on this id) and sets the animated source. Any
        /// other slot number does nothing.
        /// </summary>
        private void SetGifToImage(BitmapFrame image, int gifPlaceholder, string id)
        {
            try
            {
                switch (gifPlaceholder)
                {
                    case 1:
                        emojiBoard_GIF.gif1_thumb.Visibility = Visibility.Visible;
                        emojiBoard_GIF.gif1.Tag = id;
                        ImageBehavior.SetAnimatedSource(emojiBoard_GIF.gif1, image);
                        break;
                    case 2:
                        emojiBoard_GIF.gif2_thumb.Visibility = Visibility.Visible;
                        emojiBoard_GIF.gif2.Tag = id;
                        ImageBehavior.SetAnimatedSource(emojiBoard_GIF.gif2, image);
                        break;
                    case 3:
                        emojiBoard_GIF.gif3_thumb.Visibility = Visibility.Visible;
                        emojiBoard_GIF.gif3.Tag = id;
                        ImageBehavior.SetAnimatedSource(emojiBoard_GIF.gif3, image);
                        break;
                    case 4:
                        emojiBoard_GIF.gif4_thumb.Visibility = Visibility.Visible;
                        emojiBoard_GIF.gif4.Tag = id;
                        ImageBehavior.SetAnimatedSource(emojiBoard_GIF.gif4, image);
                        break;
                    case 5:
                        emojiBoard_GIF.gif5_thumb.Visibility = Visibility.Visible;
                        emojiBoard_GIF.gif5.Tag = id;
                        ImageBehavior.SetAnimatedSource(emojiBoard_GIF.gif5, image);
                        break;
                    case 6:
                        emojiBoard_GIF.gif6_thumb.Visibility = Visibility.Visible;
                        emojiBoard_GIF.gif6.Tag = id;
                        ImageBehavior.SetAnimatedSource(emojiBoard_GIF.gif6, image);
                        break;
                    case 7:
                        emojiBoard_GIF.gif7_thumb.Visibility = Visibility.Visible;
                        emojiBoard_GIF.gif7.Tag = id;
                        ImageBehavior.SetAnimatedSource(emojiBoard_GIF.gif7, image);
                        break;
                    case 8:
                        emojiBoard_GIF.gif8_thumb.Visibility = Visibility.Visible;
                        emojiBoard_GIF.gif8.Tag = id;
                        ImageBehavior.SetAnimatedSource(emojiBoard_GIF.gif8, image);
                        break;
                    case 9:
                        emojiBoard_GIF.gif9_thumb.Visibility = Visibility.Visible;
                        emojiBoard_GIF.gif9.Tag = id;
                        ImageBehavior.SetAnimatedSource(emojiBoard_GIF.gif9, image);
                        break;
                    case 10:
                        emojiBoard_GIF.gif10_thumb.Visibility = Visibility.Visible;
                        emojiBoard_GIF.gif10.Tag = id;
                        ImageBehavior.SetAnimatedSource(emojiBoard_GIF.gif10, image);
                        break;
                    case 11:
                        emojiBoard_GIF.gif11_thumb.Visibility = Visibility.Visible;
                        emojiBoard_GIF.gif11.Tag = id;
                        ImageBehavior.SetAnimatedSource(emojiBoard_GIF.gif11, image);
                        break;
                    case 12:
                        emojiBoard_GIF.gif12_thumb.Visibility = Visibility.Visible;
                        emojiBoard_GIF.gif12.Tag = id;
                        ImageBehavior.SetAnimatedSource(emojiBoard_GIF.gif12, image);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GifHelper.cs SetGifToImage :: " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Moves the window back one page if it is not already at the start, then shows Next in
        /// either case.
        /// </summary>
        internal void Previous()
        {
            try
            {
                if (this.CurrentMode == Mode.Normal)
                {
                    if (startGifpagination > 0)
                    {
                        this.pagination--;
                        // Normal windows are always 12 rows wide, so both bounds shift by 12.
                        startGifpagination = startGifpagination - 12;
                        endGifPagination = endGifPagination - 12;

                        ShowEmojiOnUI(FullGifData);
                    }
                    emojiBoard_GIF.stcNext.Visibility = Visibility.Visible;
                }
                else if (this.CurrentMode == Mode.Search)
                {
                    if (startGifpagination > 0)
                    {
                        ClearAllGifUI();
                        pagination--;
                        // Recomputed from the page number rather than shifted, because the last
                        // search page can be narrower: going back from page 3 with 30 rows (start
                        // 24, end 30) gives start 12 and end 24, where shifting would give 12 to
                        // 18.
                        startGifpagination = (pagination * 12) - 12;
                        endGifPagination = (pagination * 12);

                        ShowEmojiOnUI(SearchGifData);
                    }
                    emojiBoard_GIF.stcNext.Visibility = Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GifHelper.cs Previous :: " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Advances the window one page when there is one and shows Previous; Normal mode also
        /// prefetches trending rows when two pages remain, and Search mode clamps the window to the
        /// rows present.
        /// </summary>
        internal void Next()
        {
            try
            {
                if (this.CurrentMode == Mode.Normal)
                {
                    if (endGifPagination != FullGifData.Rows.Count)
                    {
                        pagination++;
                        startGifpagination = startGifpagination + 12;
                        endGifPagination = endGifPagination + 12;

                        ShowEmojiOnUI(FullGifData);

                        emojiBoard_GIF.stcPrevious.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        emojiBoard_GIF.stcNext.Visibility = Visibility.Hidden;
                    }

                    // Checked after the move: with 96 rows, stepping to end 72 leaves exactly 24
                    // rows (two pages) and starts a background fetch whose rows are appended
                    // without display.
                    if (endGifPagination == FullGifData.Rows.Count - 24)
                    {
                        GetGifFromServer(false);
                    }
                }
                else if (this.CurrentMode == Mode.Search)
                {
                    ClearAllGifUI();

                    pagination++;
                    startGifpagination = startGifpagination + 12;
                    // With 30 rows, page 2 (start 12) gets end 24 and Next stays visible; page 3
                    // (start 24) fails 30 > 36, so end becomes 30 and Next is hidden.
                    if (SearchGifData.Rows.Count > startGifpagination + 12)
                    {
                        endGifPagination = endGifPagination + 12;
                        emojiBoard_GIF.stcNext.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        endGifPagination = SearchGifData.Rows.Count;
                        emojiBoard_GIF.stcNext.Visibility = Visibility.Hidden;
                    }

                    ShowEmojiOnUI(SearchGifData);

                    emojiBoard_GIF.stcPrevious.Visibility = Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GifHelper.cs Next :: " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Switches back to trending: with rows already loaded it returns to the first page,
        /// otherwise it starts a fetch whose result is shown when it arrives.
        /// </summary>
        internal void ChangeToNormalMode()
        {
            try
            {
                this.CurrentMode = Mode.Normal;

                if (FullGifData != null && FullGifData.Rows.Count > 0)
                {
                    pagination = 1;
                    startGifpagination = 0;
                    endGifPagination = 12;

                    ShowEmojiOnUI(FullGifData);
                }
                else
                {
                    GetGifFromServer();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GifHelper.cs ChangeToNormalMode :: " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Returns the full-size gif URL of the row whose id equals the tag, searching the current
        /// mode's table; with no match dr[0] throws, which is logged, and the empty string is
        /// returned.
        /// </summary>
        internal string GetPreviewURL(string tag)
        {
            string imageURL = string.Empty;
            try
            {
                // Single quotes are doubled because the tag is placed inside a quoted
                // DataTable.Select string literal.
                string safeTag = (tag ?? string.Empty).Replace("'", "''");

                if (this.CurrentMode == Mode.Normal)
                {
                    DataRow[] dr = FullGifData.Select("[id]='" + safeTag + "'");
                    imageURL = dr[0]["gif"].ToString();
                }
                else if (this.CurrentMode == Mode.Search)
                {
                    DataRow[] dr = SearchGifData.Select("[id]='" + safeTag + "'");
                    imageURL = dr[0]["gif"].ToString();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GifHelper.cs GetPreviewURL :: " + ex.Message, LoggingLevel.Error);
            }
            return imageURL;
        }
    }
}
