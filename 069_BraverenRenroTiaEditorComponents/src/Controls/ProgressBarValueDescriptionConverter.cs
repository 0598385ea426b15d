/*
 * Turns a double, such as a progress percentage, into display text using a localized format string
 * that is fetched on every conversion; converting back is not supported.
 */
using System;
using System.Text;
using System.Windows.Data;
using Braveren.LocalizationTools;
using System.Globalization;

namespace Braveren.RenroTia.EditorComponents.Export.Controls
{
    public class ProgressBarValueDescriptionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The unboxing cast throws unless the source value is a boxed double; an int source
            // would fail.
            double valueDbl = (double)value;
            return String.Format(LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.ProgressBar/ProgressDescriptionFormat"), valueDbl);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
