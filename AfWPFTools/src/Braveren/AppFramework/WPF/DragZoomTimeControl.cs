using System.Windows;
using System.Windows.Controls;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// Zooms a time range: each zoom step in doubles Zoom, each step out halves it.
    /// </summary>
    public class DragZoomTimeControl : Control
    {
        public static readonly DependencyProperty ZoomProperty = DependencyProperty.Register(
            "Zoom", typeof(double), typeof(DragZoomTimeControl), new PropertyMetadata(1.0));

        public double Zoom
        {
            get { return (double)GetValue(ZoomProperty); }
            set { SetValue(ZoomProperty, value); }
        }

        /// <summary>
        /// Zooms in for a positive direction, out for a negative one.
        /// </summary>
        public void DoZoom(int direction)
        {
            if (direction > 0)
            {
                Zoom *= 2.0;
            }
            else if (direction < 0)
            {
                Zoom /= 2.0;
            }
        }
    }
}
