using System;
using System.Windows;

namespace DorteVan
{
    /// <summary>
    /// Shows a feed's comment page, whose URL carries the session.
    /// </summary>
    public partial class CommentScreen : Window
    {
        public CommentScreen(string pstrFeedURL, MainFrame mainFrame)
        {
            InitializeComponent();
            commentBrowser.Navigate(new Uri(pstrFeedURL));
        }
    }
}
