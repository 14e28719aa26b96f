/*
 * Maps a bool to Visibility: true shows the element and false gives NonVisibleValue, which is
 * Hidden by default or the value passed to the constructor. Inverted swaps the sense.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Welvidor.WPFAPI.Converters
{
	public class BooleanToVisibility : IValueConverter
	{
		public bool Inverted { get; set; }

		public Visibility NonVisibleValue { get; set; }

		public BooleanToVisibility()
		{
			NonVisibleValue = Visibility.Hidden;
			Inverted = false;
		}

		/// <summary>
		/// Chains to the parameterless constructor first, so Inverted starts false before
		/// NonVisibleValue is overwritten.
		/// </summary>
		public BooleanToVisibility(Visibility nonVisible) : this()
		{
			NonVisibleValue = nonVisible;
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var boolval = Inverted ? !(bool)value : (bool)value;
			return boolval ? Visibility.Visible: NonVisibleValue;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var visibility = (Visibility)value;
			// Only Visible maps back to !Inverted; Hidden and Collapsed both give Inverted.
			return visibility == Visibility.Visible ? !Inverted : Inverted;
		}
	}
}
