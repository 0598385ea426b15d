using System;
using System.Globalization;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// Shows a value in thousandths (0.001 shows as 1) and takes thousandths back.
    /// </summary>
    public class MilliValueConverterParam : ValueConverterParam
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ToDouble(value) * 1000.0;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ToDouble(value) / 1000.0;
        }
    }
}
