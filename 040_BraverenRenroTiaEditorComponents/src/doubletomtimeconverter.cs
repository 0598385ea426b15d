using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.Util
{
    /// <summary>
    /// Value converter class to take a double and convert it to an MTime
    /// </summary>
    [ValueConversionAttribute(typeof(double), typeof(MTime))]
    public class DoubleToMTimeConverter : IValueConverter
    {
        /// <summary>
        /// Converts the value parameter from a double to MTime
        /// </summary>
        /// <param name="value">The double</param>
        /// <param name="targetType">The data type of the target object; should be MTime</param>
        /// <param name="parameter">ConverterParameter</param>
        /// <param name="culture">The culture of the converter</param>
        /// <returns>The converted MTime</returns>
        public object Convert(object value, Type targetType
            , object parameter, CultureInfo culture)
        {
            // Only an exact MTime target is accepted; object or nullable targets throw.
            if (targetType != typeof(MTime))
                throw new InvalidOperationException("The target must be a MTime!");

            return new MTime(System.Convert.ToDouble(value));
        }

        /// <summary>
        /// Converts the value parameter from MTime to a double
        /// </summary>
        /// <param name="value">The MTime</param>
        /// <param name="targetType">The data type of the target object; should be a double</param>
        /// <param name="parameter">The parameter converter</param>
        /// <param name="culture">The culture of the converter</param>
        /// <returns>The converted double</returns>
        public object ConvertBack(object value, Type targetType
            , object parameter, CultureInfo culture)
        {
            if (targetType != typeof(double))
                throw new InvalidOperationException("The target must be a Double!");

            if (value is MTime)
            {
                MTime mtime = (MTime)value;
                // A NaN time is returned as 0, so bound numeric controls never receive NaN.
                return double.IsNaN(mtime.Seconds) ? (object)0 : (double)mtime;
            }
            // Null and any non-MTime value map to 0.
            return 0;
        }
    }
}
