/*
 * A linear mapping between a stored range and a displayed range, used in both directions.
 */
using System;
using System.Globalization;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// Maps the real range RealMin..RealMax linearly onto the shown range MapMin..MapMax.
    /// </summary>
    public class LinearValueConverterParam : ValueConverterParam
    {
        public double MapMin { get; set; }

        public double MapMax { get; set; }

        public double RealMin { get; set; }

        public double RealMax { get; set; }

        public override bool Valid()
        {
            // Both ranges must have a non-zero width, since Convert and ConvertBack divide by
            // them.
            return RealMax != RealMin && MapMax != MapMin;
        }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // With RealMin 0, RealMax 1, MapMin 0 and MapMax 100, a value of 0.25 gives 0 + 0.25 ×
            // 100 / 1 = 25, and ConvertBack turns 25 back into 0.25.
            return MapMin + (ToDouble(value) - RealMin) * (MapMax - MapMin) / (RealMax - RealMin);
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return RealMin + (ToDouble(value) - MapMin) * (RealMax - RealMin) / (MapMax - MapMin);
        }
    }
}
