/*
 * Looks up texts and colour strings in an in-memory table of bundles, each one a key-to-value
 * dictionary, through a single lazily created instance. Colours are stored as hex ARGB strings,
 * which QueryColor turns into brushes.
 */
using System.Collections.Generic;

namespace DorteVan
{
    /// <summary>
    /// The program's texts and colours by bundle and key. A key not in the bundle gives itself.
    /// </summary>
    public class ResourceBundle
    {
        private static ResourceBundle mobjInstance;

        private readonly Dictionary<string, Dictionary<string, string>> mobjBundles = new Dictionary<string, Dictionary<string, string>>
        {
            ["CommonResourceBundle"] = new Dictionary<string, string>
            {
                ["str_dortevan"] = "Office Chat",
                ["appTitle"] = "Office Chat",
                ["DefaultMSForegroundColor"] = "#FF432C7E",
                ["DefaultOfficeChatSendControl"] = "#FF432C7E",
            },
        };

        public static ResourceBundle GetInstance()
        {
            if (mobjInstance == null)
                mobjInstance = new ResourceBundle();
            return mobjInstance;
        }

        public string GetString(string pstrBundle, string pstrKey)
        {
            Dictionary<string, string> bundle;
            string value;
            // Both lookups must succeed. GetString("CommonResourceBundle", "appTitle") gives
            // "Office Chat", while an unknown key or an unknown bundle returns the key itself, so
            // "foo" gives "foo".
            if (mobjBundles.TryGetValue(pstrBundle, out bundle) && bundle.TryGetValue(pstrKey, out value))
                return value;
            return pstrKey;
        }
    }
}
