/*
 * Sets up a canvas with an I-beam cursor that holds one hidden, translucent black rectangle pinned
 * to the top edge.
 */
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace MontageTemplateEditor
{
    public class MotionPathResult : Canvas
    {
        Rectangle _rec;

        public MotionPathResult()
        {
            this.Cursor = System.Windows.Input.Cursors.IBeam;
            // No width or height is given here, so the rectangle covers no area even if made
            // visible.
            _rec = new Rectangle();
            Canvas.SetTop(_rec, 0);            
            _rec.Fill = new SolidColorBrush(Color.FromArgb(64, 0, 0, 0));
            _rec.StrokeThickness = 0;
            _rec.Visibility = System.Windows.Visibility.Collapsed;
            this.Children.Add(_rec);
        }
    }
}
