/*
 * Plots a PathPointCollection as one curve, reading one parameter ID for X and another for Y, and
 * scales both to the parent canvas through the ranges stored by SetData. Draw builds straight or
 * cubic Bezier segments point by point. When the parent is a PathMonitorCanvas with
 * DisplayControlPoint set, it also draws each Bezier point's two anchors with colored tangent
 * lines. GetHandle, HandleCount and MoveHandleTo must share one numbering: each point takes one
 * handle number, and a Bezier point takes two more for its anchors. Dragging a handle adds the
 * drag delta to the stored value, clamped to the range.
 */
using System;
using System.Windows.Media;
using System.Windows;
using System.Windows.Input;
using System.Runtime.InteropServices;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    [ComVisible(false)]
    class PathMonitorGraphLine : GraphBase
    {
        /// <summary>
        /// The points themselves are exposed through PointList, and MoveHandleTo writes into them
        /// directly.
        /// </summary>
        private PathPointCollection _pointList;
        /// <summary>
        /// Parameter IDs used to read the X and Y value of each point from the collection.
        /// </summary>
        private int _horizontalID;
        private int _verticalID;

        private DrawingCanvasBase _parentDrawingCanvas;
        private double _horMin;
        private double _horMax;
        private double _verMin;
        private double _verMax;

        public PathMonitorGraphLine(DrawingCanvasBase parent)
        {
            _parentDrawingCanvas = parent;
        }

        public PathPointCollection PointList
        {
            get { return _pointList; }
        }
        public override Cursor GetHandleCursor(int handleNumber)
        {
            return Cursors.Arrow;
        }

        /// <summary>
        /// Returns a handle's pixel position by walking the points in the same order as
        /// HandleCount. For points that are linear, Bezier, then linear: handle 0 is point 0, 1 is
        /// point 1, 2 and 3 are its anchors, and 4 is point 2. An unknown number, fewer than two
        /// points or hidden control points all give (0,0).
        /// </summary>
        public override Point GetHandle(int handleNumber)
        {
            Point point = new Point();
            if (_pointList == null || _pointList.Count < 2)
            {
                return point;
            }

            PathMonitorCanvas canvas = _parentDrawingCanvas as PathMonitorCanvas;
            if (canvas == null)
            {
                return point;
            }

            if (!canvas.DisplayControlPoint)
            {
                return point;
            }

            int count = _pointList.Count;
            int nCurrent = 0;
            for (int i = 0; i < count; i++)
            {
                if (nCurrent == handleNumber)
                {
                    return new Point(GetPosition(i, true), GetPosition(i, false));
                }
                nCurrent++;

                GroupPathType hor = _pointList.GetPathType(i, _horizontalID);
                GroupPathType ver = _pointList.GetPathType(i, _verticalID);

                // A point counts as Bezier if either axis uses a Bezier path type, so its anchors
                // get handles even when only one coordinate curves.
                if (hor == GroupPathType.bezier || ver == GroupPathType.bezier)
                {
                    if (nCurrent == handleNumber)
                    {
                        return new Point(GetAnchorPosition(i, 0, true), GetAnchorPosition(i, 0, false));
                    }
                    nCurrent++;
                    if (nCurrent == handleNumber)
                    {
                        return new Point(GetAnchorPosition(i, 1, true), GetAnchorPosition(i, 1, false));
                    }
                    nCurrent++;
                }
            }
            return point;
        }

        /// <summary>
        /// For the linear, Bezier, linear example the count is 1 + 3 + 1 = 5. It is 0 whenever
        /// GetHandle would return only (0,0).
        /// </summary>
        public override int HandleCount
        {
            get 
            {
                if (_pointList == null || _pointList.Count < 2)
                {
                    return 0;
                }

                PathMonitorCanvas canvas = _parentDrawingCanvas as PathMonitorCanvas;
                if (canvas == null)
                {
                    return 0;
                }

                if (!canvas.DisplayControlPoint)
                {
                    return 0;
                }

                int count = _pointList.Count;
                int nCurrent = 0;
                for (int i = 0; i < count; i++)
                {
                    nCurrent++;

                    GroupPathType hor = _pointList.GetPathType(i, _horizontalID);
                    GroupPathType ver = _pointList.GetPathType(i, _verticalID);

                    if (hor == GroupPathType.bezier || ver == GroupPathType.bezier)
                    {
                        nCurrent += 2;
                    }
                }
                return nCurrent;
            }
        }

        /// <summary>
        /// Tests handles in order through GetHandleRectangle and reports the first rectangle that
        /// holds the point, so the lower number wins where handles overlap.
        /// </summary>
        public override BraverenDrawHitResultStruct MakeHitTest(Point point)
        {
            BraverenDrawHitResultStruct hitResult = new BraverenDrawHitResultStruct(); 
            for (int i = 0; i <= HandleCount; i++)
            {
                if (GetHandleRectangle(i).Contains(point))
                {
                    hitResult.Result = HitResult.Handle;
                    hitResult.HitHandleNumber = i;
                    return hitResult;
                }
            }

            hitResult.Result = HitResult.NoHit;
            return hitResult;
        }

        public override void OnDrawCanvasSizeChanged(SizeChangedInfo sizeInfo)
        {
            RefreshDrawing();
        }

        /// <summary>
        /// Finds the handle with the same numbering as GetHandle and applies the drag to the point
        /// value (anchor index -1) or to anchor 0 or 1. It always returns null and leaves
        /// handleNumber unchanged.
        /// </summary>
        public override GraphBase MoveHandleTo(Point point, ref int handleNumber)
        {
            if (_pointList == null || _pointList.Count < 2)
            {
                return null;
            }

            PathMonitorCanvas canvas = _parentDrawingCanvas as PathMonitorCanvas;
            if (canvas == null)
            {
                return null;
            }

            if (!canvas.DisplayControlPoint)
            {
                return null;
            }

            int count = _pointList.Count;
            int nCurrent = 0;

            // Converts the pixel drag into a fraction of the canvas scaled by the axis range,
            // negating Y because screen Y grows downward; it is then added as a delta to the
            // stored value.
            var position = new Point(point.X / canvas.ActualWidth * (_horMax - _horMin), -point.Y / canvas.ActualHeight * (_verMax - _verMin));

            for (int i = 0; i < count; i++)
            {
                if (nCurrent == handleNumber)
                {
                    SetPointValue(i, position.X, -1, true);
                    SetPointValue(i, position.Y, -1, false);
                    return null;
                }
                nCurrent++;

                GroupPathType hor = _pointList.GetPathType(i, _horizontalID);
                GroupPathType ver = _pointList.GetPathType(i, _verticalID);

                if (hor == GroupPathType.bezier || ver == GroupPathType.bezier)
                {
                    if (nCurrent == handleNumber)
                    {
                        SetPointValue(i, position.X, 0, true);
                        SetPointValue(i, position.Y, 0, false);
                        return null;
                    }
                    nCurrent++;
                    if (nCurrent == handleNumber)
                    {
                        SetPointValue(i, position.X, 1, true);
                        SetPointValue(i, position.Y, 1, false);
                        return null;
                    }
                    nCurrent++;
                }
            }

            return null;
        }

        public override void Draw(DrawingContext drawingContext)
        {
            if (IsHide)
            {
                return;
            }
            DrawCurve(drawingContext);
            DrawHandle(drawingContext);
        }

        private void DrawHandle(DrawingContext drawingContext)
        {
            if (_pointList == null || _pointList.Count < 2 || _parentDrawingCanvas.ActualWidth == 0 || _parentDrawingCanvas.ActualHeight == 0)
            {
                return;
            }

            PathMonitorCanvas canvas = _parentDrawingCanvas as PathMonitorCanvas;
            if (canvas == null)
            {
                return;
            }

            if (!canvas.DisplayControlPoint)
            {
                return;
            }

            // The left color marks the tangent from a point to its first anchor; the right color
            // marks the tangent from the second anchor to the next point.
            Brush leftBrush = new SolidColorBrush(Color.FromArgb(255, 186, 25, 46));
            Brush rightBrush = new SolidColorBrush(Color.FromArgb(255, 15, 150, 212));

            Pen leftPen = new Pen(leftBrush, 1);
            Pen rightPen = new Pen(rightBrush, 1);

            int count = _pointList.Count;
            double pointSize = 3.0;
            // The last point is skipped, because its anchors would shape a segment to a following
            // point that does not exist.
            for (int i = 0; i < count - 1; i++)
            {
                GroupPathType hor = _pointList.GetPathType(i, _horizontalID);
                GroupPathType ver = _pointList.GetPathType(i, _verticalID);

                if (hor == GroupPathType.bezier || ver == GroupPathType.bezier)
                {
                    Point p1 = new Point(GetPosition(i, true), GetPosition(i, false));
                    Point p2 = new Point(GetAnchorPosition(i, 0, true), GetAnchorPosition(i, 0, false));
                    Point p3 = new Point(GetAnchorPosition(i, 1, true), GetAnchorPosition(i, 1, false));
                    Point p4 = new Point(GetPosition(i + 1, true), GetPosition(i + 1, false));

                    drawingContext.DrawLine(leftPen, p1, p2);
                    drawingContext.DrawLine(rightPen, p3, p4);

                    drawingContext.DrawEllipse(leftBrush, null, p2, pointSize, pointSize);
                    drawingContext.DrawEllipse(rightBrush, null, p3, pointSize, pointSize);
                }
            }
        }

        /// <summary>
        /// Evaluates the cubic Bernstein form on each coordinate. t = 0 returns pt0 and t = 1
        /// returns pt3, with pt1 and pt2 pulling the curve between them.
        /// </summary>
        private Point GetBezierValue(Point pt0, Point pt1, Point pt2, Point pt3, double t)
        {
            double x1 = 1 - t;

            double c0 = Math.Pow(x1, 3) * pt0.X + 3 * x1 * x1 * t * pt1.X + 3 * x1 * t * t * pt2.X + Math.Pow(t, 3) * pt3.X;
            double c1 = Math.Pow(x1, 3) * pt0.Y + 3 * x1 * x1 * t * pt1.Y + 3 * x1 * t * t * pt2.Y + Math.Pow(t, 3) * pt3.Y;
            return new Point(c0, c1);
        }

        private void DrawBezier(Brush br, Point pt0, Point pt1, Point pt2, Point pt3, DrawingContext dc)
        {
            if (_parentDrawingCanvas.ActualWidth == 0 || _parentDrawingCanvas.ActualHeight == 0)
            {
                return;
            }
            double t = 0;
            // The step is a tenth of one pixel's share of the width. At 500 pixels it is 0.0002,
            // so about 5001 one-pixel dots are drawn.
            double dif = 1.0 / _parentDrawingCanvas.ActualWidth / 10.0;
            double r = 1.0;
            while (t <= 1.0)
            {
                dc.DrawEllipse(br, null, GetBezierValue(pt0, pt1, pt2, pt3, t), r, r);
                t += dif;
            }
        }

        private void DrawCurve(DrawingContext drawingContext)
        {
            if (_pointList == null || _pointList.Count < 2 || _parentDrawingCanvas.ActualWidth == 0 || _parentDrawingCanvas.ActualHeight == 0)
            {
                return;
            }

            int count = _pointList.Count;

            Pen linePen = new Pen(_middleBrush, 1.0);

            Point pt = new Point(GetPosition(0, true), GetPosition(0, false));

            PathFigure pff = new System.Windows.Media.PathFigure();
            pff.StartPoint = pt;

            Geometry geometry;
            for (int i = 1; i < count; i++)
            {
                // Each segment's shape is chosen by the path type of its starting point, and that
                // point's anchors become the two Bezier control points.
                GroupPathType hor = _pointList.GetPathType(i - 1, _horizontalID);
                GroupPathType ver = _pointList.GetPathType(i - 1, _verticalID);

                if (hor == GroupPathType.bezier || ver == GroupPathType.bezier)
                {
                    Point p1 = new Point(GetAnchorPosition(i - 1, 0, true), GetAnchorPosition(i - 1, 0, false));
                    Point p2 = new Point(GetAnchorPosition(i - 1, 1, true), GetAnchorPosition(i - 1, 1, false));
                    Point p3 = new Point(GetPosition(i, true), GetPosition(i, false));

                    BezierSegment bs = new BezierSegment(p1, p2, p3, true);
                    pff.Segments.Add(bs);
                }
                else
                {
                    pt = new Point(GetPosition(i, true), GetPosition(i, false));
                    LineSegment line = new LineSegment(pt, true);
                    pff.Segments.Add(line);
                }
            }
            geometry = new PathGeometry(new PathFigure[] { pff });
            drawingContext.DrawGeometry(null, linePen, geometry);
        }

        private double GetAnchorPosition(int nIndex, int nAnchorIndex, bool isHor)
        {
            // A range with equal ends would make ValueToPosition divide by zero, so such an axis
            // places everything at 0.
            if (isHor && _horMax == _horMin || !isHor && _verMax == _verMin)
            {
                return 0;
            }
            int nID = isHor ? _horizontalID : _verticalID;
            double v = _pointList.GetAnchorValue(nIndex, nAnchorIndex, nID);
            return ValueToPosition(v, isHor);
        }

        /// <summary>
        /// An anchor index of -1 selects the point's own value; 0 or 1 selects one of its anchors.
        /// The delta is added and the result clamped to the axis range, so with range 0..100, value
        /// 95 and delta 10, the stored value becomes 100.
        /// </summary>
        private void SetPointValue(int index, double delt, int nAnchorIndex, bool isHor)
        {
            int nID = isHor ? _horizontalID : _verticalID;

            double v = 0;
            double min = isHor ? _horMin : _verMin;
            double max = isHor ? _horMax : _verMax;
            if (nAnchorIndex >= 0)
            {
                v = _pointList[index].GetAnchorValue(nAnchorIndex, nID); 
            }
            else
            {
                v = _pointList[index].GetValue(nID);
            }
            v = Math.Max(min, Math.Min(max, v + delt));
            _pointList[index].SetPointValue(nID, v, nAnchorIndex);
        }

        /// <summary>
        /// Inverse of ValueToPosition: with vertical range 0..100 and height 200, a Y position of
        /// 150 flips to 50 and gives 25. Returns 0 for a zero-sized canvas or an empty range.
        /// </summary>
        private double PositionToValue(double position, bool isHor)
        {
            if (_parentDrawingCanvas.ActualWidth == 0 || _parentDrawingCanvas.ActualHeight == 0)
            {
                return 0;
            }
            if (isHor && _horMax == _horMin || !isHor && _verMax == _verMin)
            {
                return 0;
            }

            if (isHor)
            {
                return _horMin + position / _parentDrawingCanvas.ActualWidth * (_horMax - _horMin);
            }
            else
            {

                return _verMin + RevertVerValue(position) / _parentDrawingCanvas.ActualHeight * (_verMax - _verMin);
            }
        }

        private double GetPosition(int nIndex, bool isHor)
        {
            if (isHor && _horMax == _horMin || !isHor && _verMax == _verMin)
            {
                return 0;
            }
            int nID = isHor ? _horizontalID : _verticalID;
            double v = _pointList.GetValue(nIndex, nID);
           
            return ValueToPosition(v, isHor);
        }

        /// <summary>
        /// Maps a value linearly onto the canvas, flipping Y so larger values are higher. With
        /// vertical range 0..100 and height 200, the value 25 maps to 50 and then to y = 150.
        /// Callers check first that the range is non-empty.
        /// </summary>
        private double ValueToPosition(double v, bool isHor)
        {
            if (!isHor)
            {
                return RevertVerValue((v - _verMin) / (_verMax - _verMin) * _parentDrawingCanvas.ActualHeight);
            }
            return (v - _horMin) / (_horMax - _horMin) * _parentDrawingCanvas.ActualWidth;
        }

        private double RevertVerValue(double v)
        {
            return _parentDrawingCanvas.ActualHeight - v;
        }

        /// <summary>
        /// Replaces the points, axis IDs and ranges together, then redraws. Until it is called
        /// there are no points, so drawing and handles yield nothing.
        /// </summary>
        public void SetData(PathPointCollection pointList, int horizontalID, int verticalID, double horMin, double horMax, double verMin, double verMax)
        {
            _pointList = pointList;
            _horizontalID = horizontalID;
            _verticalID = verticalID;
            _horMin = horMin;
            _horMax = horMax;
            _verMin = verMin;
            _verMax = verMax;
            RefreshDrawing();
        }

        /// <summary>
        /// Returns exactly the values last passed to SetData.
        /// </summary>
        public void GetRangeAndID(out int horID, out double horMin, out double horMax, out int verID, out double verMin, out double verMax)
        {
            horMin = _horMin;
            horMax = _horMax;
            horID = _horizontalID;

            verMin = _verMin;
            verMax = _verMax;
            verID = _verticalID;
        }
    }
}
