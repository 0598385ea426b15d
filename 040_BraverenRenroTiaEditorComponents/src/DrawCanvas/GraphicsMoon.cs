/*
 * Builds a crescent outline inside the shape's bounding box from two cubic Bézier curves that
 * share their end tips: one bulges to the box middle and one to the right edge. RefreshPointList
 * computes six points, the two tips and then two control points per curve, and Draw reads them by
 * fixed index. Contains tests a point against a segment list built from them. Both Draw and
 * Contains fall back to the base behavior in m_isInExtremeState, and Draw refreshes the points on
 * every call after the base CalcResize.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Braveren.RenroTia.ElromexTools;
using System.Collections.Generic;

namespace Braveren.RenroTia.EditorComponents.Util.DrawCanvas
{
    public class GraphicsMoon : GraphicsUnique
    {
        /// <summary>
        /// Reused buffer that each Contains call passes by reference to transBeziertoSeg.
        /// </summary>
        private List<Point> pointsegList;

        public GraphicsMoon(double left, double top, double right, double bottom, double width, double height, double lineWidth,Color objectColor,double actualScale)
            : base(left, top, right, bottom, width, height,lineWidth, objectColor,actualScale)
        {
            pointsegList = new List<Point>();
        }

        public GraphicsMoon(List<Point> pl, double rotate, double width, double height, double lineWidth, Color objectColor, double actualScale, 
            Point tlpt, Point trpt, Point brpt, Point blpt)
:    base(pl, rotate, width, height, lineWidth,objectColor,actualScale,
             tlpt, trpt,
             brpt, blpt)
{
             pointsegList = new List<Point>();
}
        public override void Draw(DrawingContext drawingContext)
        {
            if (drawingContext == null)
            {
                throw new ArgumentNullException("drawingContext");
            }
            CalcResize();
            RefreshPointList();
            // An empty point list draws nothing.
            if (_pointList.Count <= 0) return;
            if (IsSelected && IsDraw(TLPt, BRPt))
            {
                //使用BezierSegment
                if (!m_isInExtremeState)
                {
                    PathGeometry g = new PathGeometry();
                    PathFigure fig = new PathFigure();
                    // Both figures run from the top tip (0) to the bottom tip (1); the first uses
                    // controls 2 and 3 and the second uses 4 and 5, which together outline the
                    // crescent.
                    fig.StartPoint = _pointList[0];
                    BezierSegment segment = new BezierSegment(_pointList[2],
                       _pointList[3],
                        _pointList[1], true);
                    fig.Segments.Add(segment);
                    g.Figures.Add(fig);

                    PathFigure fig2 = new PathFigure();
                    fig2.StartPoint = _pointList[0];
                    BezierSegment segment2 = new BezierSegment(_pointList[4],
                       _pointList[5],
                        _pointList[1], true);
                    fig2.Segments.Add(segment2);
                    g.Figures.Add(fig2);

                    drawingContext.DrawGeometry(null, m_graphicsBorderPen, g);
                    DrawRectangleBase(drawingContext);
                }
                else
                    base.Draw(drawingContext);
            }
        }

        public override bool Contains(Point point)
        {
            if (m_isInExtremeState)
            {
                return this.ContainsInExtremeState(point);
            }
            transBeziertoSeg(ref pointsegList);
            return GraphicsHelper.Containsfunc(pointsegList, point);

        }

        protected override void RefreshPointList()
        {
            Point[] MoonshapePointList = new Point[6];
            Point topLeft = TransPoint(TLPt);
            Point topRight = TransPoint(TRPt);
            Point bottomRight = TransPoint(BRPt);
            Point bottomLeft = TransPoint(BLPt);
            Point pointbottom = new Point();
            double width = topRight.X - topLeft.X;
            double height = bottomLeft.Y - topLeft.Y;
            double left = topLeft.X;
            double top = topLeft.Y;
            // Example: a box at left 0, top 0, width 100, height 80 puts the tips at (25, 0) and
            // (25, 80), the inner curve's middle point at (50, 40) and the outer curve's at (100,
            // 40).
            MoonshapePointList[0].X = (left) + width / 4;
            MoonshapePointList[0].Y = (top) + 0;
            MoonshapePointList[1].X = (left) + width / 4;
            MoonshapePointList[1].Y = (top) + height;
            pointbottom.X = (left) + width / 2;
            pointbottom.Y = (top) + height / 2;
            // CalcCubicBezierCtlPts turns the tips and the middle point into the two control
            // points stored at 2 and 3; the same call with the right-edge point fills 4 and 5.
            List<Point> list = GraphicsHelper.CalcCubicBezierCtlPts(MoonshapePointList[0], pointbottom, MoonshapePointList[1]);
            MoonshapePointList[2] = list[0];
            MoonshapePointList[3] = list[1];
            pointbottom.X = (left) + width;
            pointbottom.Y = (top) + height / 2;
            list = GraphicsHelper.CalcCubicBezierCtlPts(MoonshapePointList[0], pointbottom, MoonshapePointList[1]);
            MoonshapePointList[4] = list[0];
            MoonshapePointList[5] = list[1];

            // All six points are found in the frame given by TransPoint, and each one passes
            // through TransPoint2 before it replaces the list's contents.
            if (_pointList == null) return;
            _pointList.Clear();
            foreach (Point point in MoonshapePointList)
            {
                Point transPoint = TransPoint2(point);
                _pointList.Add(transPoint);
            }
        }
    }
}
