/*
 * Receives socket push notifications, turns them into DataSets and routes each one to a UI
 * handler. A notification that starts with a heartbeat tag starts a check of the selected tab. A
 * session-invalid notification clears the session and starts a connectivity retry loop that ends
 * by raising SocketInvalidSessionid. Any other text is added to a shared buffer until a piece ends
 * in a NUL character. The buffer is then parsed as XML, and CheckMessageType runs on the scheduler
 * captured by Initialize. It picks a handler from the table names in the parsed DataSet.
 */
#region NameSpaces

using System;
using System.Xml;
using System.Data;
using System.IO;
using System.Threading.Tasks;
using System.Threading;
using SeldaTra;

#endregion

namespace DorteVan.PushHandling
{
    public class MainPushHandler
    {
        #region Members

        /// <summary>
        /// Owning main window. Each sub-handler is given it, and reminders, server actions, tab
        /// refreshes and inbox or chat updates all go through it.
        /// </summary>
        private MainFrame MainFrameControl;

        /// <summary>
        /// Holds notification pieces across calls until one ends in a NUL character. It starts
        /// null, and appending a string to null in C# gives just that string.
        /// </summary>
        private string sMessage = null;

        /// <summary>
        /// Within this class it is used only by the two pass-through methods at the end.
        /// </summary>
        private DorteVan.PushHandler.Push_FeedMessage push_FeedMessage = null;

        private DorteVan.PushHandler.Push_IQ push_IQ = null;

        private DorteVan.PushHandler.Push_Presence push_Presence = null;

        /// <summary>
        /// Reset to zero together with internetErrorCount when PushEngine_SocketStatus reports a
        /// connected socket.
        /// </summary>
        int InvalisSessionErrorCount = 0;

        /// <summary>
        /// Counts consecutive failed connectivity checks in MSSub_01Handling. It is reset by a
        /// session-invalid push, by a successful check and by a connected socket status.
        /// </summary>
        int internetErrorCount = 0;

        #endregion

        /// <summary>
        /// All three sub-handlers share the same main frame. Initialize captures the static
        /// scheduler only the first time any instance is built.
        /// </summary>
        public MainPushHandler(MainFrame MainFrameControl)
        {
            this.MainFrameControl = MainFrameControl;
            push_FeedMessage = new DorteVan.PushHandler.Push_FeedMessage(MainFrameControl);
            push_IQ = new DorteVan.PushHandler.Push_IQ(MainFrameControl);
            push_Presence = new DorteVan.PushHandler.Push_Presence(MainFrameControl);

            Initialize();
        }
        /// <summary>
        /// Captured once, from the synchronization context of the thread that first runs
        /// Initialize. Parsed messages are handed to CheckMessageType on this scheduler.
        /// </summary>
        public static TaskScheduler Current { get; private set; }

        public delegate void SocketEmptySeesionIDEventHandler(string sessionId);
        /// <summary>
        /// Static, so handlers attached here hear every instance. MSSub_01Handling always raises it
        /// with an empty string.
        /// </summary>
        public static event SocketEmptySeesionIDEventHandler SocketInvalidSessionid;
        /// <summary>
        /// Does nothing once Current is set, so repeated construction keeps the first scheduler.
        /// </summary>
        public static void Initialize()
        {
            if (Current != null)
                return;
            // TaskScheduler.FromCurrentSynchronizationContext throws when there is no current
            // context. A default SynchronizationContext posts its work to the thread pool, not to
            // a UI thread.
            if (SynchronizationContext.Current == null)
                SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
            Current = TaskScheduler.FromCurrentSynchronizationContext();
        }
        /// <summary>
        /// Heartbeat and session-invalid messages are handled at once and never buffered. All other
        /// text goes into sMessage. Exceptions are logged and not rethrown, so the socket caller
        /// never sees them.
        /// </summary>
        internal void PushMessage(SocketNotificationEventArgs updateInformation, PushData pushData)
        {
            DataSet ds;
            XmlTextReader reader;
            try
            {
                // IndexOf returning 0 means the notification starts with the tag. The tab check
                // runs on MainFrame.Current, not on this class's scheduler.
                if (updateInformation.NotificationMessage.IndexOf("<heartbeat") == 0)
                {
                    Task.Factory.StartNew(() => { CheckErroOnTab(); }, CancellationToken.None, TaskCreationOptions.None, MainFrame.Current);
                    return;
                }
                // Either of the two session-invalid prefixes at position 0 counts. The return
                // after handling keeps the text out of the buffer.
                if (updateInformation.NotificationMessage.IndexOf(Constants.SOCKET_MSSUB001_PUSH) == 0 ||
                    updateInformation.NotificationMessage.IndexOf(Constants.SOCKET_MSSUB001_PUSH_TYPE2) == 0)
                {
                    Helper.WriteToLogFile("************ MSSub_01Handling MSSUB001_PUSH " + updateInformation.NotificationMessage, LoggingLevel.Error);

                    // Comes before MSSub_01Handling, whose first step returns early when
                    // SocketEngineStatus.GetStatus() is true.
                    SocketEngineStatus.SetStatus(false, false);
                    Constants.COOKIE = string.Empty;
                    Constants.SESSION_ID = string.Empty;
                    // Zeroed so the retry loop started on the next line gets its full 12 retries.
                    internetErrorCount = 0;
                    MSSub_01Handling();

                    SeldaTra.GoogleAnalyticsLogger.LogEvent("Connectivity", "Connectivity Fail", "On Invalid session");

                    return;
                }

                // For example, "<iq>...</" followed by "iq>\0" is buffered on the first call and
                // parsed as one document on the second call.
                sMessage += updateInformation.NotificationMessage;
                if (sMessage != null && sMessage != string.Empty && sMessage.EndsWith("\0"))
                {
                    ds = new DataSet();
                    try
                    {
                        reader = new XmlTextReader(new StringReader(sMessage.Trim()));
                        // With a null resolver the reader does not fetch external resources such
                        // as DTDs named by the message.
                        reader.XmlResolver = null;
                        // Moves the reader to the first node before DataSet.ReadXml infers tables
                        // from the XML.
                        reader.Read();
                        ds.ReadXml(reader, XmlReadMode.Auto);

                        // The task gets this DataSet through the lambda, so clearing sMessage
                        // right after does not affect it.
                        if (ds != null)
                            Task.Factory.StartNew(() => { CheckMessageType(ds, pushData); }, CancellationToken.None, TaskCreationOptions.None, Current);
                    }
                    catch (Exception ex)
                    {
                        sMessage = null;
                        Helper.WriteToLogFile("MainPushHandler.cs CheckMessageType Ex_= " + ex.Message, LoggingLevel.Error);
                    }
                    // The buffer is emptied after a success or a failure, so a broken message does
                    // not spoil the ones after it.
                    sMessage = null;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MainPushHandler.cs PushMessage Ex_= " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Only a true status does anything: both error counters go back to zero. A false status is
        /// ignored.
        /// </summary>
        internal void PushEngine_SocketStatus(bool status)
        {
            try
            {
                if (status)
                {
                    InvalisSessionErrorCount = 0;
                    internetErrorCount = 0;
                    Helper.WriteToLogFile("PushEngine_SocketStatus Inside InvalisSessionErrorCount = 0  internetErrorCount = 0", LoggingLevel.Info);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MainPushHandler PushEngine_SocketStatus : " + ex.ToString() + "::" + ex.StackTrace, LoggingLevel.Error, null, true);
            }            
        }
 
        /// <summary>
        /// Retry loop after a session-invalid push. It returns early if the socket engine already
        /// reports connected. A failed check against the current site's URL schedules another try 5
        /// seconds later, until more than 12 checks have failed in a row. A successful check raises
        /// SocketInvalidSessionid at once.
        /// </summary>
        private void MSSub_01Handling()
        {
            try
            {
                if (SocketEngineStatus.GetStatus())
                {
                    return;
                }

                if (!Helper.CheckConnection(this.MainFrameControl.CurrentSite.URL))
                {
                    internetErrorCount++;
                    // For example, checks 1 to 12 fail and each schedules a retry, about 60
                    // seconds in all. The 13th failure takes the count to 13, so the event is
                    // raised and no further retry is scheduled.
                    if (internetErrorCount > 12)
                    {
                        Helper.WriteToLogFile("***********MainPushHandler Inside MSSub_01Handling EinternetErrorCount > 12 Going",LoggingLevel.Error);
                        if (SocketInvalidSessionid != null)
                        {
                            SocketInvalidSessionid(string.Empty);
                        }
                    }
                    else
                    {
                        Helper.WriteToLogFile("***********MainPushHandler Inside MSSub_01Handling No Internetr internetErrorCount Wait 5 Seocds = " + internetErrorCount, LoggingLevel.Error);
                        // The continuation runs on the thread pool. The retried call catches and
                        // logs its own exceptions, so the continuation task does not fault from
                        // them.
                        Task.Delay(5000).ContinueWith(t => { MSSub_01Handling(); });
                    }
                }
                else
                {
                    // Subscribers get the same empty-string event whether the connection came back
                    // or the retries ran out.
                    internetErrorCount = 0;
                    Helper.WriteToLogFile("MainPushHandler Inside MSSub_01Handling Internet Available = ", LoggingLevel.Error);
                    if (SocketInvalidSessionid != null)
                    {
                        SocketInvalidSessionid(string.Empty);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MainPushHandler.cs MSSub_01Handling Ex_= " + ex.Message, LoggingLevel.Error);
            }  
        }

        /// <summary>
        /// The first matching table name wins, so a DataSet holding both "iq" and "presence" goes
        /// only to push_IQ. "mark-as-read" also needs a non-null InboxControl, or the checks go on
        /// to the later names. A DataSet that matches no name is dropped without logging.
        /// </summary>
        private void CheckMessageType(DataSet ds, PushData pushData)
        {
            try
            {
                if (ds != null && ds.Tables.Contains("iq"))
                {
                    push_IQ.CheckMessage(ds, pushData);
                }
                else if (ds.Tables.Contains("reminder"))
                {
                    MainFrameControl.ShowReminder(ds);
                }
                else if (ds != null && ds.Tables.Contains("presence"))
                {
                    push_Presence.CheckMessage(ds, pushData);
                }
                else if (ds != null && ds.Tables.Contains("mark-as-read") && MainFrameControl != null && MainFrameControl.InboxControl != null)
                {
                    MarkAsRead(ds);
                }
                else if (ds != null && ds.Tables.Contains("mark-msg-as-acked") )
                {
                    MarkAsAcked(ds);
                }
                else if (ds.Tables.Contains("serverAction"))
                {
                    ServerAction(ds); 
                } 
                else if (ds.Tables.Contains("integration"))
                {
                    Integrations(ds);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MainPushHandler.cs CheckMessageType Ex_= " + ex.Message, LoggingLevel.Error);
            }
        }

        private void Integrations(DataSet ds) 
        {
            try
            {
                // Both columns must exist in the first row. A missing column or an empty table
                // throws, and the catch below logs it.
                string msgtype = ds.Tables["integration"].Rows[0]["msgType"].ToString();
                string msgSubtype = ds.Tables["integration"].Rows[0]["msgSubType"].ToString();
                // ToUpper makes the comparison ignore case.
                if ((msgtype).ToUpper() == "TWILIO" && (msgSubtype).ToUpper() == "IVC")
                {
                }
                else if ((msgtype).ToUpper() == "TWILIO" && (msgSubtype).ToUpper() == "VCI")
                {
                }

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MainPushHandler.cs CheckMessageType Ex_= " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Each of the four fields is optional: a missing column leaves an empty string. For
        /// example, a row with only "type" and "action" passes empty interval and message strings
        /// to processServerAction.
        /// </summary>
        private void ServerAction(DataSet ds)
        {
            try
            {
                string type = string.Empty;

                if (ds.Tables["serverAction"].Columns.Contains("type"))
                {
                    // A column present with no rows throws here, so processServerAction is not
                    // called. The exception is logged.
                    type = ds.Tables["serverAction"].Rows[0]["type"].ToString();
                }
                string action = string.Empty;

                if (ds.Tables["serverAction"].Columns.Contains("action"))
                {
                    action = ds.Tables["serverAction"].Rows[0]["action"].ToString();
                }
                string interval = string.Empty;

                if (ds.Tables["serverAction"].Columns.Contains("interval"))
                {
                    interval = ds.Tables["serverAction"].Rows[0]["interval"].ToString();
                }

                string message = string.Empty;

                if (ds.Tables["serverAction"].Columns.Contains("message"))
                {
                    message = ds.Tables["serverAction"].Rows[0]["message"].ToString();
                }

                MainFrameControl.processServerAction(type, action, interval, message);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MainPushHandler---ServerAction Ex_::" + ex.ToString(), LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Passes the whole first row of the table to the chat screen. It does nothing if the main
        /// frame or chat screen is null.
        /// </summary>
        private void MarkAsAcked(DataSet ds)
        {
            try
            {
               if (MainFrameControl != null && MainFrameControl.tabchatscreen != null)
                {
                    MainFrameControl.tabchatscreen.SetAckedMsgCount(ds.Tables["mark-msg-as-acked"].Rows[0]);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MainPushHandler---MarkAsAcked Ex_::" + ex.ToString(), LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// CheckMessageType has already checked that InboxControl is non-null. Here "count" and
        /// "to" are required columns and are passed on as unparsed strings.
        /// </summary>
        private void MarkAsRead(DataSet ds)
        {
            try
            { 

                string count = ds.Tables["mark-as-read"].Rows[0]["count"].ToString();
                string to = ds.Tables["mark-as-read"].Rows[0]["to"].ToString();


                // The argument order is recipient first, then count.
                MainFrameControl.InboxControl.MarkAsReadMessage(to, count);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MainPushHandler---MarkAsRead Ex_::" + ex.ToString(), LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Uses the same NUL-terminated buffering as PushMessage and shares sMessage with it.
        /// Returns null while the text is incomplete or when parsing fails.
        /// </summary>
        private DataSet ParseMessageToDataTabel(string message)
        {
            DataSet ds;
            XmlTextReader reader;
            try
            {
                sMessage += message;
                if (sMessage != null && sMessage != string.Empty && sMessage.EndsWith("\0"))
                {
                    ds = new DataSet();
                    try
                    {
                        reader = new XmlTextReader(new StringReader(sMessage.Trim()));
                        reader.XmlResolver = null;
                        reader.Read();
                        ds.ReadXml(reader, XmlReadMode.Auto);
                        return ds;
                    }
                    catch (Exception ex)
                    {
                        sMessage = null;
                        Helper.WriteToLogFile("MainPushHandler.cs CheckMessageType Ex_= " + ex.Message, LoggingLevel.Error);
                    }
                    sMessage = null;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MainPushHandler.cs CheckMessageType Ex_= " + ex.Message, LoggingLevel.Error);
            }
            return null;
        }
        /// <summary>
        /// Runs on each heartbeat. If the network is available and the selected tab is showing its
        /// error or empty panel, that tab's reload is started.
        /// </summary>
        private void CheckErroOnTab()
        {
            try
            {
                Helper.WriteToLogFile("Inside CheckErroOnTab:: = " + MainFrameControl.selectedTab, LoggingLevel.Info);
                // selectedTab is an int, so each case casts the Selectedtab enum value to compare.
                switch (MainFrameControl.selectedTab)
                {
                    case (int)MainFrame.Selectedtab.Inbox:
                        if (MainFrameControl.isNetworkAvailable && MainFrameControl.InboxControl != null && MainFrameControl.InboxControl.GridError.Visibility == System.Windows.Visibility.Visible)
                        {
                            MainFrameControl.InboxControl.inboxHelper._isSendRequest = false;
                            MainFrameControl.SilentRefreshChatInbox();
                            Helper.WriteToLogFile("Inside CheckErroOnTab Inbox = ", LoggingLevel.Info);
                        }
                        break;

                    case (int)MainFrame.Selectedtab.Chat:
                        if (MainFrameControl.isNetworkAvailable && MainFrameControl.chatColleaguesListControl != null && MainFrameControl.emptyColleaguesPanel.Visibility == System.Windows.Visibility.Visible)
                        {
                            Helper.WriteToLogFile("calling colleaguelist imgRefresh_MouseLeftButtonUp---2", LoggingLevel.Error);
                            // Calls the refresh icon's mouse handler directly, with a null sender
                            // and null event args, as if the user had clicked it.
                            MainFrameControl.chatAddMenuBar.imgRefresh_MouseLeftButtonUp(null, null);
                            Helper.WriteToLogFile("Inside CheckErroOnTab Chat = ", LoggingLevel.Info);
                        }
                        break;

                    case (int)MainFrame.Selectedtab.Update:
                        if (MainFrameControl.isNetworkAvailable && MainFrameControl.NotificationControl != null && MainFrameControl.emptyNotificationPanel.Visibility == System.Windows.Visibility.Visible)
                        {
                            // Passes the control's own lastFeed_updated_at back to it, along with
                            // an empty string and 0.
                            MainFrameControl.NotificationControl.ShowMangoNotificationFeedTab(string.Empty, 0, MainFrameControl.NotificationControl.lastFeed_updated_at);
                            Helper.WriteToLogFile("Inside CheckErroOnTab Update = ", LoggingLevel.Info);
                        }
                        break;

                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MainPushHandler CheckErroOnTab : " + ex.ToString() + "::" + ex.StackTrace, LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Forwards to the feed-message handler, and does nothing if it is null.
        /// </summary>
        internal void SetQNotificationvalue(bool valuse)
        {
            if (push_FeedMessage != null)
                push_FeedMessage.SetQNotificationvalue(valuse);
        }

        /// <summary>
        /// Forwards to the feed-message handler, and does nothing if it is null.
        /// </summary>
        internal void ClosenotificatioPopup()
        {
            if (push_FeedMessage != null)
                push_FeedMessage.ClosenotificatioPopup();
        }
    }
}
