/*
 * Routes raw socket notifications to UI subscribers and passes outgoing text to the socket engine.
 * StartEngine attaches SocketEngine_socketRecieveEvent to the singleton's SocketRecievedEvent, and
 * StopEngine detaches it. Between those calls, each received string is classified by its leading
 * XML tag, decoded by one of the Pulse decoders and raised through the matching static event. The
 * static events are the only state kept here, so subscribers stay attached across Start/Stop
 * cycles until they remove themselves. Every add accessor removes the handler before adding it, so
 * a given delegate is registered at most once.
 */
using System;
using SeldaTra;
using System.Windows.Forms;
using DorteVan.Data;
using DorteVan.Manager;

namespace DorteVan
{
    /// <summary>
    /// This is the central part of the engine to exchange messages between the UI and Communication Layer
    /// </summary>
    public static class ChatEngine
    {
        public delegate void NotifyMessageSendEvent(object sender, MessageNotificationEventArgs updateInformation);
        static event NotifyMessageSendEvent _messageSendEvent;
        public static event NotifyMessageSendEvent MessageSentEvent
        {
            add
            {
                _messageSendEvent -= value;
                _messageSendEvent += value;
            }
            remove { _messageSendEvent -= value; }
        }

        public delegate void NotifyMessageRecieveEvent(object sender, MessageNotificationEventArgs updateInformation);
        /// <summary>
        /// Raised for chat messages, filtered IQ system messages and data messages alike, so
        /// subscribers must check which MessageData fields are set.
        /// </summary>
        static event NotifyMessageRecieveEvent _messageRecieveEvent;
        public static event NotifyMessageRecieveEvent MessageRecieveEvent
        {
            add
            {
                _messageRecieveEvent -= value;
                _messageRecieveEvent += value;
            }
            remove { _messageRecieveEvent -= value; }
        }

        public delegate void NotifyPresenceRecieveEvent(object sender, PresenceNotificationEventArgs updateInformation);
        /// <summary>
        /// Raised only for presence notifications whose decoded status is non-empty.
        /// </summary>
        static event NotifyPresenceRecieveEvent _presenceRecieveEvent;
        public static event NotifyPresenceRecieveEvent PresenceRecieveEvent
        {
            add
            {
                _presenceRecieveEvent -= value;
                _presenceRecieveEvent += value;
            }
            remove { _presenceRecieveEvent -= value; }
        }

        public delegate void NotifyAckRecieveEvent(object sender, AckNotificationEventArgs updateInformation);
        /// <summary>
        /// Raised only for acks that decode with a non-empty conversation_id.
        /// </summary>
        static event NotifyAckRecieveEvent _ackRecieveEvent;
        public static event NotifyAckRecieveEvent AckRecieveEvent
        {
            add
            {
                _ackRecieveEvent -= value;
                _ackRecieveEvent += value;
            }
            remove { _ackRecieveEvent -= value; }
        }

        /// <summary>
        /// Resolved through SocketEngine.GetInstance on every access instead of being cached, so
        /// each use sees whatever instance that method returns at that moment.
        /// </summary>
        static private SocketEngine MySocketEngine
        {
            get { return SocketEngine.GetInstance(); }
        }

        public static void StartEngine()
        {
            try
            {
                Helper.WriteToLogFile("Inside ChatEngine StartEngine---: " + MySocketEngine, LoggingLevel.Information);
                if (MySocketEngine != null)
                {
                    // Removing before adding keeps a single attachment even when StartEngine runs
                    // repeatedly. Any exception is only logged and never reaches the caller.
                    MySocketEngine.SocketRecievedEvent -= new NotifySocketRecievedEvent(SocketEngine_socketRecieveEvent);
                    MySocketEngine.SocketRecievedEvent += new NotifySocketRecievedEvent(SocketEngine_socketRecieveEvent);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ChatEngine.cs StartEngine Ex_= " + ex.Message, LoggingLevel.Information);
            }
        }

        public static void StopEngine()
        {
            // Unlike StartEngine, this has no try/catch, so exceptions here propagate to the
            // caller.
            Helper.WriteToLogFile("Inside ChatEngine StopEngine---: " + MySocketEngine, LoggingLevel.Information);
            if (MySocketEngine != null)
            {
                MySocketEngine.SocketRecievedEvent -= new NotifySocketRecievedEvent(SocketEngine_socketRecieveEvent);
            }
        }

        private static void SocketEngine_socketRecieveEvent(object sender, SocketNotificationEventArgs updateInformation)
        {
            // Drops the final character before matching, so "abc;" becomes "abc". The notification
            // must be at least one character long.
            String notificationString = updateInformation.NotificationMessage.Substring(0, updateInformation.NotificationMessage.Length - 1);
            // An index of 1 means the keyword is the element name right after "<". For example,
            // "<presence from=..." gives 1, while a keyword that appears only later in the text
            // gives a larger index and doesn't match.
            if (notificationString.IndexOf("presence") == 1)
            {
                PresenceData presence = PulsePresenceDecoder.DecodePresence(notificationString);
                if (presence.status != string.Empty && _presenceRecieveEvent != null)
                {
                    PresenceNotificationEventArgs args = new PresenceNotificationEventArgs();
                    args.presence = presence;
                    _presenceRecieveEvent(null, args);
                }
            }
            else if (notificationString.IndexOf("ackMessage") == 1)
            {
                AckData ack = PulseAckDecoder.DecodeAck(notificationString);
                if (ack.conversation_id != string.Empty && _ackRecieveEvent != null)
                {
                    AckNotificationEventArgs args = new AckNotificationEventArgs();
                    args.ack = ack;
                    _ackRecieveEvent(null, args);
                }

            }
            else if (notificationString.IndexOf("message") == 1)
            {
                MessageData message = PulseMessageDecoder.DecodeMessage(notificationString);
                // Messages with an empty body still pass when they are chat-state notices
                // (composing, inactive or paused) or carry an error code. With no subscribers the
                // message is dropped.
                if ((message.body != string.Empty || message.isInactive || message.isCompose || message.isPaused || message.error_code != string.Empty) && _messageRecieveEvent != null)
                {
                    MessageNotificationEventArgs args = new MessageNotificationEventArgs();
                    args.message = message;
                    _messageRecieveEvent(null, args);
                }
                
            }
            else if (notificationString.IndexOf("iq") == 1)
            {
                MessageData messageData = PulseMessageDecoder.DecodeIQMessage(notificationString);
                // IQ system messages reach subscribers only when they have a non-empty body and a
                // subType from this fixed list, compared case-sensitively. All other subtypes are
                // dropped.
                if (!string.IsNullOrEmpty(messageData.body) && (messageData.subType == "UFO" || messageData.subType == "COF" || messageData.subType == "ACM" || messageData.subType == "CRN" || messageData.subType == "LEC" || messageData.subType == "RRM" || messageData.subType == "VCC" || messageData.subType == "UUN" || messageData.subType == "HIR" || messageData.subType == "UJH" || messageData.subType == "UMC" || messageData.subType == "UUC" || messageData.subType == "ULH" || messageData.subType == "EIM") && _messageRecieveEvent != null)
                {
                    MessageNotificationEventArgs args = new MessageNotificationEventArgs();
                    args.message = messageData;
                    _messageRecieveEvent(null, args);
                }
            }
            else if (notificationString.IndexOf("<data") == 0)
            {
                // Here the tag must start at index 0. These messages are forwarded with no content
                // check, even when decoding failed and left fields unset.
                MessageData dataMessage = PulseMessageDecoder.DecodeDataMessage(notificationString);
                if (_messageRecieveEvent != null)
                {
                    MessageNotificationEventArgs args = new MessageNotificationEventArgs();
                    args.message = dataMessage;
                    _messageRecieveEvent(null, args);
                }
            }
        }
        /// <summary>
        /// Sends message pulse engine for sending to server
        /// </summary>
        /// <param name="sendMessageText">The text of the pulse message</param>
        public static bool SendChatMessage(string sendMessageText)
        {
            bool retValue = false;
            if (MySocketEngine != null)
            {
                // Returns false when no socket engine instance exists; otherwise returns the
                // result of SendMessage.
                retValue = MySocketEngine.SendMessage(sendMessageText);
            }

            return retValue;
        }
    }
}
