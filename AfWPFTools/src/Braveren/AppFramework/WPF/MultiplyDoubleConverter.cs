using System;
using System.Globalization;
using System.Windows.Data;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// Shows a value multiplied by Scale and divides what is typed by it.
    /// </summary>
    public class MultiplyDoubleConverter : IValueConverter
    {
        public double Scale { get; set; } = 1.0;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return System.Convert.ToDouble(value, CultureInfo.InvariantCulture) * Scale;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return System.Convert.ToDouble(value, CultureInfo.InvariantCulture) / Scale;
        }
    }
}
