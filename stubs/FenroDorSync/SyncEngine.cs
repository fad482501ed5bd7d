// Stands in for the sync engine program (FenroDorSync.exe), which is not in the repository: it
// listens on the desktop program's sync pipe (fenrodorsync9192pipe + session id, see
// SeldaTra.PipeClient.SendMessageToSync) and records what it is told ("mfwtosync=pause", ...);
// "quit" stops it. It syncs nothing: when started, and on "resume", it reports each file it finds in
// the synced folders as uploaded, on the program's pipe (fenrodor9192pipe + session id) in the form
// FenroDorSyncHandler.AddListRequest reads; "pause" stops the reports. Started by the client as
// FenroDorSync.exe "<site URL>" "<session id>" <log level> (Helper.StartFenroDorSync); those
// arguments name no folder and are not used: the synced folders are the config files the program
// writes for the engine before it starts it (%APPDATA%\FenroDorSync\folders\<folder id>, "localPath=").
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;

namespace FenroDorSync
{
    public class SyncEngine : IDisposable
    {
        public const string PIPE = "fenrodorsync9192pipe";
        /// <summary>The desktop program's pipe (its PipeLineServer) the reports go to, + session id.</summary>
        public const string REPORT_PIPE = "fenrodor9192pipe";

        private readonly List<string> mlstTold = new List<string>();
        private readonly Thread mobjListener;
        private volatile bool mblnStopped;
        private volatile bool mblnPaused;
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
                    string lstrCommand = lstrMessage.Substring(lstrMessage.IndexOf('=') + 1);
                    if (lstrCommand == "quit")
                        mblnStopped = true;
                    else if (lstrCommand == "pause")
                        mblnPaused = true;
                    else if (lstrCommand == "resume")
                        StartReport();
                }
            }
            mobjNext.Dispose();
        }

        private NamedPipeServerStream NewPipe()
        {
            return new NamedPipeServerStream(PipeName, PipeDirection.In, NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte);
        }

        /// <summary>Reports the files of the synced folders on a thread of its own, until a pause.</summary>
        public void StartReport()
        {
            mblnPaused = false;
            new Thread(Report) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Each file under a synced folder's localPath goes out as uploaded (NEW, Success, Up in the
        /// program's csync_instructions_e, Status, Direction), named relative to the folder, one
        /// "fenrodorsync=" message per connection ending in the delimiter and the NUL the program's
        /// PipeLineServer reads up to; its reader decodes ASCII, so other characters go escaped.
        /// </summary>
        private void Report()
        {
            string lstrFolders = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "FenroDorSync", "folders");
            if (!Directory.Exists(lstrFolders))
                return;
            foreach (string lstrConfig in Directory.GetFiles(lstrFolders))
            {
                string lstrLocal = File.ReadAllLines(lstrConfig).Where(l => l.StartsWith("localPath=")).Select(l => Uri.UnescapeDataString(l.Substring(10).Trim('"'))).FirstOrDefault();
                if (lstrLocal == null || !Directory.Exists(lstrLocal))
                    continue;
                foreach (string lstrFile in Directory.GetFiles(lstrLocal, "*", SearchOption.AllDirectories))
                {
                    if (mblnPaused || mblnStopped)
                        return;
                    string lstrName = lstrFile.Substring(lstrLocal.Length).TrimStart('/', '\\').Replace('\\', '/');
                    string lstrJson = new JavaScriptSerializer().Serialize(new { fenrodorsync = "SyncStatus", Folder_ID = Path.GetFileName(lstrConfig), OriginalFileName = lstrName, CSYNC_INSTRUCTION = 8, FileStatus = 4, FileDirection = 1 });
                    byte[] larrMessage = Encoding.ASCII.GetBytes("fenrodorsync=" + string.Concat(lstrJson.Select(c => c < 128 ? c.ToString() : "\\u" + ((int)c).ToString("x4"))) + "#json#9192#\0");
                    try
                    {
                        using (NamedPipeClientStream lobjPipe = new NamedPipeClientStream(".", REPORT_PIPE + Process.GetCurrentProcess().SessionId, PipeDirection.Out))
                        {
                            lobjPipe.Connect(2000);
                            lobjPipe.Write(larrMessage, 0, larrMessage.Length);
                        }
                    }
                    catch (Exception ex)
                    {
                        // the program is not listening
                        Console.WriteLine("FenroDorSync report not delivered: " + ex.Message);
                        return;
                    }
                    Console.WriteLine("FenroDorSync reported: " + lstrFile);
                }
            }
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
            lobjEngine.StartReport();
            lobjEngine.WaitForQuit(Timeout.Infinite);
        }
    }
}
