/*
 * Line tool for the montage template canvas. A press while the tool cursor shows adds a line from
 * the press point to one unit right and down; other presses go to MontageTemplateToolShapeModify.
 * Moves and releases use that helper's MouseMove_Line and MouseUp_LineAndCurve, so, unlike the
 * shape tools, no aspect ratio is set and the base ToolLine never handles a release.
 */
using Braveren.RenroTia.EditorComponents.Util.DrawCanvas;
using System.Windows;
using System.Windows.Input;

namespace MontageTemplateEditor
{
    class MontageTemplateToolLine : ToolLine
    {
        public override void OnMouseDown(DrawingCanvas drawingCanvas, MouseButtonEventArgs e)
        {
            drawingCanvas.Wasmove = false;
            ((MontageTemplateDrawingCanvas)drawingCanvas).IsModifyShape = false;
            // if drawing
            if (drawingCanvas.Cursor == ToolCursor)
            {

                // setup location of the line
                Point startPoint = e.GetPosition(drawingCanvas);
                // The one-unit offset keeps the ends apart, e.g. a press at (10, 20) gives an end
                // at (11, 21).
                Point endPoint = new Point(startPoint.X + 1, startPoint.Y + 1);

                // setup new line
                GraphicsBase newline = new MontageTemplateGraphicsLine(startPoint, endPoint, drawingCanvas.ActualWidth, drawingCanvas.ActualHeight, drawingCanvas.LineWidth, drawingCanvas.ObjectColor, drawingCanvas.ActualScale);

                // Put the new line on the drawing canvas
                ToolObject.AddNewObject(drawingCanvas, newline);
            }
            else
            {
                MontageTemplateToolShapeModify.MouseDown(drawingCanvas, e);
            }
        }

        public override void OnMouseMove(DrawingCanvas drawingCanvas, MouseEventArgs e)
        {
            MontageTemplateToolShapeModify.MouseMove_Line(drawingCanvas, e, ToolCursor);
        }

        public override void OnMouseUp(DrawingCanvas drawingCanvas, MouseButtonEventArgs e)
        {
            // The helper's result is not checked here.
            MontageTemplateToolShapeModify.MouseUp_LineAndCurve(drawingCanvas, e, ToolCursor);
        }
    }
}
