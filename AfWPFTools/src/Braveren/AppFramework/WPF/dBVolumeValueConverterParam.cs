using System;
using System.Globalization;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// Shows a volume level in decibels. The level runs 0..1 and is twice the linear gain, so the
    /// middle 0.5 is 0 dB, the top about +6 dB and 0 minus infinity (mute).
    /// </summary>
    public class dBVolumeValueConverterParam : ValueConverterParam
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return 20.0 * Math.Log10(2.0 * ToDouble(value));
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Math.Pow(10, ToDouble(value) / 20.0) / 2.0;
        }
    }
}
