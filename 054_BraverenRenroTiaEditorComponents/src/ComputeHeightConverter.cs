/*
 * Converts an image's width-to-height ratio into a length for a WPF binding by multiplying it by a
 * width taken from the converter parameter. The parameter may be a string or a double, and 50 is
 * used when it is neither. An image with no height, or a value that is not an image, falls back to
 * a 16:9 ratio.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace Braveren.RenroTia.EditorComponents.DVDEditorComponents
{
    [ValueConversion(typeof(ImageSource), typeof(double))]
    public class ComputeHeightConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only a double target is supported, because the result is always a double.
            if (targetType != typeof(double))
            {
                throw new InvalidOperationException("The target must be a double!");
            }

            double controlWidth = 50;
            if (parameter is string)
            {
                // If the string does not parse, TryParse writes 0 to controlWidth, so the result
                // is 0 and not the 50 default.
                double.TryParse(parameter as string, out controlWidth);
            }
            else if (parameter is double)
            {
                controlWidth = (double)parameter;
            }

            if (value is ImageSource)
            {
                ImageSource imageSource = value as ImageSource;
                // A zero height would divide by zero, so that case falls through to the 16:9
                // default.
                if (imageSource.Height != 0)
                {
                    // Example: a 1920x1080 image with the parameter "100" gives 1920 / 1080 * 100,
                    // about 177.8.
                    return imageSource.Width / imageSource.Height * controlWidth;
                }
            }

            return controlWidth * (16d / 9); // Default to 16/9.
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The conversion works in one direction only.
            throw new NotSupportedException();
        }
    }
}
