/*
 * One-way converter that shows any value as text with ToString. A null value throws
 * NullReferenceException, and ConvertBack always throws NotSupportedException.
 */
using System;
using System.Windows.Data;

namespace Desktop.Control_Panel
{
    public class Uint2StringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
