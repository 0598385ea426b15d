using System.Windows;
using System.Windows.Input;

namespace Braveren.RenroTia.EditorComponents.Util.DrawCanvas
{
    /// <summary>
    /// Draws a new curve from the press point to where the pointer is released.
    /// </summary>
    public class ToolCurve : ToolObject
    {
        public override void OnMouseDown(DrawingCanvas drawingCanvas, MouseButtonEventArgs e)
        {
            SetMosueDownPoint(drawingCanvas, e);
            AddNewObject(drawingCanvas, new GraphicsCurve(m_MouseDownPoint, new Point(m_MouseDownPoint.X + 1, m_MouseDownPoint.Y + 1),
                drawingCanvas.ActualWidth, drawingCanvas.ActualHeight, drawingCanvas.LineWidth, drawingCanvas.ObjectColor, drawingCanvas.ActualScale));
        }
    }
}
