/*
 * GenerateNonce and GenerateTimeStamp give the values a caller passes back into GenerateSignature,
 * which also hands the normalized address and parameter string out to the caller. UrlEncode is
 * used for every part of the signature base and key, so the class holds no state between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace OfficeConnectUI
{
    /// <summary>
    /// Signs an OAuth 1.0 request: a nonce, a timestamp and the signature of the method, the address
    /// and the sorted parameters, keyed with the consumer and token secrets.
    /// </summary>
    public class OAuthBase
    {
        /// <summary>
        /// The only kind there is; GenerateSignature always writes "HMAC-SHA1" as the signature
        /// method.
        /// </summary>
        public enum SignatureTypes { HMACSHA1 }

        public string GenerateNonce()
        {
            // Format "N" gives 32 hex digits without hyphens, so the nonce passes through
            // UrlEncode unchanged.
            return Guid.NewGuid().ToString("N");
        }

        /// <summary>Seconds since 1 January 1970 UTC.</summary>
        public string GenerateTimeStamp()
        {
            // The cast drops the fractional seconds.
            return ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds).ToString();
        }

        /// <summary>Percent-encodes every byte but letters, digits and -._~, as OAuth requires.</summary>
        public static string UrlEncode(string pstrValue)
        {
            StringBuilder lobjResult = new StringBuilder();
            // Null encodes as empty. Each UTF-8 byte is encoded on its own, so "é" becomes %C3%A9,
            // and a space becomes %20, never "+".
            foreach (byte lbytChar in Encoding.UTF8.GetBytes(pstrValue ?? string.Empty))
            {
                if ((lbytChar >= 'a' && lbytChar <= 'z') || (lbytChar >= 'A' && lbytChar <= 'Z') || (lbytChar >= '0' && lbytChar <= '9') || "-._~".IndexOf((char)lbytChar) >= 0)
                    lobjResult.Append((char)lbytChar);
                else
                    lobjResult.Append('%').Append(lbytChar.ToString("X2"));
            }
            return lobjResult.ToString();
        }

        public string GenerateSignature(Uri url, string consumerKey, string consumerSecret, string token, string tokenSecret, string httpMethod, string timeStamp, string nonce,
            SignatureTypes signatureType, out string normalizedUrl, out string normalizedRequestParameters)
        {
            // Query parameters are unescaped here so that they are encoded exactly once later. Any
            // oauth_ ones in the address are dropped, and a name without "=" gets an empty value.
            List<KeyValuePair<string, string>> lobjParameters = url.Query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(p => p.Split(new[] { '=' }, 2)).Where(p => !p[0].StartsWith("oauth_"))
                .Select(p => new KeyValuePair<string, string>(Uri.UnescapeDataString(p[0]), p.Length > 1 ? Uri.UnescapeDataString(p[1]) : string.Empty)).ToList();
            lobjParameters.Add(new KeyValuePair<string, string>("oauth_consumer_key", consumerKey));
            lobjParameters.Add(new KeyValuePair<string, string>("oauth_nonce", nonce));
            lobjParameters.Add(new KeyValuePair<string, string>("oauth_signature_method", "HMAC-SHA1"));
            lobjParameters.Add(new KeyValuePair<string, string>("oauth_timestamp", timeStamp));
            lobjParameters.Add(new KeyValuePair<string, string>("oauth_version", "1.0"));
            if (!string.IsNullOrEmpty(token))
                lobjParameters.Add(new KeyValuePair<string, string>("oauth_token", token));

            normalizedUrl = url.Scheme + "://" + url.Host + (url.IsDefaultPort ? string.Empty : ":" + url.Port) + url.AbsolutePath;
            // Pairs are sorted by their encoded name, then by value, ordinally.
            normalizedRequestParameters = string.Join("&", lobjParameters.Select(p => new[] { UrlEncode(p.Key), UrlEncode(p.Value) })
                .OrderBy(p => p[0], StringComparer.Ordinal).ThenBy(p => p[1], StringComparer.Ordinal).Select(p => p[0] + "=" + p[1]));
            string lstrBase = httpMethod.ToUpperInvariant() + "&" + UrlEncode(normalizedUrl) + "&" + UrlEncode(normalizedRequestParameters);
            // The key is both secrets joined by "&". An empty token secret leaves a trailing "&".
            using (HMACSHA1 lobjHash = new HMACSHA1(Encoding.ASCII.GetBytes(UrlEncode(consumerSecret) + "&" + UrlEncode(tokenSecret))))
                return Convert.ToBase64String(lobjHash.ComputeHash(Encoding.ASCII.GetBytes(lstrBase)));
        }
    }
}
