/*
 * Lays out overlay items at absolute positions. Each child must be a ContentControl, since both
 * loops cast every child to one. A child whose content is an IOverlayInfoItem is measured against
 * the space to the right of and below its X and Y, then arranged at that point at its desired
 * size.
 */
using System.Windows;
using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.DVDEditorComponents
{
    public class MenuOverlayViewCustomPanel : Panel
    {
        public MenuOverlayViewCustomPanel()
            : base()
        {

        }


        protected override Size MeasureOverride(Size availableSize)
        {
            base.MeasureOverride(availableSize);

            // An unbounded axis becomes 0, so under infinite space only children with negative
            // offsets get measured, and the panel asks for 0 on that axis.
            if (double.IsInfinity(availableSize.Width))
            {
                availableSize.Width = 0.0;
            }
            if (double.IsInfinity(availableSize.Height))
            {
                availableSize.Height = 0.0;
            }

            foreach (ContentControl child in InternalChildren)
            {
                if (child.Content is IOverlayInfoItem)
                {
                    IOverlayInfoItem info = (child.Content as IOverlayInfoItem);

                    // Example: with 800x600 available, an item at (100,50) is measured with
                    // 700x550. An item at or beyond an edge is not measured and keeps its previous
                    // DesiredSize.
                    if (availableSize.Width - info.X > 0 && availableSize.Height - info.Y > 0)
                    {
                        Size size = new Size(availableSize.Width - info.X, availableSize.Height - info.Y);
                        child.Measure(size);
                    }
                }
            }

            return new Size(availableSize.Width, availableSize.Height);
        }


        protected override Size ArrangeOverride(Size finalSize)
        {
            base.ArrangeOverride(finalSize);

            foreach (ContentControl child in InternalChildren)
            {
                if (child.Content is IOverlayInfoItem)
                {
                    IOverlayInfoItem info = (child.Content as IOverlayInfoItem);

                    Rect r = new Rect(new Point(info.X, info.Y),
                                     new Size(child.DesiredSize.Width, child.DesiredSize.Height));

                    child.Arrange(r);
                }
            }


            return new Size(finalSize.Width, finalSize.Height);
        }
    }
}
