/*
 * A rectangle tool for the montage canvas. A mouse down with the tool cursor adds a 1-by-1
 * rectangle at the press point; any other press, and every move and release, goes to the shared
 * shape-modify handler, and the base release runs only when that handler does not take it.
 */
using System.Windows;
using System.Windows.Input;
using Braveren.RenroTia.EditorComponents.Util.DrawCanvas;

namespace MontageTemplateEditor
{
    public class MontageTemplateToolRectangle : ToolRectangle
    {
        public override void OnMouseDown(DrawingCanvas drawingCanvas, MouseButtonEventArgs e)
        {
            // Both flags are cleared on every press; the cast means this tool expects a
            // MontageTemplateDrawingCanvas.
            drawingCanvas.Wasmove = false;
            (drawingCanvas as MontageTemplateDrawingCanvas).IsModifyShape = false;

            if (drawingCanvas.Cursor == ToolCursor)
            {
                SetMosueDownPoint(drawingCanvas, e);

                // The new shape starts one unit wide and high at the press point and is sized by
                // the moves that follow.
                MontageTemplateGraphicsRectangle graphicsRectangle = new MontageTemplateGraphicsRectangle(m_MouseDownPoint.X, m_MouseDownPoint.Y, m_MouseDownPoint.X + 1, m_MouseDownPoint.Y + 1,
                    drawingCanvas.ActualWidth, drawingCanvas.ActualHeight, drawingCanvas.LineWidth, drawingCanvas.ObjectColor, drawingCanvas.ActualScale);


                MontageTemplateDrawingCanvas canvas = drawingCanvas as MontageTemplateDrawingCanvas;

                // The shape takes the preview content's aspect ratio, for example 1920 / 1080 ≈
                // 1.78.
                graphicsRectangle.AspectRatio = canvas.PreviewContentRectWidth / canvas.PreviewContentRectHeight;

                ToolObject.AddNewObject(drawingCanvas, graphicsRectangle);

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
            // The base release runs only when the modify handler returns false.
            if (!MontageTemplateToolShapeModify.MouseUp(drawingCanvas, e, ToolCursor))
            {
                base.OnMouseUp(drawingCanvas, e);
            }
        }
    }
}
