using System.Windows;

namespace OfficeConnectUI
{
    /// <summary>
    /// The browser in which the user signs in to a file service; it closes with DialogResult true
    /// once the service's reply carries the token.
    /// </summary>
    public partial class BrowserAuthentication : Window
    {
        private readonly RepositoryAuthenticate mobjAuthentication;

        public BrowserAuthentication(RepositoryAuthenticate pobjAuthentication)
        {
            InitializeComponent();
            mobjAuthentication = pobjAuthentication;
            mobjAuthentication.parentWindow = this;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            mobjAuthentication.GetToken(browser);
        }

        private void browser_Navigated(object sender, System.Windows.Forms.WebBrowserNavigatedEventArgs e)
        {
            if (mobjAuthentication.IsValidResponse(sender, e))
                DialogResult = true;
        }
    }
}
