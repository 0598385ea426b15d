/*
 * Produces a frozen triangle in a unit square with corners at bottom left, bottom right and top
 * right, its bottom-right corner rounded with radii of 2 units of baseWidth and baseHeight.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class TransitionPeelPathDataConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if ((values.Length < 2) || !(values[0] is double) || !(values[1] is double))
            {
                return Binding.DoNothing;
            }

            double baseWidth = (double)values[0];
            double baseHeight = (double)values[1];

            // Non-positive sizes are rejected because both are divisors.
            if ((baseWidth <= 0) || (baseHeight <= 0))
            {
                return Binding.DoNothing;
            }

            var geometries = new StreamGeometry();

            // With baseWidth 100 and baseHeight 20 these are 0.02 and 0.1.
            double peelHeightPercent = 2 / baseHeight;
            double peelWidthPercent = 2 / baseWidth;

            using (StreamGeometryContext ctx = geometries.Open())
            {
                ctx.BeginFigure(new Point(0, 1), true, true);
                ctx.LineTo(new Point(1 - peelWidthPercent, 1), true, false);
                ctx.ArcTo(new Point(1, 1 - peelHeightPercent), new Size(peelWidthPercent, peelHeightPercent), 0, isLargeArc: false, SweepDirection.Counterclockwise, true, false);
                // Closing the figure adds the diagonal from the top right back to the bottom left.
                ctx.LineTo(new Point(1, 0), true, true);
            }

            geometries.Freeze();
            return geometries;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
