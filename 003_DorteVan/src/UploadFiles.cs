using System.Windows;

namespace DorteVan
{
    /// <summary>
    /// The upload list window held in MainFrame.up. No code opens it or calls a member of it.
    /// </summary>
    public class UploadFiles : Window
    {
    }
}
