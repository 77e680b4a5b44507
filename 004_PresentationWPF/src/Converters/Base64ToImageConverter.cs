/*
 * Turns a bound Base64 string into a WPF bitmap, or returns null when the value is empty, not a
 * string, or cannot be decoded; conversion works one way only.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using Common.Logging;

namespace Presentation.WPF.Converters
{
    public class Base64ToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string base64String && !string.IsNullOrEmpty(base64String))
            {
                try
                {
                    byte[] imageBytes = System.Convert.FromBase64String(base64String);
                    using (var ms = new MemoryStream(imageBytes))
                    {
                        var image = new BitmapImage();
                        image.BeginInit();
                        // OnLoad makes EndInit read and decode the whole stream at once, which
                        // lets the MemoryStream be disposed when the using block ends.
                        image.CacheOption = BitmapCacheOption.OnLoad;
                        image.StreamSource = ms;
                        image.EndInit();
                        return image;
                    }
                }
                catch (Exception ex)
                {
                    // Malformed Base64 and bytes that are not a decodable image both land here and
                    // yield null, so the binding shows no image instead of failing.
                    Log.Warning($"Error while converting Base64 string to image: {ex.Message}.");
                    return null;
                }
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
