/*
 * Declares the delegate types nested in the ChatScreen user control; each fixes a method signature
 * that a matching method can be wrapped in and invoked through, and no state or behavior lives
 * here.
 */
using Hardcodet.Wpf.TaskbarNotification;
using FenroDorCommons;
using DorteVan.Data;
using SeldaTra;
using System;
using System.ComponentModel;
using System.Media;
using System.Net.Cache;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Threading;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for ChatScreen.xaml
    /// </summary>
    public partial class ChatScreen : UserControl, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Takes a single string, the conversation ID, while the next delegate takes no arguments.
        /// </summary>
        private delegate void DoWorkTwoArgDelegate(string conversationID);
        private delegate void DoWorkOneArgDelegate();
        private delegate void DoWorkOneArgDelegateForAcknowledgementReport(object sender);
        private delegate void DoWorkTwoArgUpdateDelegate(bool psuccess, string pstrUSERIDs);
        private delegate void DoWorkDelegate(string result);
        /// <summary>
        /// The control parameter is typed Object, so any instance fits and the target method must
        /// cast it.
        /// </summary>
        private delegate void DoWorkDelegateForAcknowledgementReport(string result, Object ucChatSendMessageControl);
        private delegate void DoWorkDelegateforAcknowledgedData(string msgID, string initials, UC_ChatReceiveMessageControl ucReceiveControl);
        private delegate void DoWorkDelDelegate(string msgID, UC_ChatSendMessageControl SendControl, MessageData msgdata);
        /// <summary>
        /// Differs from the delegate above only in taking a receive control instead of a send
        /// control.
        /// </summary>
        private delegate void DoWorkDelDelegateReceive(string msgID, UC_ChatReceiveMessageControl SendControl, MessageData msgdata);
        /// <summary>
        /// Public, so code outside ChatScreen can also create instances of it.
        /// </summary>
        public delegate void AutoDestructiveStripStrip(bool Show);
        private delegate void DoWorkDownLoadImage(FileUploadInfo info);
        private delegate void UpdaterDelegate();
        public delegate void UpdateNotificationUIDelegate();
    }
}
