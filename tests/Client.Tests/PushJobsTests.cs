/*
 * Runs the push channel end to end against ServiceEnv. Users log in through the service. One side
 * is the program's own PushEngine and ChatEngine, which PushSession records as raw frames, decoded
 * messages and presences. The other side is PeerClient, a plain TCP client that subscribes and
 * writes NUL-terminated frames built by PulseRequestEncoder or by hand. Every wait polls a
 * condition for up to 10 seconds. The engine events, PushEngine, SocketEngineStatus, the re-login
 * lock and the Constants a test changes are static, so each is undone in Dispose or a finally
 * block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DorteVan;
using DorteVan.Data;
using SeldaTra;
using Xunit;

namespace Client.Tests
{
    /// <summary>
    /// The service stand-in's push channel: one user through the program's own push engine (PushEngine, ChatEngine),
    /// the other user's client as the frames its classes write.
    /// </summary>
    public class PushJobsTests
    {
        /// <summary>The user row of a login answer, as OC_Login and UC_LoginScreen read it.</summary>
        private static DataRow User(SoldaFen login)
        {
            // GetLoginDetails parses the raw login answer held in requestData. Its first row
            // carries the push_url, id, name, image_url, session_id and push_secondary_url columns
            // the helpers below read.
            return login.mobjConnector.GetLoginDetails(login.requestData.strResponse).Rows[0];
        }

        private static void Wait(Func<bool> condition)
        {
            // Fails with "nothing pushed" if the condition is still false after 10000 ms.
            Assert.True(SpinWait.SpinUntil(condition, 10000), "nothing pushed");
        }

        /// <summary>The program's push connection: started as MainFrame.InitializeSocketConnection starts it, heard as MainFrame_Push_Socket and the chat screens hear it.</summary>
        private sealed class PushSession : IDisposable
        {
            /// <summary>
            /// Every frame the engine raises, as raw text before decoding; tests check escaping and
            /// frame kinds here.
            /// </summary>
            public readonly List<string> Frames = new List<string>();
            public readonly List<MessageData> Messages = new List<MessageData>();
            public readonly List<PresenceData> Presences = new List<PresenceData>();
            /// <summary>
            /// The three delegates are kept so Dispose removes exactly the instances it attached to
            /// the static events.
            /// </summary>
            private readonly PushEngine.SocketReceiveMessagesEventHandler mobjFrames;
            private readonly ChatEngine.NotifyMessageRecieveEvent mobjMessages;
            private readonly ChatEngine.NotifyPresenceRecieveEvent mobjPresences;

            public PushSession(Action<string> pobjOnFrame = null)
            {
                // pobjOnFrame runs after the frame is recorded and outside the lock, on the thread
                // that raised the event. This lets a test react to a frame while the engine keeps
                // running.
                mobjFrames = (e, d) => { lock (Frames) Frames.Add(e.NotificationMessage); pobjOnFrame?.Invoke(e.NotificationMessage); };
                mobjMessages = (s, e) => { lock (Messages) Messages.Add(e.message); };
                mobjPresences = (s, e) => { lock (Presences) Presences.Add(e.presence); };
                PushEngine.SocketReceiveMessages += mobjFrames;
                ChatEngine.MessageRecieveEvent += mobjMessages;
                ChatEngine.PresenceRecieveEvent += mobjPresences;
            }

            /// <summary>
            /// Static so a test can start the engine from stored account values. A PushSession that
            /// is already created still hears the frames, because its handlers sit on static
            /// events.
            /// </summary>
            public static void Start(string pstrPushURL, string pstrUserID, string pstrName, string pstrImage, string pstrSession, string pstrSecondaryURL)
            {
                PushEngine.StartEngine(new PushData(pstrPushURL, pstrUserID, pstrName, pstrImage, pstrSession, pstrSecondaryURL, 0));
            }

            /// <summary>Starts the engine with what the login answer gives, and waits for the subscribe answer.</summary>
            public PushSession Start(DataRow user)
            {
                Start(user["push_url"].ToString(), user["id"].ToString(), user["name"].ToString(), user["image_url"].ToString(), user["session_id"].ToString(), user["push_secondary_url"].ToString());
                Wait(() => Has(f => f.Contains("custom_presence")));
                return this;
            }

            public bool Has(Func<string, bool> pobjFrame)
            {
                lock (Frames) return Frames.Any(pobjFrame);
            }

            public void Dispose()
            {
                // Handlers are removed before the engine is disposed, and the status is reset so
                // the next test starts disconnected.
                PushEngine.SocketReceiveMessages -= mobjFrames;
                ChatEngine.MessageRecieveEvent -= mobjMessages;
                ChatEngine.PresenceRecieveEvent -= mobjPresences;
                PushEngine.DisposeEngine();
                SocketEngineStatus.SetStatus(false);
            }
        }

        /// <summary>The other user's client on the push listener: it subscribes and sends frames as the program writes them, and keeps what it is pushed.</summary>
        private sealed class PeerClient : IDisposable
        {
            public readonly List<string> Frames = new List<string>();
            private readonly TcpClient mobjClient = new TcpClient();
            private readonly NetworkStream mobjStream;

            public PeerClient(DataRow user)
            {
                // push_url is expected in host:port form: the part before the colon is the host
                // and the part after it is the port.
                string[] larrAddress = user["push_url"].ToString().Split(':');
                mobjClient.Connect(larrAddress[0], int.Parse(larrAddress[1]));
                mobjStream = mobjClient.GetStream();
                // The reader runs in the background and is never awaited. It collects bytes until
                // a 0, stores them as one UTF-8 frame, then starts a new frame, and it stops when
                // ReadByte reports the end of the stream. Bytes after the last 0 are never stored.
                Task.Run(() =>
                {
                    var frame = new List<byte>();
                    for (int b; (b = mobjStream.ReadByte()) >= 0;)
                        if (b != 0)
                            frame.Add((byte)b);
                        else
                        {
                            lock (Frames) Frames.Add(Encoding.UTF8.GetString(frame.ToArray()));
                            frame.Clear();
                        }
                });
                // Written by hand with the same iq opening that PushServer checks.
                // SecurityElement.Escape turns XML-special characters in the name into entities,
                // for example '&' into '&amp;'.
                Send(string.Format("<iq type=\"set\" from=\"{0}\" to=\"-1\"><pubsub xmlns=\"http://jabber.org/protocol/pubsub\"><subscribe platform=\"13\" jid=\"{1}\" userName=\"{2}\" userImage=\"\" device_id=\"\" chat_file_upload_push=\"false\"></subscribe></pubsub></iq>",
                    user["id"], user["session_id"], SecurityElement.Escape(user["name"].ToString())));
            }

            public void Send(string pstrFrame)
            {
                // Appends the NUL terminator, so callers pass one frame without it.
                byte[] data = Encoding.UTF8.GetBytes(pstrFrame + "\0");
                mobjStream.Write(data, 0, data.Length);
            }

            public bool Has(Func<string, bool> pobjFrame)
            {
                lock (Frames) return Frames.Any(pobjFrame);
            }

            public void Dispose()
            {
                // Closing the client ends the connection the reader task reads from.
                mobjClient.Close();
            }
        }

        [Fact]
        public void ChatMessage_SentOverPush_ReachesTheOthersChatHandlers_IsInTheHistory_AndItsReadIsAcknowledged()
        {
            using (var env = new ServiceEnv())
            {
                DataRow ann = User(env.LogIn("ann@corp.example", "pw-ann"));
                FenroDorJsonConnector connector = env.Connector();
                // The other user's id is passed as a quoted JSON string, and the conversation id
                // is read from the first row of the answer's conversation table.
                string conversation = connector.GetDataSetFromJSON(connector.StartNewConversation("\"" + env.Bob + "\"", string.Empty, string.Empty, string.Empty)).Tables["conversation"].Rows[0]["id"].ToString();
                DataRow bob = User(env.LogIn("bob@corp.example", "pw-bob"));
                using (var push = new PushSession().Start(bob))
                using (var peer = new PeerClient(ann))
                {
                    // The body contains '&', '<' and '>', so both the encoder's escaping and the
                    // receiver's decoding are exercised. jid is set here but is expected to be
                    // empty on arrival.
                    peer.Send(PulseRequestEncoder.CreateMessageRequest(new MessageData { to = conversation, from = env.Ann, type = "chat", id = "1", userName = "Ann Lee", jid = ann["session_id"].ToString(), platform = "13", body = "Lunch & a <walk>?" }));
                    Wait(() => { lock (push.Messages) return push.Messages.Count > 0; });
                    MessageData message = push.Messages.Single();
                    Assert.Equal(new[] { "Lunch & a <walk>?", env.Ann, conversation, "chat", "Ann Lee", string.Empty }, new[] { message.body, message.from, message.to, message.type, message.userName, message.jid });

                    connector = env.Connector();
                    DataRow kept = connector.GetDataSetFromJSON(connector.GetConversationMessages(conversation, 10, string.Empty)).Tables["messages"].Rows.Cast<DataRow>().Single();
                    Assert.Equal(new[] { "Lunch & a <walk>?", env.Ann, message.msgID }, new[] { kept["message"].ToString(), kept["user_id"].ToString(), kept["created_at"].ToString() });
                    // Each peer frame goes through DecodeAck until one names this conversation.
                    Wait(() => peer.Has(f => PulseAckDecoder.DecodeAck(f).conversation_id == conversation));
                }
            }
        }

        /// <summary>The short_note of a pushed reminder frame: the frame read as MainPushHandler reads it, the body decoded as ReminderHelper.ShowReminder decodes it.</summary>
        private static string ShortNote(string frame)
        {
            // Decoding order: trailing NULs are removed and the XML is read into a DataSet. The
            // reminder body is Base64-decoded as UTF-8, then percent-unescaped, and its special
            // characters are restored. Finally the JSON's reminder table gives short_note.
            var ds = new DataSet();
            ds.ReadXml(new StringReader(frame.TrimEnd('\0')));
            string body = Encoding.UTF8.GetString(Convert.FromBase64String(ds.Tables["reminder"].Rows[0]["body"].ToString()));
            return FenroDorJsonConnector.GetDataFromJSON(Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(body)), "reminder").Rows[0]["short_note"].ToString();
        }

        [Fact]
        public void PrivateMessages_WithQuotesAndAmpersand_ReachTheOthersReminderAsWritten()
        {
            using (var env = new ServiceEnv())
            {
                DataRow bob = User(env.LogIn("bob@corp.example", "pw-bob"));
                using (var push = new PushSession().Start(bob))
                {
                    env.LogIn("ann@corp.example", "pw-ann");
                    // One text has a non-ASCII letter and double quotes, the other '&' and angle
                    // brackets. Each must survive every encoding step and come back as written.
                    string[] texts = { "Caf\u00e9 at noon? \"yes\"", "Q3 & Q4 <draft>" };
                    foreach (string text in texts)
                    {
                        FenroDorJsonConnector sender = env.Connector();
                        var posted = new TaskCompletionSource<object>();
                        // The response event completes the task, and ServiceEnv.Answer gets it
                        // before the next text is posted, so the posts go out one after another.
                        sender.PostPrivateMessageResponseEvent += s => posted.TrySetResult(s);
                        sender.postPrivateMessage(string.Empty, text, string.Empty, "\"" + env.Bob + "\"", string.Empty, "False");
                        ServiceEnv.Answer(posted);
                    }
                    // Waits for exactly two reminder frames, then expects their notes in the order
                    // they were sent.
                    Wait(() => { lock (push.Frames) return push.Frames.Count(f => f.StartsWith("<reminder")) == 2; });
                    Assert.Equal(texts, push.Frames.Where(f => f.StartsWith("<reminder")).Select(ShortNote));
                }
            }
        }

        [Fact]
        public void PresenceWithCustomStatus_ReachesTheOtherUser_AndTheColleagueList_AndLogoutPushesOffline()
        {
            using (var env = new ServiceEnv())
            {
                DataRow ann = User(env.LogIn("ann@corp.example", "pw-ann"));
                DataRow bob = User(env.LogIn("bob@corp.example", "pw-bob"));
                using (var push = new PushSession().Start(bob))
                using (var peer = new PeerClient(ann))
                {
                    // The frame MainFrame_Push_Socket.SetPresenceStatus writes.
                    peer.Send(string.Format("<presence from=\"{0}\" to=\"\" xml:lang=\"en\"> <mstag jid=\"{1}\" userName=\"{2}\"/><show>{3}</show><status>{4}</status><custom-status>{5}</custom-status></presence>",
                        env.Ann, ann["session_id"], "Ann Lee", "4", "Busy", SecurityElement.Escape("In a meeting & busy")));
                    // Waits for the decoded presence, then checks that it carries the sender, show
                    // value and name written above.
                    Wait(() => { lock (push.Presences) return push.Presences.Any(p => p.status == "Busy"); });
                    PresenceData presence = push.Presences.Single(p => p.status == "Busy");
                    Assert.Equal(new[] { env.Ann, "4", "Ann Lee" }, new[] { presence.from, presence.show, presence.userName });
                    // Frames hold undecoded text, so the custom status still shows the single
                    // '&amp;' that Escape wrote.
                    Assert.True(push.Has(f => f.Contains("<custom-status>In a meeting &amp; busy</custom-status>")));

                    DataRow colleague = env.Connector().GetDataSetFromJSON(env.Connector().getSearchColleaguesList("ann")).Tables["users"].Rows[0];
                    // The colleague search returns the stored presence. Its custom_status is
                    // percent-encoded, so it is unescaped before the comparison.
                    Assert.Equal(new[] { "Busy", "4", "In a meeting & busy" }, new[] { colleague["presence_string"].ToString(), colleague["presence_option_id"].ToString(), Uri.UnescapeDataString(colleague["custom_status"].ToString()) });

                    // Logging the first user out is expected to push an Offline presence for that
                    // user to the second user's engine.
                    LogOut(env, ann);
                    Wait(() => { lock (push.Presences) return push.Presences.Any(p => p.from == env.Ann && p.status == "Offline"); });
                }
            }
        }

        /// <summary>Ends the user's session as the logout menu does.</summary>
        private static void LogOut(ServiceEnv env, DataRow user)
        {
            // The cookie is set to the service's cookie name plus this user's session id, so the
            // logout ends that session only.
            Constants.COOKIE = FenroDorService.Service.COOKIE_NAME + "=" + user["session_id"];
            FenroDorJsonConnector connector = env.Connector();
            var answer = new TaskCompletionSource<object>();
            connector.LogoutResponseEvent += s => answer.TrySetResult(s);
            connector.LogoutSession(env.Url + "/api/logout.json");
            ServiceEnv.Answer(answer);
        }

        /// <summary>ReAuthenticate refuses a second re-login in the process for 15 s; another test's re-login must not block this one's, nor this one's the next.</summary>
        private static void ReleaseReLoginLock()
        {
            ((System.Timers.Timer)typeof(FenroDorJsonConnector).GetField("LockTimer", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null))?.Stop();
        }

        [Fact]
        public void SavedSession_ThatEnded_GetsTheInvalidSessionAnswer_LogsInAgain_AndReconnects()
        {
            using (var env = new ServiceEnv())
            {
                DataRow ann = User(env.LogIn("ann@corp.example", "pw-ann"));
                // The session the logout below ends; the reconnect must end up with a different
                // one.
                string ended = ann["session_id"].ToString();
                // The account OC_Login stores, then the session ends (logged out elsewhere).
                new AccountConfiguration(false).Add("Ann Lee", env.Url, "ann@corp.example", "pw-ann", "", "", 0, true, false, false, false, false, Constants.COOKIE, true, "", "Ann Lee", env.Ann, ended, ann["push_url"].ToString(), "ann@corp.example", "U", "", "basic_free", "", "true", "", ann["push_secondary_url"].ToString(), 0, false, "", "", "", false, false, false, false, "", "", false, false, "", "", "", "", "", "");
                // The stored account still holds the ended session's cookie, so the first
                // connection uses a dead session.
                LogOut(env, ann);

                // Released before the re-login so a lock left by another test cannot refuse it.
                ReleaseReLoginLock();
                FenroDorJsonConnector.loginRequestRetryCounter = 1;
                // As MainFrame does on restartPushEngine: reconnect with the stored account and the new session.
                InvalidSessionHandler.NotifyInvalidSessionEvent restart = s =>
                {
                    // Reads the account again, so the engine restarts with the push details saved
                    // there and the session id held in Constants.SESSION_ID.
                    AccountDocument account = new AccountConfiguration(false).GetDocumentDetails();
                    PushSession.Start(account.ppushURL, account.pUserPrimaryID, account.pUserName, account.puserPhoto, Constants.SESSION_ID, account.psecondaryPushUrl);
                };
                // Attached before the session starts, so the restart cannot be requested before a
                // handler exists.
                InvalidSessionHandler.restartPushEngine += restart;
                // As MainPushHandler and InvalidSessionHandling do on the invalid-session answer.
                using (var push = new PushSession(f => { if (f.StartsWith(Constants.SOCKET_MSSUB001_PUSH)) new FenroDorJsonConnector(env.Url).ReAuthenticate(); }))
                try
                {
                    // As UpdateUI_Login_Logout.CheckLogInState restores the stored account at start.
                    AccountDocument saved = new AccountConfiguration(false).GetDocumentDetails();
                    // The stored cookie has the form name=value, and the part after '=' is the
                    // session id the engine starts with.
                    Constants.SESSION_ID = saved.pstrCookies.Split('=')[1];
                    PushSession.Start(saved.ppushURL, saved.pUserPrimaryID, saved.pUserName, saved.puserPhoto, Constants.SESSION_ID, saved.psecondaryPushUrl);
                    // The invalid-session frame must arrive first; only then does the handler
                    // re-authenticate and the restart reconnect.
                    Wait(() => push.Has(f => f.StartsWith(Constants.SOCKET_MSSUB001_PUSH)));
                    // The reconnect counts once the after-connected frame has been seen and the
                    // shared status is true.
                    Wait(() => push.Has(f => f.StartsWith(Constants.AFTER_SOCKET_CONNECTED_PUSH)) && SocketEngineStatus.GetStatus());
                    Assert.NotEqual(ended, Constants.SESSION_ID);
                    // The new session id must also be written back to the stored account.
                    Assert.Equal(Constants.SESSION_ID, new AccountConfiguration(false).GetDocumentDetails().pSessionID);
                }
                finally
                {
                    // The restart handler is static and would react to later tests'
                    // invalid-session events, so it is removed first. The lock is then released
                    // for the next test.
                    InvalidSessionHandler.restartPushEngine -= restart;
                    ReleaseReLoginLock();
                }
            }
        }

        [Fact]
        public void BroadcastTick_ThatFails_StartsTheTimerAgain()
        {
            // The timer, the sync flag and the login state are static; they are saved here and put
            // back in finally.
            System.Timers.Timer lobjSaved = MainFrame.mBroadcastTimer;
            bool lblnSync = MainFrame.isFenroDorSyncConfigured;
            int lintState = Constants.loggedInState;
            using (new TempAppData())
            using (var lobjTimer = new System.Timers.Timer(60000))
            try
            {
                // The frame without its window (WPF does not run here) has neither dispatcher nor
                // site, so the tick of a logged-in user with sync configured throws after it has
                // stopped the timer, as any error in a tick does.
                object lobjFrame = FormatterServices.GetUninitializedObject(typeof(MainFrame));
                GC.SuppressFinalize(lobjFrame);
                // Also built without a constructor. Its private MainFrameControl field is set by
                // reflection to the bare frame, so the tick reaches that frame.
                var lobjPush = (MainFrame_Push_Socket)FormatterServices.GetUninitializedObject(typeof(MainFrame_Push_Socket));
                typeof(MainFrame_Push_Socket).GetField("MainFrameControl", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(lobjPush, lobjFrame);
                MainFrame.isFenroDorSyncConfigured = true;
                Constants.loggedInState = 1;
                // As MainFrame.startBroadCastTimerJob starts it.
                MainFrame.mBroadcastTimer = lobjTimer;
                lobjTimer.Start();

                // Called on the test thread with null event arguments. An exception escaping the
                // tick would fail the test here, before the Enabled check.
                lobjPush.mBroadcastTimer_Elapsed(lobjTimer, null);

                // The tick stops the timer first, so Enabled is true here only if the failure path
                // starts the timer again.
                Assert.True(lobjTimer.Enabled, "the heartbeat timer stays stopped");
            }
            finally
            {
                MainFrame.mBroadcastTimer = lobjSaved;
                MainFrame.isFenroDorSyncConfigured = lblnSync;
                Constants.loggedInState = lintState;
                // The static sync queue is cleared so anything a tick may have queued does not
                // reach other tests.
                Constants.FenroDorSync_Events.Clear();
            }
        }

        [Fact]
        public void PipeServer_StoppedBeforeItsPipeIsCreated_Returns()
        {
            // The pipe name is static; it is saved here and restored in finally.
            string lstrPipe = Constants.FENRODORSERVERPIPE;
            using (new TempAppData())
            try
            {
                // Named and started as MainFrame.StartPipeServer does. The listener creates its pipe
                // through Win32, which Mono lacks, so here no pipe instance is ever created.
                Constants.FENRODORSERVERPIPE = "\\\\.\\pipe\\fenrodor9192pipe-stop-test";
                var lobjServer = new PipeLineServer();
                // StopServer follows createPipeServer at once, before any pipe instance exists.
                lobjServer.createPipeServer();

                // Record.Exception returns null when the call throws nothing, so this passes only
                // if StopServer returns normally.
                Assert.Null(Record.Exception(() => lobjServer.StopServer()));
            }
            finally
            {
                Constants.FENRODORSERVERPIPE = lstrPipe;
            }
        }
    }
}
