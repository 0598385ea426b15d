/*
 * Converts between a TimeSpan and whole seconds for binding. Both directions use Math.Round's
 * default round-to-even, so 2.5 becomes 2 and 4.6 becomes 5.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Data;
using System.Globalization;

namespace Braveren.RenroTia.EditorComponents.MediaPlayer
{
    public class TimeSpanToSecondsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Math.Round(((TimeSpan)value).TotalSeconds);
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The incoming value must be a boxed double, otherwise the cast throws.
            return TimeSpan.FromSeconds(Math.Round((Double)value));
        }
    }
}
