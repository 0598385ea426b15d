using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.Util
{
    /// <summary>
    /// Value converter class to take an MTime and convert it to a double
    /// </summary>
    [ValueConversionAttribute(typeof(MTime), typeof(double))]
    public class MTimeToDoubleConverter : IValueConverter
    {
        /// <summary>
        /// Converts the value parameter from a MTime to double
        /// </summary>
        /// <param name="value">The MTime</param>
        /// <param name="targetType">The data type of the target object; should be double</param>
        /// <param name="parameter">ConverterParameter</param>
        /// <param name="culture">The culture of the converter</param>
        /// <returns>The converted double</returns>
        public object Convert(object value, Type targetType
            , object parameter, CultureInfo culture)
        {
            // Only an exact double target is accepted; any other target type throws.
            if (targetType != typeof(double))
                throw new InvalidOperationException("The target must be a Double!");
            // A NaN time becomes 0, so bound numeric controls never receive NaN.
            if (value is MTime)
            {
                MTime mtime = (MTime)value;
                return double.IsNaN(mtime.Seconds) ? (object)0 : (double)mtime;
            }
            // Null and any non-MTime value map to 0.
            return 0;
        }

        /// <summary>
        /// Converts the value parameter from double to MTime
        /// </summary>
        /// <param name="value">The double</param>
        /// <param name="targetType">The data type of the target object; should be an MTime</param>
        /// <param name="parameter">ConverterParameter</param>
        /// <param name="culture">The culture of the converter</param>
        /// <returns>The converted MTime</returns>
        public object ConvertBack(object value, Type targetType
            , object parameter, CultureInfo culture)
        {
            // Only an exact MTime target is accepted; any other target throws.
            if (targetType != typeof(MTime))
                throw new InvalidOperationException("The target must be a Double!");
            // Null converts to a zero time; strings are parsed with the current culture.
            return new MTime(System.Convert.ToDouble(value));
        }
    }
}
