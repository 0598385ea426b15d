using System;
using System.Windows;
using System.Windows.Data;
using MovieEditorNS;

namespace MovieEditor.Converters
{
    /// <summary>
    /// This converter calculates the height of navigation content elements based on
    /// the navigation mode and the current height
    /// </summary>
    public class NavigationContentHeightConverter : IMultiValueConverter
    {
        /// <summary>
        /// The height of the navigation content area when the <see cref="NavigationModes.Storyline"/>
        /// mode is on and no height is set
        /// </summary>
        public double OnStoryline { get; set; }

        /// <summary>
        /// The height of the navigation content area when the <see cref="NavigationModes.Navigator"/>
        /// mode is on
        /// </summary>
        public double OnNavigator { get; set; }

        /// <summary>
        /// The height of the navigation content area when under other modes
        /// </summary>
        public double OnNone { get; set; }

        public object Convert(
            object[] values,
            Type targetType,
            object parameter,
            System.Globalization.CultureInfo culture)
        {
            // Expects values[0] to be the mode string and values[1] the current height; a null
            // mode yields null and no length.
            var mode = values[0] as string;
            // A non-double height is treated as 0.
            var height = (values[1] is double) ? (double)values[1] : 0;
            if (mode == null)
            {
                return null;
            }

            switch (mode)
            {
                case NavigationModes.Storyline:
                    // In Storyline mode, OnStoryline is used only while no height is set (NaN);
                    // otherwise the current height is kept.
                    if (double.IsNaN(height))
                    {
                        return new GridLength(OnStoryline);
                    }
                    break;
                case NavigationModes.Navigator:
                    return new GridLength(OnNavigator);
                default:
                    return new GridLength(OnNone);
            }

            return new GridLength(height);
        }

        public object[] ConvertBack(
            object value,
            Type[] targetType,
            object parameter,
            System.Globalization.CultureInfo culture)
        {
            // Only the height round-trips; the mode comes back as an empty string, which Convert
            // maps to OnNone.
            return new object[] { string.Empty, (value is GridLength) ? ((GridLength)value).Value : 0 };
        }
    }
}
