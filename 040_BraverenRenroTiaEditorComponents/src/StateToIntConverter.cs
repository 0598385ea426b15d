/*
 * Maps a PlayerStates value to an int for bindings: 0 when the Playing flag is clear and 1 when it
 * is set, so a state combining Playing with other flags also gives 1. Any target type other than
 * int throws, and ConvertBack is not supported.
 */
#region Using directives

using System;
using System.Windows;
using System.Windows.Data;
using Braveren.TaltaNia;
#endregion

namespace Braveren.RenroTia.EditorComponents.Util
{
    public class StateToIntConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (targetType != typeof(int))
            {
                throw new InvalidOperationException("The target must be a int!");
            }

            // A direct unboxing cast: null or DependencyProperty.UnsetValue throws here rather
            // than being passed through.
            PlayerStates playerState = (PlayerStates)value;
            if ((playerState & PlayerStates.Playing) == 0)  // Play
                return 0;
            else // pause
                return 1;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
