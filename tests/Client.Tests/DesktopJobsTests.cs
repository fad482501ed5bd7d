/*
 * Exercises the desktop program's background jobs without a window. A loopback TCP listener plays
 * the push service: PushEngine connects to it, the test reads the subscribe frame the engine
 * writes, sends NUL-terminated frames back, and collects what ChatEngine hands to its message
 * handlers. The plugin pipe server's private read loop runs by reflection over a file.
 * SocketEngine's sync messages go to a SyncEngine. Preferences and the SQLite ignore table are
 * driven through their static managers. Much of this is static (Constants fields, engine events),
 * so each test restores what it changes in Dispose or a finally block.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using DorteVan;
using DorteVan.Data;
using FenroDorSync;
using SeldaTra;
using Xunit;
using DatabaseManager = DorteVan.DatabaseManager;

namespace Client.Tests
{
    /// <summary>
    /// Jobs of the desktop program (003) beneath its window: push, plugin pipe, sync pipe, preferences, database.
    /// </summary>
    public class DesktopJobsTests
    {
        /// <summary>A push server on this machine; the push engine connects to it and chat messages reach the handlers of ChatEngine.</summary>
        private sealed class PushServer : IDisposable
        {
            /// <summary>
            /// Port 0 lets the system pick a free port. The constructor reads the chosen port back
            /// from LocalEndpoint to build the push address.
            /// </summary>
            private readonly TcpListener mobjListener = new TcpListener(IPAddress.Loopback, 0);
            /// <summary>
            /// Kept in a field so Dispose can remove this same delegate from the static event. A
            /// handler left attached would keep collecting messages pushed during later tests.
            /// </summary>
            private readonly ChatEngine.NotifyMessageRecieveEvent mobjHandler;
            /// <summary>
            /// The stream of the second accepted connection, which is the one the engine keeps. The
            /// subscribe frame is read from it and Send writes to it.
            /// </summary>
            private readonly NetworkStream mobjStream;
            /// <summary>
            /// Both the handler and WaitFor take a lock on this list. Messages are added by
            /// whichever thread raises the event while the test thread polls.
            /// </summary>
            public readonly List<MessageData> Received = new List<MessageData>();
            /// <summary>
            /// The text of the first frame the engine writes after connecting, without its NUL
            /// terminator.
            /// </summary>
            public readonly string Subscribe;

            /// <summary>
            /// Order matters here. The listener starts before the engine dials it, and the handler
            /// is attached before the engine starts so no early message is missed. AcceptTcpClient
            /// blocks with no time limit, so if the engine never connects the constructor hangs
            /// rather than fails.
            /// </summary>
            public PushServer()
            {
                mobjListener.Start();
                mobjHandler = (s, e) => { lock (Received) Received.Add(e.message); };
                ChatEngine.MessageRecieveEvent += mobjHandler;
                // No secondary address: the engine takes the raw socket on the primary one.
                PushEngine.StartEngine(new PushData("127.0.0.1:" + ((IPEndPoint)mobjListener.LocalEndpoint).Port, "u1", "Ann & Co", "me.png", "sess-1", "", 0));
                mobjListener.AcceptTcpClient().Close(); // the engine's port probe
                mobjStream = mobjListener.AcceptTcpClient().GetStream();
                var frame = new List<byte>();
                // Reads until a 0 byte ends the frame or ReadByte returns -1 at the end of the
                // stream. The 0 is consumed but not kept: for the bytes of "ab" followed by 0, the
                // frame is "ab".
                for (int b; (b = mobjStream.ReadByte()) > 0;)
                    frame.Add((byte)b);
                Subscribe = Encoding.UTF8.GetString(frame.ToArray());
            }

            /// <summary>
            /// Writes the text as it is. Callers add every NUL terminator themselves, so one call
            /// may carry several frames or only part of one.
            /// </summary>
            public void Send(string pstrText)
            {
                byte[] data = Encoding.UTF8.GetBytes(pstrText);
                mobjStream.Write(data, 0, data.Length);
                mobjStream.Flush();
            }

            /// <summary>
            /// Polls the received bodies for up to 5000 ms and returns false on timeout instead of
            /// throwing, which is why each caller wraps it in Assert.True.
            /// </summary>
            public bool WaitFor(string pstrBody)
            {
                return SpinWait.SpinUntil(() => { lock (Received) return Received.Any(m => m.body == pstrBody); }, 5000);
            }

            /// <summary>
            /// Detaches the handler before disposing the engine. It then sets SocketEngineStatus
            /// back to false so the next test does not start with a connected status left from this
            /// one. The listener is stopped last.
            /// </summary>
            public void Dispose()
            {
                ChatEngine.MessageRecieveEvent -= mobjHandler;
                PushEngine.DisposeEngine();
                SocketEngineStatus.SetStatus(false);
                mobjListener.Stop();
            }
        }

        /// <summary>
        /// The subscribe frame is expected to escape '&amp;' in the user name once. The pushed
        /// message escapes '&amp;' twice in convName and body, and the expected 'Team &amp; co' and
        /// 'Hi &amp; welcome' show the program removes one more level than XML parsing does. The
        /// '%20' in userName is expected to come back as a space.
        /// </summary>
        [Fact]
        public void PushChatMessage_DecodedAndHandedToTheChatHandlers()
        {
            using (new TempAppData())
            using (var push = new PushServer())
            {
                Assert.StartsWith("<iq type=\"set\" from=\"u1\" to=\"-1\">", push.Subscribe);
                Assert.Contains("jid=\"sess-1\" userName=\"Ann &amp; Co\"", push.Subscribe);
                // A <connected/> frame comes first, then the chat message; each ends in a NUL.
                push.Send("<connected/>\0<message to=\"c7\" from=\"u2\" type=\"chat\" id=\"m1\"><mstag userName=\"Bo%20Lee\" msgID=\"77\" convName=\"Team &amp;amp; co\"/><body>Hi &amp;amp; welcome</body></message>\0");
                Assert.True(push.WaitFor("Hi & welcome"));
                MessageData message = push.Received.Single();
                Assert.Equal(new[] { "c7", "u2", "chat", "m1", "Bo Lee", "77", "Team & co" }, new[] { message.to, message.from, message.type, message.id, message.userName, message.msgID, message.convName });
                Assert.True(SocketEngineStatus.GetStatus());
            }
        }

        /// <summary>
        /// 32768 is one past Int16.MaxValue (32767). Reading these values back unchanged shows the
        /// offsets, revision and delete length are not narrowed to 16 bits on the way in.
        /// </summary>
        [Fact]
        public void PushHyperEdit_InADocumentPastShortRange_KeepsItsOffsetsAndRevision()
        {
            using (new TempAppData())
            using (var push = new PushServer())
            {
                // The JSON sits in a <data> element inside the outer <data> frame. The assertion
                // below maps type, changeset, from, to, rev and delete onto hyper_action,
                // hyper_changeSet, hyper_from_offset, hyper_to_offset, hyper_revision and
                // hyper_delete_offset, the fields HyperRealTime.DoWork fills when it sends an
                // edit.
                push.Send("<connected/>\0<data to=\"c7\" from=\"u2\" jid=\"sess-2\"><data>{\"type\":\"replace\",\"changeset\":\"ab\",\"from\":40000,\"to\":40002,\"rev\":32768,\"delete\":33000}</data></data>\0");
                // A plain message sent after the edit. Once its body arrives the edit has been
                // handled, and the edit is expected to be the first entry of Received.
                push.Send("<message to=\"c7\" type=\"chat\"><body>last</body></message>\0");
                Assert.True(push.WaitFor("last"));
                MessageData edit = push.Received.First();
                Assert.Equal(new object[] { "c7", "u2", "replace", "ab", 40000, 40002, 32768, 33000 },
                    new object[] { edit.to, edit.from, edit.hyper_action, edit.hyper_changeSet, edit.hyper_from_offset, edit.hyper_to_offset, edit.hyper_revision, edit.hyper_delete_offset });
            }
        }

        /// <summary>
        /// The reply's info array holds a result row (SUCCESS, CONTENT_ID, IMG_URL) and a share
        /// row. The expected values show contentId and download_url taken from the result row, and
        /// the name percent-decoded from a%26b.pdf to a&amp;b.pdf. They also show subType set to
        /// UFO and msgID taken from the first of the three creationdate values.
        /// </summary>
        [Fact]
        public void UploadReply_Successful_WithThreeAllPropertiesRows_IsReadAsAFileShare()
        {
            using (new TempAppData())
            {
                // The program's frame without its window (WPF does not run here): the decoder reads only its site.
                var frame = (MainFrame)FormatterServices.GetUninitializedObject(typeof(MainFrame));
                // GetUninitializedObject runs no constructor, so no window or dispatcher exists.
                // SuppressFinalize keeps the runtime from running a finalizer on that half-built
                // object.
                GC.SuppressFinalize(frame);
                frame.CurrentSite = new Site { URL = "https://team.example" };
                string reply = "{\"info\":[{\"SUCCESS\":\"true\",\"CONTENT_ID\":\"k9\",\"IMG_URL\":\"https://team.example/f/9\"}," +
                    "{\"convid\":\"c7\",\"userId\":\"u2\",\"editorname\":\"Bo%20Lee\",\"id\":\"a9\",\"filename\":\"a%26b.pdf\",\"size\":\"12\",\"contentType\":\"application/pdf\",\"mlink\":\"m\",\"previewURL2\":\"p\",\"videoURL\":\"\",\"videoURLMobile\":\"\"," +
                    "\"allProperties\":[{\"creationdate\":\"1700000000001\"},{\"creationdate\":\"1700000000002\"},{\"creationdate\":\"1700000000003\"}]}]}";
                var data = new MessageData();
                string error;
                // The decoder is expected to fill and return the very instance it is given, and to
                // set error to the empty string on success.
                Assert.Same(data, PulseMessageDecoder.DecodeIQJsonMessage(reply, frame, data, out error));
                Assert.Equal(string.Empty, error);
                Assert.Equal(new[] { "UFO", "c7", "u2", "Bo Lee", "k9", "1700000000001", "a&b.pdf", "https://team.example/f/9" },
                    new[] { data.subType, data.to, data.from, data.userName, data.contentId, data.msgID, data.attachmentName, data.download_url });
            }
        }

        /// <summary>
        /// The first send breaks a frame inside the &lt;body&gt; tag, and the pause makes it likely
        /// the rest arrives in a separate read, so the engine must join the pieces. The later
        /// frames check which messages pass. An empty message and a malformed one are dropped, a
        /// composing notice with an empty body is kept, and an iq notice passes only for a known
        /// subtype.
        /// </summary>
        [Fact]
        public void PushFrames_SplitAndJoined_AndOnlyMessagesWithContentOrKnownNoticesReachTheHandlers()
        {
            using (new TempAppData())
            using (var push = new PushServer())
            {
                push.Send("<connected/>\0<message to=\"c\" type=\"chat\"><body>one</body></message>\0<message to=\"c\" type=\"chat\"><bo");
                Thread.Sleep(50);
                push.Send("dy>two</body></message>\0");
                push.Send("<message to=\"c\" type=\"chat\"></message>\0");                       // nothing in it: dropped
                push.Send("<message to=\"c\" type=\"chat\"><body>broken</message>\0");           // malformed: dropped
                push.Send("<message to=\"c\" type=\"chat\"><body></body><composing xmlns=\"http://jabber.org/protocol/chatstates\"/></message>\0");
                push.Send("<iq to=\"c\"><system msgSubType=\"XYZ\" userId=\"u2\"/><desc>unknown notice</desc></iq>\0"); // not a forwarded notice
                push.Send("<iq to=\"c\"><system msgSubType=\"UFO\" userId=\"u2\" attachmentName=\"a.pdf\"/><desc>shared a file</desc></iq>\0");
                push.Send("<message to=\"c\" type=\"chat\"><body>last</body></message>\0");
                Assert.True(push.WaitFor("last"));
                // Turns each message into one string. Compose notices become 'compose', notices
                // with a subType become subType:body:attachmentName (the iq's desc becomes the
                // body), and plain messages become their body.
                Assert.Equal(new[] { "one", "two", "compose", "UFO:shared a file:a.pdf", "last" },
                    push.Received.Select(m => m.isCompose ? "compose" : m.subType != "" ? m.subType + ":" + m.body + ":" + m.attachmentName : m.body));
            }
        }

        /// <summary>Runs the plugin pipe server's read loop on a stream holding what the plugin wrote, and returns what the server hands on.</summary>
        private static List<string> ReadPluginPipe(string pstrWritten)
        {
            // The method group handedOn.Add is the handler. The event is static, so the handler is
            // removed in finally, which runs before the TempAppData scope ends because the try
            // sits inside the using.
            var handedOn = new List<string>();
            PipeLineServer_Plugin.NotifyPipeLineDataReceivedEvent handler = handedOn.Add;
            PipeLineServer_Plugin._pipeLineDataReceivedEvent += handler;
            using (var temp = new TempAppData())
            try
            {
                string file = Path.Combine(temp.Root, "pipe");
                // The text is written to a file and the read loop gets a FileStream over it, so
                // Read sees exactly those bytes and then the end of the stream.
                File.WriteAllText(file, pstrWritten);
                var server = new PipeLineServer_Plugin();
                FileStream stream = File.OpenRead(file);
                // The read loop closes the stream, then its handle; Mono refuses to close a handle twice, so the handle is a non-owning copy.
                server.clientse = new PipeLineServer_Plugin.Client { stream = stream, handle = new Microsoft.Win32.SafeHandles.SafeFileHandle(stream.SafeFileHandle.DangerousGetHandle(), false) };
                // Read is private and is invoked by reflection on the test thread; handedOn is
                // only read after Invoke returns. An exception inside Read reaches the test
                // wrapped in a TargetInvocationException.
                typeof(PipeLineServer_Plugin).GetMethod("Read", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(server, null);
            }
            finally
            {
                PipeLineServer_Plugin._pipeLineDataReceivedEvent -= handler;
            }
            return handedOn;
        }

        [Theory]
        [InlineData("OfficePluginSettings=true&true&true&false")]
        public void PluginPipe_MessageAsThePluginSendsIt_IsHandedOnExactly_WithoutTrailingNuls(string pstrMessage)
        {
            // Assert.Single also fails if the text is split into several messages or repeated. The
            // equality fails on any NUL left over from the read buffer.
            Assert.Equal(pstrMessage, Assert.Single(ReadPluginPipe(pstrMessage)));
        }

        [Fact]
        public void PluginPipe_MessageLongerThanTheBuffer_ArrivesWhole_AndAnEmptyOneIsNotHandedOn()
        {
            // The escaped path makes the message over 300 characters long, so it passes only if
            // Read joins the pieces before handing them on. An empty pipe must hand nothing on.
            string upload = "UploadFile=42&" + Uri.EscapeDataString("/home/ann/" + new string('d', 300) + "/report.docx") + "&report.docx&Docs&9&3";
            Assert.Equal(upload, Assert.Single(ReadPluginPipe(upload)));
            Assert.Empty(ReadPluginPipe(""));
        }

        /// <summary>Names the sync pipe as MainFrame.StartPipeServer does and lets Helper.IsFenroDorSyncRunning find the engine program.</summary>
        private static void SyncEngineRunning(bool pblnRunning)
        {
            // Adding the current session id names the pipe per logon session. For true, the sync
            // program path becomes this test process's own name plus .exe, so a check for that
            // program finds a running process. For false it is set back to
            // STR_FENRODOR_APPLICATION_PATH.
            Constants.FENRODORSERVERSYNCPIPE = "fenrodorsync9192pipe" + Process.GetCurrentProcess().SessionId;
            Constants.STR_FENRODORSYNC_APPLICATION_PATH = pblnRunning ? Process.GetCurrentProcess().ProcessName + ".exe" : Constants.STR_FENRODOR_APPLICATION_PATH;
        }

        [Fact]
        public void SyncPause_SentThroughSocketEngine_ReachesTheSyncEngine()
        {
            using (new TempAppData())
            using (var engine = new SyncEngine())
            try
            {
                // The program is told the engine runs only after the engine exists, so the send is
                // delivered at once and nothing is left in the queue.
                SyncEngineRunning(true);
                SocketEngine.Send("mfwtosync=pause");
                Assert.True(SpinWait.SpinUntil(() => engine.Told.Length > 0, 5000));
                Assert.Equal(new[] { "mfwtosync=pause" }, engine.Told);
                Assert.Empty(Constants.FenroDorSync_Events);
            }
            finally
            {
                SyncEngineRunning(false);
            }
        }

        [Fact]
        public void SyncMessages_NotDelivered_AreQueued_AndGoOutInOrderAfterTheNextDelivery()
        {
            using (new TempAppData())
            try
            {
                // The queue is static and may hold entries from earlier tests; clearing it makes
                // the order assertion below exact.
                Constants.FenroDorSync_Events.Clear();
                SyncEngineRunning(false);
                SocketEngine.Send("mfwtosync=pause");   // engine program not running: queued untried
                SyncEngineRunning(true);
                Constants.FENRODORSERVERSYNCPIPE += "-queued";   // a pipe of this test's own, which no earlier engine answers
                SocketEngine.Send("mfwtosync=ping");    // running, but nobody on the pipe: queued
                // Both undelivered messages are kept in send order, whichever reason stopped them.
                Assert.Equal(new[] { "mfwtosync=pause", "mfwtosync=ping" }, Constants.FenroDorSync_Events);
                using (var engine = new SyncEngine(Constants.FENRODORSERVERSYNCPIPE))
                {
                    // The expected order puts the newly sent message first and the queued ones
                    // after it in their queued order. The queue is empty afterwards.
                    SocketEngine.Send("mfwtosync=resume");
                    Assert.True(SpinWait.SpinUntil(() => engine.Told.Length == 3, 5000));
                    Assert.Equal(new[] { "mfwtosync=resume", "mfwtosync=pause", "mfwtosync=ping" }, engine.Told);
                    Assert.Empty(Constants.FenroDorSync_Events);
                }
            }
            finally
            {
                // Cleared again so nothing queued here is delivered during another test.
                Constants.FenroDorSync_Events.Clear();
                SyncEngineRunning(false);
            }
        }

        [Fact]
        public void Preferences_UnreadableFile_GivesTheDefaultsTheWindowShows_AndIsRewritten()
        {
            using (new TempAppData())
            {
                // The file is cut off inside <Document>, so it cannot be parsed. Initialisation is
                // expected to fall back to the defaults (NewFeedSetting "0", reminder
                // notifications off) and to write a file the serializer can read again.
                string file = Helper.GetDocumentPublishingConfigFile();
                File.WriteAllText(file, "<DocumentsConfig><Documents><Document>");
                new DocUserConfig().InitializeDocUserConfig(file);
                Assert.Equal("0", DocUserConfig.document.NewFeedSetting);
                Assert.False(DocUserConfig.document.Reminder_Enable_Notification);
                Assert.NotNull(new Serializer().ReadDocumentsConfig(file));
            }
        }

        /// <summary>The paths in the database's ignore table, read as the code reads them.</summary>
        private static List<string> StoredPaths(string pstrTable = "syncignore")
        {
            // Each call opens and closes the database itself, so it can sit between calls to
            // DatabaseManager. Sorting makes the comparisons independent of row order.
            DatabaseManager.LoadDataBase();
            List<string> paths = DatabaseManager.GetDBPaths("", pstrTable);
            DatabaseManager.CloseDataBase();
            paths.Sort();
            return paths;
        }

        [Fact]
        public void Database_KeepsTheSyncErrorPaths_ItIsGiven()
        {
            // FENRODOR_APPDATA_PATH is static; it is saved here and restored in finally so later
            // tests keep their database path.
            string appData = Constants.FENRODOR_APPDATA_PATH;
            using (var temp = new TempAppData())
            try
            {
                Constants.FENRODOR_APPDATA_PATH = Path.GetDirectoryName(Helper.GetFenroDorDataPath());
                // As MainWindow creates the database at start, then StartTraversing stores the paths sync failed on.
                DatabaseManager.LoadDataBase();
                // Table creation runs between its own load and close, before any path is added.
                DatabaseManager.CreateTable();
                DatabaseManager.CloseDataBase();
                // AddToIgnoreDB returns the paths it newly stored. The apostrophe in b'c.txt
                // checks that a quote inside a path is stored and read back intact.
                Assert.Equal(new[] { "C:\\Sync\\a.txt", "C:\\Sync\\b'c.txt" }, DatabaseManager.AddToIgnoreDB(new List<string> { "C:\\Sync\\a.txt", "C:\\Sync\\b'c.txt" }));
                Assert.Equal(new[] { "C:\\Sync\\a.txt", "C:\\Sync\\b'c.txt" }, StoredPaths());
            }
            finally
            {
                Constants.FENRODOR_APPDATA_PATH = appData;
            }
        }

        [Fact]
        public void Database_IgnoreTable_FollowsTheLatestErrors_Renames_AndUnlink()
        {
            string appData = Constants.FENRODOR_APPDATA_PATH;
            using (var temp = new TempAppData())
            try
            {
                Constants.FENRODOR_APPDATA_PATH = Path.GetDirectoryName(Helper.GetFenroDorDataPath());
                // No CreateTable call comes first here, so AddToIgnoreDB is expected to work on a
                // fresh database.
                DatabaseManager.AddToIgnoreDB(new List<string> { "S\\a", "S\\b" });
                // Only new paths come back; a stored path no longer failing is dropped.
                Assert.Equal(new[] { "S\\c" }, DatabaseManager.AddToIgnoreDB(new List<string> { "S\\b", "S\\c" }));
                Assert.Equal(new[] { "S\\b", "S\\c" }, StoredPaths());
                // Rewrites the S prefix to T: S\b becomes T\b and S\c becomes T\c.
                DatabaseManager.ChangeConfigPathProcessForDB("S", "S", "T");
                Assert.Equal(new[] { "T\\b", "T\\c" }, StoredPaths());
                // Renaming folder b to x under T is expected to remove T\b from the table rather
                // than store T\x.
                DatabaseManager.RenameFolderPathProcessForDB("T\\b", "b", "x");
                Assert.Equal(new[] { "T\\c" }, StoredPaths());
                DatabaseManager.UnLinkDB();
                Assert.Empty(StoredPaths());

                // A database of an older version keeps its table name.
                Constants.FENRODOR_APPDATA_PATH = Path.GetDirectoryName(Helper.GetFenroDorDataPath()) + "/old";
                Directory.CreateDirectory(Constants.FENRODOR_APPDATA_PATH + "/Office Chat");
                using (var db = new System.Data.SQLite.SQLiteConnection("Data Source=" + Constants.FENRODOR_APPDATA_PATH + "\\Office Chat\\MangoSync.db"))
                {
                    db.Open();
                    new System.Data.SQLite.SQLiteCommand("create table ignoresync (path varchar(2000) PRIMARY KEY)", db).ExecuteNonQuery();
                }
                DatabaseManager.AddToIgnoreDB(new List<string> { "S\\old" });
                Assert.Equal(new[] { "S\\old" }, StoredPaths("ignoresync"));
            }
            finally
            {
                Constants.FENRODOR_APPDATA_PATH = appData;
            }
        }

        [Fact]
        public void Database_MovingTheSyncFolder_LeavesAFolderWithALongerNameAlone()
        {
            string appData = Constants.FENRODOR_APPDATA_PATH;
            using (var temp = new TempAppData())
            try
            {
                Constants.FENRODOR_APPDATA_PATH = Path.GetDirectoryName(Helper.GetFenroDorDataPath());
                // Both paths start with the text C:\Sync, but only the first lies in that folder.
                // The move must turn C:\Sync\a.txt into D:\Sync\a.txt and leave C:\SyncOld\b.txt
                // alone, so the prefix may match only up to a separator. After sorting,
                // C:\SyncOld\b.txt comes first.
                DatabaseManager.AddToIgnoreDB(new List<string> { "C:\\Sync\\a.txt", "C:\\SyncOld\\b.txt" });
                // As ChangeSyncConfigurePath rewrites the stored paths once the folder is moved.
                DatabaseManager.ChangeConfigPathProcessForDB("C:\\Sync", "C:\\Sync", "D:\\Sync");
                Assert.Equal(new[] { "C:\\SyncOld\\b.txt", "D:\\Sync\\a.txt" }, StoredPaths());
            }
            finally
            {
                Constants.FENRODOR_APPDATA_PATH = appData;
            }
        }
    }
}
