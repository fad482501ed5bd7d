using System;
using System.Xml.Linq;
using SeldaTra;
using DorteVan.XML;

namespace DorteVan
{
    /// <summary>
    /// A read receipt: the acknowledged message id and its conversation. Empty strings when absent.
    /// </summary>
    public class AckData
    {
        public string id = string.Empty;
        public string conversation_id = string.Empty;
    }

    /// <summary>
    /// Decodes &lt;ackMessage id=".." conversation_id=".."/&gt;; like PulseMessageDecoder it logs
    /// failures and returns what was read.
    /// </summary>
    public static class PulseAckDecoder
    {
        public static AckData DecodeAck(string message)
        {
            var ackData = new AckData();
            try
            {
                var reader = new ApplicationXMLReader(message);
                XElement root = reader.xmlDocument.Root;
                ackData.id = reader.ReteriveAttributeValue(root, "id");
                ackData.conversation_id = reader.ReteriveAttributeValue(root, "conversation_id");
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("PulseAckDecoder.cs - DecodeAck - " + e.Message, LoggingLevel.ErrorBubbleUp);
            }
            return ackData;
        }
    }

    /// <summary>
    /// One user's presence as pushed: show is the presence option id, status its text.
    /// </summary>
    public class PresenceData
    {
        public string from = string.Empty;
        public string show = string.Empty;
        public string status = string.Empty;
        public string userName = string.Empty;
        public string activeAt = "0";
    }

    /// <summary>
    /// Decodes &lt;presence from=".." active_at=".."&gt;&lt;mstag userName=".."/&gt;&lt;show/&gt;&lt;status/&gt;&lt;/presence&gt;,
    /// the form MainFrame_Push_Socket.SetPresenceStatus sends.
    /// </summary>
    public static class PulsePresenceDecoder
    {
        public static PresenceData DecodePresence(string message)
        {
            var presenceData = new PresenceData();
            try
            {
                var reader = new ApplicationXMLReader(message);
                XElement root = reader.xmlDocument.Root;
                presenceData.from = reader.ReteriveAttributeValue(root, "from");
                if (reader.ReteriveAttributeValue(root, "active_at") != string.Empty)
                    presenceData.activeAt = reader.ReteriveAttributeValue(root, "active_at");
                foreach (XElement mstag in root.Descendants("mstag"))
                    presenceData.userName = reader.ReteriveAttributeValue(mstag, "userName");
                foreach (XElement show in root.Descendants("show"))
                    presenceData.show = show.Value;
                foreach (XElement status in root.Descendants("status"))
                    presenceData.status = status.Value;
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("PulsePresenceDecoder.cs - DecodePresence - " + e.Message, LoggingLevel.ErrorBubbleUp);
            }
            return presenceData;
        }
    }
}
