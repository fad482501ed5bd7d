/*
 * A WPF value converter that turns a URI, or a non-empty URI string, into a BitmapImage through
 * SeldaTra.Helper. It falls back to the packaged default user picture when the value is null,
 * empty, of another type, or when loading throws. Both directions use the same conversion.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace DorteVan
{
    public class UriToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return GetBitmapImage(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
           
            // ConvertBack returns an image as well, exactly like Convert.
            return GetBitmapImage(value);
        }

        public BitmapImage GetBitmapImage(object value)
        {

            try
            {
                if (value == null)
                {
                    return SeldaTra.Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chat_defaultuser.png", UriKind.RelativeOrAbsolute);
                }


                if (value is string && (string)value != String.Empty)
                {
                    // The single-argument Uri constructor needs an absolute URI, so a relative or
                    // malformed string throws here and the catch returns the default picture.
                    value = new Uri((string)value);
                }

                if (value is Uri)
                {
                    return SeldaTra.Helper.GetBitmapImageUsingUri((Uri)value);
                }
                else
                {
                    return SeldaTra.Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chat_defaultuser.png", UriKind.RelativeOrAbsolute);
                }
            }
            catch (Exception)
            {



                return SeldaTra.Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chat_defaultuser.png", UriKind.RelativeOrAbsolute);
            }
        }
    }
}
