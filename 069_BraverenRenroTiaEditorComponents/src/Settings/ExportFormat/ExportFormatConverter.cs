/*
 * Multi-binding converter that yields true only when the first bound value is true and every
 * further value is also true, and yields false while any binding is still unset.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Braveren.RenroTia.EditorComponents.Export.Settings.ExportFormat
{
    class ExportFormatConverter : IMultiValueConverter
    {

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (targetType != typeof(bool))
                throw new InvalidOperationException("Designed to convert to bool but not to " + targetType.Name);
            if (values == null)
                throw new ArgumentNullException("values");
            // DependencyProperty.UnsetValue appears while a source binding has not resolved yet.
            if ((values.Length != 0) && values.Contains(DependencyProperty.UnsetValue))
                return (false);
            if (values[0] as bool? == null || (bool)values[0] == false)
                return (false);
            bool[] otherVals = new bool[values.Length - 1];
            // copy values after index 0, but if the copy fails, it will throw an exception
            Array.Copy(values, 1, otherVals, 0, values.Length - 1);
            // Example: values [true, true, false] copy to {true, false}, which contains false, so
            // the result is false.
            return (otherVals.Cast<bool>().Contains(false) == false);
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture) { throw new NotSupportedException(); }
    }
}
