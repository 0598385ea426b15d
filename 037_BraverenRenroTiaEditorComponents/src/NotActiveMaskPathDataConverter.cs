/*
 * Turns a list of time intervals into one frozen PathGeometry of rectangles in a unit square,
 * where x is time divided by timeSpan and y runs from 0 to 1. Each interval becomes its own frozen
 * StreamGeometry added to the path. Two zero-area figures at x 0 and x 1 are appended last, so the
 * geometry's bounds span the full unit width even for an empty list or intervals away from the
 * edges.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class NotActiveMaskPathDataConverter : IMultiValueConverter
    {
        /// <summary>
        /// Start and End are times in the same units as the timeSpan input; swapping them draws the
        /// same rectangle.
        /// </summary>
        public struct NotActiveMaskItem
        {
            public NotActiveMaskItem(double start, double end)
            {
                this.Start = start;
                this.End = end;
            }

            public double Start;
            public double End;
        }

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Exactly three inputs are expected: the interval list, a width and the time span.
            if (values == null || values.Length != 3)
            {
                return Binding.DoNothing;
            }

            if (!(values[0] is List<NotActiveMaskItem>) || !(values[1] is double) || !(values[2] is double))
            {
                return Binding.DoNothing;
            }

            List<NotActiveMaskItem> masks = values[0] as List<NotActiveMaskItem>;
            double actualWidth = (double)values[1];
            double timeSpan = (double)values[2];

            // actualWidth is only checked to be positive; coordinates depend on timeSpan alone,
            // which must be positive because it is the divisor.
            if (masks == null || actualWidth <= 0 || timeSpan <= 0)
            {
                return Binding.DoNothing;
            }

            var maskRect = new PathGeometry();
            foreach (var it in masks)
            {
                StreamGeometry inActiveLeftGeo = new StreamGeometry();
                using (StreamGeometryContext leftCtx = inActiveLeftGeo.Open())
                {
                    // Example: timeSpan 10 and an interval from 2 to 5 give a rectangle from x 0.2
                    // to 0.5; times outside 0 to timeSpan land outside 0 to 1.
                    double start = it.Start / timeSpan;
                    double end = it.End / timeSpan;

                    leftCtx.BeginFigure(new Point(start, 0), true, true);
                    leftCtx.LineTo(new Point(start, 1), true, false);
                    leftCtx.LineTo(new Point(end, 1), true, false);
                    leftCtx.LineTo(new Point(end, 0), true, false);
                    leftCtx.LineTo(new Point(start, 0), true, false);
                }
                inActiveLeftGeo.Freeze();

                maskRect.AddGeometry(inActiveLeftGeo);
            }
            // These add no area; they only pin the left and right bounds.
            maskRect.AddGeometry(GetStartGeometry());
            maskRect.AddGeometry(GetEndGeometry());
            maskRect.Freeze();

            return maskRect;
        }

        /// <summary>
        /// Draws a zero-width vertical line at x 0 from top to bottom; GetEndGeometry draws the
        /// same line at x 1.
        /// </summary>
        private StreamGeometry GetStartGeometry()
        {
            StreamGeometry inActiveLeftGeo = new StreamGeometry();
            using (StreamGeometryContext leftCtx = inActiveLeftGeo.Open())
            {
                leftCtx.BeginFigure(new Point(0, 0), true, true);
                leftCtx.LineTo(new Point(0, 1), true, false);
                leftCtx.LineTo(new Point(0, 0), true, false);
            }
            inActiveLeftGeo.Freeze();

            return inActiveLeftGeo;
        }

        private StreamGeometry GetEndGeometry()
        {
            StreamGeometry inActiveLeftGeo = new StreamGeometry();
            using (StreamGeometryContext leftCtx = inActiveLeftGeo.Open())
            {
                leftCtx.BeginFigure(new Point(1, 0), true, true);
                leftCtx.LineTo(new Point(1, 1), true, false);
                leftCtx.LineTo(new Point(1, 0), true, false);
            }
            inActiveLeftGeo.Freeze();

            return inActiveLeftGeo;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
