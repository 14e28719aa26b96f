/*
 * Produces a grayscale version of a bitmap for binding by wrapping it in a FormatConvertedBitmap.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Welvidor.WPFAPI.Converters
{
    [ValueConversion(typeof(System.Drawing.Image), typeof(ImageSource))]
    public class ImageToGrayScale : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Input that is not a BitmapImage, including null, gives
            // DependencyProperty.UnsetValue, so the binding falls back to its FallbackValue or
            // default.
            var srcBitmapImage = value as BitmapImage;
            if (srcBitmapImage == null)
                return DependencyProperty.UnsetValue;

            var converter = new FormatConvertedBitmap();
            // Source and format must be set between BeginInit and EndInit; the Gray32Float format
            // drops colour information.
            converter.BeginInit();
            converter.Source = srcBitmapImage;
            converter.DestinationFormat = PixelFormats.Gray32Float;
            converter.EndInit();
            return converter;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
