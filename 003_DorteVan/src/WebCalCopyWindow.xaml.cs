/*
 * Shows a calendar web link in a text box and lets the user copy it. A copy puts the link on the
 * clipboard, shows a confirmation message and starts a timer that hides the message after five
 * seconds. The copy button changes colour as the pointer enters and leaves it.
 */
using FenroDorCommons;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
namespace DorteVan
{
    /// <summary>
    /// Show Teams Calendar web cal link
    /// </summary>
    public partial class WebCalCopyWindow : Window
    {
        #region Properties

        private string webCalLink = string.Empty;

        #endregion Properties
        /// <summary>
        /// WebCalCopyWindow constructor
        /// </summary>
        /// <param name="webCalLink"></param>
        public WebCalCopyWindow(string webCalLink)
        {
            InitializeComponent();
            // The copy button copies this stored value, not the text box contents.
            this.webCalLink = webCalLink;
            txtWebcal.Text = webCalLink;

            #region  Message Grid Hide Timer
            MessageGridHideTimer = new DispatcherTimer();
            // 5000 ms, that is five seconds, from the copy until the message is hidden.
            MessageGridHideTimer.Interval = TimeSpan.FromMilliseconds(5000);
            MessageGridHideTimer.Tick += MessageGridHideTimer_Tick;

            #endregion Message Grid Hide Timer
        }
        #region MessageGrid

        public DispatcherTimer MessageGridHideTimer;
        private void MessageGridHideTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                gridMessage.Visibility = Visibility.Hidden;
                // Stopping the timer in its tick makes it fire once per copy; the next click
                // starts it again.
                MessageGridHideTimer.Stop();
                MessageGridHideTimer.IsEnabled = false;
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("Reminder.MessageGridHideTimer_Tick:- " + ex.Message.ToString(), SeldaTra.LoggingLevel.Error, useLogFileCache: true);
            }
        }

        #endregion  MessageGrid

        private void btnCopyLink_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // An empty link does nothing: no clipboard write and no message.
                if (webCalLink != string.Empty)
                {
                    // With copy set to true the text stays on the clipboard after the application
                    // exits. The call retries 5 times, 200 ms apart, while the clipboard is busy;
                    // if every try fails it throws, and the catch only logs.
                    System.Windows.Forms.Clipboard.SetDataObject(webCalLink, true, 5, 200);
                    txtMessage.Text = "Link copied to clipboard.";
                    gridMessage.Visibility = Visibility.Visible;
                    MessageGridHideTimer.Start();
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("Reminder.btnCopyLink_Click:- " + ex.Message.ToString(), SeldaTra.LoggingLevel.Error, useLogFileCache: true);
            }
        }

        private void btnCopyLink_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                // The button turns black while the pointer is over it and back to white when the
                // pointer leaves.
                btnCopyLink.Foreground = System.Windows.Media.Brushes.Black;
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("Reminder.btnCopyLink_MouseEnter:- " + ex.Message.ToString(), SeldaTra.LoggingLevel.Error, useLogFileCache: true);
            }
        }

        private void btnCopyLink_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                btnCopyLink.Foreground = System.Windows.Media.Brushes.White;
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("Reminder.btnCopyLink_MouseLeave:- " + ex.Message.ToString(), SeldaTra.LoggingLevel.Error, useLogFileCache: true);
            }
        }
    }
}
