/*
 * Checks that the client's saved config, drafts list and recent-files list survive a reload, and
 * that a pipe message reaches a server under the name the client computes. Each persistence test
 * runs inside TempAppData, which lets only one test at a time redirect app data to a fresh folder.
 * Inside it, one instance writes and a new instance reads the file back. The config test also
 * reads the raw saved XML to check that the proxy password and URL are not stored as plain text.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Threading.Tasks;
using SeldaTra;
using Xunit;

namespace Client.Tests
{
    public class SeldaTraTests
    {
        [Fact]
        public void DocUserConfig_SavedAndLoaded_KeepsValues_AndEncryptsSecrets()
        {
            using (var temp = new TempAppData())
            {
                new DocUserConfig().InitializeDocUserConfig(Helper.GetDocumentPublishingConfigFile());
                Assert.NotNull(DocUserConfig.document);
                DocUserConfig.document.proxyUserPassword = "s3cret-proxy-pass";
                DocUserConfig.document.proxyServerURL = "proxy.example.test";
                DocUserConfig.document.sortType = 5;
                Assert.True(DocUserConfig.SaveUserDocumentConfig());

                string xml = File.ReadAllText(Helper.GetDocumentPublishingConfigFile());
                Assert.DoesNotContain("s3cret-proxy-pass", xml);
                Assert.DoesNotContain("proxy.example.test", xml);

                // A new instance re-reads the saved file into the static document, so the values
                // below come from disk, not memory.
                new DocUserConfig().InitializeDocUserConfig(Helper.GetDocumentPublishingConfigFile());
                Assert.Equal("s3cret-proxy-pass", DocUserConfig.document.proxyUserPassword);
                Assert.Equal("proxy.example.test", DocUserConfig.document.proxyServerURL);
                Assert.Equal(5, DocUserConfig.document.sortType);
            }
        }

        [Fact]
        public void DraftsList_SameIdReplaces_AndRemovalPersists()
        {
            using (var temp = new TempAppData())
            {
                var drafts = new DraftsList();
                Assert.True(AddDraft(drafts, "7", "first.docx"));
                // The padded " 7 " replaces the draft with id "7" rather than adding a second
                // entry, so ids are compared after trimming.
                Assert.True(AddDraft(drafts, " 7 ", "second.docx"));
                Assert.Equal(1, drafts.DraftsFiles.Count);
                Assert.Equal("second.docx", drafts.DraftsFiles[0].FileName);

                Assert.True(AddDraft(drafts, "8", "other.docx"));
                // A fresh DraftsList loads from disk, proving each add was saved.
                var reloaded = new DraftsList();
                Assert.Equal(2, reloaded.DraftsFiles.Count);
                Assert.True(reloaded.RemoveExistingFile("7"));
                Assert.Equal(1, new DraftsList().DraftsFiles.Count);
                // Removing "7" through one instance leaves only "8" for any later instance.
                Assert.Equal("8", new DraftsList().DraftsFiles[0].ID);
            }
        }

        private static bool AddDraft(DraftsList drafts, string id, string name)
        {
            // Only the id and file name vary; the other arguments are fixed filler.
            return drafts.AddDraftsFile(id, name, "/tmp/" + name, "s", "m", "f", "1", "9", "site", "/", "me", "now", "", "", "", "http://site", true, "", false, true);
        }

        [Fact]
        public void RecentFileList_AddedFile_IsThereAfterReload()
        {
            using (var temp = new TempAppData())
            {
                Assert.True(new RecentFileList("Word").AddRecentFiles("3", "report.docx", "/tmp/report.docx", "s", "m", "f", "2", "9", "site", "/", "me", "now", "", "", "", "http://site", true, "", false, false));
                var reloaded = new RecentFileList("Word");
                Assert.Equal(1, reloaded.RecentFiles.Count);
                Assert.Equal("report.docx", reloaded.RecentFiles[0].FileName);
                // Recent files are kept per application name, so the "Word" entry does not show up
                // for "Excel".
                Assert.Equal(0, new RecentFileList("Excel").RecentFiles.Count);
            }
        }

        [Fact]
        public void PipeClient_MessageArrives_UnderTheComputedName()
        {
            string name = Constants.FENRODORSERVERPIPEPLUGIN_FROMPLUGIN + System.Diagnostics.Process.GetCurrentProcess().SessionId;
            using (var server = new NamedPipeServerStream(name, PipeDirection.In, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous))
            {
                // The server waits and reads on another task because WaitForConnection blocks
                // until the client connects. ReadToEnd returns only once the client closes its
                // end.
                Task<string> received = Task.Run(() =>
                {
                    server.WaitForConnection();
                    return new StreamReader(server).ReadToEnd();
                });
                Assert.True(PipeClient.SendMessageToFenroDor("UploadFile=/tmp/a.docx "));
                Assert.True(received.Wait(5000));
                // The trailing space of the sent message is gone from what arrives.
                Assert.Equal("UploadFile=/tmp/a.docx", received.Result);
            }
        }
    }
}
