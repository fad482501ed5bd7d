/*
 * Acts on MainFrame's notification state on its behalf. One method empties the queued popup
 * messages and resets their count; the other closes the tray balloon. Both marshal UI work through
 * MainFrame's dispatcher and log exceptions at Debug level instead of throwing.
 */
using System;
using SeldaTra;

namespace DorteVan.PushHandler
{
    /// <summary>
    /// The queue of chat notifications shown in the tray popup, and the popup itself.
    /// </summary>
    class Push_FeedMessage
    {
        MainFrame MainFrameControl;

        public Push_FeedMessage(MainFrame MainFrameControl)
        {
            this.MainFrameControl = MainFrameControl;
        }

        /// <summary>
        /// False drops the queued popup messages and their count.
        /// </summary>
        internal void SetQNotificationvalue(bool valuse)
        {
            try
            {
                if (!valuse && MainFrameControl.MessageControlCollection != null)
                {
                    // Invoke is synchronous, so the collection is empty before the count drops to
                    // 0. Passing true, or having a null collection, changes nothing.
                    MainFrameControl.Dispatcher.Invoke(new Action(() => MainFrameControl.MessageControlCollection.Clear()));
                    MainFrameControl.MessageCount = 0;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Push_FeedMessage.cs SetQNotificationvalue Ex_= " + ex.Message, LoggingLevel.Debug);
            }
        }

        internal void ClosenotificatioPopup()
        {
            try
            {
                // BeginInvoke returns at once; the window and the tray icon are checked for null
                // inside the callback, when it runs on the UI thread.
                MainFrameControl.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (MainFrameControl.mainApplicationWindowObject != null && MainFrameControl.mainApplicationWindowObject.MyNotifyIcon != null)
                        MainFrameControl.mainApplicationWindowObject.MyNotifyIcon.CloseBalloon();
                }));
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Push_FeedMessage.cs ClosenotificatioPopup Ex_= " + ex.Message, LoggingLevel.Debug);
            }
        }
    }
}
