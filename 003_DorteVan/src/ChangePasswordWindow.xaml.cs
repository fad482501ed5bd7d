/*
 * Checks the typed passwords, then runs the change through the main frame on a separate thread
 * while a wait text animates. MainFrameControl must be set before Submit is clicked, because the
 * handler reads the current site and calls through it. The success flag and the timer are public
 * so the code that reports the result can reach them.
 */
using SeldaTra;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace DorteVan
{
    /// <summary>
    /// Asks for a new password and hands it to MainFrame.ChangePassword on a worker thread;
    /// MainFrame_ChangePswd then updates this window through MainFrame.ChangePasswordWindowObj.
    /// </summary>
    public partial class ChangePasswordWindow : Window
    {
        public MainFrame MainFrameControl;
        public bool IsPasswordChangeSuccess;
        /// <summary>
        /// Each 300 ms tick grows the wait text by one dot.
        /// </summary>
        public DispatcherTimer ShowAnimationTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(300) };
        private bool isAskedForOldPassword;

        public ChangePasswordWindow(bool isAskedForOldPassword)
        {
            InitializeComponent();
            this.isAskedForOldPassword = isAskedForOldPassword;
            stkOldPassword.Visibility = isAskedForOldPassword ? Visibility.Visible : Visibility.Collapsed;
            // "Please wait" has 11 characters; three dots bring it to 14, and the next tick resets
            // it, giving a 1.2 s cycle.
            ShowAnimationTimer.Tick += (s, e) => tblkWait.Text = tblkWait.Text.Length < 14 ? tblkWait.Text + "." : "Please wait";
        }

        private void BtnSubmit_Click(object sender, RoutedEventArgs e)
        {
            // With the old-password box hidden, the stored site password stands in for it.
            string currentPassword = isAskedForOldPassword ? TxtOldPassword.Password : MainFrameControl.CurrentSite.Password;
            string newPassword = TxtNewPassword.Password;
            int minLength;
            string message = string.Empty;
            // The checks run in order (empty, mismatch, minimum length), and only the first
            // failure is shown.
            if ((isAskedForOldPassword && currentPassword == string.Empty) || newPassword == string.Empty)
            {
                message = "Please enter your password.";
            }
            else if (newPassword != TxtConfirmPassword.Password)
            {
                message = "The new passwords do not match.";
            }
            else if (int.TryParse(DocUserConfig.document.MinPasswordLength, out minLength) && newPassword.Length < minLength)
            {
                // A minimum length that does not parse skips this check; with "8", a 5-character
                // password fails here.
                message = string.Format("The password must have at least {0} characters.", minLength);
            }
            MsgWrapPanel.Visibility = message == string.Empty ? Visibility.Collapsed : Visibility.Visible;
            tblkMessage.Text = message;
            if (message != string.Empty)
            {
                return;
            }
            // Disabled so the change cannot be submitted twice.
            BtnSubmit.IsEnabled = false;
            waitPanel.Visibility = Visibility.Visible;
            ShowAnimationTimer.Start();
            // Captured locals are passed, so the worker never reads the password boxes.
            Thread thread = new Thread(() => MainFrameControl.ChangePassword(newPassword, currentPassword));
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }
    }
}
