/*
 * Keeps one push connection for the signed-in user. StartEngine stores the push data, tears down
 * any earlier session, probes the primary and secondary endpoints over TCP, and connects either a
 * Berkeley socket engine to the primary URL or a WebSocket engine to the secondary URL. When the
 * socket reports it is connected, a pubsub subscribe request is sent. A message that starts with
 * the connected-push marker then marks the status connected, starts the chat engine and begins a
 * 25-second heartbeat. A false status, seen through SocketEngineStatus, runs DisposeEngine, which
 * stops everything. All state is static and shared: the push data, the two cached engines and the
 * heartbeat timer.
 */
using System;
using System.Linq;
using System.Threading;
using System.Security;
using SeldaTra;
using System.Timers;
using System.Net.Sockets;

namespace DorteVan
{
    public static class PushEngine
    {
        /// <summary>
        /// Subscribers get each incoming notification together with the push data that StartEngine
        /// stored.
        /// </summary>
        public delegate void SocketReceiveMessagesEventHandler(SocketNotificationEventArgs updateInformation, PushData pushData);
        /// <summary>
        /// In this class the handler is only ever invoked with String.Empty, whenever the stored
        /// session ID is null or empty.
        /// </summary>
        public delegate void SocketEmptySeesionIDEventHandler(string sessionId);
        public delegate void SocketNotConnectingEventHandler();
        public delegate void SocketConnectingEventHandler();

        /// <summary>
        /// Raised for every non-null notification, including the connected-push message, after that
        /// message has set up the heartbeat.
        /// </summary>
        public static event SocketReceiveMessagesEventHandler SocketReceiveMessages;
        public static event SocketEmptySeesionIDEventHandler SocketInvalidSessionid;
        /// <summary>
        /// Raised when a disconnect arrives while the status is already false, or when the
        /// subscribe send fails before any connected push.
        /// </summary>
        public static event SocketNotConnectingEventHandler SocketNotConnecting;
        /// <summary>
        /// Raised once per StartEngine call, after the port probe and before the connect attempt.
        /// </summary>
        public static event SocketConnectingEventHandler SocketConnecting;
        /// <summary>
        /// Replaced with a new instance each time StartHeartBeat runs; StopHeartBeat only stops it
        /// and never clears it.
        /// </summary>
        public static System.Timers.Timer HearTimer;
        /// <summary>
        /// Stays null until StartEngine runs. The connect methods, the heartbeat, the subscribe
        /// message and SocketReceiveMessages subscribers all read it.
        /// </summary>
        private static PushData _pushData;
        
        /// <summary>
        /// Each access calls the parameterless SocketEngine.GetInstance(). Sending, status checks
        /// and disposal all go through this property, not the two cached fields below.
        /// </summary>
        public static SocketEngine MySocketEngine
        {
            get { return SocketEngine.GetInstance(); }
        }

        /// <summary>
        /// WebSocketEngineObj and BerkleySocketEngineObj are filled lazily on the first connect of
        /// that kind. DisposeEngine sets both to null, so the next connect fetches them again from
        /// GetInstance.
        /// </summary>
        public static SocketEngine WebSocketEngineObj;
        public static SocketEngine BerkleySocketEngineObj;

        /// <summary>
        /// If data is null, the log call on the next lines throws. The catch below then disposes
        /// the engine and logs the error, so callers see no exception.
        /// </summary>
        internal static void StartEngine(PushData data)
        {
            try
            {

                _pushData = data;
                Helper.WriteToLogFile("PushEngine---1: StartEngine=" + _pushData.strUserID + "::" + _pushData.strUserName, LoggingLevel.Error);
                if (!string.IsNullOrEmpty(_pushData.strSessionID))
                {
                    // Disposing first means a restart does not leave the previous socket,
                    // heartbeat timer or chat engine running next to the new one.
                    DisposeEngine();

                    // Removing the handler before adding it keeps exactly one subscription however
                    // often StartEngine is called. Removing a handler that is not attached does
                    // nothing.
                    SocketEngineStatus.SocketStatusChanged -= PushEngine_SocketStatus;
                    SocketEngineStatus.SocketStatusChanged += PushEngine_SocketStatus;

                    // This call blocks the caller for up to two synchronous TCP connect attempts.
                    int result = CheckAvailablePort(_pushData.strpush_url, _pushData.secondaryPushUrl);

                    if (SocketConnecting != null)
                        SocketConnecting();
                    // The probe result picks the transport. 0 (both endpoints open) lets the
                    // useAdvanceSocketToConnect setting choose. 1 (primary only) uses Berkeley. 2
                    // (secondary only) uses WebSocket. 3 (neither open, or the probe failed) still
                    // tries Berkeley on the primary URL.
                    switch (result)
                    {
                        case 0:
                            if (DocUserConfig.document.useAdvanceSocketToConnect)
                                CreateAndConnectToWebSocket();
                            else
                                CreateAndConnectToBerkelySocket();
                            break;
                        case 1:
                            CreateAndConnectToBerkelySocket();
                            break;
                        case 2:
                            CreateAndConnectToWebSocket();
                            break;
                        case 3:
                            CreateAndConnectToBerkelySocket();
                            break;
                    }
                    
                }
                else
                {
                    // With no session ID nothing is disposed or connected; only listeners are
                    // told.
                    if (SocketInvalidSessionid != null)
                        SocketInvalidSessionid(String.Empty);
                }

            }
            catch (Exception ex)
            {
                // Any failure during setup tears down whatever was partly started.
                DisposeEngine();
                Helper.WriteToLogFile("PushEngine StartEngine.cs  :: " + ex.Message + ex.StackTrace, LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Handles SocketStatusChanged. Only a false status acts, and it tears down the whole
        /// engine; a true status is only logged. refreshSession is not used here.
        /// </summary>
        private static void PushEngine_SocketStatus(bool status, bool refreshSession)
        {
            try
            {
                Helper.WriteToLogFile("PushEngine_SocketStatus INside Status =  :: " + status.ToString(), LoggingLevel.Error, null, true);
                if (!status)
                {
                    Helper.WriteToLogFile("PushEngine_SocketStatus INside   :: ", LoggingLevel.Error, null, true);
                    DisposeEngine();
                }

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("PushEngine_SocketStatus DisposeEngine.cs  :: " + ex.Message + ex.StackTrace, LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// The WebSocket path always targets secondaryPushUrl. The Berkeley path below always
        /// targets strpush_url.
        /// </summary>
        private static void CreateAndConnectToWebSocket()
        {
            if (!string.IsNullOrEmpty(_pushData.strSessionID))
            {
                Helper.WriteToLogFile("Connecting to CreateAndConnectToWebSocket---::" + _pushData.secondaryPushUrl);

                if (WebSocketEngineObj == null)
                 WebSocketEngineObj = SocketEngine.GetInstance(SupportedSocketTypes.WebSocket);

                // Removing and then adding each handler keeps one subscription per event when a
                // cached engine instance is reused across restarts.
                WebSocketEngineObj.SocketConnectedEvent -= SocketEngine_SocketConnectedEvent;
                WebSocketEngineObj.SocketDisConnectedEvent -= SocketEngine_SocketDisConnectedEvent;
                WebSocketEngineObj.SocketRecievedEvent -= SocketEngine_SocketRecieveEvent;

                WebSocketEngineObj.SocketConnectedEvent += SocketEngine_SocketConnectedEvent;
                WebSocketEngineObj.SocketDisConnectedEvent += SocketEngine_SocketDisConnectedEvent;
                WebSocketEngineObj.SocketRecievedEvent += SocketEngine_SocketRecieveEvent;

                // Connect returns nothing that is checked here. The outcome arrives later through
                // SocketConnectedEvent, SocketDisConnectedEvent or SocketRecievedEvent.
                WebSocketEngineObj.Connect(_pushData.secondaryPushUrl);
            }
            else
            {
                if (SocketInvalidSessionid != null)
                    SocketInvalidSessionid(String.Empty);
            }
        }

        /// <summary>
        /// Mirrors CreateAndConnectToWebSocket but uses the Berkeley engine and the primary push
        /// URL.
        /// </summary>
        private static void CreateAndConnectToBerkelySocket()
        {
            if (!string.IsNullOrEmpty(_pushData.strSessionID))
            {
                Helper.WriteToLogFile("Connecting to CreateAndConnectToBerkelySocket---::" + _pushData.strpush_url);

                if (BerkleySocketEngineObj == null)
                    BerkleySocketEngineObj = SocketEngine.GetInstance(SupportedSocketTypes.BerkleySocket);

                BerkleySocketEngineObj.SocketConnectedEvent -= SocketEngine_SocketConnectedEvent;
                BerkleySocketEngineObj.SocketDisConnectedEvent -= SocketEngine_SocketDisConnectedEvent;
                BerkleySocketEngineObj.SocketRecievedEvent -= SocketEngine_SocketRecieveEvent;

                BerkleySocketEngineObj.SocketConnectedEvent += SocketEngine_SocketConnectedEvent;
                BerkleySocketEngineObj.SocketDisConnectedEvent += SocketEngine_SocketDisConnectedEvent;
                BerkleySocketEngineObj.SocketRecievedEvent += SocketEngine_SocketRecieveEvent;

                BerkleySocketEngineObj.Connect(_pushData.strpush_url);
            }
            else
            {
                if (SocketInvalidSessionid != null)
                    SocketInvalidSessionid(String.Empty);
            }
        }

        /// <summary>
        /// The cached engine fields are cleared before the shared instance is disposed, so a later
        /// connect obtains a fresh instance. The heartbeat and chat engine are stopped even when
        /// MySocketEngine is null. After this runs, only a new StartEngine call reconnects.
        /// </summary>
        public static void DisposeEngine()
        {
            try
            {
                Helper.WriteToLogFile("PushEngine DisposeEngine <<<< : ", LoggingLevel.Debug);
                if (MySocketEngine != null)
                {
                    WebSocketEngineObj = null;
                    BerkleySocketEngineObj = null;
                    MySocketEngine.Dispose();
                    Helper.WriteToLogFile("PushEngine DisposeEngine1 <<<< : ", LoggingLevel.Debug);
                }
                StopHeartBeat();
                ChatEngine.StopEngine();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("PushEngine DisposeEngine.cs  :: " + ex.Message + ex.StackTrace, LoggingLevel.Error, null, true);
            }
        }
        /// <summary>
        /// A message counts as the connected push only when the marker is at index 0, so it must be
        /// a prefix, not just contained. A null NotificationMessage throws here; the exception is
        /// caught and logged, and subscribers are not notified.
        /// </summary>
        private static void SocketEngine_SocketRecieveEvent(object sender, SocketNotificationEventArgs updateInformation)
        {
            try
            {
                if (updateInformation != null)
                {
                    Helper.WriteToLogFile("Socket Recieve <<<< : " + updateInformation.NotificationMessage, LoggingLevel.Debug);
                    if (updateInformation.NotificationMessage.IndexOf(Constants.AFTER_SOCKET_CONNECTED_PUSH) == 0)
                    {
                        Helper.WriteToLogFile("Socket Recieve CONNECTED_PUSH <<<< : " + updateInformation.NotificationMessage, LoggingLevel.Error);
                        EventSocketSuccessfulltConnected();
                        ChatEngine.StartEngine();
                        // 25 seconds becomes a 25000 ms timer interval in StartHeartBeat.
                        StartHeartBeat(25);

                    }
                    if (SocketReceiveMessages != null)
                        SocketReceiveMessages(updateInformation, _pushData);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("PushEngine SocketEngine_SocketRecieveEvent.cs  :: " + ex.Message + ex.StackTrace, LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Any existing timer is detached and stopped before it is replaced, so an old timer cannot
        /// keep sending heartbeats alongside the new one.
        /// </summary>
        private static void StartHeartBeat(int pTimeInSeconds)
        {
            try
            {
                Helper.WriteToLogFile("setHeartbeatTimer---25 sec: ", LoggingLevel.Debug);
                if (HearTimer != null)
                {
                    Helper.WriteToLogFile("Inside setHeartbeatTimer---Stoping mobjTimer ", LoggingLevel.Debug);
                    HearTimer.Elapsed -= HearTimer_Elapsed;
                    HearTimer.Stop();
                    HearTimer.Enabled = false;
                }

                HearTimer = new System.Timers.Timer();
                HearTimer.Elapsed -= HearTimer_Elapsed;
                HearTimer.Elapsed += new ElapsedEventHandler(HearTimer_Elapsed);
                // The interval is in milliseconds, so pTimeInSeconds = 25 gives 25000.
                HearTimer.Interval = 1000 * pTimeInSeconds;
                HearTimer.Start();
                HearTimer.Enabled = true;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("PushEngine StartHeartBeat.cs  :: " + ex.Message + ex.StackTrace, LoggingLevel.Error, null, true);
            }
        }
        /// <summary>
        /// Detaches and stops the timer but keeps the object; the next StartHeartBeat builds a new
        /// one.
        /// </summary>
        private static void StopHeartBeat()
        {
            try
            {
                Helper.WriteToLogFile("Inside StopHeartBeat---Stoping HearTimer  ", LoggingLevel.Debug);
                if (HearTimer != null)
                {
                    Helper.WriteToLogFile("Inside StopHeartBeat---Stoping HearTimer 1 ", LoggingLevel.Debug);
                    HearTimer.Elapsed -= HearTimer_Elapsed;
                    HearTimer.Stop();
                    HearTimer.Enabled = false;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("PushEngine StopHeartBeat.cs  :: " + ex.Message + ex.StackTrace, LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread. The timer is stopped at once
        /// and restarted only after a successful send, so ticks never overlap and each send waits a
        /// full interval after the last one. If the user is not logged in (loggedInState != 1) or
        /// the status is false, the timer stays stopped until the next connected push restarts it.
        /// </summary>
        private static void HearTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                HearTimer.Stop();
                if (Constants.loggedInState == 1 && SocketEngineStatus.GetStatus())
                {
                    Helper.WriteToLogFile("sendHeartBeatJob_DoWork COOKIE----", LoggingLevel.Debug);
                    string strHearBeat = Constants.HEARTBEAT_MESSAGE_FORMAT;
                    // User ID and session ID are passed as format arguments 0 and 1, in that
                    // order.
                    strHearBeat = String.Format(strHearBeat, _pushData.strUserID, _pushData.strSessionID);
                    var result = MySocketEngine.SendMessage(strHearBeat);
                    if (!result)
                    {
                        // A failed send marks the status false instead of restarting the timer.
                        EventSocketSuccessfulltDISConnected();
                    }
                    else
                        HearTimer.Start();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("PushEngine HearTimer_Elapsed.cs  :: " + ex.Message + ex.StackTrace, LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Sets the status only on a false-to-true change, so repeated connected pushes do not set
        /// it again.
        /// </summary>
        private static void EventSocketSuccessfulltConnected()
        {
            if (!SocketEngineStatus.GetStatus())
            {
                SocketEngineStatus.SetStatus(true, false);
            }
        }
        /// <summary>
        /// Sets the status only on a true-to-false change, so repeated disconnect signals clear it
        /// once.
        /// </summary>
        private static void EventSocketSuccessfulltDISConnected()
        {
            if (SocketEngineStatus.GetStatus())
            {
                SocketEngineStatus.SetStatus(false, false);
            }
        }

        /// <summary>
        /// If the status is true, a connected session was lost and the status is cleared. If it is
        /// already false, no connected push had been seen (or the loss was already recorded), and
        /// SocketNotConnecting is raised instead.
        /// </summary>
        private static void SocketEngine_SocketDisConnectedEvent(object sender, SocketNotificationEventArgs updateInformation)
        {
            try
            {
                if (SocketEngineStatus.GetStatus())
                {
                    Helper.WriteToLogFile("SocketEngine_SocketDisConnectedEvent::",LoggingLevel.Debug);
                    EventSocketSuccessfulltDISConnected();

                }
                else
                {
                    Helper.WriteToLogFile("SocketEngine_SocketDisConnectedEvent:: Status Alrady Fasle", LoggingLevel.Debug);
                    if (SocketNotConnecting != null)
                        SocketNotConnecting();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("PushEngine SocketEngine_SocketRecieveEvent.cs  :: " + ex.Message + ex.StackTrace, LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Whatever the engine type, the subscribe request is sent only when ConnectionStatus
        /// equals WebSocketState.Open; any other state sends nothing. In the message, {0} is the
        /// user ID, {1} the session ID, {2} the user name, {3} the image path and {4} the device
        /// ID.
        /// </summary>
        private static void SocketEngine_SocketConnectedEvent(object sender, SocketNotificationEventArgs updateInformation)
        {
            try
            {
                Helper.WriteToLogFile("PushEngine OnConnect---1: " + updateInformation.NotificationMessage + "::" + MySocketEngine.currentSocketType.ToString(), LoggingLevel.Error);
                if (MySocketEngine.ConnectionStatus == System.Net.WebSockets.WebSocketState.Open)
                {
                    string subMessage = "<iq type=\"set\" from=\"{0}\" to=\"-1\"><pubsub xmlns=\"http://jabber.org/protocol/pubsub\"><subscribe platform=\"13\" jid=\"{1}\" userName=\"{2}\" userImage=\"{3}\" device_id=\"{4}\" chat_file_upload_push=\"false\"></subscribe></pubsub></iq>";
                    // SecurityElement.Escape turns characters such as <, >, &, quotes and
                    // apostrophes in the name and image path into XML entities, so those values
                    // cannot break the attribute quoting.
                    subMessage = string.Format(subMessage, _pushData.strUserID, _pushData.strSessionID, SecurityElement.Escape(_pushData.strUserName), SecurityElement.Escape(_pushData.strUserImgSourceFile), Constants.SYNC_COMPUTER_UNIQUE_ID);
                    bool subscribeSendStatus = MySocketEngine.SendMessage(subMessage);
                    if (subscribeSendStatus)
                    {
                        Helper.WriteToLogFile("PushEngine OnConnect---2 Subscribe Request Send Successfully: " + updateInformation.NotificationMessage + "::" + MySocketEngine.currentSocketType.ToString(), LoggingLevel.Error);
                    }
                    else
                    {
                        Helper.WriteToLogFile("PushEngine OnConnect---3:Subscribe Request Send Fail: " + updateInformation.NotificationMessage + "::" + MySocketEngine.currentSocketType.ToString(), LoggingLevel.Error);
                        // A failed subscribe send is treated as a disconnect, so the engine does
                        // not wait for a connected push that cannot arrive. Before a connected push
                        // the engine is torn down and SocketNotConnecting raised, as for an attempt
                        // that never got through, so a retry is scheduled.
                        if (SocketEngineStatus.GetStatus())
                            EventSocketSuccessfulltDISConnected();
                        else
                        {
                            DisposeEngine();
                            if (SocketNotConnecting != null)
                                SocketNotConnecting();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("PushEngine SocketEngine_SocketRecieveEvent.cs  :: " + ex.Message + ex.StackTrace, LoggingLevel.Error, null, true);
            }
        }
        /// <summary>
        /// Each address is expected as "host:port". For example, "host:5222" splits into host
        /// "host" and port 5222. A missing colon, a non-numeric port, a null string or a refused or
        /// timed-out connect only marks that endpoint closed. Each client is closed right after the
        /// attempt, so only reachability is tested. Returns 0 if both endpoints are open, 1 if only
        /// the primary is, 2 if only the secondary is, and 3 otherwise.
        /// </summary>
        private static int CheckAvailablePort(string primary,string secondary)
        {
            try
            {
                bool portPrimaryOpen;
                bool portSecondaryOpen;
                TcpClient tcpclient = new TcpClient();
                try
                {
                    var primaryArry = primary.Split(':');
                    tcpclient.Connect(primaryArry[0], System.Convert.ToInt32(primaryArry[1]));
                    portPrimaryOpen = true;
                }
                catch (Exception)
                {
                    portPrimaryOpen = false;
                }
                tcpclient.Close();
                tcpclient = new TcpClient();
                try
                {
                    var secondaryArry = secondary.Split(':');
                    tcpclient.Connect(secondaryArry[0], System.Convert.ToInt32(secondaryArry[1]));
                    portSecondaryOpen = true;
                }
                catch (Exception)
                {
                    portSecondaryOpen = false;
                }
                tcpclient.Close();
                if (portPrimaryOpen && portSecondaryOpen)
                {
                    Helper.WriteToLogFile("PushEngine_SocketStatus portPrimary && portSecondaryOpen Open", LoggingLevel.Error, null, true);
                    return 0;
                }
                else
                {
                    if (portPrimaryOpen)
                    {
                        Helper.WriteToLogFile("PushEngine_SocketStatus portPrimary Open", LoggingLevel.Error, null, true);
                        return 1;
                    }
                    else if (portSecondaryOpen)
                    {
                        Helper.WriteToLogFile("PushEngine_SocketStatus portSecondaryOpen Open", LoggingLevel.Error, null, true);
                        return 2;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("PushEngine CheckAvailablePort.cs  :: " + ex.Message + ex.StackTrace, LoggingLevel.Error, null, true);
            }
            // Reached when neither endpoint connected, or when the outer try threw.
            Helper.WriteToLogFile("PushEngine_SocketStatus  No Port Open", LoggingLevel.Error, null, true);
            return 3;
        }
    }
}
