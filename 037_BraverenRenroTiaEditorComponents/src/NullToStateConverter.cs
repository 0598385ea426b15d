/*
 * Turns a binding value into 0 when it is null and 1 otherwise, and supports only the forward
 * direction.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class NullToStateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null ? 0 : 1;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
