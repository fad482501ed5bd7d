using System;
using System.Windows;

namespace DorteVan
{
    /// <summary>
    /// Shows a feed's comment page, whose URL already carries the session token.
    /// </summary>
    public partial class CommentScreen : Window
    {
        public CommentScreen(string feedURL, MainFrame mainFrame)
        {
            InitializeComponent();
            Owner = mainFrame.mainApplicationWindowObject;
            CommentBrowser.Navigate(new Uri(feedURL, UriKind.Absolute));
        }
    }
}
