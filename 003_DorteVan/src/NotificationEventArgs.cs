using DorteVan.Data;
using System;

namespace DorteVan
{
    /// <summary>
    /// One text message from the push socket or a pipe. Both names read the same value.
    /// </summary>
    public class SocketNotificationEventArgs : EventArgs
    {
        public string notificationMessage;

        public string NotificationMessage
        {
            get { return notificationMessage; }
            set { notificationMessage = value; }
        }
    }

    public class MessageNotificationEventArgs : EventArgs
    {
        public MessageData message;
    }

    public class AckNotificationEventArgs : EventArgs
    {
        public AckData ack;
    }

    public class PresenceNotificationEventArgs : EventArgs
    {
        public PresenceData presence;
    }
}
