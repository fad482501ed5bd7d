/*
 * Mutes a conversation for a chosen time. btnMute_Click sends the start, end and UTC offset to the
 * server on a background thread and closes at once without waiting for the reply. Window_Closed
 * clears MainFrame.muteConvo.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using SeldaTra;

namespace DorteVan.WPFWindow
{
    /// <summary>
    /// Asks how long a group stays muted and sends it to the server; the mute push that follows
    /// updates the lists.
    /// </summary>
    public partial class MuteConvo : Window
    {
        private MainFrame mainFrame;
        private string conversationID;

        public MuteConvo(MainFrame pMainFrame, string pConversationID, string pName, ChatScreen pChatScreen = null)
        {
            InitializeComponent();
            mainFrame = pMainFrame;
            conversationID = pConversationID;
            txtTitle.Text = "Mute " + pName;
        }

        private void btnMute_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // First throws when no button is checked; the catch logs it and the window stays
                // open.
                RadioButton selected = new[] { rbOneHour, rbEightHours, rbOneDay, rbOneWeek }.First(rb => rb.IsChecked == true);
                long start = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                // The Tag holds hours, so a Tag of "8" gives end = start + 28800.
                long end = start + int.Parse((string)selected.Tag) * 3600L;
                // This is the local UTC offset in minutes; for example, +05:30 gives "330".
                string offset = TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).TotalMinutes.ToString();
                string url = mainFrame.CurrentSite.URL;
                // The URL is read on the UI thread, and the thread's result is not checked.
                new Thread(() => new FenroDorJsonConnector(url).SetMuteConvo(conversationID, start.ToString(), end.ToString(), offset)) { IsBackground = true }.Start();
                Close();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MuteConvo btnMute_Click " + ex.Message, LoggingLevel.Error);
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            MainFrame.muteConvo = null;
        }
    }
}
