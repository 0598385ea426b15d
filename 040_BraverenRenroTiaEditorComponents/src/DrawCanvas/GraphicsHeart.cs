/*
 * Builds a heart outline from two cubic Bézier curves that share a top dip point and a bottom tip,
 * all derived from the shape's rotatable bounding box. RefreshPointList recomputes six points in
 * _pointList on each Draw. Index 0 is the dip, 1 the tip, 2 and 3 the left lobe's controls, and 4
 * and 5 the right lobe's. When m_isInExtremeState is set, drawing and hit testing go to the
 * inherited extreme-state versions instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Braveren.RenroTia.ElromexTools;

namespace Braveren.RenroTia.EditorComponents.Util.DrawCanvas
{
    public class GraphicsHeart : GraphicsUnique
    {
        /// <summary>
        /// Scratch list that Contains fills through transBeziertoSeg and then passes to
        /// GraphicsHelper.Containsfunc, reused on every call.
        /// </summary>
        List<Point> pointsegList;
        public GraphicsHeart(double left, double top, double right, double bottom, double width, double height, double lineWidth, Color objectColor, double actualScale)
            : base(left, top, right, bottom, width, height, lineWidth, objectColor, actualScale)
        {
            pointsegList = new List<Point>();
        }

        public GraphicsHeart(List<Point> pl, double rotate, double width, double height, double lineWidth, Color objectColor, double actualScale, Point tlpt, Point trpt, Point brpt, Point blpt)
            : base(pl, rotate, width, height, lineWidth, objectColor, actualScale, tlpt, trpt, brpt, blpt)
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
            // The points are rebuilt after resizing so they follow the current box; an empty list
            // means there is nothing to draw.
            RefreshPointList();
            if(_pointList.Count <= 0)
            {
                return;
            }

            if (IsSelected && IsDraw(TLPt, BRPt))
            {
                if (!m_isInExtremeState)
                {
                    PathGeometry pg = new PathGeometry();


                    PathFigure pf = new PathFigure();

                    pf.StartPoint = _pointList[0];

                    // WPF's BezierSegment takes the two controls first and the end point last, so
                    // each lobe runs from the dip down to the tip.
                    BezierSegment bz = new BezierSegment(_pointList[2], _pointList[3], _pointList[1], true);

                    pf.Segments.Add(bz);

                    pg.Figures.Add(pf);

                    PathFigure pf2 = new PathFigure();

                    pf2.StartPoint = _pointList[0];

                    BezierSegment bz2 = new BezierSegment(_pointList[4], _pointList[5], _pointList[1], true);

                    pf2.Segments.Add(bz2);

                    pg.Figures.Add(pf2);

                    drawingContext.DrawGeometry(null, m_graphicsBorderPen, pg);

                    DrawRectangleBase(drawingContext);
                }
                else
                {
                    base.Draw(drawingContext);
                }
            }
        }

        public override bool Contains(Point point)
        {
            if(m_isInExtremeState)
            {
                return ContainsInExtremeState(point);
            }
            // Contains does not call RefreshPointList, so it tests against the points from the
            // last Draw.
            transBeziertoSeg(ref pointsegList);
            return GraphicsHelper.Containsfunc(pointsegList, point);
        }

        /// <summary>
        /// Positions are fractions of the transformed box, and some fall outside it, so the lobes
        /// bulge past its edges. Example for a 130 by 90 box at (0, 0), before TransPoint2: dip
        /// (65, 22.5), tip (65, 90), left controls (18.57, -10) and (-10, 36), right controls
        /// (111.43, -10) and (140, 36).
        /// </summary>
        protected override void RefreshPointList()
        {
            Point[] pts = new Point[6];

            Point tempLT = TransPoint(TLPt);
            Point tempRT = TransPoint(TRPt);
            Point tempRB = TransPoint(BRPt);
            Point tempLB = TransPoint(BLPt);
            double tempWidth = tempRT.X - tempLT.X;
            double tempHeight = tempLB.Y - tempLT.Y;
            double temptempLLTempX = tempLT.X;
            double temptempLLTempY = tempLT.Y;
            pts[0].X = temptempLLTempX + tempWidth / 2;
            pts[0].Y = temptempLLTempY + tempHeight / 4;

            pts[1].X = temptempLLTempX + tempWidth / 2;
            pts[1].Y = temptempLLTempY + tempHeight;

            pts[2].X = temptempLLTempX + tempWidth / 7;
            pts[2].Y = temptempLLTempY - tempHeight / 9;

            pts[3].X = temptempLLTempX - tempWidth / 13;
            pts[3].Y = temptempLLTempY + tempHeight * 2 / 5;

            pts[4].X = temptempLLTempX + tempWidth * 6 / 7;
            pts[4].Y = temptempLLTempY - tempHeight / 9;

            pts[5].X = temptempLLTempX + tempWidth * 14 / 13;
            pts[5].Y = temptempLLTempY + tempHeight * 2 / 5;

            // Without a list, the computed points are dropped and nothing is stored.
            if (_pointList == null)
            {
                return;
            }
            _pointList.Clear();
            foreach (Point pt in pts)
            {
                // Each point is passed through TransPoint2 before storing, so _pointList holds the
                // points in that mapped form.
                Point pt2 = TransPoint2(pt);
                _pointList.Add(pt2);
            }
        }
    }
}
