using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Braveren.RenroTia.EditorComponents.Util.DrawCanvas
{
    /// <summary>
    /// Base of the tools that draw a new shape: a press makes the shape at the pointer, dragging
    /// stretches it from the press point, and the release ends the drawing. The canvas holds one
    /// shape, so a new one replaces the old.
    /// </summary>
    public abstract class ToolObject : Tool
    {
        protected Cursor ToolCursor = Cursors.Cross;
        protected Point m_MouseDownPoint;

        protected void SetMosueDownPoint(DrawingCanvas drawingCanvas, MouseButtonEventArgs e)
        {
            m_MouseDownPoint = e.GetPosition(drawingCanvas);
        }

        /// <summary>
        /// Puts a newly made shape on the canvas, selected and clipped to it, and captures the mouse
        /// for the drag that sizes it.
        /// </summary>
        public static void AddNewObject(DrawingCanvas drawingCanvas, GraphicsBase graphics)
        {
            HelperFunctions.UnselectAll(drawingCanvas);
            graphics.IsSelected = true;
            graphics.Clip = new RectangleGeometry(new Rect(0, 0, drawingCanvas.ActualWidth, drawingCanvas.ActualHeight));
            drawingCanvas.GraphicsObject = graphics;
            drawingCanvas.CaptureMouse();
        }

        public override void OnMouseMove(DrawingCanvas drawingCanvas, MouseEventArgs e)
        {
            drawingCanvas.Cursor = ToolCursor;
            GraphicsBase graphics = drawingCanvas.GraphicsObject;
            if (e.LeftButton == MouseButtonState.Pressed && drawingCanvas.IsMouseCaptured && graphics != null)
            {
                Stretch(graphics, e.GetPosition(drawingCanvas));
                drawingCanvas.Wasmove = true;
            }
        }

        public override void OnMouseUp(DrawingCanvas drawingCanvas, MouseButtonEventArgs e)
        {
            if (drawingCanvas.IsMouseCaptured)
            {
                drawingCanvas.IsDirty = true;
                drawingCanvas.ReleaseMouseCapture();
            }
        }

        public override void SetCursor(DrawingCanvas drawingCanvas)
        {
            drawingCanvas.Cursor = ToolCursor;
        }

        /// <summary>
        /// Stretches the new shape from the press point to the pointer: a framed shape spans the
        /// two points, a line moves its end (handle 2).
        /// </summary>
        protected virtual void Stretch(GraphicsBase graphics, Point point)
        {
            GraphicsRectangleBase framed = graphics as GraphicsRectangleBase;
            if (framed != null)
            {
                framed.SetPoint(m_MouseDownPoint, point);
            }
            else
            {
                graphics.MoveHandleTo(point, 2);
            }
        }
    }
}
