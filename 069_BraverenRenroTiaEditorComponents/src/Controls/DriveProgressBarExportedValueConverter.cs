/*
 * Computes how much of a drive progress bar the export fills, from four bound values: total
 * capacity, free space, reserved space and the exported percentage, in that order.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
namespace Braveren.RenroTia.EditorComponents.Export.Controls
{
	public class DriveProgressBarExportedValueConverter : IMultiValueConverter
	{
		#region IMultiValueConverter Members
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			double result = 0;
			long totalCapacity = 0;
			// Unset values count as 0, and set values must be boxed longs, or a double for the
			// percentage.
			if (values[0] != DependencyProperty.UnsetValue)
				totalCapacity = (long)values[0];
			long freeSpace = 0;
			if (values[1] != DependencyProperty.UnsetValue)
				freeSpace = (long)values[1];
			long reservedSpace = 0;
			if (values[2] != DependencyProperty.UnsetValue)
				reservedSpace = (long)values[2];

			var allocatedSpace = totalCapacity - freeSpace;
			reservedSpace = (reservedSpace >= allocatedSpace) ? allocatedSpace : reservedSpace;

			double percentExported = 0; // number between 0 and 100
			if (values[3] != DependencyProperty.UnsetValue)
				percentExported = (double)values[3];
			if (!Double.IsNaN(percentExported) && (reservedSpace != 0))
				result = (percentExported / (freeSpace + reservedSpace)) * reservedSpace;
			return result;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
		#endregion
	}
}
