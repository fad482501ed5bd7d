/*
 * Builds chat stanzas as XML strings. Every message-type request goes through CreateRequest, which
 * wraps a content fragment in a message element carrying routing and count attributes plus an
 * mstag element with sender details. The public builders differ only in that fragment: a body with
 * optional attachments, a chat-state element or a file-clicked marker. Read receipts use a
 * separate ackMessage element. Attribute values pass through Esc, but the fragment is inserted
 * unchanged, so each builder escapes its own text.
 */
using System;
using SeldaTra;
using DorteVan.Data;

namespace DorteVan
{
    /// <summary>
    /// Builds the stanzas ChatEngine sends, in the forms PulseMessageDecoder and PulseAckDecoder
    /// read. Returns null when a message cannot be built.
    /// </summary>
    public static class PulseRequestEncoder
    {
        /// <summary>
        /// Namespace shared by the XMPP chat-state elements composing, paused and inactive.
        /// </summary>
        private const string CHAT_STATES = "http://jabber.org/protocol/chatstates";

        public static string CreateMessageRequest(MessageData message)
        {
            try
            {
                if (message == null)
                    return null;
                string attachment = string.Empty;
                // The attachments block is added only when there is an attachment name; otherwise
                // the message carries the body alone.
                if (!string.IsNullOrEmpty(message.attachmentName))
                {
                    attachment = string.Format("<attachments><attachment id=\"{0}\" fileName=\"{1}\" shortUrl=\"{2}\" contentType=\"{3}\" mlink=\"{4}\" size=\"{5}\" previewURL2=\"{6}\"/></attachments>",
                        Esc(message.attachmentId), Esc(message.attachmentName), Esc(message.download_url), Esc(message.contentType), Esc(message.mlink), Esc(message.size), Esc(message.preview_small));
                }
                // The body is escaped here because CreateRequest inserts its content verbatim as
                // format item 13.
                return CreateRequest(message, "<body>" + Esc(message.body) + "</body>" + attachment);
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("PulseRequestEncoder.cs - CreateMessageRequest - " + e.Message, LoggingLevel.ErrorBubbleUp);
                return null;
            }
        }

        public static string CreateComposeMessageRequest(MessageData message)
        {
            return CreateRequest(message, "<composing xmlns=\"" + CHAT_STATES + "\"/>");
        }

        public static string CreatePausedMessageRequest(MessageData message)
        {
            return CreateRequest(message, "<paused xmlns=\"" + CHAT_STATES + "\"/>");
        }

        public static string CreateInactiveMessageRequest(MessageData message)
        {
            return CreateRequest(message, "<inactive xmlns=\"" + CHAT_STATES + "\"/>");
        }

        public static string CreateFileClickedMessageRequest(MessageData message)
        {
            // The null test avoids reading attachmentName from a null message; CreateRequest then
            // returns null for it.
            return CreateRequest(message, "<file-clicked fileName=\"" + Esc(message == null ? null : message.attachmentName) + "\"/>");
        }

        /// <summary>
        /// Read receipt for message pstrId of conversation pstrConversationId, sent to pstrTo.
        /// </summary>
        public static string CreateACKRequest(string pstrTo, string pstrId, string pstrConversationId, string pstrGuid, string pstrJid, string pstrMsgID)
        {
            // Built directly rather than through CreateRequest, and without its own try/catch, so
            // an exception from Esc reaches the caller.
            return string.Format("<ackMessage to=\"{0}\" id=\"{1}\" conversation_id=\"{2}\" guid=\"{3}\" jid=\"{4}\" msgID=\"{5}\"/>",
                Esc(pstrTo), Esc(pstrId), Esc(pstrConversationId), Esc(pstrGuid), Esc(pstrJid), Esc(pstrMsgID));
        }

        /// <summary>
        /// A null message gives null, and any exception is logged and also gives null, so callers
        /// must check for null before sending.
        /// </summary>
        private static string CreateRequest(MessageData message, string content)
        {
            try
            {
                if (message == null)
                    return null;
                return string.Format("<message to=\"{0}\" from=\"{1}\" type=\"{2}\" id=\"{3}\" is_ack_required=\"{4}\" ack_type=\"{5}\" conversation_members_count=\"{6}\" workflow_participants_count=\"{7}\">" +
                    "<mstag jid=\"{8}\" userName=\"{9}\" platform=\"{10}\" guid=\"{11}\" msgSubType=\"{12}\"/>{13}</message>",
                    Esc(message.to), Esc(message.from), Esc(message.type), Esc(message.id), Esc(message.is_ack_required), Esc(message.ack_type),
                    Esc(message.conversation_members_count), Esc(message.workflow_participants_count),
                    Esc(message.jid), Esc(message.userName), Esc(message.platform), Esc(message.guid), Esc(message.subType), content);
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("PulseRequestEncoder.cs - CreateRequest - " + e.Message, LoggingLevel.ErrorBubbleUp);
                return null;
            }
        }

        /// <summary>
        /// The single routine through which every attribute value and the message body pass.
        /// </summary>
        private static string Esc(string value)
        {
            return Helper.SetSpecialCharactersFromString(value);
        }
    }
}
