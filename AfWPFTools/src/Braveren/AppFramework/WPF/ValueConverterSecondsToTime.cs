using System;
using System.Globalization;
using System.Windows.Data;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// Converts seconds to a time code h:mm:ss:ff and back. The parameter is the frame rate, or,
    /// when below 1, the length of one frame in seconds. A double target gives the seconds cut
    /// to whole frames. With OnlySecondsAndLess the text is ss:ff.
    /// </summary>
    public class ValueConverterSecondsToTime : IValueConverter
    {
        public bool OnlySecondsAndLess { get; set; }

        private static double FramesPerSecond(object parameter)
        {
            double value = parameter != null ? System.Convert.ToDouble(parameter, CultureInfo.InvariantCulture) : 0.0;
            if (value <= 0)
            {
                return 25.0;
            }
            return value < 1 ? 1.0 / value : value;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double fps = FramesPerSecond(parameter);
            double seconds = System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
            long frames = (long)Math.Floor(seconds * fps + 1e-6);
            if (targetType == typeof(double))
            {
                return frames / fps;
            }
            int framesPerSecond = (int)Math.Round(fps);
            long totalSeconds = frames / framesPerSecond;
            if (OnlySecondsAndLess)
            {
                return string.Format(CultureInfo.InvariantCulture, "{0:00}:{1:00}", totalSeconds, frames % framesPerSecond);
            }
            return string.Format(CultureInfo.InvariantCulture, "{0}:{1:00}:{2:00}:{3:00}",
                totalSeconds / 3600, totalSeconds / 60 % 60, totalSeconds % 60, frames % framesPerSecond);
        }

        /// <summary>
        /// Reads h:mm:ss:ff, with the leading parts optional; null for text that is no time code.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string text = value as string;
            if (text == null)
            {
                return null;
            }
            string[] parts = text.Trim().Split(':', ';', '.');
            int framesPerSecond = (int)Math.Round(FramesPerSecond(parameter));
            long[] factors = { framesPerSecond, 60L * framesPerSecond, 3600L * framesPerSecond };
            long frames = 0;
            for (int i = 0; i < parts.Length; i++)
            {
                long part;
                if (!long.TryParse(parts[parts.Length - 1 - i], NumberStyles.Integer, CultureInfo.InvariantCulture, out part) || i > 3)
                {
                    return null;
                }
                frames += i == 0 ? part : part * factors[i - 1];
            }
            return (double)frames / FramesPerSecond(parameter);
        }
    }
}
