using System;
using System.Globalization;
using System.Windows.Data;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// A converter handed to a value property as its control, text or string converter parameter.
    /// This base hands the conversion to IConv, or leaves the value as it is without one; the
    /// derived mappings override Convert (value to shown) and ConvertBack (shown to value).
    /// </summary>
    public class ValueConverterParam : IValueConverter
    {
        public IValueConverter IConv { get; set; }

        /// <summary>Whether the mapping's settings can be used.</summary>
        public virtual bool Valid()
        {
            return true;
        }

        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return IConv != null ? IConv.Convert(value, targetType, parameter, culture) : value;
        }

        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return IConv != null ? IConv.ConvertBack(value, targetType, parameter, culture) : value;
        }

        protected static double ToDouble(object value)
        {
            return System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }
    }
}
