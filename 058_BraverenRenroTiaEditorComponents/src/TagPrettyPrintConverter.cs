/*
 * Turns a slash-separated tag path into a readable label for display; values that are not strings
 * pass through unchanged, and converting back leaves the source untouched.
 */
using System;
using System.Windows.Data;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    [ValueConversion(typeof(string), typeof(string))]
    class TagPrettyPrintConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string rawTag = value as string;
            if (rawTag == null)
                return value;
            // Example: "/a/b/c" becomes "a/b/c", the last slash is at 3, and the result is "c (in
            // a/b)"; "/a" has no slash left and returns "a".
            rawTag = rawTag.TrimStart('/');
            int parentPos  = rawTag.LastIndexOf('/');
            if( parentPos < 0 )
                return rawTag;
            string label = rawTag.Substring(parentPos+1) + " (in " + rawTag.Substring(0, parentPos) +")" ;
            return label;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
