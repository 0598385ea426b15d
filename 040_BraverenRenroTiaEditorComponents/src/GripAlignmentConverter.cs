using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Braveren.RenroTia.EditorComponents.Util
{
    /// <summary>
    /// Converts ResizeDirection to alignment for the grip.
    /// </summary>
    public sealed class GripAlignmentConverter : IValueConverter
    {
        #region IValueConverter Methods

        /// <summary>
        /// Converts resize direction to alignment
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The parameter must be an Orientation. A null or another type makes this unboxing
            // cast throw.
            Orientation orientation = (Orientation)parameter;
            ResizeDirection resizeDirection = (ResizeDirection)value;

            switch (orientation)
            {
                // Only the east corners (NorthEast, SouthEast) go right. Every other direction,
                // including non-corner values, goes left.
                case Orientation.Horizontal:
                    {
                        //Align horizontally based on which corner the grip is on.
                        if (resizeDirection == ResizeDirection.NorthEast || resizeDirection == ResizeDirection.SouthEast)
                        {
                            return HorizontalAlignment.Right;
                        }
                        else
                        {
                            return HorizontalAlignment.Left;
                        }
                    }

                // Only the north corners go to the top. Everything else goes to the bottom.
                case Orientation.Vertical:
                    {
                        //Align vertically based on which corner the grip is on.
                        if (resizeDirection == ResizeDirection.NorthEast || resizeDirection == ResizeDirection.NorthWest)
                        {
                            return VerticalAlignment.Top;
                        }
                        else
                        {
                            return VerticalAlignment.Bottom;
                        }
                    }
            }

            // An orientation other than the two handled leaves the target property unset.
            return DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// Unimplemented - no need to implemented this one way because the converter is in OneWay mode.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returning UnsetValue means nothing is written back to the source.
            return DependencyProperty.UnsetValue;
        }

        #endregion //IValueConverter Methods
    }
}
