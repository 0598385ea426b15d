using System.Windows.Input;

namespace Braveren.RenroTia.EditorComponents.Util.DrawCanvas
{
    /// <summary>
    /// A tool of the drawing canvas: the canvas hands the current tool its left button and mouse
    /// move events.
    /// </summary>
    public abstract class Tool
    {
        public abstract void OnMouseDown(DrawingCanvas drawingCanvas, MouseButtonEventArgs e);

        public abstract void OnMouseMove(DrawingCanvas drawingCanvas, MouseEventArgs e);

        public abstract void OnMouseUp(DrawingCanvas drawingCanvas, MouseButtonEventArgs e);

        public abstract void SetCursor(DrawingCanvas drawingCanvas);
    }
}
