/*
 * Shows an embedded browser that walks the user through Google or LinkedIn sign-in, picks the
 * authorization code out of the page that follows consent, and imports that account's contacts
 * into the main window. A caller first runs GetGoogleContacts or GetLinkdinContacts, which sizes
 * the window, records the provider in WebbrowserID and opens its consent page. Each finished page
 * load goes through GetAuthPinCode. Once a code is found, ProcessContacts runs off the UI thread
 * to trade it for an access token and fetch contacts. The results are then marshalled back through
 * the Dispatcher to show an import count on MainFrame and close this window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using DorteVan.HelperClasses;
using SeldaTra;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for WebbrowserAuthenticate.xaml
    /// </summary>
    public partial class WebbrowserAuthenticate : Window
    {
        /// <summary>
        /// Holds the authorization code from the last page that carried one. It is set to empty on
        /// every load that yields no code, and the contact methods do nothing while it is empty.
        /// </summary>
        public string AuthPin = string.Empty;
        private MainFrame MainFrameControl;
        /// <summary>
        /// Set only by the two entry methods and read by ProcessContacts to pick a provider. If
        /// neither entry method ran, it stays empty and ProcessContacts does nothing.
        /// </summary>
        private string WebbrowserID = string.Empty;
        public WebbrowserAuthenticate(MainFrame MainFrameControl)
        {
            InitializeComponent();
            this.MainFrameControl = MainFrameControl;
        }

        public void GetGoogleContacts()
        {
            try
            {
                this.Height = 650;
                this.Width = 500;
                this.WebbrowserID = "Google";
                this.Title = "Connect with Google";
                this.AuthBrowser.Navigate(new Uri("https://accounts.google.com/o/oauth2/auth?response_type=code&client_id=YOUR_GOOGLE_CLIENT_ID&redirect_uri=urn:ietf:wg:oauth:2.0:oob&scope=https://www.googleapis.com/auth/contacts&access_type=offline&approval_prompt=auto"));
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GetGoogleContacts Ex_" + ex.Message.ToString(), SeldaTra.LoggingLevel.High, null, true);
            }
        }

        public void GetLinkdinContacts()
        {
            try
            {
                this.Height = 650;
                this.Width = 450;
                this.WebbrowserID = "Linkedin";
                this.Title = "Connect with LinkedIn";
                this.AuthBrowser.Navigate(new Uri("https://www.linkedin.com/uas/oauth2/authorization?response_type=code&client_id=YOUR_LINKEDIN_CLIENT_ID&scope=r_network w_messages&redirect_uri=" + Helper.GetLinedinRedirectURI(MainFrameControl.getDomainNameFromSelectedSite()) + "&state=STATE"));
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GetLinkdinContacts Ex_" + ex.Message.ToString(), SeldaTra.LoggingLevel.High, null, true);
            }
        }

        private void AuthBrowser_LoadCompleted(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            try
            {
                // This handler runs for every page the browser finishes, including sign-in and
                // consent screens. Most of those return false, so work starts only on the page
                // that carries the code.
                bool result = this.GetAuthPinCode(e.Uri);
                if (result)
                {
                    SetPogreesbarVisible();
                    DoWorkOneArgDelegate objtestdelegate = new DoWorkOneArgDelegate(this.ProcessContacts);
                    // Runs the token exchange and contact fetch on a thread-pool thread so the
                    // window stays responsive. From here on, any UI change has to go through the
                    // Dispatcher.
                    objtestdelegate.BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                SetPogreesbarCollpased();
                Helper.WriteToLogFile("AuthBrowser_LoadCompleted Ex_" + ex.Message.ToString(), SeldaTra.LoggingLevel.High, null, true);
            }
        }
        public void ProcessContacts()
        {
            // Provider strings must match exactly what the entry methods assign.
            if (this.WebbrowserID == "Google")
            {
                GetGoogleContatcts();
            }
            else if (this.WebbrowserID == "Linkedin")
            {
                GetLinkedinContacts();
            }

        }

        /// <summary>
        /// Its signature matches ProcessContacts, which lets that method be started asynchronously
        /// through BeginInvoke.
        /// </summary>
        private delegate void DoWorkOneArgDelegate();

        public void GetGoogleContatcts()
        {
            try
            {
                if (this.AuthPin != string.Empty)
                {
                    // The provider name passed to GetAccessToken selects which token exchange is
                    // made. An empty result is treated as failure and shows the browser again.
                    AuthenticationAccesstoken objack = new AuthenticationAccesstoken(this.MainFrameControl);
                    string accesstoken = objack.GetAccessToken(this.AuthPin, "Google");
                    if (accesstoken != string.Empty)
                    {
                        this.MainFrameControl.chatColleaguesListControl.autoFetchContact_Google = true;
                        this.MainFrameControl.chatColleaguesListControl.GetGoogleContacts(accesstoken,true);
                        // Runs on the worker thread after the fetch, so the count display and
                        // Close are queued onto the UI thread at Background priority.
                        this.Dispatcher.BeginInvoke((System.Action)(() =>
                        {
                            try
                            {
                                this.MainFrameControl.gridImportContatsMessage.Visibility = Visibility.Visible;
                                string importcount = "No";
                                // Adds the same-group and other-group counts; for example, 3 + 2
                                // gives "5 Contacts Imported", and a total of 0 gives "No Contacts
                                // Imported".
                                int contactcount = this.MainFrameControl.chatColleaguesListControl.SameGroupGoogleContatsCount + this.MainFrameControl.chatColleaguesListControl.OtherGroupGoogleContatsCount;
                                if (contactcount > 0)
                                {
                                    importcount = contactcount.ToString();
                                }
                                string importMessage = String.Format("{0} Contacts Imported", importcount);
                                this.MainFrameControl.txtMessageImportContats.Text = importMessage;
                                // Starts the MainFrame timer that later hides the import message
                                // shown above.
                                this.MainFrameControl.MessageImportContactscollGridHideTimer.Start();
                                this.ProgressBar.Visibility = Visibility.Collapsed;
                                this.lblfetchcontact.Visibility = Visibility.Collapsed;
                                this.Close();
                            }
                            catch (Exception ex)
                            {
                                Helper.WriteToLogFile("WebBrowserAuthenticate.cs  GetGoogleContatcts Ex_" + ex.Message, SeldaTra.LoggingLevel.High);
                            }
                        }), System.Windows.Threading.DispatcherPriority.Background);
                    }
                    else
                    {
                        SetPogreesbarCollpased();
                    }
                }
            }
            catch (Exception ex)
            {
                SetPogreesbarCollpased();
                Helper.WriteToLogFile("webbrowserauthenticate_Closed Ex_" + ex.Message.ToString(), SeldaTra.LoggingLevel.High, null, true);
            }
        }

        /// <summary>
        /// Can be called from any thread, because the visibility changes are queued on this
        /// window's Dispatcher. It hides the browser behind a progress bar while contacts load.
        /// </summary>
        public void SetPogreesbarVisible()
        {
            this.Dispatcher.BeginInvoke((System.Action)(() =>
            {
                try
                {
                    this.ProgressBar.Visibility = Visibility.Visible;
                    this.lblfetchcontact.Visibility = Visibility.Visible;
                    this.AuthBrowser.Visibility = Visibility.Collapsed;
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("WebBrowserAuthenticate.cs  SetPogreesbarVisible Ex_" + ex.Message, SeldaTra.LoggingLevel.High);
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// Reverses SetPogreesbarVisible so the user sees the browser again after a failed token
        /// exchange or an exception.
        /// </summary>
        public void SetPogreesbarCollpased()
        {
            this.Dispatcher.BeginInvoke((System.Action)(() =>
            {
                try
                {
                    this.ProgressBar.Visibility = Visibility.Collapsed;
                    this.lblfetchcontact.Visibility = Visibility.Collapsed;
                    this.AuthBrowser.Visibility = Visibility.Visible;
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("WebBrowserAuthenticate.cs  SetPogreesbarCollpased Ex_" + ex.Message, SeldaTra.LoggingLevel.High);
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        public void GetLinkedinContacts()
        {
            try
            {
                if (this.AuthPin != string.Empty)
                {
                    AuthenticationAccesstoken objack = new AuthenticationAccesstoken(this.MainFrameControl);
                    string accesstoken = objack.GetAccessToken(this.AuthPin, "Linkedin");

                    if (accesstoken != string.Empty)
                    {
                        // Unlike the Google path, this path also fetches the LinkedIn company name
                        // with the same token before loading contacts.
                        objack.GetLinkedinCompanyname(accesstoken);
                        this.MainFrameControl.chatColleaguesListControl.autoFetchContact_Linkedin = true;
                        this.MainFrameControl.chatColleaguesListControl.GetLinkedinContacts(accesstoken);
                        this.Dispatcher.BeginInvoke((System.Action)(() =>
                        {
                            try
                            {
                                this.MainFrameControl.gridImportContatsMessage.Visibility = Visibility.Visible;
                                string importcount = "No";
                                int contactcount = this.MainFrameControl.chatColleaguesListControl.SameGroupLinkedinContatsCount + this.MainFrameControl.chatColleaguesListControl.OtherGroupLinkedinContatsCount;
                                if (contactcount > 0)
                                {
                                    importcount = contactcount.ToString();
                                }
                                string importMessage = String.Format("{0} Contacts Imported", importcount);
                                this.MainFrameControl.txtMessageImportContats.Text = importMessage;
                                this.MainFrameControl.MessageImportContactscollGridHideTimer.Start();
                                this.ProgressBar.Visibility = Visibility.Collapsed;
                                this.lblfetchcontact.Visibility = Visibility.Collapsed;
                                // The invite-colleagues menu action for LinkedIn runs only when
                                // MainFrame has a chatAddMenuBar, and it runs before this window
                                // closes.
                                if (this.MainFrameControl.chatAddMenuBar != null)
                                {
                                    this.MainFrameControl.headertabUserControl.mnuInviteColleagues_Click("Linkedin", null);
                                }
                                this.Close();
                            }
                            catch (Exception ex)
                            {
                                Helper.WriteToLogFile("WebBrowserAuthenticate.cs  GetLinkedinContacts Ex_" + ex.Message, SeldaTra.LoggingLevel.High);
                            }
                        }), System.Windows.Threading.DispatcherPriority.Background);

                    }
                    else
                    {
                        SetPogreesbarCollpased();
                    }
                }
            }
            catch (Exception ex)
            {
                SetPogreesbarCollpased();
                Helper.WriteToLogFile("Linkedincontacts_Closed Ex_" + ex.Message.ToString(), SeldaTra.LoggingLevel.High, null, true);
            }
        }
        /// <summary>
        /// Returns true and fills AuthPin when the loaded address belongs to a known provider and
        /// carries a code. Every other page, and any exception, leads to the reset at the end and
        /// returns false.
        /// </summary>
        public bool GetAuthPinCode(System.Uri AuthorizeURI)
        {
            try
            {
                // For Google, the code is read from the page itself, from the element with id
                // "code", rather than from the address. Pages whose query contains "oauth_token"
                // are skipped.
                if (AuthorizeURI.AbsoluteUri.StartsWith("https://accounts.google.com/o/oauth2/approval"))
                {
                    if (!AuthorizeURI.Query.Contains("oauth_token"))
                    {
                        mshtml.HTMLDocument htmlDocument = (mshtml.HTMLDocument)this.AuthBrowser.Document;
                        mshtml.IHTMLElement codeElement = htmlDocument.getElementById("code");
                        if (codeElement != null)
                        {
                            mshtml.HTMLInputElement objinput = codeElement as mshtml.HTMLInputElement;
                            this.AuthPin = objinput.value;
                            return true;
                        }
                    }
                }
                else if (AuthorizeURI.AbsoluteUri.StartsWith(Helper.GetLinedinRedirectURI_WithoutCookie(MainFrameControl.getDomainNameFromSelectedSite())))
                {
                    System.Uri urlApp = new System.Uri(AuthorizeURI.AbsoluteUri);
                    string urlQueryPart = urlApp.Query;
                    System.Collections.Specialized.NameValueCollection nvcFromProviderName = new System.Collections.Specialized.NameValueCollection();
                    // Splits the query into name=value pairs and trims the leading '?' from the
                    // first name. For example, "?code=abc&state=STATE" yields code=abc and
                    // state=STATE; a pair without '=' is ignored.
                    string[] strNvc = urlQueryPart.Split('&');
                    foreach (string strName in strNvc)
                    {
                        string[] strValueNvc = strName.Split('=');
                        if (strValueNvc.Length > 1)
                        {
                            string name = strValueNvc[0].Trim('?', ' ');
                            string value = strValueNvc[1].Trim();
                            nvcFromProviderName.Add(name, value);
                        }
                    }
                    string stroauth_token = "code";
                    if (nvcFromProviderName[stroauth_token] != null)
                    {
                         this.AuthPin = nvcFromProviderName[stroauth_token];
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GetAuthPinCode Ex_" + ex.Message.ToString(), SeldaTra.LoggingLevel.High, null, true);
            }
            // This reset is reached on every path that did not return true, so a stale code from
            // an earlier page is never reused.
            this.AuthPin = string.Empty;
            return false;
        }
    }
}
