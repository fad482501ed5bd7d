using System.Windows;

namespace DorteVan
{
    /// <summary>
    /// Tells that File Explorer will not show sync status icons because their handler is not
    /// registered on this computer. pstrMessage, when not empty, replaces the default text.
    /// </summary>
    public class IconHandlerWindow : MessageWindow
    {
        public IconHandlerWindow(MainFrame pobjMainFrame, string pstrMessage)
        {
            Owner = Window.GetWindow(pobjMainFrame);
            Show(string.IsNullOrEmpty(pstrMessage)
                ? "The sync status icons are not installed on this computer, so File Explorer cannot show which files are synced. Please reinstall Office Chat as an administrator to add them."
                : pstrMessage, "Office Chat", "OK", "Information");
        }
    }
}
