using System;
using System.Globalization;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// Shows an opacity 0..1 as a transparency in percent (1 is 0 %, 0 is 100 %) and back.
    /// </summary>
    public class TransparencyParam : ValueConverterParam
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (1.0 - ToDouble(value)) * 100.0;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return 1.0 - ToDouble(value) / 100.0;
        }
    }
}
