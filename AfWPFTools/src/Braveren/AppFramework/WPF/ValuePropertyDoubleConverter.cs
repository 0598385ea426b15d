using System;
using System.Globalization;
using System.Windows.Data;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// Maps a value to the position that a control shows and back through its Param; without a
    /// Param the value is the position.
    /// </summary>
    public class ValuePropertyDoubleConverter : IValueConverter
    {
        public IValueConverter Param { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Param != null ? Param.Convert(value, targetType, parameter, culture) : System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Param != null ? Param.ConvertBack(value, targetType, parameter, culture) : System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }
    }
}
