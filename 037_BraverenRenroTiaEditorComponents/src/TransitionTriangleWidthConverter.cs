/*
 * Computes either a triangle width or its Visibility from eight bound values. These are time span,
 * actual width, actual height, content height and boundary height, plus flags for end, peel and
 * which kind of result to return. A signed vertical span is chosen from the flags and scaled by
 * timeSpan / actualWidth. A zero time span, a zero width or a negative span yields Collapsed or
 * 0.0.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class TransitionTriangleWidthConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values.Length < 8)
            {
                return Binding.DoNothing;
            }

            if (!(values[0] is double) || !(values[1] is double) ||
                !(values[2] is double) || !(values[3] is double) ||
                !(values[4] is double) || !(values[5] is bool) ||
                !(values[6] is bool) || !(values[7] is bool))
            {
                return Binding.DoNothing;
            }


            // The last flag picks the return type, which is why the early exits box their result
            // as object.
            var isVisibility = (bool)values[7];

            var timeSpan = (double)values[0];

            if (timeSpan == 0)
            {
                return isVisibility ? (object)Visibility.Collapsed : 0.0;
            }

            var actualWidth = (double)values[1];

            if (actualWidth == 0)
            {
                return isVisibility ? (object)Visibility.Collapsed : 0.0;
            }

            var actualHeight = (double)values[2];
            var contentHeight = (double)values[3];
            var boundaryHeight = (double)values[4];
            var isEnd = (bool)values[5];
            var isPeel = (bool)values[6];

            double triangleOpacity = 0.0;

            if (isPeel)
            {
                // The four flag cases reduce to two spans: peel at the end and non-peel at the
                // start give contentHeight / 2 - actualHeight - boundaryHeight, and the other two
                // give actualHeight + contentHeight / 2 + boundaryHeight.
                double height = -boundaryHeight;
                double topBoundary = isEnd ? actualHeight - contentHeight / 2.0 : height;
                double bottomBoundary = isEnd ? height : actualHeight + contentHeight / 2.0;

                triangleOpacity = bottomBoundary - topBoundary;
            }
            else
            {
                double height = -boundaryHeight;
                double topBoundary = isEnd ? height : actualHeight - contentHeight / 2.0;
                double bottomBoundary = isEnd ? actualHeight + contentHeight / 2.0 : height;

                triangleOpacity = bottomBoundary - topBoundary;
            }

            if (triangleOpacity < 0)
            {
                return isVisibility ? (object)Visibility.Collapsed : 0.0;
            }

            // Example: timeSpan 10, actualWidth 100, actualHeight 20, contentHeight 60 and
            // boundaryHeight 4 give a span of 54 or 6, so a width of 5.4 or 0.6.
            double triangleWidth = timeSpan / actualWidth * triangleOpacity;

            if (isVisibility)
            {
                // A span of exactly zero passes the negative check but gives width 0, which is
                // reported as Collapsed.
                return triangleWidth > 0 ? Visibility.Visible : Visibility.Collapsed;
            }

            return triangleWidth;

        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
