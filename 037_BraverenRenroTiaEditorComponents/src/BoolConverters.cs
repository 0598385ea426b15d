using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Bool AND operation converter meant for IMultiValueConverter implementation usage.
    /// </summary>
    internal class BoolMultiConverter : IMultiValueConverter
    {
        public bool AndOperation { get; set; }

        #region IMultiValueConverter Members

        /// <summary>
        /// An empty array gives false for both AND and OR. If any value is not a bool, for example
        /// an unresolved binding, the result is null rather than false. The target type must be
        /// exactly bool, so bool? throws.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (targetType != typeof(bool))
            {
                throw new InvalidOperationException(
                    "Designed to convert to bool but not to " + targetType.Name);
            }

            if (values == null)
            {
                throw new ArgumentNullException("values");
            }

            if (values.OfType<bool>().Count() != values.Length)
            {
                return null;
            }

            if (AndOperation)
            {
                // Do an AND on the bools
                return values.Length > 0 &&
                       !values.Cast<bool>().Contains(false);
            }
            else
            {
                // Do an OR on the bools
                return values.Length > 0 &&
                       values.Cast<bool>().Contains(true);
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

		#endregion
	}

	/// <summary>
	/// Bool logical NOT operation converter meant for IValueConverter implementation usage.
	/// </summary>
	[ValueConversion(typeof(bool), typeof(bool))]
	public class BoolNotConverter : IValueConverter
	{
		/// <summary>
		/// Do a NOT operation to take the not of bool value.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter,
			CultureInfo culture)
		{
			// Null or a non-bool value throws. ConvertBack applies the same NOT, so two-way
			// bindings round-trip.
			return !(bool)value;
		}

		/// <summary>
		/// Convert back a bool value by doing the NOT operation again.
		/// </summary>
		public object ConvertBack(object value, Type targetType, object parameter,
			CultureInfo culture)
		{
			return !(bool)value;
		}
	}
}
