using System;
using System.Globalization;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// Formats a duration in seconds as h:mm:ss, or as h:mm:ss.ff with the frame within the second.
    /// </summary>
    static class TimeStringFormatter
    {
        public static string SecondsToTimeString(double seconds)
        {
            long whole = (long)Math.Floor(Math.Max(seconds, 0.0));
            return string.Format(CultureInfo.InvariantCulture, "{0}:{1:00}:{2:00}", whole / 3600, (whole / 60) % 60, whole % 60);
        }

        public static string SecondsToTimeStringWithFrames(double seconds, double frameRate)
        {
            if (frameRate <= 0.0 || double.IsNaN(frameRate) || double.IsInfinity(frameRate))
            {
                return SecondsToTimeString(seconds);
            }

            // Counting in whole frames keeps a value just below a second boundary from rounding up
            // to a frame number equal to the frame rate.
            long frames = (long)Math.Round(Math.Max(seconds, 0.0) * frameRate);
            long framesPerSecond = (long)Math.Round(frameRate);
            if (framesPerSecond < 1)
            {
                framesPerSecond = 1;
            }
            return string.Format(CultureInfo.InvariantCulture, "{0}.{1:00}",
                SecondsToTimeString(frames / framesPerSecond), frames % framesPerSecond);
        }
    }
}
