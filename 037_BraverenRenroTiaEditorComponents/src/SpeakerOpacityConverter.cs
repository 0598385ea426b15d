/*
 * Maps a bool to an opacity for a binding. A true value gives 1 and false gives 0.4, so speakers
 * that are not in use are drawn faded rather than hidden. Converting back is not supported.
 */
using System;
using System.Windows.Data;


namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class SpeakerOpacityConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The direct cast throws when the bound value is null or not a bool. The conditional
            // has type double, so the true case is returned as 1.0.
            var usedSpeaker = (bool)value;

            // indicate, which speakers are used
            // by making the speakers opaque or visible
            return (usedSpeaker ? 1 : 0.4);
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }

    }

}
