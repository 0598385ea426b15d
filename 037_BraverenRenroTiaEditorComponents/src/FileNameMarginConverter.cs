/*
 * Builds a margin for a multi-binding from eight bound values, setting only left and right. The
 * left edge is widened by visible elements and then held at no less than a second width plus its
 * margin; converting back is not supported.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class FileNameMarginConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Fewer than eight values, or any value of the wrong type, yields Binding.DoNothing
            // and leaves the target unchanged.
            if ((values.Length < 8) || !(values[0] is double) || !(values[1] is double) || !(values[2] is Thickness) || !(values[3] is Visibility) || !(values[4] is Visibility) || !(values[5] is Visibility) || !(values[6] is double) || !(values[7] is Thickness))
                return Binding.DoNothing;

            var playerWidth = (double)values[0];
            var playerRightMinWidth = (double)values[1];
            var margin = (Thickness)values[2];
            var fileMarkVisibility = (Visibility)values[3];
            var showSFX = (Visibility)values[4];
            var metaDataDetailButtonVisibility = (Visibility)values[5];
            var ptgpWidth = (double)values[6];
            var ptgpMargin = (Thickness)values[7];

            // Example: width 100 and left margin 5 with both elements visible give 100 + 5 + 22 =
            // 127; with neither visible, just 5.
            var left = ((fileMarkVisibility == Visibility.Visible) ? (playerWidth + margin.Left) : margin.Left) + ((metaDataDetailButtonVisibility == Visibility.Visible) ? 22 : 0);
            var right = ((showSFX == Visibility.Visible) ? (playerRightMinWidth + margin.Right) : margin.Right);

            // A width of 150 plus a left margin of 4 gives 154, which replaces 127.
            left = Math.Max(left, ptgpWidth + ptgpMargin.Left);

            return new Thickness(left, 0, right, 0);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
