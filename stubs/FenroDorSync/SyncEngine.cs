// Stands in for the sync engine program (FenroDorSync.exe), which is not in the repository: it
// listens on the desktop program's sync pipe (fenrodorsync9192pipe + session id, see
// SeldaTra.PipeClient.SendMessageToSync) and records what it is told ("mfwtosync=pause", ...);
// "quit" stops it. It syncs nothing. Started by the client as FenroDorSync.exe "<site URL>"
// "<session id>" <log level> (Helper.StartFenroDorSync); those arguments are not used.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Threading;

namespace FenroDorSync
{
    public class SyncEngine : IDisposable
    {
        public const string PIPE = "fenrodorsync9192pipe";

        private readonly List<string> mlstTold = new List<string>();
        private readonly Thread mobjListener;
        private volatile bool mblnStopped;
        private NamedPipeServerStream mobjNext;

        /// <summary>Listens on the pipe given, or on the one the client names for this session.</summary>
        public SyncEngine(string pstrPipeName = null)
        {
            PipeName = pstrPipeName ?? PIPE + Process.GetCurrentProcess().SessionId;
            mobjNext = NewPipe();
            mobjListener = new Thread(Listen) { IsBackground = true };
            mobjListener.Start();
        }

        public string PipeName { get; private set; }

        /// <summary>Every message received, in order.</summary>
        public string[] Told
        {
            get { lock (mlstTold) return mlstTold.ToArray(); }
        }

        /// <summary>True once "quit" has been received and the pipe is closed.</summary>
        public bool WaitForQuit(int pintMilliseconds)
        {
            return mobjListener.Join(pintMilliseconds);
        }

        /// <summary>
        /// Byte mode; the client writes and closes, so each connection is read to its end. The next
        /// instance is made before a message is read, so the pipe keeps listening in between.
        /// </summary>
        private void Listen()
        {
            while (!mblnStopped)
            {
                using (NamedPipeServerStream lobjPipe = mobjNext)
                {
                    lobjPipe.WaitForConnection();
                    mobjNext = NewPipe();
                    string lstrMessage = new StreamReader(lobjPipe).ReadToEnd();
                    if (lstrMessage.Length == 0)
                        continue;
                    Console.WriteLine("FenroDorSync told: " + lstrMessage);
                    lock (mlstTold)
                        mlstTold.Add(lstrMessage);
                    if (lstrMessage.Substring(lstrMessage.IndexOf('=') + 1) == "quit")
                        mblnStopped = true;
                }
            }
            mobjNext.Dispose();
        }

        private NamedPipeServerStream NewPipe()
        {
            return new NamedPipeServerStream(PipeName, PipeDirection.In, NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte);
        }

        /// <summary>Stops listening without being told to quit.</summary>
        public void Dispose()
        {
            if (mblnStopped)
                return;
            mblnStopped = true;
            try
            {
                // wakes the listener waiting for a connection
                using (NamedPipeClientStream lobjPipe = new NamedPipeClientStream(".", PipeName, PipeDirection.Out))
                    lobjPipe.Connect(500);
            }
            catch (TimeoutException)
            {
                // it had already stopped
            }
            mobjListener.Join(2000);
        }

        private static void Main(string[] args)
        {
            SyncEngine lobjEngine = new SyncEngine();
            Console.WriteLine("Listening on pipe " + lobjEngine.PipeName);
            lobjEngine.WaitForQuit(Timeout.Infinite);
        }
    }
}
