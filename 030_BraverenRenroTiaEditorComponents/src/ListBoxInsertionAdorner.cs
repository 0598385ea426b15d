using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Braveren.RenroTia.EditorComponents.Smart
{
    /// <summary>
    /// Paints the insertion line on a list item: before it when the point is in the item's first
    /// half, after it otherwise; across the item for a vertical list, along its height for a
    /// horizontal one. It adds itself to the layer it is given.
    /// </summary>
    public class ListBoxInsertionAdorner : Adorner
    {
        private readonly bool _isVertical;
        private readonly AdornerLayer _layer;
        private static readonly Pen LinePen = CreatePen();

        public ListBoxInsertionAdorner(bool isVertical, bool isInFirstHalf, UIElement adornedElement, AdornerLayer layer)
            : base(adornedElement)
        {
            _isVertical = isVertical;
            IsInFirstHalf = isInFirstHalf;
            _layer = layer;
            IsHitTestVisible = false;
            if (_layer != null) _layer.Add(this);
        }

        public bool IsInFirstHalf { get; set; }

        public void Detach()
        {
            if (_layer != null) _layer.Remove(this);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            Size size = AdornedElement.RenderSize;
            Point start, end;
            if (_isVertical)
            {
                double y = IsInFirstHalf ? 0 : size.Height;
                start = new Point(0, y);
                end = new Point(size.Width, y);
            }
            else
            {
                double x = IsInFirstHalf ? 0 : size.Width;
                start = new Point(x, 0);
                end = new Point(x, size.Height);
            }
            drawingContext.DrawLine(LinePen, start, end);
        }

        private static Pen CreatePen()
        {
            Pen pen = new Pen(Brushes.White, 2);
            pen.Freeze();
            return pen;
        }
    }
}
