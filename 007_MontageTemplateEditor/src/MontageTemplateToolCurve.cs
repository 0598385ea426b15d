/*
 * Mouse tool for curves on the montage template canvas. A press with the tool cursor adds a new
 * curve from the press point to one pixel down and to the right; any other press goes to the
 * shape-modify helper. Moves and releases always use the helper's curve and line-and-curve
 * variants, never the base tool.
 */
using System.Windows;
using System.Windows.Input;
using Braveren.RenroTia.EditorComponents.Util.DrawCanvas;

namespace MontageTemplateEditor
{
    class MontageTemplateToolCurve : ToolCurve
    {
        public override void OnMouseDown(DrawingCanvas drawingCanvas, MouseButtonEventArgs e)
        {
            // Resets the move flag and the modify state on each press; the canvas must be a
            // MontageTemplateDrawingCanvas for the cast.
            drawingCanvas.Wasmove = false;
            (drawingCanvas as MontageTemplateDrawingCanvas).IsModifyShape = false;
            if (drawingCanvas.Cursor == this.ToolCursor)
            {
                // The position comes straight from the event; this tool does not store a press
                // point the way the arrow tool does.
                Point p = e.GetPosition(drawingCanvas);

                AddNewObject(
                    drawingCanvas,
                    new MonatageTemplateGraphicsCurve(
                        p,
                        new Point(p.X + 1, p.Y + 1),
                        drawingCanvas.ActualWidth,
                        drawingCanvas.ActualHeight,
                        drawingCanvas.LineWidth,
                        drawingCanvas.ObjectColor,
                        drawingCanvas.ActualScale));
            }
            else
            {
                MontageTemplateToolShapeModify.MouseDown(drawingCanvas, e);
            }
        }

        public override void OnMouseMove(DrawingCanvas drawingCanvas, MouseEventArgs e)
        {
            // The curve-specific move handler receives only the cursor, with no stored press
            // point.
            MontageTemplateToolShapeModify.MouseMove_Curve(drawingCanvas, e, this.ToolCursor);
        }

        public override void OnMouseUp(DrawingCanvas drawingCanvas, MouseButtonEventArgs e)
        {
            // Release handling is left entirely to the helper; the base tool's OnMouseUp is never
            // called.
            MontageTemplateToolShapeModify.MouseUp_LineAndCurve(drawingCanvas, e, this.ToolCursor);
        }
    }
}
