using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// A graph drawn on a DrawingCanvasBase, as one of its visuals: it draws itself, answers hit
    /// tests and can be changed by moving its handles.
    /// </summary>
    public abstract class GraphBase : DrawingVisual
    {
        /// <summary>
        /// Fills the inside of the handles.
        /// </summary>
        protected static readonly SolidColorBrush _internalBrush = CreateInternalBrush();

        /// <summary>
        /// Fills the middle of the handles, and a handle that is clicked.
        /// </summary>
        protected static readonly Brush _middleBrush = CreateBrush(Colors.Gray);
        protected static readonly Brush _clickBrush = CreateBrush(Colors.Orange);

        /// <summary>
        /// The width and height of a handle.
        /// </summary>
        protected const double HandleSize = 8.0;

        private static SolidColorBrush CreateInternalBrush()
        {
            return CreateBrush(Colors.White);
        }

        private static SolidColorBrush CreateBrush(Color color)
        {
            SolidColorBrush brush = new SolidColorBrush(color);
            brush.Freeze();
            return brush;
        }

        public bool IsSelected { get; set; }

        /// <summary>A hidden graph is not drawn.</summary>
        public bool IsHide { get; set; }

        /// <summary>
        /// The square of HandleSize around the handle's point.
        /// </summary>
        public Rect GetHandleRectangle(int handleNumber)
        {
            Point point = GetHandle(handleNumber);
            return new Rect(point.X - HandleSize / 2, point.Y - HandleSize / 2, HandleSize, HandleSize);
        }

        public virtual int HandleCount
        {
            get { return 0; }
        }

        /// <summary>
        /// Draws the graph again.
        /// </summary>
        public void RefreshDrawing()
        {
            using (DrawingContext drawingContext = RenderOpen())
            {
                if (!IsHide)
                {
                    Draw(drawingContext);
                }
            }
        }

        public virtual void Draw(DrawingContext drawingContext)
        {
        }

        public virtual BraverenDrawHitResultStruct MakeHitTest(Point point)
        {
            BraverenDrawHitResultStruct result = new BraverenDrawHitResultStruct();
            result.Result = HitResult.None;
            result.HitHandleNumber = -1;
            return result;
        }

        /// <summary>
        /// Whether the point lies on the graph; none unless the graph says so.
        /// </summary>
        public virtual bool Contains(Point point)
        {
            return false;
        }

        /// <summary>
        /// Moves the whole graph by the distances; a graph that cannot be moved stays.
        /// </summary>
        public virtual void Move(double deltaX, double deltaY)
        {
        }

        public virtual Point GetHandle(int handleNumber)
        {
            return new Point();
        }

        public virtual Cursor GetHandleCursor(int handleNumber)
        {
            return Cursors.Arrow;
        }

        /// <summary>
        /// Moves the handle to the point; the graph that results, and the handle's number in it.
        /// </summary>
        public virtual GraphBase MoveHandleTo(Point point, ref int handleNumber)
        {
            return this;
        }

        public virtual void OnDrawCanvasSizeChanged(SizeChangedInfo sizeInfo)
        {
        }
    }
}
