using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.IO.Pipes;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DorteVan;
using DorteVan.HelperClasses;
using SeldaTra;
using Xunit;

namespace Client.Tests
{
    /// <summary>
    /// 005 installing a downloaded upgrade, started as 003 starts it, and 003's sync summary filled from
    /// what the sync engine it starts reports.
    /// </summary>
    public class UpgradeAndSyncTests
    {
        #region Upgrade

        /// <summary>
        /// A made install where 005 installs (LocalAppData\FenroDor\OfficeChat): a client that writes its
        /// version to "restarted" beside it when started, and files in two subfolders; and the downloaded
        /// upgrade of them all (plus the files named) in the app-data upgrade folder, where 003 downloads it.
        /// </summary>
        private static string MakeInstallAndUpgrade(string pstrRoot, params string[] parrUpgradeOnly)
        {
            string lstrInstall = Path.Combine(pstrRoot, "local", "FenroDor", "OfficeChat");
            string lstrNew = Path.Combine(pstrRoot, "new");
            foreach (string lstrVersion in new[] { "old", "new" })
            {
                string lstrFolder = lstrVersion == "old" ? lstrInstall : lstrNew;
                Directory.CreateDirectory(Path.Combine(lstrFolder, "FenroDorSync"));
                Directory.CreateDirectory(Path.Combine(lstrFolder, "Resources", "media"));
                File.WriteAllText(Path.Combine(lstrFolder, "FenroDorSync", "FenroDorSync.exe"), lstrVersion);
                File.WriteAllText(Path.Combine(lstrFolder, "Resources", "media", "Windows0.wav"), lstrVersion);
                CompilerResults lobjClient = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(
                    new CompilerParameters { GenerateExecutable = true, OutputAssembly = Path.Combine(lstrFolder, "Office Chat.exe") },
                    "class Client { static void Main() { System.IO.File.WriteAllText(System.AppDomain.CurrentDomain.BaseDirectory + \"restarted\", \"" + lstrVersion + "\"); } }");
                Assert.Empty(lobjClient.Errors);
            }
            foreach (string lstrFile in parrUpgradeOnly)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(lstrNew, lstrFile)));
                File.WriteAllText(Path.Combine(lstrNew, lstrFile), "new");
            }
            Directory.CreateDirectory(Path.Combine(pstrRoot, "Office Chat", "upgrade"));
            ZipFile.CreateFromDirectory(lstrNew, Path.Combine(pstrRoot, "Office Chat", "upgrade", "OfficeChat.zip"));
            Environment.SetEnvironmentVariable("LocalAppData", Path.Combine(pstrRoot, "local"));
            return lstrInstall;
        }

        /// <summary>Runs Upgrade.exe as SilentUpgrade starts it, and returns the version of the client it restarted.</summary>
        private static string RunUpgrade(string pstrInstall)
        {
            // Where InitPaths puts UPGARDELOCATION: beside the program.
            var lobjInfo = new ProcessStartInfo(typeof(SilentUpgrade).Assembly.Location.Replace("Office Chat.exe", "Upgrade.exe"), string.Join(" ", true.ToString(), false.ToString())) { UseShellExecute = true };
            using (Process lobjUpgrade = Process.Start(lobjInfo))
                Assert.True(lobjUpgrade.WaitForExit(60000));
            string lstrRestarted = Path.Combine(pstrInstall, "restarted");
            Assert.True(SpinWait.SpinUntil(() => File.Exists(lstrRestarted) && new FileInfo(lstrRestarted).Length > 0, 10000), "client not restarted");
            return File.ReadAllText(lstrRestarted);
        }

        [Fact]
        public void Upgrade_AsSilentUpgradeStartsIt_ReplacesTheFilesInTheirFolders_AndRestartsTheNewClient()
        {
            using (var temp = new TempAppData())
            try
            {
                string lstrInstall = MakeInstallAndUpgrade(temp.Root);
                Assert.Equal("new", RunUpgrade(lstrInstall));
                Assert.Equal("new", File.ReadAllText(Path.Combine(lstrInstall, "FenroDorSync", "FenroDorSync.exe")));
                Assert.Equal("new", File.ReadAllText(Path.Combine(lstrInstall, "Resources", "media", "Windows0.wav")));
                Assert.False(Directory.Exists(Path.Combine(temp.Root, "Office Chat", "upgrade")));
            }
            finally
            {
                Environment.SetEnvironmentVariable("LocalAppData", null);
            }
        }

        [Fact]
        public void Upgrade_CopyFailingEveryTime_PutsTheBackupBackInItsFolders_AndRestartsTheOldClient()
        {
            using (var temp = new TempAppData())
            try
            {
                // A file stands where the upgrade brings a folder: that copy fails on every try.
                string lstrInstall = MakeInstallAndUpgrade(temp.Root, "plugins/addin.dll");
                File.WriteAllText(Path.Combine(lstrInstall, "plugins"), "old");
                Assert.Equal("old", RunUpgrade(lstrInstall));
                Assert.Equal("old", File.ReadAllText(Path.Combine(lstrInstall, "FenroDorSync", "FenroDorSync.exe")));
                Assert.Equal("old", File.ReadAllText(Path.Combine(lstrInstall, "Resources", "media", "Windows0.wav")));
                Assert.False(File.Exists(Path.Combine(lstrInstall, "FenroDorSync.exe")));
                Assert.False(Directory.Exists(Path.Combine(lstrInstall, "media")));
            }
            finally
            {
                Environment.SetEnvironmentVariable("LocalAppData", null);
            }
        }

        [Fact]
        public void Upgrade_NoInstallerOrZipInTheUpgradeFolder_RestartsTheOldClient()
        {
            using (var temp = new TempAppData())
            try
            {
                // The newest (only) file of the upgrade folder is neither an installer nor a zip: nothing is installed.
                string lstrInstall = MakeInstallAndUpgrade(temp.Root);
                File.Delete(Path.Combine(temp.Root, "Office Chat", "upgrade", "OfficeChat.zip"));
                File.WriteAllText(Path.Combine(temp.Root, "Office Chat", "upgrade", "notes.txt"), "new");
                Assert.Equal("old", RunUpgrade(lstrInstall));
                Assert.Equal("old", File.ReadAllText(Path.Combine(lstrInstall, "FenroDorSync", "FenroDorSync.exe")));
            }
            finally
            {
                Environment.SetEnvironmentVariable("LocalAppData", null);
            }
        }

        #endregion

        #region Sync summary

        /// <summary>
        /// The sync handler on the program's frame without its window (WPF does not run here): the handler and
        /// MainFrameSync read only its fields. Its finaliser would dispose windows never built. The activity table starts empty.
        /// </summary>
        private static FenroDorSyncHandler NewSyncHandler(out object pobjFrame)
        {
            pobjFrame = FormatterServices.GetUninitializedObject(typeof(MainFrameSync).Assembly.GetType("DorteVan.MainFrame"));
            GC.SuppressFinalize(pobjFrame);
            Constants.FENRODORSYNC_ACTIVITY = new DataTable();
            return (FenroDorSyncHandler)Activator.CreateInstance(typeof(FenroDorSyncHandler), pobjFrame);
        }

        [Fact]
        public void SyncSummary_EndOfRun_CollectsTheDownloadTheEngineReported_ForItsNotification()
        {
            DataTable ldtActivity = Constants.FENRODORSYNC_ACTIVITY;
            using (var temp = new TempAppData())
            try
            {
                object lobjFrame;
                FenroDorSyncHandler lobjHandler = NewSyncHandler(out lobjFrame);
                FileUtilities.FenrodorSyncedFolderList["/Docs"] = new ArrayList { "42", Path.Combine(temp.Root, "Sync", "Docs"), "0" };

                // A download of Docs/a.txt as the engine reports it (NEW, Success, Down) and the push
                // socket's dispatch hands it to the handler.
                lobjHandler.AddListRequest("fenrodorsync={\"fenrodorsync\":\"SyncStatus\",\"Folder_ID\":\"42\",\"OriginalFileName\":\"a.txt\",\"CSYNC_INSTRUCTION\":8,\"FileStatus\":4,\"FileDirection\":2}");
                Assert.True(SpinWait.SpinUntil(() => Constants.FENRODORSYNC_ACTIVITY.Rows.Count == 1, 10000));

                // The run's downloads as StopSync collects them for the notification, which is WPF.
                var larrDownloaded = (DataRow[])typeof(FenroDorSyncHandler).GetMethod("GetRows", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(lobjHandler, new object[] { lobjHandler.dataTable, FenroDorSyncHandler.Kind.EndDownload.ToString() });
                Assert.NotNull(larrDownloaded);
                Assert.Equal(new[] { "Docs/a.txt/" }, larrDownloaded.Select(r => r["name"].ToString()));
            }
            finally
            {
                FileUtilities.FenrodorSyncedFolderList.Remove("/Docs");
                Constants.FENRODORSYNC_ACTIVITY = ldtActivity;
            }
        }

        [Fact]
        public void SyncSummary_FilledFromWhatTheEngineReports_ForTheFilesOfItsSyncedFolder()
        {
            string lstrConfig = Constants.FENRODORSYNC_CONFIG_FOLDER_PATH, lstrEngine = Constants.STR_FENRODORSYNC_APPLICATION_PATH, lstrSyncPipe = Constants.FENRODORSERVERSYNCPIPE;
            DataTable ldtActivity = Constants.FENRODORSYNC_ACTIVITY;
            PipeLineServer.NotifyPipeLineDataReceivedEvent lobjDispatch = null;
            using (var temp = new TempAppData())
            try
            {
                object lobjFrame;
                FenroDorSyncHandler lobjHandler = NewSyncHandler(out lobjFrame);

                // A synced folder as MainFrameSync.CreateSyncFolderFile sets it up: its config file for the engine, its entry for the handler.
                Constants.FENRODORSYNC_CONFIG_FOLDER_PATH = Path.Combine(temp.Root, "FenroDorSync");
                string lstrDocs = Path.Combine(temp.Root, "Sync", "Docs");
                Directory.CreateDirectory(Path.Combine(lstrDocs, "sub"));
                Directory.CreateDirectory(Path.Combine(Constants.FENRODORSYNC_CONFIG_FOLDER_PATH, "folders"));
                File.WriteAllText(Path.Combine(lstrDocs, "a b.txt"), "a");
                File.WriteAllText(Path.Combine(lstrDocs, "sub", "\u00fc.txt"), "u");
                using (StreamWriter sw = File.CreateText(Constants.FENRODORSYNC_CONFIG_FOLDER_PATH + "\\folders\\42"))
                    ((MainFrameSync)Activator.CreateInstance(typeof(MainFrameSync), lobjFrame)).CreateFolderConfigFile(sw, lstrDocs, "Docs", "42", false);
                FileUtilities.FenrodorSyncedFolderList["/Docs"] = new ArrayList { "42", lstrDocs, "0" };

                // The program's PipeLineServer listens through Win32, which Mono lacks: this pipe plays its
                // listening half, its own split hands each message on, and the dispatch of
                // MainFrame_Push_Socket gives each line of a "fenrodorsync=" message to the handler.
                lobjDispatch = pstrData => { if (pstrData.IndexOf("fenrodorsync=") == 0) foreach (string lstrLine in pstrData.Split('\n')) lobjHandler.AddListRequest(lstrLine); };
                PipeLineServer._pipeLineDataReceivedEvent += lobjDispatch;
                MethodInfo lobjSplit = typeof(PipeLineServer).GetMethod("PipeLineServer_parseData", BindingFlags.NonPublic | BindingFlags.Instance);
                using (var lobjPipe = new NamedPipeServerStream("fenrodor9192pipe" + Process.GetCurrentProcess().SessionId, PipeDirection.In, 1))
                {
                    Task lobjListen = Task.Run(() =>
                    {
                        for (int i = 0; i < 2; i++)
                        {
                            lobjPipe.WaitForConnection();
                            lobjSplit.Invoke(new PipeLineServer(), new object[] { new StreamReader(lobjPipe, Encoding.ASCII).ReadToEnd() });
                            lobjPipe.Disconnect();
                        }
                    });
                    // As InitPaths names the engine beside the program and OnGetProfileDateResponse starts it.
                    Constants.STR_FENRODORSYNC_APPLICATION_PATH = typeof(MainFrameSync).Assembly.Location.Replace("Office Chat.exe", "FenroDorSync\\FenroDorSync.exe");
                    Helper.StartFenroDorSync("https://127.0.0.1:1", "sess-1", 0);
                    Assert.True(lobjListen.Wait(20000), "no reports");
                }
                Assert.True(SpinWait.SpinUntil(() => Constants.FENRODORSYNC_ACTIVITY.Rows.Count == 2, 10000));
                Assert.Equal(new[] { "Docs/a b.txt/ EndUpload", "Docs/sub/\u00fc.txt/ EndUpload" },
                    Constants.FENRODORSYNC_ACTIVITY.Rows.Cast<DataRow>().Select(r => r["name"] + " " + r["activity"]).OrderBy(s => s, StringComparer.Ordinal));
            }
            finally
            {
                Constants.FENRODORSERVERSYNCPIPE = "fenrodorsync9192pipe" + Process.GetCurrentProcess().SessionId;
                PipeClient.SendMessageToSync("mfwtosync=quit");
                PipeLineServer._pipeLineDataReceivedEvent -= lobjDispatch;
                FileUtilities.FenrodorSyncedFolderList.Remove("/Docs");
                Constants.FENRODORSYNC_ACTIVITY = ldtActivity;
                Constants.FENRODORSYNC_CONFIG_FOLDER_PATH = lstrConfig;
                Constants.STR_FENRODORSYNC_APPLICATION_PATH = lstrEngine;
                Constants.FENRODORSERVERSYNCPIPE = lstrSyncPipe;
            }
        }

        #endregion
    }
}
