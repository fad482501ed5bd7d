namespace DorteVan
{
    /// <summary>
    /// Maps a folder address to its address on the server; nothing records another address, so
    /// each address is its own.
    /// </summary>
    public static class URLLookUpDictionary
    {
        public static string GetMangoURL(string pstrURL)
        {
            return pstrURL;
        }
    }
}
