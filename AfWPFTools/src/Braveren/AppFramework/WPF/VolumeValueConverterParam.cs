using System;
using System.Globalization;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// Maps a linear gain to the position of a volume control, which follows the loudness heard:
    /// the position is the square root of the gain, so the lower half of the control is not
    /// crowded into its first steps.
    /// </summary>
    public class VolumeValueConverterParam : ValueConverterParam
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Math.Sqrt(Math.Max(0.0, ToDouble(value)));
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double position = ToDouble(value);
            return position * position;
        }
    }
}
