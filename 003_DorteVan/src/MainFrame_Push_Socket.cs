/*
 * Connects a MainFrame to three message sources: the push engine, local named-pipe servers, and a
 * periodic broadcast timer. InitializeSocketConnection starts PushEngine on its own STA thread and
 * subscribes this class to the engine's static events. Status changes go through a connectivity
 * check with timed retries before chat and inbox refreshes run on the MainFrame.Current scheduler.
 * Received pushes go to MainPushHandler, and rejected sessions go to a shared
 * InvalidSessionHandling. Pipe data is wrapped in SocketNotificationEventArgs and dispatched on
 * the UI thread by its leading keyword. The timer tick sends a heartbeat and sync messages through
 * SocketEngine.
 */
using DorteVan.PushHandling;
using SeldaTra;
using Newtonsoft.Json.Linq;
using System;
using System.Data;
using System.Linq;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace DorteVan
{
    /// <summary>
    /// Every instance builds its own MainPushHandler and InvalidSessionHandling from the MainFrame
    /// given to the constructor and routes socket, pipe and timer events to them or to that frame.
    /// </summary>
    public class MainFrame_Push_Socket
    {
        #region Private Variables

        /// <summary>
        /// Most entry points check this for null before doing any work. Where they skip the check,
        /// a null frame raises an exception inside their own try/catch, which logs it.
        /// </summary>
        protected MainFrame MainFrameControl;
        /// <summary>
        /// Receives socket status updates and pushed messages, and is the target of the
        /// notification pass-through methods at the end of the class.
        /// </summary>
        MainPushHandler mainPushHandler;

        /// <summary>
        /// Public and shared by both invalid-session handlers. Each handler rebuilds it if it is
        /// null before calling InvalidSession. It is reset after every evaluated socket-status
        /// change.
        /// </summary>
        public InvalidSessionHandling invalidSessionHandling;
        /// <summary>
        /// Thread that runs PushEngine.StartEngine. A new call to InitializeSocketConnection aborts
        /// it, and ClosePushEngine aborts it as well.
        /// </summary>
        private Thread SocketEngionThread;

        /// <summary>
        /// Counts connectivity checks that failed while the engine reported a connected status. It
        /// is written from thread-pool tasks. It returns to 0 after the 13th failure or when the
        /// reconnect refresh runs.
        /// </summary>
        private int errorInternet = 0;

        #endregion

        #region Constructor

        /// <summary>
        /// Initialize MainFrame_Push_Socket class. 
        /// </summary>
        /// <param name="mainFrame">MainFrame class object</param>
        public MainFrame_Push_Socket(MainFrame mainFrame)
        {
            this.MainFrameControl = mainFrame;
            // MainFrameControl must be assigned first, because both helpers are built from it.
            mainPushHandler = new MainPushHandler(MainFrameControl);
            invalidSessionHandling = new InvalidSessionHandling(this, MainFrameControl);
        }

        #endregion

        #region Common Methods for Push Sockt

        /// <summary>
        /// Acts only when the logged-in state is LOGGED_IN_LIST_ACTIVE. If sync is unconfigured, it
        /// sets only the status text. If sync is configured, an unpaused document resumes sync when
        /// the helper reports sync running, and a paused document only shows the paused icon.
        /// </summary>
        internal void AfterSocketConnect()
        {
            try
            {
                if (MainFrameControl != null)
                {
                    if (Constants.loggedInState == MFW_Session_State.LOGGED_IN_LIST_ACTIVE)
                    {
                        if (!MainFrame.isFenroDorSyncConfigured)
                        {
                            // Status text that the sync status label shows until sync has been
                            // configured.
                            Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = Constants.loggedInState == MFW_Session_State.LOGGED_IN_LIST_ACTIVE ? "Configure Sync to start syncing" : "Sync is not possible at this time. Please login to start syncing.";
                        }
                        else if (Constants.loggedInState != MFW_Session_State.LOGGED_IN_LIST_ACTIVE)
                        {
                            Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = "Sync is not possible at this time. Please login to start syncing.";
                        }
                        else
                        {
                            Helper.WriteToLogFile("Inside AfterSocketConnect", LoggingLevel.RELASE_BUILD_LOGS);
                            // Both the resume branch and the pause branch need a loaded
                            // DocUserConfig.document. With a null document, neither the icon nor
                            // the sync state changes.
                            if (DocUserConfig.document != null && DocUserConfig.document.pause == false && MainFrame.isFenroDorSyncConfigured)
                            {
                                // When the document is unpaused but the helper reports that sync
                                // is not running, this method leaves the UI and sync untouched.
                                if (Helper.IsFenroDorSyncRunning())
                                {
                                    MainFrameControl.SetNotificationIcon("Sync Resuming");

                                    // The label shows whatever status string Constants holds at
                                    // this moment. Nothing in this block assigns it first.
                                    MainFrameControl.FileSyncStatusActivity.lblSyncStatus.Text = Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS;
                                    // The pack URI loads the syncing icon from the application's
                                    // own resources.
                                    MainFrameControl.FileSyncStatusActivity.imgSyncStatus.Source = Helper.GetBitmapImage("pack://application:,,,/Resources/Common/syncing.png", UriKind.Absolute);
                                    // Sync starts only after the notification icon, label and
                                    // image have been updated.
                                    MainFrameControl.fileSyncControl.Start_Sync();
                                }
                            }
                            else if (DocUserConfig.document != null && DocUserConfig.document.pause == true && MainFrame.isFenroDorSyncConfigured)
                            {
                                MainFrameControl.SetNotificationIcon("Sync Paused");
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // All failures here are logged and swallowed, so a caller never sees an exception
                // from this method.
                Helper.WriteToLogFile("MainFrame_Push_Socket.cs AfterSocketConnect= " + ex.Message, LoggingLevel.RELASE_BUILD_LOGS);
            }
        }

        /// <summary>
        /// Starts or restarts the push engine for one session. A null or empty session id goes
        /// straight to invalid-session handling and returns, so no thread is started and the window
        /// size is not set. Otherwise a fresh engine thread is created. The window's maximum size
        /// is then capped synchronously on the UI thread.
        /// </summary>
        internal void InitializeSocketConnection(string strpush_url, string strUserID, string strUserName, string strUserImgSourceFile, string strSessionID, string secondaryPushUrl, int lastSuccessfullPort)
        {
            try
            {
                if (String.IsNullOrEmpty(strSessionID))
                {
                    // The empty id takes the same path as a session the engine rejects.
                    PushEngine_SocketInvalidSessionid(strSessionID);
                    return;
                }

                if (MainFrameControl != null)
                {
                    Helper.WriteToLogFile("inside MainFrame InitializeSocketConnection Before Calling StartClient", LoggingLevel.TEST_ONLY_EVENTS);

                    // Any engine thread from an earlier call is aborted before its replacement is
                    // created.
                    if (SocketEngionThread != null)
                    {
                        SocketEngionThread.Abort();
                    }

                    SocketEngionThread = new Thread(() =>
                    {
                        // PushData is built inside the new thread from the captured parameters, so
                        // each restart uses the values from its own call.
                        PushData pushData = new PushData(strpush_url, strUserID, strUserName, strUserImgSourceFile, strSessionID, secondaryPushUrl, lastSuccessfullPort);

                        // These events are static. Removing each handler before adding it keeps
                        // repeated calls from stacking duplicate subscriptions, and removing a
                        // handler that was never added does nothing in C#.
                        SocketEngineStatus.SocketStatusChanged -= PushEngine_SocketStatus;
                        PushEngine.SocketReceiveMessages -= PushEngine_SocketReceiveMessages;

                        SocketEngineStatus.SocketStatusChanged += PushEngine_SocketStatus;
                        PushEngine.SocketReceiveMessages += PushEngine_SocketReceiveMessages;

                        PushEngine.SocketInvalidSessionid -= PushEngine_SocketInvalidSessionid;
                        PushEngine.SocketInvalidSessionid += PushEngine_SocketInvalidSessionid;

                        MainPushHandler.SocketInvalidSessionid -= MainPushHandler_SocketInvalidSessionid;
                        MainPushHandler.SocketInvalidSessionid += MainPushHandler_SocketInvalidSessionid;

                        Helper.WriteToLogFile("inside MainFrame InitializeSocketConnection Calling StartClient", LoggingLevel.TEST_ONLY_EVENTS);
                        // StartEngine runs on this dedicated thread, not on the caller's thread.
                        PushEngine.StartEngine(pushData);

                    });

                    // SetApartmentState must be called before Start. Calling it on a running
                    // thread throws.
                    SocketEngionThread.SetApartmentState(ApartmentState.STA);
                    SocketEngionThread.Start();
                }

                // Dispatcher.Invoke blocks the caller until the UI thread has applied both limits.
                MainFrameControl.Dispatcher.Invoke(() =>
                {
                    try
                    {

                        // Screen.PrimaryScreen.Bounds comes from Windows Forms and gives the
                        // primary monitor's size. The window's maximum width and height are set to
                        // it.
                        MainFrameControl.mainApplicationWindowObject.MaxWidth = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width;
                        MainFrameControl.mainApplicationWindowObject.MaxHeight = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height;
                    }
                    catch (Exception ex1)
                    {
                        Helper.WriteToLogFile("UC_LoginScreeb.cs  InitializeSocketConnection Ex_" + ex1.Message, LoggingLevel.RELASE_BUILD_LOGS);
                    }
                });
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MainFrame_Push_Socket.cs InitializeSocketConnection Ex_= " + ex.Message, LoggingLevel.RELASE_BUILD_LOGS);
            }
        }

        /// <summary>
        /// Mirrors PushEngine_SocketInvalidSessionid but has no try/catch, so an exception from
        /// InvalidSession propagates to whatever raised MainPushHandler's event.
        /// </summary>
        private void MainPushHandler_SocketInvalidSessionid(string sessionId)
        {
            Helper.WriteToLogFile("Inside Fire MainPushHandler_SocketInvalidSessionid Event = ", LoggingLevel.RELASE_BUILD_LOGS);
            if (invalidSessionHandling != null)
            {
                invalidSessionHandling.InvalidSession(sessionId);
            }
            else
            {
                // The field is public and can be null at this point, so a fresh handler is built
                // before use.
                invalidSessionHandling = new InvalidSessionHandling(this, MainFrameControl);
                invalidSessionHandling.InvalidSession(sessionId);
            }
        }

        /// <summary>
        /// Reached both from the engine's static event and directly from InitializeSocketConnection
        /// when the session id is empty. Failures are logged, not rethrown.
        /// </summary>
        private void PushEngine_SocketInvalidSessionid(string sessionId)
        {
            Helper.WriteToLogFile("Inside Fire PushEngine_SocketInvalidSessionid Event = ", LoggingLevel.RELASE_BUILD_LOGS);
            try
            {
                if (invalidSessionHandling != null)
                {
                    invalidSessionHandling.InvalidSession(sessionId);
                }
                else
                {
                    // Rebuilds the shared handler the same way the constructor does, then reports
                    // the session.
                    invalidSessionHandling = new InvalidSessionHandling(this, MainFrameControl);
                    invalidSessionHandling.InvalidSession(sessionId);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MainFrame_Push_Socket.cs PushEngine_SocketEmptySessionid Ex_= " + ex.Message, LoggingLevel.RELASE_BUILD_LOGS);
            }
        }

        /// <summary>
        /// Called at the end of every connected-status evaluation, whatever the engine status
        /// turned out to be.
        /// </summary>
        private void ResetInvalidSessionHandling()
        {
            Helper.WriteToLogFile("Inside Fire ResetInvalidSessionHandling Event = ", LoggingLevel.RELASE_BUILD_LOGS);
            try
            {
                if (invalidSessionHandling != null)
                {
                    invalidSessionHandling.Reset();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MainFrame_Push_Socket.cs ResetInvalidSessionHandling Ex_= " + ex.Message, LoggingLevel.RELASE_BUILD_LOGS);
            }
        }

        /// <summary>
        /// Runs on Task.Run, so the engine thread that raised the event is not held up. A false
        /// Status does nothing. A true Status first checks that CurrentSite.URL is reachable. If it
        /// is, work is queued on the MainFrame.Current scheduler. If it is not, the check is
        /// retried every 5 s while the engine still reports connected. refreshSession is passed
        /// along only to those retries.
        /// </summary>
        private void PushEngine_SocketStatus(bool Status, bool refreshSession)
        {
            Task.Run(new Action(() =>
            {
                try
                {
                    if (Status)
                    {
                        // This check is repeated on every retry. Once it succeeds, the refresh
                        // runs and the counter is not touched on this branch.
                        if (Helper.CheckConnection(MainFrameControl.CurrentSite.URL))
                        {
                            Helper.WriteToLogFile("####### AfterSocketConnect_CheckInternertAndStartRequestROR Internet Available", LoggingLevel.RELASE_BUILD_LOGS);
                            Helper.WriteToLogFile("####### AfterSocketConnect_CheckInternertAndStartRequestROR Socket Connected", LoggingLevel.RELASE_BUILD_LOGS);
                            Task.Factory.StartNew(new Action(() =>
                            {
                                // Passes the engine's live status rather than the Status argument,
                                // because that status may have changed during the connectivity
                                // check and the retries.
                                mainPushHandler.PushEngine_SocketStatus(SocketEngineStatus.GetStatus());
                                if (SocketEngineStatus.GetStatus())
                                {
                                    // On first launch, the inbox load, the refresh and a delayed
                                    // follow-up run here. Later connects use the reconnect refresh
                                    // instead, which also resets errorInternet.
                                    if (MainFrameControl.firstTimeLaunch)
                                    {
                                        Helper.WriteToLogFile("####### AfterSocketConnect_CheckInternertAndStartRequestROR Run ROR request", LoggingLevel.RELASE_BUILD_LOGS);

                                        MainFrameControl.updateUI_Login_Logout.OfficeChatLoadInbox();
                                        MainFrameControl.chatAddMenuBar.imgRefresh_MouseLeftButtonUp(null, null);
                                        // ContinueWith without a scheduler uses
                                        // TaskScheduler.Current, which inside this task is
                                        // MainFrame.Current. CallsAfterOneMin therefore runs there
                                        // 30000 ms (30 s) later.
                                        Task.Delay(30000).ContinueWith((t) =>
                                        {
                                            MainFrameControl.updateUI_Login_Logout.CallsAfterOneMin();
                                        });
                                    }
                                    else
                                    {
                                        AfterSocketConnect_CheckInternertAndStartRequestROR();
                                    }
                                }

                                // Runs whether or not the engine reported a connected status, once
                                // the reachability check has passed.
                                ResetInvalidSessionHandling();
                            }), CancellationToken.None, TaskCreationOptions.None, MainFrame.Current);
                        }
                        else
                        {
                            Helper.WriteToLogFile("####### AfterSocketConnect_CheckInternertAndStartRequestROR Not Getting Internet", LoggingLevel.RELASE_BUILD_LOGS);
                            // For example, with the socket still up, failures 1 to 12 each
                            // schedule a retry 5 s later. The 13th failure sets the counter back
                            // to 0 and marks the engine status false, after about 60 s of waiting
                            // in total.
                            errorInternet++;
                            // If the engine status is already false, the counter still rises but
                            // no retry is scheduled, so the chain ends.
                            if (SocketEngineStatus.GetStatus())
                            {
                                if (errorInternet > 12)
                                {
                                    errorInternet = 0;
                                    Helper.WriteToLogFile("####### AfterSocketConnect_CheckInternertAndStartRequestROR Start TIMER =" + errorInternet, LoggingLevel.RELASE_BUILD_LOGS);
                                    SocketEngineStatus.SetStatus(false, false);
                                }
                                else
                                {
                                    Helper.WriteToLogFile("####### AfterSocketConnect_CheckInternertAndStartRequestROR No Internet Wait for 5 Seconds", LoggingLevel.RELASE_BUILD_LOGS);
                                    // The retry re-enters the whole method with the same arguments
                                    // and starts a new Task.Run.
                                    Task.Delay(5000).ContinueWith((t) =>
                                    {
                                        PushEngine_SocketStatus(Status, refreshSession);
                                    });
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("MainFrame_Push_Socket.cs PushEngine_SocketStatus Ex_= " + ex.Message, LoggingLevel.RELASE_BUILD_LOGS);
                }

            }));
        }

        /// <summary>
        /// Refresh after a reconnect. It zeroes the failure counter first, then queues these steps
        /// in order on the MainFrame.Current scheduler: the chat menu refresh, the inbox load, and
        /// the chat tab's network-change handler with the frame's current availability flag.
        /// </summary>
        private void AfterSocketConnect_CheckInternertAndStartRequestROR()
        {
            try
            {
                errorInternet = 0;
                System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    Helper.WriteToLogFile("####### Inside AfterSocketConnect_CheckInternertAndStartRequestROR", LoggingLevel.RELASE_BUILD_LOGS);

                    //Entire chat list is reloading after socket issue

                    MainFrameControl.chatAddMenuBar.imgRefresh_MouseLeftButtonUp(null, null);
                    MainFrameControl.updateUI_Login_Logout.OfficeChatLoadInbox();
                    // The chat tab can be absent, and then only the refresh and the inbox load
                    // run.
                    if (MainFrameControl.tabchatscreen != null)
                    {
                        MainFrameControl.tabchatscreen.NetworkChange_NetworkAvailabilityChanged(MainFrameControl.isNetworkAvailable);
                    }
                }, System.Threading.CancellationToken.None, System.Threading.Tasks.TaskCreationOptions.None, MainFrame.Current);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MainFrame_Push_Socket.cs PushEngine_SocketStatus Ex_= " + ex.Message, LoggingLevel.RELASE_BUILD_LOGS);
            }
        }

        /// <summary>
        /// Disposes the engine before aborting its thread. The static event subscriptions stay in
        /// place until a later InitializeSocketConnection removes and re-adds them.
        /// </summary>
        public void ClosePushEngine()
        {
            try
            {
                //Close MFW
                PushEngine.DisposeEngine();

                if (SocketEngionThread != null)
                {
                    SocketEngionThread.Abort();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MainFrame_Push_Socket.cs ClosePushEngine Ex_= " + ex.Message, LoggingLevel.RELASE_BUILD_LOGS);
            }

        }

        /// <summary>
        /// Socket message push event.
        /// </summary>
        /// <param name="updateInformation"></param>
        private void PushEngine_SocketReceiveMessages(SocketNotificationEventArgs updateInformation,PushData pushData)
        {
            try
            {
                // A null message, or a missing handler, is dropped without logging.
                if (updateInformation != null && mainPushHandler != null)
                {
                    mainPushHandler.PushMessage(updateInformation, pushData);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MainFrame_Push_Socket.cs PushEngine_SocketReceiveMessages Ex_= " + ex.Message, LoggingLevel.RELASE_BUILD_LOGS);
            }
        }

        #endregion

        #region SocketEngine Events

        /// <summary>
        /// Socket FenroDor Sync method
        /// </summary>
        internal void FenroDorSocketConnected()
        {
            try
            {
                // When the frame is null, neither the flag nor the UI changes and the queue is not
                // drained.
                if (MainFrameControl != null)
                {
                    // Set at once on the calling thread. FenroDorSocketDisconnected clears it
                    // later, on the UI thread.
                    SeldaTra.Constants.FenroDorSync_Socket_Connected = true;
                    if (MainFrameControl.mainApplicationWindowObject != null)
                    {
                        // BeginInvoke only queues the menu update, so the drain thread below can
                        // start before the menus change.
                        MainFrameControl.Dispatcher.BeginInvoke((Delegate)new System.Action(() =>
                        {
                            try
                            {
                                MainFrameControl.setForceSyncMenuStatus(true);
                                MainFrameControl.setPauseResumeSyncMenuStatus(true);
                            }
                            catch (Exception ex1)
                            {
                                Helper.WriteToLogFile("MainFrame_Push_Socket.cs  FenroDorSocketConnected Ex_" + ex1.Message, LoggingLevel.RELASE_BUILD_LOGS);
                            }
                        }), new object[0]);
                    }

                    if (Constants.FenroDorSync_Events.Count > 0)
                    {
                        // The frame's flag allows one drain thread at a time. The thread clears
                        // the flag once it finds the queue empty.
                        if (MainFrameControl.SocketConnectedThreadRunning == false)
                        {
                            MainFrameControl.SocketConnectedThreadRunning = true;

                            Thread thread = new Thread(() =>
                            {
                                string msg = string.Empty;
                                // The count is read outside the lock and the dequeue happens
                                // inside it. Any other code that writes to the queue must lock the
                                // same object for the two to exclude each other.
                                while (Constants.FenroDorSync_Events.Count > 0)
                                {
                                    lock (Constants.FenroDorSync_Events)
                                    {
                                        try
                                        {
                                            msg = Constants.FenroDorSync_Events.Dequeue();
                                        }
                                        catch (Exception exLock)
                                        {
                                            Helper.WriteToLogFile("FenroDorSocketConnected ex=Lock" + exLock.Message, LoggingLevel.RELASE_BUILD_LOGS, null, true);
                                        }
                                    }

                                    // Each message goes to the plugin, followed by a 1000 ms
                                    // pause, so queued events are sent at most about one per
                                    // second.
                                    SocketEngine.SendMessageToPlugin(msg);
                                    System.Threading.Thread.Sleep(1000);
                                }
                                MainFrameControl.SocketConnectedThreadRunning = false;
                            });

                            // The drain thread is set to STA before it starts.
                            thread.SetApartmentState(System.Threading.ApartmentState.STA);
                            thread.Start();
                        }
                    }
                }
            }
            catch (Exception ex10)
            {
                Helper.WriteToLogFile("MainFrame_Push_Socket.cs FenroDorSocketConnected= " + ex10.Message, LoggingLevel.RELASE_BUILD_LOGS);
            }
        }

        /// <summary>
        /// Socket FenroDor Sync method
        /// </summary>
        internal void FenroDorSocketDisconnected()
        {
            try

            {
                if (MainFrameControl != null)
                {
                    // The flag and the menu states change together on the UI thread. The menus are
                    // left alone when the main window object is missing.
                    MainFrameControl.Dispatcher.BeginInvoke((Delegate)new System.Action(() =>
                    {
                        try
                        {
                            SeldaTra.Constants.FenroDorSync_Socket_Connected = false;

                            if (MainFrameControl.mainApplicationWindowObject != null)
                            {
                                MainFrameControl.setForceSyncMenuStatus(false);
                                MainFrameControl.setPauseResumeSyncMenuStatus(false);
                            }
                        }

                        catch (Exception ex1)
                        {
                            Helper.WriteToLogFile("MainFrame_Push_Socket.cs  FenroDorSocketDisconnected Ex_" + ex1.Message, LoggingLevel.RELASE_BUILD_LOGS);
                        }
                    }), new object[0]);
                }
            }
            catch (Exception ex10)
            {
                Helper.WriteToLogFile("MainFrame_Push_Socket.cs FenroDorSocketDisconnected= " + ex10.Message, LoggingLevel.RELASE_BUILD_LOGS);
            }
        }

        #endregion

        /// <summary>
        /// Used in OnSetPushOnDesktopAPIResponse to start footerUserControl.doLogout through the
        /// delegate's asynchronous BeginInvoke.
        /// </summary>
        public delegate void UpdateNotificationUIDelegate();

        /// <summary>
        /// The timer is stopped while this runs and restarted at the end, also after an error, so
        /// ticks never overlap.
        /// The heartbeat is sent on every tick, whatever the sync state.
        /// </summary>
        internal void mBroadcastTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                if (MainFrameControl != null)
                {
                    // With a null frame, the timer is neither stopped nor restarted here, so it
                    // keeps its own schedule.
                    MainFrame.mBroadcastTimer.Stop();

                    SocketEngine.Send("MFW is Alive");
                    // When sync is configured but not running, StartSync is only queued on the UI
                    // thread. The tick continues to the ping without waiting for it.
                    if (MainFrame.isFenroDorSyncConfigured == true && Helper.IsFenroDorSyncRunning() == false && Constants.loggedInState == 1)
                    {
                        MainFrameControl.Dispatcher.BeginInvoke((Delegate)new System.Action(() =>
                        {
                            try
                            {
                                Helper.WriteToLogFile("mBroadcastTimer_Elapsed StartSync", LoggingLevel.RELASE_BUILD_LOGS);
                                MainFrameControl.StartSync();
                            }
                            catch (Exception ex5)
                            {
                                Helper.WriteToLogFile("MainFrame_Push_Socket.cs mBroadcastTimer_Elapsed Ex_1= " + ex5.Message, LoggingLevel.RELASE_BUILD_LOGS);

                            }

                        }), new object[0]);

                    }
                    else if (MainFrame.isFenroDorSyncConfigured == true && Helper.IsFenroDorSyncRunning() == true && Constants.loggedInState == 1)
                    {
                        // The first tick with an empty cookie records the current session id, so
                        // no reset is sent. For example, previousCookie "" becomes "A" with
                        // nothing sent. If the session later changes to "B",
                        // "mfwtosync=ResetFelixId/B" is sent once and "B" is recorded.
                        if (MainFrameControl.previousCookie == string.Empty)
                            MainFrameControl.previousCookie = MainFrameControl.CurrentSite.SessionID;

                        if (MainFrameControl.previousCookie != MainFrameControl.CurrentSite.SessionID)
                        {
                            string msgStr = "mfwtosync=" + "ResetFelixId/" + MainFrameControl.CurrentSite.SessionID;
                            SocketEngine.Send(msgStr);
                            MainFrameControl.previousCookie = MainFrameControl.CurrentSite.SessionID;
                        }
                    }
                    // The ping goes out on every tick while sync is configured, after either
                    // branch above.
                    if (MainFrame.isFenroDorSyncConfigured == true)
                    {
                        string msgStr = "mfwtosync=" + "ping";
                        SocketEngine.Send(msgStr);
                    }


                    // Restarting only after all sends means a slow tick delays the next one
                    // instead of overlapping it.
                    MainFrame.mBroadcastTimer.Start();
                }

            }

            catch (Exception ex)
            {
                Helper.WriteToLogFile("MainFrame_Push_Socket.cs mBroadcastTimer_Elapsed= " + ex.Message, LoggingLevel.RELASE_BUILD_LOGS);
                // A failed tick starts the timer again as a completed one does, unless logout has
                // already taken the timer away.
                if (MainFrame.mBroadcastTimer != null)
                    MainFrame.mBroadcastTimer.Start();
            }
        }


        /// <summary>
        /// Creates two pipe servers, one general and one for the plugin, and keeps no reference to
        /// either.
        /// </summary>
        public void StartPipeLineServer()
        {
            try
            {
                PipeLineServer PipeLineServer1 = new PipeLineServer();
                PipeLineServer1.createPipeServer();

                //For Plugin
                PipeLineServer_Plugin PipeLineServer2 = new PipeLineServer_Plugin();
                PipeLineServer2.createPipeServer();
            }
            catch (Exception)
            {
                Helper.WriteToLogFile("calling CheckUpgradeFileReplace----2", LoggingLevel.TEST_ONLY_EVENTS);
            }
        }

        /// <summary>
        /// Wraps raw pipe text so it goes through the same keyword dispatch as socket messages.
        /// Only notificationMessage is filled in.
        /// </summary>
        public void PipeLineServer__pipeLineDataReceivedEvent(string data)
        {
            try
            {
                SocketNotificationEventArgs updateInformation = new SocketNotificationEventArgs();
                updateInformation.notificationMessage = data;
                PipeLine_MessageRecieveEvent(updateInformation);
            }
            catch (Exception ex3)
            {
                Helper.WriteToLogFile("PipeLineServer__pipeLineDataReceivedEvent.AddListRequest():- " + ex3.Message.ToString(), LoggingLevel.RELASE_BUILD_LOGS, null, true);
            }
        }

        /// <summary>
        /// Socket message push event.
        /// </summary>
        /// <param name="updateInformation"></param>
        internal void PipeLine_MessageRecieveEvent(SocketNotificationEventArgs updateInformation)
        {
            try
            {
                if (MainFrameControl != null)
                {
                    // The whole dispatch runs later on the UI thread. The args object is modified
                    // there, because its message is replaced by the trimmed text.
                    MainFrameControl.Dispatcher.BeginInvoke((Delegate)new System.Action(() =>
                    {
                        try
                        {
                            // Trim removes this character only from the start and end of the
                            // message, never from the middle.
                            char[] charsToTrim = { '\u201E' };
                            // Kept for the connect and disconnect log lines, which record the
                            // message as received.
                            string unTrimmedMessage = updateInformation.notificationMessage;
                            updateInformation.notificationMessage = updateInformation.notificationMessage.Trim(charsToTrim);
                            // IndexOf(...) == 0 tests whether the message starts with the keyword,
                            // using the current culture. The first matching branch in this chain
                            // wins, and a message that matches none is ignored.
                            if (updateInformation.notificationMessage.IndexOf("WEB_SOCKET_CONNECTED") == 0 || updateInformation.notificationMessage.IndexOf("BERKLEY_SOCKET_CONNECTED") == 0)
                            {
                                SocketEngine_Socket_Berkley_Message(updateInformation, unTrimmedMessage);
                            }
                            else if (updateInformation.notificationMessage.IndexOf("showNetworkUnavailableGrid") == 0)
                            {
                                Helper.WriteToLogFile("setting setOfflineLogo---SocketEngine_socketRecieveEvent():showNetworkUnavailableGrid ", LoggingLevel.RELASE_BUILD_LOGS);
                                Helper.WriteToLogFile("-------Received showNetworkUnavailableGrid on Socket calling showNetworkUnavailableGrid", LoggingLevel.RELASE_BUILD_LOGS);
                            }
                            else if (updateInformation.notificationMessage.IndexOf("SOCKET_DISCONNECTED") == 0)
                            {
                                SocketEngine_Socket_Disconnected_Message(updateInformation, unTrimmedMessage);
                            }

                            else if (updateInformation.notificationMessage.IndexOf("ShowSettingsScreen") == 0)
                            {
                                // Keyword-only commands ignore any text after the keyword.
                                MainFrameControl.CallSettingswindowfromOfficeplugin();
                            }

                            else if (updateInformation.notificationMessage.IndexOf("ShowAboutSettingsScreen") == 0)
                            {
                                MainFrameControl.CallAboutScreenFromOfficePlugin();
                            }

                            else if (updateInformation.notificationMessage.IndexOf("ShowDocInfoScreen") == 0)
                            {
                                SocketEngine_Show_Doc_Info_Message(updateInformation);
                            }

                            else if (updateInformation.notificationMessage.IndexOf("ShowDocShareScreen") == 0)
                            {
                                SocketEngine_Show_Doc_Share_Message(updateInformation);
                            }
                            else if (updateInformation.notificationMessage.IndexOf("ShowDocPermissionShareScreen") == 0)
                            {
                                SocketEngine_Show_Doc_PermissionShare_Message(updateInformation);
                            }

                            else if (updateInformation.notificationMessage.IndexOf("ShowChatScreen") == 0)
                            {
                                SocketEngine_Show_Chat_Message(updateInformation);
                            }
                            else if (updateInformation.notificationMessage.IndexOf("ShowCommentScreen") == 0)
                            {
                                //retrieve post id out of message
                                string post_id = updateInformation.notificationMessage.Substring("ShowCommentScreen".Length + 1);
                                post_id = post_id.Substring(0, post_id.Length);
                                // For example, "ShowCommentScreen:42" gives post id "42": one
                                // separator character after the keyword is skipped. A message that
                                // is only the keyword makes Substring throw, and the catch below
                                // logs it.
                                if (post_id != string.Empty)
                                {
                                    MainFrameControl.ShowCommentScreen(post_id);
                                }
                            }
                            else if (updateInformation.notificationMessage.IndexOf("UploadFile") == 0)
                            {
                                SocketEngine_File_Upload_Message(updateInformation);
                            }
                            else if (updateInformation.notificationMessage.IndexOf("fenrodorsync=") == 0)
                            {
                                // Each newline-separated line goes to AddListRequest, including
                                // the first line, which still starts with "fenrodorsync=". A
                                // trailing newline adds an empty last entry.
                                string[] files = updateInformation.notificationMessage.Split('\n');
                                foreach (string file in files)
                                {
                                    MainFrameControl.fenrodorsyncHandler.AddListRequest(file);
                                }
                            }
                            else if (updateInformation.notificationMessage.IndexOf("mangosyncfolders=") == 0)
                            {
                                // Split the same way as the sync list. Each line, including the
                                // first one that still carries "mangosyncfolders=", goes to the
                                // folder parser.
                                string[] files = updateInformation.notificationMessage.Split('\n');
                                foreach (string file in files)
                                {
                                    MainFrameControl.FenroDorSync_Folder_Parsing(file);
                                }
                            }
                            else if (updateInformation.notificationMessage.IndexOf("OfficePluginSettings") == 0)
                            {
                                // Every payload handler below skips the keyword plus one separator
                                // character and splits on '&'. A bare keyword throws, and the
                                // catch below logs it.
                                SocketEngine_Office_Pligin_Settings(updateInformation);
                            }
                        }
                        catch (Exception ex3)
                        {
                            // Any parsing or handler failure for one message is logged and the
                            // message is dropped.
                            Helper.WriteToLogFile("SocketEngine_socketRecieveEvent ex=" + ex3.Message, LoggingLevel.RELASE_BUILD_LOGS, null, true);
                        }
                    }), new object[0]);
                }

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MainFrame_Push_Socket.cs SocketEngine_socketRecieveEvent= " + ex.Message, LoggingLevel.RELASE_BUILD_LOGS);
            }
        }

        /// <summary>
        /// Records which plugin channel connected by saving its DocPluginSocketType as the last
        /// successful port.
        /// </summary>
        private void SocketEngine_Socket_Berkley_Message(SocketNotificationEventArgs updateInformation, string unTrimmedMessage)
        {
            Helper.WriteToLogFile("Received SOCKET_CONNECTED_MESSAGE : " + unTrimmedMessage, false, LoggingLevel.TEST_ONLY_EVENTS);
            if (updateInformation.notificationMessage.IndexOf("WEB_SOCKET_CONNECTED") == 0)
            {
                MainFrameControl.saveLastSuccessFullPort((int)DocPluginSocketType.HTML);
                // Only the web-socket branch makes the web socket icon visible. The other branch
                // leaves the icon's visibility as it is.
                MainFrameControl.WebSocketIconVisibility = Visibility.Visible;
                MainFrameControl._socketConnectionStatus = "WEB_SOCKET_CONNECTED";
            }
            else if (updateInformation.notificationMessage.IndexOf("BERKLEY_SOCKET_CONNECTED") == 0)
            {
                MainFrameControl.saveLastSuccessFullPort((int)DocPluginSocketType.BERKLY);
                MainFrameControl._socketConnectionStatus = "BERKLEY_SOCKET_CONNECTED";
            }
        }

        private void SocketEngine_Socket_Disconnected_Message(SocketNotificationEventArgs updateInformation, string unTrimmedMessage)
        {
            // The status string changes before the logged-in state is checked, so it is updated in
            // both branches.
            MainFrameControl._socketConnectionStatus = "SOCKET_DISCONNECTED";
            Helper.WriteToLogFile("Received SOCKET_DISCONNECTED_MESSAGE : " + unTrimmedMessage, LoggingLevel.RELASE_BUILD_LOGS);
            if (Constants.loggedInState == MFW_Session_State.LOGGED_IN_LIST_ACTIVE)
            {
                MainFrameControl.Dispatcher.BeginInvoke((Delegate)new System.Action(() =>
                {
                }), new object[0]);
            }
            else
            {
                MainFrameControl.Dispatcher.BeginInvoke((Delegate)new System.Action(() =>
                {
                    try
                    {
                        Helper.WriteToLogFile("setting setOfflineLogo---SocketEngine_Socket_Disconnected_Message():SOCKET_DISCONNECTED_MESSAGE---1", LoggingLevel.RELASE_BUILD_LOGS);
                    }
                    catch (Exception ex1)
                    {
                        Helper.WriteToLogFile("MainFrame_Push_Socket.cs  SocketEngine_Socket_Disconnected_Message Ex_" + ex1.Message, LoggingLevel.RELASE_BUILD_LOGS);
                    }
                }), new object[0]);
            }
        }

        /// <summary>
        /// Expects exactly two '&amp;'-separated fields: company id, then the escaped document id.
        /// For example, "ShowDocInfoScreen=12&amp;a%2Fb" gives "12" and "a/b". Any other field
        /// count leaves both empty, and nothing opens.
        /// </summary>
        private void SocketEngine_Show_Doc_Info_Message(SocketNotificationEventArgs updateInformation)
        {
            string company_id = string.Empty;
            string cc_id = string.Empty;

            string[] docLinkArry = updateInformation.notificationMessage.Substring("ShowDocInfoScreen".Length + 1).Split('&');
            if (docLinkArry.Count() == 2)
            {
                company_id = docLinkArry[0];
                // Only the second field is unescaped. The company id is used as sent.
                cc_id = Uri.UnescapeDataString(docLinkArry[1]);
            }

            if (company_id != string.Empty && cc_id != string.Empty)
            {
                MainFrameControl.CallDocumentInfofromOfficePlugin(company_id, cc_id);
            }
        }

        /// <summary>
        /// Expects exactly five fields: company id, document id, message, and two boolean flags.
        /// Convert.ToBoolean accepts "true" or "false" in any case and throws FormatException
        /// otherwise, which the dispatcher's catch logs.
        /// </summary>
        private void SocketEngine_Show_Doc_Share_Message(SocketNotificationEventArgs updateInformation)
        {
            string company_id = string.Empty;
            string cc_id = string.Empty;
            string message = string.Empty;
            bool isGroups = false;
            bool isComment = true;

            string[] docLinkArry = updateInformation.notificationMessage.Substring("ShowDocShareScreen".Length + 1).Split('&');
            if (docLinkArry.Count() == 5)
            {
                company_id = docLinkArry[0];
                cc_id = Uri.UnescapeDataString(docLinkArry[1]);
                message = Uri.UnescapeDataString(docLinkArry[2]);
                isGroups = Convert.ToBoolean(Uri.UnescapeDataString(docLinkArry[3]));
                isComment = Convert.ToBoolean(Uri.UnescapeDataString(docLinkArry[4]));
            }

            // With the wrong field count both ids stay empty, so the default flag values never
            // reach the share window.
            if (company_id != string.Empty && cc_id != string.Empty)
            {
                MainFrameControl.CallNewShareWindowfromOfficePlugin(company_id, cc_id, message, isGroups, isComment);
            }
        }

        /// <summary>
        /// Expects exactly three fields: company id, document id and message. The window is opened
        /// with an empty string as the last argument.
        /// </summary>
        private void SocketEngine_Show_Doc_PermissionShare_Message(SocketNotificationEventArgs updateInformation)
        {
            string company_id = string.Empty;
            string cc_id = string.Empty;
            string message = string.Empty;

            string[] docLinkArry = updateInformation.notificationMessage.Substring("ShowDocPermissionShareScreen".Length + 1).Split('&');
            if (docLinkArry.Count() == 3)
            {
                company_id = docLinkArry[0];
                cc_id = Uri.UnescapeDataString(docLinkArry[1]);
                message = Uri.UnescapeDataString(docLinkArry[2]);
            }

            if (company_id != string.Empty && cc_id != string.Empty)
            {
                MainFrameControl.CallShareWindowfromFileSearch(company_id, cc_id, message, string.Empty);
            }
        }

        /// <summary>
        /// Expects exactly four fields: user id, name, image and conversation id. Only the user id
        /// and name must be non-empty, so the image and conversation may be blank.
        /// </summary>
        private void SocketEngine_Show_Chat_Message(SocketNotificationEventArgs updateInformation)
        {
            string user_id = string.Empty;
            string user_name = string.Empty;
            string profile_image = string.Empty;
            string conversation_id = string.Empty;

            string[] userDetails = updateInformation.notificationMessage.Substring("ShowChatScreen".Length + 1).Split('&');
            if (userDetails.Count() == 4)
            {
                user_id = userDetails[0];
                user_name = Uri.UnescapeDataString(userDetails[1]);
                profile_image = Uri.UnescapeDataString(userDetails[2]);
                conversation_id = Uri.UnescapeDataString(userDetails[3]);
            }

            if (user_id != string.Empty && user_name != string.Empty)
            {
                MainFrameControl.CallChatfromOfficePlugin(user_id, user_name, profile_image, conversation_id);
            }
        }

        /// <summary>
        /// Expects exactly six fields. The folder name, the file path and the joint path are
        /// unescaped and then passed through GetSpecialCharactersFromString. The conversation id
        /// and the display value are used as sent. Any other field count stops after the first log
        /// line.
        /// </summary>
        private void SocketEngine_File_Upload_Message(SocketNotificationEventArgs updateInformation)
        {
            Helper.WriteToLogFile("Received- FILE_UPLOAD_MESSAGE - ", LoggingLevel.RELASE_BUILD_LOGS);

            string companyID = string.Empty;
            string floidername = string.Empty;
            string filePath = string.Empty;
            string jointFilePath = string.Empty;
            string converstationID = string.Empty;
            string displayFor = string.Empty;

            string[] uploadFileArray = updateInformation.notificationMessage.Substring("UploadFile".Length + 1).Split('&');
            if (uploadFileArray.Count() == 6)
            {
                companyID = uploadFileArray[0];
                if (uploadFileArray[1] != null)
                    floidername = Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(Convert.ToString(uploadFileArray[1])));
                if (uploadFileArray[2] != null)
                    filePath = Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(Convert.ToString(uploadFileArray[2])));
                if (uploadFileArray[3] != null)
                    jointFilePath = Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(Convert.ToString(uploadFileArray[3])));
                if (uploadFileArray[4] != null)
                    converstationID = uploadFileArray[4];
                if (uploadFileArray[5] != null)
                    displayFor = uploadFileArray[5].Substring(0, uploadFileArray[5].Length);
                Helper.WriteToLogFile("Received- FILE_UPLOAD_MESSAGE - 1:: " + companyID + "::" + floidername + "::" + filePath, LoggingLevel.RELASE_BUILD_LOGS);
                // The folder name is passed as a one-element array, and companyID and filePath go
                // in as separate arguments.
                MainFrameControl.setFileUploadQueue(new string[] { floidername }, false, jointFilePath, converstationID, null, displayFor, companyID, filePath, true);
            }
        }

        /// <summary>
        /// Reads four flags with no field-count check, so fewer than four fields throws
        /// IndexOutOfRangeException, which the dispatcher's catch logs. An empty field keeps false,
        /// "false" in any case gives false, and any other text gives true. For example,
        /// "true&amp;&amp;FALSE&amp;x" gives true, false, false, true.
        /// </summary>
        private void SocketEngine_Office_Pligin_Settings(SocketNotificationEventArgs updateInformation)
        {
            Helper.WriteToLogFile("Socket Received OFFICE_PLUGIN_SETTINGS=" + updateInformation.notificationMessage, LoggingLevel.RELASE_BUILD_LOGS);

            bool isEnableCyclone = false;
            bool autoLockOfficeDocument = false;
            bool enableCoAuthoring = false;
            bool openCycloneTab = false;

            string[] settings_array = updateInformation.notificationMessage.Substring("OfficePluginSettings".Length + 1).Split('&');
            if (!String.IsNullOrEmpty(settings_array[0].ToString()))
            {
                isEnableCyclone = settings_array[0].ToString().ToLower() == "false" ? false : true;
            }
            if (!String.IsNullOrEmpty(settings_array[1].ToString()))
            {
                autoLockOfficeDocument = settings_array[1].ToString().ToLower() == "false" ? false : true;
            }
            if (!String.IsNullOrEmpty(settings_array[2].ToString()))
            {
                enableCoAuthoring = settings_array[2].ToString().ToLower() == "false" ? false : true;
            }
            if (!String.IsNullOrEmpty(settings_array[3].ToString()))
            {
                openCycloneTab = settings_array[3].ToString().ToLower() == "false" ? false : true;
            }

            bool hasChanges = false;

            // Each flag is copied only when it differs. A null DocUserConfig.document throws here,
            // and that is logged by the caller.
            if (DocUserConfig.document.isEnableOfficeplugin != isEnableCyclone)
            {
                DocUserConfig.document.isEnableOfficeplugin = isEnableCyclone;
                hasChanges = true;
            }

            if (DocUserConfig.document.autoLockOfficeDocument != autoLockOfficeDocument)
            {
                DocUserConfig.document.autoLockOfficeDocument = autoLockOfficeDocument;
                hasChanges = true;
            }

            if (DocUserConfig.document.enableCoAuthoring != enableCoAuthoring)
            {
                DocUserConfig.document.enableCoAuthoring = enableCoAuthoring;
                hasChanges = true;
            }

            if (DocUserConfig.document.openFenroDorTab != openCycloneTab)
            {
                DocUserConfig.document.openFenroDorTab = openCycloneTab;
                hasChanges = true;
            }

            // The config is saved only when at least one of the four values changed.
            if (hasChanges)
            {
                DocUserConfig.SaveUserDocumentConfig();
            }
        }

        #region " Helper functions for Socket "

        /// <summary>
        /// Set Push on desktop notification 
        /// </summary>
        /// <param name="flag"></param>
        internal void setPushOnDesktopFeedNotificationSetting(bool flag)
        {
            try
            {
                if (MainFrameControl != null)
                {
                    // Each call creates a new connector for the current site URL and attaches
                    // MainFrame's own response handler to it before sending the flag.
                    FenroDorJsonConnector fenroDorJsonConnector = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                    fenroDorJsonConnector.PushOnDesktopFeedResponseEvent += new FenroDorJsonConnector.NotifyPushOnDesktopFeedResponseEvent(MainFrameControl.OnSetPushOnDesktopAPIResponse);

                    fenroDorJsonConnector.setPushOnDesktopFlag(flag);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MainFrame_Push_Socket.cs setPushOnDesktopFeedNotificationSetting= " + ex.Message, LoggingLevel.RELASE_BUILD_LOGS);
            }
        }

        /// <summary>
        /// Return Set Push on Desktop setting API Response
        /// </summary>
        /// <param name="sender"></param>
        internal void OnSetPushOnDesktopAPIResponse(object sender)
        {
            try
            {
                if (MainFrameControl != null)
                {
                    // Response handling runs on the UI thread at Background priority, because it
                    // updates frame state and the preference window.
                    MainFrameControl.Dispatcher.BeginInvoke((Delegate)new System.Action(() =>
                    {
                        try
                        {

                            // The sender must be a SoldaFen. Any other type throws here, and the
                            // catch below logs it.
                            SoldaFen mr = (SoldaFen)sender;
                            mr.mobjConnector.PushOnDesktopFeedResponseEvent -= new FenroDorJsonConnector.NotifyPushOnDesktopFeedResponseEvent(OnSetPushOnDesktopAPIResponse);
                            string jsonStr = mr.requestData.strResponse;

                            // The JSON is parsed up to three times: twice here and once after this
                            // block. An error table that the frame reports as a suspended domain
                            // or deactivated user leads to logout.
                            if (jsonStr != string.Empty && mr.mobjConnector.GetDataSetFromJSON(jsonStr).Tables["error"] != null)
                            {
                                DataSet tempDataSet = mr.mobjConnector.GetDataSetFromJSON(jsonStr);
                                bool isPlatFormMismatch = MainFrameControl.checkDomainSuspendedOrUserDeActivated(tempDataSet);
                                if (isPlatFormMismatch)
                                {
                                    MainFrameControl.Dispatcher.BeginInvoke((Delegate)new System.Action(() =>
                                    {
                                        UpdateNotificationUIDelegate updateUINotification
                                          = new UpdateNotificationUIDelegate(MainFrameControl.footerUserControl.doLogout);
                                        // Logout starts asynchronously through the delegate, and
                                        // the error text is shown on the UI thread. The early
                                        // return skips nullifySoldaFenDataObject.
                                        updateUINotification.BeginInvoke(null, null);
                                        MainFrameControl.getErrorMessageString(tempDataSet);

                                    }), new object[0]);
                                    return;
                                }
                            }

                            DataSet jsonDataSet = mr.mobjConnector.GetDataSetFromJSON(jsonStr);

                            string errorMessage = string.Empty, message = string.Empty;
                            bool isEnabled = mr.requestData.updateUI;

                            if (jsonDataSet != null)
                            {
                                if (jsonDataSet.Tables.Contains("error"))
                                {
                                    DataTable dataTable = jsonDataSet.Tables["error"];
                                    // Reads the first row only. An empty error table throws here,
                                    // and the catch below logs it.
                                    errorMessage = dataTable.Rows[0]["message"].ToString();
                                    bool isPasswordExpiredMessage = dataTable.Rows[0]["message"].ToString().ToUpper() == "PASSWORD_NOT_CHANGED";
                                    // On an error response the flag is set to the requested
                                    // updateUI value. On a success response it is set to the
                                    // inverse. The button text then follows the resulting flag.
                                    MainFrameControl.NotificationControl.bln_push_on_desktop = isEnabled;
                                    DocUserConfig.document.push_on_desktop = isEnabled;

                                    string buttonOnOffFlag = "On";
                                    if(!MainFrameControl.NotificationControl.bln_push_on_desktop)
                                    {
                                        buttonOnOffFlag = "Off";
                                    }
                                    if (UC_HeaderTabs.preferenceWindow != null)
                                    {
                                        UC_HeaderTabs.preferenceWindow.tblkChkSecPush.Text = string.Format("Turn {0} Secondary notifications", buttonOnOffFlag);
                                    }

                                }
                                else
                                {
                                    if (jsonDataSet.Tables.Contains("success"))
                                    {
                                        DataTable dataTable = jsonDataSet.Tables["success"];
                                        message = dataTable.Rows[0]["message"].ToString();
                                    }
                                    // For example, isEnabled true with a success table sets the
                                    // flag to false, so the text becomes "Turn Off Secondary
                                    // notifications".
                                    MainFrameControl.NotificationControl.bln_push_on_desktop = !isEnabled;
                                    DocUserConfig.document.push_on_desktop = !isEnabled;

                                    string buttonOnOffFlag = "On";
                                    if (!MainFrameControl.NotificationControl.bln_push_on_desktop)
                                    {
                                        buttonOnOffFlag = "Off";
                                    }
                                    if (UC_HeaderTabs.preferenceWindow != null)
                                    {
                                        UC_HeaderTabs.preferenceWindow.tblkChkSecPush.Text = string.Format("Turn {0} Secondary notifications", buttonOnOffFlag);
                                    }
                                }
                            }

                            // Reached only when the response did not trigger the logout path.
                            mr.nullifySoldaFenDataObject(mr);
                        }
                        catch (Exception ex1)
                        {
                            Helper.WriteToLogFile("MainFrame_Push_Socket.cs  OnSetPushOnDesktopAPIResponse Ex_" + ex1.Message, LoggingLevel.RELASE_BUILD_LOGS);
                        }
                    }), System.Windows.Threading.DispatcherPriority.Background, new object[0]);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MainFrame_Push_Socket.cs OnSetPushOnDesktopAPIResponse= " + ex.Message, LoggingLevel.RELASE_BUILD_LOGS);
            }
        }
        #endregion


        internal void PipeLineServer__pipeLineConnection(bool data)
        {
            try
            {
                // Stores the pipe connection state exactly as reported.
                MainFrameControl.isSocketAvailable = data;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MainFrame_Push_Socket.cs PipeLineServer__pipeLineConnection= " + ex.Message, LoggingLevel.RELASE_BUILD_LOGS, null, true);
            }
        }


        /// <summary>
        /// Builds an XML presence stanza and sends it through ChatEngine on the UI thread. When the
        /// network is unavailable nothing is sent, and InProcessPresence is left as it was.
        /// </summary>
        public void SetPresenceStatus(string UserID, string SessionID,
            string UserName, string intPresence, string stringPresence, string customStatusText = null)
        {
            try
            {
                MainFrameControl.Dispatcher.BeginInvoke((Delegate)new System.Action(() =>
                {
                    try
                    {
                        if (MainFrameControl.isNetworkAvailable)
                        {
                            Helper.WriteToLogFile("SetPresenceStatus COOKIE----:: "
                                + UserID + "::" + UserName + "::" + stringPresence + "::" + customStatusText, LoggingLevel.TEST_ONLY_EVENTS);
                            string PresenceMessage = string.Empty;


                            // The custom status is URL-unescaped and then XML-escaped, e.g.
                            // "In%20a%20meeting%20%26%20busy" becomes "In a meeting &amp; busy".
                            // UserName goes through SetSpecialCharactersFromString. Other values
                            // are inserted as given.
                            if (!string.IsNullOrEmpty(customStatusText))
                            {
                                // The placeholders map in order to: sender id, session id used as
                                // jid, user name, numeric presence, presence text, and custom
                                // status.
                                PresenceMessage = "<presence from=\"{0}\" to=\"\" xml:lang=\"en\"> <mstag jid=\"{1}\" userName=\"{2}\"/><show>{3}</show><status>{4}</status><custom-status>{5}</custom-status></presence>";
                                PresenceMessage = string.Format(PresenceMessage, UserID, SessionID, Helper.SetSpecialCharactersFromString(UserName),
                                            intPresence, stringPresence, SecurityElement.Escape(Uri.UnescapeDataString(customStatusText)));
                            }
                            else
                            {
                                PresenceMessage = "<presence from=\"{0}\" to=\"\" xml:lang=\"en\"> <mstag jid=\"{1}\" userName=\"{2}\"/><show>{3}</show><status>{4}</status><custom-status></custom-status></presence>";
                                PresenceMessage = string.Format(PresenceMessage, UserID, SessionID, Helper.SetSpecialCharactersFromString(UserName),
                                            intPresence, stringPresence);
                            }

                            // InProcessPresence is cleared whether the send succeeds or fails.
                            // AppPresence is updated only when SendChatMessage returns true.
                            if (ChatEngine.SendChatMessage(PresenceMessage))
                            {
                                Constants.AppPresence = stringPresence;
                                Constants.InProcessPresence = false;
                            }
                            else
                            {
                                Constants.InProcessPresence = false;

                                Helper.WriteToLogFile("SetPresenceStatus:: is In Process", LoggingLevel.TEST_ONLY_EVENTS);
                            }
                        }

                    }
                    catch (Exception ex1)
                    {
                        Helper.WriteToLogFile("PushNotificationChannel.cs  SetPresenceStatus Ex_" + ex1.Message, LoggingLevel.RELASE_BUILD_LOGS);
                    }
                }), new object[0]);
            }
            catch (Exception)
            {
                // Reached only if queuing the work throws. Failures inside the queued work are
                // handled by the inner catch.
                Constants.InProcessPresence = false;

            }
        }


        /// <summary>
        /// Sends a read acknowledgement on the UI thread. With a message object, the ACK is built
        /// from its fields unless the logged-in user sent it. Without one, the ACK is built from
        /// the conversation ids, with an empty message id and guid and a message id of "0".
        /// </summary>
        public void SendReadableChat(DorteVan.Data.MessageData pMessageObj, string conversationId, string conversationUserid, string type)
        {
            try
            {
                MainFrameControl.Dispatcher.BeginInvoke((Delegate)new System.Action(() =>
                {
                    try
                    {
                        string pMessageString = String.Empty;
                        if (pMessageObj != null)
                        {
                            if (pMessageObj.from != Constants.LOGGED_IN_USER_ID)
                            {
                                pMessageString = PulseRequestEncoder.CreateACKRequest(pMessageObj.from,
                                                   pMessageObj.id, pMessageObj.to,
                                                    pMessageObj.guid, Constants.SESSION_ID, pMessageObj.msgID);
                            }
                        }
                        else
                        {
                            if (conversationUserid != Constants.LOGGED_IN_USER_ID)
                            {
                                pMessageString = PulseRequestEncoder.CreateACKRequest(conversationUserid,
                                                  string.Empty, conversationId,
                                                   string.Empty, Constants.SESSION_ID, "0");
                            }
                        }

                        // When neither condition builds an ACK, the empty string is still passed
                        // to SendChatMessage. A false result is only logged.
                        bool chkvalue = ChatEngine.SendChatMessage(pMessageString);
                        if (!chkvalue)
                            Helper.WriteToLogFile("inside SendReadableChat MySocketEngine is Null Calling StartClient", LoggingLevel.TEST_ONLY_EVENTS);


                    }

                    catch (Exception ex1)
                    {
                        Helper.WriteToLogFile("SendReadableChat: Ex_1::" + ex1.Message, LoggingLevel.RELASE_BUILD_LOGS);
                    }
                }), new object[0]);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SendReadableChat: Ex_" + ex.Message, LoggingLevel.RELASE_BUILD_LOGS);
            }
        }

        /// <summary>
        /// Forwards to the push handler, and does nothing when there is none.
        /// </summary>
        internal void SetQNotificationvalue(bool valuse)
        {
            if (mainPushHandler != null)
            {
                mainPushHandler.SetQNotificationvalue(valuse);
            }
        }

        /// <summary>
        /// Forwards the close request to the push handler when one exists.
        /// </summary>
        internal void ClosenotificatioPopup()
        {
            if (mainPushHandler != null)
            {
                mainPushHandler.ClosenotificatioPopup();
            }

        }
    }
}
