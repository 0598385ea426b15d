/*
 * Lays out browser column headers and lets the user resize columns by dragging or double-clicking
 * near a column's right edge. Each child is a ListBoxItem whose content is an IBrowserColumnModel.
 * Measure maps each model's width onto a ColumnDefinition, with 0 meaning auto and hidden columns
 * forced to 0, and arrange writes resolved auto widths back to the model. Hover finds the edge
 * under the pointer, a button press starts a captured drag, and each move writes the new width to
 * both the column and its model. Splitter lines are drawn at the right edge of each visible
 * column.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// Derived Grid element supporting modifying grid columns. Really hard to do with a standard Grid as setting definitions is a bit difficult, even with DependencyProperty support.
    /// </summary>
    public class ColumnHeaderGrid : Grid
    {
        public static readonly DependencyProperty SplitterBrushProperty =
            DependencyProperty.Register(
            "SplitterBrush",
            typeof(Brush), typeof(ColumnHeaderGrid),
            new FrameworkPropertyMetadata(
                null,
                new PropertyChangedCallback(OnSplitterBrushChanged))
        );

        /// <summary>
        /// Column and index are set by hover and kept through a drag; _dragStarted is true only
        /// from the press that starts a drag until its release.
        /// </summary>
        ColumnDefinition _resizingColumn;
        double _resizingColumnStartWidth;
        int _resizingColumnIndex;
        Point _dragStartPosition;
        bool _dragStarted;
        /// <summary>
        /// Saved during measure; a drag clamps the pointer against this width.
        /// </summary>
        Size _availableLayoutSize;

        /// <summary>
        /// Lower bound in pixels for a dragged column width; the same amount is also kept free at
        /// the right end of the available width.
        /// </summary>
        static readonly double _minColumnWidth = 21;

        /// <summary>
        /// Static, so a SplitterBrush change on any grid replaces the pen used by every
        /// ColumnHeaderGrid.
        /// </summary>
        static Pen _splitterPen = new Pen(new SolidColorBrush(Colors.White), 1);

        public ColumnHeaderGrid()
        {
            ClipToBounds = true;
        }

        public Brush SplitterBrush
        {
            get { return (Brush)GetValue(SplitterBrushProperty); }
            set { SetValue(SplitterBrushProperty, value); }
        }



        static void OnSplitterBrushChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            _splitterPen = new Pen(e.NewValue as Brush, 1);
        }



        #region Overrides



        protected override Size MeasureOverride(Size availableSize)
        {
            _availableLayoutSize = availableSize;

            // The loop below indexes ColumnDefinitions by child position, one column per child.
            GridColumnHelper.SyncHeaderGridColumnCount(this, InternalChildren.Count);

            int index = 0;
            foreach (UIElement child in InternalChildren)
            {
                // Child n goes to column n; the casts below assume each child is a ListBoxItem
                // holding an IBrowserColumnModel.
                SetColumn(child, index);

                ListBoxItem lbItem = child as ListBoxItem;
                IBrowserColumnModel model = lbItem.Content as IBrowserColumnModel;

                if (model.IsVisible)
                {
                    if (model.ColumnWidth == 0)
                    {
                        // 0 indicate auto size
                        ColumnDefinitions[index].Width = new GridLength(0, GridUnitType.Auto);
                    }
                    else
                    {
                        ColumnDefinitions[index].Width = new GridLength(model.ColumnWidth);
                    }
                }
                else
                {
                    // An absolute zero width is what IsColumnHidden checks, so this column gets no
                    // splitter line and no hover edge.
                    ColumnDefinitions[index].Width = new GridLength(0);
                }
                ++index;
            }

            Size measureSize = base.MeasureOverride(availableSize);
            // Repaints so the splitter lines follow the new widths.
            InvalidateVisual();
            return measureSize;
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            Size arrangedSize = base.ArrangeOverride(arrangeSize);

            // If the width was auto, store the end result in the model after arrange has completed.
            int index = 0;
            foreach (UIElement child in InternalChildren)
            {
                ListBoxItem lbItem = child as ListBoxItem;
                IBrowserColumnModel model = lbItem.Content as IBrowserColumnModel;
                // Example: a visible auto column that resolves to 120 pixels stores 120 in its
                // model and becomes a fixed 120 column, so later measures treat it as fixed until
                // its width is set to 0 again.
                if (model.ColumnWidth == 0)
                {
                    model.ColumnWidth = ColumnDefinitions[index].ActualWidth;
                    ColumnDefinitions[index].Width = new GridLength(model.ColumnWidth);
                }
                ++index;
            }

            return arrangedSize;
        }



        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // With the button held, movement drags the edge found earlier; otherwise each move
            // recomputes which edge, if any, is under the pointer.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                HandleColumnSplitterDrag(e);
            }
            else
            {
                HandleColumnHover(e);
            }
        }


        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);

            if (_resizingColumn == null)
            {
                return;
            }

            // Double-click sets the column to Auto and its model width to 0, so the next measure
            // sizes it to content and arrange stores the result.
            if (e.ClickCount == 2)
            {
                // Double click to auto size the column.
                _resizingColumn.Width = new GridLength(0, GridUnitType.Auto);
                SetColumnModelWidth(_resizingColumnIndex, _resizingColumn.Width);
            }
            else
            {
                Point position = e.GetPosition(this);
                _dragStartPosition = position;
                _resizingColumnStartWidth = _resizingColumn.ActualWidth;
                _dragStarted = true;
                // Capture keeps move and release events arriving even when the pointer leaves the
                // grid during the drag.
                CaptureMouse();
                e.Handled = true;
            }
        }


        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);

            if (_dragStarted)
            {
                _dragStarted = false;
                ReleaseMouseCapture();
            }
        }

        #endregion



        #region Resize Logic

        void HandleColumnHover(MouseEventArgs e)
        {
            Point position = e.GetPosition(this);

            // Edges are cumulative right edges, and when several lie within 5 pixels of the
            // pointer the last one wins. Example: widths 100 and 150 give edges at 100 and 250, so
            // a pointer at x=97 picks column 0.
            _resizingColumn = null;
            _dragStarted = false;
            double xOffset = 0;
            int index = 0;
            foreach (ColumnDefinition colDef in ColumnDefinitions)
            {
                xOffset += colDef.ActualWidth;
                if (!IsColumnHidden(colDef))
                {
                    if (System.Math.Abs(position.X - xOffset) < 5) // 5 = Tolerance
                    {
                        _resizingColumn = colDef;
                        _resizingColumnIndex = index;
                    }
                }

                ++index;
            }

            Cursor = (_resizingColumn != null ? Cursors.SizeWE : null);
        }


        void HandleColumnSplitterDrag(MouseEventArgs e)
        {
            if (!_dragStarted) return;

            Point position = e.GetPosition(this);
            double x = position.X;

            // Example: a start width of 100, a drag start at x=200 and a pointer at x=260 give
            // 100+60=160. The pointer is first clamped to the available width minus 21, and the
            // width never goes below 21.
            x = System.Math.Min(x, _availableLayoutSize.Width - _minColumnWidth);

            _resizingColumn.Width = new GridLength(System.Math.Max(_minColumnWidth, _resizingColumnStartWidth + x - _dragStartPosition.X));

            SetColumnModelWidth(_resizingColumnIndex, _resizingColumn.Width);

            InvalidateVisual(); // Request repaint
            e.Handled = true;
        }


        void SetColumnModelWidth(int columnIndex, GridLength length)
        {
            ListBoxItem lbItem = InternalChildren[_resizingColumnIndex] as ListBoxItem;
            IBrowserColumnModel model = lbItem.Content as IBrowserColumnModel;

            if (length.IsAuto)
            {
                // HACK: Using IsAuto vs. Value was resulting in a NaN value and an exception. Appears to be a WPF bug. Workaround
                // is using 0 width instead.
                model.ColumnWidth = 0;
            }
            else
            {
                // An absolute width is stored as its pixel value.
                model.ColumnWidth = length.Value;
            }
        }

        #endregion



        #region Rendering



		protected override void OnRender(DrawingContext dc)
		{
			base.OnRender(dc);

			// Draws a full-height line at each column's cumulative right edge.
			double xpos = 0;
			foreach (ColumnDefinition cd in ColumnDefinitions)
			{
				xpos += cd.ActualWidth;

				// Do not draw vertical lines that are not column splitters.
				// The separators for hidden columns are set to 0 width and should not have any lines drawn for.
				if (!IsColumnHidden(cd))
				{
					dc.DrawLine(_splitterPen, new Point(xpos, 0), new Point(xpos, ActualHeight));
				}
			}
		}



        bool IsColumnHidden(ColumnDefinition cd)
        {
            // Only an absolute zero width counts as hidden; Auto and Star columns are never
            // treated as hidden, even when they resolve to zero.
            if (cd.Width.IsAbsolute)
            {
                return (cd.Width.Value == 0);
            }
            return false;
        }



        #endregion
    }
}
