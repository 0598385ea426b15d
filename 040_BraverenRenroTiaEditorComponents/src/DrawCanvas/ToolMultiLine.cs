using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace Braveren.RenroTia.EditorComponents.Util.DrawCanvas
{
    /// <summary>
    /// Draws a new polyline across the canvas: its ends lie on the left and right edges, at the
    /// height of the press, and dragging moves the right end.
    /// </summary>
    public class ToolMultiLine : ToolObject
    {
        public override void OnMouseDown(DrawingCanvas drawingCanvas, MouseButtonEventArgs e)
        {
            SetMosueDownPoint(drawingCanvas, e);
            List<Point> points = new List<Point>();
            points.Add(new Point(0, m_MouseDownPoint.Y));
            points.Add(new Point(drawingCanvas.ActualWidth, m_MouseDownPoint.Y));
            AddNewObject(drawingCanvas, new GraphicsMultiLine(points,
                drawingCanvas.ActualWidth, drawingCanvas.ActualHeight, drawingCanvas.LineWidth, drawingCanvas.ObjectColor, drawingCanvas.ActualScale));
        }

        protected override void Stretch(GraphicsBase graphics, Point point)
        {
            GraphicsMultiLine multiLine = graphics as GraphicsMultiLine;
            if (multiLine != null)
            {
                graphics.MoveHandleTo(point, multiLine.PointList.Count);
            }
        }
    }
}
