using mshtml;
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for SecurityLevelInfo.xaml
    /// </summary>
    public partial class SecurityLevelInfo : Window
    {
        /// <summary>
        /// Owner frame: supplies CurrentSite (URL, SessionID, Cookies), receives the post-upgrade
        /// refresh calls, and has its SecurityLevelInfoWindow cleared in Window_Closed.
        /// </summary>
        public MainFrame MainFrameControl { get; set; }

        private string siteUrl;

        /// <summary>
        /// Keeps the upgrade-success side effects to one run per window, even if the success URL is
        /// navigated to again.
        /// </summary>
        private bool upgraded;

        /// <summary>
        /// WinINet P/Invoke; with a null cookie name the whole data string is stored as the cookie
        /// for the given URL, so it must be called before Navigate for the first request to carry
        /// it.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("wininet.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
        private static extern bool InternetSetCookie(string lpszUrlName, string lpszCookieName, string lpszCookieData);

        /// <summary>
        /// Created from the desktop handle (IntPtr.Zero) and used only to read DpiX and DpiY in the
        /// DIP helpers.
        /// </summary>
        public Graphics graphics = Graphics.FromHwnd(IntPtr.Zero);
        /// <summary>
        /// Opens the security-levels page for the current site; any failure is logged and the
        /// window stays open with whatever it had reached.
        /// </summary>
        public SecurityLevelInfo(MainFrame mainFrame)
        {
            try
            {

                InitializeComponent();

                Width = 450;
                Height = 600;
                this.MainFrameControl = mainFrame;

                this.MyWebBrowser1.NavigateToString("<html><body><h1>Loading..</h1></body></html>");

                string url = MainFrameControl.CurrentSite.URL + string.Format("/officechat/security_levels?felix_session_id={0}&origin=dortevan", mainFrame.CurrentSite.SessionID);

                if (!url.StartsWith("https://") && !url.StartsWith("http://"))
                {
                    url = "https://" + url;
                }

                InternetSetCookie(url, null, MainFrameControl.CurrentSite.Cookies);
                MyWebBrowser1.Navigate(url, null, null, "");

                SeldaTra.GoogleAnalyticsLogger.LogScreen(this.GetType().Name);
            }
            catch(Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("SecurityLevelInfo SecurityLevelInfo.cs ex::" + ex.Message, SeldaTra.LoggingLevel.Exception);
            }
        }


        /// <summary>
        /// Upgrade path: with FullURL true the URL is used as given, otherwise it is appended to
        /// the site URL, or to an empty string when there is no frame or site.
        /// </summary>
        public SecurityLevelInfo(MainFrame mainFrame, string URL, bool FullURL = false)
        {
            try
            {

                InitializeComponent();

                Width = 450;
                Height = 600;

                this.ResizeMode = ResizeMode.CanResize;
                this.Title = "Upgrade";

                this.MainFrameControl = mainFrame;

                this.MyWebBrowser1.NavigateToString("<html><body><h1>Loading..</h1></body></html>");

                string url = string.Empty;
                if (this.MainFrameControl != null && this.MainFrameControl.CurrentSite != null)
                {
                    url = MainFrameControl.CurrentSite.URL + URL;
                }

                if (FullURL){
                    url = URL;
                }

                if (!url.StartsWith("https://") && !url.StartsWith("http://"))
                {
                    url = "https://" + url;
                }

                // Hands the URL to the shell, so it opens in the default external browser rather
                // than in MyWebBrowser1.
                System.Diagnostics.Process.Start(url + "?&request_token=" + SeldaTra.Constants.SESSION_ID);

                // The suspended-account screen is closed before this window; if that field is null
                // the exception skips the remaining steps, including the analytics event, and is
                // only logged.
                mainFrame.suspendedAccountScreen.Close();
                mainFrame.suspendedAccountScreen = null;
                this.Close();

                SeldaTra.GoogleAnalyticsLogger.LogEvent("admin", "upgrade_initiated_windows");
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("SecurityLevelInfo SecurityLevelInfo.cs ex::" + ex.Message, SeldaTra.LoggingLevel.Exception);
            }
        }

        /// <summary>
        /// Admin portal path; unlike the other constructors it has no try/catch, so failures reach
        /// the caller.
        /// </summary>
        public SecurityLevelInfo(string URL, MainFrame mainFrame)
        {
            InitializeComponent();

            siteUrl = URL;
            MainFrameControl = mainFrame;
           
            ResizeMode = ResizeMode.CanResize;
            Title = "Admin Portal";
            MainFrameControl = mainFrame;

            MyWebBrowser1.NavigateToString("<html><body><h1>Loading..</h1></body></html>");

            string url = String.Empty;

            // String == compares by value, so both checks are safe on null; with no cookie string
            // the page opens externally and the window closes at once.
            if (MainFrameControl.CurrentSite.Cookies == String.Empty || MainFrameControl.CurrentSite.Cookies == null)
            {
                System.Diagnostics.Process.Start(URL.StartsWith("https://") || URL.StartsWith("http://") ? URL : "https://" + URL);
                this.Close();
                return;
            }
            else
            {
                // The cookie string is set through InternetSetCookie before Navigate.
                url = URL + "?abc=y";
            }

            if (!url.StartsWith("https://") && !url.StartsWith("http://"))
            {
                url = "https://" + url;
            }

            InternetSetCookie(url, null, MainFrameControl.CurrentSite.Cookies);
            MyWebBrowser1.Navigate(url, null, null, String.Empty);
            SeldaTra.GoogleAnalyticsLogger.LogScreen("Admin Portal Window");
        }
        
        /// <summary>
        /// Live-chat path: a fixed-size, non-resizable window whose 390x500 size is scaled by the
        /// DIP helpers.
        /// </summary>
        public SecurityLevelInfo(MainFrame mainFrame, string URL, string name)
        {
            try
            {

                InitializeComponent();

                MyWebBrowser1.MinHeight = 0;
                this.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
                Width = GetDIPDependentHorizontal(390);
                Height = GetDIPDependentVertical(500);

                siteUrl = URL;
                this.MainFrameControl = mainFrame;
                this.Title = name;
                this.ResizeMode = ResizeMode.NoResize;
                this.MainFrameControl = mainFrame;

                this.MyWebBrowser1.NavigateToString("<html><body><h1>Loading..</h1></body></html>");

                string url = String.Empty;
                // A null CurrentSite short-circuits to the default-domain branch, but a null
                // MainFrameControl throws here and is logged.
                if (this.MainFrameControl.CurrentSite != null && this.MainFrameControl.CurrentSite.URL != String.Empty)
                {
                    // string.Format with no arguments still parses braces, so "{{" becomes "{" and
                    // a lone brace throws a FormatException that the catch logs.
                    url = MainFrameControl.CurrentSite.URL + string.Format(URL);

                    if (!url.StartsWith("https://") && !url.StartsWith("http://"))
                    {
                        url = "https://" + url;
                    }
                }
                else
                {
                    url = SeldaTra.Constants.OC_DEFAULT_DOMAINURL + string.Format(URL);
                    if (!url.StartsWith("https://") && !url.StartsWith("http://"))
                    {
                        url = "https://" + url;
                    }
                }
                if (this.MainFrameControl.CurrentSite != null && this.MainFrameControl.CurrentSite.URL != String.Empty)
                {
                    // The cookie is stored for the site's base URL rather than the full page URL;
                    // on the default-domain branch no cookie is set.
                    InternetSetCookie(MainFrameControl.CurrentSite.URL, null, MainFrameControl.CurrentSite.Cookies);
                }

                MyWebBrowser1.Navigate(url, null, null, String.Empty);
                SeldaTra.GoogleAnalyticsLogger.LogScreen("Live Chat Window");
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("SecurityLevelInfo SecurityLevelInfo.cs 3ex::" + ex.Message, SeldaTra.LoggingLevel.Exception);
            }
        }

        /// <summary>
        /// Example: at 144 DPI, 96/144 ≈ 0.667, so 390 becomes 260; the division is done in float
        /// because DpiX is a float.
        /// </summary>
        public double GetDIPDependentHorizontal(double value)
        {
            value *= 96 / graphics.DpiX;
            return value;
        }
        
        /// <summary>
        /// Same scaling as the horizontal helper, using DpiY.
        /// </summary>
        public double GetDIPDependentVertical(double value)
        {
            value *= 96 / graphics.DpiY;
            return value;
        }
        private void btnDone_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnLearnMore_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start("http://messenger-product.example/features");
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("btnLearnMore_Click ex_1::" + ex.Message, SeldaTra.LoggingLevel.Exception);
            }
        }
        /// <summary>
        /// Clears the document cookie and content, disposes the browser and clears the owner's
        /// reference; the first step that throws, such as on a null Document, skips all later ones
        /// silently.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            try
            {
                ((mshtml.IHTMLDocument2)MyWebBrowser1.Document).cookie = null;
                ((IHTMLDocument2)MyWebBrowser1.Document).clear();
                MyWebBrowser1.Dispose();
                MyWebBrowser1 = null;
                MainFrameControl.SecurityLevelInfoWindow = null;
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Reads the WPF control's private _axIWebBrowser2 field by reflection and sets Silent on
        /// the underlying ActiveX browser to suppress script error dialogs; it returns quietly if
        /// the field or its value is missing.
        /// </summary>
        public void HideScriptErrors(System.Windows.Controls.WebBrowser wb, bool Hide)
        {
            System.Reflection.FieldInfo fiComWebBrowser = typeof(System.Windows.Controls.WebBrowser).GetField("_axIWebBrowser2", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            if (fiComWebBrowser == null) return;
            object objComWebBrowser = fiComWebBrowser.GetValue(wb);
            if (objComWebBrowser == null) return;
            objComWebBrowser.GetType().InvokeMember("Silent", System.Reflection.BindingFlags.SetProperty, null, objComWebBrowser, new object[] { Hide });
        }
        /// <summary>
        /// Returns true only for the exit URL; a success URL triggers side effects but returns
        /// false, so the window stays open until the exit page loads.
        /// </summary>
        private bool CheckValueForDomainPlanSuccess(string pstrURL)
        {
            if (pstrURL.Contains("upgrade/success?domain_plan="))
            {
                if (!upgraded)
                {
                    upgraded = true;
                    SeldaTra.Constants.ISACCOUNTSUSPENT = false;
                    // The configuration refresh and inbox refresh are scheduled 200 ms later and
                    // not awaited, so navigation handling does not wait for them.
                    Task.Delay(200).ContinueWith(t => MainFrameControl.callConfigurationAPIAndUpdateUI());
                    if (MainFrameControl.InboxControl != null)
                    {
                        Task.Delay(200).ContinueWith(t => MainFrameControl.InboxControl.SilentRefreshChatInbox());
                    }
                    SeldaTra.GoogleAnalyticsLogger.LogEvent("admin", "upgrade_success_windows");
                }
                // Runs on every success URL, including repeats after the first.
                MainFrameControl.headertabUserControl.refreshResourceBundleUI();
                return false;
            }
            else if (pstrURL.Contains("/upgrade/exit?success=true&domain_plan="))
            {
                return true;
            }
            return false;
        }

        private void MyWebBrowser_Loaded(object sender, RoutedEventArgs e)
        {
            // Called on Loaded because the ActiveX field is not populated before the control has
            // loaded.
            this.HideScriptErrors(MyWebBrowser1, true);
        }

        private void MyWebBrowser_Navigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            try{
                // Any exception while checking the URL or closing is swallowed, so navigation
                // continues unaffected.
                if(e.Uri != null && CheckValueForDomainPlanSuccess(e.Uri.AbsoluteUri.ToString()))
                {
                    this.Close();
                }
            }
            catch{

            }
        }
    }
}
