using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

namespace Braveren.RenroTia.EditorComponents.Util
{
    /// <summary>
    /// Converts ResizeDirection to a cursor.
    /// </summary>
    public sealed class GripCursorConverter : IValueConverter
    {
        #region IValueConverter Methods

        /// <summary>
        /// Converts resize direction to a cursor applicable for that direction.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a ResizeDirection. A null or other type makes the cast throw.
            ResizeDirection resizeDirection = (ResizeDirection)value;

            switch (resizeDirection)
            {
                // Opposite corners lie on the same diagonal, so they share one cursor.
                case ResizeDirection.SouthEast:
                case ResizeDirection.NorthWest:
                    {
                        return Cursors.SizeNWSE;
                    }

                case ResizeDirection.NorthEast:
                case ResizeDirection.SouthWest:
                    {
                        return Cursors.SizeNESW;
                    }
            }

            // Any direction other than the four corners gives no cursor and leaves the property
            // unset.
            return DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// Unimplemented - no need to implemented this one way because the converter is in OneWay mode.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }

        #endregion //IValueConverter Methods
    }
}
