// Part of the chat-service stand-in (Service.cs): the upload, file-view and sync-folder calls, answered from what was sent and kept.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace FenroDorService
{
    public partial class Service
    {
        /// <summary>A file kept from an upload, in a folder (repository uploads) or a conversation (chat files, group images) or neither (feed attachments).</summary>
        private class KeptFile { public string id, name, content_type, folder_id, conversation_id; public byte[] bytes; public int version = 1; }
        private partial class Message { public JObject attachment; }
        private partial class Conversation { public string image_url; }

        private const string WEBDAV_PATH = "/fenrodorsync/remote.php/webdav";
        private static readonly Encoding mobjBytes = Encoding.GetEncoding(28591);
        private readonly List<KeptFile> mlstFiles = new List<KeptFile>();

        /// <summary>Calls of a logged-in user; null when the route is not one of them.</summary>
        private Reply FileRoute(User pobjMe, string pstrRoute, Dictionary<string, string> pdicQuery, string pstrContentType, byte[] pbytBody)
        {
            switch (pstrRoute)
            {
                case "POST /fu":
                    return Upload(pobjMe, pdicQuery, ReadUpload(pstrContentType, pbytBody));
                case "POST /fileupload":
                    return Query(pdicQuery, "upload_type") == "UTP" ? GroupImage(pobjMe, Query(pdicQuery, "conversation_id"), ReadUpload(pstrContentType, pbytBody)) : null;
                case "GET /folderSyncList":
                    return SyncFolders(pobjMe);
            }
            if (pstrRoute.StartsWith("PROPFIND " + WEBDAV_PATH))
                return Propfind(Uri.UnescapeDataString(pstrRoute.Substring(("PROPFIND " + WEBDAV_PATH).Length)));
            Match lobjView = Regex.Match(pstrRoute, @"^GET /api/files/(\d+)/get_box_view_url\.json$");
            if (lobjView.Success)
            {
                KeptFile lobjFile = mlstFiles.FirstOrDefault(f => f.id == lobjView.Groups[1].Value);
                return lobjFile == null ? Error(404, "NOT_FOUND", "File not found") : Json(new JObject { ["url"] = FileURL(lobjFile) });
            }
            return null;
        }

        #region Uploads
        /// <summary>
        /// POST /fu: a chat file (attachment_type=IM, posted to its conversation as a message), a new
        /// version of a kept file (fileAction=upload_new_version), a file into a folder (folder_id)
        /// or a file on its own (felix_id only: compose and problem-report attachments).
        /// </summary>
        private Reply Upload(User pobjMe, Dictionary<string, string> pdicQuery, KeptFile pobjUpload)
        {
            if (pobjUpload == null)
                return Error(400, "BAD_REQUEST", "No file was sent");
            if (Query(pdicQuery, "fileAction") == "upload_new_version")
            {
                KeptFile lobjFile = mlstFiles.FirstOrDefault(f => f.id == Query(pdicQuery, "replace_attachment_id"));
                if (lobjFile == null)
                    return Error(404, "NOT_FOUND", "File not found");
                lobjFile.bytes = pobjUpload.bytes;
                lobjFile.content_type = pobjUpload.content_type;
                lobjFile.name = pobjUpload.name == string.Empty ? lobjFile.name : pobjUpload.name;
                lobjFile.version++;
                return Info(lobjFile);
            }
            if (Query(pdicQuery, "attachment_type") == "IM")
            {
                string lstrConversation = Query(pdicQuery, "conversation_id");
                Conversation lobjConversation = Group(pobjMe, lstrConversation);
                if (lstrConversation != string.Empty && lobjConversation == null)
                    return Error(404, "NOT_FOUND", "No such conversation");
                pobjUpload.conversation_id = lstrConversation;
                Keep(pobjUpload);
                if (lobjConversation != null)
                    AddMessage(lobjConversation, pobjMe, null).attachment = new JObject {
                        ["id"] = pobjUpload.id, ["filename"] = pobjUpload.name, ["content_type"] = pobjUpload.content_type, ["size"] = pobjUpload.bytes.Length.ToString(), ["short_url"] = FileURL(pobjUpload) };
                return Json(new JObject { ["attachment"] = new JObject { ["id"] = pobjUpload.id } });
            }
            pobjUpload.folder_id = Query(pdicQuery, "folder_id");
            if (pobjUpload.folder_id != string.Empty && Folder(pobjUpload.folder_id) == null)
                return Error(404, "NOT_FOUND", "No such folder");
            return Info(Keep(pobjUpload));
        }

        /// <summary>POST /fileupload?upload_type=UTP: a group's image; with a conversation id it becomes that group's image.</summary>
        private Reply GroupImage(User pobjMe, string pstrConversationID, KeptFile pobjUpload)
        {
            Conversation lobjGroup = Groups(pobjMe).FirstOrDefault(c => c.id == pstrConversationID);
            string lstrError = pobjUpload == null ? "No image was sent" : pstrConversationID != string.Empty && lobjGroup == null ? "No such group" : null;
            if (lstrError != null)
                return new Reply { body = new JObject { ["SUCCESS"] = "false", ["IMG_URL"] = string.Empty, ["errorMsg"] = lstrError }.ToString(Newtonsoft.Json.Formatting.None) };
            pobjUpload.conversation_id = pstrConversationID;
            string lstrURL = FileURL(Keep(pobjUpload));
            if (lobjGroup != null)
                lobjGroup.image_url = lstrURL;
            return new Reply { body = new JObject { ["SUCCESS"] = "true", ["IMG_URL"] = lstrURL }.ToString(Newtonsoft.Json.Formatting.None) };
        }

        /// <summary>
        /// The file part of a multipart/form-data body as SoldaFen.HttpUploadFile writes it (a field,
        /// then the file): its name, type and bytes, or null when no file part was sent.
        /// </summary>
        private static KeptFile ReadUpload(string pstrContentType, byte[] pbytBody)
        {
            Match lobjBoundary = Regex.Match(pstrContentType, "boundary=\"?([^\";]+)");
            if (!lobjBoundary.Success)
                return null;
            foreach (string lstrPart in mobjBytes.GetString(pbytBody).Split(new[] { "--" + lobjBoundary.Groups[1].Value }, StringSplitOptions.None))
            {
                int lintContent = lstrPart.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                Match lobjName = Regex.Match(lintContent < 0 ? string.Empty : lstrPart.Substring(0, lintContent), "filename=\"([^\"]*)\"");
                if (!lobjName.Success)
                    continue;
                string lstrContent = lstrPart.Substring(lintContent + 4);
                return new KeptFile { name = Encoding.UTF8.GetString(mobjBytes.GetBytes(lobjName.Groups[1].Value)),
                    content_type = Regex.Match(lstrPart.Substring(0, lintContent), @"Content-Type:\s*([^\r\n]*)", RegexOptions.IgnoreCase).Groups[1].Value.Trim(),
                    bytes = mobjBytes.GetBytes(lstrContent.EndsWith("\r\n") ? lstrContent.Substring(0, lstrContent.Length - 2) : lstrContent) };
            }
            return null;
        }

        private KeptFile Keep(KeptFile pobjFile)
        {
            pobjFile.id = NextID();
            mlstFiles.Add(pobjFile);
            return pobjFile;
        }

        /// <summary>The upload answer its readers parse with "info" as root: row 0 the status, row 1 the file.</summary>
        private static Reply Info(KeptFile pobjFile)
        {
            return new Reply { body = new JObject { ["status"] = "200", ["info"] = new JObject { ["id"] = pobjFile.id, ["version"] = pobjFile.version.ToString() } }.ToString(Newtonsoft.Json.Formatting.None) };
        }

        private string FileURL(KeptFile pobjFile)
        {
            return URL + "/f/" + pobjFile.id + "/" + Uri.EscapeDataString(pobjFile.name);
        }
        #endregion

        #region Sync folders
        private JToken Folder(string pstrID)
        {
            return marrFolders.FirstOrDefault(f => (string)f["id"] == pstrID);
        }

        /// <summary>GET /folderSyncList: the root and the kept folders under it, with the rights the explorer cache reads.</summary>
        private Reply SyncFolders(User pobjMe)
        {
            Func<JObject, JObject> lobjRights = pobjFolder => { pobjFolder["isUploadAllowed"] = pobjFolder["isRenameAllowed"] = pobjFolder["isDeleteAllowed"] = "true"; return pobjFolder; };
            JObject lobjRoot = lobjRights(new JObject { ["name"] = pobjMe.name, ["path"] = "/" });
            lobjRoot["children"] = new JArray(marrFolders.Select(f => lobjRights(new JObject {
                ["id"] = f["id"], ["name"] = f["name"], ["path"] = "/" + (string)f["name"], ["folderType"] = string.Empty, ["privacyType"] = string.Empty })));
            return new Reply { body = lobjRoot.ToString(Newtonsoft.Json.Formatting.None) };
        }

        /// <summary>PROPFIND of a path (depth 1): the folder itself first, then the folders ("/" at the end) or files in it, each with its id.</summary>
        private Reply Propfind(string pstrPath)
        {
            string lstrPath = pstrPath.Trim('/');
            JToken lobjFolder = marrFolders.FirstOrDefault(f => (string)f["name"] == lstrPath);
            if (lstrPath != string.Empty && lobjFolder == null)
                return Error(404, "NOT_FOUND", "Not found");
            List<KeyValuePair<string, string>> llstEntries = new List<KeyValuePair<string, string>>();
            if (lobjFolder == null)
            {
                llstEntries.Add(new KeyValuePair<string, string>("/", string.Empty));
                llstEntries.AddRange(marrFolders.Select(f => new KeyValuePair<string, string>("/" + Uri.EscapeDataString((string)f["name"]) + "/", (string)f["id"])));
            }
            else
            {
                string lstrFolder = "/" + Uri.EscapeDataString(lstrPath);
                llstEntries.Add(new KeyValuePair<string, string>(lstrFolder + "/", (string)lobjFolder["id"]));
                llstEntries.AddRange(mlstFiles.Where(f => f.folder_id == (string)lobjFolder["id"]).Select(f => new KeyValuePair<string, string>(lstrFolder + "/" + Uri.EscapeDataString(f.name), f.id)));
            }
            return new Reply { status = 207, type = "application/xml", body = "<?xml version=\"1.0\"?><d:multistatus xmlns:d=\"DAV:\" xmlns:oc=\"http://owncloud.org/ns\">" +
                string.Concat(llstEntries.Select(e => "<d:response><d:href>" + SecurityElement.Escape(WEBDAV_PATH + e.Key) + "</d:href><d:propstat><d:prop><oc:id>" + e.Value + "</oc:id></d:prop></d:propstat></d:response>")) + "</d:multistatus>" };
        }
        #endregion
    }
}
