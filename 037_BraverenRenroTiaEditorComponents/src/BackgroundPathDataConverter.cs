/*
 * Turns four doubles into a frozen StreamGeometry drawn in a unit square. The lower half spans the
 * full width. The upper half is cut back by a left notch of width x and a right notch of width
 * `width`, both measured against baseWidth. Corners are rounded with radii of 2 units of baseWidth
 * and baseHeight, so the curves match 2-unit corners only when the shape is scaled to baseWidth by
 * baseHeight.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class BackgroundPathDataConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any missing or non-double input leaves the bound property unchanged instead of
            // throwing.
            if ((values.Length < 4) || !(values[0] is double) || !(values[1] is double) || !(values[2] is double) || !(values[3] is double))
            {
                return Binding.DoNothing;
            }

            double x = (double)values[0];
            double width = (double)values[1];
            double baseWidth = (double)values[2];
            double baseHeight = (double)values[3];

            // Zero or negative base sizes are rejected here because both are divisors below.
            if ((baseWidth <= 0) || (baseHeight <= 0))
            {
                return Binding.DoNothing;
            }

            var geometries = new StreamGeometry();

            // For any positive baseHeight these three ratios evaluate to 0.5, the mid line where
            // the notches end.
            double heightPercent = 0.5 * baseHeight / baseHeight;
            double trackNamePercent = 0.5 * baseHeight / baseHeight;
            // With baseWidth 200, x 50 and width 30 the two notch fractions are 0.25 and 0.15, so
            // the full-height top edge runs from 0.25 to 0.85.
            double trackNameRightPercent = x / baseWidth;

            double bottomHeightPercent = 0.5 * baseHeight / baseHeight;
            double bottomHeightPercentTop = width / baseWidth;

            // Corner radii of 2 units as fractions; with baseHeight 40 and baseWidth 200 they are
            // 0.05 and 0.01.
            double namePercent = 2 / baseHeight;
            double bottomPercent = 2 / baseWidth;

            using (StreamGeometryContext ctx = geometries.Open())
            {
                // The outline starts at the left mid point, runs down and along the bottom through
                // two rounded corners, then climbs the right side to the mid line.
                ctx.BeginFigure(new Point(0, heightPercent), true, true);
                ctx.LineTo(new Point(0, 1 - namePercent), true, false);
                ctx.ArcTo(new Point(bottomPercent, 1), new Size(bottomPercent, namePercent), 0, isLargeArc: false, SweepDirection.Counterclockwise, true, false);
                ctx.LineTo(new Point(1 - bottomPercent, 1), true, false);
                ctx.ArcTo(new Point(1, 1 - namePercent), new Size(bottomPercent, namePercent), 0, false, SweepDirection.Counterclockwise, true, false);
                ctx.LineTo(new Point(1, bottomHeightPercent), true, false);

                // A right notch narrower than one corner radius is dropped, and the right edge
                // goes straight up to a rounded top corner; otherwise the path steps left along
                // the mid line, turns up through a clockwise arc and climbs to the top.
                if (bottomHeightPercentTop < bottomPercent)
                {
                    ctx.LineTo(new Point(1, namePercent), true, false);
                    ctx.ArcTo(new Point(1 - bottomPercent, 0), new Size(bottomPercent, namePercent), 0, false, SweepDirection.Counterclockwise, true, false);

                }
                else
                {
                    ctx.LineTo(new Point(1 - bottomHeightPercentTop + bottomPercent, bottomHeightPercent), true, false);
                    ctx.ArcTo(new Point(1 - bottomHeightPercentTop, bottomHeightPercent - namePercent), new Size(bottomPercent, namePercent), 0, false, SweepDirection.Clockwise, true, false);

                    ctx.LineTo(new Point(1 - bottomHeightPercentTop, 0), true, false);
                }

                // The same choice on the left: a small x gives a plain rounded top-left corner,
                // otherwise the top edge stops at x, drops to the mid line and the figure closes
                // back to its start point.
                if (trackNameRightPercent < bottomPercent)
                {
                    ctx.LineTo(new Point(bottomPercent, 0), true, false);
                    ctx.ArcTo(new Point(0, namePercent), new Size(bottomPercent, namePercent), 0, false, SweepDirection.Counterclockwise, true, true);
                }
                else
                {
                    ctx.LineTo(new Point(trackNameRightPercent, 0), true, false);
                    ctx.LineTo(new Point(trackNameRightPercent, trackNamePercent - namePercent), true, false);
                    ctx.ArcTo(new Point(trackNameRightPercent - bottomPercent, trackNamePercent), new Size(bottomPercent, namePercent), 0, false, SweepDirection.Clockwise, true, true);
                }
            }

            // Freezing makes the geometry read-only, so it can be shared without change tracking.
            geometries.Freeze();
            return geometries;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
