using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;

using System.Diagnostics;
using System.Globalization;

using Braveren.RenroTia.ElromexTools;

namespace Braveren.RenroTia.EditorComponents.Util.DrawCanvas
{
    /// <summary>
    /// This is a base class that is inherited by all graphics objects
    /// This base class handles features all graphics objects have in common 
    /// and presents abstract methods for the subclasses to override. With 
    /// the exception of drawing the actual graphic, which must be done on a 
    /// per graphic basis, each subclass will typically only require one or two lines of 
    /// code for each of the base class methods. This way functionality can be easily
    /// added for all graphcs seamlessly.
    /// </summary>
    public abstract class GraphicsBase : DrawingVisual
		{
		/// <summary>
		/// Base line width in canvas units. It is divided by the scale before drawing.
		/// </summary>
		protected double graphicsLineWidth = 2;
	    /// <summary>
	    /// Minimum hit band. Thin lines stay at least this wide for hit testing.
	    /// </summary>
	    protected const double HitTestWidth = 8;
        /// <summary>
        /// Handle edge length before division by the scale.
        /// </summary>
        protected const double HandleSize = 12;

		// Instance
        protected double effectLineWidth;
        protected Color graphicsObjectColor;
        protected double graphicsActualScale;

        // Pen to draw with
        // It doesn't make sense to store in file
        protected Pen m_graphicsBorderPen;
        protected Pen m_graphicsRotateHandlePen;
        protected SolidColorBrush m_HandleBrush1;   // It doesn't make sense to store in file
        protected SolidColorBrush m_HandleBrush2;   // It doesn't make sense to store in file
        protected SolidColorBrush m_HandleBrush4;   // It doesn't make sense to store in file
        protected Boolean selected;       // It doesn't make sense to store in file
        protected Point center;
        
        protected Point handlePoint; //Can not rotate start point(TopLeft Point)
        protected Double ParR;
        public double canvasWidth;
        public double canvasHeight;
        public double canvasW;
        public double canvasH;
        // It doesn't make sense to store in file
        static SolidColorBrush handleBrush1 = // It doesn't make sense to store in file
             new SolidColorBrush(Color.FromArgb(255, 0, 0, 0));
        static SolidColorBrush handleBrush2 = // It doesn't make sense to store in file
             new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
        static SolidColorBrush handleBrush3 = // It doesn't make sense to store in file
             new SolidColorBrush(Color.FromArgb(255, 0, 0, 255));
        protected static SolidColorBrush handleBrush4 = // It doesn't make sense to store in file
             new SolidColorBrush(Color.FromArgb(255, 239, 95, 39));
        protected static SolidColorBrush handleBrush4_blueStyle = // It doesn't make sense to store in file
             new SolidColorBrush(Color.FromArgb(255, 0, 153, 255));

        protected static int ROTATE_DEGREE_STEP = 45;

        private int objectId;

        /// <summary>
        /// This value must be overridden to indicate the number of handles
        /// that the graphics object has. This value will always just be an 
        /// integer constant.
        /// </summary>
        public abstract int HandleCount
        {
            get;
        }

        /// <summary>
        /// This method must be overridden to determine if a point is within 
        /// a graphics shape
        /// </summary>
        public abstract bool Contains(Point point);

        /// <summary>
        /// This method must be overridden to return a indivdual handles for 
        /// this graphic
        /// </summary>
        public abstract Point GetHandle(int handleNumber);

        /// <summary>
        /// This method must be overridden to hit test against a
        /// specific handle
        /// </summary>
        public abstract int MakeHitTest(Point point);

        /// <summary>
        /// This method must be overridden to provide translation of
        /// graphics shape
        /// </summary>
        public abstract void Move(double deltaX, double deltaY);

        /// <summary>
        /// This method must be overridden to move a specific handle of the
        /// graphics shape
        /// </summary>
        public abstract void MoveHandleTo(Point point, int handleNumber);

        /// <summary>
        /// This method must be overridden to return the cursor to diplay
        /// over a given handle.
        /// few overrides...
        /// </summary>
        public abstract Cursor GetHandleCursor(int handleNumber);

        public enum GraphicsStyle
        {
            DefaultStyle = 0,
            BulueStyle = 1,
            Open = 2,
            Rectangle = 3,


        }

        public virtual GraphicsStyle GraphicsStyleValue
        {
            get
            {
                return GraphicsStyle.DefaultStyle;
            }
        }



        /// <summary>
        /// GraphicsStyleValue is virtual and is read here, before any derived constructor body
        /// runs. An override must not depend on derived fields. graphicsActualScale is still 0 at
        /// this point, so the pens get the unscaled width of 2.
        /// </summary>
        protected GraphicsBase()
        {
			this.objectId = this.GetHashCode();
            this.ObjectOpacity = 100;

            // Primary setting
            GraphicsStyle currentStyle = this.GraphicsStyleValue;
            switch (currentStyle)
            {
                case GraphicsStyle.BulueStyle:

                    m_graphicsBorderPen = new Pen(handleBrush4_blueStyle, this.ActualLineWidth);
                    m_graphicsBorderPen.DashStyle = DashStyles.Dash;
                    m_graphicsRotateHandlePen = new Pen(handleBrush4_blueStyle, this.ActualLineWidth);
                    m_HandleBrush1 = handleBrush4_blueStyle;
                    m_HandleBrush2 = handleBrush4_blueStyle;
                    m_HandleBrush4 = handleBrush4_blueStyle;
                    break;

                // Play by default
                case GraphicsStyle.DefaultStyle:

                default:

                    m_graphicsBorderPen = new Pen(handleBrush4, this.ActualLineWidth);
                    m_graphicsRotateHandlePen = new Pen(handleBrush4, this.ActualLineWidth);
                    m_HandleBrush1 = handleBrush1;
                    m_HandleBrush2 = handleBrush2;
                    m_HandleBrush4 = handleBrush4;
                    break;
            }
        }

        public Point Center
        {
            get
            {
                return center;
            }

            set
            {
                center = value;
            }
        }

        /// <summary>
        /// Every assignment re-renders the visual, even when the value is unchanged.
        /// </summary>
        public Boolean IsSelected
        {
            get
            {
                return selected;
            }

            set
            {
                selected = value;
                RefreshDrawing();
            }
        }

        public double EffectLineWidth
        {
            get
            {
                return effectLineWidth;
            }

            set
            {
                effectLineWidth = value;
            }
        }

        public double LineWidth
        {
            get
            {
                return graphicsLineWidth;
            }

            // LineWidth, ObjectColor and ActualScale redraw on set. EffectLineWidth, ObjectOpacity
            // and RotateAngle do not.
            set
            {
                graphicsLineWidth = value;
                RefreshDrawing();
            }
        }

        public Color ObjectColor
        {
            get
            {
                return graphicsObjectColor;
            }

            set
            {
                graphicsObjectColor = value;
                RefreshDrawing();
            }
        }

        public double ObjectOpacity { get; set; }

        public double ActualScale
        {
            get
            {
                return graphicsActualScale;
            }

            set
            {
                graphicsActualScale = value;
                RefreshDrawing();
            }
        }


        public Double RotateAngle
        {
            get
            {
                return ParR;
            }

            set
            {
                ParR = value;
            }
        }

        /// <summary>
        /// Returns the JUST the thickness of the lines used the draw the shapes
        /// </summary>
        protected double ActualLineWidth
        {
            get
            {
                if (graphicsActualScale > 0)
                {
                    return graphicsLineWidth / graphicsActualScale;
                }
                else
                {
                    return graphicsLineWidth;
                }
            }
        }

        protected double LineHitTestWidth
        {
            get
            {
                double returnValue;

                // Width 2 at scale 1 gives max(8, 2) = 8.
                returnValue = Math.Max(GraphicsBase.HitTestWidth, this.ActualLineWidth);
            
                return returnValue;
            }
        }

        /// <summary>
        /// Starts as the object's hash code. The setter can replace it.
        /// </summary>
        public int Id
        {
            get
            {
                return objectId;
            }

            set
            {
                objectId = value;
            }
        }
             
        public virtual GraphicsBase MouseDownBorder(Point p)
        {
            return this;
        }

        public virtual void Draw(DrawingContext drawingContext)
        {
            if (IsSelected)
            {
                DrawTracker(drawingContext);
            }
        }

        /// <summary>
        /// Handles are numbered 1..HandleCount, not from 0.
        /// </summary>
        public virtual void DrawTracker(DrawingContext drawingContext)
        {
            for (int i = 1; i <= this.HandleCount; i++)
            {
                DrawTrackerRectangle(drawingContext, this.GetHandleRectangle(i));
            }
        }
	
		
        /// <summary>
        /// Conditional on DEBUG, so calls to Dump are compiled out of release builds.
        /// </summary>
        [Conditional("DEBUG")]
        public virtual void Dump()
        {
            Trace.WriteLine(this.GetType().Name);
            Trace.WriteLine("ID = " + objectId.ToString(CultureInfo.InvariantCulture) + "   Selected = " + selected.ToString(CultureInfo.InvariantCulture));
            Trace.WriteLine("objectColor = " + GraphicsBase.ColorToDisplay(graphicsObjectColor) + "  lineWidth = " + GraphicsBase.DoubleForDisplay(graphicsLineWidth));
     
        }

        #region Helper Methods

        /// <summary>
        /// Three nested squares: the full rectangle, then one inset by 1/8, then the centre half. A
        /// 12-unit handle gives squares of 12, 9 and 6.
        /// </summary>
        protected void DrawTrackerRectangle(DrawingContext drawingContext, Rect rectangle)
        {
            drawingContext.DrawRectangle(m_HandleBrush1, null, rectangle);
            drawingContext.DrawRectangle(m_HandleBrush2, null, new Rect(rectangle.Left + rectangle.Width / 8,
                                            rectangle.Top + rectangle.Height / 8,
                                            rectangle.Width * 6 / 8,
                                            rectangle.Height * 6 / 8));
            drawingContext.DrawRectangle(m_HandleBrush4, null, new Rect(rectangle.Left + rectangle.Width / 4,
                                         rectangle.Top + rectangle.Height / 4,
                                         rectangle.Width / 2,
                                         rectangle.Height / 2));
        }

        /// <summary>
        /// Clear off the visuals, render self to a DrawingContext and
        /// store it in the visuals
        /// </summary>
        public void RefreshDrawing()
        {
            // RenderOpen replaces all earlier content of this visual. Close commits the new
            // content.
            DrawingContext dc = this.RenderOpen();
            this.Draw(dc);
            dc.Close();
        }

        public Rect GetHandleRectangle(int handleNumber)
        {
            Point point = GetHandle(handleNumber);
            // The larger of 12/scale and 1.1 × the scaled line width. At scale 2 with width 2 this
            // is max(6, 1.1) = 6.
            double handleSize = Math.Max(GraphicsBase.HandleSize / graphicsActualScale, ActualLineWidth * 1.1);


            return new Rect(point.X - handleSize / 2, point.Y - handleSize / 2, handleSize, handleSize);
        }

        static private String DoubleForDisplay(double value)
        {
            return ((float)value).ToString("f2", CultureInfo.InvariantCulture);
        }

        static private String ColorToDisplay(Color value)
        {
            return "R:" + value.R.ToString(CultureInfo.InvariantCulture) + " G:" + value.G.ToString(CultureInfo.InvariantCulture) + " B:" + value.B.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Returns the distance from a point to a line using vector approach
        /// </summary>
        protected double CalcDistance(Point segmentP1, Point segmentP2, Point p3)
        {
            //Distance to line from P3 
            Vector lineDirection = segmentP2 - segmentP1;
            // Vector.Multiply of two vectors is the dot product. It is used to test which side of
            // each endpoint p3 projects to.
            Vector curX = p3 - segmentP1;
            Vector curY = p3 - segmentP2;
            // Distance to the segment, not the infinite line. Points beyond an end use the
            // distance to that end. (0,0)-(10,0) with p3 (5,3) gives 3; with p3 (13,4) it gives 5.
            if (Vector.Multiply(lineDirection, curX) <= 0)
                return curX.Length;
            else if (Vector.Multiply(lineDirection, curY) >= 0)
                return curY.Length;
            else
                return Math.Abs(Vector.CrossProduct(lineDirection, curX) / lineDirection.Length);
        }


        /// <summary>
        /// Returns the project point on a line
        /// </summary>
        protected Point CalcProject(Point segmentP1, Point segmentP2, Point p3)
        {
            Vector curX = p3 - segmentP1;
            Vector lineDirection = segmentP2 - segmentP1;
            // Only the start is clamped. A point past segmentP2 projects beyond it: (0,0)-(10,0)
            // with (15,5) gives (15,0), and with (4,5) gives (4,0).
            double f1 = Vector.Multiply(curX, lineDirection);

            if (f1 <= 0)
                return segmentP1;

            double f2 = Vector.Multiply(lineDirection, lineDirection);
            // A zero-length segment returns segmentP2 instead of dividing by zero.
            if (f2 <= 0)
                return segmentP2;

            return segmentP1 + f1 / f2 * lineDirection;
        }


        /// <summary>
        /// Calculate a point of start and End point in canvas
        /// </summary>
        /// <param name="lInfo">LineDirection(1~8)</param>
        public void CalcLine(LineInfo lInfo, ref Point Start, ref Point End)
        {


            Point p1;
            p1 = new Point();
            Point p2;
            p2 = new Point();
            // Stretches the line through Start and End to the canvas edges (canvasWidth by
            // canvasHeight). Vertical and horizontal lines keep the Start-to-End direction. Start
            // and End must differ: equal points reach the slope formula with a zero divisor.
            if (End.X == Start.X && Start.Y < End.Y)
            {
                p1.X = Start.X;
                p1.Y = 0;
                p2.X = End.X;
                p2.Y = this.canvasHeight;
            }
            else if (End.X == Start.X && Start.Y > End.Y)
            {
                p1.X = Start.X;
                p1.Y = this.canvasHeight;
                p2.X = End.X;
                p2.Y = 0;
            }
            else if (End.Y == Start.Y && End.X > Start.X)
            {
                p1.X = 0;
                p1.Y = Start.Y;
                p2.X = this.canvasWidth;
                p2.Y = End.Y;
            }
            else if (End.Y == Start.Y && End.X < Start.X)
            {
                p1.X = this.canvasWidth;
                p1.Y = Start.Y;
                p2.X = 0;
                p2.Y = End.Y;
            }
            else
            {
                Point[] ps = new Point[4];
                // Line y = m·x + n. Start (0,10) and End (10,20) give m = 1 and n = (100 − 0) / 10
                // = 10.
                double m = (End.Y - Start.Y) / (End.X - Start.X); //Slope is m
                double n = (End.X * Start.Y - Start.X * End.Y) / (End.X - Start.X); //y is offset

                LineDirection ld = lInfo.linedirection;

                // ps[0] is on the left edge, ps[1] on the right, ps[2] on the top and ps[3] on the
                // bottom. Rect.Contains includes the border, so a corner hit counts for both
                // edges.
                ps[0].X = 0;
                ps[0].Y = n;
                ps[1].X = this.canvasWidth;
                ps[1].Y = m * this.canvasWidth + n;
                ps[2].Y = 0;
                ps[2].X = -n / m;
                ps[3].Y = this.canvasHeight;
                ps[3].X = (this.canvasHeight - n) / m;
                // The first pair of edges with both hits inside decides the endpoints, and the
                // direction picks their order. If no direction branch matches, p1 and p2 stay at
                // (0,0).
                Rect recCanvas = new Rect(0, 0, this.canvasWidth, this.canvasHeight);

                if (recCanvas.Contains(ps[0]) && recCanvas.Contains(ps[1]))
                {
                    if (ld == LineDirection.RIGHTUP || ld == LineDirection.RIGHTDOWN)
                    {
                        p1 = ps[0];
                        p2 = ps[1];
                    }
                    else if (ld == LineDirection.LEFTUP || ld == LineDirection.LEFTDOWN)
                    {
                        p1 = ps[1];
                        p2 = ps[0];
                    }
                }
                else if (recCanvas.Contains(ps[0]) && recCanvas.Contains(ps[2]))
                {
                    if (ld == LineDirection.LEFTDOWN)
                    {
                        p1 = ps[2];
                        p2 = ps[0];
                    }
                    else if (ld == LineDirection.RIGHTUP)
                    {
                        p1 = ps[0];
                        p2 = ps[2];
                    }
                }
                else if (recCanvas.Contains(ps[0]) && recCanvas.Contains(ps[3]))
                {
                    if (ld == LineDirection.RIGHTDOWN)
                    {
                        p1 = ps[0];
                        p2 = ps[3];
                    }
                    else if (ld == LineDirection.LEFTUP)
                    {
                        p1 = ps[3];
                        p2 = ps[0];
                    }
                }
                else if (recCanvas.Contains(ps[1]) && recCanvas.Contains(ps[2]))
                {
                    if (ld == LineDirection.RIGHTDOWN)
                    {
                        p1 = ps[2];
                        p2 = ps[1];
                    }
                    else if (ld == LineDirection.LEFTUP)
                    {
                        p1 = ps[1];
                        p2 = ps[2];
                    }
                }
                else if (recCanvas.Contains(ps[1]) && recCanvas.Contains(ps[3]))
                {
                    if (ld == LineDirection.LEFTDOWN)
                    {
                        p1 = ps[1];
                        p2 = ps[3];
                    }
                    else if (ld == LineDirection.RIGHTUP)
                    {
                        p1 = ps[3];
                        p2 = ps[1];
                    }
                }
                else if (recCanvas.Contains(ps[2]) && recCanvas.Contains(ps[3]))
                {
                    if (ld == LineDirection.LEFTDOWN || ld == LineDirection.RIGHTDOWN)
                    {
                        p1 = ps[2];
                        p2 = ps[3];
                    }
                    else if (ld == LineDirection.LEFTUP || ld == LineDirection.RIGHTUP)
                    {
                        p1 = ps[3];
                        p2 = ps[2];
                    }
                }
            }

            // Both ref arguments are overwritten with the edge points, and center becomes their
            // midpoint.
            Start = p1;
            End = p2;
            center.X = (p1.X + p2.X) / 2;
            center.Y = (p1.Y + p2.Y) / 2;
        }

        public Boolean IsDraw(Point start, Point end)
        {
            double a = Math.Abs(start.X - end.X);
            double b = Math.Abs(start.Y - end.Y);
            // True once either axis spans at least 2 units; the tolerance accepts a span of
            // exactly 2. (0,0) to (1.5,1.9) returns false.
            if (a > 2 || Math.Abs(a - 2) < 0.00001 || b > 2 || Math.Abs(b - 2) < 0.00001)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Polls the current keyboard state rather than any event's modifiers.
        /// </summary>
        protected bool IsShiftKeyDown()
        {
            return (Keyboard.IsKeyDown(Key.LeftShift)) || (Keyboard.IsKeyDown(Key.RightShift));
        }

        protected bool IsShiftCtrlKeyDown()
        {
            return ((Keyboard.IsKeyDown(Key.LeftShift)) || (Keyboard.IsKeyDown(Key.RightShift)))
                  && ((Keyboard.IsKeyDown(Key.LeftCtrl)) || (Keyboard.IsKeyDown(Key.RightCtrl)));
        }
        #endregion

    }
}
