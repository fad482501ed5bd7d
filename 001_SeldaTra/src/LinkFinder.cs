using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace SeldaTra
{
    /// <summary>
    /// A link in a message: Value is the text as it stands in the message, Href where it points.
    /// </summary>
    public class LinkItem
    {
        public string Value { get; set; }
        public string Href { get; set; }
    }

    /// <summary>
    /// Finds the links of a message body: HTML anchors (the server's links, Href relative to the
    /// site) and plain web addresses.
    /// </summary>
    public static class LinkFinder
    {
        private static readonly Regex LINK = new Regex(@"<a\s[^>]*?href\s*=\s*[""']([^""']*)[""'][^>]*>.*?</a>|(?:https?://|www\.)[^\s<>""']+", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        public static List<LinkItem> Find(string pstrText)
        {
            List<LinkItem> list = new List<LinkItem>();
            foreach (Match match in LINK.Matches(pstrText ?? string.Empty))
                list.Add(new LinkItem { Value = match.Value, Href = match.Groups[1].Success ? match.Groups[1].Value : match.Value });
            return list;
        }

        /// <summary>The first absolute address in the text, empty when none.</summary>
        public static string FindLink(string pstrText)
        {
            foreach (LinkItem item in Find(pstrText))
                if (Regex.IsMatch(item.Href, "^https?://", RegexOptions.IgnoreCase))
                    return item.Href;
            return string.Empty;
        }
    }
}
