/*
 * Moon tool for the montage template canvas. A press with the tool cursor showing makes a moon at
 * the press point, starting one unit wide and high, and gives it the preview content's aspect
 * ratio. Any other press, plus every move and release, goes to MontageTemplateToolShapeModify;
 * only when its MouseUp returns false does the base moon tool handle the release.
 */
using Braveren.RenroTia.EditorComponents.Util.DrawCanvas;
using System.Windows;
using System.Windows.Input;

namespace MontageTemplateEditor
{
    public class MontageTemplateToolMoon : ToolMoon
    {
        public override void OnMouseDown(DrawingCanvas drawingCanvas, MouseButtonEventArgs e)
        {
            // Both flags are reset before choosing between drawing and modifying; the cast throws
            // if the canvas has the wrong type.
            drawingCanvas.Wasmove = false;
            ((MontageTemplateDrawingCanvas)drawingCanvas).IsModifyShape = false;
            // if drawing
            if (drawingCanvas.Cursor == ToolCursor)
            {
                SetMosueDownPoint(drawingCanvas, e);

                // setup new shape
                MontageTemplateGraphicsMoon moon = new MontageTemplateGraphicsMoon(m_MouseDownPoint.X, m_MouseDownPoint.Y, m_MouseDownPoint.X + 1, m_MouseDownPoint.Y + 1, drawingCanvas.ActualWidth, drawingCanvas.ActualHeight, drawingCanvas.LineWidth, drawingCanvas.ObjectColor, drawingCanvas.ActualScale);
                MontageTemplateDrawingCanvas canvas = drawingCanvas as MontageTemplateDrawingCanvas;
                // The ratio is width divided by height, e.g. 800 by 600 gives about 1.33; a zero
                // height gives infinity.
                moon.AspectRatio = (double)canvas.PreviewContentRectWidth / (double)canvas.PreviewContentRectHeight;//修改初始宽高比
                // Put the new shape on the drawing canvas
                ToolObject.AddNewObject(drawingCanvas, moon);
            }
            else
            {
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
