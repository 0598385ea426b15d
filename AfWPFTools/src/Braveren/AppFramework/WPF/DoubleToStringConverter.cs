/*
 * A converter that passes both directions to Param when one is set. Otherwise it formats a number
 * to whole units and parses text back to a double, using the given culture, or the current one
 * when that is null.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// Turns a number to text through its Param; without a Param the number is shown rounded.
    /// </summary>
    public class DoubleToStringConverter : IValueConverter
    {
        public IValueConverter Param { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (Param != null)
            {
                return Param.Convert(value, targetType, parameter, culture);
            }
            // The format 0 shows no decimals, so 3.7 becomes 4.
            return string.Format(culture ?? CultureInfo.CurrentCulture, "{0:0}", value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (Param != null)
            {
                return Param.ConvertBack(value, targetType, parameter, culture);
            }
            return System.Convert.ToDouble(value, culture ?? CultureInfo.CurrentCulture);
        }
    }
}
