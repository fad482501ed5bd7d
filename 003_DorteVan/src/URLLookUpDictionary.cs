using System.Collections.Generic;

namespace DorteVan
{
    /// <summary>
    /// Maps a folder address to its address on the server; an address with no entry is its own.
    /// </summary>
    public static class URLLookUpDictionary
    {
        private static readonly Dictionary<string, string> mdicURLs = new Dictionary<string, string>();

        public static string GetMangoURL(string pstrURL)
        {
            string lstrURL;
            lock (mdicURLs)
            {
                return pstrURL != null && mdicURLs.TryGetValue(pstrURL, out lstrURL) ? lstrURL : pstrURL;
            }
        }
    }
}
