/*
 * Formats a drive usage percentage for display, taking it from DriveProgressBarValueConverter and
 * inserting it into a localized format string.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Braveren.LocalizationTools;
namespace Braveren.RenroTia.EditorComponents.Export.Controls
{
	public class DriveProgressBarDescriptionConverter : IMultiValueConverter
	{
		#region IMultiValueConverter Members
		private DriveProgressBarValueConverter valueConverter = new DriveProgressBarValueConverter();
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			// The values array and culture are forwarded unchanged, so this binding must list its
			// values in the order that converter expects.
			var usedSpace = (double)valueConverter.Convert(values, typeof(double), null, culture);
			var format = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.Controls/UsedSpaceDescriptionFormat");
			return string.Format(format, usedSpace);
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
		#endregion
	}
}
