/*
 * Sends one HTTP request to the URL an instance was built with and returns either the body as text
 * or the raw response stream for a download. Both public methods build the request in
 * CreateRequest, which refuses to send when either static flag is false, adds the cookie and
 * writes any non-GET body. Any failure, that refusal included, goes through ReadError, which
 * prefers the server's reply body to the exception message, so neither method throws to its
 * caller.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace SeldaTra
{
    /// <summary>
    /// Sends one request to the server with HttpWebRequest. Nothing is sent in offline mode or
    /// without a network; the session cookie (_felix_session_id=...) goes in mstrCookie.
    /// </summary>
    public class SoldaFenWrapper
    {
        /// <summary>
        /// Static, so clearing either flag stops the requests of every instance at once.
        /// </summary>
        public static bool mblnIsOnlineMode = true;
        public static bool mblnIsNetWorkConnected = true;

        public string mstrCookie = string.Empty;
        public bool mblnIsTimerRequest;
        public string mstrServerURL;
        public string mstrRequestURL;

        public SoldaFenWrapper(bool pblnIsTimerRequest, string pstrServerURL, string pstrRequestURL)
        {
            mblnIsTimerRequest = pblnIsTimerRequest;
            mstrServerURL = pstrServerURL;
            mstrRequestURL = pstrRequestURL;
        }

        private HttpWebRequest CreateRequest(string pstrRequestMethod, string pstrRequestText)
        {
            // This WebException carries no response, so the error text that callers get back is
            // "Offline".
            if (!mblnIsOnlineMode || !mblnIsNetWorkConnected)
                throw new WebException("Offline");
            HttpWebRequest lobjRequest = (HttpWebRequest)WebRequest.Create(mstrRequestURL);
            lobjRequest.Method = pstrRequestMethod;
            if (!string.IsNullOrEmpty(mstrCookie))
                lobjRequest.Headers[HttpRequestHeader.Cookie] = mstrCookie;
            if (pstrRequestMethod != "GET")
            {
                byte[] lbytBody = Encoding.UTF8.GetBytes(pstrRequestText ?? string.Empty);
                // For example, "{\"a\":1}" is sent as application/json and "a=1&b=2" as a form; a
                // null or empty body has zero bytes, so the length check keeps TrimStart from
                // being called on null and the type falls back to form-urlencoded.
                lobjRequest.ContentType = lbytBody.Length > 0 && pstrRequestText.TrimStart().StartsWith("{") ? "application/json" : "application/x-www-form-urlencoded";
                lobjRequest.ContentLength = lbytBody.Length;
                using (Stream lobjStream = lobjRequest.GetRequestStream())
                    lobjStream.Write(lbytBody, 0, lbytBody.Length);
            }
            return lobjRequest;
        }

        private static string ReadError(Exception ex)
        {
            WebException lobjWebEx = ex as WebException;
            // HttpWebRequest throws WebException for error statuses such as 404 or 500 with the
            // reply attached, and that reply's body is returned instead of the generic message.
            if (lobjWebEx != null && lobjWebEx.Response != null)
                using (StreamReader lobjReader = new StreamReader(lobjWebEx.Response.GetResponseStream()))
                    return lobjReader.ReadToEnd();
            return ex.Message;
        }

        /// <summary>
        /// The response body; on failure an empty string with the server's reply (or the error
        /// text) in pstrServerError.
        /// </summary>
        public string GetResponse(string pstrRequestMethod, string pstrRequestText, out string pstrServerError, bool pblnIsRetry = false)
        {
            pstrServerError = string.Empty;
            try
            {
                using (HttpWebResponse lobjResponse = (HttpWebResponse)CreateRequest(pstrRequestMethod, pstrRequestText).GetResponse())
                using (StreamReader lobjReader = new StreamReader(lobjResponse.GetResponseStream()))
                    return lobjReader.ReadToEnd();
            }
            catch (Exception ex)
            {
                pstrServerError = ReadError(ex);
                Helper.WriteToLogFile("SoldaFenWrapper.GetResponse " + mstrRequestURL + " " + ex.Message, LoggingLevel.Error);
            }
            return string.Empty;
        }

        /// <summary>
        /// The response stream of a download: pintStatus 0 when the server answered 200, and the
        /// version from "file_version_no=" in the final URL (-1 when absent); null on failure with
        /// the error in pstrResponse.
        /// </summary>
        public Stream GetResponseStream(string pstrRequestMethod, string pstrRequestText, out int pintStatus, out int pintCurrentVersion, ref string pstrResponse, out long plngContentLength)
        {
            pintStatus = -1;
            pintCurrentVersion = -1;
            plngContentLength = 0;
            try
            {
                HttpWebResponse lobjResponse = (HttpWebResponse)CreateRequest(pstrRequestMethod, pstrRequestText).GetResponse();
                // A status that raises no exception but is not 200, such as 204, gives 1.
                pintStatus = lobjResponse.StatusCode == HttpStatusCode.OK ? 0 : 1;
                // ResponseUri is the address after any redirects. With "?id=5&file_version_no=12"
                // the version is 12; a value that isn't a number gives 0, because TryParse writes
                // 0 when it fails, and if the key appears more than once the last one wins.
                foreach (string lstrPart in lobjResponse.ResponseUri.Query.TrimStart('?').Split('&'))
                    if (lstrPart.StartsWith("file_version_no="))
                        int.TryParse(lstrPart.Substring("file_version_no=".Length), out pintCurrentVersion);
                plngContentLength = lobjResponse.ContentLength;
                // The response is not disposed here: the caller owns the returned stream, and
                // closing it releases the connection.
                return lobjResponse.GetResponseStream();
            }
            catch (Exception ex)
            {
                pstrResponse = ReadError(ex);
                Helper.WriteToLogFile("SoldaFenWrapper.GetResponseStream " + mstrRequestURL + " " + ex.Message, LoggingLevel.Error);
            }
            return null;
        }
    }
}
