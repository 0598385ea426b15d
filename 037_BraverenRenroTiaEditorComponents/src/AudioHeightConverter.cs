using System.Windows.Data;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// The height of a track's audio lane: item 0 is the track's height, item 1 whether the video
    /// part shows above the audio, item 2 whether the audio part shows. Audio alone takes the whole
    /// height, audio under video the lower half, no audio nothing.
    /// </summary>
    public class AudioHeightConverter : IMultiValueConverter
    {
        public object Convert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values == null || values.Length < 3 || !(values[0] is double))
                return 0.0;

            double height = (double)values[0];
            bool isVideoVisible = values[1] is bool && (bool)values[1];
            bool isAudioVisible = values[2] is bool && (bool)values[2];
            if (!isAudioVisible)
                return 0.0;
            return isVideoVisible ? height / 2 : height;
        }

        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }
}
