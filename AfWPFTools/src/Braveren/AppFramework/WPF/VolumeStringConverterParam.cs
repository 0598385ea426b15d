using System;
using System.Globalization;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// Turns decibels to text with one decimal and back; minus infinity shows as MuteStr, and
    /// MuteStr typed back is minus infinity. Text that is no number gives null.
    /// </summary>
    public class VolumeStringConverterParam : ValueConverterParam
    {
        public string MuteStr { get; set; }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double dB = ToDouble(value);
            if (double.IsNegativeInfinity(dB) || double.IsNaN(dB))
            {
                return MuteStr;
            }
            return dB.ToString("0.0", culture ?? CultureInfo.CurrentCulture);
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string text = value as string;
            if (text == null)
            {
                return null;
            }
            text = text.Trim();
            if (!string.IsNullOrEmpty(MuteStr) && string.Equals(text, MuteStr, StringComparison.CurrentCultureIgnoreCase))
            {
                return double.NegativeInfinity;
            }
            double dB;
            if (double.TryParse(text, NumberStyles.Float, culture ?? CultureInfo.CurrentCulture, out dB))
            {
                return dB;
            }
            return null;
        }
    }
}
