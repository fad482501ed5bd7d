/*
 * Lets the user type a domain URL, opens that site's Google Apps sign-in page in an embedded
 * WebBrowser, and detects a finished sign-in by reading the site's cookies from the WinINet cookie
 * store that the WebBrowser control uses. The OK button normalizes and checks the URL, then starts
 * navigation. After each Navigated event, ValidateCookie reads the user_session cookie through
 * GetCookie, ExtractCookieContainerFromUrl and ExtractCookiesFromUrl, and stores the session id in
 * the shared Constants fields. Once a session id or a login_access_error cookie is found, the
 * window closes and either hands off to whichever login control the caller set or shows the error.
 */
#region Import


using SeldaTra;
using System;
using System.Data;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Interop;
using System.Text;
using System.Text.RegularExpressions;
using System.Net;
using System.Linq;
using System.Runtime.InteropServices;
#endregion
namespace DorteVan
{
    public partial class GoogleAppAuthenticationWindow : Window
    {
        #region Properties
        /// <summary>
        /// WinINet flag that lets InternetGetCookieEx also return HttpOnly cookies, which a plain
        /// cookie read leaves out; every GetCookie call passes it.
        /// </summary>
        const int INTERNET_COOKIE_HTTPONLY = 0x00002000;
        /// <summary>
        /// When true at load time, the Loaded handler clears it and runs the OK action at once with
        /// the domain box's current text, skipping the saved-URL fill.
        /// </summary>
        public bool autoLogin = false;

        public EventHandler BrowserauthenticationComplete = null;
        /// <summary>
        /// Set by ValidateCookie after each navigation; once true, later Navigated events skip the
        /// cookie check entirely.
        /// </summary>
        public Boolean isSuccess;
        public Boolean isCloseWindow;
        /// <summary>
        /// Normalized https URL built by btnOk_Click; ValidateCookie reads cookies for it and it is
        /// passed to the login control on success.
        /// </summary>
        string siteURL = null;

        /// <summary>
        /// The Navigated handler and the message calls check loginScreenControl first and use
        /// oc_loginScreenControl only when it is null; with neither set, messages and the hand-off
        /// are skipped.
        /// </summary>
        public UC_LoginScreen loginScreenControl;
        public OC_Login oc_loginScreenControl;

        /// <summary>
        /// Both are loaded in the Loaded handler, so they stay null until the window is shown;
        /// GetDocumentDetails may give null, which every later use checks.
        /// </summary>
        private AccountConfiguration mobjAccCogfig;
        private AccountDocument mobjAccDocument;
        int googlePageCount = 0;

        /// <summary>
        /// WinINet call that copies the cookie string for url into cookieData; size is the buffer
        /// length going in and is updated by a call that fails.
        /// </summary>
        [DllImport("wininet", SetLastError = true)]
        static extern bool InternetGetCookieEx(
            string url,
            string cookieName,
            StringBuilder cookieData,
            ref int size,
            Int32 flags,
            IntPtr pReserved);

        public ResourceBundle resBundle = ResourceBundle.GetInstance();
        /// <summary>
        /// Turns hex color strings into brushes for the domain box's input text color.
        /// </summary>
        System.Windows.Media.BrushConverter _converter = new System.Windows.Media.BrushConverter();
        #endregion

        #region Constructor
        public GoogleAppAuthenticationWindow()
        {
            InitializeComponent();
            refreshResourceBundleUI();
            isSuccess = false;
            isCloseWindow = false;
           
            
            // Loaded reads the saved account document and may auto-run the OK action, so both
            // depend on the window actually being shown.
            Loaded += BrowserAuthentication_Loaded;
            Closed += BrowserAuthentication_Closed;
        }
        #endregion Constructor

        #region Region BrowserAuthentication_Closed
        void BrowserAuthentication_Closed(object sender, EventArgs e)
        {
            ProgressBar.Visibility = Visibility.Collapsed;
            txtBlkProgressBar.Visibility = Visibility.Collapsed;
            
        }
        #endregion End of BrowserAuthentication_Closed

        #region Region BrowserAuthentication_Loaded
        void BrowserAuthentication_Loaded(object sender, RoutedEventArgs e)
        {
            mobjAccCogfig = new AccountConfiguration(false);

            // The saved document supplies the default URL here and the stored session id that
            // ValidateCookie compares against.
            mobjAccDocument = mobjAccCogfig.GetDocumentDetails();

            // autoLogin is reset before calling btnOk_Click so a second Loaded event cannot
            // trigger another automatic attempt.
            if (autoLogin)
            {
                autoLogin = false;
                btnOk_Click(null, null);
            }
            else
            {
                // A saved URL resets the shared session id and cookie so ValidateCookie starts
                // from empty, then fills the box in the input color rather than gray, so
                // GotKeyboardFocus does not wipe it as a placeholder.
                if (mobjAccDocument != null && !string.IsNullOrEmpty(mobjAccDocument.pstrURL))
                {
                    Constants.SESSION_ID = string.Empty;
                    Constants.COOKIE = string.Empty;
                    txtDomainURL.Foreground = _converter.ConvertFromString("#FF420584") as Brush;
                    txtDomainURL.Text = mobjAccDocument.pstrURL;
                }
            }
        }
        #endregion End of BrowserAuthentication_Loaded



        #region Region HideScriptErrors
        /// <summary>
        /// Reaches the private ActiveX object behind the WPF WebBrowser by reflection and sets its
        /// Silent property to hide or show script error dialogs. If the field does not exist
        /// nothing happens; if the COM object is not created yet, the method hooks Loaded and runs
        /// again then.
        /// </summary>
        public void HideScriptErrors(WebBrowser wb, bool hide)
        {
            var fiComWebBrowser = typeof(WebBrowser).GetField("_axIWebBrowser2", BindingFlags.Instance | BindingFlags.NonPublic);
            if (fiComWebBrowser == null)
                return;
            object objComWebBrowser = fiComWebBrowser.GetValue(wb);
            if (objComWebBrowser == null)
            {
                wb.Loaded += (o, s) => HideScriptErrors(wb, hide);  //In case we are to early
                return;
            }
            objComWebBrowser.GetType().InvokeMember("Silent", BindingFlags.SetProperty, null, objComWebBrowser, new object[] { hide });
        }
        #endregion Region HideScriptErrors

        #region Region WebBrowserControl_Navigated
        /// <summary>
        /// Runs after each page the browser reaches. Until a session is found it checks the site's
        /// cookies; on success it blanks the browser, hides progress and closes the window before
        /// calling the login control. A non-empty SESSION_ID means a real sign-in; otherwise
        /// success came from a login_access_error cookie, whose text is shown, or a
        /// deactivated-account message when that text is empty.
        /// </summary>
        private void WebBrowserControl_Navigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            HideScriptErrors(WebBrowserControl, true);

            if (!isSuccess)
            {
                isSuccess = ValidateCookie(siteURL, "user_session");

                if (isSuccess)
                {
                    if (loginScreenControl != null)
                    {
                        WebBrowserControl.Navigate("about:blank");
                        ProgressBar.Visibility = Visibility.Collapsed;
                        txtBlkProgressBar.Visibility = Visibility.Collapsed;
                        Close();
                        if (Constants.SESSION_ID != string.Empty)
                        {
                            loginScreenControl.LoginWithGoogleAuthentication(siteURL, 1);
                        }
                        else
                        {
                            #region For Login error
                            if (string.IsNullOrEmpty(Constants.LOGIN_ACCESS_ERROR))
                            {
                                ConnectorHelper.ShowMessage("Your account has been deactivated. Please contact your domain administrator to re-activate your account.", resBundle.GetString("CommonResourceBundle", "str_dortevan"), "OK", "Error", loginScreenControl.MainFrameControl.mainApplicationWindowObject);
                            }
                            else
                            {
                                ConnectorHelper.ShowMessage(Constants.LOGIN_ACCESS_ERROR, resBundle.GetString("CommonResourceBundle", "str_dortevan"), "OK", "Error", loginScreenControl.MainFrameControl.mainApplicationWindowObject);
                                // Clearing the shared error after showing it keeps a later attempt
                                // from showing the same text again.
                                Constants.LOGIN_ACCESS_ERROR = string.Empty;
                            }
                            #endregion
                        }
                    }
                    else if (oc_loginScreenControl != null)
                    {
                        WebBrowserControl.Navigate("about:blank");
                        ProgressBar.Visibility = Visibility.Collapsed;
                        txtBlkProgressBar.Visibility = Visibility.Collapsed;
                        Close();
                        if (Constants.SESSION_ID != string.Empty)
                        {
                            oc_loginScreenControl.LoginWithGoogleAuthentication(siteURL);
                        }
                        else
                        {
                            #region For Login error
                            if (string.IsNullOrEmpty(Constants.LOGIN_ACCESS_ERROR))
                            {
                                ConnectorHelper.ShowMessage("Your account has been deactivated. Please contact your domain administrator to re-activate your account.", resBundle.GetString("CommonResourceBundle", "str_dortevan"), "OK", "Error", oc_loginScreenControl.oC_UC_Login.uC_LoginScreen.MainFrameControl.mainApplicationWindowObject);
                            }
                            else
                            {
                                ConnectorHelper.ShowMessage(Constants.LOGIN_ACCESS_ERROR, resBundle.GetString("CommonResourceBundle", "str_dortevan"), "OK", "Error", oc_loginScreenControl.oC_UC_Login.uC_LoginScreen.MainFrameControl.mainApplicationWindowObject);
                                // Cleared after display for the same reason as in the branch
                                // above.
                                Constants.LOGIN_ACCESS_ERROR = string.Empty;
                            }
                            #endregion
                        }
                    }
                }
            }
        }
        #endregion

        #region Region ValidateCookie
        /// <summary>
        /// Finds the user_session cookie for the URL and takes the session id from its value: %2C
        /// becomes a colon and the part after the first colon is used, e.g. "abc%2Cxyz" gives
        /// "abc:xyz" and then "xyz". The cookieName argument only gates the lookup; the loop
        /// matches the literal name user_session. Returns true for a usable session id or for a
        /// login_access_error cookie, and false otherwise.
        /// </summary>
        public Boolean ValidateCookie(string customSiteURL, string cookieName)
        {
            isSuccess = false;

            CookieCollection cookieCol = ExtractCookiesFromUrl(customSiteURL, cookieName);
            if (cookieCol == null)
            {
                isSuccess = false;
            }
            else
            {
                // Iterate through this collection with the standard foreach loop
                foreach (Cookie currentCookie in cookieCol)
                {
                    if (currentCookie.Name == "user_session")
                    {
                        var temp = currentCookie.Value;
                        temp = temp.Replace("%2C", ":");

                        String[] sessionID = temp.Split(':');
                        // A new id replaces Constants.SESSION_ID only if it differs from the id
                        // stored in the account document; with no document or no stored id, any
                        // differing id is taken. An id equal to the stored one leaves SESSION_ID
                        // unchanged.
                        if (Constants.SESSION_ID != sessionID[1] || sessionID[1] == string.Empty)
                        {
                            if ((mobjAccDocument != null && !string.IsNullOrEmpty(mobjAccDocument.pSessionID) && mobjAccDocument.pSessionID != sessionID[1])
                                || ((mobjAccDocument != null && string.IsNullOrEmpty(mobjAccDocument.pSessionID)) || mobjAccDocument == null)
                                )
                            {
                                Constants.SESSION_ID = sessionID[1];
                                // The id is also kept as a ready-made _felix_session_id cookie
                                // string in Constants.COOKIE.
                                Constants.COOKIE = "_felix_session_id=" + sessionID[1].ToString();
                            }
                        }

                        // With no session id, a login_access_error cookie, URL-decoded into
                        // LOGIN_ACCESS_ERROR, still counts as success so the Navigated handler
                        // closes the window and shows the error; without one the search goes on
                        // and the result stays false.
                        if (string.IsNullOrEmpty(Constants.SESSION_ID))
                        {
                            foreach (Cookie internalCookie in cookieCol)
                            {
                                if (internalCookie.Name == "login_access_error")
                                {
                                    Constants.LOGIN_ACCESS_ERROR = Uri.UnescapeDataString(internalCookie.Value);
                                    isSuccess = true;
                                    break;
                                }
                            }

                            if (isSuccess)
                            {
                                break;
                            }
                        }
                        else
                        {
                            isSuccess = true;
                            break;
                        }
                    }


                }
            }

            return isSuccess;
        }
        #endregion

        #region Region ExtractCookiesFromUrl
        /// <summary>
        /// Returns the cookies for the site root of url, or null when no cookie text contains
        /// cookieName or when any step throws, for example when Uri cannot parse url.
        /// </summary>
        public CookieCollection ExtractCookiesFromUrl(string url, string cookieName)
        {
            try
            {
                CookieContainer cookieContainer = ExtractCookieContainerFromUrl(url, cookieName);

                if (cookieContainer != null)
                {
                    Uri baseUri = new Uri(url);
                    Uri bUri = new Uri(baseUri, "/");

                    return cookieContainer.GetCookies(bUri);
                }
                else
                {
                    return null;
                }
            }
            catch
            {
                return null;
            }

        }
        #endregion

        #region Region ExtractCookieContainerFromUrl
        /// <summary>
        /// Reads the raw cookie string for the site root and turns it into a CookieContainer.
        /// Returns null when cookieName is empty, when no cookies come back, or when the text does
        /// not contain cookieName; this is a substring test over the whole string.
        /// </summary>
        public CookieContainer ExtractCookieContainerFromUrl(string url, string cookieName)
        {
            if (string.IsNullOrEmpty(cookieName)) return null;

            Uri baseUri = new Uri(url);
            Uri bUri = new Uri(baseUri, "/");

            var cookie = GetCookie(bUri.ToString(), null);
            if (string.IsNullOrEmpty(cookie)) return null;
            if (!cookie.Contains(cookieName)) return null;

            // WinINet separates cookies with "; " while SetCookies takes comma-separated cookies,
            // so "a=1; b=2" becomes "a=1,b=2".
            cookie = cookie.Replace("; ", ",").Replace(";", ",");

            CookieContainer container = new CookieContainer();
            container.SetCookies(bUri, cookie);

            return container;

        }

        #endregion

        private void txtDomainURL_KeyDown(object sender, KeyEventArgs e)
        {
            
        }

        #region Region GetCookie
        /// <summary>
        /// Reads all cookies for url, HttpOnly ones included, from WinINet. The first call uses a
        /// 512-character buffer. If it fails, datasize has been updated by WinINet and a second
        /// call uses a buffer of that size. Null is returned when datasize is negative or the
        /// second call also fails.
        /// </summary>
        public string GetCookie(string url, string cookieName)
        {
            int datasize = 512;
            var cookieData = new StringBuilder(datasize);
            if (!InternetGetCookieEx(url, cookieName, cookieData, ref datasize, INTERNET_COOKIE_HTTPONLY, IntPtr.Zero))
            {
                if (datasize < 0)
                    return null;
                cookieData = new StringBuilder(datasize);
                if (!InternetGetCookieEx(url, null, cookieData, ref datasize, INTERNET_COOKIE_HTTPONLY, IntPtr.Zero))
                    return null;
            }
            return cookieData.ToString();
        }
        #endregion

        #region Region IsURLaddressValid
        public Boolean IsURLaddressValid(string pURL)
        {
            String pattern = pURL;
            Regex validateURLaddressRegex = new Regex(
                            @"((?:(?:https?|ftp|gopher|telnet|file|notes|ms-help):"
                            + @"(?:\/\/|\\\\)(?:www\.)?|www\.)[\w\d:#@%/;$()~_?\+,\-=\\\.&]+)");

            Match validateURLaddressMatch = validateURLaddressRegex.Match(pattern);


            if (validateURLaddressMatch.Success && validateURLaddressMatch.ToString().ToUpper() == pattern.ToUpper())
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        #endregion

        #region Region IsEmailaddressValid
        public Boolean IsEmailaddressValid(string EmailId)
        {
            String pattern = EmailId;
            Regex validateEmailIDRegex = new Regex(
                @"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,4})+)$"
                );

            Match validateEmailIDMatch = validateEmailIDRegex.Match(pattern);

            if (validateEmailIDMatch.Success)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion

        #region Region Action Button Actions
        /// <summary>
        /// Checks the typed domain and starts sign-in, in this order: empty text and email-like
        /// text are rejected, the scheme is forced to https, the result must pass
        /// IsURLaddressValid, then the browser opens the site's /gapps path. Validation messages
        /// are owned by whichever login control is set; with neither set they are skipped and the
        /// method just returns.
        /// </summary>
        public void btnOk_Click(Object sender, RoutedEventArgs e)
        {
            try
            {
                siteURL = txtDomainURL.Text.Trim();
                if (siteURL == string.Empty)
                {
                    if (loginScreenControl != null)
                        ConnectorHelper.ShowMessage("Please enter a valid domain URL.", resBundle.GetString("CommonResourceBundle", "str_dortevan"), "OK", "Error", loginScreenControl.MainFrameControl.mainApplicationWindowObject);
                    else if (oc_loginScreenControl != null)
                        ConnectorHelper.ShowMessage("Please enter a valid domain URL.", resBundle.GetString("CommonResourceBundle", "str_dortevan"), "OK", "Error", oc_loginScreenControl.oC_UC_Login.uC_LoginScreen.MainFrameControl.mainApplicationWindowObject);
                    return;
                }

                if (IsEmailaddressValid(siteURL))
                {
                    if (loginScreenControl != null)
                        ConnectorHelper.ShowMessage("Please check the URL you have entered.", resBundle.GetString("CommonResourceBundle", "str_dortevan"), "OK", "Error", loginScreenControl.MainFrameControl.mainApplicationWindowObject);
                    else if (oc_loginScreenControl != null)
                        ConnectorHelper.ShowMessage("Please check the URL you have entered.", resBundle.GetString("CommonResourceBundle", "str_dortevan"), "OK", "Error", oc_loginScreenControl.oC_UC_Login.uC_LoginScreen.MainFrameControl.mainApplicationWindowObject);
                    return;
                }

               
                   if (!siteURL.StartsWith("http"))
                    {
                        siteURL = "https://" + siteURL;
                    }

                    if (siteURL.StartsWith("http://"))
                    {
                        siteURL = siteURL.Replace("http://", "https://");
                    }

                    if (!IsURLaddressValid(siteURL))
                    {
                        if (loginScreenControl != null)
                            ConnectorHelper.ShowMessage("Please check the URL you have entered.", resBundle.GetString("CommonResourceBundle", "str_dortevan"), "OK", "Error", loginScreenControl.MainFrameControl.mainApplicationWindowObject);
                        else if (oc_loginScreenControl != null)
                            ConnectorHelper.ShowMessage("Please check the URL you have entered.", resBundle.GetString("CommonResourceBundle", "str_dortevan"), "OK", "Error", oc_loginScreenControl.oC_UC_Login.uC_LoginScreen.MainFrameControl.mainApplicationWindowObject);
                        return;
                    }

                    googlePageCount = 0;
                    // Navigate takes extra headers as CRLF-terminated lines, hence the trailing
                    // \r\n; the query also carries is_desktop=true.
                    String headers = "User-Agent: iPhone\r\n";
                    WebBrowserControl.Navigate(siteURL + "/gapps?openId=&is_desktop=true", null, null, headers);
                    //The above code navigates to the mobile Google Login page.
                    WebBrowserControl.Visibility = Visibility.Visible;
                    btnOk.Visibility = Visibility.Collapsed;
                    label2.Visibility = Visibility.Collapsed;
                    txtDomainURL.Visibility = Visibility.Collapsed;
                    this.Height = 500;
                    WebBrowserControl.Height = 500;
                

            }
            catch (UriFormatException)
            {
                // Messages from these catch blocks have no owner window, unlike the validation
                // messages above.
                ConnectorHelper.ShowMessage("Please check the URL you have entered.", resBundle.GetString("CommonResourceBundle", "str_dortevan"), "OK", "Error");
                return;
            }
            catch (Exception)
            {
                ConnectorHelper.ShowMessage(Constants.UNEXPECTED_ERROR_MESSAGE, resBundle.GetString("CommonResourceBundle", "str_dortevan"), "OK", "Error");
                return;
            }
        }
        #endregion End of Region Action Button Actions

        #region Region WebBrowserControl_Navigating
        /// <summary>
        /// Shows the progress indicators when a navigation starts; LoadCompleted, Closed and a
        /// successful Navigated hide them again.
        /// </summary>
        private void WebBrowserControl_Navigating(object sender, System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
            if (ProgressBar.Visibility == System.Windows.Visibility.Collapsed)
            {
                ProgressBar.Visibility = System.Windows.Visibility.Visible;
                txtBlkProgressBar.Visibility = System.Windows.Visibility.Visible;
            }
            
            
        }
        #endregion Endof WebBrowserControl_Navigating

        #region Region WebBrowserControl_LoadCompleted
        private void WebBrowserControl_LoadCompleted(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            ProgressBar.Visibility = System.Windows.Visibility.Collapsed;
            txtBlkProgressBar.Visibility = System.Windows.Visibility.Collapsed;
            // The Google image is hidden after the first page load, and nothing in this class
            // shows it again.
            imgGoogle.Visibility = System.Windows.Visibility.Collapsed;
        }
        #endregion

        #region Region imgInfo_MouseLeftButtonDown
        /// <summary>
        /// Opens the help page with the system's default handler; a failure is only written to the
        /// log.
        /// </summary>
        private void imgInfo_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                System.Diagnostics.ProcessStartInfo Info = new System.Diagnostics.ProcessStartInfo();
                Info.FileName = "http://chatvendor.example/help/";
                System.Diagnostics.Process.Start(Info);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("imgInfo_MouseLeftButtonDown" + ex.Message, LoggingLevel.ERROR);
            }
        }
        #endregion

        #region Region refreshResourceBundleUI
        public void refreshResourceBundleUI()
        {
            // The label color comes from the resource bundle's DefaultMSForegroundColor entry.
            label2.Foreground = new SolidColorBrush(Helper.returnBrushColor(resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));
        }
        #endregion End of Region  refreshResourceBundleUI

        #region Tectbox Events
        /// <summary>
        /// An empty box gets hint text in Brushes.Gray, and that same brush instance is the marker
        /// GotKeyboardFocus checks by reference to tell the hint from real input.
        /// </summary>
        private void txtDomainURL_LostFocus(object sender, RoutedEventArgs e)
        {
            if (txtDomainURL.Text.Length == 0)
            {
                txtDomainURL.Text = "e.g. company.fenrodor.com";
                txtDomainURL.Foreground = Brushes.Gray;
            }
        }

        /// <summary>
        /// Clears only the gray hint, so typed or saved text, which is set in the input color,
        /// stays when the box gains focus.
        /// </summary>
        private void txtDomainURL_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (txtDomainURL.Foreground == Brushes.Gray)
            {
                txtDomainURL.Text = "";
                txtDomainURL.Foreground = _converter.ConvertFromString("#FF420584") as Brush;
            }
        }
        #endregion
    }
}
