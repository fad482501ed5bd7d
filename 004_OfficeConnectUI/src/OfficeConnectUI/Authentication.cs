/*
 * Runs browser-based sign-in for three cloud repositories and keeps the resulting tokens on the
 * object. A caller hands a WebBrowser to GetToken, which navigates to the provider's consent page,
 * and then passes navigation events to IsValidResponse. IsValidResponse watches the landed URL
 * and, once the provider redirects back, trades what it received for an access token in a
 * server-to-server request. Box and Google Drive use an OAuth 2 authorization-code exchange and
 * also keep a refresh token. Dropbox uses an OAuth 1.0 request-token/access-token pair signed with
 * HMAC-SHA1, so its GetToken must run before IsValidResponse to fill the temporary token fields.
 * On denial or failure the dialog in parentWindow is closed when it is set.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Windows;
using System.Net;
using System.Security.Cryptography;
using SeldaTra;


namespace OfficeConnectUI
{
    /// <summary>
    /// Base Authentication for Sync based repository
    /// </summary>
    public abstract class RepositoryAuthenticate
    {
        public RepositoryType repositoryType;
        /// <summary>
        /// Starting address: the full authorize URL for Box and Google, but only the OAuth base
        /// path for Dropbox, to which "request_token" and "authorize?" are appended.
        /// </summary>
        public string serverUrl;
        /// <summary>
        /// Empty until a token exchange succeeds; then it holds the access token parsed from the
        /// provider's reply.
        /// </summary>
        public string responseToken;
        /// <summary>
        /// Each constructor stores the client ID or app key here, and it is sent as client_id or
        /// oauth_consumer_key.
        /// </summary>
        public string accessToken;
        /// <summary>
        /// Dialog hosting the browser, assigned from outside; it is closed on denial or failure
        /// only when it is not null.
        /// </summary>
        public BrowserAuthentication parentWindow;

        /// <summary>
        /// Abstract method
        /// </summary>
        /// <param name="browserControl"></param>

        public abstract void GetToken(WebBrowser browserControl);

        /// <summary>
        /// Inspects one navigation result; returns true once the redirect carrying the grant was
        /// handled, filling the token fields as a side effect.
        /// </summary>
        public abstract bool IsValidResponse(object sender, WebBrowserNavigatedEventArgs e);
    }

    /// <summary>
    /// Box Authentication class
    /// </summary>
    class BoxAuthentication : RepositoryAuthenticate
    {
        public string serverAuthUrl;
        /// <summary>
        /// Client secret sent in the body of the token exchange.
        /// </summary>
        public string secretToken = string.Empty;
        /// <summary>
        /// Authorization code cut from the redirect URL; it is kept after the exchange.
        /// </summary>
        public string code = string.Empty;
        /// <summary>
        /// Added for refresh token expired issue
        /// </summary>
        public string refreshToken = string.Empty;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="secretKey"></param>
        /// <param name="pserverURL"></param>
        public BoxAuthentication(string clientID, string secretKey, string pserverURL)
            : base()
        {
            repositoryType = RepositoryType.Box;
            string serverUrlPath = pserverURL;
            if (!serverUrlPath.StartsWith("http"))
            {
                serverUrlPath = "https://" + pserverURL;
            }
            // Box sends the user back to redirect_uri with code=... appended, which
            // IsValidResponse looks for.
            serverUrl = string.Format("https://www.box.com/api/oauth2/authorize?client_id={0}&response_type=code&redirect_uri={1}/user/settings/services/update?provider=Box.Net", clientID, serverUrlPath);
            responseToken = string.Empty;
            accessToken = clientID;
            secretToken = secretKey;
        }

        /// <summary>
        /// Call browser to get code
        /// </summary>
        /// <param name="browserControl"></param>
        public override void GetToken(WebBrowser browserControl)
        {
           
            // Only starts navigation; the result arrives later through the browser's navigation
            // events handled by IsValidResponse.
            browserControl.Navigate(serverUrl);
        }

        public override bool IsValidResponse(object sender, WebBrowserNavigatedEventArgs e)
        {
            bool isValidResponse = false;


            int ipos = -1;
            string documentURL = e.Url.ToString();
            // Any navigated URL containing "code=" is treated as the redirect back from Box.
            if (documentURL.Contains("code="))
            {
                ipos = documentURL.IndexOf("code=");
                if (ipos > -1)
                {
                    // Adding 5 skips the length of "code="; the value then ends at the next "&".
                    // Example: "...provider=Box.Net&code=abc123&state=s" gives "abc123".
                    code = documentURL.Substring(ipos + 5);
                    if (code.Contains("&"))
                    {
                        code = code.Substring(0, code.IndexOf("&"));
                    }
                    string requestresult = string.Empty;
                    bool isError;
                    string url = "https://www.box.com/api/oauth2/token/";
                    // Exchanges the code for tokens with a form-encoded POST; requestresult
                    // receives the reply body and isError reports failure.
                    SoldaFen lclsMangoWebRequest = new SoldaFen(string.Empty, url);
                    string contentdata = "grant_type=authorization_code&code=" + code + "&client_id=" + accessToken + "&client_secret=" + secretToken;
                    lclsMangoWebRequest.GetResponse("POST", contentdata, out requestresult, out isError, null);
                    if (!isError)
                    {
                        if (requestresult != string.Empty)
                        {

                            // The JSON reply is scanned as text, not parsed, so it matches only
                            // the compact form access_token":" with no space after the colon.
                            if (requestresult.Contains("access_token\":\""))
                            {
                                ipos = requestresult.IndexOf("access_token\":\"");
                                if (ipos > -1)
                                {

                                    // 15 is the length of access_token":" so the substring starts
                                    // at the token value, which is then cut at its closing quote.
                                    responseToken = requestresult.Substring(ipos + 15);
                                    if (responseToken.Contains("\""))
                                    {
                                        responseToken = responseToken.Substring(0, responseToken.IndexOf("\""));
                                    }

                                }
                            }
                            // Added for refresh token expired issue
                            if (requestresult.Contains("refresh_token\":\""))
                            {
                                ipos = requestresult.IndexOf("refresh_token\":\"");
                                if (ipos > -1)
                                {

                                    // 16 is the length of refresh_token":"; the same quote cutting
                                    // follows.
                                    refreshToken = requestresult.Substring(ipos + 16);
                                    if (refreshToken.Contains("\""))
                                    {
                                        refreshToken = refreshToken.Substring(0, refreshToken.IndexOf("\""));
                                    }

                                }
                            }

                        }
                    }
                    else if (requestresult != string.Empty)
                    {
                        // On failure the reply body is shown in a modal error window; an empty
                        // reply produces no message.
                        ErrorMessageWindow lobjErrorMessageWindow = new ErrorMessageWindow();
                        lobjErrorMessageWindow.ShowInTaskbar = false;
                        lobjErrorMessageWindow.ErrorMessage = requestresult;
                        lobjErrorMessageWindow.Title = "Error";
                        lobjErrorMessageWindow.SetImageProperty("ERROR");
                        lobjErrorMessageWindow.ShowDialog();
                    }
                    // True as soon as a code was found, whether or not the exchange succeeded, so
                    // a true result does not by itself mean responseToken was filled.
                    isValidResponse = true;
                }
            }
            else if (documentURL.Contains("The user has denied access to the scopes requested by the client application."))
            {
                // The denial is recognized by this message appearing in the URL; the dialog is
                // then closed and false is returned.
                if (parentWindow != null)
                    parentWindow.Close();
            }

            return isValidResponse;
        }
    }

    /// <summary>
    /// Dropbox sign-in with OAuth 1.0: GetToken obtains a request token and opens the authorize
    /// page, and IsValidResponse then trades that token for an access token and secret.
    /// </summary>
    class DropBoxAuthentication : RepositoryAuthenticate
    {
        public string secretToken;
        /// <summary>
        /// Request token and its secret from GetToken; IsValidResponse signs the access-token call
        /// with them, so GetToken must have succeeded first.
        /// </summary>
        string temptoken;
        string tempSecretToken;
        /// <summary>
        /// Access-token secret from the final exchange, kept beside responseToken.
        /// </summary>
        public string secretResponseToken = string.Empty;

        public DropBoxAuthentication(string appkey, string appSecretKey)
            : base()
        {
            repositoryType = RepositoryType.Box;
            // Base path only; GetToken appends "request_token" and "authorize?".
            serverUrl = "https://api.dropbox.com/1/oauth/";
            responseToken = string.Empty;
            accessToken = appkey;
            secretToken = appSecretKey;
        }

        public override void GetToken(WebBrowser browserControl)
        {
            try
            {
                Uri uri = new Uri(serverUrl + "request_token");
                var oAuth = new OAuthBase();

                // A fresh nonce and timestamp for each request keep each signature distinct.
                string nonce = oAuth.GenerateNonce();
                string timeStamp = oAuth.GenerateTimeStamp();
                string parameter;
                string normalizedUrl;
                // The first leg is signed with the consumer key and secret alone, so both token
                // arguments are empty; the normalized URL and parameter outputs are not used.
                string signature = oAuth.GenerateSignature(uri, accessToken, secretToken, string.Empty, string.Empty, "GET", timeStamp, nonce, OAuthBase.SignatureTypes.HMACSHA1, out normalizedUrl, out parameter);
                // The signature is percent-escaped before going into the query string; HtmlEncode
                // leaves that form unchanged because it contains no HTML-special characters.
                signature = WebUtility.HtmlEncode(Uri.EscapeDataString(signature));
                // The query parameters repeat the values that were signed; any mismatch would make
                // the server reject the signature.
                var sb = new StringBuilder(uri.ToString());
                sb.AppendFormat("?oauth_consumer_key={0}&", accessToken);
                sb.AppendFormat("oauth_nonce={0}&", nonce);
                sb.AppendFormat("oauth_timestamp={0}&", timeStamp);
                sb.AppendFormat("oauth_signature_method={0}&", "HMAC-SHA1");
                sb.AppendFormat("oauth_version={0}&", "1.0");
                sb.AppendFormat("oauth_signature={0}", signature);
                string requestresult;
                bool isError;
                SoldaFen lclsMangoWebRequest = new SoldaFen("", sb.ToString());
                lclsMangoWebRequest.GetResponse("GET", "", out requestresult, out isError, null);
                if (!isError)
                {
                    string result = requestresult;
                    // The reply is form-encoded pairs; the first pair's value is taken as the
                    // token secret and the second's as the token, so this relies on that order.
                    // Example: "oauth_token_secret=s1&oauth_token=t1" gives tempSecretToken "s1"
                    // and temptoken "t1".
                    string[] oauth_tokens = result.Split(new char[] { '&' });
                    if (oauth_tokens.Length > 0)
                    {
                        string lstrToken = oauth_tokens[1].Substring(oauth_tokens[1].IndexOf('=') + 1);
                        temptoken = lstrToken;
                        tempSecretToken = oauth_tokens[0].Substring(oauth_tokens[0].IndexOf('=') + 1);
                        result = string.Format("oauth_token={0}", lstrToken);
                        string Dropbox_Url = serverUrl + "authorize?" + result;
                        // Only the request token goes to the authorize page; after the user
                        // approves there, the browser lands on a page that IsValidResponse
                        // recognizes.
                        browserControl.Navigate(Dropbox_Url);
                    }
                }
                else
                {
                    // On request failure any reply text is shown, and then the dialog is closed
                    // because no authorize page can be opened.
                    if (requestresult != string.Empty)
                    {
                        ErrorMessageWindow lobjErrorMessageWindow = new ErrorMessageWindow();

                        Helper.CreateModalDialog(lobjErrorMessageWindow);

                        lobjErrorMessageWindow.ErrorMessage = requestresult;
                        lobjErrorMessageWindow.Title = "Error";
                        lobjErrorMessageWindow.SetImageProperty("ERROR");

                        lobjErrorMessageWindow.ShowDialog();
                    }
                    if (parentWindow != null)
                        parentWindow.Close();
                }
            }
            catch (Exception)
            {
                // Any exception in this leg, such as a malformed reply, closes the dialog; nothing
                // is logged.
                if (parentWindow != null)
                    parentWindow.Close();
            }
        }

        public override bool IsValidResponse(object sender, WebBrowserNavigatedEventArgs e)
        {
            bool isValidResponse = false;
            string documentURL = e.Url.ToString();
            // Only these two exact addresses count as the end of approval; other navigations
            // return false and leave the tokens untouched.
            if (documentURL == "https://www.dropbox.com/1/oauth/authorize" || documentURL == "https://www.dropbox.com/home")
            {
                Uri uri = new Uri("https://api.dropbox.com/1/oauth/access_token");
                var oAuth = new OAuthBase();

                string nonce = oAuth.GenerateNonce();
                string timeStamp = oAuth.GenerateTimeStamp();
                string parameter;
                string normalizedUrl;
                // The second leg is signed with the request token and its secret as well as the
                // consumer pair.
                string signature = oAuth.GenerateSignature(uri, accessToken, secretToken, temptoken, tempSecretToken, "POST", timeStamp, nonce, OAuthBase.SignatureTypes.HMACSHA1, out normalizedUrl, out parameter);
                signature = WebUtility.HtmlEncode(Uri.EscapeDataString(signature));
                var sb = new StringBuilder(uri.ToString());
                sb.AppendFormat("?oauth_consumer_key={0}&", accessToken);
                // oauth_token must be the same request token that was signed, or the signature
                // check fails.
                sb.AppendFormat("oauth_token={0}&", temptoken);
                sb.AppendFormat("oauth_nonce={0}&", nonce);
                sb.AppendFormat("oauth_timestamp={0}&", timeStamp);
                sb.AppendFormat("oauth_signature_method={0}&", "HMAC-SHA1");
                sb.AppendFormat("oauth_version={0}&", "1.0");
                sb.AppendFormat("oauth_signature={0}", signature);
                string requestresult = string.Empty;
                bool isError = false;
                SoldaFen lclsMangoWebRequest = new SoldaFen("", sb.ToString());
                lclsMangoWebRequest.GetResponse("POST", "", out requestresult, out isError, null);
                if (!isError)
                {
                    string result = requestresult;
                    string[] authorization_tokens = result.Split(new char[] { '&' });
                    if (authorization_tokens.Length > 0)
                    {
                        // Same pair order as the first leg: the second pair is the access token
                        // and the first is its secret.
                        responseToken = authorization_tokens[1].Substring(authorization_tokens[1].IndexOf('=') + 1);
                        secretResponseToken = authorization_tokens[0].Substring(authorization_tokens[0].IndexOf('=') + 1);
                        isValidResponse = true;
                    }
                }
                else
                {
                    // A failed exchange closes the dialog and returns false.
                    if (parentWindow != null)
                        parentWindow.Close();
                }
            }
            return isValidResponse;
        }
    }

    /// <summary>
    /// Google Drive sign-in using an OAuth 2 authorization code delivered to a configured redirect
    /// URL.
    /// </summary>
    class GoogleDocsAuthentication : RepositoryAuthenticate
    {
        public string secretToken = string.Empty;
        /// <summary>
        /// Sent again in the token exchange, where it has to match the redirect_uri of the
        /// authorize URL.
        /// </summary>
        public string redirectURL = string.Empty;
        public string code = string.Empty;

        /// <summary>
        /// Added for refresh token expired issue
        /// </summary>
        public string refreshToken = string.Empty;
        public GoogleDocsAuthentication(string pstrClientID, string pstrClientSecretKey, string pstrGoogleDriveRedirectURL)
            : base()
        {
            repositoryType = RepositoryType.GoogleDocs;
            redirectURL = pstrGoogleDriveRedirectURL;
            // access_type=offline with approval_prompt=force asks Google to return a refresh token
            // alongside the access token.
            serverUrl = string.Format("https://accounts.google.com/o/oauth2/auth?client_id={0}&approval_prompt=force&state={1}&scope=https://www.googleapis.com/auth/drive&access_type=offline&response_type=code&redirect_uri={2}", pstrClientID, pstrClientSecretKey, pstrGoogleDriveRedirectURL);
            responseToken = string.Empty;
            accessToken = pstrClientID;
            secretToken = pstrClientSecretKey;
        }

        /// <summary>
        /// Call browser to get code
        /// </summary>
        /// <param name="browserControl"></param>
        /// 
        public override void GetToken(WebBrowser browserControl)
        {
            // Navigation only; IsValidResponse picks up the redirect.
            browserControl.Navigate(serverUrl);
        }

        public override bool IsValidResponse(object sender, WebBrowserNavigatedEventArgs e)
        {


            bool isValidResponse = false;
            string documentURL = e.Url.ToString();
            // Unlike the Box check, the code must follow an "&", so a URL with code= as its first
            // query parameter is not matched.
            if (documentURL.Contains("&code="))
            {
                int ipos = documentURL.IndexOf("&code=");
                if (ipos > -1)
                {
                    // 6 is the length of "&code="; everything after it is taken with no cut at a
                    // later "&". Example: "...?state=x&code=4abc" gives "4abc".
                    code = documentURL.Substring(ipos + 6);
                    string requestresult = string.Empty;
                    bool isError;
                    string url = "https://www.googleapis.com/oauth2/v4/token";
                    SoldaFen lclsMangoWebRequest = new SoldaFen(string.Empty, url);
                    // redirect_uri is repeated because the token endpoint checks it against the
                    // authorize request.
                    string contentdata = "grant_type=authorization_code&code=" + code + "&client_id=" + accessToken + "&client_secret=" + secretToken + "&redirect_uri=" + redirectURL;
                    lclsMangoWebRequest.GetResponse("POST", contentdata, out requestresult, out isError, null);
                    if (!isError)
                    {
                        if (requestresult != string.Empty)
                        {

                            // Matches the spaced JSON form "access_token": " with a space after
                            // the colon; 17 is the length of that pattern.
                            if (requestresult.Contains("\"access_token\": \""))
                            {
                                ipos = requestresult.IndexOf("\"access_token\": \"");
                                if (ipos > -1)
                                {

                                    responseToken = requestresult.Substring(ipos + 17);
                                    if (responseToken.Contains("\""))
                                    {
                                        responseToken = responseToken.Substring(0, responseToken.IndexOf("\""));
                                    }

                                }
                            }
                            // Added for refresh token expired issue
                            if (requestresult.Contains("\"refresh_token\": \""))
                            {
                                ipos = requestresult.IndexOf("\"refresh_token\": \"");
                                if (ipos > -1)
                                {

                                    // 18 is the length of "refresh_token": "; the value ends at
                                    // the next quote.
                                    refreshToken = requestresult.Substring(ipos + 18);
                                    if (refreshToken.Contains("\""))
                                    {
                                        refreshToken = refreshToken.Substring(0, refreshToken.IndexOf("\""));
                                    }

                                }
                            }

                        }
                    }
                    else if (requestresult != string.Empty)
                    {
                        ErrorMessageWindow lobjErrorMessageWindow = new ErrorMessageWindow();
                        lobjErrorMessageWindow.ShowInTaskbar = false;
                        lobjErrorMessageWindow.ErrorMessage = requestresult;
                        lobjErrorMessageWindow.Title = "Error";
                        lobjErrorMessageWindow.SetImageProperty("ERROR");
                        lobjErrorMessageWindow.ShowDialog();
                    }
                    // As in the Box class, true means a code was handled, not that tokens were
                    // obtained.
                    isValidResponse = true;
                }
            }
            else if (documentURL.Contains("The user has denied access to the scopes requested by the client application."))
            {
                // Closes the dialog when the denial text appears in the URL; false is returned.
                if (parentWindow != null)
                    parentWindow.Close();
            }

            return isValidResponse;
        }
    }
}
