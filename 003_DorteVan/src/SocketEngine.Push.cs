/*
 * Holds a single process-wide push connection and turns its traffic into three events: connected,
 * message received and disconnected. GetInstance hands out the current engine and replaces it when
 * a different socket type is asked for. Connect then opens either a WebSocketSharp socket or a
 * TcpClient, and for the TcpClient a background thread splits the incoming bytes at NUL
 * characters. Both paths raise SocketRecievedEvent with the NUL still on the end, so handlers see
 * one format. ConnectionStatus is shared by Connect, the reader thread, the socket callbacks and
 * Dispose, and a lock keeps the disconnect event to one per connection.
 */
using SeldaTra;
using System;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Text;
using System.Threading;

namespace DorteVan
{
    public enum SupportedSocketTypes { BerkleySocket, WebSocket }

    public delegate void NotifySocketRecievedEvent(object sender, SocketNotificationEventArgs updateInformation);

    /// <summary>
    /// The push connection: one current engine, over a raw TCP socket ("host:port") or a web
    /// socket. Every message is handed on NUL-terminated, the raw socket's own framing.
    /// </summary>
    public partial class SocketEngine : IDisposable
    {
        /// <summary>
        /// Read and replaced only while holding instanceLock, so concurrent GetInstance calls agree
        /// on one engine.
        /// </summary>
        private static SocketEngine instance;
        private static readonly object instanceLock = new object();

        private WebSocketSharp.WebSocket webSocket;
        private TcpClient tcpClient;
        private NetworkStream tcpStream;
        /// <summary>
        /// Set by Dispose; after that OnConnected, OnReceived and OnDisconnected raise nothing, and
        /// SendMessage returns false.
        /// </summary>
        private bool disposed;

        public event NotifySocketRecievedEvent SocketConnectedEvent;
        public event NotifySocketRecievedEvent SocketDisConnectedEvent;
        public event NotifySocketRecievedEvent SocketRecievedEvent;

        public SupportedSocketTypes currentSocketType { get; private set; }

        /// <summary>None until a connection is tried, Open while connected, Closed after a drop.</summary>
        public WebSocketState ConnectionStatus { get; private set; }

        private SocketEngine(SupportedSocketTypes socketType)
        {
            currentSocketType = socketType;
            ConnectionStatus = WebSocketState.None;
        }

        /// <summary>
        /// The current engine; an unconnected one is made when none exists.
        /// </summary>
        public static SocketEngine GetInstance()
        {
            lock (instanceLock)
            {
                // This overload never changes the type: with no engine it makes a raw-socket one,
                // otherwise it returns whatever exists.
                if (instance == null)
                    instance = new SocketEngine(SupportedSocketTypes.BerkleySocket);
                return instance;
            }
        }

        /// <summary>
        /// Keeps the current engine when it has this type; otherwise it is disposed and replaced.
        /// </summary>
        public static SocketEngine GetInstance(SupportedSocketTypes socketType)
        {
            SocketEngine replaced = null;
            SocketEngine engine;
            lock (instanceLock)
            {
                if (instance != null && instance.currentSocketType != socketType)
                {
                    replaced = instance;
                    instance = null;
                }
                if (instance == null)
                    instance = new SocketEngine(socketType);
                engine = instance;
            }
            // The old engine is disposed after the lock is released; its Dispose then finds
            // instance already pointing elsewhere and leaves the new engine registered.
            if (replaced != null)
                replaced.Dispose();
            return engine;
        }

        public void Connect(string url)
        {
            try
            {
                // Connecting rather than Closed, so a failure of this new attempt can still raise
                // a disconnect even when an earlier drop left the status Closed.
                ConnectionStatus = WebSocketState.Connecting;
                if (currentSocketType == SupportedSocketTypes.WebSocket)
                {
                    webSocket = new WebSocketSharp.WebSocket(url.Contains("://") ? url : "ws://" + url);
                    webSocket.OnOpen += (s, e) => OnConnected(url);
                    // Binary frames are dropped; text gets a NUL only when it lacks one, so "x"
                    // and "x\0" both arrive as "x\0".
                    webSocket.OnMessage += (s, e) => { if (e.IsText) OnReceived(e.Data.EndsWith("\0") ? e.Data : e.Data + "\0"); };
                    webSocket.OnError += (s, e) => Helper.WriteToLogFile("SocketEngine WebSocket error=" + e.Message, LoggingLevel.Error, null, true);
                    webSocket.OnClose += (s, e) => OnDisconnected(e.Reason);
                    webSocket.Connect();
                    // If the socket is not Open once Connect returns, the failure is reported
                    // here.
                    if (webSocket.ReadyState != WebSocketSharp.WebSocketState.Open)
                        OnDisconnected("not connected");
                }
                else
                {
                    // Port parsing example: "host:5222" gives host "host" and port 5222; with no
                    // port, hostPort[1] throws and the catch reports the disconnect.
                    string[] hostPort = url.Split(':');
                    tcpClient = new TcpClient();
                    tcpClient.Connect(hostPort[0], Convert.ToInt32(hostPort[1]));
                    tcpStream = tcpClient.GetStream();
                    // The reader starts before OnConnected so no incoming data waits on handlers.
                    // IsBackground keeps the thread from holding the process open.
                    new Thread(ReadSocket) { IsBackground = true }.Start();
                    OnConnected(url);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SocketEngine Connect ex=" + ex.Message, LoggingLevel.Error, null, true);
                OnDisconnected(ex.Message);
            }
        }

        /// <summary>
        /// Sends one message; the raw socket ends it with a NUL. False when not connected or the
        /// write fails.
        /// </summary>
        public bool SendMessage(string message)
        {
            try
            {
                // WebSocket sends go out as given, without the NUL that the TCP path adds.
                if (disposed || ConnectionStatus != WebSocketState.Open)
                    return false;
                if (webSocket != null)
                {
                    webSocket.Send(message);
                    return true;
                }
                byte[] data = Encoding.UTF8.GetBytes(message + "\0");
                // The lock keeps writes from different threads from interleaving the bytes of two
                // messages.
                lock (tcpStream)
                {
                    tcpStream.Write(data, 0, data.Length);
                }
                return true;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SocketEngine SendMessage ex=" + ex.Message, LoggingLevel.Error, null, true);
                return false;
            }
        }

        private void ReadSocket()
        {
            // The Decoder keeps a UTF-8 sequence that is split across two reads, and pending keeps
            // a message that has no NUL yet.
            byte[] buffer = new byte[8192];
            Decoder decoder = Encoding.UTF8.GetDecoder();
            StringBuilder pending = new StringBuilder();
            string reason = "closed";
            try
            {
                int read;
                // Read returns 0 when the peer closes, which ends the loop with reason "closed".
                while ((read = tcpStream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    char[] chars = new char[decoder.GetCharCount(buffer, 0, read)];
                    decoder.GetChars(buffer, 0, read, chars, 0);
                    pending.Append(chars);
                    string text = pending.ToString();
                    int end;
                    // Example: reads "a\0bc" then "d\0" raise "a\0" and then "bcd\0"; each message
                    // keeps its NUL.
                    while ((end = text.IndexOf('\0')) >= 0)
                    {
                        OnReceived(text.Substring(0, end + 1));
                        text = text.Substring(end + 1);
                    }
                    pending.Clear().Append(text);
                }
            }
            catch (Exception ex)
            {
                reason = ex.Message;
            }
            OnDisconnected(reason);
        }

        private void OnConnected(string url)
        {
            ConnectionStatus = WebSocketState.Open;
            if (!disposed && SocketConnectedEvent != null)
                SocketConnectedEvent(this, new SocketNotificationEventArgs { NotificationMessage = url });
        }

        private void OnReceived(string message)
        {
            if (!disposed && SocketRecievedEvent != null)
                SocketRecievedEvent(this, new SocketNotificationEventArgs { NotificationMessage = message });
        }

        /// <summary>
        /// Raised once per connection, not after Dispose.
        /// </summary>
        private void OnDisconnected(string reason)
        {
            // The check and the set happen under one lock because the reader thread, socket
            // callbacks and Connect's catch can all report a drop.
            lock (this)
            {
                if (ConnectionStatus == WebSocketState.Closed)
                    return;
                ConnectionStatus = WebSocketState.Closed;
            }
            // Raised outside the lock, so a handler that calls back into the engine does not hold
            // it.
            if (!disposed && SocketDisConnectedEvent != null)
                SocketDisConnectedEvent(this, new SocketNotificationEventArgs { NotificationMessage = reason });
        }

        /// <summary>
        /// Closes the connection without raising events; the next GetInstance makes a new engine.
        /// </summary>
        public void Dispose()
        {
            // Closed is set under OnDisconnected's lock, so the drop that the closes below cause
            // stays silent.
            lock (this)
            {
                disposed = true;
                ConnectionStatus = WebSocketState.Closed;
            }
            lock (instanceLock)
            {
                if (instance == this)
                    instance = null;
            }
            try
            {
                if (webSocket != null)
                    webSocket.Close();
                if (tcpClient != null)
                    tcpClient.Close();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SocketEngine Dispose ex=" + ex.Message, LoggingLevel.Error, null, true);
            }
        }
    }
}
