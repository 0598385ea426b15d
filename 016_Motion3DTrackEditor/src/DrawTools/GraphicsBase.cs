using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Motion3DTrackEditor.DrawTools
{
    /// <summary>
    /// Base of the motion path editor's drawable objects: line width, colour and scale, the
    /// selected and hidden state, and the numbered handles (1 to HandleCount) with their trackers.
    /// </summary>
    public abstract class GraphicsBase : DrawingVisual
    {
        /// <summary>
        /// Tracker edge length in canvas units.
        /// </summary>
        protected const double HandleSize = 8;
        /// <summary>
        /// Minimum hit band, so thin lines stay easy to hit.
        /// </summary>
        protected const double HitTestWidth = 8;

        protected double graphicsLineWidth;
        protected Color graphicsObjectColor;
        protected double graphicsActualScale;
        protected bool isOriginal;
        protected bool isLine;

        protected static SolidColorBrush handleBrush1 = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
        protected static SolidColorBrush handleBrush2 = new SolidColorBrush(Color.FromArgb(255, 239, 95, 39));
        protected static SolidColorBrush handleBrush3 = new SolidColorBrush(Color.FromArgb(255, 0, 153, 255));

        private bool _selected;
        private bool _hide;

        public bool IsSelected
        {
            get { return _selected; }
            set { _selected = value; }
        }

        public bool IsHide
        {
            get { return _hide; }
            set { _hide = value; }
        }

        /// <summary>
        /// The handle the mouse is over; 0 or less for none.
        /// </summary>
        public int MouseOverNumber { get; set; }

        /// <summary>
        /// The current (selected) handle; -1 for none.
        /// </summary>
        public int HandleNumber { get; set; }

        public Color ObjectColor
        {
            get { return graphicsObjectColor; }
            set { graphicsObjectColor = value; }
        }

        /// <summary>
        /// Line width divided by the scale, so lines keep their screen width when zoomed.
        /// </summary>
        protected double ActualLineWidth
        {
            get { return graphicsActualScale > 0 ? graphicsLineWidth / graphicsActualScale : graphicsLineWidth; }
        }

        /// <summary>
        /// When set, dragging a corner handle keeps the width to height ratio.
        /// </summary>
        public bool IsProportionZoom { get; set; }

        protected double LineHitTestWidth
        {
            get { return Math.Max(HitTestWidth, ActualLineWidth); }
        }

        /// <summary>
        /// Distance from p3 to the segment p1-p2 (to the nearer end when p3 projects beyond it).
        /// </summary>
        protected double CalcDistance(Point segmentP1, Point segmentP2, Point p3)
        {
            Vector lineDirection = segmentP2 - segmentP1;
            Vector curX = p3 - segmentP1;
            Vector curY = p3 - segmentP2;
            if (Vector.Multiply(lineDirection, curX) <= 0)
                return curX.Length;
            else if (Vector.Multiply(lineDirection, curY) >= 0)
                return curY.Length;
            else
                return Math.Abs(Vector.CrossProduct(lineDirection, curX) / lineDirection.Length);
        }

        public abstract int HandleCount { get; }
        public abstract bool Contains(Point point);
        public abstract Point GetHandle(int handleNumber);
        /// <summary>
        /// Returns the handle number hit, 0 for the inside, -1 for a miss.
        /// </summary>
        public abstract int MakeHitTest(Point point);
        public abstract bool IntersectsWith(Rect rectangle);
        public abstract void Move(double deltaX, double deltaY);
        public abstract GraphicsBase MoveHandleTo(Point point, ref int handleNumber);
        public abstract Cursor GetHandleCursor(int handleNumber);

        public virtual void MouseUp(Point point, ref int handleNumber)
        {
        }

        public virtual void DrawingCanvasSizeChanged(Size canvas, bool isRefresh)
        {
        }

        /// <summary>
        /// Returns the object a press on its border creates, or null if there is none.
        /// </summary>
        public virtual GraphicsBase MouseDownBorder(Point p)
        {
            return null;
        }

        public virtual void DeleteHandlePoint()
        {
        }

        public virtual void Normalize()
        {
        }

        public virtual void Draw(DrawingContext drawingContext)
        {
        }

        /// <summary>
        /// Draws the trackers of a selected object; the current handle is drawn in the accent colour.
        /// </summary>
        public virtual void DrawTracker(DrawingContext drawingContext, int handleNumber)
        {
            if (!IsSelected)
            {
                return;
            }
            for (int i = 1; i <= HandleCount; i++)
            {
                DrawTrackerPoint(drawingContext, GetHandle(i), i == handleNumber ? handleBrush2 : handleBrush1);
            }
        }

        public static void DrawTrackerPoint(DrawingContext drawingContext, Point point, Brush brush)
        {
            drawingContext.DrawRectangle(brush, new Pen(Brushes.Black, 1), GetTrackerRect(point));
        }

        protected Rect GetHandleRectangle(int handleNumber)
        {
            return GetTrackerRect(GetHandle(handleNumber));
        }

        private static Rect GetTrackerRect(Point point)
        {
            return new Rect(point.X - HandleSize / 2, point.Y - HandleSize / 2, HandleSize, HandleSize);
        }

        /// <summary>
        /// Redraws the object and its trackers.
        /// </summary>
        public void RefreshDrawing()
        {
            using (DrawingContext drawingContext = RenderOpen())
            {
                Draw(drawingContext);
                DrawTracker(drawingContext, HandleNumber);
            }
        }
    }
}
