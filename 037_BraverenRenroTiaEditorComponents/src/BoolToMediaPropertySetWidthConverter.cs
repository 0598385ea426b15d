/*
 * Computes a grid column width from bound values in one of two shapes. Five values (height, width,
 * flag, all-changed, check-changed) give a pixel width taken from width when the flag is set and
 * from height otherwise, with 1* only when checking is on and not everything changed. Any other
 * count is read as a height, a flag and an optional switch.
 */
using System.Windows;
using System.Windows.Data;
using System;
using System.Linq;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class BoolToMediaPropertySetWidthConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The five-value shape casts each entry directly, so every entry must already have the
            // exact type or the cast throws.
            if (values != null && values.Count() == 5)
            {
                double height = (double)values[0];
                double width = (double)values[1];
                bool state = (bool)values[2];
                bool allChanged = (bool)values[3];
                bool needCheckChanged = (bool)values[4];

                double targetValue = state ? width : height;

                if (needCheckChanged)
                {
                    return allChanged ? new GridLength(targetValue, GridUnitType.Pixel) : new GridLength(1, GridUnitType.Star);
                }
                return new GridLength(targetValue, GridUnitType.Pixel);
            }

            if (values == null || values.Count() < 2 || (!(values[1] is bool)) || !(values[0] is double))
            {
                return new GridLength(1, GridUnitType.Star);
            }
            double h = (double)values[0];
            bool w = (bool)values[1];

            var c = false;
            // Example: [120.0, false] gives 1*, while [120.0, false, false] gives 120 pixels
            // because the switch turns off the flag check.
            if (values.Count() == 2)
            {
                c = true;
            }
            else if (values[2] is bool)
            {
                c = (bool)values[2];
            }

            if (c)
            {
                return w ? new GridLength(h, GridUnitType.Pixel) : new GridLength(1, GridUnitType.Star);
            }

            return new GridLength(h, GridUnitType.Pixel);
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
