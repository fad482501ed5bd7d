/*
 * Handlers for a chat view's menu hover, hyperlink clicks, leaving a group, and changes to
 * message-acknowledgement settings. Leaving a group removes the conversation from the main frame,
 * clears its member list and hides the group-only controls. A settings change clears the
 * acknowledgement state and refreshes it through SetActType. Every method catches its own
 * exceptions and logs them with its method name, so failures are never passed back to the caller.
 */
using Hardcodet.Wpf.TaskbarNotification;
using FenroDorCommons;
using DorteVan.Data;
using SeldaTra;
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Hardcodet.Wpf.TaskbarNotification;
using System.Windows.Shell;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using System.Windows.Interop;
using Newtonsoft.Json;
using System.Data.SQLite;

namespace DorteVan
{
    public partial class ChatScreen : UserControl, INotifyPropertyChanged, IDisposable
    {
        private void mnuSetGroupSettings_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                if (menuActions != null)
                {
                    // Hover handling is delegated to menuActions, which is checked for null first
                    // because it may not be assigned.
                    menuActions.mnuSetting_MouseLeave();
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("ChatScreen.mnuSetGroupSettings_MouseLeave()_Ex_:- " + ex.Message, SeldaTra.LoggingLevel.Error, null, true);
            }
        }
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                // Starts a process for the link's absolute URI, then marks the event handled; if
                // the start throws, the event is left unhandled and the error is logged.
                System.Diagnostics.Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
                e.Handled = true;
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("ChatScreen.Hyperlink_RequestNavigate()_Ex_:- " + ex.Message, SeldaTra.LoggingLevel.Error, null, true);
            }
        }
        internal void AfterLeaveGroup()
        {
            try
            {
                // The conversation is only deleted from the main frame when both it and the frame
                // exist; the UI cleanup below runs either way.
                if (MainFrameControl != null && conversation != null)
                {
                    MainFrameControl.DeleteConvo(conversation.id, string.Empty, string.Empty);
                }
                // Both the visible list and the backing teamMembers collection are cleared so they
                // stay in step.
                btnTeamList.lbMemberList.Items.Clear();
                teamMembers.Clear();
                mnuLeaveChat.Visibility = Visibility.Collapsed;
                mnuMuteConvo.Visibility = Visibility.Collapsed;
                mnuRefreshChat.Visibility = Visibility.Collapsed;
                btnTeamList.Visibility = Visibility.Collapsed;
                gridAddMemberToTeam.Visibility = Visibility.Collapsed;
                mnuAddMembers.Visibility = Visibility.Collapsed;
                mnuHuddle.Visibility = Visibility.Collapsed;
                _mnuHuddle.Visibility = Visibility.Collapsed;
                mnuDeleteMessage.Visibility = Visibility.Collapsed;
                mnuConfigureIntegrations.Visibility = Visibility.Collapsed;
                _mnuViewFiles.Visibility = Visibility.Collapsed;
                mnuViewFiles.Visibility = Visibility.Collapsed;
                mnuViewMembers.Visibility = Visibility.Collapsed;
                gridSearchButton.Visibility = Visibility.Collapsed;
                mnuSecondSeparator.Visibility = Visibility.Collapsed;
                mnuThirdSeparator.Visibility = Visibility.Collapsed;
                mnuFourthSeparator.Visibility = Visibility.Collapsed;
                mnuSetGroupSetting.Visibility = Visibility.Collapsed;
                ImgAcknowledgementRequired.Visibility = Visibility.Collapsed;
                // The copy item is restyled, likely because the other items around it are hidden.
                mnuCopyChat.Style = (Style)FindResource("SimpleSingleMenuItem");
                gridSendBox.IsEnabled = false;
                // Closing reuses the close-image handler with null sender and args, so that
                // handler must not read them.
                imgClose_MouseLeftButtonDown(null, null);
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("ChatScreen.AfterLeaveGroup()_Ex_:- " + ex.Message, SeldaTra.LoggingLevel.Error, null, true);
            }
        }
        internal void ChangeMessageSetting(string PrivateSetting, string TeamSetting)
        {
            try
            {
                if (conversation != null && conversation.type == EnumChatType.groupchat.ToString())
                {
                    // For group chats, a team setting of "N" or "A" clears the state only when
                    // AcknowledgementType is "D"; e.g. TeamSetting "a" and type "d" match because
                    // both are upper-cased. A null setting throws here and is logged.
                    if ((TeamSetting.ToUpper().Equals("N") && AcknowledgementType.ToUpper() == "D") || ((TeamSetting.ToUpper().Equals("A") && AcknowledgementType.ToUpper() == "D")))
                    {
                        // false.ToString().ToUpper() stores the string "FALSE".
                        IsAcknowledgementRequired = false.ToString().ToUpper();
                        AcknowledgementType = "";
                        // SetActType runs only after both fields are updated, so it sees the
                        // cleared state.
                        SetActType();
                    }
                }
                else
                {
                    // Direct chats react only to "N"; "A" leaves the acknowledgement unchanged.
                    if (PrivateSetting.ToUpper().Equals("N") && AcknowledgementType.ToUpper() == "D")
                    {
                        IsAcknowledgementRequired = false.ToString().ToUpper();
                        AcknowledgementType = "";
                        SetActType();
                    }
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("ChatScreen.ChangeMessageSetting()_Ex_:- " + ex.Message, SeldaTra.LoggingLevel.Error, null, true);

            }

        }
    }
}
