/*
 * Drives the Office add-in, ThisAddIn, the way its host does: it starts the add-in on a Word,
 * Excel or PowerPoint interop application, calls ribbon callbacks by the names in the add-in's own
 * ribbon markup, and talks to it over named pipes. Serve runs a local HTTP listener that plays the
 * site and records the last request's URL and cookie in a two-slot array. The tests change static
 * state — online flags, DocUserConfig, Constants paths and pipe names, and PipeLineServer's event
 * — and the constants they change are put back in finally blocks. Saves hand the file to the
 * desktop program by writing an UploadFile= message to its pipe, which the tests open themselves
 * in that program's place.
 */
using System;
using System.ComponentModel;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Microsoft.Office.Core;
using OfficeConnectUI;
using OfficeConnectUI.MSOffice;
using SeldaTra;
using Xunit;

// The tests share static settings and pipe names, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Client.Tests
{
    public class OfficeConnectUITests
    {
        /// <summary>Answers each request on a local address with the given reply and keeps the last request's address and cookie.</summary>
        private static string Serve(Func<HttpListenerRequest, string> reply, string[] last)
        {
            // Port 0 lets the system pick a free port; the probe is stopped at once, and that port
            // is then handed to HttpListener.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string prefix = "http://localhost:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            // Requests are answered one at a time on a background task, and each one overwrites
            // last, so only the latest URL and cookie are kept.
            Task.Run(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context = listener.GetContext();
                    last[0] = context.Request.Url.ToString();
                    last[1] = context.Request.Headers["Cookie"];
                    // The reply function sees the whole request, so a test can answer differently
                    // by path.
                    byte[] body = Encoding.UTF8.GetBytes(reply(context.Request));
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            });
            // SoldaFenWrapper's two flags are set to true before the address is returned.
            SoldaFenWrapper.mblnIsOnlineMode = SoldaFenWrapper.mblnIsNetWorkConnected = true;
            return prefix;
        }

        /// <summary>The host's ribbon: it notes when the add-in has it drawn again.</summary>
        private class Ribbon : IRibbonUI
        {
            /// <summary>
            /// Invalidate and InvalidateControl both set the same flag, so a test can tell that
            /// some redraw was asked for but not which kind.
            /// </summary>
            public bool Refreshed;
            public void Invalidate() { Refreshed = true; }
            public void InvalidateControl(string ControlID) { Refreshed = true; }
        }

        private class RibbonControl : IRibbonControl
        {
            public string Id { get; set; }
        }

        /// <summary>Calls the add-in's method the ribbon markup names for the control's callback, as the host does.</summary>
        private static object Callback(ThisAddIn addin, string controlId, string callback)
        {
            // Parses the add-in's ribbon XML for Word documents and finds the one element whose id
            // is the control id (Single throws if there is none or more than one). It reads the
            // attribute named by callback, such as onAction or getEnabled, and invokes the public
            // ThisAddIn method of that name by reflection with a RibbonControl carrying the id.
            XElement control = XElement.Parse(addin.GetCustomUI("Microsoft.Word.Document")).Descendants().Single(e => (string)e.Attribute("id") == controlId);
            return typeof(ThisAddIn).GetMethod((string)control.Attribute(callback)).Invoke(addin, new object[] { new RibbonControl { Id = controlId } });
        }

        /// <summary>The add-in started in Word with the site's document report.docx (version 3) open in it.</summary>
        private static ThisAddIn StartInWordWithSiteDocument(string local, SiteOffice site)
        {
            // DocUserConfig is loaded from the publishing config file before the add-in starts,
            // and automatic locking is turned off in its static document settings.
            new DocUserConfig().InitializeDocUserConfig(Helper.GetDocumentPublishingConfigFile());
            DocUserConfig.document.autoLockOfficeDocument = false;
            // The local copy starts as "older text", so later checks can tell whether a merge
            // replaced it.
            File.WriteAllText(local, "older text");
            var addin = new ThisAddIn();
            // OnConnection is given the interop application and sets up mobjApplication, which
            // Open then uses.
            addin.OnConnection(new Microsoft.Office.Interop.Word.Application());
            // The properties tie the local file to site document 42 at version 3.
            addin.mobjApplication.Open(local, new DocumentProperties { ID = "42", FileName = "report.docx", LocalFileURL = local, VersionNo = "3", objSite = site });
            return addin;
        }

        [Fact]
        public void NewerVersion_IsMergedIntoTheDocument_ThroughTheRibbonsMergeButton()
        {
            using (var temp = new TempAppData())
            {
                string[] last = new string[2];
                // The site answers the path /f/42 with the newer text and any other request with
                // metadata for document 42 at version 4, whose short_url is that path.
                string prefix = Serve(r => r.Url.AbsolutePath == "/f/42" ? "newer text"
                    : "{\"ms_response\":{\"file\":{\"ID\":\"42\",\"filename\":\"report.docx\",\"short_url\":\"/f/42\",\"version_no\":\"4\"}}}", last);
                string local = Path.Combine(temp.Root, "report.docx");
                // The site URL is the listener's prefix without its trailing slash.
                ThisAddIn addin = StartInWordWithSiteDocument(local, new SiteOffice { URL = prefix.TrimEnd('/'), Name = "site", Cookies = "_felix_session_id=abc" });

                // Pressing the merge button runs the onAction handler that the markup names for
                // btnMergeUpdate.
                Callback(addin, "btnMergeUpdate", "onAction");

                var document = (WordDocument)addin.mobjApplication.CurrentDocument;
                // After the merge, both the document and the recent-file list carry version 4, and
                // the new text reaches the disk once the document is saved.
                Assert.Equal("4", document.mobjProperties.VersionNo);
                Assert.Equal("4", new RecentFileList("Word").RecentFiles[0].VersionNo);
                document.mobjDocument.Save();
                Assert.Equal("newer text", File.ReadAllText(local));
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void NewerVersion_WhoseFileIsMissing_IsNeitherPreviewedNorMerged(bool preview)
        {
            using (var temp = new TempAppData())
            {
                string local = Path.Combine(temp.Root, "report.docx");
                OfficeDocument document = StartInWordWithSiteDocument(local, new SiteOffice { Name = "site" }).mobjApplication.CurrentDocument;
                string missing = Path.Combine(temp.Root, "newer.docx"), xps = Path.Combine(temp.Root, "preview.xps");

                // Preview and Merge both answer false for a file that does not exist. No XPS is
                // written, the version stays 3 and the local text is unchanged.
                Assert.False(preview ? document.Preview(missing, xps) : document.Merge(missing, false, 4));
                Assert.False(File.Exists(xps));
                Assert.Equal("3", document.mobjProperties.VersionNo);
                Assert.Equal("older text", File.ReadAllText(local));
            }
        }

        [Fact]
        public void SocketLogout_FromTheDesktopProgram_TakesTheAddInOffline()
        {
            using (var temp = new TempAppData())
            {
                ThisAddIn addin = StartInWordWithSiteDocument(Path.Combine(temp.Root, "report.docx"), new SiteOffice { Name = "site" });
                var ribbon = new Ribbon();
                // Ribbon_Load hands the add-in the ribbon object whose redraws are then recorded.
                addin.Ribbon_Load(ribbon);
                // With the network flagged as available and a document open, Save and Publish is
                // enabled before the logout.
                OfficeApplication.mblnIsNetworkAvailable = true;
                Assert.True((bool)Callback(addin, "btnSaveandPublish", "getEnabled"));

                // After PipeLineServer.Invoke is given SOCKET_LOGOUT, online mode is off, a redraw
                // was asked for and getEnabled answers false.
                PipeLineServer.Invoke("SOCKET_LOGOUT");

                Assert.False(OfficeApplication.mblnIsOnlineMode);
                Assert.True(ribbon.Refreshed);
                Assert.False((bool)Callback(addin, "btnSaveandPublish", "getEnabled"));
            }
        }

        [Fact]
        public void AddInStartedInExcel_SavesTheWorkbook_ThroughTheRibbon_AndHandsItOnForUpload()
        {
            // The launch path is static, so it is kept here and put back in finally.
            string launch = Constants.STR_LAUNCH_APPLICATION_PATH;
            using (var temp = new TempAppData())
            try
            {
                // The desktop program is the test's own pipe below: none is installed here for the add-in to start.
                Constants.STR_LAUNCH_APPLICATION_PATH = Path.Combine(temp.Root, "Office Chat.exe");
                string local = temp.Root + "\\figures.xlsx";
                File.WriteAllText(local, "figures");
                var addin = new ThisAddIn();
                addin.OnConnection(new Microsoft.Office.Interop.Excel.Application());
                addin.mobjApplication.Open(local, new DocumentProperties { ID = "7", FileName = "figures.xlsx", LocalFileURL = local, LastFolderID = "9", FileDestiPath = "Docs", VersionNo = "2", objSite = new SiteOffice { Name = "site" } });

                // The onAction handler runs on its own task so the test can open the pipe that the
                // save writes to and read what it sends.
                Task save = Task.Run(() => Callback(addin, "btnSaveandPublish", "onAction"));
                // The pipe name is the plugin prefix joined to the current session id, and the
                // test opens it for reading only.
                using (var server = new NamedPipeServerStream("fenrodorserverplugin9192pipe" + Process.GetCurrentProcess().SessionId, PipeDirection.In))
                {
                    Assert.True(server.WaitForConnectionAsync().Wait(5000));
                    // The message is UploadFile= followed by the id, the escaped local path, the
                    // file name, the destination path, the folder id and the version, joined by &:
                    // here 7, the path, figures.xlsx, Docs, 9 and 2.
                    Assert.Equal("UploadFile=7&" + Uri.EscapeDataString(local) + "&figures.xlsx&Docs&9&2", new StreamReader(server).ReadToEnd());
                }
                // The save finishes within five seconds of the message being read, and the local
                // file keeps its content.
                Assert.True(save.Wait(5000));
                Assert.Equal("figures", File.ReadAllText(local));
            }
            finally
            {
                Constants.STR_LAUNCH_APPLICATION_PATH = launch;
            }
        }

        [Theory]
        [InlineData("figures.xlsx")]
        [InlineData("slides.pptx")]
        public void AddInStartedInExcelOrPowerPoint_WithNobodyListening_SavesButAnswersFalse_AndLeavesTheRibbon(string name)
        {
            string launch = Constants.STR_LAUNCH_APPLICATION_PATH;
            using (var temp = new TempAppData())
            try
            {
                // With the launch path pointing at a file that does not exist and no pipe server,
                // there is nobody to receive the message.
                Constants.STR_LAUNCH_APPLICATION_PATH = Path.Combine(temp.Root, "Office Chat.exe");
                string local = temp.Root + "\\" + name;
                File.WriteAllText(local, "figures");
                var addin = new ThisAddIn();
                // The cast to object lets the conditional choose between the two interop
                // application types.
                addin.OnConnection(name.EndsWith(".xlsx") ? (object)new Microsoft.Office.Interop.Excel.Application() : new Microsoft.Office.Interop.PowerPoint.Application());
                var ribbon = new Ribbon();
                addin.Ribbon_Load(ribbon);
                addin.mobjApplication.Open(local, new DocumentProperties { ID = "7", FileName = name, LocalFileURL = local, LastFolderID = "9", VersionNo = "2", objSite = new SiteOffice { Name = "site" } });

                Callback(addin, "btnSaveandPublish", "onAction");
                BackgroundWorker worker = null;

                // The ribbon is not redrawn, a direct Save answers false, and the file keeps its
                // text.
                Assert.False(ribbon.Refreshed);
                Assert.False(addin.mobjApplication.CurrentDocument.Save("", "", new SiteOffice { Name = "site" }, ref worker));
                Assert.Equal("figures", File.ReadAllText(local));
                // No dated copy, named with the day as dd-MMM-yyyy, an underscore and the file
                // name, is left beside the file.
                Assert.False(File.Exists(temp.Root + "\\" + DateTime.Now.ToString("dd-MMM-yyyy") + "_" + name));
            }
            finally
            {
                Constants.STR_LAUNCH_APPLICATION_PATH = launch;
            }
        }

        [Fact]
        public void PowerPointSave_WhoseFolderIsGone_AnswersFalse()
        {
            using (var temp = new TempAppData())
            {
                string folder = temp.Root + "\\Docs";
                Directory.CreateDirectory(folder);
                File.WriteAllText(folder + "\\slides.pptx", "slides");
                var addin = new ThisAddIn();
                addin.OnConnection(new Microsoft.Office.Interop.PowerPoint.Application());
                addin.mobjApplication.Open(folder + "\\slides.pptx", new DocumentProperties { ID = "7", FileName = "slides.pptx", LocalFileURL = folder + "\\slides.pptx", LastFolderID = "9", VersionNo = "2", objSite = new SiteOffice { Name = "site" } });
                // The folder is deleted after the document is opened, so the save has nowhere to
                // write.
                Directory.Delete(folder, true);
                BackgroundWorker worker = null;

                Assert.False(addin.mobjApplication.CurrentDocument.Save("", "", new SiteOffice { Name = "site" }, ref worker));
            }
        }

        [Fact]
        public void WordSave_WritesDatedCopy_AndSendsUploadFileToDesktopProgram()
        {
            using (var temp = new TempAppData())
            {
                new DocUserConfig().InitializeDocUserConfig(Helper.GetDocumentPublishingConfigFile());
                DocUserConfig.document.autoLockOfficeDocument = false;
                // The local file sits in site\9, and 9 is also given as LastFolderID.
                string local = Directory.CreateDirectory(Path.Combine(temp.Root, "site", "9")).FullName + "\\report.docx";
                File.WriteAllText(local, "quarterly figures");
                var site = new SiteOffice { URL = "http://localhost", Name = "site", ID = "5" };
                // The WordApplication is built straight from the interop object, without going
                // through ThisAddIn.
                var app = new WordApplication(new Microsoft.Office.Interop.Word.Application());
                app.Open(local, new DocumentProperties { ID = "42", FileName = "report.docx", LocalFileURL = local, LastFolderID = "9", FileDestiPath = "Docs > Q1", VersionNo = "3", objSite = site });

                // The dated copy is placed next to the local file and named with the day as
                // dd-MMM-yyyy, an underscore and the file name.
                string dated = Path.GetDirectoryName(local) + "\\" + DateTime.Now.ToString("dd-MMM-yyyy") + "_report.docx";
                BackgroundWorker worker = null;
                Task<bool> save = Task.Run(() => app.CurrentDocument.Save("", "", site, ref worker));
                // The save first writes a dated copy with the same content; the test waits up to
                // five seconds for it to exist and be non-empty.
                Assert.True(SpinWait.SpinUntil(() => File.Exists(dated) && new FileInfo(dated).Length > 0, 5000));
                Assert.Equal("quarterly figures", File.ReadAllText(dated));
                // The plug-in's pipe of the desktop program (003), which the save waits for.
                using (var server = new NamedPipeServerStream("fenrodorserverplugin9192pipe" + Process.GetCurrentProcess().SessionId, PipeDirection.In))
                {
                    server.WaitForConnection();
                    // The FileDestiPath "Docs > Q1" arrives as Docs\Q1, escaped; the other fields
                    // follow the same order as in the Excel test: 42, the path, report.docx, the
                    // destination, 9 and 3.
                    Assert.Equal("UploadFile=42&" + Uri.EscapeDataString(local) + "&report.docx&" + Uri.EscapeDataString("Docs\\Q1") + "&9&3", new StreamReader(server).ReadToEnd());
                }
                // Once its message has been read, the save answers true and removes the dated
                // copy.
                Assert.True(save.Wait(5000) && save.Result);
                Assert.False(File.Exists(dated));
                Assert.Equal("quarterly figures", File.ReadAllText(local));
            }
        }

        [Fact]
        public void OpenSyncDocument_CurrentLocalCopy_IsOpenedWithoutDownload_AndRecorded()
        {
            using (var temp = new TempAppData())
            {
                // The static sync folder path is pointed into the temp root, and the document sits
                // under its Docs folder.
                Constants.FENRODORSYNCFOLDERPATH = Path.Combine(temp.Root, "Sync");
                string folder = Directory.CreateDirectory(Path.Combine(Constants.FENRODORSYNCFOLDERPATH, "Docs")).FullName;
                string synced = folder + "\\report.docx";
                File.WriteAllText(synced, "synced text");
                using (var db = new SQLiteConnection("Data Source=" + Path.Combine(folder, ".csync_journal.db")))
                {
                    db.Open();
                    // The sync journal beside the file records report.docx with etag-7, the same
                    // etag the site returns for the file.
                    new SQLiteCommand("CREATE TABLE metadata(path TEXT, md5 TEXT); INSERT INTO metadata VALUES('report.docx', 'etag-7')", db).ExecuteNonQuery();
                }
                string[] last = new string[2];
                // The site answers every request with the file's metadata, at version 5.
                string prefix = Serve(r => "{\"ms_response\":{\"file\":{\"ID\":\"42\",\"filename\":\"report.docx\",\"etag\":\"etag-7\",\"updated_at\":\"1700000000\",\"version_no\":\"5\","
                    + "\"short_url\":\"/f/42\",\"mlink\":\"/m/42\",\"uploader_name\":\"Ann\",\"description\":\"\",\"path\":\"Docs/report.docx\"}}}", last);
                var site = new SiteOffice { URL = prefix.TrimEnd('/'), Name = "site", Cookies = "_felix_session_id=abc" };

                Assert.True(new OpenSyncDocument(synced, site, false).StartOpenSyncDocProcess());
                // The lookup calls mlink.json with the file's path relative to the sync folder,
                // escaped, and sends the site's session cookie.
                Assert.Equal(prefix + "api/files/mlink.json?path=%2FDocs%2Freport.docx", last[0]);
                Assert.Equal("_felix_session_id=abc", last[1]);
                var recent = new RecentFileList("Word");
                // A single recent entry is written, at version 5, marked OpenFromSync, and its
                // local file holds the synced text.
                Assert.Equal(1, recent.RecentFiles.Count);
                Assert.Equal("5", recent.RecentFiles[0].VersionNo);
                Assert.Equal("OpenFromSync", recent.RecentFiles[0].LastFolderPath);
                Assert.Equal("synced text", File.ReadAllText(recent.RecentFiles[0].LocalFileURL));
            }
        }

        [Fact]
        public void PipeLineServer_StartedByTheAddIn_ReceivesMessageFromPipeClient()
        {
            string received = null;
            var arrived = new ManualResetEventSlim();
            // The handler stores the message and releases the wait below.
            PipeLineServer.NotifyPipeLineDataReceivedEvent handler = data => { received = data; arrived.Set(); };
            PipeLineServer._pipeLineDataReceivedEvent += handler;
            // The add-in's server pipe is named by the plugin pipe constant plus the session id.
            string name = Constants.FENRODORSERVERPLUGINPIPE + Process.GetCurrentProcess().SessionId;
            using (new TempAppData())
            try
            {
                new ThisAddIn().OnConnection(new Microsoft.Office.Interop.Word.Application());
                // Connecting and then closing a client confirms that the add-in's server is
                // listening before the message is sent.
                using (var probe = new NamedPipeClientStream(".", name, PipeDirection.Out))
                    probe.Connect(5000);
                // As the desktop program (003) names the pipe before it sends.
                Constants.FENRODORSERVERPLUGINPIPE = name;
                // SendMessageToPlugin answers true, and within five seconds the handler receives
                // exactly SOCKET_LOGOUT.
                Assert.True(PipeClient.SendMessageToPlugin("SOCKET_LOGOUT"));
                Assert.True(arrived.Wait(5000));
                Assert.Equal("SOCKET_LOGOUT", received);
            }
            finally
            {
                // The handler is removed and the pipe name constant is set back to a fixed name,
                // so later tests do not see either change.
                PipeLineServer._pipeLineDataReceivedEvent -= handler;
                Constants.FENRODORSERVERPLUGINPIPE = "fenrodorplugin9192pipe";
            }
        }

        [Fact]
        public void DropboxSignIn_SendsRequestTokenRequest_SignedWithTheAppSecret()
        {
            string[] last = new string[2];
            // The listener answers with a token pair in form encoding; only the request that goes
            // out is checked.
            string prefix = Serve(r => "oauth_token_secret=ts&oauth_token=tk", last);
            using (new TempAppData())
                new DropBoxAuthentication("appkey", "appsecret") { serverUrl = prefix }.GetToken(null);

            // The signature is rebuilt from the query the listener received, using OAuth 1.0
            // HMAC-SHA1 over GET, the escaped request_token URL and the escaped parameters in
            // sorted order.
            var query = System.Web.HttpUtility.ParseQueryString(new Uri(last[0]).Query);
            Assert.Equal("appkey", query["oauth_consumer_key"]);
            string parameters = "oauth_consumer_key=appkey&oauth_nonce=" + query["oauth_nonce"] + "&oauth_signature_method=HMAC-SHA1&oauth_timestamp=" + query["oauth_timestamp"] + "&oauth_version=1.0";
            string signed = "GET&" + Uri.EscapeDataString(prefix + "request_token") + "&" + Uri.EscapeDataString(parameters);
            // The key is the app secret followed by &, the form OAuth 1.0 uses before any token
            // secret exists; the Base64 HMAC must equal oauth_signature.
            using (var hmac = new HMACSHA1(Encoding.ASCII.GetBytes("appsecret&")))
                Assert.Equal(Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(signed))), query["oauth_signature"]);
        }
    }
}
