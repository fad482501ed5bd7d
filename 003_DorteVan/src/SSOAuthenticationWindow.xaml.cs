/*
 * Signs a user in through the domain's SSO page in an embedded browser. btnOk_Click normalises the
 * typed domain to https, clears any stored session and navigates to the SSO page. After every
 * navigation, ReadSessionCookie asks WinINet for the site's cookies, and the first read that
 * yields a session or an access error closes the window. A session is passed on to the login
 * screen's Google sign-in path with the SSO method; an access error is shown and then cleared.
 */
using SeldaTra;
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;

namespace DorteVan
{
    /// <summary>
    /// Single sign-on in the browser: the domain's SSO page is shown until it leaves the session
    /// cookie, then the login screen signs in with it as GoogleAppAuthenticationWindow does.
    /// </summary>
    public partial class SSOAuthenticationWindow : Window
    {
        /// <summary>
        /// WinINet flag that makes InternetGetCookieEx also return HttpOnly cookies.
        /// </summary>
        const int INTERNET_COOKIE_HTTPONLY = 0x00002000;
        public UC_LoginScreen loginScreenControl;
        /// <summary>
        /// When set before the window is shown, the Loaded handler presses OK once and clears the
        /// flag so it does not happen again.
        /// </summary>
        public bool autoLogin = false;
        /// <summary>
        /// Latches the first successful cookie read so that later navigations, including the one to
        /// about:blank, are ignored.
        /// </summary>
        private bool isSuccess;
        private string siteURL;

        [DllImport("wininet", SetLastError = true)]
        static extern bool InternetGetCookieEx(string url, string cookieName, StringBuilder cookieData, ref int size, Int32 flags, IntPtr pReserved);

        public SSOAuthenticationWindow()
        {
            InitializeComponent();
            Loaded += (s, e) => { if (autoLogin) { autoLogin = false; btnOk_Click(null, null); } };
        }

        public void btnOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                siteURL = txtDomainURL.Text.Trim();
                if (siteURL == string.Empty)
                {
                    ConnectorHelper.ShowMessage("Please enter a valid domain URL.", "Office Chat", "OK", "Error", this);
                    return;
                }
                if (!siteURL.StartsWith("http"))
                {
                    siteURL = "https://" + siteURL;
                }
                siteURL = siteURL.Replace("http://", "https://");
                // Cleared first so that a session or cookie left from an earlier sign-in cannot be
                // read as this attempt's result.
                Constants.SESSION_ID = string.Empty;
                Constants.COOKIE = string.Empty;
                isSuccess = false;
                WebBrowserControl.Navigate(siteURL + "/sso?is_desktop=true");
                ProgressBar.Visibility = txtBlkProgressBar.Visibility = Visibility.Visible;
                stkDomain.Visibility = Visibility.Collapsed;
                WebBrowserControl.Visibility = Visibility.Visible;
                Height = 500;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SSOAuthenticationWindow btnOk_Click " + ex.Message, LoggingLevel.Error);
                ConnectorHelper.ShowMessage("Please check the URL you have entered.", "Office Chat", "OK", "Error", this);
            }
        }

        private void WebBrowserControl_LoadCompleted(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            ProgressBar.Visibility = txtBlkProgressBar.Visibility = Visibility.Collapsed;
        }

        private void WebBrowserControl_Navigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            if (isSuccess || !ReadSessionCookie())
            {
                return;
            }
            isSuccess = true;
            WebBrowserControl.Navigate("about:blank");
            Close();
            // An empty SESSION_ID here means the cookie read found only login_access_error.
            if (Constants.SESSION_ID != string.Empty)
            {
                loginScreenControl.LoginWithGoogleAuthentication(siteURL, (int)LoginMethodForAuthentication.SSO);
            }
            else
            {
                ConnectorHelper.ShowMessage(Constants.LOGIN_ACCESS_ERROR, "Office Chat", "OK", "Error", loginScreenControl.MainFrameControl.mainApplicationWindowObject);
                Constants.LOGIN_ACCESS_ERROR = string.Empty;
            }
        }

        /// <summary>
        /// True once the site root holds a user_session cookie ("id%2Csession") or a
        /// login_access_error cookie; the session goes to Constants as the Google sign-in does.
        /// </summary>
        private bool ReadSessionCookie()
        {
            try
            {
                string url = new Uri(new Uri(siteURL), "/").ToString();
                int size = 4096;
                StringBuilder data = new StringBuilder(size);
                bool accessError = false;
                // The buffer holds 4096 characters; if the cookies need more, the call fails and
                // this navigation counts as not done.
                if (!InternetGetCookieEx(url, null, data, ref size, INTERNET_COOKIE_HTTPONLY, IntPtr.Zero))
                {
                    return false;
                }
                foreach (string cookie in data.ToString().Split(';'))
                {
                    // Splits at the first '=' only, so a value that itself contains '=' stays
                    // whole; entries without '=' are skipped.
                    string[] pair = cookie.Trim().Split(new[] { '=' }, 2);
                    if (pair.Length < 2)
                    {
                        continue;
                    }
                    // The encoded comma becomes a colon and the second part is the session:
                    // "123%2Cabc" gives parts "123" and "abc", so the session is "abc". An empty
                    // second part is ignored.
                    string[] parts = pair[1].Replace("%2C", ":").Split(':');
                    if (pair[0] == "user_session" && parts.Length > 1 && parts[1] != string.Empty)
                    {
                        Constants.SESSION_ID = parts[1];
                        Constants.COOKIE = "_felix_session_id=" + parts[1];
                        return true;
                    }
                    // An access error is only remembered and the loop goes on, so a user_session
                    // cookie later in the string still returns true with a session.
                    if (pair[0] == "login_access_error")
                    {
                        Constants.LOGIN_ACCESS_ERROR = Uri.UnescapeDataString(pair[1]);
                        accessError = true;
                    }
                }
                return accessError;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SSOAuthenticationWindow ReadSessionCookie " + ex.Message, LoggingLevel.Error);
            }
            return false;
        }
    }
}
