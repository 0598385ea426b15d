/*
 * Starts a new arrow when the mouse is pressed, using the canvas's size, line width, color and
 * scale.
 */
using System.Windows.Input;

namespace Braveren.RenroTia.EditorComponents.Util.DrawCanvas
{
    /// <summary>
    /// Draws a new arrow.
    /// </summary>
    public class ToolArrow : ToolObject
    {
        public override void OnMouseDown(DrawingCanvas drawingCanvas, MouseButtonEventArgs e)
        {
            SetMosueDownPoint(drawingCanvas, e);
            // The shape's corners come from m_MouseDownPoint, read after SetMosueDownPoint runs.
            // The frame spans 1 by 1, for example (40,60) to (41,61).
            AddNewObject(drawingCanvas, new GraphicsArrow(m_MouseDownPoint.X, m_MouseDownPoint.Y, m_MouseDownPoint.X + 1, m_MouseDownPoint.Y + 1,
                drawingCanvas.ActualWidth, drawingCanvas.ActualHeight, drawingCanvas.LineWidth, drawingCanvas.ObjectColor, drawingCanvas.ActualScale));
        }
    }
}
