using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.Util
{
    /// <summary>
    /// Value converter class to take a collection of PlaybackDisplayModes and converts
    /// it to a boolean value depending on the view used as the parameter.
    /// </summary>
    public class AllowedPlaybackModesToBoolConverter : IValueConverter
    {
        /// <summary>
        /// Converts the value parameter from a collection of PlaybackDisplayModes and converts
        /// it to a boolean value depending on the view used as the parameter.
        /// </summary>
        /// <param name="value">The collection of PlaybackDisplayModes.  Usually null for unrestricted.</param>
        /// <param name="targetType">The data type of the target object; should be bool</param>
        /// <param name="parameter">The display mode to test existence of in the collection.</param>
        /// <param name="culture">The culture of the converter</param>
        /// <returns>The value boolean</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            IEnumerable<PlaybackDisplayMode> displayModes;
            displayModes = value as IEnumerable<PlaybackDisplayMode>;
            PlaybackDisplayMode playbackDisplayMode;
            // The binding must pass a PlaybackDisplayMode as ConverterParameter. The type must
            // match exactly, so a plain string from XAML yields false.
            if (parameter.GetType() != typeof(PlaybackDisplayMode))
                return false;
            playbackDisplayMode = (PlaybackDisplayMode)parameter;
            // A null collection means unrestricted and gives true; an empty collection gives
            // false, so no mode is allowed.
            return ((displayModes == null) || ((displayModes.Count() > 0) && displayModes.Contains(playbackDisplayMode)));
        }

        /// <summary>
        /// Converting back is not supported.
        /// </summary>
        /// <param name="value">The boolean data that is represented for PlaybackDisplayModes</param>
        /// <param name="targetType">The data type of the target object</param>
        /// <param name="parameter">The display mode</param>
        /// <param name="culture">The culture of the converter</param>
        /// <returns>Never returns</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
