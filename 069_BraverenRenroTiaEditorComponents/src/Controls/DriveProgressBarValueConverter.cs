/*
 * Returns a percentage for a drive progress bar from two or three bound longs: (values[1] +
 * reserved) / values[0] * 100, with reserved read from values[2] only when exactly three values
 * are given.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
namespace Braveren.RenroTia.EditorComponents.Export.Controls
{
	/// <summary>
	/// Calculates the occupied capacity of a drive.
	/// </summary>
	public class DriveProgressBarValueConverter : IMultiValueConverter
	{
		#region IMultiValueConverter Members

		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			double result = 0;
			if (values != null && values.Length > 0)
			{
				long freeSpace = 0;
				if (values[0] != DependencyProperty.UnsetValue)
					freeSpace = (long)values[0];
				long totalCapacity = 0;
				if (values[1] != DependencyProperty.UnsetValue)
					totalCapacity = (long)values[1];
				long reservedSpace = 0;
				if (values.Length == 3)
				{
					// Reserved is capped at values[0] - values[1]; e.g. 200, 50 and 30 give
					// min(30, 150) = 30 and a result of (50 + 30) / 200 * 100 = 40.
					long allocatedSpace = freeSpace - totalCapacity;
					if (values[2] != DependencyProperty.UnsetValue)
					    reservedSpace = (long)values[2];
					reservedSpace = (reservedSpace >= allocatedSpace) ? allocatedSpace : reservedSpace;
				}
				result = (System.Convert.ToDouble(totalCapacity) + System.Convert.ToDouble(reservedSpace))/System.Convert.ToDouble(freeSpace)*100;
			}
			// Only NaN, as from 0 / 0, is mapped to 0; a zero values[0] with a nonzero sum gives
			// an infinite result.
			return (Double.IsNaN(result) == false) ? result : 0;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}

		#endregion
	}
}
