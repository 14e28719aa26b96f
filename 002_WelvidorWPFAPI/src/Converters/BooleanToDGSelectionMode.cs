/*
 * Maps a bool to a DataGrid selection mode and back: true gives Extended and false gives Single,
 * with Inverted swapping the two.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace Welvidor.WPFAPI.Converters
{
	public class BooleanToDGSelectionMode : IValueConverter
	{
		public bool Inverted { get; set; }

		public BooleanToDGSelectionMode()
		{
			Inverted = false;
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Unboxing throws for null or for a value that is not a bool.
			var boolval = Inverted ? !(bool)value : (bool)value;
			return boolval ? DataGridSelectionMode.Extended : DataGridSelectionMode.Single;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var selectionMode = (DataGridSelectionMode)value;
			// Single maps back to Inverted, and any other mode maps back to !Inverted.
			return selectionMode == DataGridSelectionMode.Single ? Inverted : !Inverted;
		}
	}
}
