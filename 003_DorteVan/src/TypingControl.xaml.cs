using System.Windows.Controls;

namespace DorteVan
{
    /// <summary>
    /// Shows who is typing in the conversation: their picture or initials, name and the dots (or,
    /// with hyper real-time chat, the text being typed).
    /// </summary>
    public partial class TypingControl : UserControl
    {
        public TypingControl(ChatScreen chatScreen)
        {
            InitializeComponent();
        }
    }
}
