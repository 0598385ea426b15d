/*
 * Converts between MTime and a plain double of seconds for WPF bindings, falling back to zero when
 * the input has the wrong type.
 */
#region using directives

using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;

#endregion using directives

namespace Braveren.RenroTia.EditorComponents.Util
{
    [ValueConversion(typeof(MTime), typeof(double))]
    public class ValueConverterMTimeToSeconds : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or any value that is not an MTime gives 0.
            double seconds = 0;

            if (value is MTime)
            {
                seconds = ((MTime)value).Seconds;
            }

            return seconds;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a boxed double is read; other types, such as a boxed int 5 or a string, give
            // MTime(0).
            MTime mtime = new MTime(0);

            if (value is double)
            {
                mtime = new MTime((double)value);
            }

            return mtime;
        }
    }
}
