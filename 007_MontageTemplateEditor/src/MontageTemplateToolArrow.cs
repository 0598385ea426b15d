/*
 * Mouse tool that places arrows on the montage template canvas. A press while the canvas shows
 * this tool's cursor creates a tiny arrow at the press point, sets its aspect ratio from the
 * preview rectangle, and adds it. Other presses, all moves, and releases are routed through
 * MontageTemplateToolShapeModify, and the base tool handles a release only when that helper
 * declines it.
 */
using System.Windows;
using System.Windows.Input;
using Braveren.RenroTia.EditorComponents.Util.DrawCanvas;

namespace MontageTemplateEditor
{
    public class MontageTemplateToolArrow : ToolArrow
    {
        public override void OnMouseDown(DrawingCanvas drawingCanvas, MouseButtonEventArgs e)
        {
            // Each press resets the move flag and the modify state. The cast requires the canvas
            // to be a MontageTemplateDrawingCanvas.
            drawingCanvas.Wasmove = false;
            (drawingCanvas as MontageTemplateDrawingCanvas).IsModifyShape = false;
            if (drawingCanvas.Cursor == this.ToolCursor)
            {
                SetMosueDownPoint(drawingCanvas, e);

                // Right and bottom sit one pixel past the press point, so the new arrow starts
                // with a 1×1 nonzero box.
                MontageTemplateGraphicsArrow graphicsObject = new MontageTemplateGraphicsArrow(m_MouseDownPoint.X, m_MouseDownPoint.Y, m_MouseDownPoint.X + 1, m_MouseDownPoint.Y + 1, drawingCanvas.ActualWidth, drawingCanvas.ActualHeight, drawingCanvas.LineWidth, drawingCanvas.ObjectColor, drawingCanvas.ActualScale);
                // 横纵比 新用属性
                MontageTemplateDrawingCanvas canvas = drawingCanvas as MontageTemplateDrawingCanvas;
                // Width divided by height of the preview content rectangle; for example, 1920 by
                // 1080 gives about 1.78.
                graphicsObject.AspectRatio = canvas.PreviewContentRectWidth / canvas.PreviewContentRectHeight;

                AddNewObject(drawingCanvas, graphicsObject);
            }
            else
            {
                MontageTemplateToolShapeModify.MouseDown(drawingCanvas, e);
            }
        }

        public override void OnMouseMove(DrawingCanvas drawingCanvas, MouseEventArgs e)
        {
            MontageTemplateToolShapeModify.MouseMove(drawingCanvas, e, this.ToolCursor, m_MouseDownPoint);
        }

        public override void OnMouseUp(DrawingCanvas drawingCanvas, MouseButtonEventArgs e)
        {
            // The base tool's release handling runs only when the helper returns false.
            if (!MontageTemplateToolShapeModify.MouseUp(drawingCanvas, e, this.ToolCursor))
            {
                base.OnMouseUp(drawingCanvas, e);
            }            
        }
    }
}
