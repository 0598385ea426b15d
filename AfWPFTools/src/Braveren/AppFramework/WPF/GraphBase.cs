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
        protected static readonly Brush _internalBrush = CreateInternalBrush();

        private static Brush CreateInternalBrush()
        {
            SolidColorBrush brush = new SolidColorBrush(Colors.White);
            brush.Freeze();
            return brush;
        }

        public bool IsSelected { get; set; }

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
                Draw(drawingContext);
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
