using SeldaTra;
using System;
using System.Windows;

namespace DorteVan.Acknowledgement
{
    /// <summary>
    /// Picks the acknowledgement the next message of a chat screen asks for: a click ("T"),
    /// initials ("S") or read-once auto-delete ("D"), or none.
    /// </summary>
    public partial class ChatAcknowledgement : Window
    {
        private readonly ChatScreen chatScreen;

        public ChatAcknowledgement(ChatScreen chatScreen)
        {
            InitializeComponent();
            this.chatScreen = chatScreen;
            string type = (chatScreen.AcknowledgementType ?? string.Empty).ToUpper();
            rdbInitials.IsChecked = type == "S";
            rdbAutoDelete.IsChecked = type == "D";
            rdbClick.IsChecked = !rdbInitials.IsChecked.Value && !rdbAutoDelete.IsChecked.Value;
            btnRemove.IsEnabled = type != string.Empty;
            rdbAutoDelete.IsEnabled = AutoDeleteAllowed();
        }

        /// <summary>
        /// The domain's delete settings rule read-once messages out: "N" or "A" for group chats,
        /// "N" for one-to-one chats (as ChangeMessageSetting does).
        /// </summary>
        private bool AutoDeleteAllowed()
        {
            try
            {
                Site site = chatScreen.MainFrameControl.CurrentSite;
                if (chatScreen.conversation.type == EnumChatType.groupchat.ToString())
                {
                    string team = (site.domain_setting_delete_team ?? string.Empty).ToUpper();
                    return team != "N" && team != "A";
                }
                return (site.domain_setting_delete_chat ?? string.Empty).ToUpper() != "N";
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ChatAcknowledgement AutoDeleteAllowed " + ex.Message, LoggingLevel.Error);
            }
            return false;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            chatScreen.AcknowledgementType = rdbAutoDelete.IsChecked == true ? "D" : rdbInitials.IsChecked == true ? "S" : "T";
            chatScreen.IsAcknowledgementRequired = true.ToString().ToUpper();
            chatScreen.SetActType();
            Close();
        }

        private void btnRemove_Click(object sender, RoutedEventArgs e)
        {
            chatScreen.AcknowledgementType = string.Empty;
            chatScreen.IsAcknowledgementRequired = false.ToString().ToUpper();
            chatScreen.SetActType();
            Close();
        }
    }
}
