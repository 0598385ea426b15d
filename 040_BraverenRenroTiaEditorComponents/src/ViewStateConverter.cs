/*
 * Converts a PanZoomStates flags value to a Visibility for one-way bindings. The result is Visible
 * when every bit of the parameter is also set in the value, and Collapsed when a bit is missing or
 * the parameter is not a PanZoomStates.
 */
using System;
using System.Windows.Data;
using System.Windows.Controls;
using Braveren.RenroTia.Api;
using System.Windows;

namespace Braveren.RenroTia.EditorComponents.Util
{
    /// <summary>
    /// Utility Class to convert the values of the model for the view
    /// </summary>
    public class ViewStateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool result = false;

            if (parameter is PanZoomStates)
            {
                // When the parameter is a PanZoomStates, the value must be one too, or the cast
                // throws.
                result = IsExist((PanZoomStates)value , (PanZoomStates)parameter);
            }
            
            if (result)
            {
                return Visibility.Visible;
            }
            return Visibility.Collapsed;
        }


        private static bool IsExist(PanZoomStates elements, PanZoomStates element)
        {
            // Example: for value 0b011 and parameter 0b001, 0b011 & 0b001 is 0b001, so the result
            // is true; for parameter 0b100 the AND gives 0, so it is false.
            return ((elements & element) == element);
        }


        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
