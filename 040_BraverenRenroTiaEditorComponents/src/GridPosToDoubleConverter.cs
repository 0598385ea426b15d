/*
 * Converts between MTime values and doubles for WPF bindings. Convert accepts only a double target
 * type, gives 0.0 for anything that is not an MTime and for infinite or NaN times, and otherwise
 * uses MTime's explicit conversion to double. ConvertBack wraps the incoming double in a new
 * MTime.
 */
#region Using directives

using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;
using Braveren.TaltaNia;
using Braveren.AppFramework;
using Braveren.RenroTia.ElromexTools;

#endregion

namespace Braveren.RenroTia.EditorComponents.Util
{
    //
    // class to convert between the double context item values and MTime values in the user & therefore xaml context 
    ///
    [ValueConversion(typeof(MTime), typeof(double))]
    public class GridPosToDoubleConverter : IValueConverter
    {
        #region IValueConverter Members
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The target type is checked before the value, so a wrong target throws even when the
            // value is null.
            if (targetType != typeof(double))
            {
                throw new InvalidOperationException("The target must be a Double!");
            }

            if (value is MTime)
            {
                MTime time = (MTime)value;

                // Bindings always get a finite number: an infinite MTime, or one whose Seconds is
                // NaN or infinite, becomes 0.0 instead of reaching the bound property.
                if (time.IsInfinity ||
                    double.IsNaN(time.Seconds) ||
                    double.IsInfinity(time.Seconds))
                {
                    return 0.0;
                }

                return (double)time;
            }

            return 0.0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (targetType != typeof(MTime))
            {
                throw new InvalidOperationException("The target must be a Double!");
            }

            // The value is unboxed directly, so null or anything other than a boxed double throws
            // instead of returning a default.
            return new MTime((double)value);
        }
        #endregion
    }
}
