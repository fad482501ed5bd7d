/*
 * Shows a topmost reminder popup window and stacks it with other open reminders. The window is
 * built either from a plain note or from a source record whose type picks the icon. All windows
 * work from one List<Reminder>, and each holds its index in Position. On load or resize they are
 * placed upward from the bottom-right of the work area, starting a new column to the left when the
 * top is reached. Clicking the body opens the link; dismissing closes the window and asks
 * ReminderHelper to reset positions. Snoozing calls the server on a background thread, shows the
 * reply, then closes after five seconds.
 */
using SeldaTra;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for Reminder.xaml
    /// </summary>
    public partial class Reminder : System.Windows.Window
    {
        /// <summary>
        /// Reminder list given by the caller; positioning reads neighbouring windows from it by
        /// index, so Position has to stay in step with this list's order.
        /// </summary>
        List<Reminder> list;
        /// <summary>
        /// Index of this window in list; set to list.Count at construction and rewritten by
        /// RetPostion when windows are restacked.
        /// </summary>
        public int Position;
        ReminderHelper reminderHelper;
        private string short_note;
        private string color;
        private string source_text;
        private string link;
        private string source;
        private string id;
        /// <summary>
        /// Filled only by CheckDefault for PAGE reminders; CheckDefault_Request uses both to decide
        /// whether to send a site_page dismiss request.
        /// </summary>
        private string source_id;
        private bool is_Default;
        
        /// <summary>
        /// Builds a plain-note reminder: the note goes into sourceText, shortNote is collapsed and
        /// the generic reminder icon is used. Any exception, such as a color string BrushConverter
        /// cannot parse, is logged and the rest of the constructor is skipped, so the window is not
        /// shown.
        /// </summary>
        public Reminder(ReminderHelper reminderHelper,List<Reminder> list, string short_note, string color,string id)
        {
            try
            {
                InitializeComponent();

                this.reminderHelper = reminderHelper;
                this.list = list;
                this.short_note = short_note;
                this.color = color;
                this.id = id;

                // BrushConverter accepts named colors or hex strings like "#FF8800"; the one brush
                // colors both the border and the snooze button.
                System.Windows.Media.BrushConverter converter = new System.Windows.Media.BrushConverter();
                System.Windows.Media.Brush brush = (System.Windows.Media.Brush)converter.ConvertFromString(color);
                SetColor(brush);

                img.Cursor = Cursors.Arrow;
                sourceText.Cursor = Cursors.Arrow;
                shortNote.Cursor = Cursors.Arrow;
                grid.Cursor = Cursors.Arrow;
                // The index this window takes if appended at the end of list; read later by
                // Dismiss_Click and Window_SizeChanged.
                Position = list.Count;
                sourceText.Text = short_note;
                shortNote.Visibility = System.Windows.Visibility.Collapsed;
                img.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/Reminder/reminder2x.png"));
                this.Topmost = true;
                this.Show();
                // Runs after Show, so the sound starts once the window is on screen.
                CheckSound();
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("Reminder.Reminder():- " + ex.Message.ToString(), LoggingLevel.Exception, null, true);
            }
        }

        /// <summary>
        /// Plays the reminder sound through the main frame only when the user config enables it,
        /// reloading the notification sound files before toggling playback of "Reminder".
        /// </summary>
        private void CheckSound()
        {
            try
            {
                bool is_Enable = DocUserConfig.document.Reminder_Enable_Sound;
                int sound = DocUserConfig.document.Reminder_Sound;

                if (is_Enable)
                {
                    reminderHelper.mainFrame.setReminderNotificationSoundFiles();
                    reminderHelper.mainFrame.TogglePlayback("Reminder");
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("Reminder.CheckSound():- " + ex.Message.ToString(), LoggingLevel.Exception, null, true);
            }
        }

        private void SetColor(Brush brush)
        {
            border.BorderBrush = brush;
            snooz.Background = brush;
        }

        /// <summary>
        /// Builds a reminder for a source record: source_text is the heading, short_note the
        /// secondary line, and source chooses the icon case-insensitively via ToUpper. An unlisted
        /// source keeps the inbox icon set just before the switch. The reminder table is read only
        /// for PAGE sources.
        /// </summary>
        public Reminder(ReminderHelper reminderHelper, List<Reminder> list, string source_text, string short_note, string color, string link,string source,string id, DataTable reminder)
        {
            try
            {
                InitializeComponent();

                this.reminderHelper = reminderHelper;
                this.list = list;
                this.source_text = source_text;
                this.short_note = short_note;
                this.color = color;
                this.link = link;
                this.id = id;
                this.source = source;

                System.Windows.Media.BrushConverter converter = new System.Windows.Media.BrushConverter();
                System.Windows.Media.Brush brush = (System.Windows.Media.Brush)converter.ConvertFromString(color);
                SetColor(brush);
                Position = list.Count;
                shortNote.Text = short_note;

                sourceText.Text = source_text;
                img.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/Reminder/inbox2x.png"));
                switch(source.ToUpper())
                {
                    case "FEED":
                        img.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/Reminder/inbox2x.png"));
                        break;
                    case "TASK":
                        img.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/Reminder/list2x.png"));
                        break;
                    case "EVENT":
                        img.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/Reminder/calendar2x.png"));
                        break;
                    case "PAGE":
                        // Only page reminders record is_default and source_id, which
                        // CheckDefault_Request needs for its site_page dismiss request.
                        CheckDefault(reminder);
                        img.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/Reminder/pages2x.png"));
                        break;
                    case "POST":
                        img.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/Reminder/post2x.png"));
                        break;
                    case "WIKI":
                        img.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/Reminder/wiki2x.png"));
                        break;
                    case "FLAGGED FEED":
                        img.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/Reminder/flag2x.png"));
                        break;
                    case "MESSAGE":
                        img.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/Reminder/private-message.png"));
                        break;
                    // Approvals show the note as the main text and leave the secondary line empty,
                    // so the check below collapses it.
                    case "APPROVAL":
                        shortNote.Text = string.Empty;
                        sourceText.Text = short_note;
                        img.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/Reminder/approval2x.png"));
                        break;
                }
                // Hides the secondary line whenever it ended up empty, for example when short_note
                // was empty or the source is APPROVAL.
                if(shortNote.Text==string.Empty)
                {
                    shortNote.Visibility = System.Windows.Visibility.Collapsed;
                }

                this.Topmost = true;
                this.Show();
                CheckSound();
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("Reminder.Reminder 2():- " + ex.Message.ToString(), LoggingLevel.Exception, null, true);
            }
        }

        /// <summary>
        /// Reads is_default and source_id from the first row, and only when the is_default column
        /// exists. Convert.ToBoolean on the string accepts "True" or "False" in any case; any other
        /// text, or a table with no rows, throws and is logged, leaving is_Default false.
        /// </summary>
        private void CheckDefault(DataTable reminder)
        {
            try
            {
                if (reminder.Columns.Contains("is_default"))
                {
                    is_Default = Convert.ToBoolean(reminder.Rows[0]["is_default"].ToString());
                    source_id = reminder.Rows[0]["source_id"].ToString();
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("Reminder.CheckDefault 2():- " + ex.Message.ToString(), LoggingLevel.Exception, null, true);
            }
        }

        /// <summary>
        /// Sends a dismiss request of type site_page with the reminder and source ids, but only for
        /// PAGE reminders flagged as default by CheckDefault.
        /// </summary>
        private void CheckDefault_Request()
        {
            try
            {
                if(is_Default && source.ToUpper()=="PAGE")
                {
                    reminderHelper.SendDismissReuest(id, "site_page", source_id);
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("Reminder.CheckDefault_Request 2():- " + ex.Message.ToString(), LoggingLevel.Exception, null, true);
            }
        }

        /// <summary>
        /// Runs from Window_Loaded. With other windows in list, this one is stacked relative to the
        /// last of them; with an empty list it goes to the bottom-right corner of the work area.
        /// </summary>
        private void SetPosition()
        {
            try
            {
                if (list.Count != 0)
                {
                    Reminder lastItem = list[list.Count - 1];
                    StartPosition(lastItem);
                }
                else
                {
                    Reminder lastItem = this;
                    if(list.Count>0)
                    {
                        lastItem = list[list.Count - 1];
                    }
                    SetFirstPosition(lastItem);
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("Reminder.SetPosition:- " + ex.Message.ToString(), LoggingLevel.Exception, null, true);
            }
        }

        /// <summary>
        /// Starts at the previous window's corner, moves up one slot, and only when no room is left
        /// above moves to the bottom of a new column to the left. Example with a 1920x1040 work
        /// area and 300x150 windows: a last item at Top 880 gives Top 720; a last item at Top 80
        /// (not above 160) gives Top 880 and, via CheckLeft, Left 1610 - 310 = 1300.
        /// </summary>
        public void StartPosition(Reminder lastItem)
        {
            try
            {
                // Keeps a 10-unit margin from the right and bottom edges of the work area.
                double width = SystemParameters.WorkArea.Width - 10;
                double height = SystemParameters.WorkArea.Height - 10;
                this.Left = lastItem.Left;
                this.Top = lastItem.Top;
                this.Topmost = true;
                this.Show();
                if (CheckTop(lastItem, width, height, this))
                {
                    CheckLeft(lastItem, width, height, this);
                }
            } catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("Reminder.StartPosition:- " + ex.Message.ToString(), LoggingLevel.Exception, null, true);
            }
        }

        /// <summary>
        /// Shifts the window one column left (its width plus a 10-unit gap) when the previous
        /// window is far enough from the left edge; otherwise Left stays equal to the previous
        /// window's.
        /// </summary>
        private void CheckLeft(Reminder lastItem, double width, double height, Reminder reminder)
        {
            try
            {
                double left = lastItem.Left;
                if (lastItem.Left > (reminder.Width + 10))
                {
                    reminder.Left = lastItem.Left - (reminder.Width + 10);
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("Reminder.CheckLeft:- " + ex.Message.ToString(), LoggingLevel.Exception, null, true);
            }
        }

        /// <summary>
        /// Returns true only when the window wrapped to the bottom because the previous one was too
        /// close to the top; a normal step up, or an exception, returns false so StartPosition
        /// keeps the same column.
        /// </summary>
        private bool CheckTop(Reminder lastItem, double width, double height, Reminder reminder)
        {
            try
            {
                double top = lastItem.Top;
                if (lastItem.Top > (reminder.Height + 10))
                {
                    reminder.Top = lastItem.Top - (reminder.Height + 10);
                }
                else
                {
                    reminder.Top = height - reminder.Height;
                    return true;
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("Reminder.CheckTop:- " + ex.Message.ToString(), LoggingLevel.Exception, null, true);
            }

            return false;
        }

        /// <summary>
        /// Places the given window at the bottom-right corner: with a 1920x1040 work area and a
        /// 300x150 window, Left = 1910 - 300 = 1610 and Top = 1030 - 150 = 880. ActualWidth and
        /// ActualHeight are only filled after layout, so this runs from the load and resize paths.
        /// </summary>
        public void SetFirstPosition(Reminder lastItem)
        {
            try
            {
                double width = SystemParameters.WorkArea.Width - 10;
                double height = SystemParameters.WorkArea.Height - 10;
                lastItem.Left = width - lastItem.ActualWidth;
                lastItem.Top = height - lastItem.ActualHeight;
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("Reminder.SetFirstPosition:- " + ex.Message.ToString(), LoggingLevel.Exception, null, true);
            }
        }

        /// <summary>
        /// Picks a random brush by reflecting over the static properties of Brushes, each returning
        /// a predefined brush; GetValue(null, null) works because the properties are static and
        /// take no index.
        /// </summary>
        private Brush PickBrush()
        {
            Brush result = Brushes.Transparent;
            Random rnd = new Random();

            Type brushesType = typeof(Brushes);

            PropertyInfo[] properties = brushesType.GetProperties();

            int random = rnd.Next(properties.Length);
            result = (Brush)properties[random].GetValue(null, null);

            return result;
        }

        /// <summary>
        /// Opens the link in the default browser with the session id appended as a request_token
        /// parameter; the &amp; separator adds to a query string the link already has. Without a
        /// link nothing happens.
        /// </summary>
        private void view_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if(this.link!=null) {
                    string url = "{0}&request_token={1}".FormatWith(new object[] { this.link, SeldaTra.Constants.SESSION_ID });
                    SeldaTra.Helper.LaunchURLInDefaultBrowser(url);
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("Reminder.view_Click:- " + ex.Message.ToString(), LoggingLevel.Exception, null, true);
            }
        }

        /// <summary>
        /// Closes the window first, then has ReminderHelper reset positions starting at this
        /// window's index. Also reached from the close icon and from the timed close in
        /// ClosingWindow.
        /// </summary>
        public void Dismiss_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Close();
                reminderHelper.ResetPosition(this.Position);
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("Reminder.Dismiss_Click:- " + ex.Message.ToString(), LoggingLevel.Exception, null, true);
            }
        }

        /// <summary>
        /// Positioning waits for Loaded so the window's rendered size is known.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            SetPosition();
        }

        /// <summary>
        /// Restacks this window as index i: index 0 goes to the bottom-right corner, any other
        /// index is stacked from the window just before it in list. From Window_SizeChanged, the
        /// reminder argument is the window itself.
        /// </summary>
        internal void RetPostion(Reminder reminder, int i)
        {
            try
            {
                Position = i;
                if (i > 0)
                {
                    Reminder lastItem = list[i - 1];
                    StartPosition(lastItem);
                }
                else
                {
                    Reminder lastItem = reminder;
                    SetFirstPosition(lastItem);
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("Reminder.view_Click:- " + ex.Message.ToString(), LoggingLevel.Exception, null, true);
            }
        }

        private void Close_Reminder(object sender, MouseButtonEventArgs e)
        {
            Dismiss_Click(null, null);
        }

        /// <summary>
        /// Disables the window until the snooze reply arrives, and Snooz_Responce re-enables it;
        /// the time is passed as minutes in a string.
        /// </summary>
        private void mnu15min_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                BlockUI();
                Snooz("15");
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("Reminder.mnu15min_Click:- " + ex.Message.ToString(), LoggingLevel.Exception, null, true);
            }
        }

        /// <summary>
        /// Runs the snooze call on a new STA thread so the network request does not freeze the UI.
        /// The raw reply goes back to the UI thread with Dispatcher.BeginInvoke, because WPF
        /// elements may only be touched from the thread that created them.
        /// </summary>
        private void Snooz(string time)
        {
            Thread thread = new Thread(new ThreadStart(() =>
            {
                FenroDorJsonConnector lobjConnector = new FenroDorJsonConnector(SeldaTra.Constants.CURRENT_URL);
                string result = lobjConnector.SetReminderSnooz(time, id);

                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Snooz_Responce(result, lobjConnector);
                }));
            }));
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        /// <summary>
        /// A non-empty reply is parsed into a table, and its first row's message is shown in place
        /// of the buttons; the icon changes and the window dismisses itself after 5 seconds. An
        /// empty or unparsable reply leads to Snooz_Error. UnblockUI runs on every path, including
        /// the catch.
        /// </summary>
        private void Snooz_Responce(string result, FenroDorJsonConnector lobjConnector)
        {
            try
            {
                if (result != string.Empty)
                {
                    DataTable lobjDataTable = lobjConnector.GetDataFromJSON(result);
                    if(lobjDataTable!=null)
                    {
                        string message= lobjDataTable.Rows[0]["message"].ToString();
                        img.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/sync_status_parent_folder.png"));
                        Snooz_UpdateUI(message);
                        ClosingWindow(5);
                    }
                    else
                    {
                        Snooz_Error();
                    }
                }
                else
                {
                    Snooz_Error();
                }
                UnblockUI();
            }
            catch (Exception ex)
            {
                UnblockUI();
                Snooz_Error();
                SeldaTra.Helper.WriteToLogFile("Reminder.Snooz_Responce:- " + ex.Message.ToString(), LoggingLevel.Exception, null, true);
            }
        }

        /// <summary>
        /// Replaces the action buttons with a "Done" heading and the server message; shortNote is
        /// made visible again because the constructors may have collapsed it.
        /// </summary>
        private void Snooz_UpdateUI(string message)
        {
            try
            {
                stkButton.Visibility = System.Windows.Visibility.Collapsed;
                sourceText.Text = "Done";
                shortNote.Visibility = System.Windows.Visibility.Visible;
                shortNote.Margin = new Thickness(0, 10, 0, 15);
                shortNote.Text = message;
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("Reminder.Snooz_UpdateUI:- " + ex.Message.ToString(), LoggingLevel.Exception, null, true);
            }
        }

        private void Snooz_Error()
        { 

        }

        private void BlockUI()
        {
            this.IsEnabled = false;
        }

        private void UnblockUI()
        {
            this.IsEnabled = true;
        }

        private void mnu24hour_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                BlockUI();
                // 1440 minutes is 24 hours.
                Snooz("1440");
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("Reminder.mnu24hour_Click:- " + ex.Message.ToString(), LoggingLevel.Exception, null, true);
            }
        }

        /// <summary>
        /// When this window's size changes, every window from its index onward is restacked in
        /// order, each placed from its already-updated predecessor. Example: resizing index 2 in a
        /// five-window list restacks indexes 2, 3 and 4.
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                for (int i=Position; i < list.Count; i++)
                {
                    Reminder reminder = list[i];
                    reminder.RetPostion(reminder, i);
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("Reminder.Window_SizeChanged:- " + ex.Message.ToString(), LoggingLevel.Exception, null, true);
            }
        }

        private void snooz_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opens the submenu from code, so a single click on the snooze button shows its
                // items.
                optionmenu_support.IsSubmenuOpen = true;
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("Reminder.snooz_Click:- " + ex.Message.ToString(), LoggingLevel.Exception, null, true);
            }
        }

        /// <summary>
        /// A click on the window body that reaches this handler opens the link, the same as
        /// view_Click.
        /// </summary>
        private void Window_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            view_Click(null, null);
        }

        /// <summary>
        /// Closes the window after value seconds, so 5 waits 5000 ms. A positive value sleeps on a
        /// background thread, then dismisses on the UI thread, which also resets positions via
        /// Dismiss_Click. Zero or negative closes at once with Close only, without ResetPosition.
        /// </summary>
        internal void ClosingWindow(int value)
        {
            try
            {
                if (value > 0)
                {
                    ThreadStart starter = () =>
                    {
                        Thread.Sleep(value * 1000);
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            Dismiss_Click(null, null);
                        }));
                    };
                    Thread thread = new Thread(starter);
                    thread.SetApartmentState(ApartmentState.STA);
                    thread.Start();
                }
                else
                {
                    this.Close();
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("Reminder.ClosingWindow:- " + ex.Message.ToString(), LoggingLevel.Exception, null, true);
            }
        }

        /// <summary>
        /// Black border while the pointer is over the snooze button, dark gray once it leaves.
        /// </summary>
        private void snooz_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                snooz.BorderBrush = Brushes.Black;
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("Reminder.snooz_MouseEnter:- " + ex.Message.ToString(), LoggingLevel.Exception, null, true);
            }
        }

        private void snooz_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                snooz.BorderBrush = Brushes.DarkGray;
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("Reminder.snooz_MouseLeave:- " + ex.Message.ToString(), LoggingLevel.Exception, null, true);
            }
        }

        /// <summary>
        /// Pressing the left button on snooze opens the same submenu as a click.
        /// </summary>
        private void snooz_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            snooz_Click(null, null);
        }
    }
}
