using System.Globalization;

namespace DorteVan
{
    /// <summary>
    /// Text helpers called as string methods.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// string.Format with the receiver as the format: "{0}...{1}".FormatWith(a, b).
        /// </summary>
        public static string FormatWith(this string format, params object[] args)
        {
            return string.Format(CultureInfo.CurrentCulture, format, args);
        }
    }
}
