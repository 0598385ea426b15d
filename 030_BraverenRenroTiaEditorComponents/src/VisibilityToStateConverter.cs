using System;
using System.Windows;
using System.Windows.Controls;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.Smart
{
    /// <summary>
    /// Converter for States.
    /// </summary>
    public class VisibilityToStateConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Converts to a state value based on the Visibility.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>A converted value. If the method returns null, the valid null value is used.</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // An unboxing cast, so a null or non-Visibility value throws InvalidCastException or
            // NullReferenceException rather than reaching the default branch.
            switch ((Visibility)value)
            {
                case Visibility.Visible:
                    return StateButton.ButtonState.Down;
                // Collapsed and Hidden both map to Unpushed, so the button state cannot tell
                // whether the element still takes layout space.
                case Visibility.Collapsed:
                case Visibility.Hidden:
                    return StateButton.ButtonState.Up;
                default:
                    // Reached only for an integer outside the defined Visibility members.
                    return null;
            }
        }
        
        /// <summary>
        /// Nonsense for a one-way binding.
        /// </summary>
        /// <param name="value">N/A.</param>
        /// <param name="targetType">N/A.</param>
        /// <param name="parameter">N/A.</param>
        /// <param name="culture">N/A.</param>
        /// <returns>Nothing.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any TwoWay or OneWayToSource binding using this converter throws here on the first
            // write back.
            throw new NotSupportedException();
        }
    }    
}
