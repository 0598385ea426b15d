/*
 * Converts a navigator range width into thumb visibility, hiding the thumb when the range is
 * narrower than 15.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	/// <summary>
	/// Hide horizontal thumb if range is too narrow
	/// </summary>
	public class NavigatorRangeWidthConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// The value must be a boxed double, otherwise the cast throws; for example, 14.9 gives
			// Hidden and 15.0 gives Visible.
			double val = (double)value;
			return (val < 15.0) ? Visibility.Hidden : Visibility.Visible;
		}

		public object ConvertBack(object value, Type targetTypes, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
