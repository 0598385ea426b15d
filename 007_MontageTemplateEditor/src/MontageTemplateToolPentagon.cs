/*
 * Pentagon tool for the montage template canvas. A press while the tool cursor shows creates a 1
 * by 1 pentagon at the press point, with the preview content's aspect ratio. Other presses are
 * sent to MontageTemplateToolShapeModify, as are all moves and releases; the base pentagon tool
 * deals with a release only when that helper's MouseUp returns false.
 */
using Braveren.RenroTia.EditorComponents.Util.DrawCanvas;
using System.Windows;
using System.Windows.Input;

namespace MontageTemplateEditor
{
    public class MontageTemplateToolPentagon : ToolPentagon
    {
        public override void OnMouseDown(DrawingCanvas drawingCanvas, MouseButtonEventArgs e)
        {
            // This is cleared on each press, and the cast throws for a canvas that is not a
            // MontageTemplateDrawingCanvas.
            drawingCanvas.Wasmove = false;
            ((MontageTemplateDrawingCanvas)drawingCanvas).IsModifyShape = false;
            // if drawing
            if (drawingCanvas.Cursor == ToolCursor)
            {
                SetMosueDownPoint(drawingCanvas, e);

                // setup new shape
                MontageTemplateGraphicsPentagon pentagon = new MontageTemplateGraphicsPentagon(m_MouseDownPoint.X, m_MouseDownPoint.Y, m_MouseDownPoint.X + 1, m_MouseDownPoint.Y + 1, drawingCanvas.ActualWidth, drawingCanvas.ActualHeight, drawingCanvas.LineWidth, drawingCanvas.ObjectColor, drawingCanvas.ActualScale);
                MontageTemplateDrawingCanvas canvas = drawingCanvas as MontageTemplateDrawingCanvas;
                // The ratio is width over height, e.g. 1600 by 900 gives about 1.78; a zero height
                // yields infinity.
                pentagon.AspectRatio = (double)canvas.PreviewContentRectWidth / (double)canvas.PreviewContentRectHeight;//修改初始宽高比
                // Put the new shape on the drawing canvas
                ToolObject.AddNewObject(drawingCanvas, pentagon);
            }
            else
            {
                // Without the tool cursor nothing is created, and the press is handed to the
                // shared modify helper.
                MontageTemplateToolShapeModify.MouseDown(drawingCanvas, e);
            }
        }

        public override void OnMouseMove(DrawingCanvas drawingCanvas, MouseEventArgs e)
        {
            MontageTemplateToolShapeModify.MouseMove(drawingCanvas, e, ToolCursor, m_MouseDownPoint);
        }

        public override void OnMouseUp(DrawingCanvas drawingCanvas, MouseButtonEventArgs e)
        {
            if (!MontageTemplateToolShapeModify.MouseUp(drawingCanvas, e, ToolCursor))
            {
                base.OnMouseUp(drawingCanvas, e);
            }
        }
    }
}
