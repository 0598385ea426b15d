/*
 * Inverts visibility for one-way bindings: Visible becomes Hidden, so the element keeps its layout
 * space, and Hidden or Collapsed becomes Visible.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class NotVisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The unboxing cast fails when value is not a Visibility.
            return (Visibility)value == Visibility.Visible ? Visibility.Hidden : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
