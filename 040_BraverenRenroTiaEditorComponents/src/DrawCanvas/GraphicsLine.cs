/*
 * Models a straight line shape on a drawing canvas with three drag handles: the two endpoints and
 * a rotate handle placed 30 units off the line's midpoint. RefreshPoint derives center and
 * handlePoint from the endpoints, and runs after construction, SetParam and every handle drag.
 * CalcResize runs at the start of each Draw and rescales all four points when SetParam has changed
 * the canvas size. MakeHitTest and GetHandleCursor map a mouse position to a handle number, and
 * MoveHandleTo then reshapes or rotates the line for that number, keeping RotateAngle in degrees.
 */
namespace Braveren.RenroTia.EditorComponents.Util.DrawCanvas
{
    using System;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;
    using Braveren.AppFramework.WPF;
    using Braveren.RenroTia.ElromexTools;
    public class GraphicsLine : GraphicsBase
    {
        /// <summary>
        /// line start point(relative graphics)
        /// </summary>
        protected Point m_lineStart;

        /// <summary>
        /// line end point(relative graphics)
        /// </summary>
        protected Point m_lineEnd;

        public GraphicsLine(Point start, Point end, double width, double height, double lineWidth, Color objectColor, double actualScale)
            : base()
        {
            m_lineStart = start;
            m_lineEnd = end;
            // canvasWidth/canvasHeight hold the size the points were last scaled to, and
            // canvasW/canvasH hold the current size; setting both pairs to the same value makes
            // the first CalcResize a no-op.
            canvasWidth = width;
            canvasHeight = height;
            canvasW = width;
            canvasH = height;
            graphicsLineWidth = lineWidth;
            graphicsObjectColor = objectColor;
            graphicsActualScale = actualScale;
            effectLineWidth = lineWidth;
            RefreshPoint();
        }

        /// <summary>
        /// Only canvasW/canvasH take the new size, so the next Draw scales the given endpoints by
        /// new size over previous size; center and handlePoint are rebuilt here from the unscaled
        /// endpoints and are scaled along with them.
        /// </summary>
        public void SetParam(Point start, Point end, double width, double height, double lineWidth, Color objectColor, double actualScale)
        {
            m_lineStart = start;
            m_lineEnd = end;
            canvasW = width;
            canvasH = height;
            graphicsLineWidth = lineWidth;
            graphicsObjectColor = objectColor;
            graphicsActualScale = actualScale;
            effectLineWidth = lineWidth;
            RefreshPoint();
        }

        /// <summary>
        /// Assigning Start or End leaves center and handlePoint as they were until RefreshPoint
        /// runs.
        /// </summary>
        public Point Start
        {
            get
            {
                return m_lineStart;
            }
            set
            {
                m_lineStart = value;
            }
        }

        public Point End
        {
            get
            {
                return m_lineEnd;
            }
            set
            {
                m_lineEnd = value;
            }
        }

        public Point HandlePoint
        {
            get
            {
                return handlePoint;
            }
            set
            {
                handlePoint = value;
            }
        }

        private void CalcResize()
        {
            // Example: points last scaled to 400 x 300 with a current size of 800 x 300 give
            // wRatio 2 and hRatio 1, so an endpoint at (100, 50) becomes (200, 50).
            double wRatio = canvasW / canvasWidth;
            double hRatio = canvasH / canvasHeight;
            // Equal sizes skip the work; otherwise the stored size is updated at the end, so the
            // same change is applied only once.
            if (wRatio == 1 && hRatio == 1) return;
            m_lineStart = new Point(m_lineStart.X * wRatio, m_lineStart.Y * hRatio);
            m_lineEnd = new Point(m_lineEnd.X * wRatio, m_lineEnd.Y * hRatio);
            center = new Point(center.X * wRatio, center.Y * hRatio);
            handlePoint = new Point(handlePoint.X * wRatio, handlePoint.Y * hRatio);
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
            // Nothing is drawn unless the line is selected and IsDraw accepts its endpoints; the
            // rotate-handle line from the midpoint to handlePoint is drawn first, then the line,
            // then the base drawing.
            if (selected && IsDraw(m_lineStart, m_lineEnd))
            {
                //旋转线
                drawingContext.DrawLine(m_graphicsRotateHandlePen, center, handlePoint);
                //对象边框
                drawingContext.DrawLine(m_graphicsBorderPen, m_lineStart, m_lineEnd);
                base.Draw(drawingContext);
            }
        }

        public override bool Contains(Point point)
        {
            // A point hits when it lies inside the stroke of a LineHitTestWidth-wide pen along the
            // segment, that is within half that width of it.
            LineGeometry line = new LineGeometry(m_lineStart, m_lineEnd);
            return line.StrokeContains(new System.Windows.Media.Pen(System.Windows.Media.Brushes.Black, LineHitTestWidth), point);
        }

        public override int HandleCount
        {
            get
            {
                return 3;
            }
        }

        /// <summary>
        /// Handles are numbered from 1: start, end, then the rotate handle; any other number yields
        /// (0, 0).
        /// </summary>
        public override Point GetHandle(int handleNumber)
        {
            if (handleNumber == 1)
            {
                //StartPoint
                return m_lineStart;
            }
            else if (handleNumber == 2)
            {
                //EndPoint
                return m_lineEnd;
            }
            else if (handleNumber == 3)
            {
                //attach point
                return handlePoint;
            }
            return new Point(0, 0);
        }

        public override int MakeHitTest(Point point)
        {
            // Handles are tested only on a selected line and before the body, so a point in a
            // handle rectangle returns its number (the lowest when rectangles overlap), a point on
            // the line returns 0, and anything else returns -1.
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
            switch (handleNumber)
            {
                case 1:
                case 2:
                    return Cursors.SizeAll;
                // Handle 3 takes its cursor from the application resource keyed
                // TitlePlayerRotateCursor, read through the CursorHelper Cursor property.
                case 3:
                    //Rotate
                    return (Application.Current.FindResource("TitlePlayerRotateCursor") as CursorHelper).Cursor;
                default:
                    return HelperFunctions.DefaultCursor;
            }
        }

        public override void MoveHandleTo(Point point, int handleNumber)
        {
            // The assert only runs in debug builds; in release an out-of-range number moves no
            // point and only refreshes.
            System.Diagnostics.Debug.Assert(1 <= handleNumber && handleNumber <= HandleCount);
            if (handleNumber == 1)
            {
                // Vector.AngleBetween returns degrees in (-180, 180], so dragging either endpoint
                // sets RotateAngle to the direction from start to end, measured from the positive
                // X axis.
                RotateAngle = Vector.AngleBetween(new Vector(1, 0), m_lineEnd - point);
                m_lineStart = point;
            }
            else if (handleNumber == 2)
            {
                RotateAngle = Vector.AngleBetween(new Vector(1, 0), point - m_lineStart);
                m_lineEnd = point;
            }
            else if (handleNumber == 3 && center != point)
            {
                // Rotation uses the angle the handle sweeps around the midpoint; the branch is
                // skipped when the mouse sits on the center, where the new vector would have zero
                // length.
                Vector oldVec = handlePoint - center;
                Vector newVec = point - center;
                double rotateAngle = Vector.AngleBetween(oldVec, newVec);
                // With Shift held, the angle is truncated toward zero to whole degrees and, when
                // ROTATE_DEGREE_STEP is an integer, cut to a multiple of it by integer division:
                // with a step of 15, 37.8 becomes 37, then 2, then 30.
                if (IsShiftKeyDown())
                {
                    rotateAngle = (int)rotateAngle / ROTATE_DEGREE_STEP * ROTATE_DEGREE_STEP;
                }
                RotateAngle += rotateAngle;
                // Keeps the accumulated angle within [-720, 720] by steps of 1440, so 730 becomes
                // -710.
                while (RotateAngle > 720)
                {
                    RotateAngle -= 1440;
                }
                while (RotateAngle < -720)
                {
                    RotateAngle += 1440;
                }
                // Converts degrees to radians for RotatePoint; both endpoints turn about the same
                // center, so the midpoint stays put.
                rotateAngle = rotateAngle / 180 * Math.PI;
                m_lineStart = GraphicsHelper.RotatePoint(m_lineStart, rotateAngle, center);
                m_lineEnd = GraphicsHelper.RotatePoint(m_lineEnd, rotateAngle, center);
            }

            // Rebuilding handlePoint from the rotated endpoints moves it onto the new direction,
            // so the next drag event measures only the further turn.
            RefreshPoint();
            RefreshDrawing();
        }

        public override void Move(double deltaX, double deltaY)
        {
            // A translation shifts endpoints, center and handlePoint alike, so RefreshPoint is not
            // needed.
            m_lineStart.X += deltaX;
            m_lineStart.Y += deltaY;
            m_lineEnd.X += deltaX;
            m_lineEnd.Y += deltaY;
            center.X += deltaX;
            center.Y += deltaY;
            handlePoint.X += deltaX;
            handlePoint.Y += deltaY;
            RefreshDrawing();
        }

        public void RefreshPoint()
        {
            // Example: start (0, 0) and end (100, 0) give center (50, 0).
            center = new Point((m_lineStart.X + m_lineEnd.X) / 2, (m_lineStart.Y + m_lineEnd.Y) / 2);
            // The two endpoints pass through RotatePoint with -π/2 about the center, and their
            // difference is normalized and scaled to 30, so handlePoint sits 30 units from the
            // midpoint whatever the line's length.
            Vector vec = GraphicsHelper.RotatePoint(m_lineEnd, -Math.PI / 2, center) -
                GraphicsHelper.RotatePoint(m_lineStart, -Math.PI / 2, center);
            vec.Normalize();
            vec.X *= 30;
            vec.Y *= 30;
            handlePoint = center + vec;
        }
    }
}
