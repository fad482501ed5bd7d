/*
 * Turns a badge URL string into a WPF bitmap for data binding, but only shows images already saved
 * in a local badges folder under the app data path. Convert and ConvertBack both pass a string to
 * GetBitmapImage, which finds the saved file through GetDownloadBadgeImages. DownloadBadgeImages
 * is the separate step that fills that folder from the web, so it must run for a URL before that
 * badge can appear.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Windows.Media;
using SeldaTra;
using System.Windows;

namespace DorteVan
{
    public class BadgeUriToImageConverter : IValueConverter
    {
        // Convert uri to logo image
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything that is not a string, including null, converts to null, so the bound image
            // stays empty.
            if (value is string)
            {
                return GetBitmapImage((string)value);

            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string)
            {
                return GetBitmapImage((string)value);
            }
            return null;
        }

        public BitmapImage GetBitmapImage(string value)
        {

            try
            {
                if (value == null)
                {
                    return null;
                }

                if (!string.IsNullOrEmpty(value))
                {
                    // When no saved file exists, the path is empty and new Uri("") throws; the
                    // catch below logs this and the method returns null.
                    var path = GetDownloadBadgeImages(value);
                    return Helper.GetBitmapImageUsingUri(new Uri(path));
                }
            }
            catch (System.Exception error)
            {
                Helper.WriteToLogFile("GetBitmapImage Ex_" + error.Message, LoggingLevel.Error, null, true);
            }
            return null;
        }

        string GetDownloadBadgeImages(string strURL)
        {
            var tempFolder = string.Format("{0}\\Temp\\badges", Helper.GetFenroDorDataPath());
            if (!Directory.Exists(tempFolder))
            {
                Directory.CreateDirectory(tempFolder);
            }
            // The cache name is only the URL's last segment, so a URL ending in "/img/gold.png"
            // maps to "<data>\Temp\badges\gold.png". Two URLs that end in the same file name share
            // one cached file.
            var downloadPath = string.Format("{0}\\{1}", tempFolder, Path.GetFileName(strURL));
            if (File.Exists(downloadPath))
            {
                return downloadPath;
            }
            return string.Empty;
        }

        public string DownloadBadgeImages(string strUrl)
        {
            var tempFolder = string.Format("{0}\\Temp\\badges", Helper.GetFenroDorDataPath());
            if (!Directory.Exists(tempFolder))
            {
                Directory.CreateDirectory(tempFolder);
            }
            var downloadPath = string.Format("{0}\\{1}", tempFolder, Path.GetFileName(strUrl));
            // An existing file is returned without a network call, so a badge is downloaded at
            // most once per file name.
            if (File.Exists(downloadPath))
            {
                return downloadPath;
            }
            // Downloads through the proxy built from settings, decodes the bytes with
            // System.Drawing and writes the image to the cache path that the converter later
            // reads.
            WebClient webClient = new WebClient();
            if (strUrl != string.Empty)
            {
                webClient.Proxy = Helper.CreateProxyFromSettings();
                byte[] data = webClient.DownloadData(strUrl);
                if (data != null)
                {
                    MemoryStream ms = new MemoryStream(data);
                    System.Drawing.Image imageFromStream = System.Drawing.Image.FromStream(ms);
                    imageFromStream.Save(downloadPath);
                    return downloadPath;
                }
            }
            return string.Empty;
        }
    }
}
