/*
 * Keeps an editable crop box over the content area of a SnippingCanvas as eight points: four
 * corners and four edge midpoints. Mouse down picks a handle by hit-testing, mouse move drags that
 * handle or the whole box, and mouse up ends the capture. Each drag is clamped to the content
 * rectangle and a 20-unit minimum, and the points are rebuilt from a center and a size. An
 * optional aspect lock fits the box inside its last dragged size. ConvertPoints turns the points
 * into fractions of the content rectangle and CanvasSizeChanged turns them back, so the two go as
 * a pair around a content resize.
 */
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.ElromexTools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class SnippingItem
    {
        /// <summary>
        /// An opaque near-white brush used both for the frame lines and for filling the handle
        /// circles.
        /// </summary>
        private readonly System.Windows.Media.SolidColorBrush LineColorBrush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 240, 240, 240));
        /// <summary>
        /// Handle positions are in canvas coordinates, except between ConvertPoints and
        /// CanvasSizeChanged, when they hold fractions of the content rectangle.
        /// </summary>
        private Point _LeftTopPt;
        private Point _CenterTopPt;
        private Point _RightTopPt;
        private Point _RightCenterPt;
        private Point _RightBottomPt;
        private Point _CenterBottomPt;
        private Point _LeftBottomPt;
        private Point _LeftCenterPt;
        /// <summary>
        /// This is the smallest width and height a handle drag leaves. With an aspect lock, the
        /// later fit can shrink one side below it: 20x20 at aspect 2 becomes 20x10.
        /// </summary>
        private const double _minRectangleSize = 20;
        private const int LineWidth = 2;
        /// <summary>
        /// Radius of each drawn handle circle, and half the side of its square hit area.
        /// </summary>
        private const double PointRadius = 5;

        private SnippingCanvas _parentCanvas;

        /// <summary>
        /// Width-to-height lock. Zero or below, including the initial -1, means unlocked.
        /// </summary>
        private double _aspect = -1;
        /// <summary>
        /// The handle chosen at mouse down stays fixed for the whole drag.
        /// </summary>
        private SnippingItemHandle _Handle;
        private Point _MouseDownPoint;
        /// <summary>
        /// Pointer position at the previous event, used to turn a Move drag into per-event deltas.
        /// </summary>
        private Point _lastPoint;
        /// <summary>
        /// The size the user last dragged to. A later Aspect change fits inside this size rather
        /// than inside an already fitted box. It is scaled by ConvertPoints and CanvasSizeChanged
        /// like the points.
        /// </summary>
        private double _oldWidth;
        private double _oldHeight;

        /// <summary>
        /// These are read live from the canvas, so every conversion and clamp uses the current
        /// content area.
        /// </summary>
        public double ContentRectX
        {
            get { return _parentCanvas.ContentRect.X; }
        }

        public double ContentRectY
        {
            get { return _parentCanvas.ContentRect.Y; }
        }

        public double ContentRectWidth
        {
            get { return _parentCanvas.ContentRect.Width; }
        }

        public double ContentRectHeight
        {
            get { return _parentCanvas.ContentRect.Height; }
        }

        public double Aspect
        {
            get { return _aspect; }
            // Only a changed value refits the box. CalcAspectPoint ignores values of zero or
            // below, so clearing the lock leaves the current box as it is.
            set
            {
                if (_aspect != value)
                {
                    _aspect = value;
                    CalcAspectPoint();
                }
            }
        }

        /// <summary>
        /// Only stores the canvas. All points stay at (0,0) until InitPoint sets them.
        /// </summary>
        public SnippingItem(SnippingCanvas canvas)
        {
            _parentCanvas = canvas;
        }

        /// <summary>
        /// Returns the box as fractions of the content rectangle. With content (10,20,200,100) and
        /// corners (60,45) and (210,120), the result runs from (0.25,0.25) to (1,1). It expects the
        /// points in canvas coordinates, not in the converted fraction form.
        /// </summary>
        public Rect GetRect()
        {
            if (_parentCanvas == null)
                return new Rect();

            var p1 = new Point((_LeftTopPt.X - ContentRectX) / ContentRectWidth,
                               (_LeftTopPt.Y - ContentRectY) / ContentRectHeight);

            var p2 = new Point((_RightBottomPt.X - ContentRectX) / ContentRectWidth,
                               (_RightBottomPt.Y - ContentRectY) / ContentRectHeight);

            // A Rect built from two points orders them itself, so its size is never negative.
            var result = new Rect(p1, p2);

            return result;
        }

        /// <summary>
        /// Resets the box to cover the whole content rectangle. Returns false only when there is no
        /// canvas.
        /// </summary>
        public bool InitPoint()
        {
            if (_parentCanvas == null)
                return false;

            _LeftTopPt.X = ContentRectX;
            _LeftTopPt.Y = ContentRectY;

            _CenterTopPt.X = 0.5 * ContentRectWidth + ContentRectX;
            _CenterTopPt.Y = ContentRectY;

            _RightTopPt.X = ContentRectWidth + ContentRectX;
            _RightTopPt.Y = ContentRectY;

            _RightCenterPt.X = ContentRectWidth + ContentRectX;
            _RightCenterPt.Y = 0.5 * ContentRectHeight + ContentRectY;

            _RightBottomPt.X = ContentRectWidth + ContentRectX;
            _RightBottomPt.Y = ContentRectHeight + ContentRectY;

            _CenterBottomPt.X = 0.5 * ContentRectWidth + ContentRectX;
            _CenterBottomPt.Y = ContentRectHeight + ContentRectY;

            _LeftBottomPt.X = ContentRectX;
            _LeftBottomPt.Y = ContentRectHeight + ContentRectY;

            _LeftCenterPt.X = ContentRectX;
            _LeftCenterPt.Y = 0.5 * ContentRectHeight + ContentRectY;

            return true;
        }

        /// <summary>
        /// Turns every point into a fraction of the current content rectangle, so the box keeps its
        /// relative place through a content resize; X 110 with content X 10 and width 200 becomes
        /// 0.5. CanvasSizeChanged is the inverse and must follow once the new content rectangle is
        /// in place.
        /// </summary>
        public bool ConvertPoints()
        {
            if (_parentCanvas == null)
                return false;

            _LeftTopPt.X = (_LeftTopPt.X - ContentRectX) / ContentRectWidth;
            _LeftTopPt.Y = (_LeftTopPt.Y - ContentRectY) / ContentRectHeight;

            _CenterTopPt.X = (_CenterTopPt.X - ContentRectX) / ContentRectWidth;
            _CenterTopPt.Y = (_CenterTopPt.Y - ContentRectY) / ContentRectHeight;

            _RightTopPt.X = (_RightTopPt.X - ContentRectX) / ContentRectWidth;
            _RightTopPt.Y = (_RightTopPt.Y - ContentRectY) / ContentRectHeight;

            _RightCenterPt.X = (_RightCenterPt.X - ContentRectX) / ContentRectWidth;
            _RightCenterPt.Y = (_RightCenterPt.Y - ContentRectY) / ContentRectHeight;

            _RightBottomPt.X = (_RightBottomPt.X - ContentRectX) / ContentRectWidth;
            _RightBottomPt.Y = (_RightBottomPt.Y - ContentRectY) / ContentRectHeight;

            _CenterBottomPt.X = (_CenterBottomPt.X - ContentRectX) / ContentRectWidth;
            _CenterBottomPt.Y = (_CenterBottomPt.Y - ContentRectY) / ContentRectHeight;

            _LeftBottomPt.X = (_LeftBottomPt.X - ContentRectX) / ContentRectWidth;
            _LeftBottomPt.Y = (_LeftBottomPt.Y - ContentRectY) / ContentRectHeight;

            _LeftCenterPt.X = (_LeftCenterPt.X - ContentRectX) / ContentRectWidth;
            _LeftCenterPt.Y = (_LeftCenterPt.Y - ContentRectY) / ContentRectHeight;

            // The remembered size is scaled too, so an aspect change after a resize starts from
            // the same relative size.
            _oldWidth = _oldWidth / ContentRectWidth;
            _oldHeight = _oldHeight / ContentRectHeight;

            return true;
        }

        /// <summary>
        /// Scales the fractions back with the new content rectangle; 0.5 with content X 0 and width
        /// 400 becomes 200. Without a preceding ConvertPoints, canvas coordinates would be scaled a
        /// second time.
        /// </summary>
        public bool CanvasSizeChanged()
        {
            if (_parentCanvas == null)
                return false;

            _LeftTopPt.X = _LeftTopPt.X * ContentRectWidth + ContentRectX;
            _LeftTopPt.Y = _LeftTopPt.Y * ContentRectHeight + ContentRectY;

            _CenterTopPt.X = _CenterTopPt.X * ContentRectWidth + ContentRectX;
            _CenterTopPt.Y = _CenterTopPt.Y * ContentRectHeight + ContentRectY;

            _RightTopPt.X = _RightTopPt.X * ContentRectWidth + ContentRectX;
            _RightTopPt.Y = _RightTopPt.Y * ContentRectHeight + ContentRectY;

            _RightCenterPt.X = _RightCenterPt.X * ContentRectWidth + ContentRectX;
            _RightCenterPt.Y = _RightCenterPt.Y * ContentRectHeight + ContentRectY;

            _RightBottomPt.X = _RightBottomPt.X * ContentRectWidth + ContentRectX;
            _RightBottomPt.Y = _RightBottomPt.Y * ContentRectHeight + ContentRectY;

            _CenterBottomPt.X = _CenterBottomPt.X * ContentRectWidth + ContentRectX;
            _CenterBottomPt.Y = _CenterBottomPt.Y * ContentRectHeight + ContentRectY;

            _LeftBottomPt.X = _LeftBottomPt.X * ContentRectWidth + ContentRectX;
            _LeftBottomPt.Y = _LeftBottomPt.Y * ContentRectHeight + ContentRectY;

            _LeftCenterPt.X = _LeftCenterPt.X * ContentRectWidth + ContentRectX;
            _LeftCenterPt.Y = _LeftCenterPt.Y * ContentRectHeight + ContentRectY;

            _oldWidth = _oldWidth * ContentRectWidth;
            _oldHeight = _oldHeight * ContentRectHeight;

            return true;
        }

        /// <summary>
        /// Refits the box to the locked aspect around its current center, so it changes evenly on
        /// both sides. The base size is the last dragged size, or the current box when that size is
        /// unset, non-positive or NaN. NaN fails every &lt;= test, which is why the explicit IsNaN
        /// checks are needed.
        /// </summary>
        private void CalcAspectPoint()
        {
            if (_aspect <= 0)
                return;

            if (_oldWidth <= 0 || _oldHeight <= 0 ||
                double.IsNaN(_oldWidth) || double.IsNaN(_oldHeight))
            {
                _oldWidth = _RightBottomPt.X - _LeftTopPt.X;
                _oldHeight = _RightBottomPt.Y - _LeftTopPt.Y;
            }

            double width = _oldWidth;
            double height = _oldHeight;

            var center = new Point((_RightBottomPt.X + _LeftTopPt.X) / 2,
                                   (_RightBottomPt.Y + _LeftTopPt.Y) / 2);

            GetAspectWidthHeight(Aspect, ref width, ref height);

            RefreshPoint(center, width, height);
        }

        /// <summary>
        /// Fits the largest box of the given aspect inside width by height. At aspect 2, 200x100
        /// stays 200x100 and 100x100 becomes 100x50; at 16:9, 200x100 becomes about 177.8x100.
        /// Neither side ever grows. An aspect of zero would divide by zero, so callers first check
        /// for a positive value.
        /// </summary>
        private void GetAspectWidthHeight(double aspect, ref double width, ref double height)
        {
            double resultw = Math.Min(height * aspect, width);
            double resulth = resultw / aspect;
            width = resultw;
            height = resulth;
        }

        /// <summary>
        /// Draws the frame from the four corners and a filled circle at each of the eight handle
        /// points. A null context draws nothing.
        /// </summary>
        public void Draw(System.Windows.Media.DrawingContext dc)
        {
            if (dc == null)
                return;

            var pen = new Pen(LineColorBrush, LineWidth);
            dc.DrawLine(pen, _LeftTopPt, _RightTopPt);
            dc.DrawLine(pen, _LeftTopPt, _LeftBottomPt);
            dc.DrawLine(pen, _LeftBottomPt, _RightBottomPt);
            dc.DrawLine(pen, _RightBottomPt, _RightTopPt);

            dc.DrawEllipse(LineColorBrush, pen, _LeftTopPt, PointRadius, PointRadius);
            dc.DrawEllipse(LineColorBrush, pen, _CenterTopPt, PointRadius, PointRadius);
            dc.DrawEllipse(LineColorBrush, pen, _RightTopPt, PointRadius, PointRadius);
            dc.DrawEllipse(LineColorBrush, pen, _RightCenterPt, PointRadius, PointRadius);
            dc.DrawEllipse(LineColorBrush, pen, _RightBottomPt, PointRadius, PointRadius);
            dc.DrawEllipse(LineColorBrush, pen, _CenterBottomPt, PointRadius, PointRadius);
            dc.DrawEllipse(LineColorBrush, pen, _LeftBottomPt, PointRadius, PointRadius);
            dc.DrawEllipse(LineColorBrush, pen, _LeftCenterPt, PointRadius, PointRadius);
        }

        /// <summary>
        /// Starts a drag only when the press lands on a handle or inside the box and no drag is
        /// already running. Capturing the mouse on the canvas keeps move and up events arriving
        /// after the pointer leaves it.
        /// </summary>
        public void OnMouseDown(MouseButtonEventArgs e)
        {
            if (e.Handled || _isMouseDown)
                return;

            var pos = e.GetPosition(_parentCanvas);
            _Handle = GetHandle(pos);

            if (_Handle == SnippingItemHandle.None)
                return;

            _MouseDownPoint = pos;
            _lastPoint = pos;
            _parentCanvas.CaptureMouse();

            _isMouseDown = true;
            e.Handled = true;
        }

        /// <summary>
        /// With no drag running and the button up, only the cursor changes to match the hovered
        /// handle. During a drag, the chosen handle moves, the new size is stored for later aspect
        /// fits, and the method returns true. Any other state marks the event handled and returns
        /// false.
        /// </summary>
        public bool OnMouseMove(MouseEventArgs e)
        {
            if (e.Handled)
                return false;

            var pos = e.GetPosition(_parentCanvas);

            if (!_isMouseDown && e.LeftButton == MouseButtonState.Released)
            {
                var _handle = GetHandle(pos);
                _parentCanvas.Cursor = GetCursor(_handle);
                return false;
            }

            if (_isMouseDown && e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                MoveHandleTo(_Handle, pos);
                _oldWidth = _RightBottomPt.X - _LeftTopPt.X;
                _oldHeight = _RightBottomPt.Y - _LeftTopPt.Y;
                // A Move drag measures from this point, so each event shifts the box only by the
                // distance since the previous one.
                _lastPoint = pos;

                return true;
            }

            e.Handled = true;

            return false;
        }

        /// <summary>
        /// Ends the drag only when one is running and the left button is up. An event that is
        /// already handled leaves the capture in place.
        /// </summary>
        public void OnMouseUp(MouseButtonEventArgs e)
        {
            if (e.Handled)
                return;

            if (!_isMouseDown || e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
                return;

            _parentCanvas.ReleaseMouseCapture();
            _isMouseDown = false;

            e.Handled = true;
        }

        private bool _isMouseDown;

        /// <summary>
        /// Applies one handle drag. Each case clamps the dragged point to the content rectangle,
        /// then keeps at least the minimum size from the opposite side, then rebuilds all eight
        /// points, so the opposite side stays put. A corner drag under an aspect lock fits its size
        /// with GetAspectWidthHeight. An edge drag under a lock derives the other side and drops
        /// the whole step if the box would cross the content rectangle. Without a lock, an edge
        /// drag keeps the other side as it is.
        /// </summary>
        private void MoveHandleTo(SnippingItemHandle handle, Point pt)
        {
            double defw = _minRectangleSize;
            double defh = _minRectangleSize;
            double width = _RightBottomPt.X - _LeftTopPt.X;
            double height = _RightBottomPt.Y - _LeftTopPt.Y;

            Point center = new Point((_RightBottomPt.X + _LeftTopPt.X) / 2,
                                     (_RightBottomPt.Y + _LeftTopPt.Y) / 2);

            double contentMaxX = ContentRectWidth + ContentRectX;
            double contentMaxY = ContentRectHeight + ContentRectY;

            switch (handle)
            {
                case SnippingItemHandle.TopLeft:
                    pt.X = pt.X < ContentRectX ? ContentRectX : pt.X;
                    pt.Y = pt.Y < ContentRectY ? ContentRectY : pt.Y;
                    // With the right edge at 100, a pointer at X 90 leaves only 10, so X becomes
                    // 80 to keep the 20 minimum.
                    pt.X = _RightBottomPt.X - pt.X >= defw ? pt.X : _RightBottomPt.X - defw;
                    pt.Y = _RightBottomPt.Y - pt.Y >= defh ? pt.Y : _RightBottomPt.Y - defh;
                    width = _RightBottomPt.X - pt.X;
                    height = _RightBottomPt.Y - pt.Y;

                    if (_aspect > 0)
                    {
                        GetAspectWidthHeight(_aspect, ref width, ref height);
                        // The corner is placed from the fixed opposite corner, so the fitted box
                        // lies inside the dragged one and stays anchored at the bottom right.
                        pt.X = _RightBottomPt.X - width;
                        pt.Y = _RightBottomPt.Y - height;
                    }

                    center.X = (_RightBottomPt.X + pt.X) / 2;
                    center.Y = (_RightBottomPt.Y + pt.Y) / 2;
                    RefreshPoint(center, width, height);
                    break;
                case SnippingItemHandle.TopCenter:
                    pt.Y = pt.Y < ContentRectY ? ContentRectY : pt.Y;
                    pt.Y = _CenterBottomPt.Y - pt.Y >= defh ? pt.Y : _CenterBottomPt.Y - defh;
                    height = _CenterBottomPt.Y - pt.Y;

                    if (_aspect > 0)
                    {
                        // At aspect 2, a new height of 60 gives width 120 around the current
                        // horizontal center. If that width spills past either content side, the
                        // method returns without changing anything.
                        width = height * _aspect;

                        if (center.X - width / 2 < ContentRectX ||
                            center.X + width / 2 > contentMaxX)
                            return;
                    }

                    center.Y = (_CenterBottomPt.Y + pt.Y) / 2;
                    RefreshPoint(center, width, height);
                    break;
                case SnippingItemHandle.TopRight:
                    pt.X = pt.X > contentMaxX ? contentMaxX : pt.X;
                    pt.Y = pt.Y < ContentRectY ? ContentRectY : pt.Y;
                    pt.X = pt.X - _LeftBottomPt.X >= defw ? pt.X : _LeftBottomPt.X + defw;
                    pt.Y = _LeftBottomPt.Y - pt.Y >= defh ? pt.Y : _LeftBottomPt.Y - defh;
                    width = pt.X - _LeftBottomPt.X;
                    height = _LeftBottomPt.Y - pt.Y;

                    if (_aspect > 0)
                    {
                        GetAspectWidthHeight(_aspect, ref width, ref height);
                        pt.X = _LeftBottomPt.X + width;
                        pt.Y = _LeftBottomPt.Y - height;
                    }

                    center.X = (_LeftBottomPt.X + pt.X) / 2;
                    center.Y = (_LeftBottomPt.Y + pt.Y) / 2;
                    RefreshPoint(center, width, height);
                    break;
                case SnippingItemHandle.RightCenter:
                    pt.X = pt.X > contentMaxX ? contentMaxX : pt.X;
                    pt.X = pt.X - _LeftCenterPt.X >= defw ? pt.X : _LeftCenterPt.X + defw;
                    width = pt.X - _LeftCenterPt.X;

                    if (_aspect > 0)
                    {
                        // Here the height follows the width. A height that would leave the content
                        // rectangle vertically cancels the whole step.
                        height = width / _aspect;

                        if (center.Y - height / 2 < ContentRectY ||
                            center.Y + height / 2 > contentMaxY)
                            return;
                    }

                    center.X = (pt.X + _LeftCenterPt.X) / 2;
                    RefreshPoint(center, width, height);
                    break;
                case SnippingItemHandle.BottomRight:
                    pt.X = pt.X > contentMaxX ? contentMaxX : pt.X;
                    pt.Y = pt.Y > contentMaxY ? contentMaxY : pt.Y;
                    pt.X = pt.X - _LeftTopPt.X >= defw ? pt.X : _LeftTopPt.X + defw;
                    pt.Y = pt.Y - _LeftTopPt.Y >= defh ? pt.Y : _LeftTopPt.Y + defh;
                    width = pt.X - _LeftTopPt.X;
                    height = pt.Y - _LeftTopPt.Y;

                    if (_aspect > 0)
                    {
                        GetAspectWidthHeight(_aspect, ref width, ref height);
                        pt.X = _LeftTopPt.X + width;
                        pt.Y = _LeftTopPt.Y + height;
                    }

                    center.X = (pt.X + _LeftTopPt.X) / 2;
                    center.Y = (pt.Y + _LeftTopPt.Y) / 2;
                    RefreshPoint(center, width, height);
                    break;
                case SnippingItemHandle.BottomCenter:
                    pt.Y = pt.Y > contentMaxY ? contentMaxY : pt.Y;
                    pt.Y = pt.Y - _CenterTopPt.Y >= defh ? pt.Y : _CenterTopPt.Y + defh;
                    height = pt.Y - _CenterTopPt.Y;

                    if (_aspect > 0)
                    {
                        width = height * _aspect;

                        if (center.X - width / 2 < ContentRectX ||
                            center.X + width / 2 > contentMaxX)
                            return;
                    }

                    center.Y = (pt.Y + _CenterTopPt.Y) / 2;
                    RefreshPoint(center, width, height);
                    break;
                case SnippingItemHandle.BottomLeft:
                    pt.X = pt.X < ContentRectX ? ContentRectX : pt.X;
                    pt.Y = pt.Y > contentMaxY ? contentMaxY : pt.Y;
                    pt.X = _RightTopPt.X - pt.X >= defw ? pt.X : _RightTopPt.X - defw;
                    pt.Y = pt.Y - _RightTopPt.Y >= defh ? pt.Y : _RightTopPt.Y + defh;
                    width = _RightTopPt.X - pt.X;
                    height = pt.Y - _RightTopPt.Y;

                    if (_aspect > 0)
                    {
                        GetAspectWidthHeight(_aspect, ref width, ref height);
                        pt.X = _RightTopPt.X - width;
                        pt.Y = _RightTopPt.Y + height;
                    }

                    center.X = (_RightTopPt.X + pt.X) / 2;
                    center.Y = (_RightTopPt.Y + pt.Y) / 2;
                    RefreshPoint(center, width, height);
                    break;
                case SnippingItemHandle.LeftCenter:
                    pt.X = pt.X < ContentRectX ? ContentRectX : pt.X;
                    pt.X = _RightCenterPt.X - pt.X >= defw ? pt.X : _RightCenterPt.X - defw;
                    width = _RightCenterPt.X - pt.X;

                    if (_aspect > 0)
                    {
                        height = width / _aspect;

                        if (center.Y - height / 2 < ContentRectY ||
                            center.Y + height / 2 > contentMaxY)
                            return;
                    }

                    center.X = (_RightCenterPt.X + pt.X) / 2;
                    RefreshPoint(center, width, height);
                    break;
                case SnippingItemHandle.Move:
                    // The delta is taken from the previous event, not from the mouse-down point.
                    Move(pt.X - _lastPoint.X, pt.Y - _lastPoint.Y);
                    break;
            }
        }

        /// <summary>
        /// Shifts the box without resizing it. A step that would put any edge outside the content
        /// rectangle is rejected whole rather than clamped: with the left edge 3 units inside, a
        /// delta of -5 leaves the box where it is.
        /// </summary>
        private void Move(double deltaX, double deltaY)
        {
            double width = _RightBottomPt.X - _LeftTopPt.X;
            double height = _RightBottomPt.Y - _LeftTopPt.Y;
            Point center = new Point((_RightBottomPt.X + _LeftTopPt.X) / 2,
                                     (_RightBottomPt.Y + _LeftTopPt.Y) / 2);

            center.X += deltaX;
            center.Y += deltaY;

            double contentMaxX = ContentRectWidth + ContentRectX;
            double contentMaxY = ContentRectHeight + ContentRectY;

            if (center.X - width / 2 < ContentRectX ||
                center.X + width / 2 > contentMaxX)
                return;

            if (center.Y - height / 2 < ContentRectY ||
                center.Y + height / 2 > contentMaxY)
                return;

            RefreshPoint(center, width, height);
        }

        /// <summary>
        /// Rebuilds all eight points from one center and size, which keeps corners and midpoints
        /// consistent with each other.
        /// </summary>
        private void RefreshPoint(Point center, double width, double height)
        {
            _LeftTopPt = new Point(center.X - width / 2, center.Y - height / 2);
            _CenterTopPt = new Point(center.X, center.Y - height / 2);
            _RightTopPt = new Point(center.X + width / 2, center.Y - height / 2);
            _RightCenterPt = new Point(center.X + width / 2, center.Y);
            _RightBottomPt = new Point(center.X + width / 2, center.Y + height / 2);
            _CenterBottomPt = new Point(center.X, center.Y + height / 2);
            _LeftBottomPt = new Point(center.X - width / 2, center.Y + height / 2);
            _LeftCenterPt = new Point(center.X - width / 2, center.Y);
        }

        /// <summary>
        /// Square hit area with a side of 2 * PointRadius, centered on a handle point.
        /// </summary>
        private Rect GetHandleRectangle(Point handlePoint)
        {
            return new Rect(handlePoint.X - PointRadius,
                            handlePoint.Y - PointRadius,
                            PointRadius * 2, PointRadius * 2);
        }

        /// <summary>
        /// The eight handles are tested in a fixed order before the interior. Where hit areas
        /// overlap on a small box, the first one listed wins, and a handle also beats the interior
        /// it lies over. A point outside all of them returns None.
        /// </summary>
        private SnippingItemHandle GetHandle(Point point)
        {
            if (GetHandleRectangle(_LeftTopPt).Contains(point)) return SnippingItemHandle.TopLeft;
            if (GetHandleRectangle(_CenterTopPt).Contains(point)) return SnippingItemHandle.TopCenter;
            if (GetHandleRectangle(_RightTopPt).Contains(point)) return SnippingItemHandle.TopRight;

            if (GetHandleRectangle(_RightCenterPt).Contains(point)) return SnippingItemHandle.RightCenter;
            if (GetHandleRectangle(_RightBottomPt).Contains(point)) return SnippingItemHandle.BottomRight;
            if (GetHandleRectangle(_CenterBottomPt).Contains(point)) return SnippingItemHandle.BottomCenter;

            if (GetHandleRectangle(_LeftBottomPt).Contains(point)) return SnippingItemHandle.BottomLeft;
            if (GetHandleRectangle(_LeftCenterPt).Contains(point)) return SnippingItemHandle.LeftCenter;

            List<Point> areaPts = new List<Point> { _LeftTopPt, _RightTopPt, _RightBottomPt, _LeftBottomPt };

            if (GraphicsHelper.Containsfunc(areaPts, point))
                return SnippingItemHandle.Move;

            return SnippingItemHandle.None;
        }

        /// <summary>
        /// Opposite handles share an angle because they resize along the same line. One diagonal
        /// pair uses 45 and the other 135; the top and bottom midpoints use 90 and the side
        /// midpoints 0. The angle is handed to SequenceHelper.GetResizeCursor. Move gets the
        /// four-way arrow, and None gets the plain arrow.
        /// </summary>
        private Cursor GetCursor(SnippingItemHandle handle)
        {
            double angle = 0;

            switch (handle)
            {
                case SnippingItemHandle.TopLeft: angle = 45; break;
                case SnippingItemHandle.TopCenter: angle = 90; break;
                case SnippingItemHandle.TopRight: angle = 135; break;
                case SnippingItemHandle.RightCenter: angle = 0; break;
                case SnippingItemHandle.BottomRight: angle = 45; break;
                case SnippingItemHandle.BottomCenter: angle = 90; break;
                case SnippingItemHandle.BottomLeft: angle = 135; break;
                case SnippingItemHandle.LeftCenter: angle = 0; break;
                case SnippingItemHandle.Move: return Cursors.SizeAll;
                case SnippingItemHandle.Rotate:
                    CursorHelper helper = Application.Current.FindResource("TitlePlayerRotateCursor") as CursorHelper;
                    return helper.Cursor;
                default: return Cursors.Arrow;
            }

            return SequenceHelper.GetResizeCursor(angle);
        }
    }
}
