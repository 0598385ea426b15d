using System.Windows.Input;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// A tool of a DrawingCanvasBase: the canvas hands it its mouse events.
    /// </summary>
    public abstract class DrawToolBase
    {
        public virtual void OnMouseDown(DrawingCanvasBase DrawCanvas, MouseButtonEventArgs e)
        {
        }

        public virtual void OnMouseMove(DrawingCanvasBase DrawCanvas, MouseEventArgs e)
        {
        }

        public virtual void OnMouseUp(DrawingCanvasBase DrawCanvas, MouseButtonEventArgs e)
        {
        }

        public virtual void SetCursor(DrawingCanvasBase DrawCanvas)
        {
        }
    }
}
