/*
 * Uploads chat files on a BackgroundWorker and keeps the shared state on ChatScreen. The progress
 * bar's Maximum counts files times 100, IsuploadisinProcess marks a running upload, uploadQueue
 * holds the waiting files, currentqinfo holds the active one and uploadworker holds its worker.
 * UploadChatFile is the entry point. UploadFile sends progress to
 * chatScreen.worker_ProgressChanged, and on completion either marks the message failed or records
 * which message an attachment belongs to.
 */
using DorteVan.Data;
using SeldaTra;
using System;
using System.ComponentModel;
using System.Data;
using System.Windows;

namespace DorteVan
{
    /// <summary>
    /// Uploads the files sent in a chat, one at a time: the first starts at once, the others wait
    /// in uploadQueue until worker_ProgressChanged reaches 100 percent for the one before.
    /// </summary>
    public class UploadChatFile_Media
    {
        private ChatScreen chatScreen;

        public UploadChatFile_Media(ChatScreen chatScreen)
        {
            this.chatScreen = chatScreen;
        }

        internal void UploadChatFile(FileUploadInfo info, string body)
        {
            // Each file adds 100 to the total bar, which worker_ProgressChanged fills.
            if (chatScreen.totalFilesProgressBar.Maximum == 0)
            {
                // A Maximum of 0 means no file of the current batch has been counted yet, so the
                // batch start time is recorded here.
                chatScreen.fileDownloadStartTime = DateTime.Now;
            }
            // With a third file, Maximum becomes 300 and the text shows 3 files.
            chatScreen.totalFilesProgressBar.Maximum += 100;
            chatScreen.ProgressBarGrid.Visibility = Visibility.Visible;
            chatScreen.UploadFileCountBlock.Text = string.Format("Uploading {0} file(s) ", chatScreen.totalFilesProgressBar.Maximum / 100);
            if (chatScreen.IsuploadisinProcess)
            {
                chatScreen.uploadQueue.Enqueue(info);
            }
            else
            {
                chatScreen.currentqinfo = info;
                UploadFile(info, body);
            }
        }

        internal void UploadFile(FileUploadInfo info, string body)
        {
            // This is set before the worker starts, so files added meanwhile go to the queue.
            chatScreen.IsuploadisinProcess = true;
            chatScreen.isUploadCancel = false;
            // When SendMessageControl is not this control type, the ack values are sent empty and
            // the completion handler returns without updating anything.
            UC_ChatSendMessageControl control = info.SendMessageControl as UC_ChatSendMessageControl;
            MessageData sent = control == null ? null : control.Sentmessage;
            // The site URL is read on the UI thread before the worker runs.
            string site = chatScreen.MainFrameControl.CurrentSite.URL;
            BackgroundWorker worker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
            chatScreen.uploadworker = worker;
            worker.ProgressChanged += chatScreen.worker_ProgressChanged;
            worker.DoWork += (s, e) =>
            {
                BackgroundWorker self = worker;
                FenroDorJsonConnector connector = new FenroDorJsonConnector(site);
                string result = connector.UploadFile(info.FilePath, info.ConversationID, info.UserID, info.UserName, ref self,
                    sent == null ? string.Empty : sent.is_ack_required ?? string.Empty, sent == null ? string.Empty : sent.ack_type ?? string.Empty, body);
                e.Result = connector.GetDataSetFromJSON(result);
            };
            worker.RunWorkerCompleted += (s, e) =>
            {
                // The handler is detached so the finished worker no longer reports into
                // ChatScreen.
                worker.ProgressChanged -= chatScreen.worker_ProgressChanged;
                DataSet ds = e.Error == null ? e.Result as DataSet : null;
                if (e.Error != null)
                {
                    Helper.WriteToLogFile("UploadChatFile_Media UploadFile " + e.Error.Message, LoggingLevel.Error);
                }
                if (control == null)
                {
                    return;
                }
                // An "error" table in the reply, or no data set at all, marks the message as
                // failed.
                if (ds == null || ds.Tables["error"] != null)
                {
                    control.ShowMessageFailed();
                    return;
                }
                // A video is converted on the server later; its notice finds this message by the
                // attachment id.
                DataTable attachment = ds.Tables["attachment"];
                if (attachment != null && attachment.Columns.Contains("id") && attachment.Rows.Count > 0 && sent != null && sent.id != null)
                {
                    // The indexer overwrites any earlier entry for the same attachment id.
                    chatScreen.sentAttachmentMessages[attachment.Rows[0]["id"].ToString()] = sent.id;
                }
            };
            worker.RunWorkerAsync();
        }
    }
}
