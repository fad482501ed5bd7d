using System;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Threading;
using System.Linq;
using System.Text.RegularExpressions;
using System.IO.Pipes;
using Microsoft.Win32.SafeHandles;

namespace DorteVan
{
    /// <summary>
    /// Local named-pipe server: each connected client's text is split on a fixed delimiter, and
    /// every non-empty piece is raised through _pipeLineDataReceivedEvent.
    /// </summary>
    public class PipeLineServer
    {
        #region Members

        public const UInt32 DUPLEX = 0x00000003;
        public const UInt32 FILE_FLAG_OVERLAPPED = 0x40000000;
        private const int ERROR_PIPE_CONNECTED = 535;
        /// <summary>
        /// Used both as the pipe's in/out buffer size and as the largest chunk one Read call
        /// returns.
        /// </summary>
        public const int BUFFER_SIZE = 32768;

        private static NamedPipeServerStream pipeServer;
        public delegate void NotifyPipeLineDataReceivedEvent(string data);
        static NotifyPipeLineDataReceivedEvent pipeLineDataReceivedHandler;
        public static event NotifyPipeLineDataReceivedEvent _pipeLineDataReceivedEvent
        {
            add
            {
                NotifyPipeLineDataReceivedEvent initialHandler = pipeLineDataReceivedHandler;
                NotifyPipeLineDataReceivedEvent newHandler;
                NotifyPipeLineDataReceivedEvent desiredHandler;
                do
                {
                    newHandler = initialHandler;
                    desiredHandler = (NotifyPipeLineDataReceivedEvent)Delegate.Combine(newHandler, value);
                    // Lock-free subscribe. Delegates are immutable, so Combine builds a new list;
                    // the exchange only lands if no other thread replaced the field since it was
                    // read, otherwise the loop retries with the newer value.
                    initialHandler = Interlocked.CompareExchange(ref pipeLineDataReceivedHandler, desiredHandler, newHandler);
                }
                while (initialHandler != newHandler);
            }
            remove
            {
                NotifyPipeLineDataReceivedEvent initialHandler = pipeLineDataReceivedHandler;
                NotifyPipeLineDataReceivedEvent newHandler;
                NotifyPipeLineDataReceivedEvent desiredHandler;
                do
                {
                    newHandler = initialHandler;
                    // Same compare-and-swap retry as add, so concurrent add and remove calls never
                    // drop each other's change.
                    desiredHandler = (NotifyPipeLineDataReceivedEvent)Delegate.Remove(newHandler, value);
                    initialHandler = Interlocked.CompareExchange(ref pipeLineDataReceivedHandler, desiredHandler, newHandler);
                }
                while (initialHandler != newHandler);
            }
        }

        public delegate void NotifyPipeLineConnection(bool data);
        static NotifyPipeLineConnection pipeLineConnectionHandler;
        public static event NotifyPipeLineConnection _pipeLineConnectionEvent
        {
            add
            {
                NotifyPipeLineConnection initialHandler = pipeLineConnectionHandler;
                NotifyPipeLineConnection newHandler;
                NotifyPipeLineConnection desiredHandler;
                do
                {
                    newHandler = initialHandler;
                    desiredHandler = (NotifyPipeLineConnection)Delegate.Combine(newHandler, value);
                    initialHandler = Interlocked.CompareExchange(ref pipeLineConnectionHandler, desiredHandler, newHandler);
                }
                while (initialHandler != newHandler);
            }
            remove
            {
                NotifyPipeLineConnection initialHandler = pipeLineConnectionHandler;
                NotifyPipeLineConnection newHandler;
                NotifyPipeLineConnection desiredHandler;
                do
                {
                    newHandler = initialHandler;
                    desiredHandler = (NotifyPipeLineConnection)Delegate.Remove(newHandler, value);
                    initialHandler = Interlocked.CompareExchange(ref pipeLineConnectionHandler, desiredHandler, newHandler);
                }
                while (initialHandler != newHandler);
            }
        }

        public void createPipeServer()
        {
            try
            {
                NamedPipeServer(SeldaTra.Constants.FENRODORSERVERPIPE, 0);
                Start();
            }
            catch(Exception ex)
            {
                CheckErrorPipeLineServer();
                SeldaTra.Helper.WriteToLogFile("createPipeServer = " + ex.Message, SeldaTra.LoggingLevel.WARN, null, true);
            }
        }

        private void CheckErrorPipeLineServer()
        {
            try
            {
                // Retries are allowed only while error is below 4. ListenForClients resets error
                // to 0 whenever a pipe instance is created, so each later failure gets fresh
                // retries.
                if(error < 4)
                {
                    createPipeServer();
                    error++;
                }
            }

            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("CheckErrorPipeLineServer = " + ex.Message, SeldaTra.LoggingLevel.WARN, null, true);
            }
        }

       
        public string pipeName;
        public Client clientse;
        private Thread listenThread;
        public int ClientType;
        public int error;
        #endregion

        #region Win32API DLL Imports

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern Microsoft.Win32.SafeHandles.SafeFileHandle CreateNamedPipe(
           String pipeName,
           UInt32 dwOpenMode,
           UInt32 dwPipeMode,
           UInt32 nMaxInstances,
           UInt32 nOutBufferSize,
           UInt32 nInBufferSize,
           UInt32 nDefaultTimeOut,
           IntPtr lpSecurityAttributes);
        #endregion

        #region COM Imports
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern int ConnectNamedPipe(
           SafeFileHandle hNamedPipe,
           IntPtr lpOverlapped);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern int DisconnectNamedPipe(
           Microsoft.Win32.SafeHandles.SafeFileHandle hNamedPipe);
        #endregion

        #region PipeLineServer Methods

        public void NamedPipeServer(String PName, int Mode)
        {
            this.pipeName = PName;
            this.ClientType = Mode;
        }

        public void Start()
        {
            this.listenThread = new Thread(new ThreadStart(this.ListenForClients));
            listenThread.IsBackground = true;
            this.listenThread.Start();
        }

        public class Client
        {
            public SafeFileHandle handle;
            public FileStream stream;
        }

        private SafeFileHandle clientHandle;

        private void ListenForClients()
        {
            try
            {
                while(true)
                {
                    // create the named pipe instance and wait for a connection on it
                    clientHandle = CreateNamedPipe(
                       this.pipeName,
                       DUPLEX,
                       0,
                       255,
                       BUFFER_SIZE,
                       BUFFER_SIZE,
                       0,
                       IntPtr.Zero);

                    //could not create named pipe
                    if(clientHandle.IsInvalid)
                    {
                        // Raised with false when an instance cannot be created, and with true
                        // below each time one is, so subscribers hear once per listening instance
                        // rather than once per server.
                        if (pipeLineConnectionHandler != null)
                        {
                            pipeLineConnectionHandler(false);
                        }

                        CheckErrorPipeLineServer();
                      
                        //Failed
                        return; 
                    }

                    if (pipeLineConnectionHandler != null)
                    {
                        pipeLineConnectionHandler(true);
                    }

                    // A created instance counts as recovery, so the retry budget is reset.
                    error = 0;

                    // wait for a client to join, this is a blocking operation, will wait here forever until something occurs...
                    int success = ConnectNamedPipe(clientHandle, IntPtr.Zero);
                    // ConnectNamedPipe returns 0 on failure, which ends this loop; no further
                    // instances are created until something restarts the listener. A 0 with
                    // ERROR_PIPE_CONNECTED means a client joined first and is accepted.
                    if(success == 0 && Marshal.GetLastWin32Error() != ERROR_PIPE_CONNECTED)
                    {
                        //Failed
                        return; 
                    }

                    //In the case that the connection succeed, create a new client object
                    clientse = new Client();
                    clientse.handle = clientHandle;
                    // isAsync must be false to match the handle, created without FILE_FLAG_OVERLAPPED;
                    // FileStream rejects a sync/async mismatch.
                    clientse.stream = new FileStream(clientse.handle, FileAccess.ReadWrite, BUFFER_SIZE, false);

                    //Invoke an background thread to start reading messages from a clients
                    Client client = clientse;
                    Thread thread = new Thread(new ThreadStart(delegate { Read(client); }))
                    {
                        IsBackground = true
                    };

                    thread.Start();
                }
            }
            catch (Exception ex)
            {
                // StopServer's abort ends the listener for good; only other errors start it again.
                if (!(ex is ThreadAbortException))
                    CheckErrorPipeLineServer();
                SeldaTra.Helper.WriteToLogFile("ListenForClients = " + ex.Message, SeldaTra.LoggingLevel.WARN, null, true);
            }
        }

        private void Read(Client client)
        {
            try
            {
                byte[] buffer = null;
                ASCIIEncoding encoder = new ASCIIEncoding();
                Encoding.Default.GetDecoder();

                //Create a Stringbuilder to store the incoming messages
                StringBuilder msg = new StringBuilder();

                while(true)
                {
                    int bytesRead = 0;

                    try
                    {
                        buffer = new byte[BUFFER_SIZE];
                        // With a byte-mode pipe, one client write can come back split across reads
                        // or joined with the next.
                        bytesRead = client.stream.Read(buffer, 0, BUFFER_SIZE);
                    }
                    catch
                    {
                        break; //read error
                    }

                    if(bytesRead == 0)
                    {
                        break; //client has disconnected
                    }

                    // ASCII decoding turns any byte above 0x7F into '?'.
                    string thisText = encoder.GetString(buffer, 0, bytesRead);

                    //Appending the incoming text
                    msg.Append(thisText);

                    // A message counts as complete only when the chunk just read ends in a NUL.
                    // msg is kept across passes, so text from a read without the NUL is
                    // carried into the next one.
                    if (thisText.EndsWith("\0"))
                    {
                        string data = msg.ToString();

                        //Create a new Stringbuilder to store the incoming messages
                        msg = new StringBuilder();

                        ThreadStart threadStart = new ThreadStart(delegate
                        {
                            PipeLineServer_parseData(data);
                        });

                        Thread thrd = new Thread(threadStart);
                        // Each complete message is parsed on its own thread, so handlers run off
                        // the UI thread and messages may be delivered out of order.
                        thrd.SetApartmentState(ApartmentState.MTA);
                        thrd.Start();
                    }
                }

                // Reached only when the client disconnects (0 bytes) or a read throws.
                client.stream.Close();
                client.handle.Close();
             }

            catch (Exception ex)
            {
                CheckErrorPipeLineServer();
                SeldaTra.Helper.WriteToLogFile("ListenForClients = " + ex.Message, SeldaTra.LoggingLevel.WARN, null, true);
            }
        }

        /// <summary>
        /// Stop the server
        /// </summary>
        public void StopServer()
        {
            if (listenThread != null)
            {
                // The listener waits inside ConnectNamedPipe, where the abort is held until the
                // call returns and DisconnectNamedPipe on the same handle waits behind it. A
                // connect of the server's own ends that wait, so the abort lands before another
                // instance is created.
                listenThread.Abort();
                try
                {
                    using (NamedPipeClientStream wake = new NamedPipeClientStream(".", Path.GetFileName(this.pipeName)))
                    {
                        wake.Connect(1000);
                    }
                }
                catch
                {
                    // No instance was waiting: the listener had already ended or not yet begun.
                }
            }

            // The instance currently held in clientHandle is disconnected and closed; there is
            // none before the listener's first CreateNamedPipe.
            if (clientHandle != null)
            {
                DisconnectNamedPipe(clientHandle);
                clientHandle.Close();
            }
        }

        private void PipeLineServer_parseData(string data)
        {
            try
            {
                // The pattern has no regex metacharacters, so it splits on the literal text. The
                // trailing NUL stays on the last piece: "a#json#9192#b\0" gives "a" and "b\0". A
                // leading delimiter gives an empty first piece, which Invoke drops.
                List<string> datastrings = Regex.Split(data, "#json#9192#").ToList();
                for (int i = 0; i < datastrings.Count; i++)
                {
                    Invoke(datastrings[i]);
                }
            }
            catch(Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("PipeLineServer_parseData = " + ex.Message, SeldaTra.LoggingLevel.WARN, null, true);
            }
        }

        /// <summary>
        /// Invoke the Recieved Event whenever we receive new data from the client(s)
        /// </summary>
        /// <param name="sArg"></param>
        public void Invoke(String sArg)
        {
            try
            {
                // Empty pieces are skipped, but a lone "\0" left after a final delimiter has
                // length 1 and is still raised.
                if (sArg.Length > 0 && pipeLineDataReceivedHandler != null)
                {
                    pipeLineDataReceivedHandler(sArg);
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("PipeLineServer Invoke = " + ex.Message, SeldaTra.LoggingLevel.WARN, null, true);
            }
        }

        #endregion
    }
}
