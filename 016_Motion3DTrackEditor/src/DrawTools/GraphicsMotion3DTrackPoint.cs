/*
 * Draws a set of tracked image points as crosshair circles sized by depth. It also lets the user
 * pick three of them, either with a plain click handled by the native FindNearestTriPoints search
 * or by Ctrl-clicking points one at a time. The constructor flattens the 2D and 3D point lists
 * into float arrays and asks the native side for one depth per point, which DrawPoint uses as that
 * marker's radius. Both ways of picking fill _selectedIndex and then call CalculateQuardrangle and
 * ReprojectQuardrangle, which leave canvas-relative corner pairs in _polygonPoint. When
 * _isRecommendedLayerSelected is set and Ctrl is not held, Draw fills the picked triangle and that
 * polygon.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Braveren.RenroTia.EditorComponents.Util.DrawCanvas;

namespace Motion3DTrackEditor.DrawTools
{
    /// <summary>
    /// Contains and IntersectsWith always return false, GetHandle always returns the origin, and
    /// Move and MoveHandleTo leave every field unchanged.
    /// </summary>
    internal class GraphicsMotion3DTrackPoint : GraphicsBase
    {
        /// <summary>
        /// Holds one depth per entry of _pointList, used in pixels as the marker radius.
        /// SetPointDepth fills it, and DrawPoint reads it at the same index, so it must stay as
        /// long as _pointList.
        /// </summary>
        private int[] _pointDepth;
        /// <summary>
        /// The native search sets this on a plain click, and a Ctrl hit test clears it.
        /// DrawRecommendedLayer draws nothing while it is false.
        /// </summary>
        private bool _isRecommendedLayerSelected;
        private int _width;
        private int _height;

        /// <summary>
        /// Each ref parameter receives the address of the first element of a managed array. Callers
        /// pass _selectedIndex[0] and _polygonPoint[0] so the native side can write its results
        /// into those arrays.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("GraphCalculate.dll")]
        public static extern void GraphCalculate_3DMotionTrack_FindNearestTriPoints(
            int width, int height,
            float[] positions, float[] pts, int ptCnt,
            float x, float y,
            ref int index,
            ref bool selectedSize);

        [System.Runtime.InteropServices.DllImport("GraphCalculate.dll")]
        public static extern void GraphCalculate_3DMotionTrack_ReprojectQuardrangle(
           int width, int height,
           float[] trackMat, float[] selectedGlobalPos,
           ref float quardrangleImagePoints,
            ref float quardrangleGlobalPos);

        [System.Runtime.InteropServices.DllImport("GraphCalculate.dll")]
        public static extern void GraphCalculate_3DMotionTrack_Get3DPointDepth(
            float[] trackMat,
            float[] _points3D,
            int _pointList,
            ref int pointDepth);


        [System.Runtime.InteropServices.DllImport("GraphCalculate.dll")]
        public static extern void GraphCalculate_3DMotionTrack_CalculateQuardrangle(
            float[] _points3D,
            int[] selectedIndex,
            ref float selectedGlobalPos);

        /// <summary>
        /// Keeps the caller's list by reference. Its positions are drawn and compared directly with
        /// the mouse points given to MakeHitTest; _selectList holds Ctrl-picked points and
        /// _hoverList the point found by the last Ctrl hit test.
        /// </summary>
        private List<Point> _pointList = new List<Point>();
        private List<Point> _selectList = new List<Point>();
        private List<Point> _hoverList = new List<Point>();
        /// <summary>
        /// Stores x,y pairs interleaved, so point i sits at [2i] and [2i+1]. The constructor
        /// replaces this one-element array.
        /// </summary>
        private float[] _points = new float[1];
        /// <summary>
        /// Stores x,y,z triples interleaved, so point i occupies [3i] to [3i+2].
        /// </summary>
        private float[] _points3D = new float[1];
        /// <summary>
        /// Holds the indices into _pointList of the three picked points, written by the native
        /// search or by MouseUp.
        /// </summary>
        private int[] _selectedIndex = new int[3];
        /// <summary>
        /// Carries the 12-float result of CalculateQuardrangle into ReprojectQuardrangle.
        /// </summary>
        private float[] _polygonPoint3D = new float[12];
        /// <summary>
        /// Holds four x,y pairs as fractions of the canvas size, which DrawRecommendedLayer
        /// multiplies by ActualWidth and ActualHeight.
        /// </summary>
        private float[] _polygonPoint = new float[8];
        /// <summary>
        /// Passed to the native depth and reprojection calls. The constructor replaces it with the
        /// caller's array, kept by reference.
        /// </summary>
        private float[] _trackMat = new float[16];

        #region 构造函数
        /// <summary>
        /// Leaves _pointList empty and _pointDepth null. Draw returns before it reads any depth,
        /// because the list is empty.
        /// </summary>
        public GraphicsMotion3DTrackPoint()
        {

        }
        
        /// <summary>
        /// pointPreList supplies the 2D positions sent to the native search, pointList the
        /// positions drawn and hit-tested, and point3Dlist the 3D coordinates.
        /// </summary>
        public GraphicsMotion3DTrackPoint(List<Point> pointPreList, List<Point> pointList, List<Motion3DTrackPoint> point3Dlist, float[] trackMat, int width, int height)
        {
            _pointList = pointList;
            _width = width;
            _height = height;

            _trackMat = trackMat;

            SetPoints(pointPreList);
            SetPoints3D(point3Dlist);
            // SetPointDepth must run after SetPoints3D, because the native depth call reads
            // _points3D.
            SetPointDepth();
        }

        /// <summary>
        /// Rebuilds _points at twice the list length; for example [(10,20),(30,40)] becomes
        /// {10,20,30,40}.
        /// </summary>
        private void SetPoints(List<Point> pointList)
        {
            _points = new float[pointList.Count * 2];

            for (int i = 0; i < pointList.Count; i++)
            {
                _points[i * 2] = (float)pointList[i].X;
                _points[i * 2 + 1] = (float)pointList[i].Y;
            }
        }

        private void SetPoints3D(List<Motion3DTrackPoint> pointList)
        {
            _points3D = new float[pointList.Count * 3];

            for (int i = 0; i < pointList.Count; i++)
            {
                _points3D[i * 3] = pointList[i].X;
                _points3D[i * 3 + 1] = pointList[i].Y;
                _points3D[i * 3 + 2] = pointList[i].Z;
            }
        }

        private void SetPointDepth()
        {
            // With an empty _pointList there is no depth to compute, so the native call is
            // skipped.
            _pointDepth = new int[_pointList.Count];

            if (_pointList.Count == 0)
            {
                return;
            }

            // The count comes from _pointList while the coordinates come from _points3D, so the 3D
            // list needs at least as many points. Depths are written from _pointDepth[0] onward.
            GraphCalculate_3DMotionTrack_Get3DPointDepth(_trackMat,_points3D,_pointList.Count,ref _pointDepth[0]);
        }

        #endregion

        /// <summary>
        /// 顶点绘制，在第几帧就绘制第几帧的点
        /// </summary>
        /// <param name="drawingContext"></param>
        public override void Draw(DrawingContext drawingContext)
        {
            // Hidden or empty objects draw nothing. The empty check also keeps a
            // default-constructed instance from reading its null _pointDepth.
            if (IsHide || _pointList.Count <= 0)
            {
                return;
            }

            if (null == drawingContext)
                throw new ArgumentNullException("drawingContext");

            int index = 0;

            foreach (Point pt in _pointList)
            {
                DrawPoint(drawingContext,pt, index);

                index++;
            }

            // The triangle and polygon are left out while either Ctrl key is held, the same
            // condition under which MakeHitTest switches to picking one point at a time.
            if((!Keyboard.IsKeyDown(Key.LeftCtrl)) && (!Keyboard.IsKeyDown(Key.RightCtrl)))
            {
                DrawRecommendedLayer(drawingContext);
            }
        }


        /// <summary>
        /// Draws a circle whose radius is the point's depth, plus four ticks running outward to 1.5
        /// times that radius. For example, depth 6 gives a circle of radius 6 and ticks from 6 to 9
        /// pixels out.
        /// </summary>
        private void DrawPoint(DrawingContext drawingContext, Point pt,int index)
        {
            double depthRadius = _pointDepth[index];

            double depthRadiusAdd = depthRadius + depthRadius / 2.0;
            double lineWidth = 2;

            bool isMouseHover = _hoverList.Contains(pt);
            bool isSelected = _selectList.Contains(pt);

            SolidColorBrush brush = null;

            // Colours cycle through six skin brushes by list position, so points 0 and 6 share
            // Skin01 and point 7 gets Skin02.
            switch (index % 6)
            {
                case 0:
                    brush = Application.Current.FindResource("Skin01_Point_Brush") as SolidColorBrush;
                    break;
                case 1:
                    brush = Application.Current.FindResource("Skin02_Point_Brush") as SolidColorBrush;
                    break;
                case 2:
                    brush = Application.Current.FindResource("Skin03_Point_Brush") as SolidColorBrush;
                    break;
                case 3:
                    brush = Application.Current.FindResource("Skin04_Point_Brush") as SolidColorBrush;
                    break;
                case 4:
                    brush = Application.Current.FindResource("Skin05_Point_Brush") as SolidColorBrush;
                    break;
                case 5:
                    brush = Application.Current.FindResource("Skin06_Point_Brush") as SolidColorBrush;
                    break;
                default:
                    break;
            }

            // Hover and selection colours replace the cycling colour. Selection is applied last,
            // so a selected point that is also hovered shows the selected colour.
            if (isMouseHover)
            {
                brush = Application.Current.FindResource("Skin05_TextColor_Hover") as SolidColorBrush;
            }

            if (isSelected)
            {
                brush = Application.Current.FindResource("Skin05_TextColor_Normal") as SolidColorBrush;
            }

            drawingContext.DrawEllipse(null, new Pen(brush, 1), pt, depthRadius, depthRadius);

            drawingContext.DrawLine(new Pen(brush, lineWidth), new Point(pt.X, pt.Y - depthRadius), new Point(pt.X, pt.Y - depthRadiusAdd));
            drawingContext.DrawLine(new Pen(brush, lineWidth), new Point(pt.X, pt.Y + depthRadius), new Point(pt.X, pt.Y + depthRadiusAdd));
            drawingContext.DrawLine(new Pen(brush, lineWidth), new Point(pt.X - depthRadius, pt.Y), new Point(pt.X - depthRadiusAdd, pt.Y));
            drawingContext.DrawLine(new Pen(brush, lineWidth), new Point(pt.X + depthRadius, pt.Y), new Point(pt.X + depthRadiusAdd, pt.Y));
        }
        /// <summary>
        /// Fills the triangle through the three _pointList entries named by _selectedIndex, then
        /// fills and outlines the reprojected polygon with a fixed orange pen.
        /// </summary>
        private void DrawRecommendedLayer(DrawingContext drawingContext)
        {
            if (_isRecommendedLayerSelected)
            {
                SolidColorBrush solidColorBrush = Application.Current.FindResource("Skin_RecommendedLayer_Brush") as SolidColorBrush;

                StreamGeometry streamGeometry = new StreamGeometry();

                using (StreamGeometryContext streamGeometry2 = streamGeometry.Open())
                {
                    // Starting at the first corner and adding two PolyLineTo points with the
                    // figure closed joins the triangle back to its start.
                    streamGeometry2.BeginFigure(_pointList[_selectedIndex[0]], true, true);

                    PointCollection pointCollection = new PointCollection();
                    pointCollection.Add(_pointList[_selectedIndex[1]]);
                    pointCollection.Add(_pointList[_selectedIndex[2]]);

                    streamGeometry2.PolyLineTo(pointCollection, true, true);
                }

                drawingContext.DrawGeometry(solidColorBrush, new Pen(solidColorBrush, 1), streamGeometry);


                //绘制重投影四边形
                StreamGeometry streamGeometryPolygon = new StreamGeometry();

                List<Point> polygonPt;

                polygonPt = new List<Point>();

                DrawingCanvas canvas = this.Parent as DrawingCanvas;

                for ( int i = 0; i < _polygonPoint.Length ; i=i+2 )                
                {                    
                    // Scales each fractional pair to canvas pixels; for example (0.25, 0.5) on an
                    // 800 by 600 canvas becomes (200, 300).
                    polygonPt.Add(new Point(_polygonPoint[i] * canvas.ActualWidth, _polygonPoint[i + 1] * canvas.ActualHeight));
                }

                SolidColorBrush solidColorBrushPolygon = Application.Current.FindResource("Skin_RecommendedLayerPolygon_Brush") as SolidColorBrush;

                using (StreamGeometryContext streamGeometry2 = streamGeometryPolygon.Open())
                {
                    streamGeometry2.BeginFigure(polygonPt[0], true, true);

                    PointCollection pointCollection = new PointCollection();
                    for (int i = 1; i < polygonPt.Count; i++)
                    {
                        pointCollection.Add(polygonPt[i]);
                    }

                    streamGeometry2.PolyLineTo(pointCollection, true, true);
                }

                drawingContext.DrawGeometry(solidColorBrushPolygon, new Pen(new SolidColorBrush(Color.FromRgb(239, 95, 39)), 1), streamGeometryPolygon);
            }
        }

        public override bool Contains(Point point)
        {
            return false;
        }

        public override Point GetHandle(int handleNumber)
        {
            return new Point();
        }

        /// <summary>
        /// Without Ctrl, this hands the click to the native search, which fills _selectedIndex and
        /// the layer flag. The quadrangle is then computed and reprojected into _polygonPoint, and
        /// -1 is returned. With Ctrl, the first point within 5 units on both axes becomes the hover
        /// point and is returned as a 1-based handle number.
        /// </summary>
        public override int MakeHitTest(Point point)
        {
            //如果没有按下CTRL进行选点
            if ((!Keyboard.IsKeyDown(Key.LeftCtrl)) && (!Keyboard.IsKeyDown(Key.RightCtrl)))
            {
                //判断选中的是哪一个点
                DrawingCanvas dcb = this.Parent as DrawingCanvas;

                // The click is passed as a fraction of the canvas size; for example (400, 150) on
                // an 800 by 600 canvas becomes (0.5, 0.25).
                GraphCalculate_3DMotionTrack_FindNearestTriPoints(
                    _width, _height,
                    _points3D, _points, _pointList.Count,
                    (float)(point.X / dcb.ActualWidth), (float)(point.Y / dcb.ActualHeight),
                    ref _selectedIndex[0],
                    ref _isRecommendedLayerSelected);

                GraphCalculate_3DMotionTrack_CalculateQuardrangle(_points3D, _selectedIndex, ref _polygonPoint3D[0]);

                // Receives the reprojection's second output. The buffer is local and is not kept
                // after the call.
                float[] testLayer3DPt = new float[12];

                GraphCalculate_3DMotionTrack_ReprojectQuardrangle(_width, _height, _trackMat, _polygonPoint3D, ref _polygonPoint[0], ref testLayer3DPt[0]);

            }
            else
            {
                // A Ctrl hit test clears the layer flag and the previous hover before it searches.
                _isRecommendedLayerSelected = false;
                _hoverList.Clear();

                double deviation = 5;
                // The test is strictly less than 5 on each axis. For example, a point at (100,100)
                // is hit by (103,96) but not by (105,100).
                foreach (Point pt in _pointList)
                {
                    if (Math.Abs(pt.X - point.X) < deviation && Math.Abs(pt.Y - point.Y) < deviation)
                    {
                        _hoverList.Add(pt);
                        // Adding one keeps 0 from ever naming a point. IndexOf returns the first
                        // equal point, so duplicate positions resolve to the earliest.
                        return 1 + _pointList.IndexOf(pt);
                    }
                }

            }

            // -1 is also the result after a plain-click search, whatever the search found.
            return -1;
        }

        public override bool IntersectsWith(Rect rectangle)
        {
            return false;
        }

        public override void Move(double deltaX, double deltaY)
        {

        }

        public override GraphicsBase MoveHandleTo(Point point, ref int handleNumber)
        {
            return this;
        }



        /// <summary>
        /// Toggles the point at handleNumber - 1 in _selectList. When the selection reaches exactly
        /// three points, their positions are mapped back to _pointList indices and the quadrangle
        /// is computed and reprojected as in MakeHitTest.
        /// </summary>
        public override void MouseUp(Point point, ref int handleNumber)
        {
            // A handleNumber of -1 from a missed hit gives id = -2; ids below 0 or at or above
            // Count are rejected here.
            int id = handleNumber - 1;

            if (id < 0 || id >= _pointList.Count)
            {
                return;
            }

            //如果当前点被选中，则进行移除
            if (_selectList.Contains(_pointList[id]))
            {
                _selectList.Remove(_pointList[id]);

                return;
            }

            _selectList.Add(_pointList[id]);

            if (_selectList.Count == 3)
            {
                for (int i = 0; i < SelectList.Count; i++)
                {
                    // Matching is by exact X and Y, so points sharing a position all map to the
                    // first such index.
                    _selectedIndex[i] = PointList.FindIndex(temp => temp.X == SelectList[i].X && temp.Y == SelectList[i].Y);
                }

                GraphCalculate_3DMotionTrack_CalculateQuardrangle(_points3D, _selectedIndex, ref _polygonPoint3D[0]);

                float[] testLayer3DPt = new float[12];

                GraphCalculate_3DMotionTrack_ReprojectQuardrangle(_width, _height, _trackMat, _polygonPoint3D, ref _polygonPoint[0], ref testLayer3DPt[0]);
            }
        }

        public override void DrawingCanvasSizeChanged(Size canvas, bool isRefresh)
        {

        }

        public override Cursor GetHandleCursor(int handleNumber)
        {
            return HelperFunctions.DefaultCursor;
        }

        /// <summary>
        /// There is one handle per drawn point, matching the 1-based numbers that MakeHitTest
        /// returns.
        /// </summary>
        public override int HandleCount { get { return _pointList.Count; } }

        public bool IsRecommendedLayerSelected
        {
            get { return _isRecommendedLayerSelected; }
        }

        /// <summary>
        /// Returns the live array, so a reader holding it sees later picks.
        /// </summary>
        public int[] SelectedIndex
        {
            get { return _selectedIndex; }
        }

        public float[] PolygonPoint3D { get { return _polygonPoint3D; } }

        /// <summary>
        /// 三维点坐标经计算得到的二维坐标，即鼠标拾取的矩形（即三角形）在二维图像上的坐标
        /// </summary>
        public List<Point> PointList
        {
            get { return _pointList; }
        }

        public List<Point> SelectList
        {
            get { return _selectList; }
        }
    }
}
