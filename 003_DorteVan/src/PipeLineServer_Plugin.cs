/*
 * Runs a Windows named-pipe server through kernel32 calls on a background thread. The listen loop
 * creates a pipe instance, blocks until a client connects, gives that connection its own
 * background reader thread, and then creates the next instance. Readers collect ASCII bytes, cut
 * each read at the first 0xCC byte, and raise the static data event when the gathered text ends
 * with NUL or the client closes. Failures go to CheckErrorPipeLineServer, which restarts the
 * server while error is below 4. A successful pipe creation resets error to 0. createPipeServer
 * starts everything, and StopServer needs listenThread, so it must come after Start.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Runtime.InteropServices;
using System.IO;
using Microsoft.Win32.SafeHandles;
using SeldaTra;
using System.IO.Pipes;
namespace DorteVan
{
    public class PipeLineServer_Plugin
    {
        /// <summary>
        /// Receives each complete message text.
        /// </summary>
        public delegate void NotifyPipeLineDataReceivedEvent(String data);

        public delegate void NotifyPipeLineConnection(bool data);
        /// <summary>
        /// Pairs a native pipe handle with the FileStream over it. The reader closes both when it
        /// finishes.
        /// </summary>
        public class Client
        {
            public SafeFileHandle handle;

            public FileStream stream;
        }

        public const UInt32 DUPLEX = 0x00000003;
        public const UInt32 FILE_FLAG_OVERLAPPED = 0x40000000;
        public const int BUFFER_SIZE = 256;
        /// <summary>
        /// The error ConnectNamedPipe reports when a client connected between pipe creation and the
        /// call. It is treated as a successful connection.
        /// </summary>
        private const int ERROR_PIPE_CONNECTED = 535;

        private static NamedPipeServerStream pipeServer;
        /// <summary>
        /// Serves as both the FileStream buffer size and the size of each read.
        /// </summary>
        private static readonly int BufferSize = 256;

        /// <summary>
        /// Static, so subscribers are shared by every instance. Handlers are called on reader
        /// threads, not the UI thread.
        /// </summary>
        public static event NotifyPipeLineDataReceivedEvent _pipeLineDataReceivedEvent;

        public static event NotifyPipeLineConnection _pipeLineConnectionEvent;

        /// <summary>
        /// Holds the most recent connection and is overwritten on each accept.
        /// </summary>
        public Client clientse;

        public string pipeName;

        private Thread listenThread;

        public int ClientType;

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern SafeFileHandle CreateNamedPipe(
           String pipeName,
           uint dwOpenMode,
           uint dwPipeMode,
           uint nMaxInstances,
           uint nOutBufferSize,
           uint nInBufferSize,
           uint nDefaultTimeOut,
           IntPtr lpSecurityAttributes);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern int ConnectNamedPipe(
           SafeFileHandle hNamedPipe,
           IntPtr lpOverlapped);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern int DisconnectNamedPipe(
           SafeFileHandle hNamedPipe);

        /// <summary>
        /// The pipe instance created last. StopServer disconnects only this one.
        /// </summary>
        private SafeFileHandle clientHandle;

        /// <summary>
        /// Counts consecutive restarts.
        /// </summary>
        public int error = 0;

        public void createPipeServer()
        {
            try
            {
                NamedPipeServer(Constants.FENRODORSERVERPIPEPLUGIN, 0);
                Start();
            }
            catch (Exception ex)
            {
                CheckErrorPipeLineServer();
                Helper.WriteToLogFile("createPipeServer = " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Calls createPipeServer again, which starts a new listen thread, and raises the count
        /// after that call returns. From 4 onward, failures are only logged.
        /// </summary>
        private void CheckErrorPipeLineServer()
        {
            try
            {
                if (error < 4)
                {
                    createPipeServer();
                    error++;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("CheckErrorPipeLineServer = " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Only stores the name and mode; no pipe is created here.
        /// </summary>
        public void NamedPipeServer(string PName, int Mode)
        {
            this.pipeName = PName;

            this.ClientType = Mode;
        }

        public void Start()
        {
            this.listenThread = new Thread(new ThreadStart(ListenForClients));

            this.listenThread.IsBackground = true;

            this.listenThread.Start();
        }

        private void ListenForClients()
        {
            try
            {
                int connected;


                while (true)
                {
                    // Creates a duplex instance with pipe mode 0, up to 255 instances, 256-byte
                    // out and in buffers, a default timeout of 0 and default security.
                    clientHandle = CreateNamedPipe(
                   this.pipeName,
                   PipeLineServer_Plugin.DUPLEX,
                   0,
                   255,
                   256,
                   256,
                   0,
                   IntPtr.Zero);


                    // On failure this reports false, schedules a restart and ends this thread. Any
                    // restart runs on its own new thread.
                    if (clientHandle.IsInvalid)
                    {
                        if (_pipeLineConnectionEvent != null)
                        {
                            _pipeLineConnectionEvent(false);
                        }

                        CheckErrorPipeLineServer();
                        return;
                    }
                    if (_pipeLineConnectionEvent != null)
                    {
                        _pipeLineConnectionEvent(true);
                    }

                    error = 0;

                    // Blocks, because no overlapped structure is passed, until a client opens the
                    // pipe.
                    connected = ConnectNamedPipe(clientHandle, IntPtr.Zero);

                    // A zero result, unless a client connected before the call, ends the listen loop
                    // and its thread, so no further clients are accepted.
                    if (connected == 0 && Marshal.GetLastWin32Error() != ERROR_PIPE_CONNECTED)
                    {
                        return;
                    }

                    clientse = new Client();

                    clientse.handle = clientHandle;

                    // isAsync false matches the handle, which was created without the overlapped flag.
                    clientse.stream = new FileStream(clientse.handle, FileAccess.ReadWrite, BufferSize, false);

                    // Gives the lambda its own copy, so the next accept overwriting clientse
                    // doesn't redirect this reader.
                    Client client = clientse;

                    Thread readThread = new Thread(() => ReadClient(client)) { IsBackground = true };

                    readThread.Start();
                }
            }
            catch (Exception ex)
            {
                CheckErrorPipeLineServer();
                Helper.WriteToLogFile("ListenForClients = " + ex.Message, LoggingLevel.Error);
            }
        }

        private void Read()
        {
            ReadClient(clientse);
        }

        /// <summary>
        /// Reads until the client closes or a read throws, joining chunks in sb. For example, a
        /// read of h, i, 0x00, 0xCC gives a dataLen of 3 and the text "hi\0". That text ends with
        /// NUL, so it is raised with the NUL included and sb starts over.
        /// </summary>
        private void ReadClient(Client clientse)
        {
            try
            {
                byte[] buffer = null;

                ASCIIEncoding encoder = new ASCIIEncoding();

                Encoding.Default.GetDecoder();

                StringBuilder sb = new StringBuilder();

                while (true)
                {
                    int bytesRead = 0;

                    try
                    {

                        buffer = new byte[BufferSize];

                        // Blocks until data arrives. An exception, such as from a broken pipe,
                        // ends the loop just like end of stream.
                        bytesRead = clientse.stream.Read(buffer, 0, BufferSize);

                    }
                    catch
                    {
                        break;
                    }

                    // Zero bytes means the client closed its end.
                    if (bytesRead == 0)
                        break;

                    int dataLen = 0;

                    // Scans the bytes read up to the first 0xCC byte.
                    for (int i = 0; i < bytesRead; i++)
                    {
                        string bt = buffer[i].ToString("x2");

                        if (bt == "cc")
                        {
                            break;
                        }
                        dataLen++;
                    }

                    if (dataLen > 0)
                    {
                        byte[] newBuffer = new byte[dataLen];

                        Buffer.BlockCopy(buffer, 0, newBuffer, 0, dataLen);

                        string st = encoder.GetString(newBuffer, 0, dataLen);

                        buffer.Initialize();

                        sb.Append(encoder.GetString(newBuffer, 0, dataLen));

                        // Text without a trailing NUL stays in sb and joins the next read, so a
                        // message can span several 256-byte reads. Bytes after a 0xCC in the same
                        // read are dropped.
                        if (st.EndsWith("\0"))
                        {
                            Invoke(sb.ToString());
                            sb = new StringBuilder();
                        }
                    }
                }

                // The client closing its end completes a message sent without a NUL.
                Invoke(sb.ToString());

                clientse.stream.Close();

                clientse.handle.Close();
            }
            catch (Exception ex)
            {
                CheckErrorPipeLineServer();
                Helper.WriteToLogFile("ListenForClients = " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Reader threads that are already running are not stopped here.
        /// </summary>
        public void StopServer()
        {
            DisconnectNamedPipe(clientHandle);
            this.listenThread.Abort();
        }

        /// <summary>
        /// Empty strings are never raised, so a close with nothing pending sends no event.
        /// Exceptions thrown by subscribers are logged.
        /// </summary>
        public void Invoke(string sArg)
        {
            try
            {
                if (sArg.Length > 0 && _pipeLineDataReceivedEvent != null)
                {
                    _pipeLineDataReceivedEvent(sArg);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Invoke = " + ex.Message, LoggingLevel.Error);
            }
        }
    }
}
