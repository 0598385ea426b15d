using System;
using System.Globalization;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// Shows a bit rate in bits a second as kbit/s, and takes kbit/s back.
    /// </summary>
    public class BitrateValueConverterParam : ValueConverterParam
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ToDouble(value) / 1000.0;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ToDouble(value) * 1000.0;
        }
    }
}
