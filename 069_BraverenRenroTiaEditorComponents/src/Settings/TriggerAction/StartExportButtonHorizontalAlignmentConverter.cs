/*
 * Maps a boolean binding value to a horizontal alignment, true to Left and false to Right;
 * conversion runs one way only.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace Braveren.RenroTia.EditorComponents.Export.Settings.TriggerAction
{
    public class StartExportButtonHorizontalAlignmentConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed bool; null or any other type makes the cast throw.
            return (bool)value ? HorizontalAlignment.Left : HorizontalAlignment.Right;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
