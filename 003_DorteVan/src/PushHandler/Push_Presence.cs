/*
 * Applies a presence push, read from row 0 of the "presence" and "mstag" tables, to the UI. The
 * user's own presence updates the header and resets the presence timer on the calling thread.
 * Everything else runs on a new STA thread: it updates the colleague list and profile screen,
 * queues a tray notice and sound on the window's dispatcher for other users, and broadcasts a
 * UserPresence message through the MVVM Light messenger. A missing required column is caught and
 * logged before the thread starts.
 */
using System;
using System.Data;
using System.Runtime.Remoting.Messaging;
using System.Threading;
using System.Windows.Threading;
using FenroDorTransferObject;
using SeldaTra;
using Unity;
using GalaSoft.MvvmLight.Messaging;

namespace DorteVan.PushHandler
{
    class Push_Presence
    {
        MainFrame MainFrameControl;
        public Push_Presence(MainFrame MainFrameControl)
        {
            this.MainFrameControl = MainFrameControl;
        }

        /// <summary>
        /// from, show and status are required. custom-status and active_at are optional, with
        /// active_at defaulting to "0". platform, userImage and userName must exist in mstag.
        /// </summary>
        internal void CheckMessage(System.Data.DataSet ds, PushData pushData)
        {
            try
            {
                string strPresenceControl = ds.Tables["presence"].Rows[0]["from"].ToString();
                string strPresenceID = ds.Tables["presence"].Rows[0]["show"].ToString();
                string strStatusText = ds.Tables["presence"].Rows[0]["status"].ToString();
                string custom_status_text = string.Empty;
                if (ds.Tables["presence"].Columns.Contains("custom-status"))
                    custom_status_text = ds.Tables["presence"].Rows[0]["custom-status"].ToString();

                string strplatform = ds.Tables["mstag"].Rows[0]["platform"].ToString();
                string struserImage = ds.Tables["mstag"].Rows[0]["userImage"].ToString();
                string struserName = ds.Tables["mstag"].Rows[0]["userName"].ToString();

                string stractive_at = "0";
                if (ds.Tables["presence"].Columns.Contains("active_at"))
                    stractive_at = ds.Tables["presence"].Rows[0]["active_at"].ToString();

                // The self check compares the sender with CurrentSite.UserPrimaryID. The header
                // gets the status text, not the show value, and a blank status leaves both header
                // and timer unchanged.
                if (MainFrameControl.CurrentSite.UserPrimaryID == strPresenceControl)
                {
                    Helper.WriteToLogFile("PushNotification---received presence for self  ::" + strStatusText + "::" + strPresenceID, LoggingLevel.Debug);
                    string showOnPresence = strStatusText;
                    if (showOnPresence != string.Empty)
                    {
                        MainFrameControl.headertabUserControl.SetPresenceandCustomStatus(showOnPresence, custom_status_text);
                        MainFrameControl.mainApplicationWindowObject.ResetPresenceTimer();
                    }
                }
                // Runs for every presence, self included; the colleague list and profile screen
                // receive show as the presence id alongside status.
                Thread presenceThread = new Thread(delegate ()
                {


                    try
                    {
                        MainFrameControl.chatColleaguesListControl.setPresenceForID(strPresenceControl, strPresenceID, strStatusText, struserName, struserImage, strplatform, custom_status_text, stractive_at);
                        MainFrameControl.setPresenceInProfileScreen(strPresenceControl, strPresenceID, strStatusText, custom_status_text, stractive_at);
                        // Queued on the UI dispatcher, so it runs later than the calls above. Self
                        // presence triggers neither tray notice nor sound, and the sound also
                        // depends on PresenceSoundEnable.
                        MainFrameControl.Dispatcher.BeginInvoke(new Action(() =>
                         {
                             try
                             {
                                 if (MainFrameControl.CurrentSite.UserPrimaryID != strPresenceControl)
                                 {
                                     MainFrameControl.ShowPresenceNotifyIcon(strPresenceControl, strStatusText, struserName, struserImage);
                                     if (MainFrameControl.PresenceSoundEnable)
                                     {
                                         MainFrameControl.TogglePlayback("Presence");
                                     }
                                 }
                             }
                             catch (Exception ex)
                             {
                                 Helper.WriteToLogFile("PushNotificationChannel.cs  OnAddMessage Ex3_" + ex.Message, LoggingLevel.Debug);
                             }
                         }));
                        // Subscribers get the same values except active_at, which is not set on
                        // the message.
                        Messenger.Default.Send<UserPresence>(
                        new UserPresence
                        {
                            Platform = strplatform,
                            PresenceId = strPresenceID,
                            StatusText = strStatusText,
                            UserId = strPresenceControl,
                            UserImage = struserImage,
                            UserName = struserName,
                            CustomStatusText = custom_status_text
                        });
                    }
                    catch (Exception ex)
                    {

                        // If any earlier call in the thread throws, the rest is skipped, including
                        // the broadcast, and the full exception text is logged.
                        Helper.WriteToLogFile("PushNotification---setPresenceForID Ex_::" + ex.ToString(), LoggingLevel.Debug, null, true);
                    }


                }
                         );
                presenceThread.SetApartmentState(ApartmentState.STA);
                presenceThread.Start();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MainPushHandler.cs CheckMessage Ex_= " + ex.Message, LoggingLevel.Debug);
            }
        }
    }
}
