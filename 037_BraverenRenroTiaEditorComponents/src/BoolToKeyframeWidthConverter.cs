/*
 * Turns a bound flag, plus an optional second flag, into a grid column width: the column fills the
 * remaining space (1*) except when the second flag is true or absent and the first flag is false,
 * where it sizes to its content.
 */
using System.Windows;
using System.Windows.Data;
using System;
using System.Linq;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class BoolToKeyframeWidthConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Without a leading bool the column sizes to its content.
            if (values == null || values.Count() < 1 || (!(values[0] is bool)))
            {
                return new GridLength(1, GridUnitType.Auto);
            }
            bool state = (bool)values[0];

            var c = false;
            if (values.Count() == 1)
            {
                c = true;
            }
            else if (values[1] is bool)
            {
                c = (bool)values[1];
            }

            // Example: [false] gives Auto, [true] gives 1*, and [false, false] gives 1*; a second
            // value that is not a bool leaves c false, so the result is 1*.
            if (c)
            {
                return state ? new GridLength(1, GridUnitType.Star) : new GridLength(1, GridUnitType.Auto);
            }
            else
            {
                return new GridLength(1, GridUnitType.Star);
            }
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
