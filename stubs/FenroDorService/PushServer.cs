// Part of the chat-service stand-in (Service.cs): the push listener the desktop program's push engine
// connects to (raw TCP on 127.0.0.1, NUL-ended XML frames, as SocketEngine/PushEngine speak it).
// A subscribe for a live session gets the connected answer, an unknown or ended one the invalid-session
// answer; chat messages are kept in their conversation and handed to the other members, presence is
// kept per user and handed to the others; read receipts and new notifications are pushed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;

namespace FenroDorService
{
    public partial class Service
    {
        /// <summary>The presence the colleague lists and the push read: option id (show), its text (status) and the custom status; image and platform as the user's client subscribed.</summary>
        private partial class User { public string presence_show = "2", presence_status = "Offline", presence_custom = string.Empty, push_platform = string.Empty, push_image = string.Empty; }
        /// <summary>The reminder source the popup shows for a notification (a private message is MESSAGE).</summary>
        private partial class Notification { public string reminder_source = "FEED"; }
        /// <summary>One open push connection; User and Session once it subscribed.</summary>
        private class PushClient { public NetworkStream stream; public User user; public string session; }

        private const string PUSH_INVALID_SESSION = "<iq type=\"result\" id=\"mssub001\"/>";

        private readonly TcpListener mobjPushListener = new TcpListener(IPAddress.Loopback, 0);
        private readonly List<PushClient> mlstPushClients = new List<PushClient>();

        /// <summary>The push listener's address as the login answer gives it (host:port).</summary>
        public string PushAddress { get { return "127.0.0.1:" + ((IPEndPoint)mobjPushListener.LocalEndpoint).Port; } }

        #region Listener
        private void StartPush()
        {
            mobjPushListener.Start();
            new Thread(() => Accept(mobjPushListener, ServePush)) { IsBackground = true }.Start();
        }

        private void StopPush()
        {
            mobjPushListener.Stop();
            lock (mobjLock)
                mlstPushClients.ForEach(c => c.stream.Close());
        }

        /// <summary>Reads NUL-ended frames until the client closes (a port probe closes at once).</summary>
        private void ServePush(TcpClient pobjClient)
        {
            PushClient lobjClient = new PushClient { stream = pobjClient.GetStream() };
            lock (mobjLock)
                mlstPushClients.Add(lobjClient);
            try
            {
                Stream lobjInput = new BufferedStream(lobjClient.stream);
                List<byte> llstFrame = new List<byte>();
                for (int lintByte; (lintByte = lobjInput.ReadByte()) >= 0;)
                {
                    if (lintByte != 0)
                    {
                        llstFrame.Add((byte)lintByte);
                        continue;
                    }
                    string lstrFrame = Encoding.UTF8.GetString(llstFrame.ToArray());
                    llstFrame.Clear();
                    lock (mobjLock)
                        PushFrame(lobjClient, lstrFrame);
                }
            }
            catch (Exception)
            {
                // the connection was closed
            }
            lock (mobjLock)
                mlstPushClients.Remove(lobjClient);
            pobjClient.Close();
        }
        #endregion

        #region Frames
        /// <summary>Answers or hands on one frame from a client.</summary>
        private void PushFrame(PushClient pobjClient, string pstrFrame)
        {
            XElement lobjFrame;
            try
            {
                lobjFrame = XElement.Parse(pstrFrame);
            }
            catch (XmlException)
            {
                return;
            }
            User lobjMe = PushUser(pobjClient);
            switch (lobjFrame.Name.LocalName)
            {
                case "iq":
                    // The subscribe names the session in its jid, the heartbeat in the iq's id.
                    XElement lobjSubscribe = lobjFrame.Descendants().FirstOrDefault(e => e.Name.LocalName == "subscribe");
                    string lstrSession = (string)(lobjSubscribe == null ? lobjFrame.Attribute("id") : lobjSubscribe.Attribute("jid")) ?? string.Empty;
                    string lstrUserID;
                    if (!mdicSessions.TryGetValue(lstrSession, out lstrUserID) || lstrUserID != (string)lobjFrame.Attribute("from"))
                        PushTo(pobjClient, PUSH_INVALID_SESSION);
                    else if (lobjSubscribe == null)
                        PushTo(pobjClient, "<heartbeat/>");
                    else
                    {
                        pobjClient.session = lstrSession;
                        pobjClient.user = lobjMe = mlstUsers.First(u => u.id == lstrUserID);
                        lobjMe.push_platform = (string)lobjSubscribe.Attribute("platform") ?? string.Empty;
                        lobjMe.push_image = (string)lobjSubscribe.Attribute("userImage") ?? string.Empty;
                        // The connected answer, then the user's kept presence as Push_IQ reads a subscribe answer.
                        PushTo(pobjClient, "<connected/>");
                        PushTo(pobjClient, new XElement("iq", new XAttribute("custom_presence", lobjMe.presence_status), new XAttribute("custom_status", lobjMe.presence_custom)).ToString(SaveOptions.DisableFormatting));
                    }
                    break;
                case "message":
                    Conversation lobjConversation = lobjMe == null ? null : Group(lobjMe, (string)lobjFrame.Attribute("to"));
                    if (lobjConversation != null)
                    {
                        string lstrBody = (string)lobjFrame.Element("body");
                        PushChat(lobjMe, lobjConversation, lobjFrame, string.IsNullOrEmpty(lstrBody) ? null : AddMessage(lobjConversation, lobjMe, lstrBody));
                    }
                    break;
                case "presence":
                    if (lobjMe != null)
                    {
                        lobjMe.presence_show = (string)lobjFrame.Element("show") ?? string.Empty;
                        lobjMe.presence_status = (string)lobjFrame.Element("status") ?? string.Empty;
                        lobjMe.presence_custom = (string)lobjFrame.Element("custom-status") ?? string.Empty;
                        PushPresence(lobjMe, pobjClient);
                    }
                    break;
                case "ackMessage":
                    // A read receipt goes to the member it names, in a conversation both are in.
                    string lstrTo = (string)lobjFrame.Attribute("to");
                    if (lobjMe != null && mlstConversations.Any(c => c.id == (string)lobjFrame.Attribute("conversation_id") && c.members.Contains(lobjMe.id) && c.members.Contains(lstrTo)))
                        PushTo(new[] { lstrTo }, AckFrame((string)lobjFrame.Attribute("id"), (string)lobjFrame.Attribute("conversation_id")));
                    break;
            }
        }

        /// <summary>The user of a subscribed connection whose session still lives; null otherwise.</summary>
        private User PushUser(PushClient pobjClient)
        {
            return pobjClient.session != null && mdicSessions.ContainsKey(pobjClient.session) ? pobjClient.user : null;
        }

        /// <summary>Hands a chat stanza of the user (or a kept message put in one) to the conversation's other members: sender, name and the kept message's id filled in, the sender's session left out.</summary>
        private void PushChat(User pobjMe, Conversation pobjConversation, XElement pobjFrame, Message pobjMessage)
        {
            XElement lobjTag = pobjFrame.Element("mstag");
            if (lobjTag == null)
                pobjFrame.AddFirst(lobjTag = new XElement("mstag"));
            pobjFrame.SetAttributeValue("from", pobjMe.id);
            lobjTag.SetAttributeValue("jid", null);
            lobjTag.SetAttributeValue("userName", Uri.EscapeDataString(pobjMe.name));
            lobjTag.SetAttributeValue("msgID", pobjMessage == null ? null : pobjMessage.created_at);
            lobjTag.SetAttributeValue("convName", pobjConversation.group ? pobjConversation.name : null);
            PushTo(pobjConversation.members.Where(m => m != pobjMe.id), pobjFrame.ToString(SaveOptions.DisableFormatting));
        }

        /// <summary>The stanza a client sends for a message, for one kept without the push (a new conversation's first message).</summary>
        private void PushChat(User pobjMe, Conversation pobjConversation, Message pobjMessage)
        {
            PushChat(pobjMe, pobjConversation, new XElement("message", new XAttribute("to", pobjConversation.id), new XAttribute("type", pobjConversation.group ? "groupchat" : "chat"),
                new XAttribute("id", pobjMessage.created_at), new XElement("body", pobjMessage.message)), pobjMessage);
        }

        /// <summary>Hands the user's kept presence to every other subscribed connection.</summary>
        private void PushPresence(User pobjUser, PushClient pobjExcept)
        {
            string lstrFrame = new XElement("presence", new XAttribute("from", pobjUser.id),
                new XElement("mstag", new XAttribute("userName", pobjUser.name), new XAttribute("platform", pobjUser.push_platform), new XAttribute("userImage", pobjUser.push_image)),
                new XElement("show", pobjUser.presence_show), new XElement("status", pobjUser.presence_status), new XElement("custom-status", pobjUser.presence_custom)).ToString(SaveOptions.DisableFormatting);
            foreach (PushClient lobjClient in mlstPushClients.Where(c => c != pobjExcept && PushUser(c) != null).ToList())
                PushTo(lobjClient, lstrFrame);
        }

        /// <summary>A session of the user started or ended: the first one makes the user Online, the end of the last one Offline, and the others hear of it.</summary>
        private void SessionChanged(User pobjUser, bool pblnStarted)
        {
            if (mdicSessions.Values.Count(id => id == pobjUser.id) != (pblnStarted ? 1 : 0))
                return;
            pobjUser.presence_show = pblnStarted ? "3" : "2";
            pobjUser.presence_status = pblnStarted ? "Online" : "Offline";
            PushPresence(pobjUser, null);
        }

        /// <summary>The reader read the conversation's history: members waiting for it to be read get the receipt for all their messages (no message id).</summary>
        private void PushHistoryRead(User pobjReader, Conversation pobjConversation)
        {
            if (Unread(pobjConversation, pobjReader) > 0)
                PushTo(pobjConversation.members.Where(m => m != pobjReader.id), AckFrame(string.Empty, pobjConversation.id));
        }

        private static string AckFrame(string pstrID, string pstrConversationID)
        {
            return new XElement("ackMessage", new XAttribute("id", pstrID ?? string.Empty), new XAttribute("conversation_id", pstrConversationID)).ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>Pushes the notifications made since the count given to their users, as the reminder popup reads them (JSON, HTML- and URL-escaped, in Base64); the note is the text decoded as the notification lists decode it.</summary>
        private void PushNotifications(int pintFrom)
        {
            foreach (Notification lobjNotification in mlstNotifications.Skip(pintFrom).ToList())
            {
                string lstrReminder = new JObject { ["reminder_id"] = lobjNotification.id, ["actual_source"] = lobjNotification.reminder_source, ["source_text"] = lobjNotification.context,
                    ["short_note"] = WebUtility.HtmlDecode(lobjNotification.text), ["link"] = string.Empty, ["color"] = "DarkGray" }.ToString(Newtonsoft.Json.Formatting.None);
                PushTo(new[] { lobjNotification.user_id }, new XElement("reminder", new XAttribute("body",
                    Convert.ToBase64String(Encoding.UTF8.GetBytes(Uri.EscapeDataString(SecurityElement.Escape(lstrReminder)))))).ToString(SaveOptions.DisableFormatting));
            }
        }

        /// <summary>Sends a frame to every live subscribed connection of the users given.</summary>
        private void PushTo(IEnumerable<string> pobjUserIDs, string pstrFrame)
        {
            List<string> llstUserIDs = pobjUserIDs.ToList();
            foreach (PushClient lobjClient in mlstPushClients.Where(c => PushUser(c) != null && llstUserIDs.Contains(c.user.id)).ToList())
                PushTo(lobjClient, pstrFrame);
        }

        private static void PushTo(PushClient pobjClient, string pstrFrame)
        {
            byte[] lbytFrame = Encoding.UTF8.GetBytes(pstrFrame + "\0");
            try
            {
                pobjClient.stream.Write(lbytFrame, 0, lbytFrame.Length);
            }
            catch (Exception)
            {
                // the client went away; its reader removes it
            }
        }
        #endregion
    }
}
