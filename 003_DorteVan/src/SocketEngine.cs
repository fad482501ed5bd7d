/*
 * Delivers strings through PipeClient to a sync process and to a plugin. Undelivered items wait in
 * the static queues Constants.FenroDorSync_Events and Constants.FenroDorPlugin_Events. A failed
 * delivery enqueues the item. A successful one dequeues one waiting item and sends it again
 * through the same method, so a queue drains recursively until it is empty or a delivery fails.
 */
using SeldaTra;
using System.Collections.Generic;

namespace DorteVan
{
    public partial class SocketEngine
    {
        /// <summary>
        /// Sends the specified data.
        /// </summary>
        /// <param name="data">The data.</param>
        public static void Send(string data)
        {
            try
            {
                // When the sync process isn't running, no delivery is attempted and the data goes
                // straight into the queue.
                if (Helper.IsFenroDorSyncRunning())
                {
                    bool isDelivered = PipeClient.SendMessageToSync(data);

                    if (isDelivered == false)
                    {
                        Constants.FenroDorSync_Events.Enqueue(data);
                    }
                    else
                    {
                        CheckPreviousEvent(Constants.FenroDorSync_Events);
                    }
                }
                else
                {
                    Constants.FenroDorSync_Events.Enqueue(data);
                }
            }
            catch (System.Exception ex) { Helper.WriteToLogFile("SocketEngine Send ex=" + ex.Message, LoggingLevel.Error, null, true); }
        }

        /// <summary>
        /// Checks the previous event.
        /// </summary>
        /// <param name="queue">The queue.</param>
        private static void CheckPreviousEvent(Queue<string> queue)
        {
            try
            {
                if (queue.Count > 0)
                {
                    // Example with the queue [A, B]: once Send(C) succeeds, A is sent next. If A
                    // succeeds, B follows and the queue ends empty. If A fails, it is re-queued
                    // behind B, giving [B, A].
                    string data = queue.Dequeue();
                    SocketEngine.Send(data);
                }
            }
            catch (System.Exception ex) { Helper.WriteToLogFile("SocketEngine CheckPreviousEvent ex=" + ex.Message, LoggingLevel.Error, null, true); }
        }

        /// <summary>
        /// Sends the message to plugin.
        /// </summary>
        /// <param name="data">The data.</param>
        public static bool SendMessageToPlugin(string data)
        {
            try
            {
                // The return value reports only whether this item was delivered, not the replays
                // that follow. An exception returns false.
                bool isDelivered = PipeClient.SendMessageToPlugin(data);

                if (isDelivered == false)
                {
                    Constants.FenroDorPlugin_Events.Enqueue(data);
                }
                else
                {
                    CheckPreviousEvent_Plugin(Constants.FenroDorPlugin_Events);
                }

                return isDelivered;
            }
            catch (System.Exception ex) { Helper.WriteToLogFile("SocketEngine SendMessageToPlugin ex=" + ex.Message, LoggingLevel.Error, null, true); }

            return false;
        }

        /// <summary>
        /// Checks the previous event_ plugin.
        /// </summary>
        /// <param name="queue">The queue.</param>
        private static void CheckPreviousEvent_Plugin(Queue<string> queue)
        {
            try
            {
                if (queue.Count > 0)
                {
                    string data = queue.Dequeue();
                    SocketEngine.SendMessageToPlugin(data);
                }
            }
            catch (System.Exception ex) { Helper.WriteToLogFile("SocketEngine CheckPreviousEvent_Plugin ex=" + ex.Message, LoggingLevel.Error, null, true); }
        }
    }
}
