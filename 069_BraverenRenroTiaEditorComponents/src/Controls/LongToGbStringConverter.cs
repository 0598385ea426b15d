using System;
using System.Globalization;
using System.Windows.Data;

namespace Braveren.RenroTia.EditorComponents.Export.Controls
{
    /// <summary>
    /// Shows a size in bytes as gigabytes (base 2) with two decimals, for example "1.50 GB".
    /// </summary>
    public class LongToGbStringConverter : IValueConverter
    {
        private const double BytesPerGb = 1024.0 * 1024.0 * 1024.0;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return string.Empty;
            // A size that is already text is shown as it is.
            if (value is string)
                return value;
            double bytes = System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
            return (bytes / BytesPerGb).ToString("0.00", culture) + " GB";
        }

        /// <summary>
        /// This converter is one-way only.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
