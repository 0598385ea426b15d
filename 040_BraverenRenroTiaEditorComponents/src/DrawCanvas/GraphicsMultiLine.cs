/*
 * Models an open polyline whose vertices, kept in _pointList, each serve as a drag handle.
 * MoveHandleTo clamps vertices to the canvas and pins the first to x = 0 and the last to the
 * canvas width. It also lets an end vertex slide along the edge it lies on, or leave a corner
 * along one axis. MouseDownBorder inserts a new vertex where a click lands near a segment, and
 * CalcResize, run at the start of each Draw, rescales every vertex after a canvas size change. The
 * list passed in is kept by reference, so these edits change the caller's list.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections.Generic;
using Braveren.AppFramework;
using Braveren.RenroTia.ElromexTools;

namespace Braveren.RenroTia.EditorComponents.Util.DrawCanvas
{
    public class GraphicsMultiLine : GraphicsBase
    {
        /// <summary>
        /// 组成此线的点的集合（相对于背景窗口的坐标值）
        /// </summary>
        private List<Point> _pointList;

        public List<Point> PointList
        {
            get
            {
                return _pointList;
            }
            set
            {
                // Replaces the list only when a different instance is given; no copy is made.
                if (_pointList != value)
                {
                    _pointList = value;
                }
            }
        }

        public GraphicsMultiLine(List<Point> pointList, double width, double height, double lineWidth, Color objectColor, double actualScale)
            : base()
        {
            _pointList = pointList;
            canvasWidth = width;
            canvasHeight = height;
            canvasW = width;
            canvasH = height;
            graphicsLineWidth = lineWidth;
            graphicsObjectColor = objectColor;
            graphicsActualScale = actualScale;
            effectLineWidth = lineWidth;
        }

        private void CalcResize()
        {
            // Every vertex is rewritten on each call; with an unchanged size both ratios are 1,
            // and a width change from 400 to 800 doubles each X.
            double wRatio = canvasW / canvasWidth;
            double hRatio = canvasH / canvasHeight;
            for (int i = 0; i < _pointList.Count; i++)
            {
                _pointList[i] = new Point(_pointList[i].X * wRatio, _pointList[i].Y * hRatio);
            }
            canvasWidth = canvasW;
            canvasHeight = canvasH;
        }

        public override void Draw(DrawingContext drawingContext)
        {
            if (drawingContext == null)
            {
                throw new ArgumentNullException("drawingContext");
            }
            CalcResize();
            if (selected)
            {
                // Drawing starts from vertex 0, so an empty list throws here; with one vertex no
                // segment is drawn.
                Point start = _pointList[0];
                for (int i = 1; i < _pointList.Count; i++)
                {
                    drawingContext.DrawLine(
                        new System.Windows.Media.Pen(handleBrush4, ActualLineWidth),
                        start, _pointList[i]);
                    start = _pointList[i];
                }
                base.Draw(drawingContext);
            }
        }

        public override bool Contains(Point point)
        {
            // Returns true at the first segment whose LineHitTestWidth-wide stroke holds the
            // point; a single vertex never hits.
            Point start = _pointList[0];
            for (int i = 1; i < _pointList.Count; i++)
            {
                LineGeometry line = new LineGeometry(start, _pointList[i]);
                if (line.StrokeContains(new System.Windows.Media.Pen(System.Windows.Media.Brushes.Black, LineHitTestWidth), point))
                {
                    return true;
                }
                start = _pointList[i];
            }
            return false;
        }

        public override int HandleCount
        {
            get
            {
                return _pointList.Count;
            }
        }

        public override Point GetHandle(int handleNumber)
        {
            // Handle numbers are 1-based, so handle n is _pointList[n - 1]; out-of-range numbers
            // give (0, 0).
            if (handleNumber >= 1 && handleNumber <= _pointList.Count)
                return _pointList[handleNumber - 1];
            return new Point(0, 0);
        }

        public override int MakeHitTest(Point point)
        {
            // Handles are checked only on a selected polyline and before the segments: returns the
            // handle number, 0 for a segment hit, -1 otherwise.
            if (IsSelected)
            {
                for (int i = 1; i <= HandleCount; i++)
                {
                    if (GetHandleRectangle(i).Contains(point))
                        return i;
                }
            }
            if (Contains(point))
                return 0;
            return -1;
        }

        public override Cursor GetHandleCursor(int handleNumber)
        {
            return Cursors.SizeAll;
        }

        /// <summary>
        /// Determines if the point is in one of the corves of the canvas.
        /// </summary>
        /// <param name="point">the instance corvers</param>
        /// <returns>If in one of the corves, returns true; else, returns false</returns>
        private bool isPointInCanvasCorver(Point point)
        {
            // Uses exact equality, so only points lying precisely on a corner count.
            if (point.X == 0 && point.Y == 0 ||
                point.X == canvasWidth && point.Y == 0 ||
                point.X == 0 && point.Y == canvasHeight ||
                point.X == canvasWidth && point.Y == canvasHeight)
            {
                return true;
            }
            return false;
        }

        public override void MoveHandleTo(Point point, int handleNumber)
        {
            // Clamps to the canvas and pins X to 0 for the first handle and to the canvas width
            // for the last; interior handles are only clamped, e.g. (-5, 700) on an 800 x 600
            // canvas becomes (0, 600).
            if (point.X < 0 || handleNumber == 1) point.X = 0;
            if (point.X > canvasWidth || handleNumber == _pointList.Count) point.X = canvasWidth;
            if (point.Y < 0) point.Y = 0;
            if (point.Y > canvasHeight) point.Y = canvasHeight;
            if (handleNumber == 1 || handleNumber == _pointList.Count)
            {
                // An end vertex on a corner keeps one old coordinate: Y when the horizontal move
                // is at least as large as the vertical one, X otherwise.
                if (isPointInCanvasCorver(this._pointList[handleNumber - 1]))
                {
                    //The original line is a single point
                    //Or the original line is a free one
                    if (Math.Abs(point.X - _pointList[handleNumber - 1].X) >= Math.Abs(point.Y - _pointList[handleNumber - 1].Y))
                    {
                        point.Y = _pointList[handleNumber - 1].Y;
                    }
                    else
                    {
                        point.X = _pointList[handleNumber - 1].X;
                    }
                }
                else
                {
                    // An end vertex on the left or right edge keeps its X and slides vertically,
                    // while one on the top or bottom edge keeps its Y. Example: handle 1 at (0,
                    // 50) dragged to (30, 70) ends at (0, 70).
                    if (_pointList[handleNumber - 1].X == 0 || _pointList[handleNumber - 1].X == canvasWidth)
                    {
                        point.X = _pointList[handleNumber - 1].X;
                    }
                    else if (_pointList[handleNumber - 1].Y == 0 || _pointList[handleNumber - 1].Y == canvasHeight)
                    {
                        point.Y = _pointList[handleNumber - 1].Y;
                    }
                }
            }
            _pointList[handleNumber - 1] = point;
            RefreshDrawing();
        }

        public override void Move(double deltaX, double deltaY)
        {
        }

        /// <summary>
        /// 去添加新焦点
        /// </summary>
        /// <param name="p">鼠标位置</param>
        public override GraphicsBase MouseDownBorder(Point p)
        {
            int newHandleindex = 0;
            double minDis = Double.MaxValue;
            // Scans the segment from handle i to handle i + 1 for i from 1 to HandleCount - 1; i +
            // 1 never exceeds HandleCount, so the modulo leaves it unchanged, and with fewer than
            // two vertices minDis stays at MaxValue.
            for (int i = 1; i < HandleCount; i++)
            {
                double dis = CalcDistance(GetHandle(i), GetHandle((i + 1) % (HandleCount + 1)), p);
                if (minDis > dis)
                {
                    newHandleindex = i;
                    minDis = dis;
                }
            }
            // Only a click closer than half the hit-test width adds a vertex, at the point
            // CalcProject gives for p on that segment; inserting at list index i places it between
            // handles i and i + 1, so A, B, C clicked near B-C becomes A, B, P, C.
            if (minDis < LineHitTestWidth / 2)
            {
                _pointList.Insert(newHandleindex, CalcProject(GetHandle(newHandleindex), GetHandle((newHandleindex + 1) % (HandleCount + 1)), p));
                RefreshDrawing();
            }
            return this;
        }
    }
}
