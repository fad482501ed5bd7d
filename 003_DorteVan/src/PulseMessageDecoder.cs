/*
 * Converts raw notification strings into MessageData objects. Each of the three XML decoders
 * starts from a fresh MessageData and reads attributes of the root and of child elements through
 * ApplicationXMLReader. Each catches every exception, logs it and returns whatever fields were
 * filled before the failure. ChatEngine's socket handler picks among them by the notification's
 * leading tag, and DecodeDataMessage also parses JSON text held inside data elements.
 * DecodeIQJsonMessage works differently: it updates a MessageData supplied by the caller from a
 * JSON payload, returns null on failure and reports server error text through its out parameter.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using SeldaTra;
using Newtonsoft.Json;
using System.Data;
using System.IO.Compression;
using System.Net.Cache;
using DorteVan.Data;
using DorteVan.XML;
namespace DorteVan
{
    public static class PulseMessageDecoder
    {
        /// <summary>
        /// Builds MessageData for a "&lt;data" notification. The to, from and jid values come from
        /// root attributes, and the edit details come from JSON inside each data element.
        /// </summary>
        public static MessageData DecodeDataMessage(string message)
        {
            // Created outside the try so the caller always gets an object. Fields set before an
            // exception stay set, and the rest keep their defaults.
            var messageData = new MessageData();
            try
            {
                var reader = new ApplicationXMLReader(message);

                if (reader != null)
                {
                    messageData.to = reader.ReteriveAttributeValue(reader.xmlDocument.Root, "to");
                    messageData.from = reader.ReteriveAttributeValue(reader.xmlDocument.Root, "from");
                    messageData.jid = reader.ReteriveAttributeValue(reader.xmlDocument.Root, "jid");

                    // Every data element writes the same fields, so when there are several, the
                    // last one decides the result.
                    foreach (XElement j in reader.xmlDocument.Descendants("data"))
                    {
                        if (j.Value != null)
                        {
                            string textvalue = j.Value.ToString();

                            // Json.NET turns each top-level JSON property into a child element of
                            // a new root. For example, {"type":"x","rev":7} becomes
                            // <root><type>x</type><rev>7</rev></root>, which lets the lookups
                            // below use plain child names.
                            XmlDocument doc = JsonConvert.DeserializeXmlNode(textvalue, "root");
                            XmlElement root = doc.DocumentElement;
                            // The keys type, changeset, from, to and rev must be present. A
                            // missing key makes SelectSingleNode return null, the InnerText access
                            // throws, and decoding stops with all later fields unset.
                            XmlNode node = root.SelectSingleNode("type");
                            messageData.hyper_action = node.InnerText;

                            node = root.SelectSingleNode("changeset");
                            messageData.hyper_changeSet = Helper.GetSpecialCharactersFromString(node.InnerText);

                            node = root.SelectSingleNode("from");
                            string value = node.InnerText;
                            // Offsets and revision must be whole numbers within the Int32 range;
                            // non-numeric text throws FormatException and ends the decode.
                            messageData.hyper_from_offset = Convert.ToInt32(value);

                            node = root.SelectSingleNode("to");
                            value = node.InnerText;
                            messageData.hyper_to_offset = Convert.ToInt32(value);

                            node = root.SelectSingleNode("rev");
                            value = node.InnerText;
                            messageData.hyper_revision = Convert.ToInt32(value);

                            // The delete key is optional; when it is absent, hyper_delete_offset
                            // keeps its default value.
                            node = root.SelectSingleNode("delete");
                            if (node != null)
                            {
                                value = node.InnerText;
                                messageData.hyper_delete_offset = Convert.ToInt32(value);
                            }
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                Helper.WriteToLogFile("PulseDataDecoder.cs - DecodeMessage - " + e.Message, LoggingLevel.ErrorBubbleUp);
            }

            return messageData;
        }

        /// <summary>
        /// Decodes a "&lt;message" notification. Routing and acknowledgement attributes come from
        /// the root, sender and conversation details come from mstag, and the text, attachments and
        /// error details come from descendant elements anywhere in the document.
        /// </summary>
        public static MessageData DecodeMessage(string message)
        {
            var messageData = new MessageData();
            try
            {
                var reader = new ApplicationXMLReader(message);

                if (reader != null)
                {
                    messageData.to = reader.ReteriveAttributeValue(reader.xmlDocument.Root, "to");
                    messageData.from = reader.ReteriveAttributeValue(reader.xmlDocument.Root, "from");
                    messageData.otherUserId = reader.ReteriveAttributeValue(reader.xmlDocument.Root, "otherUserId");
                    messageData.type = reader.ReteriveAttributeValue(reader.xmlDocument.Root, "type");
                    messageData.id = reader.ReteriveAttributeValue(reader.xmlDocument.Root, "id");

                    // The count lookup runs in its own try with an empty catch, so a failure there
                    // leaves count unchanged and decoding continues.
                    try
                    {
                        if (reader.ReteriveAttributeValue(reader.xmlDocument.Root, "count") != null)
                            messageData.count = reader.ReteriveAttributeValue(reader.xmlDocument.Root, "count");
                    }
                    catch(Exception)
                    {

                    }
                    messageData.is_ack_required = reader.ReteriveAttributeValue(reader.xmlDocument.Root, "is_ack_required");
                    messageData.ack_type = reader.ReteriveAttributeValue(reader.xmlDocument.Root, "ack_type");
                    messageData.is_acked = reader.ReteriveAttributeValue(reader.xmlDocument.Root, "is_acked");
                    messageData.conversation_members_count = reader.ReteriveAttributeValue(reader.xmlDocument.Root, "conversation_members_count");
                    messageData.workflow_participants_count = reader.ReteriveAttributeValue(reader.xmlDocument.Root, "workflow_participants_count");

                    // Each mstag element overwrites the same fields, so the last one wins.
                    foreach (XElement mstag in reader.xmlDocument.Descendants("mstag"))
                    {
                        if (reader.ReteriveAttributeValue(mstag, "userName") != null)
                        {
                            // The userName field is set only when the attribute is present. Its
                            // value is URL-unescaped before the helper runs, so "a%20b" becomes "a
                            // b".
                            messageData.userName = Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(Convert.ToString(reader.ReteriveAttributeValue(mstag, "userName"))));
                        }

                        messageData.msgID = reader.ReteriveAttributeValue(mstag, "msgID");
                        messageData.guid = reader.ReteriveAttributeValue(mstag, "guid");
                        messageData.platform = reader.ReteriveAttributeValue(mstag, "platform");
                        messageData.convName = Helper.GetSpecialCharactersFromString(reader.ReteriveAttributeValue(mstag, "convName"));
                        messageData.userImage = reader.ReteriveAttributeValue(mstag, "userImage");
                        //we need groupimage also
                        messageData.groupImage = reader.ReteriveAttributeValue(mstag, "convImage");
                        // msgSubType gets the same isolated try/catch as count, so a failure there
                        // doesn't abort the loop.
                        try
                        {
                            if (reader.ReteriveAttributeValue(mstag, "msgSubType") != null)
                                messageData.message_sub_type = reader.ReteriveAttributeValue(mstag, "msgSubType");
                        }
                        catch
                        {
                        }
                    }

                    // Descendants searches the whole tree, so the last body element anywhere in
                    // the document supplies the body text.
                    foreach (XElement body in reader.xmlDocument.Descendants("body"))
                    {
                        messageData.body = Helper.GetSpecialCharactersFromString(body.Value);
                    }

                    foreach (XElement attachments in reader.xmlDocument.Descendants("attachments"))
                    {
                        // This loop walks every attachment element in the whole document, not just
                        // those under the current attachments element. The fields therefore end up
                        // describing the last attachment, and with two attachments elements the
                        // same set is visited twice.
                        foreach (XElement attachment in reader.xmlDocument.Descendants("attachment"))
                        {
                            messageData.attachmentId = reader.ReteriveAttributeValue(attachment, "id");
                            messageData.attachmentName = reader.ReteriveAttributeValue(attachment, "fileName");
                            messageData.download_url = reader.ReteriveAttributeValue(attachment, "shortUrl");
                            messageData.contentType = reader.ReteriveAttributeValue(attachment, "contentType");
                            messageData.mlink = reader.ReteriveAttributeValue(attachment, "mlink");
                            messageData.size = reader.ReteriveAttributeValue(attachment, "size");
                            messageData.videoURLMobile = reader.ReteriveAttributeValue(attachment, "videoURLMobile");
                            messageData.preview_small = reader.ReteriveAttributeValue(attachment, "previewURL2");
                            messageData.preview_medium = reader.ReteriveAttributeValue(attachment, "previewURL2");
                        }
                    }

                    // A non-empty error_code lets ChatEngine forward the message even when it has
                    // no body.
                    foreach (XElement body in reader.xmlDocument.Descendants("code"))
                    {
                        messageData.error_code = Helper.GetSpecialCharactersFromString(body.Value);
                    }

                    foreach (XElement body in reader.xmlDocument.Descendants("text"))
                    {
                        messageData.error_message = Helper.GetSpecialCharactersFromString(body.Value);
                    }

                    // Chat-state detection runs only when the body is empty and tests the raw text
                    // with a space required after the tag name. So "<composing xmlns=..." sets
                    // isCompose, while "<composing/>" does not. The first match wins, in the order
                    // composing, inactive, paused.
                    if (messageData.body == string.Empty)
                    {
                        if (message.Contains("<composing "))
                        {
                            messageData.isCompose = true;
                        }
                        else if (message.Contains("<inactive "))
                        {
                            messageData.isInactive = true;
                        }
                        else if (message.Contains("<paused "))
                        {
                            messageData.isPaused = true;
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                Helper.WriteToLogFile("PulseMessageDecoder.cs - DecodeMessage - " + e.Message + " :: " + e.StackTrace, LoggingLevel.ErrorBubbleUp);
            }

            return messageData;
        }

        /// <summary>
        /// Decodes an "&lt;iq" notification. Only to comes from the root; sender, subtype, file
        /// details and membership changes come from each system element, and the body comes from
        /// desc.
        /// </summary>
        public static MessageData DecodeIQMessage(string message)
        {
            var messageData = new MessageData();
            try
            {
                var reader = new ApplicationXMLReader(message);

                if (reader != null)
                {
                    messageData.to = reader.ReteriveAttributeValue(reader.xmlDocument.Root, "to");

                    // When there are several system elements, the fields hold the values of the
                    // last one.
                    foreach (XElement system in reader.xmlDocument.Descendants("system"))
                    {
                        messageData.subType = reader.ReteriveAttributeValue(system, "msgSubType");
                        // The sender comes from the system element's userId, not from a from
                        // attribute.
                        messageData.from = reader.ReteriveAttributeValue(system, "userId");
                            if (reader.ReteriveAttributeValue(system, "userName") != null)
                            {
                                messageData.userName = Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(Convert.ToString(reader.ReteriveAttributeValue(system, "userName"))));
                            }
                            messageData.isRealUser = reader.ReteriveAttributeValue(system, "isRealUser");
                            messageData.contentId = reader.ReteriveAttributeValue(system, "contentId");
                            messageData.type = reader.ReteriveAttributeValue(system, "type");
                            messageData.msgID = reader.ReteriveAttributeValue(system, "msgID");
                            messageData.preview_small = reader.ReteriveAttributeValue(system, "preview_medium");
                            messageData.mlink = reader.ReteriveAttributeValue(system, "mlink");
                            messageData.attachmentId = reader.ReteriveAttributeValue(system, "attachmentId");
                            messageData.otherUserName = reader.ReteriveAttributeValue(system, "otherUserName");
                            messageData.download_url = reader.ReteriveAttributeValue(system, "download_url");
                            messageData.videoURLMobile = reader.ReteriveAttributeValue(system, "videoURLMobile");
                            messageData.otherUserId = reader.ReteriveAttributeValue(system, "otherUserId");
                            messageData.contentType = reader.ReteriveAttributeValue(system, "contentType");
                            messageData.preview_medium = reader.ReteriveAttributeValue(system, "preview_medium");
                            messageData.attachmentName = reader.ReteriveAttributeValue(system, "attachmentName");
                            messageData.videoURL = reader.ReteriveAttributeValue(system, "videoURL");
                            messageData.convName = Helper.GetSpecialCharactersFromString(reader.ReteriveAttributeValue(system, "convName"));
                            messageData.size = reader.ReteriveAttributeValue(system, "size");
                            messageData.addedUserIds = reader.ReteriveAttributeValue(system, "addedUserIds");
                            messageData.removedUserIds = reader.ReteriveAttributeValue(system, "removedUserIds");
                            // mute_end_time is read only for subtype UMC. ToUpper makes the test
                            // case-insensitive, so "umc" also matches.
                            if (messageData.subType.ToUpper() == "UMC")
                            {
                                messageData.muteEndTime = reader.ReteriveAttributeValue(system, "mute_end_time");
                            }
                            messageData.is_ack_required = reader.ReteriveAttributeValue(system, "is_ack_required");
                            messageData.ack_type = reader.ReteriveAttributeValue(system, "ack_type");
                            messageData.is_acked = reader.ReteriveAttributeValue(system, "is_acked");
                            messageData.conversation_members_count = reader.ReteriveAttributeValue(system, "conversation_members_count");
                            messageData.workflow_participants_count = reader.ReteriveAttributeValue(system, "workflow_participants_count");
                            // For EIM, externalSenderName replaces the userName read above, and
                            // externalImageUrl fills groupImage. An empty or missing URL falls
                            // back to an image packaged with the application.
                            if (messageData.subType.ToUpper() == "EIM")
                            {
                                messageData.userName = Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(Convert.ToString(reader.ReteriveAttributeValue(system, "externalSenderName"))));
                                messageData.groupImage = reader.ReteriveAttributeValue(system, "externalImageUrl");
                                if (string.IsNullOrEmpty(messageData.groupImage))
                                {
                                    messageData.groupImage = "pack://application:,,,/Resources/UserControl/s.png";
                                }
                            }
                            try
                            {
                                if (reader.ReteriveAttributeValue(system, "count") != null)
                                    messageData.count = reader.ReteriveAttributeValue(system, "count");
                            }
                            catch (Exception)
                            {

                            }
                    }
                        // The last desc element in the document becomes the body. ChatEngine
                        // forwards IQ messages only when this body is non-empty.
                        foreach (XElement desc in reader.xmlDocument.Descendants("desc"))
                        {
                            messageData.body = Helper.GetSpecialCharactersFromString(desc.Value);
                        }
                     }
            }
            catch (System.Exception e)
            {
                Helper.WriteToLogFile("PulseMessageDecoder.cs - DecodeMessage - " + e.Message + " :: " + e.StackTrace, LoggingLevel.ErrorBubbleUp);
            }

            return messageData;
        }

        /// <summary>
        /// Fills the caller's data from a JSON upload result and returns that same instance.
        /// Returns null when the status check fails or an exception occurs, with Errorinfo carrying
        /// any server error text.
        /// </summary>
        public static MessageData DecodeIQJsonMessage(string message, MainFrame Mainframecontrol, MessageData data, out string Errorinfo)
        {

            // Assigned first so the out parameter has a value on every path.
            Errorinfo = String.Empty;
            try
            {
                FenroDorJsonConnector cla = new FenroDorJsonConnector(Mainframecontrol.CurrentSite.URL);
                // The success path needs an "info" table and an "allProperties" table. Row 0 of
                // "info" must hold SUCCESS, CONTENT_ID and IMG_URL, and row 1 must hold the file
                // fields. SUCCESS must be exactly the string "true".
                DataSet ds = FenroDorJsonConnector.GetDataSetFromJSON(message, "info");
                //Status Check
                if (ds != null && ds.Tables.Contains("info") && Convert.ToString(ds.Tables["info"].Rows[0]["SUCCESS"]) == "true")
                {
                    //Conversation ID
                    string conversationId = string.Empty;
                    // convid takes precedence over conversationId. data.to is overwritten only
                    // when a non-empty id is found; otherwise the caller's value stays.
                    if (ds.Tables["info"].Columns.Contains("convid"))
                    {
                        conversationId = Convert.ToString(ds.Tables["info"].Rows[1]["convid"]);
                    }
                    else if (ds.Tables["info"].Columns.Contains("conversationId"))
                    {
                        conversationId = Convert.ToString(ds.Tables["info"].Rows[1]["conversationId"]);
                    }
                    if (conversationId != string.Empty && conversationId != null)
                    {
                        data.to = conversationId;
                    }

                    // The subtype is fixed to UFO, which is one of the subtypes ChatEngine lets
                    // through for IQ messages.
                    data.subType = "UFO";
                    //from
                    data.from = Convert.ToString(ds.Tables["info"].Rows[1]["userId"]);

                    // userName is overwritten only when the editorname column exists. The value is
                    // URL-unescaped before the helper runs.
                    if (ds.Tables["info"].Columns.Contains("editorname") && ds.Tables["info"].Rows[1]["editorname"] != null)
                    {
                        data.userName = Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(Convert.ToString(ds.Tables["info"].Rows[1]["editorname"])));
                    }

                    data.contentId = Convert.ToString(ds.Tables["info"].Rows[0]["CONTENT_ID"]);
                    if (ds.Tables["info"].Columns.Contains("type"))
                    {
                        data.type = Convert.ToString(ds.Tables["info"].Rows[1]["type"]);
                    }

                    // A msgID column in "info" row 0 wins. Otherwise creationdate comes from
                    // allProperties row 3 when that table has more than three rows, or from row 0
                    // when it has one to three. With no rows, msgID is left unchanged.
                    if (ds.Tables["allProperties"].Rows.Count > 3)
                    {
                        data.msgID = Convert.ToString(ds.Tables["info"].Columns.Contains("msgID") ? ds.Tables["info"].Rows[0]["msgID"] : ds.Tables["allProperties"].Rows[3]["creationdate"]);
                    }
                    else if (ds.Tables["allProperties"].Rows.Count > 0)
                    {
                        data.msgID = Convert.ToString(ds.Tables["info"].Columns.Contains("msgID") ? ds.Tables["info"].Rows[0]["msgID"] : ds.Tables["allProperties"].Rows[0]["creationdate"]);
                    }
                    // Apart from download_url, which comes from IMG_URL in row 0, the file details
                    // come from row 1. A missing column throws and sends control to the catch,
                    // which returns null.
                    data.preview_small = Convert.ToString(ds.Tables["info"].Rows[1]["previewURL2"]);
                    data.mlink = Convert.ToString(ds.Tables["info"].Rows[1]["mlink"]);
                    data.attachmentId = Convert.ToString(ds.Tables["info"].Rows[1]["id"]);
                    data.download_url = Convert.ToString(ds.Tables["info"].Rows[0]["IMG_URL"]);
                    data.videoURLMobile = Convert.ToString(ds.Tables["info"].Rows[1]["videoURLMobile"]);
                    data.contentType = Convert.ToString(ds.Tables["info"].Rows[1]["contentType"]);
                    data.preview_medium = Convert.ToString(ds.Tables["info"].Rows[1]["previewURL2"]);
                    // The file name is URL-unescaped before the helper runs, so "a%20b.pdf"
                    // becomes "a b.pdf".
                    data.attachmentName = Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(Convert.ToString(ds.Tables["info"].Rows[1]["filename"])));
                    data.videoURL = Convert.ToString(ds.Tables["info"].Rows[1]["videoURL"]);
                    data.size = Convert.ToString(ds.Tables["info"].Rows[1]["size"]);
                    // Every inserted value is HTML-encoded so names and URLs can't break the
                    // markup; a file "a&b.pdf" appears as "a&amp;b.pdf".
                    data.body = string.Format("{0} wants to share a file ({1}). <a target='_blank' href=\"{2}\"> Click here</a> to download", System.Net.WebUtility.HtmlEncode(data.userName), System.Net.WebUtility.HtmlEncode(data.attachmentName), System.Net.WebUtility.HtmlEncode(data.download_url));
                }
                else
                {
                    // On failure, the same message is parsed again looking for an "info_upload"
                    // table. If its info text is non-empty, that text becomes Errorinfo.
                    // Otherwise, an errorCode equal to CONV_003 in any letter case (for example
                    // "conv_003") yields the fixed text "CONV_003".
                    ds = FenroDorJsonConnector.GetDataSetFromJSON(message, "info_upload");
                    if (ds != null && ds.Tables.Contains("info_upload") && ds.Tables["info_upload"].Columns.Contains("info") && ds.Tables["info_upload"].Rows[0]["info"] != null
                        && Convert.ToString(ds.Tables["info_upload"].Rows[0]["info"]) != string.Empty)
                    {
                        Errorinfo = Convert.ToString(ds.Tables["info_upload"].Rows[0]["info"]);
                    }
                    else if (ds.Tables["info_upload"].Columns.Contains("errorCode"))
                    {
                        string errorCode = ds.Tables["info_upload"].Rows[0]["errorCode"].ToString();

                        if (!string.IsNullOrEmpty(errorCode) && errorCode.ToUpper().Equals("CONV_003"))
                        {
                            Errorinfo = "CONV_003";
                        }
                    }

                    // Both failure outcomes return null, so callers can tell them apart only
                    // through Errorinfo.
                    return null;
                }
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("PulseMessageDecoder.cs - DecodeIQJsonMessage - " + e.Message + " :: " + e.StackTrace, LoggingLevel.ErrorBubbleUp);
                // An exception clears any Errorinfo already set, and null is returned.
                Errorinfo = string.Empty;
                return null;
            }

            // Returns the caller's object, now updated in place.
            return data;
        }
    }
}
