/*
 * Turns a bool into an opacity: true is fully opaque at 1.0, and false gives FalseOpacity, which
 * is 0.5 unless it is set.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Welvidor.WPFAPI.Converters
{
	public class BooleanToOpacity : IValueConverter
	{
		public double FalseOpacity { get; set; }
		public BooleanToOpacity()
		{
			FalseOpacity = 0.5;
		}

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if ((bool)value)
				return 1.0;
			return FalseOpacity;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// Any opacity above FalseOpacity reads as true, so with 0.5 a value of 0.7 gives true
			// and 0.5 gives false.
			return (double)value > FalseOpacity ? true : false;
		}
	}
}
