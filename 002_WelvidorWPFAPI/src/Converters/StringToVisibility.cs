/*
 * Shows or hides an element depending on whether a value's text is non-empty. Inverted swaps the
 * sense, and NonVisibleValue, Hidden by default, is used when the element is hidden.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Welvidor.WPFAPI.Converters
{
	public class StringToVisibility : IValueConverter
	{
		public bool Inverted { get; set; }

		public Visibility NonVisibleValue { get; set; }

		public StringToVisibility()
		{
			NonVisibleValue = Visibility.Hidden;
			Inverted = false;
		}

		public StringToVisibility(Visibility nonVisible) : this()
		{
			NonVisibleValue = nonVisible;
		}

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// Null becomes an empty string and other values use ToString, so whitespace or 0
			// counts as text.
			var str = (value == null) ? string.Empty : value.ToString();
			var hasText = !string.IsNullOrEmpty(str);


			return hasText
				? (Inverted ? NonVisibleValue : Visibility.Visible)
				: (Inverted ? Visibility.Visible : NonVisibleValue);
		}
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			var visibility = (Visibility)value;
			// The converter parameter is returned on the visible-text side and an empty string
			// otherwise. For example, with Inverted false, Visible gives the parameter and
			// Collapsed gives an empty string.
			return visibility == Visibility.Visible ? (!Inverted ? parameter : string.Empty) : (!Inverted ? string.Empty : parameter);
		}
	}
}
