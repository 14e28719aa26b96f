/*
 * Turns a bool into a brush: true gives a new Transparent brush, and false gives the shared
 * FalseColor brush, which is white by default.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace Welvidor.WPFAPI.Converters
{
	public class BooleanToTransparency : IValueConverter
	{
		public SolidColorBrush FalseColor { get; set; }
		public BooleanToTransparency()
		{
			FalseColor = new SolidColorBrush(Colors.White);
		}

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if ((bool)value)
				return new SolidColorBrush(Colors.Transparent);
			return FalseColor;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// Brushes are compared by reference here, so only the FalseColor instance itself
			// converts back to false.
			return (SolidColorBrush)value != FalseColor;
		}
	}
}
