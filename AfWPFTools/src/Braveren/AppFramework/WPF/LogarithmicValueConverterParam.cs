using System;
using System.Globalization;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// Shows a value on a logarithmic scale around Center: Center shows as 0, each tenfold of it
    /// as one step more.
    /// </summary>
    public class LogarithmicValueConverterParam : ValueConverterParam
    {
        public double Center { get; set; }

        public override bool Valid()
        {
            return Center > 0;
        }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Math.Log10(ToDouble(value) / Center);
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Center * Math.Pow(10, ToDouble(value));
        }
    }
}
