/*
 * Turns a TimeSpan into tooltip text by inserting its rounded whole seconds into a format string
 * loaded from a resource dictionary; converting back is not supported.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Data;
using System.Globalization;

namespace Braveren.RenroTia.EditorComponents.MediaPlayer
{
    public class TimeSpanToToolTipConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            TimeSpan t = (TimeSpan)value;
            // Rounds to even and formats with the thread's current culture, not the culture
            // argument; 3.7 seconds gives "4".
            return String.Format(m_FormatString, Math.Round(t.TotalSeconds).ToString());
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        public TimeSpanToToolTipConverter()
        {
            // Each instance loads the dictionary from its pack URI and reads the format once, so
            // later resource changes don't reach existing converters.
            ResourceDictionary d = new ResourceDictionary();
            d.Source = new Uri("pack://application:,,,/X_MediaPlayerComponents;component/Resources.xaml", UriKind.Absolute);
            m_FormatString = (string)d["TransportControl.DisplayDuration"];
        }

        private string m_FormatString;
    }
}
