/*
 * Tracks whether the app can reach its server and drives the main window's offline banner, retry
 * countdown and reconnect attempts. Events from the OS (address changes, suspend and resume), the
 * push engine, the socket status, session handling and re-authentication feed into a few shared
 * paths. One path marks the app offline and starts the one-second ErrorTimer countdown. Another
 * shows the animated "Connecting" text while a retry runs, and a third collapses all error UI once
 * SocketEngineStatus reports the socket up. UI work is queued on the MainFrame.Current task
 * scheduler, while timer and network callbacks arrive elsewhere. The timers and countdown counters
 * are static, and many offline branches also require Constants.loggedInState to be 1.
 */
using DorteVan.Properties;
using SeldaTra;
using System;
using System.Data;
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Media.Imaging;

namespace DorteVan
{
    /// <summary>
    /// Its timers, countdown counters and ForceRetryConnection are static, so a second instance
    /// would share and restart the same countdown, locks and animation rather than own separate
    /// ones.
    /// </summary>
    public class Mainframe_NetworkChange
    {
        /// <summary>
        /// The window whose grids, text blocks and icons this class toggles; it is set once in the
        /// constructor and null-checked only in some methods.
        /// </summary>
        private MainFrame MainFrameControl;
        public int fiveSecondCount;
        /// <summary>
        /// Length of the current countdown in ErrorTimer ticks, one per second, taken from
        /// getNetworkTimerBasedOnLastMessageActivityTime each time StartTimer runs.
        /// </summary>
        private static int timerElapseValue = 1;
        /// <summary>
        /// Ticks elapsed in the current countdown. StartTimer resets it to 0, OnTimedEvent advances
        /// it by one per tick, and CheckConnectionAfterRertyNow(true) also bumps it.
        /// </summary>
        private static int timerStartValue = 1;
        /// <summary>
        /// Last ForceRetry value passed to _RetryConnectionAgain subscribers; while it is true, a
        /// re-authentication failure does not start a new countdown.
        /// </summary>
        private static bool ForceRetryConnection = false;

        /// <summary>
        /// Signature for the subscriber that performs the actual reconnect. In this class,
        /// ForceRetry is true from AfterNetworkAvilable and false from countdown-driven retries.
        /// </summary>
        public delegate void RetryConnectionAgain(bool ForceRetry);
        /// <summary>
        /// Static event raised by RetryConnection; when it has no subscribers, RetryConnection logs
        /// the user out instead.
        /// </summary>
        public static event RetryConnectionAgain _RetryConnectionAgain;
        /// <summary>
        /// Takes the current availability as the baseline that AddressChangedCallback compares
        /// against, then hooks OS, socket, push-engine, session and UI events to this instance's
        /// handlers.
        /// </summary>
        public Mainframe_NetworkChange(MainFrame mainFrame)
        {
            MainFrameControl = mainFrame;
            MainFrameControl.isNetworkAvailable = ReportAvailability();

            //handle computer suspention
            Microsoft.Win32.SystemEvents.PowerModeChanged -= new Microsoft.Win32.PowerModeChangedEventHandler(SystemEvents_PowerModeChanged);
            // Each subscription is removed before it is added, so this instance's handler is
            // registered at most once per event.
            Microsoft.Win32.SystemEvents.PowerModeChanged += new Microsoft.Win32.PowerModeChangedEventHandler(SystemEvents_PowerModeChanged);

            NetworkChange.NetworkAddressChanged -= new NetworkAddressChangedEventHandler(AddressChangedCallback);
            // Address changes are only compared against the stored flag here; any UI check they
            // lead to is queued on the scheduler inside AddressChangedCallback.
            NetworkChange.NetworkAddressChanged += new NetworkAddressChangedEventHandler(AddressChangedCallback);

            SocketEngineStatus.SocketStatusChanged -= new SocketEngineStatus.SocketStatusEventHandler(SocketEngineStatus_SocketStatusChanged);
            SocketEngineStatus.SocketStatusChanged += new SocketEngineStatus.SocketStatusEventHandler(SocketEngineStatus_SocketStatusChanged);

            MainFrameControl.txtConnecting.IsVisibleChanged -= new DependencyPropertyChangedEventHandler(txtConnecting_IsVisibleChanged);
            MainFrameControl.txtConnecting.IsVisibleChanged += new DependencyPropertyChangedEventHandler(txtConnecting_IsVisibleChanged);

            // The footer may not exist yet; without it, a footer logout does not reach this
            // instance's timer and banner reset.
            if (mainFrame.footerUserControl != null)
            {
                mainFrame.footerUserControl._logout -= new UC_FooterControl.Logout(footerUserControl_logout);
                mainFrame.footerUserControl._logout += new UC_FooterControl.Logout(footerUserControl_logout);
            }

            InvalidSessionHandling._RetryConnection -= new InvalidSessionHandling.RetryConnection(InvalidSessionHandling__RetryConnection);
            InvalidSessionHandling._RetryConnection += new InvalidSessionHandling.RetryConnection(InvalidSessionHandling__RetryConnection);

            PushEngine.SocketNotConnecting -= new PushEngine.SocketNotConnectingEventHandler(PushEngine_SocketNotConnecting);
            PushEngine.SocketNotConnecting += new PushEngine.SocketNotConnectingEventHandler(PushEngine_SocketNotConnecting);

            PushEngine.SocketConnecting -= new PushEngine.SocketConnectingEventHandler(PushEngine_SocketConnecting);
            PushEngine.SocketConnecting += new PushEngine.SocketConnectingEventHandler(PushEngine_SocketConnecting);

            FenroDorJsonConnector._ReAuthnticationFail -= new FenroDorJsonConnector.ReAuthnticationFail(FenroDorJsonConnector__ReAuthnticationFail);
            FenroDorJsonConnector._ReAuthnticationFail += new FenroDorJsonConnector.ReAuthnticationFail(FenroDorJsonConnector__ReAuthnticationFail);
        }

        /// <summary>
        /// Flags are checked in priority order. SAMALFAIL is handed to MainFrame.SAMALFAIL;
        /// otherwise StopTimer ends retrying through mode 0, a static error with no countdown;
        /// otherwise the failure is treated like a lost socket. Example: (true, true) goes to
        /// SAMALFAIL only.
        /// </summary>
        private void FenroDorJsonConnector__ReAuthnticationFail(bool StopTimer, bool SAMALFAIL)
        {
            if (SAMALFAIL)
            {
                if (MainFrameControl != null)
                    MainFrameControl.SAMALFAIL();
            }
            else if (StopTimer)
            {
                if (MainFrameControl != null)
                {
                    Helper.WriteToLogFile(" Mainframe_NetworkChange ReAuthnticationFail StopTimer", true, LoggingLevel.Simple);
                    InvalidSessionHandling__RetryConnection(0);
                }
            }
            else
            {
                PushEngine_SocketNotConnecting();
                // A countdown already running is left alone. A disposed ErrorTimer was disabled
                // first, so it reads as not enabled and counts as idle just like null.
                if (ErrorTimer == null || !ErrorTimer.Enabled)
                {
                    // While the last retry was forced, no new countdown is started here; the log
                    // line below records the flag either way.
                    if (!ForceRetryConnection)
                    {
                        Helper.WriteToLogFile(" Mainframe_NetworkChange ReAuthnticationFail StartTimer", true, LoggingLevel.Simple);
                        StartTimer();
                    }
                    Helper.WriteToLogFile(" Mainframe_NetworkChange ReAuthnticationFail StartTimer ForceRetryConnection " + ForceRetryConnection, true, LoggingLevel.Detailed);
                }
            }
        }

        /// <summary>
        /// Raised when the push engine starts connecting. If the socket is still down for a
        /// logged-in user, the error text is swapped for the Connecting indicator; the check runs
        /// when the scheduled task runs, not when the event fired.
        /// </summary>
        private void PushEngine_SocketConnecting()
        {
            try
            {
                Task.Factory.StartNew(() =>
                {
                    if (!SocketEngineStatus.GetStatus() && Constants.loggedInState == 1)
                    {
                        Helper.WriteToLogFile(" Mainframe_NetworkChange PushEngine_SocketConnecting", true, LoggingLevel.Simple);
                        RetryUIUpdate(false);
                    }
                }, System.Threading.CancellationToken.None, TaskCreationOptions.None, MainFrame.Current);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("PushEngine_SocketConnecting" + ex.Message, true, LoggingLevel.Simple);
            }
        }

        /// <summary>
        /// If the socket reports up again within the two-second wait, the delayed check does
        /// nothing. Exceptions from the delayed check are not caught by this try, since it has
        /// already exited by then.
        /// </summary>
        private void PushEngine_SocketNotConnecting()
        {
            try
            {
                Helper.WriteToLogFile("Inside PushEngine_SocketNotConnecting", true, LoggingLevel.Simple);
                // Time delay before checking Internet connectivity.
                Task.Delay(2000).ContinueWith((t) => { CheckConnection_After_DisconnectEvent(); });
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("PushEngine_SocketNotConnecting" + ex.Message, true, LoggingLevel.Simple);
            }
        }

        /// <summary>
        /// Decides what a disconnect means from the current UI state. With no countdown and no
        /// banner, it runs the full offline path. With no countdown but the banner showing
        /// Connecting, it shows the static error. With a countdown running and Connecting shown, it
        /// restores the countdown text. Any other combination, a socket that is up, or a logged-out
        /// user changes nothing.
        /// </summary>
        void CheckConnection_After_DisconnectEvent()
        {
            Helper.WriteToLogFile("Inside CheckConnection_After_DisconnectEvent", true, LoggingLevel.Simple);
            Task.Factory.StartNew(() =>
               {
                   if (!SocketEngineStatus.GetStatus() && Constants.loggedInState == 1)
                   {
                       if (ErrorTimer == null || !ErrorTimer.Enabled)
                       {
                           if (MainFrameControl.gridNetworkUnavailable.Visibility != Visibility.Visible)
                           {
                               Helper.WriteToLogFile("Inside CheckConnection_After_DisconnectEvent Start Timer", true, LoggingLevel.Simple);
                               // Reuses the socket-down handler so the first disconnect shows the
                               // banner, sets the offline icon and starts a countdown in one
                               // place.
                               SocketEngineStatus_SocketStatusChanged(false, false);
                           }
                           else if (MainFrameControl.gridNetworkUnavailable.Visibility == Visibility.Visible && MainFrameControl.txtConnecting.Visibility == Visibility.Visible)
                           {
                               Helper.WriteToLogFile("Inside CheckConnection_After_DisconnectEvent Hide Connecting... 1", true, LoggingLevel.Simple);
                               // Connecting was showing with no countdown behind it, so it is
                               // replaced with the error text and no retry timer.
                               CheckConnectionAfterRertyNow(true);                               
                           }
                       }
                       else if (MainFrameControl.gridNetworkUnavailable.Visibility == Visibility.Visible && MainFrameControl.txtConnecting.Visibility == Visibility.Visible)
                       {
                           Helper.WriteToLogFile("Inside CheckConnection_After_DisconnectEvent Hide Connecting... 2", true, LoggingLevel.Simple);
                           // A countdown is still running, so the retry text comes back; the next
                           // tick writes in the seconds.
                           CheckConnectionAfterRertyNow(false);
                       }
                   }
               }, System.Threading.CancellationToken.None, TaskCreationOptions.None, MainFrame.Current);
        }


        /// <summary>
        /// On logout this stops the countdown and releases the 15-second retry lock. It hides the
        /// network-unavailable and reconnect-session grids on the main window and on the tab chat
        /// screen if that exists.
        /// </summary>
        private void footerUserControl_logout()
        {
            try
            {
                Task.Factory.StartNew(() =>
                {
                    DisposeTimer();
                    // Called directly with null arguments, which the handler ignores, so the lock
                    // is released at once and CheckLockTimer reads it as free.
                    DisposeLockTimerEvent(null, null);
                    MainFrameControl.gridNetworkUnavailable.Visibility = Visibility.Collapsed;
                    MainFrameControl.gridReconnectSession.Visibility = Visibility.Collapsed;
                    if (MainFrameControl.tabchatscreen != null)
                    {
                        MainFrameControl.tabchatscreen.gridNetworkUnavailable.Visibility = Visibility.Collapsed;
                        MainFrameControl.tabchatscreen.gridReconnectSession.Visibility = Visibility.Collapsed;
                    }
                }, System.Threading.CancellationToken.None, TaskCreationOptions.None, MainFrame.Current);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("footerUserControl__logout" + ex.Message, true, LoggingLevel.Simple);
            }
        }

        /// <summary>
        /// Central socket-status handler. When the socket is down for a logged-in user, it marks
        /// the app offline, sets the offline icon and notifies the tab chat screen. It then
        /// restarts the countdown and shows the error banner, adding the reconnect-session grid
        /// when refreshSession is true. Down while logged out, or up, hides all error UI.
        /// </summary>
        void SocketEngineStatus_SocketStatusChanged(bool Status, bool refreshSession)
        {
            Task.Factory.StartNew(() =>
            {
                if (!Status)
                {
                    if (Constants.loggedInState == 1)
                    {
                        MainFrameControl.isNetworkAvailable = false;
                        Helper.WriteToLogFile("setting setOfflineLogo---DoAvailabilityChanged()(): ");
                        setOfflineLogo();
                        if (Constants.loggedInState == 1)
                        {
                            Helper.WriteToLogFile("-------DoAvailabilityChanged Network not available  calling showNetworkUnavailableGrid");
                            ShowNetworkUnavailableGrid(false);
                        }
                        // Restarts rather than continues any running countdown, so each down event
                        // begins a fresh full-length wait.
                        DisposeTimer();
                        StartTimer();
                        // Shows the banner with no number in the retry text; the first tick of the
                        // new countdown writes it. If the countdown length is 0 or less, the first
                        // tick retries at once instead.
                        UpdateErrorMessageWithTime(false, refreshSession);
                    }
                    else
                    {
                        Helper.WriteToLogFile("setting setOfflineLogo---SocketEngineStatus_SocketStatusChanged()CollapsedErrorUI 1: ");
                        CollapsedErrorUI();
                    }
                }
                else
                {
                    // A socket that is up is taken as proof of network, and the banner is cleared.
                    MainFrameControl.isNetworkAvailable = true;
                    Helper.WriteToLogFile("setting setOfflineLogo---SocketEngineStatus_SocketStatusChanged()CollapsedErrorUI 2: ");
                    CollapsedErrorUI();
                }
            }, System.Threading.CancellationToken.None, TaskCreationOptions.None, MainFrame.Current);
        }

        /// <summary>
        /// Stops the countdown and hides both error grids on the main window and the tab chat
        /// screen. It is queued on the scheduler, so timer callbacks can call it without touching
        /// controls themselves.
        /// </summary>
        void CollapsedErrorUI()
        {
            Task.Factory.StartNew(() =>
            {
                Helper.WriteToLogFile("@@@@@@@@@@ CollapsedErrorUI", LoggingLevel.Detailed, null, true);
                DisposeTimer();
                MainFrameControl.gridNetworkUnavailable.Visibility = Visibility.Collapsed;
                MainFrameControl.gridReconnectSession.Visibility = Visibility.Collapsed;
                if (MainFrameControl.tabchatscreen != null)
                {
                    MainFrameControl.tabchatscreen.gridNetworkUnavailable.Visibility = Visibility.Collapsed;
                    MainFrameControl.tabchatscreen.gridReconnectSession.Visibility = Visibility.Collapsed;
                }
            }, System.Threading.CancellationToken.None, TaskCreationOptions.None, MainFrame.Current);
        }

        /// <summary>
        /// Runs once a second on a timer thread. Before the countdown is used up, it shows the
        /// remaining seconds; once it is used up, it restarts the countdown and fires a retry.
        /// Trace with timerElapseValue 10: ticks 1 to 10 see timerStartValue 0 to 9 and show 10
        /// down to 1. Tick 11 sees 10 &gt;= 10, restarts and retries. If the socket is up or the
        /// user is logged out, any tick collapses the error UI instead.
        /// </summary>
        private void OnTimedEvent(Object sender, ElapsedEventArgs e)
        {

            try
            {
                if (timerStartValue >= timerElapseValue)
                {
                    if (!SocketEngineStatus.GetStatus() && Constants.loggedInState == 1)
                    {
                        ErrorTimer.Stop();
                        ErrorTimer.Enabled = false;
                        Helper.WriteToLogFile("### Inside OnTimedEvent DisposeTimer Timer Interval = " + timerElapseValue, true, LoggingLevel.Simple);
                        // StartTimer disposes this timer, recomputes timerElapseValue and resets
                        // timerStartValue to 0, so the next countdown is already under way while
                        // the retry runs.
                        StartTimer();
                        if (Constants.loggedInState == 1)
                        {
                            Helper.WriteToLogFile("### Inside OnTimedEvent DisposeTimer Timer Interval = " + timerElapseValue, true, LoggingLevel.Detailed);
                            // A countdown-driven, unforced retry; the 15-second lock inside
                            // RetryConnection can turn it into a no-op.
                            RetryConnection(true);
                        }
                        // Shows the new full length right away unless the retry has already put up
                        // Connecting. This queries getNetworkTimerBasedOnLastMessageActivityTime
                        // again instead of reading timerElapseValue.
                        Task.Factory.StartNew(() =>
                        {
                            if (MainFrameControl.txtConnecting.Visibility != Visibility.Visible)
                            {
                                Helper.WriteToLogFile("### Inside OnTimedEvent getNetworkTimerBasedOnLastMessageActivityTime = " + timerElapseValue, true, LoggingLevel.Detailed);
                                UpdateErrorTimerMessage(MainFrameControl.getNetworkTimerBasedOnLastMessageActivityTime(null));
                            }
                        }, System.Threading.CancellationToken.None, TaskCreationOptions.None, MainFrame.Current);
                    }
                    else
                    {
                        Helper.WriteToLogFile("### Inside OnTimedEvent CollapsedErrorUI", true, LoggingLevel.Detailed);
                        CollapsedErrorUI();
                    }
                }
                else
                {
                    if (!SocketEngineStatus.GetStatus() && Constants.loggedInState == 1)
                    {
                        // Postfix increment: the remaining time uses the old count, then the count
                        // advances. With timerElapseValue 10 and timerStartValue 3, this shows 7
                        // and leaves the count at 4.
                        int time = timerElapseValue - timerStartValue++;
                        // While Connecting is showing, the countdown keeps advancing but its text
                        // is not updated.
                        Task.Factory.StartNew(() =>
                        {
                            if (MainFrameControl.txtConnecting.Visibility != Visibility.Visible)
                            {
                                Helper.WriteToLogFile("### Inside OnTimedEvent UpdateErrorTimerMessage", true, LoggingLevel.Detailed);
                                UpdateErrorTimerMessage(time);
                            }
                        }, System.Threading.CancellationToken.None, TaskCreationOptions.None, MainFrame.Current);
                    }
                    else
                    {
                        Helper.WriteToLogFile("### Inside OnTimedEvent 1 CollapsedErrorUI", true, LoggingLevel.Detailed);
                        CollapsedErrorUI();
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OnTimedEvent" + ex.Message, true, LoggingLevel.Simple);
            }
        }

        /// <summary>
        /// Writes the remaining seconds into the retry text on both screens while the socket is
        /// down. If the socket came up meanwhile, it collapses the error UI instead. Unlike the
        /// other updaters, it does not check the login state.
        /// </summary>
        void UpdateErrorTimerMessage(int time)
        {
            try
            {
                Task.Factory.StartNew(() =>
                {
                    if (!SocketEngineStatus.GetStatus())
                    {
                        Helper.WriteToLogFile("########### Mainframe_NetworkChange UpdateErrorTimerMessage = ", LoggingLevel.Detailed);
                        MainFrameControl.txtRetryTimer.Text = string.Format("We are re-trying in {0} seconds...", time);
                        MainFrameControl.txtRetryTimer.Visibility = Visibility.Visible;
                        if (MainFrameControl.tabchatscreen != null)
                        {
                            MainFrameControl.tabchatscreen.txtRetryTimer.Text = string.Format("We are re-trying in {0} seconds...", time);
                            MainFrameControl.tabchatscreen.txtRetryTimer.Visibility = Visibility.Visible;
                        }
                    }
                    else
                    {
                        Helper.WriteToLogFile("########### Mainframe_NetworkChange UpdateErrorTimerMessage CollapsedErrorUI = ", LoggingLevel.Detailed);
                        CollapsedErrorUI();
                    }
                }, System.Threading.CancellationToken.None, TaskCreationOptions.None, MainFrame.Current);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OnTimedEvent" + ex.Message, true, LoggingLevel.Simple);
            }
        }


        /// <summary>
        /// Puts the offline banner into its error state: the grid, can't-connect and error text are
        /// shown, Connecting is hidden, and the retry sentence appears with no number until the
        /// next tick. refreshSession adds the reconnect-session grid. If the socket is up or the
        /// user is logged out, everything is collapsed instead.
        /// </summary>
        void UpdateErrorMessageWithTime(bool NoTimer = false, bool refreshSession = false)
        {
            try
            {
                Task.Factory.StartNew(() =>
                {
                    if (!SocketEngineStatus.GetStatus() && Constants.loggedInState == 1)
                    {
                        Helper.WriteToLogFile("########### Mainframe_NetworkChange UpdateErrorMessageWithTime = ", LoggingLevel.Simple);
                        MainFrameControl.gridNetworkUnavailable.Visibility = Visibility.Visible;
                        if (refreshSession)
                        {
                            MainFrameControl.gridReconnectSession.Visibility = Visibility.Visible;
                        }
                        MainFrameControl.txtCantConnect.Visibility = Visibility.Visible;
                        MainFrameControl.txtError.Visibility = Visibility.Visible;
                        // The retry sentence is shown without a number until
                        // UpdateErrorTimerMessage writes one.
                        MainFrameControl.txtRetryTimer.Text = string.Format("We are re-trying in {0} seconds...", "");
                        MainFrameControl.txtRetryTimer.Visibility = Visibility.Visible;
                        MainFrameControl.txtConnecting.Visibility = Visibility.Collapsed;
                        if (MainFrameControl.tabchatscreen != null)
                        {
                            MainFrameControl.tabchatscreen.txtCantConnect.Visibility = Visibility.Visible;
                            MainFrameControl.tabchatscreen.txtError.Visibility = Visibility.Visible;
                            MainFrameControl.tabchatscreen.txtRetryTimer.Text = string.Format("We are re-trying in {0} seconds...", "");
                            MainFrameControl.tabchatscreen.txtRetryTimer.Visibility = Visibility.Visible;
                            MainFrameControl.tabchatscreen.txtConnecting.Visibility = Visibility.Collapsed;
                            if (refreshSession)
                            {
                                MainFrameControl.tabchatscreen.gridReconnectSession.Visibility = Visibility.Visible;
                            }
                        }

                        // NoTimer overrides the retry text set above, leaving only the error and
                        // can't-connect messages for a static error with no countdown.
                        if (NoTimer)
                        {
                            Helper.WriteToLogFile("########### Mainframe_NetworkChange NoTimer = ", LoggingLevel.Detailed);
                            MainFrameControl.txtRetryTimer.Visibility = Visibility.Collapsed;
                            MainFrameControl.txtRetryTimer.Text = "";
                            MainFrameControl.txtConnecting.Visibility = Visibility.Collapsed;
                            if (MainFrameControl.tabchatscreen != null)
                            {
                                MainFrameControl.tabchatscreen.txtRetryTimer.Visibility = Visibility.Collapsed;
                                MainFrameControl.tabchatscreen.txtConnecting.Visibility = Visibility.Collapsed;
                            }
                        }

                    }
                    else
                    {
                        Helper.WriteToLogFile("UpdateErrorMessageWithTime Socket Status" + SocketEngineStatus.GetStatus(), true, LoggingLevel.Simple);
                        CollapsedErrorUI();
                    }
                }, System.Threading.CancellationToken.None, TaskCreationOptions.None, MainFrame.Current);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OnTimedEvent" + ex.Message, true, LoggingLevel.Simple);
            }
        }

        /// <summary>
        /// Starts a reconnect attempt unless one began within the last 15 seconds. It shows
        /// Connecting, records ForceRetry and raises _RetryConnectionAgain for the subscriber that
        /// reconnects; with no subscriber, it clicks logout in the footer. backGround is only
        /// passed to RetryUIUpdate, which just logs it.
        /// </summary>
        internal void RetryConnection(bool backGround, bool ForceRetry = false)
        {
            try
            {
                // CheckLockTimer reads the static 15-second LockTimer; while it is enabled, each
                // call is dropped with a log line.
                if (!CheckLockTimer(LockTimer))
                {

                    // The lock is taken inside this scheduled task, and the event below is raised
                    // without waiting for the task to run.
                    Task.Factory.StartNew(() =>
                    {
                        StartLockTimer();
                        RetryUIUpdate(backGround);
                    }, System.Threading.CancellationToken.None, TaskCreationOptions.None, MainFrame.Current);
                    if (_RetryConnectionAgain != null)
                    {
                        Helper.WriteToLogFile("#######_RetryConnectionAgain = ForceRetry = " + ForceRetry);
                        // Stored before raising, so the next re-authentication failure can tell
                        // whether this retry was forced.
                        ForceRetryConnection = ForceRetry;
                        _RetryConnectionAgain.Invoke(ForceRetry);
                    }
                    else
                        Task.Factory.StartNew(() =>
                        {
                            // With nobody subscribed to reconnect, the footer's logout handler
                            // runs on the scheduler.
                            Helper.WriteToLogFile("#######RetryConnection = LogOUT");
                            MainFrameControl.footerUserControl.mnuLogout_Click(null, null);
                        }, System.Threading.CancellationToken.None, TaskCreationOptions.None, MainFrame.Current);
                }
                else
                {
                    Helper.WriteToLogFile("MainFrameNetwork.cs RetryConnection = Lock RetryConnection timer Enable");
                }

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MainFrameSync.cs RetryConnection_Click = " + ex.Message);
            }
        }


        /// <summary>
        /// Arms the 15-second retry lock. It stops any previous lock timer, creates a new one and
        /// lets its first Elapsed disable and dispose it, so the lock holds for one interval.
        /// </summary>
        private void StartLockTimer()
        {
            try
            {
                Helper.WriteToLogFile("MainFrameNetwork.cs Inside = RunLockTimer");
                if (LockTimer != null)
                {
                    LockTimer.Enabled = false;
                    LockTimer.Stop();
                }
                LockTimer = new System.Timers.Timer();
                LockTimer.Enabled = true;
                LockTimer.Interval = 15000;
                LockTimer.Elapsed -= new ElapsedEventHandler(DisposeLockTimerEvent);
                LockTimer.Elapsed += new ElapsedEventHandler(DisposeLockTimerEvent);
                LockTimer.Start();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MainFrameNetwork.cs RunLockTimer = " + ex.Message);
            }
        }
        /// <summary>
        /// Releases the retry lock by disabling and disposing LockTimer. The reference stays set,
        /// and CheckLockTimer treats a disabled timer as unlocked; the field is cleared only if
        /// disposal throws.
        /// </summary>
        private void DisposeLockTimerEvent(Object sender, ElapsedEventArgs e)
        {
            try
            {
                if (LockTimer != null)
                {
                    Helper.WriteToLogFile("MainFrameNetwork.cs OnLockTimerEvent = Stop Lock Method Timer", LoggingLevel.Detailed);
                    LockTimer.Enabled = false;
                    LockTimer.Stop();
                    LockTimer.Dispose();
                }
            }
            catch (Exception ex)
            {
                LockTimer = null;
                Helper.WriteToLogFile("MainFrameNetwork.cs RunLockTimer = " + ex.Message);
            }
        }

        /// <summary>
        /// Same pattern as StartLockTimer but with a 5-second interval. AddressChangedCallback uses
        /// it to re-run the available path at most once per 5 seconds from the static error state.
        /// </summary>
        private void StartLockTimer_UnableConnect()
        {
            try
            {
                Helper.WriteToLogFile("MainFrameNetwork.cs Inside = StartLockTimer_UnableConnect");
                if (LockTimer_UnableConnect != null)
                {
                    LockTimer_UnableConnect.Enabled = false;
                    LockTimer_UnableConnect.Stop();
                }
                LockTimer_UnableConnect = new System.Timers.Timer();
                LockTimer_UnableConnect.Enabled = true;
                LockTimer_UnableConnect.Interval = 5000;
                LockTimer_UnableConnect.Elapsed -= new ElapsedEventHandler(DisposeLockTimerEventLockTimer_UnableConnect);
                LockTimer_UnableConnect.Elapsed += new ElapsedEventHandler(DisposeLockTimerEventLockTimer_UnableConnect);
                LockTimer_UnableConnect.Start();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MainFrameNetwork.cs StartLockTimer_UnableConnect = " + ex.Message);
            }
        }
        /// <summary>
        /// Ends the 5-second lock the same way DisposeLockTimerEvent ends the retry lock.
        /// </summary>
        private void DisposeLockTimerEventLockTimer_UnableConnect(Object sender, ElapsedEventArgs e)
        {
            try
            {
                if (LockTimer_UnableConnect != null)
                {
                    Helper.WriteToLogFile("MainFrameNetwork.cs DisposeLockTimerEventLockTimer_UnableConnect = Stop Lock Method Timer", LoggingLevel.Detailed);
                    LockTimer_UnableConnect.Enabled = false;
                    LockTimer_UnableConnect.Stop();
                    LockTimer_UnableConnect.Dispose();
                }
            }
            catch (Exception ex)
            {
                LockTimer_UnableConnect = null;
                Helper.WriteToLogFile("MainFrameNetwork.cs DisposeLockTimerEventLockTimer_UnableConnect = " + ex.Message);
            }
        }
        /// <summary>
        /// Countdown timer that calls OnTimedEvent each second. Null or disabled means no countdown
        /// is running, which several handlers check before acting.
        /// </summary>
        private static System.Timers.Timer ErrorTimer = null;
        /// <summary>
        /// Retry lock armed by RetryConnection for 15 seconds.
        /// </summary>
        private static System.Timers.Timer LockTimer = null;
        /// <summary>
        /// Lock armed by AddressChangedCallback for 5 seconds.
        /// </summary>
        private static System.Timers.Timer LockTimer_UnableConnect = null;
        /// <summary>
        /// The parameter shadows the static LockTimer field, so the same check serves both locks.
        /// It returns true only when the given timer exists and is enabled; null, disabled or a
        /// throwing check all return false.
        /// </summary>
        private bool CheckLockTimer(System.Timers.Timer LockTimer)
        {
            try
            {
                if (LockTimer != null && LockTimer.Enabled)
                {
                    Helper.WriteToLogFile("MainFrameNetwork.cs LockTimer = True", LoggingLevel.Detailed);
                    return true;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MainFrameNetwork.cs CheckLockTimer = " + ex.Message);
            }
            Helper.WriteToLogFile("MainFrameNetwork.cs LockTimer = false", LoggingLevel.Detailed);
            return false;
        }
        /// <summary>
        /// Shows only the network-unavailable grid on both screens, leaving the text blocks inside
        /// it as they are.
        /// </summary>
        internal void VisibaleRetryGrid()
        {
            MainFrameControl.gridNetworkUnavailable.Visibility = Visibility.Visible;

            if (MainFrameControl.tabchatscreen != null)
            {
                MainFrameControl.tabchatscreen.gridNetworkUnavailable.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Switches the banner content from the error text to the Connecting indicator on both
        /// screens. Showing the main txtConnecting can fire its IsVisibleChanged handler, which
        /// starts the dot animation. Callers here run it from scheduled tasks because it touches
        /// controls without queuing.
        /// </summary>
        internal void RetryUIUpdate(bool backGround)
        {
            Helper.WriteToLogFile("########### Mainframe_NetworkChange RetryUIUpdate backGround = " + backGround);

            MainFrameControl.txtError.Visibility = Visibility.Collapsed;
            MainFrameControl.txtConnecting.Visibility = Visibility.Visible;
            if (MainFrameControl.tabchatscreen != null)
            {
                MainFrameControl.tabchatscreen.txtError.Visibility = Visibility.Collapsed;
                MainFrameControl.tabchatscreen.txtConnecting.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Mode from session handling. 0 stops the countdown and shows the static error with no
        /// timer; 1 enters the offline path as if the socket dropped; any other value shows the
        /// grid with Connecting. It is also called with 0 on a StopTimer re-authentication failure.
        /// </summary>
        private void InvalidSessionHandling__RetryConnection(int Mode)
        {
            try
            {
                Task.Factory.StartNew(() =>
                {
                    if (Mode == 0)
                    {
                        Helper.WriteToLogFile("InvalidSessionHandling__RetryConnection StopRetry = ");
                        DisposeTimer();
                        UpdateErrorMessageWithTime(true);
                    }
                    else if (Mode == 1)
                    {
                        Helper.WriteToLogFile("InvalidSessionHandling__RetryConnection Start Timer = ");
                        SocketEngineStatus_SocketStatusChanged(false, false);
                    }
                    else
                    {
                        Helper.WriteToLogFile("InvalidSessionHandling__RetryConnection Restart Timer Again = ", LoggingLevel.Detailed);
                        VisibaleRetryGrid();
                        RetryUIUpdate(false);
                    }
                }, System.Threading.CancellationToken.None, TaskCreationOptions.None, MainFrame.Current);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MainFrameSync.cs InvalidSessionHandling__RetryConnection = " + ex.Message);
            }
        }

        /// <summary>
        /// Acts only while the socket is down for a logged-in user. NoTimer false shows the error
        /// with retry text for a running countdown; true shows the static error.
        /// </summary>
        void CheckConnectionAfterRertyNow(bool NoTimer)
        {
            try
            {
                if (!SocketEngineStatus.GetStatus() && Constants.loggedInState == 1)
                {
                    Helper.WriteToLogFile("########### CheckConnectionAfterRertyNow Restart Timer Again = " + NoTimer);
                    if (!NoTimer)
                    {
                        UpdateErrorMessageWithTime(NoTimer);
                    }
                    else
                    {
                        // Advances the countdown counter by one even though no countdown text is
                        // shown.
                        timerStartValue++;
                        UpdateErrorMessageWithTime(NoTimer);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MainFrameSync.cs CheckConnectionAfterRertyNow = " + ex.Message);
            }
        }

        /// <summary>
        /// Begins a fresh countdown. It disposes the old ErrorTimer, takes the length from
        /// getNetworkTimerBasedOnLastMessageActivityTime and calls OnTimedEvent every 1000 ms. It
        /// checks neither login nor socket state itself; the first tick does, and collapses the UI
        /// if either rules out a countdown.
        /// </summary>
        private void StartTimer()
        {
            DisposeTimer();
            Helper.WriteToLogFile("########### Mainframe_NetworkChange StartTimer = ", LoggingLevel.Detailed);
            timerElapseValue = MainFrameControl.getNetworkTimerBasedOnLastMessageActivityTime(null);
            timerStartValue = 0;
            ErrorTimer = new System.Timers.Timer();
            ErrorTimer.Enabled = true;
            ErrorTimer.Interval = 1000;
            ErrorTimer.Elapsed -= new ElapsedEventHandler(OnTimedEvent);
            ErrorTimer.Elapsed += new ElapsedEventHandler(OnTimedEvent);
            ErrorTimer.Start();
        }

        /// <summary>
        /// Stops and disposes ErrorTimer but keeps the reference, so callers test Enabled rather
        /// than null to know whether a countdown is running.
        /// </summary>
        private void DisposeTimer()
        {
            try
            {
                Helper.WriteToLogFile("OnTimedEvent DisposeTimer", true, LoggingLevel.Detailed);
                if (ErrorTimer != null)
                {
                    ErrorTimer.Enabled = false;
                    ErrorTimer.Elapsed -= new ElapsedEventHandler(OnTimedEvent);
                    ErrorTimer.Stop();
                    ErrorTimer.Dispose();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OnTimedEvent DisposeTimer" + ex.Message, true, LoggingLevel.Simple);
            }
        }

        /// <summary>
        /// Handles OS address changes. If availability differs from the stored flag, it stores the
        /// new value and runs the matching path. If both say available, it looks for a banner left
        /// in its static error state with no countdown or animation running, then re-runs the
        /// available path at most once per 5 seconds. Each ReportAvailability call queries again,
        /// so the logged, compared and stored values are separate readings.
        /// </summary>
        void AddressChangedCallback(object sender, EventArgs e)
        {
            try
            {
                Helper.WriteToLogFile("Mainframe_NetworkChange---AddressChangedCallback:: Internet = " + ReportAvailability());
                if (MainFrameControl.isNetworkAvailable != ReportAvailability())
                {
                    MainFrameControl.isNetworkAvailable = ReportAvailability();
                    DoAvailabilityChanged(MainFrameControl.isNetworkAvailable);
                }
                else if (ReportAvailability() && MainFrameControl.isNetworkAvailable)
                {
                    Helper.WriteToLogFile("Mainframe_NetworkChange---AddressChangedCallback:: Internet 1 = " + ReportAvailability() + "MainFrameControl.isNetworkAvailable = " + MainFrameControl.isNetworkAvailable);
                    if (ErrorTimer == null || !ErrorTimer.Enabled)
                    {
                        if (ConnectingTimerTimer == null || !ConnectingTimerTimer.Enabled)
                        {
                            Task.Factory.StartNew(() =>
                            {
                                // This combination (grid shown, retry text and Connecting both
                                // hidden) is the static error that
                                // UpdateErrorMessageWithTime(true) leaves.
                                if (MainFrameControl.gridNetworkUnavailable.Visibility == Visibility.Visible && MainFrameControl.txtRetryTimer.Visibility == Visibility.Collapsed && MainFrameControl.txtConnecting.Visibility == Visibility.Collapsed)
                                {
                                    Helper.WriteToLogFile("Mainframe_NetworkChange---AddressChangedCallback:: Internet 2 = " + ReportAvailability());
                                    if (!CheckLockTimer(LockTimer_UnableConnect))
                                    {
                                        StartLockTimer_UnableConnect();
                                        DoAvailabilityChanged(MainFrameControl.isNetworkAvailable);
                                    }
                                }
                            }, System.Threading.CancellationToken.None, TaskCreationOptions.None, MainFrame.Current);
                        }
                    }
                }                
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("AddressChangedCallback" + ex.Message, true, LoggingLevel.Simple);
            }
        }

        /// <summary>
        /// Queues the matching path on the scheduler; each path re-checks ReportAvailability before
        /// acting, so a stale Network value is checked again.
        /// </summary>
        public void DoAvailabilityChanged(bool Network)
        {
            try
            {
                if (Network)
                {
                    Helper.WriteToLogFile("Mainframe_NetworkChange---DoAvailabilityChanged inside Network Available");
                    Task.Factory.StartNew(() =>
                    {
                        AfterNetworkAvilable();
                    }, System.Threading.CancellationToken.None, TaskCreationOptions.None, MainFrame.Current);
                }
                else
                {
                    Helper.WriteToLogFile("Mainframe_NetworkChange---DoAvailabilityChanged inside Network Not Available");
                    Task.Factory.StartNew(() =>
                    {
                        AfterNetworkUnavailable();
                    }, System.Threading.CancellationToken.None, TaskCreationOptions.None, MainFrame.Current);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile(ex.Message, true, LoggingLevel.Simple);
            }
        }

        /// <summary>
        /// Reconnect path after the network returns or the machine resumes. When the network is
        /// available and the user is logged in, it restarts the countdown, releases the retry lock
        /// and retries with ForceRetry true. When the network is still unavailable, it starts a
        /// countdown regardless of login, and the first tick collapses the UI if the user is logged
        /// out. Available but logged out does nothing.
        /// </summary>
        private void AfterNetworkAvilable()
        {
            try
            {
                //after network available 
                if (ReportAvailability())
                {
                    Helper.WriteToLogFile("MainFrame---DoAvailabilityChanged inside Network Available UpdateDelegate");

                    if (Constants.loggedInState == 1)
                    {
                        try
                        {
                            MainFrameControl.isNetworkAvailable = true;
                            if (ErrorTimer != null)
                            {
                                ErrorTimer.Stop();
                                ErrorTimer.Enabled = false;
                            }
                            StartTimer();
                            // Releasing the lock first means the forced retry below is not dropped
                            // by a lock left from an earlier attempt.
                            DisposeLockTimerEvent(null, null);
                            Helper.WriteToLogFile("****** Fire  InvalidSessionHandler.RestartPushEngine()");
                            // ForceRetry true sets ForceRetryConnection, which stops a following
                            // re-authentication failure from starting another countdown.
                            RetryConnection(true, true);
                        }
                        catch (Exception ex)
                        {
                            Helper.WriteToLogFile("AfterNetworkAvilable" + ex.Message, true, LoggingLevel.Simple);
                        }
                    }
                }
                else
                {
                    StartTimer();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MainFrame.cs  DoAvailabilityChanged Ex_" + ex.Message);
            }
        }

        /// <summary>
        /// Runs only when the OS still reports no network and a user is logged in. It marks the
        /// flag and records the socket as down in SocketEngineStatus, changing no UI directly.
        /// </summary>
        private void AfterNetworkUnavailable()
        {
            if (!ReportAvailability() && Constants.loggedInState == 1)
            {
                Helper.WriteToLogFile("MainFrame---DoAvailabilityChanged inside Network Not Available UpdateDelegate");
                try
                {
                    MainFrameControl.isNetworkAvailable = false;
                    SocketEngineStatus.SetStatus(false, false);
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile(ex.Message, true, LoggingLevel.Simple);
                }
            }
        }

        /// <summary>
        /// It does not touch the grid itself. It passes the flag to the tab chat screen and to
        /// RefreshFenroDorSyncIcons, and only for a logged-in user with a MainFrame present.
        /// </summary>
        internal void ShowNetworkUnavailableGrid(bool isNetworkAvilable)
        {
            try
            {
                if (MainFrameControl != null && Constants.loggedInState == 1)
                {
                    Helper.WriteToLogFile("-------Calling setGridNetworkUnavailableVisibilityBasedOnRetryTimer from ShowNetworkUnavailableGrid");
                    SetNetworkavailbality(isNetworkAvilable);
                    MainFrameControl.RefreshFenroDorSyncIcons(isNetworkAvilable);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MainFrame_Push_Socket.cs ShowNetworkUnavailableGrid= " + ex.Message);
            }
        }

        /// <summary>
        /// On suspend, it records sync status, clears the sync table and runtime data, resets the
        /// tray icon and sync status text, and refreshes the header time. On resume, it stamps the
        /// login request time, clears the sync table and, for a logged-in user, runs the
        /// network-available path and restarts sync if enabled. Any mode that gets through without
        /// an exception ends by sending the battery state through SocketEngine.
        /// </summary>
        void SystemEvents_PowerModeChanged(object sender, Microsoft.Win32.PowerModeChangedEventArgs e)
        {
            try
            {
                if (e.Mode == Microsoft.Win32.PowerModes.Suspend)
                {
                    Helper.WriteToLogFile("########### Mainframe_NetworkChange SystemEvents_PowerModeChanged SUSPEND = ", LoggingLevel.Detailed);
                    MainFrameControl.updateSyncStatus();
                    MainFrameControl.fenrodorsyncHandler.dataTable = new DataTable();
                    MainFrameControl.SetNotificationIcon("Normal");
                    MainFrameControl.ClearRuntimeData();


                    Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = "Up to date";
                    MainFrameControl.FileSyncStatusActivity.setLastSyncTimeToHeader();
                    // new DateTime() is DateTime.MinValue, used here as the reset value for the
                    // sync start time.
                    Constants.FENRODOR_STARTSYNC_TIME = new DateTime();
                }
                else if (e.Mode == Microsoft.Win32.PowerModes.Resume)
                {
                    Helper.WriteToLogFile("########### Mainframe_NetworkChange SystemEvents_PowerModeChanged RESUME = ", LoggingLevel.Detailed);
                    Constants.LAST_LOGIN_REQUEST_TIME = DateTime.Now;
                    MainFrameControl.fenrodorsyncHandler.dataTable = new DataTable();
                    Constants.FENRODOR_STARTSYNC_TIME = new DateTime();
                    if (Constants.loggedInState == 1)
                    {
                        Helper.WriteToLogFile("MainFrame_Push_Socket---SystemEvents_PowerModeChanged::Resume calling Hyperlink_Click");
                        // Called directly rather than through DoAvailabilityChanged, so it runs
                        // synchronously inside this handler instead of being queued on the
                        // scheduler.
                        AfterNetworkAvilable();
                        if (DocUserConfig.document.isFenroDorSyncEnabled)
                        {
                            Helper.WriteToLogFile("SystemEvents_PowerModeChanged");
                            Task.Factory.StartNew(() =>
                            {
                                // Sync start is queued on the scheduler after the available path
                                // has run.
                                MainFrameControl.StartSync();
                            }, System.Threading.CancellationToken.None, TaskCreationOptions.None, MainFrame.Current);
                        }
                    }
                }

                SocketEngine.Send("mfwtosync=IsRunningOnBattery:" + MainFrame.IsRunningOnBattery);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SystemEvents_PowerModeChanged = mode" + ex.Message, LoggingLevel.Simple, null, true);
            }
        }

        /// <summary>
        /// Wraps NetworkStatus.IsNetworkAvailable with a detailed log line; each call queries
        /// again, so repeated calls can disagree if the network changes between them.
        /// </summary>
        public bool ReportAvailability()
        {
            bool retVal = false;
            if (NetworkStatus.IsNetworkAvailable())
            {
                Helper.WriteToLogFile("########### Mainframe_NetworkChange ReportAvailability TRUE = ", LoggingLevel.Detailed);
                retVal = true;
            }
            else
            {
                Helper.WriteToLogFile("########### Mainframe_NetworkChange ReportAvailability FALSE = ", LoggingLevel.Detailed);
                retVal = false;
            }
            return retVal;
        }
        /// <summary>
        /// Forwards availability to the tab chat screen if it exists; the main window is not
        /// touched here.
        /// </summary>
        public void SetNetworkavailbality(bool isNetworkAvailable)
        {
            try
            {
                if (MainFrameControl.tabchatscreen != null)
                {
                    MainFrameControl.tabchatscreen.NetworkChange_NetworkAvailabilityChanged(isNetworkAvailable);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Mainframe_NetworkChange Exception -  " + ex.Message, LoggingLevel.Simple, null, true);
            }
        }

        /// <summary>
        /// Switches the tray and window icons to the offline images. For a logged-in user, it also
        /// sets the presence to REFRESH while keeping the custom status text. A failure in that
        /// presence call is swallowed without logging, and the icons are set before it.
        /// </summary>
        internal void setOfflineLogo()
        {
            try
            {
                if (MainFrameControl != null)
                {
                    Helper.WriteToLogFile("########### Mainframe_NetworkChange setOfflineLogo = ", LoggingLevel.Detailed);
                    MainFrameControl.mainApplicationWindowObject.MyNotifyIcon.Icon = Resources.FenroDor_Offline;
                    var imageUri = new Uri("pack://application:,,,/Resources/Common/FenroDor_Offline.ico", UriKind.RelativeOrAbsolute);
                    MainFrameControl.mainApplicationWindowObject.Icon = BitmapFrame.Create(imageUri);
                    if (Constants.loggedInState == 1)
                    {
                        try
                        {
                            Helper.WriteToLogFile("setOfflineLogo setting presence to  :: STR_REFRESH ::" + Constants.STR_CUSTOMSTATUS_TEXT);
                            MainFrameControl.headertabUserControl.SetPresenceandCustomStatus("REFRESH", Constants.STR_CUSTOMSTATUS_TEXT);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Mainframe_NetworkChange.cs setOfflineLogo ex=" + ex.Message + ex.StackTrace, LoggingLevel.Simple, null, true);
            }
        }

        /// <summary>
        /// Restores the online tray and window icons and refreshes the current tab chat screen.
        /// </summary>
        internal void SetOnlineLogo()
        {
            try
            {
                Helper.WriteToLogFile("########### Mainframe_NetworkChange SetOnlineLogo = ", LoggingLevel.Detailed);
                if (MainFrameControl != null)
                {
                    MainFrameControl.mainApplicationWindowObject.MyNotifyIcon.Icon = Resources.FenroDor;
                    var imageUri = new Uri("pack://application:,,,/Resources/Common/FenroDor.ico", UriKind.RelativeOrAbsolute);
                    MainFrameControl.mainApplicationWindowObject.Icon = BitmapFrame.Create(imageUri);
                    MainFrameControl.RefreshCurrentTabChatScreen();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Mainframe_NetworkChange.cs SetOnlineLogo ex=" + ex.Message + ex.StackTrace, LoggingLevel.Simple, null, true);
            }
        }

        /// <summary>
        /// Drives the Connecting dot animation every 100 ms; AddressChangedCallback also reads it
        /// being enabled as a retry in progress.
        /// </summary>
        private static System.Timers.Timer ConnectingTimerTimer;
        /// <summary>
        /// Starts the animation timer when txtConnecting becomes visible with the socket still
        /// down, replacing any previous one. It stops the timer when the socket is up or the text
        /// is hidden. Only the main window's txtConnecting is hooked; the tab chat copy follows
        /// through OnConnectingEvent.
        /// </summary>
        private void txtConnecting_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                if (MainFrameControl.txtConnecting.Visibility == Visibility.Visible)
                {
                    if (SocketEngineStatus.GetStatus())
                    {
                        DisposeConnectingTimerTimer();
                        return;
                    }
                    Helper.WriteToLogFile("########### Mainframe_NetworkChange txtConnecting_IsVisibleChanged VISIBLE = ", LoggingLevel.Detailed);
                    if (ConnectingTimerTimer != null)
                    {
                        ConnectingTimerTimer.Enabled = false;
                        ConnectingTimerTimer.Stop();
                    }
                    ConnectingTimerTimer = new System.Timers.Timer();
                    ConnectingTimerTimer.Enabled = true;
                    ConnectingTimerTimer.Interval = 100;
                    ConnectingTimerTimer.Elapsed -= new ElapsedEventHandler(OnConnectingEvent);
                    ConnectingTimerTimer.Elapsed += new ElapsedEventHandler(OnConnectingEvent);
                    ConnectingTimerTimer.Start();
                }
                else
                {
                    Helper.WriteToLogFile("########### Mainframe_NetworkChange txtConnecting_IsVisibleChanged COLLAPSED = ", LoggingLevel.Detailed);
                    DisposeConnectingTimerTimer();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Mainframe_NetworkChange.cs txtConnecting_IsVisibleChanged ex=" + ex.Message + ex.StackTrace, LoggingLevel.Simple, null, true);
            }
        }

        /// <summary>
        /// Each 100 ms tick is queued on the scheduler. If the socket is up, it stops animating and
        /// collapses the error UI; if Connecting is visible, it advances the dots; otherwise it
        /// stops the timer.
        /// </summary>
        private void OnConnectingEvent(Object sender, ElapsedEventArgs e)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    if (SocketEngineStatus.GetStatus())
                    {
                        DisposeConnectingTimerTimer();
                        Helper.WriteToLogFile("OnConnectingEvent Socket Status" + SocketEngineStatus.GetStatus(), true, LoggingLevel.Simple);
                        CollapsedErrorUI();
                        return;
                    }

                    if (MainFrameControl.txtConnecting.Visibility == Visibility.Visible)
                    {
                        // Removing "Connecting." leaves only the extra dots, so their count is the
                        // animation step. Trace: "Connecting." gives 0, which becomes 1 and the
                        // text "Connecting..". After 6 extra dots the step wraps to 0, so the text
                        // cycles through 1 to 7 dots.
                        int count = MainFrameControl.txtConnecting.Text.ToString().Replace("Connecting.", string.Empty).Length;
                        if (count < 6)
                        {
                            count++;
                        }
                        else
                        {
                            count = 0;
                        }
                        MainFrameControl.txtConnecting.Text = "Connecting.".PadRight("Connecting.".Length + count, '.');
                        // The tab chat copy mirrors the main text only while it is visible.
                        if (MainFrameControl.tabchatscreen != null && MainFrameControl.tabchatscreen.txtConnecting.Visibility == Visibility.Visible)
                        {
                            MainFrameControl.tabchatscreen.txtConnecting.Text = MainFrameControl.txtConnecting.Text;
                        }
                    }
                    else
                    {
                        DisposeConnectingTimerTimer();
                        Helper.WriteToLogFile("OnConnectingEvent Socket Status" + SocketEngineStatus.GetStatus(), true, LoggingLevel.Simple);
                    }
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("Mainframe_NetworkChange.cs OnConnectingEvent ex=" + ex.Message + ex.StackTrace, LoggingLevel.Simple, null, true);
                }
            }, System.Threading.CancellationToken.None, TaskCreationOptions.None, MainFrame.Current);
        }
        /// <summary>
        /// Stops and disposes the animation timer but keeps the reference; the Enabled check in
        /// AddressChangedCallback then reads it as idle.
        /// </summary>
        private void DisposeConnectingTimerTimer()
        {
            try
            {
                if (ConnectingTimerTimer != null)
                {
                    Helper.WriteToLogFile("########### Mainframe_NetworkChange DisposeConnectingTimerTimer = ", LoggingLevel.Detailed);
                    ConnectingTimerTimer.Enabled = false;
                    ConnectingTimerTimer.Stop();
                    ConnectingTimerTimer.Dispose();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Mainframe_NetworkChange.cs DisposeConnectingTimerTimer ex=" + ex.Message + ex.StackTrace, LoggingLevel.Simple, null, true);
            }
        }
    }

}
