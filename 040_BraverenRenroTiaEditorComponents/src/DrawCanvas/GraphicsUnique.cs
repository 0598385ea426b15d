using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Braveren.RenroTia.ElromexTools;

namespace Braveren.RenroTia.EditorComponents.Util.DrawCanvas
{
    /// <summary>
    /// A shape framed by four corner points whose outline is a list of points the derived shape
    /// computes from the corners (RefreshPointList). Drawn as the closed polygon through the
    /// points; a shape of curves draws itself.
    /// </summary>
    public abstract class GraphicsUnique : GraphicsRectangleBase
    {
        public List<Point> _pointList = new List<Point>();

        public GraphicsUnique(double left, double top, double right, double bottom, double width, double height, double lineWidth, Color objectColor, double actualScale)
            : base(left, top, right, bottom, width, height, lineWidth, objectColor, actualScale)
        {
        }

        public GraphicsUnique(List<Point> pl, double rotate, double width, double height, double lineWidth, Color objectColor, double actualScale,
            Point tlpt, Point trpt, Point brpt, Point blpt)
            : base(width, height, lineWidth, objectColor, actualScale)
        {
            _pointList = pl;
            ParR = rotate;
            SetPoint(tlpt, trpt, brpt, blpt);
        }

        /// <summary>Fills _pointList from the corner points.</summary>
        protected abstract void RefreshPointList();

        public void SetParam(List<Point> pl, Point center, double rotate, double width, double height, double lineWidth,
            Color objectColor, double actualScale, Point tlpt, Point trpt, Point brpt, Point blpt)
        {
            graphicsLineWidth = lineWidth;
            graphicsObjectColor = objectColor;
            graphicsActualScale = actualScale;
            _pointList = pl;
            ParR = rotate;
            this.center = center;
            canvasW = width;
            canvasH = height;
            SetPoint(tlpt, trpt, brpt, blpt);
        }

        /// <summary>Turns the corners by the angle (degrees) around the point.</summary>
        public void RotatePoint(double angle, Point ctpt)
        {
            CalcRectPoint(angle, ctpt);
            RefreshPoint();
        }

        public override void Draw(DrawingContext drawingContext)
        {
            if (drawingContext == null)
            {
                throw new ArgumentNullException("drawingContext");
            }
            CalcResize();
            RefreshPointList();
            if (_pointList == null || _pointList.Count <= 0)
            {
                return;
            }
            if (IsSelected && IsDraw(TLPt, BRPt))
            {
                if (!m_isInExtremeState)
                {
                    StreamGeometry geometry = new StreamGeometry();
                    using (StreamGeometryContext context = geometry.Open())
                    {
                        context.BeginFigure(_pointList[0], false, true);
                        context.PolyLineTo(_pointList.GetRange(1, _pointList.Count - 1), true, false);
                    }
                    drawingContext.DrawGeometry(null, m_graphicsBorderPen, geometry);
                }
                DrawRectangleBase(drawingContext);
            }
        }

        public override bool Contains(Point point)
        {
            if (m_isInExtremeState)
            {
                return ContainsInExtremeState(point);
            }
            return GraphicsHelper.Containsfunc(_pointList, point);
        }

        /// <summary>
        /// Flattens the two curves of a curved outline (start, end, then the controls of each curve)
        /// into points.
        /// </summary>
        protected void transBeziertoSeg(ref List<Point> pointsegList)
        {
            GraphicsHelper.transBeziertoSeg(_pointList, ref pointsegList);
        }
    }
}
