using System;
using System.Windows;

namespace DorteVan
{
    /// <summary>
    /// Two-factor check of the login: shows the domain's verification page for the new session
    /// and closes with IsSuccess once the page has moved on to a "success" address.
    /// </summary>
    public partial class MangoWebBrowser : Window
    {
        public bool IsSuccess;

        public MangoWebBrowser(string authUrl, string sessionId)
        {
            InitializeComponent();
            AuthBrowser.Navigate(new Uri(authUrl + (authUrl.Contains("?") ? "&" : "?") + "felix_session_id=" + Uri.EscapeDataString(sessionId)));
        }

        private void AuthBrowser_Navigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            if (e.Uri != null && e.Uri.AbsolutePath.IndexOf("success", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                IsSuccess = true;
                Close();
            }
        }
    }
}
