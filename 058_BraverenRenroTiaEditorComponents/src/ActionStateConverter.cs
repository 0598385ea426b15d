/*
 * Binding converter that unboxes the bound value to an int; there is no reverse conversion, so it
 * fits one-way bindings only.
 */
using System;
using System.Windows.Data;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    public class ActionStateConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (int)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
