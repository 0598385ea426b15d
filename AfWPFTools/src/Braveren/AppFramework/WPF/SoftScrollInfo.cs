/*
 * Implements IScrollInfo over a single content child for an owning ScrollViewer. Measuring gives
 * the content unlimited room along each axis the viewer lets it scroll, records the given size as
 * viewport and the content's desired size as extent, and tells the viewer. Arranging places the
 * content at minus the offsets, so the scrolled-to part appears at the origin. The line, page and
 * wheel methods all go through SetHorizontalOffset and SetVerticalOffset, which are virtual, so
 * subclasses can change steps and limits in one place.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Media;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// Scrolls its content element for a scroll viewer: the content is measured without limits
    /// and shown shifted by the offsets. Subclasses change the steps and the limits.
    /// </summary>
    [ContentProperty("ContentElement")]
    public class SoftScrollInfo : FrameworkElement, IScrollInfo
    {
        private UIElement _contentElement;
        private Size _extent;
        private Size _viewport;
        /// <summary>
        /// Only a lower bound of zero is kept here; nothing ties the offsets to extent minus
        /// viewport.
        /// </summary>
        private Vector _offset;

        /// <summary>
        /// Each line step, and so each wheel call, moves 16 device-independent units.
        /// </summary>
        public const double LineStep = 16.0;

        public UIElement ContentElement
        {
            get { return _contentElement; }
            set
            {
                // The old child leaves both trees before the new one joins, so no element is left
                // with two parents.
                if (_contentElement != null)
                {
                    RemoveVisualChild(_contentElement);
                    RemoveLogicalChild(_contentElement);
                }
                _contentElement = value;
                if (_contentElement != null)
                {
                    AddLogicalChild(_contentElement);
                    AddVisualChild(_contentElement);
                }
                // New content needs a new measure, which also renews the extent.
                InvalidateMeasure();
            }
        }

        protected override int VisualChildrenCount
        {
            get { return _contentElement != null ? 1 : 0; }
        }

        protected override Visual GetVisualChild(int index)
        {
            // The index is not checked; 0 is the only valid one.
            return _contentElement;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            if (_contentElement == null)
            {
                return new Size();
            }
            // For a 300x200 constraint with only vertical scrolling, content wanting 280x900 is
            // measured against 300 by infinity; it gets an extent of 280x900 and a viewport of
            // 300x200, and this element asks for 280x200.
            Size available = new Size(CanHorizontallyScroll ? double.PositiveInfinity : constraint.Width,
                CanVerticallyScroll ? double.PositiveInfinity : constraint.Height);
            _contentElement.Measure(available);
            Size desired = _contentElement.DesiredSize;
            UpdateScrollData(constraint, desired);
            return new Size(Math.Min(desired.Width, constraint.Width), Math.Min(desired.Height, constraint.Height));
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            if (_contentElement != null)
            {
                Size desired = _contentElement.DesiredSize;
                // The arrange size can differ from the measure constraint, so the scroll data is
                // renewed with the final size.
                UpdateScrollData(arrangeSize, desired);
                // With a vertical offset of 100, the content's top lies at -100, so what was at
                // 100 shows at the top; the content is never arranged smaller than the viewport.
                _contentElement.Arrange(new Rect(-_offset.X, -_offset.Y,
                    Math.Max(desired.Width, arrangeSize.Width), Math.Max(desired.Height, arrangeSize.Height)));
            }
            return arrangeSize;
        }

        private void UpdateScrollData(Size viewport, Size extent)
        {
            _viewport = viewport;
            _extent = extent;
            if (ScrollOwner != null)
            {
                // The viewer re-reads extent, viewport and offsets to update its scroll bars.
                ScrollOwner.InvalidateScrollInfo();
            }
        }

        public bool CanHorizontallyScroll { get; set; }

        public bool CanVerticallyScroll { get; set; }

        public double ExtentWidth
        {
            get { return _extent.Width; }
        }

        public double ExtentHeight
        {
            get { return _extent.Height; }
        }

        public double ViewportWidth
        {
            get { return _viewport.Width; }
        }

        public double ViewportHeight
        {
            get { return _viewport.Height; }
        }

        public double HorizontalOffset
        {
            get { return _offset.X; }
        }

        public double VerticalOffset
        {
            get { return _offset.Y; }
        }

        public ScrollViewer ScrollOwner { get; set; }

        /// <summary>
        /// Negative offsets scroll to the start.
        /// </summary>
        public virtual void SetHorizontalOffset(double offset)
        {
            // A negative request, such as a line left from 10, ends at 0.
            _offset.X = Math.Max(0, offset);
            // Only arrange is invalidated, since the offset moves the content without changing its
            // size.
            InvalidateArrange();
            if (ScrollOwner != null)
            {
                ScrollOwner.InvalidateScrollInfo();
            }
        }

        public virtual void SetVerticalOffset(double offset)
        {
            _offset.Y = Math.Max(0, offset);
            InvalidateArrange();
            if (ScrollOwner != null)
            {
                ScrollOwner.InvalidateScrollInfo();
            }
        }

        public virtual void LineUp()
        {
            SetVerticalOffset(VerticalOffset - LineStep);
        }

        public virtual void LineDown()
        {
            SetVerticalOffset(VerticalOffset + LineStep);
        }

        public virtual void LineLeft()
        {
            SetHorizontalOffset(HorizontalOffset - LineStep);
        }

        public virtual void LineRight()
        {
            SetHorizontalOffset(HorizontalOffset + LineStep);
        }

        /// <summary>
        /// A page is one viewport height, so a page up from 150 in a 200-high viewport ends at 0.
        /// </summary>
        public virtual void PageUp()
        {
            SetVerticalOffset(VerticalOffset - ViewportHeight);
        }

        public virtual void PageDown()
        {
            SetVerticalOffset(VerticalOffset + ViewportHeight);
        }

        public virtual void PageLeft()
        {
            SetHorizontalOffset(HorizontalOffset - ViewportWidth);
        }

        public virtual void PageRight()
        {
            SetHorizontalOffset(HorizontalOffset + ViewportWidth);
        }

        public virtual void MouseWheelUp()
        {
            LineUp();
        }

        public virtual void MouseWheelDown()
        {
            LineDown();
        }

        public virtual void MouseWheelLeft()
        {
            LineLeft();
        }

        public virtual void MouseWheelRight()
        {
            LineRight();
        }

        /// <summary>
        /// The rectangle is returned as given and no offset changes, so requests to bring a child
        /// into view do not scroll.
        /// </summary>
        public Rect MakeVisible(Visual visual, Rect rectangle)
        {
            return rectangle;
        }
    }
}
