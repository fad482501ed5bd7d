using DorteVan.Data;
using SeldaTra;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;

namespace DorteVan
{
    /// <summary>
    /// Hyper real-time chat: every edit of the message box queued by ChatTextBox_TextChanged is
    /// sent as a typing notice that carries the change (offset, removed length, added text and a
    /// revision), so the other person sees the text while it is typed.
    /// </summary>
    public class HyperRealTime
    {
        private ChatScreen chatScreen;

        public HyperRealTime(ChatScreen chatScreen)
        {
            this.chatScreen = chatScreen;
        }

        /// <summary>
        /// Runs on the background worker until the queue is empty. Each entry holds the
        /// TextChangedEventArgs, the box text after the change and the conversation.
        /// </summary>
        internal void DoWork(object sender, DoWorkEventArgs e)
        {
            while (true)
            {
                List<object> item;
                lock (chatScreen.hyperRealtimeQueue)
                {
                    if (chatScreen.hyperRealtimeQueue.Count == 0)
                        return;
                    item = chatScreen.hyperRealtimeQueue.Dequeue();
                }
                try
                {
                    TextChangedEventArgs args = item[0] as TextChangedEventArgs;
                    string text = item[1] as string ?? string.Empty;
                    ConversationData conversation = item[2] as ConversationData;
                    if (args == null || conversation == null)
                        continue;
                    foreach (TextChange change in args.Changes)
                    {
                        MessageData message = null;
                        chatScreen.Dispatcher.Invoke(new Action(() => { message = chatScreen.CreateChatMessage(false, false, ""); }));
                        if (message == null)
                            return;
                        message.body = string.Empty;
                        message.to = conversation.id;
                        message.hyper_action = change.RemovedLength == 0 ? "insert" : change.AddedLength == 0 ? "delete" : "replace";
                        message.hyper_changeSet = change.AddedLength > 0 && change.Offset + change.AddedLength <= text.Length ? text.Substring(change.Offset, change.AddedLength) : string.Empty;
                        message.hyper_from_offset = change.Offset;
                        message.hyper_to_offset = change.Offset + change.AddedLength;
                        message.hyper_delete_offset = change.RemovedLength;
                        message.hyper_revision = ++chatScreen.revisionCount;
                        string request = PulseRequestEncoder.CreateComposeMessageRequest(message);
                        if (request != null)
                        {
                            ChatEngine.SendChatMessage(request);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("HyperRealTime DoWork " + ex.Message, LoggingLevel.Error);
                }
            }
        }
    }
}
