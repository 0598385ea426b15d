/*
 * One-way WPF converter that formats the bound value using the ConverterParameter as a composite
 * format string; for example, parameter "{0} bars" with value 4 gives "4 bars".
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Braveren.RenroTia.Editors.SoundstageEditor
{
    public class StringFormatConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or empty parameter returns the value unchanged, and so does a format that
            // string.Format rejects.
            if (parameter == null || string.IsNullOrEmpty(parameter.ToString()))
            {
                return value;
            }

            var format = parameter.ToString();
            try
            {
                return string.Format(format, value);
            }
            catch(FormatException)
            {
                Log.Trace(SoundstageEditorModel.EnableErrorLog, "StringFormatConverter: Cannot convert format to string. Format - \"{0}\", value - {1}", format, value);
                return value;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Conversion back to the source is not supported.
            throw new NotSupportedException();
        }
    }
}
