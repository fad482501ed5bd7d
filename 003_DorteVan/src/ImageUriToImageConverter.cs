using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SeldaTra;

namespace DorteVan
{
    /// <summary>
    /// Provides a custom value converter that downloads the image at the url
    /// given in the value parameter, caches it locally and returns it as a BitmapImage.
    /// Any value that is not a non-empty string gives null.
    /// </summary>
    public class ImageUriToImageConverter : IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// Converts a url to an image.
        /// </summary>
        /// <param name="value">The url of the image.</param>
        /// <param name="targetType">The type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return GetBitmapImage(value);
        }

        /// <summary>
        /// Converting back is not supported.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion

        /// <summary>
        /// Non-string or empty values give null, as does any failure, which is only logged.
        /// </summary>
        public static BitmapImage GetBitmapImage(object value)
        {
            BitmapImage retImage = null;
            try
            {
                if (value == null)
                    return null;

                string srcImg;
                if (!String.IsNullOrEmpty(value as String))
                {
                    srcImg = DownloadImage((string)value);
                    if (!String.IsNullOrEmpty(srcImg))
                    {
                        retImage = Helper.GetBitmapImageUsingUri(new Uri(srcImg));
                        // Freezing makes the image read-only and usable from threads other than
                        // the one that loaded it.
                        retImage.Freeze();
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile(ex.Message, LoggingLevel.Error);
            }
            return retImage;
        }

        private static string DownloadImage(string strUrl)
        {
            try
            {
                string strData_Path = string.Format("{0}\\{1}", Helper.GetFenroDorDataPath(), "Temp") + "\\ChatImages";
                if (!System.IO.Directory.Exists(strData_Path))
                    System.IO.Directory.CreateDirectory(strData_Path);

                var uri = new Uri(strUrl);
                // The cache key is the last path segment of the url's filename query parameter.
                // Two urls with the same filename share one cached file, and a cached file is
                // returned without any network call.
                string filename = Path.GetFileName(System.Web.HttpUtility.ParseQueryString(uri.Query).Get("filename"));
                string filepath = string.Format("{0}\\{1}", strData_Path, filename);
                if (System.IO.File.Exists(filepath))
                    return filepath;

                byte[] imageBytes = null;
                System.Net.WebClient imageClient = new System.Net.WebClient();

                if (strUrl != string.Empty)
                {
                    imageClient.Proxy = Helper.CreateProxyFromSettings();
                    imageBytes = imageClient.DownloadData(strUrl);
                    if (imageBytes != null)
                    {
                        MemoryStream ms = new MemoryStream(imageBytes);
                        // The bytes are decoded before saving, so a reply that is not an image
                        // throws here and nothing is written to the cache.
                        System.Drawing.Image image = System.Drawing.Image.FromStream(ms);
                        image.Save(filepath);
                        return filepath;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile(ex.Message, true, LoggingLevel.Error);
            }
            // Empty string means no image, and GetBitmapImage then returns null.
            return string.Empty;
        }
    }
}
