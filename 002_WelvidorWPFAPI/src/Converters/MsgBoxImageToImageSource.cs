/*
 * Turns a MessageBoxImage value into a WPF bitmap of the matching Windows system icon, so
 * message-box icons can be shown through binding. Conversion is one-way only.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;


namespace Welvidor.WPFAPI.Converters
{

    [ValueConversion(typeof(System.Drawing.Image), typeof(ImageSource))]
    public class MsgBoxImageToImageSource : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Unboxing throws if the bound value is null or is not a MessageBoxImage.
            var msgImageValue = (MessageBoxImage)value;

            System.Drawing.Icon icon;
            switch (msgImageValue)
            {
                case MessageBoxImage.None:
                    return DependencyProperty.UnsetValue;
                // Error and Stop share Hand's value, Warning shares Exclamation's, and Information
                // shares Asterisk's, so those aliases also reach these cases.
                case MessageBoxImage.Hand:
                    icon = System.Drawing.SystemIcons.Hand;
                    break;
                case MessageBoxImage.Exclamation:
                    icon = System.Drawing.SystemIcons.Exclamation;
                    break;
                case MessageBoxImage.Question:
                    icon = System.Drawing.SystemIcons.Question;
                    break;
                case MessageBoxImage.Asterisk:
                    icon = System.Drawing.SystemIcons.Asterisk;
                    break;
                // Numeric values outside the named members yield UnsetValue, as None does, so the
                // binding uses its fallback.
                default:
                    return DependencyProperty.UnsetValue;

            }

            // Int32Rect.Empty copies the whole icon, and empty size options keep the icon's native
            // size.
            var imgSrc = Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            if (imgSrc == null)
                return DependencyProperty.UnsetValue;
            return imgSrc;


        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotImplementedException("Reversed conversion not supported.");
        }
    }
}
