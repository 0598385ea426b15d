using System.Windows;
using System.Windows.Input;

namespace Braveren.RenroTia.EditorComponents.Util.DrawCanvas
{
    /// <summary>
    /// Selects the canvas's graphics object, moves it when its body is dragged and reshapes it when
    /// one of its handles is dragged.
    /// </summary>
    public class ToolPointer : Tool
    {
        private SelectionMode selectMode = SelectionMode.None;
        private Point lastPoint;

        /// <summary>
        /// What the drag in progress does; a subclass or the canvas may change it after the press.
        /// </summary>
        public SelectionMode SelectMode
        {
            get { return selectMode; }
            set { selectMode = value; }
        }

        /// <summary>
        /// The object whose handle a Size drag moves; null: the canvas's current object.
        /// </summary>
        public GraphicsBase ResizeObject { get; set; }

        public override void OnMouseDown(DrawingCanvas drawingCanvas, MouseButtonEventArgs e)
        {
            Point point = e.GetPosition(drawingCanvas);
            drawingCanvas.Wasmove = false;
            selectMode = SelectionMode.None;
            GraphicsBase graphics = drawingCanvas.GraphicsObject;
            if (graphics != null)
            {
                // MakeHitTest gives a handle number, 0 for the body, or -1 for a miss.
                int hit = graphics.MakeHitTest(point);
                if (hit > 0)
                {
                    selectMode = SelectionMode.Size;
                    drawingCanvas.HandleNumber = hit;
                    ResizeObject = graphics;
                }
                else if (hit == 0)
                {
                    selectMode = SelectionMode.Move;
                    if (!graphics.IsSelected)
                    {
                        HelperFunctions.UnselectAll(drawingCanvas);
                        graphics.IsSelected = true;
                    }
                }
            }
            if (selectMode == SelectionMode.None)
            {
                HelperFunctions.UnselectAll(drawingCanvas);
                return;
            }
            lastPoint = point;
            drawingCanvas.CaptureMouse();
        }

        public override void OnMouseMove(DrawingCanvas drawingCanvas, MouseEventArgs e)
        {
            Point point = e.GetPosition(drawingCanvas);
            GraphicsBase graphics = drawingCanvas.GraphicsObject;
            if (e.LeftButton != MouseButtonState.Pressed || !drawingCanvas.IsMouseCaptured || graphics == null)
            {
                // Not dragging: the cursor tells what a press would grab.
                Cursor cursor = HelperFunctions.DefaultCursor;
                if (graphics != null && graphics.IsSelected)
                {
                    int hit = graphics.MakeHitTest(point);
                    if (hit > 0)
                    {
                        cursor = graphics.GetHandleCursor(hit);
                    }
                    else if (hit == 0)
                    {
                        cursor = Cursors.SizeAll;
                    }
                }
                drawingCanvas.Cursor = cursor;
                return;
            }
            double dx = point.X - lastPoint.X;
            double dy = point.Y - lastPoint.Y;
            lastPoint = point;
            if (selectMode == SelectionMode.Move)
            {
                graphics.Move(dx, dy);
                drawingCanvas.Wasmove = true;
            }
            else if (selectMode == SelectionMode.Size)
            {
                (ResizeObject ?? graphics).MoveHandleTo(point, drawingCanvas.HandleNumber);
                drawingCanvas.Wasmove = true;
            }
        }

        public override void OnMouseUp(DrawingCanvas drawingCanvas, MouseButtonEventArgs e)
        {
            if (drawingCanvas.IsMouseCaptured)
            {
                if (drawingCanvas.Wasmove)
                {
                    drawingCanvas.IsDirty = true;
                }
                drawingCanvas.ReleaseMouseCapture();
            }
            selectMode = SelectionMode.None;
            ResizeObject = null;
            drawingCanvas.HandleNumber = -1;
        }

        public override void SetCursor(DrawingCanvas drawingCanvas)
        {
            drawingCanvas.Cursor = HelperFunctions.DefaultCursor;
        }
    }
}
