using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    /// <summary>
    /// Turns a keyframe of a keyframe line (a KeyframeListItem) into its mark on the line: a
    /// diamond for a keyframe, a small circle for a path anchor, in the parameter's colour (the
    /// BorderBrush of the KeyframeListBoxItem that holds it), 24 by 16 so that its middle lies on
    /// the keyframe's time.
    /// </summary>
    public class KeyframeIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            KeyframeListItem item = value as KeyframeListItem;
            if (item == null)
                return value;
            Geometry mark = item.IsKey
                ? Geometry.Parse("M 12,2 L 18,8 L 12,14 L 6,8 Z")
                : (Geometry)new EllipseGeometry(new Point(12, 8), 3, 3);
            Path icon = new Path();
            icon.Width = 24;
            icon.Height = 16;
            icon.Data = mark;
            icon.Stroke = Brushes.White;
            icon.StrokeThickness = 1;
            icon.ToolTip = item.ToolTip;
            icon.SetBinding(Shape.FillProperty, new Binding("BorderBrush")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(KeyframeListBoxItem), 1)
            });
            return icon;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
