using System;
using System.Globalization;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// Shows a linear gain in decibels (1 is 0 dB, 0 is minus infinity) and takes decibels back.
    /// </summary>
    public class dBValueConverterParam : ValueConverterParam
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return 20.0 * Math.Log10(ToDouble(value));
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Math.Pow(10, ToDouble(value) / 20.0);
        }
    }
}
