using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Braveren.RenroTia.EditorComponents.Util
{
    /// <summary>
    /// Converts ResizeDirection to a rotation (in degrees) applicable for that direction.
    /// </summary>
    public sealed class GripRotationConverter : IValueConverter
    {
        #region IValueConverter Methods

        /// <summary>
        /// Converts resize direction to a rotation (in degrees) applicable for that direction.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a ResizeDirection. A null or other type makes the cast throw.
            ResizeDirection resizeDirection = (ResizeDirection)value;
            // Angles step clockwise by 90 degrees from SouthEast at 0: SouthWest 90, NorthWest
            // 180, NorthEast 270.
            switch (resizeDirection)
            {
                case ResizeDirection.SouthWest:
                    {
                        return 90;
                    }

                case ResizeDirection.NorthWest:
                    {
                        return 180;
                    }

                case ResizeDirection.NorthEast:
                    {
                        return 270;
                    }

                // SouthEast and any other value both give 0, so unlike the other grip converters
                // this one never returns UnsetValue.
                default:
                    {
                        return 0;
                    }
            }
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
