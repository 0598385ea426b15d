/*
 * Models an editable quadratic Bézier curve on a drawing canvas. Its stored points are two line
 * ends, a control point, a point on the curve at its middle, two tangent-line ends and a rotate
 * handle. RefreshPoint derives the middle point, center and rotate handle from the ends and the
 * control point, so the constructors, SetParamCurve and MoveHandleTo call it after changing those.
 * Draw first rescales every stored point to the current canvas size, then strokes the curve, the
 * tangents and two handles. Hit testing combines a straight-chord test, a root search on the curve
 * equation and stroke tests on the tangent lines.
 */
using Braveren.RenroTia.ElromexTools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Braveren.RenroTia.EditorComponents.Util.DrawCanvas
{
    public class GraphicsCurve : GraphicsBase
    {
        protected Point m_lineStart;
        protected Point m_lineEnd;
        /// <summary>
        /// Point on the curve at t = 0.5. RefreshPoint recomputes it, and dragging handle 4 moves
        /// it.
        /// </summary>
        protected Point m_curvePoint;
        /// <summary>
        /// Outer ends of the tangent lines drawn from m_lineStart and m_lineEnd. When they equal
        /// those ends, the tangents have zero length.
        /// </summary>
        protected Point m_tangentsStart;
        protected Point m_tangentsEnd;
        /// <summary>
        /// Control point of the quadratic Bézier. The curve passes through m_lineStart and
        /// m_lineEnd but in general not through this point.
        /// </summary>
        protected Point m_ctlPoint;

        private double angle;

        /// <summary>
        /// Starts as a straight segment. The tangent ends sit on the line ends and the control
        /// point on their midpoint, so RefreshPoint also puts m_curvePoint on that midpoint.
        /// </summary>
        public GraphicsCurve(Point start, Point end, double width, double height, double lineWidth, Color objectColor, double actualScale)
        {
            this.m_lineStart = start;
            this.m_lineEnd = end;

            this.canvasWidth = width;
            this.canvasHeight = height;
            this.canvasW = width;
            this.canvasH = height;
            this.graphicsLineWidth = lineWidth;
            this.graphicsObjectColor = objectColor;
            this.graphicsActualScale = actualScale;

            this.effectLineWidth = lineWidth;

            m_tangentsStart = new Point(m_lineStart.X, m_lineStart.Y);
            m_tangentsEnd = new Point(m_lineEnd.X, m_lineEnd.Y);
            m_ctlPoint = new Point((m_lineStart.X + m_lineEnd.X) / 2, (m_lineStart.Y + m_lineEnd.Y) / 2);

            this.RefreshPoint();
        }
        /// <summary>
        /// Restores a curve from all of its stored points. canvasWidth and canvasW get the same
        /// size, so the first Draw does not rescale anything.
        /// </summary>
        public GraphicsCurve(Point start, Point end, Point ctlPoint, Point tanStartPts,Point tanEndPts, double width, double height, double lineWidth, Color objectColor, double actualScale)
        {
            this.m_lineStart = start;
            this.m_lineEnd = end;
            this.m_ctlPoint = ctlPoint;
            this.m_tangentsStart = tanStartPts;
            this.m_tangentsEnd = tanEndPts;

            this.canvasWidth = width;
            this.canvasHeight = height;
            this.canvasW = width;
            this.canvasH = height;
            this.graphicsLineWidth = lineWidth;
            this.graphicsObjectColor = objectColor;
            this.graphicsActualScale = actualScale;

            this.effectLineWidth = lineWidth;

            this.RefreshPoint();
        }

        /// <summary>
        /// Sets the same fields as the restoring constructor, except that effectLineWidth is left
        /// unchanged.
        /// </summary>
        public void SetParamCurve(Point start, Point end, Point ctlPoint, Point tanStartPts, Point tanEndPts, double width, double height, double lineWidth, Color objectColor, double actualScale)
        {
            this.m_lineStart = start;
            this.m_lineEnd = end;
            this.m_ctlPoint = ctlPoint;
            this.m_tangentsStart = tanStartPts;
            this.m_tangentsEnd = tanEndPts;

            this.canvasWidth = width;
            this.canvasHeight = height;
            this.canvasW = width;
            this.canvasH = height;
            this.graphicsLineWidth = lineWidth;
            this.graphicsObjectColor = objectColor;
            this.graphicsActualScale = actualScale;

            this.RefreshPoint();
        }
        public Point Start
        {
            get { return m_lineStart; }
            set { m_lineStart = value; }
        }
        public Point End
        {
            get { return m_lineEnd; }
            set { m_lineEnd = value; }
        }
        public Point HandlePoint
        {
            get { return handlePoint; }
            set { handlePoint = value; }
        }
        public Point CurvePoint
        {
            get { return m_curvePoint; }
            set { m_curvePoint = value; }
        }

        public Point StartTangentsPoint
        {
            get { return m_tangentsStart; }
            set { m_tangentsStart = value; }
        }

        public Point EndTangentsPoint
        {
            get { return m_tangentsEnd; }
            set { m_tangentsEnd = value;}
        }

        public Point ControlPoint
        {
            get { return m_ctlPoint; }
            set { m_ctlPoint = value; }
        }


        /// <summary>
        /// Scales every stored point by the ratio of the current canvas size (canvasW, canvasH) to
        /// the size the points were last laid out for (canvasWidth, canvasHeight). It then records
        /// the current size, so the scaling happens once per size change. Example: a width change
        /// from 800 to 400 gives ratioWidth 0.5, so a start X of 200 becomes 100.
        /// </summary>
        private void CalcResize()
        {
            double ratioWidth = this.canvasW / this.canvasWidth;
            double ratioHeight = this.canvasH / this.canvasHeight;
            if (ratioWidth == 1 && ratioHeight == 1)
            {
                return;
            }

            m_lineStart = new Point(m_lineStart.X * ratioWidth, m_lineStart.Y * ratioHeight);
            m_lineEnd = new Point(m_lineEnd.X * ratioWidth, m_lineEnd.Y * ratioHeight);

            center = new Point(center.X * ratioWidth, center.Y * ratioHeight);
            handlePoint = new Point(handlePoint.X * ratioWidth, handlePoint.Y * ratioHeight);
            m_curvePoint = new Point(m_curvePoint.X * ratioWidth, m_curvePoint.Y * ratioHeight);
            m_ctlPoint = new Point(m_ctlPoint.X * ratioWidth, m_ctlPoint.Y * ratioHeight);

            // The tangent ends are scaled in place through their fields instead of being rebuilt,
            // so their distance from the line ends scales with the canvas.
            m_tangentsStart.X *= ratioWidth; 
            m_tangentsStart.Y *= ratioHeight;
            m_tangentsEnd.X *= ratioWidth; 
            m_tangentsEnd.Y *= ratioHeight;

            this.canvasWidth = canvasW;
            this.canvasHeight = canvasH;
        }

        /// <summary>
        /// Draws only while the shape is selected and IsDraw accepts the two line ends; otherwise
        /// nothing is drawn. Resizing runs before that check, so the stored points follow the
        /// canvas even when nothing is drawn.
        /// </summary>
        public override void Draw(DrawingContext drawingContext)
        {
            if (drawingContext == null)
            {
                throw new ArgumentNullException("drawingContext");
            }
            CalcResize();
            if (selected && IsDraw(m_lineStart, m_lineEnd))
            { 
                // One open, unfilled figure holding a single quadratic segment from m_lineStart to
                // m_lineEnd, bent by m_ctlPoint.
                StreamGeometry QuaGeo = new StreamGeometry();
                using (StreamGeometryContext geoCtx = QuaGeo.Open())
                {
                    geoCtx.BeginFigure(m_lineStart, true, false);
                    geoCtx.QuadraticBezierTo(m_ctlPoint, m_lineEnd, true, true);
                }
                //draw curve line
                drawingContext.DrawGeometry(null, m_graphicsBorderPen, QuaGeo);

                //draw control line
                drawingContext.DrawLine(m_graphicsRotateHandlePen, m_curvePoint, handlePoint);

                //draw tangents line
                drawingContext.DrawLine(m_graphicsBorderPen, m_lineStart, m_tangentsStart);
                drawingContext.DrawLine(m_graphicsBorderPen, m_lineEnd, m_tangentsEnd);

                // Only the rotate handle (3) and the curve handle (4) get tracker boxes. The end
                // handles are not drawn.
                DrawTrackerRectangle(drawingContext, GetHandleRectangle(3));
                DrawTrackerRectangle(drawingContext, GetHandleRectangle(4));
            }
        }

        /// <summary>
        /// True when the point lies on the curve, on either tangent line, or on the straight chord
        /// when the curve is flat.
        /// </summary>
        public override bool Contains(Point point)
        {
            // When m_curvePoint lies on the chord within LineHitTestWidth, the curve is treated as
            // straight and only the chord is tested. This also covers start, control and end
            // sharing an X or a Y, for which CalcQuaExp returns null on that axis.
            if (StraightContains(m_curvePoint))
            {
                return StraightContains(point);
            }

            bool ret = false;
            // Finds every t in [0, 1] where the curve's X equals point.X, and separately every t
            // where its Y equals point.Y. A null list means there is no such t.
            List<double> lstx = CalcQuaExp(point.X, m_lineStart.X, m_ctlPoint.X, m_lineEnd.X);
            List<double> lsty = CalcQuaExp(point.Y, m_lineStart.Y, m_ctlPoint.Y, m_lineEnd.Y);

            if (lstx != null && lsty != null)
            {
                foreach (double rx in lstx)
                {
                    foreach (double ry in lsty)
                    {
                        // A hit needs an X root and a Y root within 0.02 of each other, so both
                        // coordinates match at nearly the same place on the curve. Example: roots
                        // 0.30 for X and 0.31 for Y count as a hit.
                        if (Math.Abs(rx - ry) <= .02)
                        {
                            ret = true;
                        }
                    }
                }
            }

            // The tangent lines are hit-tested as strokes of width LineHitTestWidth, so clicking a
            // tangent also selects the curve.
            LineGeometry lineGeometry1 = new LineGeometry(m_lineStart, m_tangentsStart);
            LineGeometry lineGeometry2 = new LineGeometry(m_lineEnd, m_tangentsEnd);

            return ret || lineGeometry1.StrokeContains(
                new Pen(Brushes.Black, LineHitTestWidth),point) ||lineGeometry2.StrokeContains(
                new Pen(Brushes.Black, LineHitTestWidth),point); 
        }

        public bool StraightContains(Point point)
        {
            LineGeometry lineGeometry = new LineGeometry(m_lineStart, m_lineEnd);
            return lineGeometry.StrokeContains(new Pen(Brushes.Black, LineHitTestWidth), point);
        }

        public override int HandleCount
        {
            get
            {
                return 4;
            }
        }

        /// <summary>
        /// Handle numbers are 1 start, 2 end, 3 rotate handle and 4 point on the curve. Any other
        /// number gives (0, 0).
        /// </summary>
        public override Point GetHandle(int handleNumber)
        {
            if (handleNumber == 1)
            {
                return m_lineStart;
            }
            else if (handleNumber == 2)
            {
                return m_lineEnd;
            }
            else if (handleNumber == 3)
            {
                return handlePoint;
            }
            else if (handleNumber == 4)
            {
                return m_curvePoint;
            }
            else
            {
                return new Point(0, 0);
            }
        }

        /// <summary>
        /// Returns a handle number from 1 to 4 when the shape is selected and the point falls in
        /// that handle's rectangle. Handles are checked in order, so the lowest matching number
        /// wins. Returns 0 for a hit on the shape body and -1 for a miss.
        /// </summary>
        public override int MakeHitTest(Point point)
        {
            if (IsSelected)
            {
                for (int i = 1; i <= HandleCount; i++)
                {
                    if (GetHandleRectangle(i).Contains(point))
                    {
                        return i;
                    }
                }
            }
            if (Contains(point))
            {
                return 0;
            }
            return -1;
        }

        /// <summary>
        /// Case 3 reads the rotate cursor from application resources; WPF's FindResource throws if
        /// the key is absent. Case 4 gets a resize cursor at 90 degrees plus ParR.
        /// </summary>
        public override Cursor GetHandleCursor(int handleNumber)
        {
            switch (handleNumber)
            {
                case 1:
                case 2:
                    return Cursors.SizeAll;
                case 4:
                    return Braveren.RenroTia.EditorComponents.MovieEditorComponents.SequenceHelper.GetResizeCursor(90 + this.ParR);
                case 3:
                    string key = "TitlePlayerRotateCursor";
                    Braveren.AppFramework.WPF.CursorHelper ch = System.Windows.Application.Current.FindResource(key) as Braveren.AppFramework.WPF.CursorHelper;
                    return ch.Cursor;
                default:
                    return HelperFunctions.DefaultCursor; 
            }
        }

        public override void MoveHandleTo(Point point, int handleNumber)
        {
            // Moving the start keeps the control point and tangent ends where they are;
            // RefreshPoint then moves the curve point and the rotate handle.
            if (handleNumber == 1)
            {
                m_lineStart = point;
                RefreshPoint();
            }
            else if (handleNumber == 2)
            {
                m_lineEnd = point;
                // Moving the end resets the shape to a straight segment, with the tangents
                // collapsed and the control point at the midpoint. It also sets RotateAngle to the
                // chord's angle from the X axis. Example: start (0, 0) and end (0, 100) give 90.
                RotateAngle = Vector.AngleBetween(new Vector(1, 0), m_lineEnd - m_lineStart);
                m_tangentsStart = new Point(m_lineStart.X, m_lineStart.Y);
                m_tangentsEnd = new Point(m_lineEnd.X, m_lineEnd.Y);
                m_ctlPoint = new Point((m_lineStart.X + m_lineEnd.X) / 2, (m_lineStart.Y + m_lineEnd.Y) / 2);
                RefreshPoint();
            }
            else if (handleNumber == 3)
            {
                // Rotation pivots on m_curvePoint. A pointer exactly on the pivot would give a
                // zero vector and no angle, so that case is skipped.
                if (m_curvePoint != point)
                {
                    Vector orgVec = handlePoint - m_curvePoint;
                    Vector destVec = point - m_curvePoint;
                    // Signed angle in degrees from the old handle direction to the pointer
                    // direction. All shape points then rotate by this angle about m_curvePoint.
                    double angle = Vector.AngleBetween(orgVec, destVec);
                    if (this.IsShiftKeyDown())
                    {
                        // With Shift held, the angle is truncated to an integer before the
                        // ROTATE_DEGREE_STEP arithmetic.
                        angle = (int)angle / ROTATE_DEGREE_STEP * ROTATE_DEGREE_STEP;
                    }

                    this.RotateAngle += angle;
                    // Keeps RotateAngle within ±720 by jumps of 1440. For example, 730 becomes
                    // -710.
                    while (RotateAngle > 360 * 2)
                    {
                        RotateAngle -= 360 * 4;
                    }
                    while (RotateAngle < -360 * 2)
                    {
                        RotateAngle += 360 * 4;
                    }
                    // GraphicsHelper.RotatePoint is given radians, while RotateAngle stays in
                    // degrees.
                    angle = angle / 180 * Math.PI;

                    m_lineStart = GraphicsHelper.RotatePoint(m_lineStart, angle, m_curvePoint);
                    m_lineEnd = GraphicsHelper.RotatePoint(m_lineEnd, angle, m_curvePoint);
                    m_ctlPoint = GraphicsHelper.RotatePoint(m_ctlPoint, angle, m_curvePoint);
                    m_tangentsStart = GraphicsHelper.RotatePoint(m_tangentsStart, angle, m_curvePoint);
                    m_tangentsEnd = GraphicsHelper.RotatePoint(m_tangentsEnd, angle, m_curvePoint);

                    RefreshPoint();
                }
            }
            else if (handleNumber == 4)
            {
                // The dragged point becomes the curve's midpoint, and GetControlPts solves for the
                // control point that makes the curve pass through it.
                m_curvePoint = point;
                m_ctlPoint = GetControlPts(m_lineStart, m_lineEnd, m_curvePoint);

                RefreshPoint();
                double dis = Math.Sqrt(canvasWidth * canvasWidth + canvasHeight * canvasHeight);

                // Each tangent end restarts from its line end before being extended, so old
                // extensions do not accumulate.
                m_tangentsStart = new Point(m_lineStart.X, m_lineStart.Y);

                // Extends each tangent from its line end away from the control point in whole
                // steps of that vector until it leaves the canvas. If the end coincides with the
                // control point the step is zero and the tangent stays at the end.
                var temvec = m_lineStart - m_ctlPoint;

                // Example on an 800 by 600 canvas: start (100, 100) and control (150, 50) give a
                // step of (-50, 50). The tangent end goes to (50, 150), (0, 200), (-50, 250) and
                // stops there because X < 0.
                while (temvec.Length > 0 && m_tangentsStart.X >= 0 && m_tangentsStart.X <= canvasWidth && m_tangentsStart.Y >= 0 &&
                    m_tangentsStart.Y <= canvasHeight)
                {
                    m_tangentsStart = m_tangentsStart + temvec;
                }
                m_tangentsEnd = new Point(m_lineEnd.X, m_lineEnd.Y);

                var temvec2 = m_lineEnd - m_ctlPoint;
                while (temvec2.Length > 0 && m_tangentsEnd.X >= 0 && m_tangentsEnd.X <= canvasWidth && m_tangentsEnd.Y >= 0 &&
                    m_tangentsEnd.Y <= canvasHeight)
                {
                    m_tangentsEnd = m_tangentsEnd + temvec2;
                }
            }
            // Every handle branch ends here, so the drawing is refreshed even when handle 3 was
            // skipped.
            this.RefreshDrawing();
        }

        /// <summary>
        /// Translates every stored point by the same delta, including the inherited center and
        /// handlePoint. Relative positions stay fixed, so RefreshPoint is not needed.
        /// </summary>
        public override void Move(double deltaX, double deltaY)
        {
            m_lineStart.X += deltaX;
            m_lineStart.Y += deltaY;
            m_lineEnd.X += deltaX;
            m_lineEnd.Y += deltaY;

            center.X += deltaX;
            center.Y += deltaY;
            handlePoint.X += deltaX;
            handlePoint.Y += deltaY;

            m_tangentsStart.X += deltaX;
            m_tangentsStart.Y += deltaY;
            m_tangentsEnd.X += deltaX;
            m_tangentsEnd.Y += deltaY;
            m_curvePoint.X += deltaX;
            m_curvePoint.Y += deltaY;
            m_ctlPoint.X += deltaX;
            m_ctlPoint.Y += deltaY;

            this.RefreshDrawing();
        }

        /// <summary>
        /// Inverts B(0.5) = 0.25 start + 0.5 control + 0.25 end to get the control point. Example:
        /// start (0, 0), end (100, 0) and curve point (50, 25) give control (50, 50).
        /// </summary>
        private Point GetControlPts(Point pstart, Point pend, Point pt)
        {
            Point ptCal;

            ptCal = new Point();
            double T = 0.5;
            ptCal.X = (pt.X - Math.Pow(1 - T, 2) * pstart.X - Math.Pow(T, 2) * pend.X) / (2 * (1 - T) * T);
            ptCal.Y = (pt.Y - Math.Pow(1 - T, 2) * pstart.Y - Math.Pow(T, 2) * pend.Y) / (2 * (1 - T) * T);

            return ptCal;
        }


        /// <summary>
        /// On one axis, solves x1(1-t)² + 2xc(1-t)t + x2t² = x0 for t, rewritten as a t² + b t + c
        /// = 0. Returns the roots within [0, 1], or null when there are none. Example: x1 0, xc 50,
        /// x2 100 and x0 25 give a 0, b 100, c -25 and the single root 0.25.
        /// </summary>
        private List<double> CalcQuaExp(double x0, double x1, double xc, double x2)
        {
            double a = x1 - 2 * xc + x2;
            double b = -2 * x1 + 2 * xc;
            double c = x1 - x0;
            List<double> lst = new List<double>();
            double Sqt = b * b - 4 * a * c;
            if (a == 0)
            {
                // Zero leading coefficient: the equation is linear, b*t + c = 0.
                if (b != 0 && -c / b >= 0 && -c / b <= 1)
                {
                    lst.Add(-c / b);
                }
            }
            else if (Sqt >= 0)
            {
                // A zero discriminant adds the same root twice. Contains only looks for any
                // matching pair, so the duplicate changes nothing.
                double t1 = (-b + Math.Sqrt(Sqt)) / (2 * a);
                double t2 = (-b - Math.Sqrt(Sqt)) / (2 * a);
                if (t1 >= 0 && t1 <= 1)
                {
                    lst.Add(t1);
                }

                if (t2 >= 0 && t2 <= 1)
                {
                    lst.Add(t2);
                }
            }
            if (lst != null && lst.Count > 0)
            {
                return lst;
            }
            return null;
        }

        /// <summary>
        /// Recomputes center as the midpoint of the line ends, m_curvePoint as the curve at t =
        /// 0.5, and handlePoint as a point 30 units from m_curvePoint. Example: start (0, 0),
        /// control (50, 50) and end (100, 0) give center (50, 0) and m_curvePoint (50, 25).
        /// </summary>
        public void RefreshPoint()
        {
            center = new Point((m_lineStart.X + m_lineEnd.X) / 2, (m_lineStart.Y + m_lineEnd.Y) / 2);
            m_curvePoint = new Point(0.25 * m_lineStart.X + 0.5 * m_ctlPoint.X + 0.25 * m_lineEnd.X,
                0.25 * m_lineStart.Y + 0.5 * m_ctlPoint.Y + 0.25 * m_lineEnd.Y);

            // The offset direction is the difference between the line ends after
            // GraphicsHelper.RotatePoint turns each by -π/2 about center. Normalizing and then
            // scaling by 30 fixes the handle's distance from the curve.
            Vector dir = GraphicsHelper.RotatePoint(m_lineEnd, -Math.PI / 2, center) - GraphicsHelper.RotatePoint(m_lineStart, -Math.PI / 2, center);
            dir.Normalize();
            dir.X *= 30;
            dir.Y *= 30;
            handlePoint = m_curvePoint + dir;
        }

    }
}
