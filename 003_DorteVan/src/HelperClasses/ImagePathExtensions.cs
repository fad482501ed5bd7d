using System.Text.RegularExpressions;

namespace DorteVan.HelperClasses
{
    public static class ImagePathExtensions
    {
        /// <summary>
        /// The photo URL without its height and width query values, so every size of one picture
        /// shares one cache entry: "a.png?height=50&amp;width=50&amp;v=2" gives "a.png?v=2".
        /// </summary>
        public static string RemoveUnUsedImagePath(this string photoUrl)
        {
            if (string.IsNullOrEmpty(photoUrl))
            {
                return photoUrl;
            }
            string url = Regex.Replace(photoUrl, @"(?<=[?&])(height|width)=[^&]*(&|$)", string.Empty, RegexOptions.IgnoreCase);
            return url.TrimEnd('?', '&');
        }
    }
}
