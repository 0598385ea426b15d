/*
 * Hosts one content element in an adorner layer and offsets it by Left and Top, so a drag can show
 * where items will be inserted. The offset is not part of layout: it is appended to the layer's
 * transform for the adorned element. Setting either property asks the layer to update that
 * element, and the layer then calls GetDesiredTransform again to get the new offset.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Braveren.RenroTia.EditorComponents.Smart.Controls
{
    /// <summary>
    /// Shows a drop cursor element over the adorned element at Left/Top (relative to it), so a
    /// drag shows where the items will be inserted.
    /// </summary>
    public class DropPreviewAdorner : Adorner
    {
        private readonly UIElement _content;
        private readonly AdornerLayer _layer;
        private double _left;
        private double _top;

        public DropPreviewAdorner(UIElement content, UIElement adornedElement, AdornerLayer layer)
            : base(adornedElement)
        {
            _content = content;
            _layer = layer;
            // The preview ignores hit testing, so it never takes mouse or drag input from the
            // elements beneath it.
            IsHitTestVisible = false;
            // The content must be a visual child to be drawn, and the two overrides below report
            // it as the only child. The index is ignored.
            AddVisualChild(_content);
        }

        public double Left
        {
            get { return _left; }
            // Changing the field alone would not move the preview, because the layer only reads
            // the offset when it updates.
            set { _left = value; UpdatePosition(); }
        }

        public double Top
        {
            get { return _top; }
            set { _top = value; UpdatePosition(); }
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return _content;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            _content.Measure(constraint);
            return _content.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // The content fills the whole arranged size from the origin, because its position
            // comes only from the transform.
            _content.Arrange(new Rect(finalSize));
            return finalSize;
        }

        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            GeneralTransformGroup result = new GeneralTransformGroup();
            result.Children.Add(base.GetDesiredTransform(transform));
            // The offset comes after the base transform. For example, Left=10 and Top=20 move the
            // preview 10 units right and 20 units down from where the base transform places it.
            result.Children.Add(new TranslateTransform(_left, _top));
            return result;
        }

        private void UpdatePosition()
        {
            if (_layer != null) _layer.Update(AdornedElement);
        }
    }
}
