/*
 * Runs the desktop program's file jobs through FenroDorJsonConnector against a ServiceEnv: chat
 * attachments, uploads and new versions in cloud folders, a versioned download, the sync setup's
 * folder tree and PROPFIND listings, and group images. LocalFile writes the local files under
 * env.Temp.Root, and each upload is given a BackgroundWorker by ref, as the connector's signatures
 * require. Answers come back in three shapes: JSON read by GetDataSetFromJSON, JSON turned into
 * XML under a root element, and WebDAV XML read into a DataSet. The helpers read each shape the
 * way the program's own windows do. The last test shows what each job does when its target does
 * not exist.
 */
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Xml;
using DorteVan;
using DorteVan.Data;
using Newtonsoft.Json;
using SeldaTra;
using Xunit;

namespace Client.Tests
{
    /// <summary>The desktop program's uploads and sync-folder calls against the service stand-in, made as their handlers make them.</summary>
    public class FileJobsTests
    {
        /// <summary>
        /// Writes the text to a file under the env's temp root and returns the full path; a file of
        /// the same name is overwritten.
        /// </summary>
        private static string LocalFile(ServiceEnv env, string name, string text)
        {
            string path = Path.Combine(env.Temp.Root, name);
            File.WriteAllText(path, text);
            return path;
        }

        private static BackgroundWorker Worker()
        {
            // Each caller gets a fresh worker with progress reports and cancellation both switched
            // on.
            return new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
        }

        /// <summary>UploadChatFile_Media.UploadFile: the chat upload, then the attachment id of its answer.</summary>
        private static string SendChatFile(ServiceEnv env, string conversation, string path)
        {
            FenroDorJsonConnector connector = env.Connector();
            BackgroundWorker worker = Worker();
            // A failed upload answers with an error table, which is checked before the id is read
            // from the first attachment row.
            DataSet answer = connector.GetDataSetFromJSON(connector.UploadFile(path, conversation, env.Ann, "Ann Lee", ref worker, string.Empty, string.Empty, string.Empty));
            Assert.Null(answer.Tables["error"]);
            return answer.Tables["attachment"].Rows[0]["id"].ToString();
        }

        private static string StartChat(ServiceEnv env, string members, string name)
        {
            FenroDorJsonConnector connector = env.Connector();
            // An empty name gives a plain chat and a name gives a group, which the group-image
            // tests rely on. The last argument adds an opening message, which is why the history
            // check skips one message.
            return connector.GetDataSetFromJSON(connector.StartNewConversation(members, string.Empty, string.Empty, name, string.Empty, string.Empty, string.Empty, "Files follow")).Tables["conversation"].Rows[0]["id"].ToString();
        }

        [Fact]
        public void ChatFiles_AreKeptUnderTheirAttachmentIDs_AndViewable()
        {
            using (var env = new ServiceEnv())
            {
                env.LogIn("ann@corp.example", "pw-ann");
                string conversation = StartChat(env, "\"" + env.Bob + "\"", string.Empty);
                string minutes = SendChatFile(env, conversation, LocalFile(env, "minutes.txt", "line one"));
                string photo = SendChatFile(env, conversation, LocalFile(env, "photo 1.png", "PNG"));
                // Two uploads into the same chat get distinct attachment ids.
                Assert.NotEqual(minutes, photo);

                // ChatScreen.GetAttachmentURL opens the url of the first table that has one.
                FenroDorJsonConnector connector = env.Connector();
                // The first table that has a url column and at least one row is picked, as the
                // chat screen does, rather than a table chosen by name.
                DataTable view = connector.GetDataSetFromJSON(connector.GetAttachmentURL(photo)).Tables.Cast<DataTable>().First(t => t.Columns.Contains("url") && t.Rows.Count > 0);
                // The url ends with the attachment id and then the escaped file name, so "photo
                // 1.png" becomes photo%201.png.
                Assert.EndsWith("/" + photo + "/photo%201.png", view.Rows[0]["url"].ToString());

                env.LogIn("bob@corp.example", "pw-bob");
                connector = env.Connector();
                // unread_count 3 is the opening message plus the two file messages.
                Assert.Equal("3", connector.GetDataSetFromJSON(connector.GetInboxData()).Tables["conversations"].Rows[0]["unread_count"].ToString());
                // The history is read straight into MSResponse objects rather than a DataSet. Of
                // the up to ten messages asked for, the first is the opening message, and each
                // file message after it carries its sender and attachment id in send order.
                MSResponse history = JSON.JSONReader.ConvertJSONToObject<MSResponse>(connector.GetConversationMessages(conversation, 10, string.Empty));
                Assert.Equal(new[] { env.Ann, env.Ann }, history.ms_response.messages.Skip(1).Select(m => m.user_id));
                Assert.Equal(new[] { minutes, photo }, history.ms_response.messages.Skip(1).Select(m => m.attachment.id));
            }
        }

        private static DataSet ReadFileInfo(string answer)
        {
            // The static overload wraps the answer in a table named info. For folder uploads, row
            // 0 holds the status and row 1 holds the kept file.
            return FenroDorJsonConnector.GetDataSetFromJSON(answer, "info");
        }

        private static string CreateFolder(FenroDorJsonConnector connector, string name)
        {
            // Creates a top-level folder of kind CLOUD and returns its id from the first folder
            // row; the sync test later finds such folders under root_id 0.
            return connector.GetDataSetFromJSON(connector.createFolder(name, "CLOUD")).Tables["folder"].Rows[0]["id"].ToString();
        }

        /// <summary>MainFrame.setFileUploadQueue's upload of a new file into a folder; the kept file's id.</summary>
        private static string UploadIntoFolder(ServiceEnv env, string folder, string name)
        {
            BackgroundWorker worker = Worker();
            // Each file's content is its own name; the kept id is taken from the second info row,
            // after the status row.
            return ReadFileInfo(env.Connector().UploadFile(LocalFile(env, name, name), folder, name, false, ref worker)).Tables["info"].Rows[1]["id"].ToString();
        }

        [Fact]
        public void PluginSave_UploadsANewVersion_OfTheFileInItsFolder()
        {
            using (var env = new ServiceEnv())
            {
                env.LogIn("ann@corp.example", "pw-ann");
                FenroDorJsonConnector connector = env.Connector();
                string folder = CreateFolder(connector, "Reports");
                string budget = UploadIntoFolder(env, folder, "Budget.xlsx");
                UploadIntoFolder(env, folder, "Notes.docx");

                // The plugin's UploadFile= hand-off: setFileUploadQueue with isNewVersion, once per save.
                BackgroundWorker worker = Worker();
                string saved = LocalFile(env, "Budget (edited).xlsx", "v2");
                // The same local file is sent twice against the kept id. Each save answers status
                // 200 and keeps the id while the version goes up: 2 after the first save and 3
                // after the second.
                DataTable first = ReadFileInfo(connector.UploadFileNewVersion(saved, budget, "1", "Budget.xlsx", ref worker, null)).Tables["info"];
                DataTable second = ReadFileInfo(connector.UploadFileNewVersion(saved, budget, "2", "Budget.xlsx", ref worker, null)).Tables["info"];
                Assert.Equal("200", first.Rows[0]["status"].ToString());
                Assert.Equal(budget, first.Rows[1]["id"].ToString());
                Assert.Equal("2", first.Rows[1]["version"].ToString());
                Assert.Equal("3", second.Rows[1]["version"].ToString());
                // The folder's PROPFIND has three responses: the folder itself plus its two files,
                // so new versions add no entries.
                Assert.Equal(3, Propfind(connector, "/Reports").Tables["response"].Rows.Count);
            }
        }

        /// <summary>OfficeDocumentDownload's download of a file whose URL carries its version first in the query (the stand-in serves the bytes at its setup path).</summary>
        [Fact]
        public void Download_OfAURLWithTheVersionFirstInItsQuery_SavesTheFile_AndReadsTheVersion()
        {
            using (var env = new ServiceEnv())
            {
                env.LogIn("ann@corp.example", "pw-ann");
                // OfferUpgrade places the local file at the setup path the download URL points to.
                env.Service.OfferUpgrade("2.5.0.0", LocalFile(env, "Budget.xlsx", "v3 bytes"));
                string saved = Path.Combine(env.Temp.Root, "Budget (downloaded).xlsx");
                BackgroundWorker worker = Worker();
                int version;
                // An empty return means the download worked; the version is taken from
                // file_version_no in the query, here 3.
                Assert.Equal(string.Empty, env.Connector().DownloadFile(env.Url + "/setup/Budget.xlsx?file_version_no=3", saved, out version, ref worker));
                Assert.Equal(3, version);
                Assert.Equal("v3 bytes", File.ReadAllText(saved));
            }
        }

        /// <summary>FenroDorSyncSetupWindow.AddChildFoldersToDataSet's read of a PROPFIND answer.</summary>
        private static DataSet Propfind(FenroDorJsonConnector connector, string path)
        {
            // The PROPFIND answer is read with an XmlTextReader whose XmlResolver is null, so no
            // external resources are fetched while it is parsed.
            XmlTextReader reader = new XmlTextReader(new StringReader(connector.GetFolderSyncList("PROPFINDRequest", path)));
            reader.XmlResolver = null;
            // One node is read before ReadXml takes over, as the sync window does.
            reader.Read();
            DataSet answer = new DataSet();
            // XmlReadMode.Auto infers tables from the nesting, which gives the response and prop
            // tables joined by the response_id column that ReadXml adds.
            answer.ReadXml(reader, XmlReadMode.Auto);
            return answer;
        }

        [Fact]
        public void SyncSetup_ListsTheKeptFolders_AndExpandingOneListsItsFiles()
        {
            using (var env = new ServiceEnv())
            {
                env.LogIn("ann@corp.example", "pw-ann");
                FenroDorJsonConnector connector = env.Connector();
                string reports = CreateFolder(connector, "Reports");
                // The second folder's name has spaces and an ampersand, so the tests can see paths
                // plain in the setup list and escaped in PROPFIND hrefs.
                string plans = CreateFolder(connector, "Q3 plans & ideas");
                string notes = UploadIntoFolder(env, plans, "Notes.docx");

                // FenroDorSyncSetupWindow.SendRequest and OnGetFolderSyncListSetupResponse.
                var answer = new TaskCompletionSource<object>();
                connector.GetFolderSyncListSetupResponseEvent += s => answer.TrySetResult(s);
                // Called with setupwindow and an empty path, the list is awaited through
                // GetFolderSyncListSetupResponseEvent; an empty strServerError marks success.
                connector.GetFolderSyncList("setupwindow", string.Empty);
                RequestData reply = ServiceEnv.Answer(answer).requestData;
                Assert.Equal(string.Empty, reply.strServerError);
                DataSet list = new DataSet();
                // The JSON becomes XML under a root element and then text via GetXmlString before
                // DataSet.ReadXml reads it into two tables: root, whose path is "/", and children,
                // linked to it by root_id.
                list.ReadXml(FenroDorJsonConnector.GetXmlString(JsonConvert.DeserializeXmlNode(reply.strResponse, "root")));
                Assert.Equal(2, list.Tables.Count);
                Assert.Equal("/", list.Tables["root"].Rows[0]["path"].ToString());
                // root_id '0' picks the children of the first root row; the two folders come in
                // creation order, with their paths plain.
                DataRow[] top = list.Tables["children"].Select("[root_id]='0'");
                Assert.Equal(new[] { reports, plans }, top.Select(r => r["id"].ToString()));
                Assert.Equal(new[] { "/Reports", "/Q3 plans & ideas" }, top.Select(r => r["path"].ToString()));
                // isUploadAllowed is compared as the text "true", not as a bool.
                Assert.Equal("true", top[0]["isUploadAllowed"].ToString());

                // Expanding a folder: the folder itself first, then its entries; files end without "/".
                DataSet dav = Propfind(connector, "/Q3 plans & ideas");
                DataTable response = dav.Tables["response"];
                // The first response is the folder itself, its href ending in "/" once unescaped;
                // the file entry follows it.
                Assert.Equal("/fenrodorsync/remote.php/webdav/Q3 plans & ideas/", System.Uri.UnescapeDataString(response.Rows[0]["href"].ToString()));
                Assert.EndsWith("/Notes.docx", response.Rows[1]["href"].ToString());
                // The file's prop row is found by the response's response_id, the link column
                // ReadXml added, and it holds the id the upload returned.
                Assert.Equal(notes, dav.Tables["prop"].Rows[(int)response.Rows[1]["response_id"]]["id"].ToString());
            }
        }

        /// <summary>CreateGroup.UploadImage's read: SUCCESS and IMG_URL (errorMsg when refused) under a "root" element.</summary>
        private static XmlElement UploadGroupImage(ServiceEnv env, string conversation)
        {
            // An empty conversation id is the case of a group not created yet; the upload also
            // takes the uploader's name and env.Ann's id.
            string answer = env.Connector().UploadImage(LocalFile(env, "team.png", "PNG"), "Ann Lee", env.Ann, conversation);
            // The JSON answer becomes an XML document under root, so SUCCESS, IMG_URL and errorMsg
            // can be read as child elements.
            return JsonConvert.DeserializeXmlNode(answer, "root").DocumentElement;
        }

        [Fact]
        public void GroupImage_IsKept_AndItsURLAnswered()
        {
            using (var env = new ServiceEnv())
            {
                env.LogIn("ann@corp.example", "pw-ann");
                XmlElement forNewGroup = UploadGroupImage(env, string.Empty);
                XmlElement forGroup = UploadGroupImage(env, StartChat(env, "\"" + env.Bob + "\"", "Team"));
                Assert.Equal("true", forNewGroup["SUCCESS"].InnerText);
                Assert.Equal("true", forGroup["SUCCESS"].InnerText);
                Assert.EndsWith("/team.png", forGroup["IMG_URL"].InnerText);
                // The image for a group not yet created and the image for an existing group are
                // kept at different URLs.
                Assert.NotEqual(forNewGroup["IMG_URL"].InnerText, forGroup["IMG_URL"].InnerText);
            }
        }

        [Fact]
        public void Uploads_AndViews_OfWhatIsNotThere_FailAsTheirCallersCheck()
        {
            using (var env = new ServiceEnv())
            {
                env.LogIn("ann@corp.example", "pw-ann");
                FenroDorJsonConnector connector = env.Connector();
                string file = LocalFile(env, "x.docx", "x");
                BackgroundWorker worker = Worker();
                // A chat file into a conversation Ann is not in, a file into a missing folder: the upload throws.
                Assert.Throws<WebException>(() => connector.UploadFile(file, "999", env.Ann, "Ann Lee", ref worker));
                // The folder overload fails the same way for a folder id that does not exist.
                Assert.Throws<WebException>(() => connector.UploadFile(file, "999", "x.docx", false, ref worker));
                // A new version of an unknown file: an empty answer.
                Assert.Equal(string.Empty, connector.UploadFileNewVersion(file, "999", "1", "x.docx", ref worker));
                // The view of an unknown attachment: no url, so the chat says the file is gone.
                Assert.DoesNotContain(connector.GetDataSetFromJSON(connector.GetAttachmentURL("999")).Tables.Cast<DataTable>(), t => t.Columns.Contains("url"));
                // Expanding a missing folder: nothing to add.
                Assert.Equal(string.Empty, connector.GetFolderSyncList("PROPFINDRequest", "/Gone"));
                // The empty answer leaves 404NOTFOUND in serverError.
                Assert.Equal("404NOTFOUND", connector.serverError);
                // A group image for a conversation that is no group: refused with the message CreateGroup shows.
                XmlElement image = UploadGroupImage(env, StartChat(env, "\"" + env.Bob + "\"", string.Empty));
                // SUCCESS is "false" and errorMsg is filled.
                Assert.Equal("false", image["SUCCESS"].InnerText);
                Assert.NotEqual(string.Empty, image["errorMsg"].InnerText);
            }
        }
    }
}
