/*
 * One-way binding converter that cuts a slash-separated path just after its last '/'.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    [ValueConversion(typeof(string), typeof(string))]
    class TrimLastComponentConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string path = (string)value;
            // Example: "media/photos/a.jpg" gives "media/photos/"; a path with no '/' comes back
            // unchanged.
            int index = path.LastIndexOf("/");
            if (index >= 0)
                return path.Substring(0, index+1);
            return path;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Returning null leaves reverse binding unsupported.
            return null;
        }
    }
}
