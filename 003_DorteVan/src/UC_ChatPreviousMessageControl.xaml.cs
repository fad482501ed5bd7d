using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DorteVan
{
    /// <summary>
    /// The "view earlier messages" row at the top of the conversation; a click fetches the page
    /// before the first loaded message.
    /// </summary>
    public partial class UC_ChatPreviousMessageControl : UserControl
    {
        private ChatScreen chatScreen;

        public UC_ChatPreviousMessageControl(ChatScreen chatScreen)
        {
            InitializeComponent();
            this.chatScreen = chatScreen;
        }

        public void SetVisible()
        {
            Visibility = Visibility.Visible;
            gridPreviousMessages.Visibility = Visibility.Visible;
        }

        public void SetCollapsed()
        {
            Visibility = Visibility.Collapsed;
        }

        private void gridPreviousMessages_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The row itself goes in as the button, so the fetch hides it when no older page is left.
            chatScreen.ViewChatHistory_Button_Click(gridPreviousMessages, e);
        }
    }
}
