/*
 * Keeps a polygon as a list of vertices in actual coordinates and draws it as one closed geometry,
 * filled with the skin polygon brush and outlined in the object colour. Hit testing checks vertex
 * handles first, then closeness to the nearest edge, then an even-odd ray cast for the interior.
 * Move, OrdinaryZoom and DeleteHandlePoint edit the vertex list in place. Because the constructor
 * keeps the caller's list by reference, the caller sees those edits.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using Braveren.RenroTia.EditorComponents.Util.DrawCanvas;

namespace Motion3DTrackEditor.DrawTools
{
    /// <summary>
    /// Summary description for GraphicsPolygon.
    /// </summary>
    public class GraphicsPolygon : GraphicsBase
    {
        private List<Point> _pointList;

        #region Constructor

        /// <param name="pointList">保存的是实际坐标</param>
        public GraphicsPolygon(
            double lineWidth, Color objectColor, double actualScale,
            List<Point> pointList, int handleNumber)
        {
            graphicsLineWidth = lineWidth;
            graphicsObjectColor = objectColor;
            graphicsActualScale = actualScale;
            _pointList = pointList;
            HandleNumber = handleNumber;

        }

        /// <summary>
        /// Starts with an empty vertex list, a black one-unit outline and HandleNumber -1.
        /// </summary>
        public GraphicsPolygon()
            : this(1, Colors.Black, 1, new List<Point>(), -1)
        {
        }

        #endregion


        /// <summary>
        /// 顶点绘制
        /// </summary>
        /// <param name="drawingContext"></param>
        public override void Draw(DrawingContext drawingContext)
        {
            if (!IsHide)
            {
                if (null == drawingContext)
                    throw new ArgumentNullException("drawingContext");

                // An empty list draws nothing, because BeginFigure needs _pointList[0].
                if (_pointList.Count <= 0)
                {
                    return;
                }

                StreamGeometry streamGeometry = new StreamGeometry();

                using (StreamGeometryContext streamGeometry2 = streamGeometry.Open())
                {
                    // Closing the figure joins the last vertex back to the first, so the list need
                    // not repeat its starting point.
                    streamGeometry2.BeginFigure(_pointList[0], true, true);

                    PointCollection pointCollection = new PointCollection();
                    for (int i = 1; i < _pointList.Count; i++)
                    {
                        pointCollection.Add(_pointList[i]);
                    }

                    streamGeometry2.PolyLineTo(pointCollection, true, true);
                }


                SolidColorBrush polygonBrush = Application.Current.FindResource("Skin_Polygon_Brush") as SolidColorBrush;

                drawingContext.DrawGeometry(polygonBrush, new Pen(new SolidColorBrush(ObjectColor), ActualLineWidth), streamGeometry);
            }
        }

        /// <summary>
        /// An unselected polygon gets a tracker on every vertex in handleBrush3, while a selected
        /// one uses the base tracker. The hovered vertex is then drawn again in opaque white on
        /// top.
        /// </summary>
        public override void DrawTracker(DrawingContext drawingContext, int handleNumber)
        {
            if (!IsSelected)
            {
                for (int i = 1; i <= HandleCount; i++)
                {
                    GraphicsBase.DrawTrackerPoint(drawingContext, GetHandle(i),GraphicsBase.handleBrush3);
                }
            }
            else
            {
                base.DrawTracker(drawingContext, handleNumber);
            }


            if (MouseOverNumber > 0)
            {
                SolidColorBrush brush = new SolidColorBrush(Color.FromArgb(0xFF, 0xFF, 0xFF, 0xFF));
                GraphicsBase.DrawTrackerPoint(drawingContext, GetHandle(MouseOverNumber), brush);
            }
        }

        public override bool Contains(Point point)// 坐标为实际坐标
        {
            // 判断点是否在多边形内，如果点位于多边形的顶点或边上，也算做点在多边形内，直接返回true
            double ptX = point.X;
            double ptY = point.Y;

            // The loop pairs each vertex i with its predecessor j, starting from the last vertex,
            // so every edge, the closing one included, is tested once and an empty list returns
            // false. For example, with the square (0,0),(10,0),(10,10),(0,10) and the point (5,5),
            // the right edge crosses y=5 at x=10, flipping isHit, and the left edge crosses at
            // x=0, which is not to the right, so the result is true.
            bool isHit = false;
            int i = 0;
            int j;

            // 从第一个点开始，依次判断点是否在多边形的边上
            for (j = _pointList.Count - 1; i < _pointList.Count; j = i++)
            {
                //point小数点后的数据带来的影响无法忽略，所以使用double，但点击同样坐标的顶点后并不会拾取，所以不受影响
                double ix = _pointList[i].X;
                // The crossing test divides by jy - iy only after finding one end below ptY and
                // the other at or above it, so the two y values always differ.
                double iy = _pointList[i].Y;
                double jx = _pointList[j].X;
                double jy = _pointList[j].Y;

                //判断点是否在多边形的顶点上，是则点在多边形内，返回true
                if ((ix == ptX && iy == ptY) || (jx == ptX && jy == ptY))
                {
                    return true;
                }

                // 判断点是否在多边形的边上
                // 基本思想是利用射线法，计算射线与多边形各边的交点，如果是偶数，则点在多边形外，否则
                // 在多边形内。还会考虑一些特殊情况，如点在多边形顶点上，点在多边形边上等特殊情况。
                if ((iy < ptY && jy >= ptY) || (iy >= ptY && jy < ptY))
                {
                    // 求交点的 X 坐标 --------------------------------------------------------------
                    double x = ix + (ptY - iy) * (jx - ix) / (jy - iy);

                    //如果交点刚好等于point，说明point在边上
                    if (x == ptX)
                    {
                        return true;
                    }

                    //如果交点在point右侧，意味着会有一条边经过射线，则取反
                    if (x > ptX)
                    {
                        isHit = !isHit;
                    }
                }
            }

            // 射线法判断点是否在多边形内
            return isHit;
        }

        public override void DrawingCanvasSizeChanged(Size canvas, bool isRefresh)
        {

        }

        /// <summary>
        /// Handle numbers are 1-based. 0 is treated as 1, which lets MakeHitTest close the last
        /// edge, and any number past the end gives the origin.
        /// </summary>
        public override Point GetHandle(int handleNumber)
        {
            if (handleNumber == 0)
            {
                handleNumber = 1;
            }
            if (handleNumber - 1 >= _pointList.Count)
            {
                return new Point();
            }
            else
            {
                return _pointList[handleNumber - 1];
            }
        }

        public override Cursor GetHandleCursor(int handleNumber)
        {
            return HelperFunctions.DefaultCursor;
        }

        public override int HandleCount
        {
            get { return _pointList.Count; }
        }

        public override bool IntersectsWith(Rect rectangle)      // 与区域是否相交
        {
            return false;
        }

        /// <summary>
        /// Returns a 1-based vertex handle, -2 when the nearest edge is closer than half of
        /// LineHitTestWidth, 0 for a point inside, and -1 otherwise.
        /// </summary>
        public override int MakeHitTest(Point point)        // 命中测试
        {
            for (int i = 1; i <= HandleCount; i++)
            {
                if (GetHandleRectangle(i).Contains(point))
                {
                    return i;
                }
            }

            int n = 0;
            double minDistance = Double.MaxValue;

            for (int i = 1; i <= HandleCount; i++)
            {
                // The modulo wraps the last index to 0, which GetHandle maps to vertex 1. With 4
                // vertices, i = 4 gives 5 % 5 = 0, the edge from vertex 4 back to vertex 1.
                double distance = CalcDistance(GetHandle(i), GetHandle((i + 1) % (HandleCount + 1)), point);

                if (minDistance > distance)
                {
                    n = i;
                    minDistance = distance;
                }
            }

            if (minDistance < LineHitTestWidth / 2)
            {
                return -2;
            }

            if (Contains(point))
            {
                return 0;
            }

            return -1;
        }

        /// <summary>
        /// Point is a struct, so each vertex is replaced with a new Point instead of being changed
        /// through the indexer.
        /// </summary>
        public override void Move(double deltaX, double deltaY)
        {
            for (int i = 0; i < _pointList.Count; i++)
            {
                _pointList[i] = new Point(_pointList[i].X + deltaX, _pointList[i].Y + deltaY);
            }
            RefreshDrawing();
        }

        /// <summary>
        /// Only redraws; the vertices stay where they are.
        /// </summary>
        public override GraphicsBase MoveHandleTo(Point point, ref int handleNumber)
        {
            RefreshDrawing();
            return this;
        }

        public override GraphicsBase MouseDownBorder(Point p)
        {
            return this;
        }

        /// <summary>
        /// Replaces vertex handleNumber - 1 with the point when that index is below the count.
        /// </summary>
        protected virtual void OrdinaryZoom(Point point, int handleNumber)//普通移动
        {
            if (handleNumber - 1 < _pointList.Count)
            {
                _pointList[handleNumber - 1] = point;
            }
        }

        /// <summary>
        /// A HandleNumber of -1 clears every vertex; any other value removes that 1-based vertex.
        /// HandleNumber is reset to -1 afterwards.
        /// </summary>
        public override void DeleteHandlePoint()
        {
            //将该顶点删除后再进行绘制
            if (HandleNumber != -1)
                _pointList.RemoveAt(HandleNumber - 1);
            else
                _pointList.Clear();
            HandleNumber = -1;

            RefreshDrawing();
        }
    }
}
