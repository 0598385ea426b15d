using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Lays the effect categories out in a row or a column: an Orientation becomes an items panel
    /// of a stack panel of that orientation. Anything else is laid out as a row, the categories'
    /// default.
    /// </summary>
    [ValueConversion(typeof(Orientation), typeof(ItemsPanelTemplate))]
    public class OrientationToItemsPanelConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            FrameworkElementFactory panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, value is Orientation ? (Orientation)value : Orientation.Horizontal);
            return new ItemsPanelTemplate(panel);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
