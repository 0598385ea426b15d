/*
 * Adds a triangle when the canvas shows the tool cursor on press, and otherwise hands press, move
 * and release to MontageTemplateToolShapeModify. The new triangle starts as a one-unit square at
 * the press point with the canvas's size, line width, colour and scale, and takes its aspect ratio
 * from the preview content rectangle's width over height. MouseMove's no-mode branch skips
 * SetPoint when the canvas Tool is Triangle, so that branch does not stretch it. A release without
 * capture falls back to ToolTriangle's handler.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Braveren.RenroTia.EditorComponents.Util.DrawCanvas;

namespace MontageTemplateEditor
{
    public class MontageTemplateToolTriangle : ToolTriangle
    {
        public override void OnMouseDown(DrawingCanvas drawingCanvas, MouseButtonEventArgs e)
        {
            // Both flags are cleared on every press, so only a later drag on an existing shape
            // sets them again.
            drawingCanvas.Wasmove = false;
            (drawingCanvas as MontageTemplateDrawingCanvas).IsModifyShape = false;
            // Matches only when hover left the tool cursor, away from handles and selected bodies.
            if (drawingCanvas.Cursor == ToolCursor)
            {
                this.SetMosueDownPoint(drawingCanvas, e);

                MontageTemplateGraphicsTriangle selectedGraphics = new MontageTemplateGraphicsTriangle(m_MouseDownPoint.X, m_MouseDownPoint.Y, m_MouseDownPoint.X + 1,
                    m_MouseDownPoint.Y + 1, drawingCanvas.ActualWidth, drawingCanvas.ActualHeight, drawingCanvas.LineWidth, drawingCanvas.ObjectColor, drawingCanvas.ActualScale);
                MontageTemplateDrawingCanvas mainDrawingCanvas = drawingCanvas as MontageTemplateDrawingCanvas;
                selectedGraphics.AspectRatio = mainDrawingCanvas.PreviewContentRectWidth / mainDrawingCanvas.PreviewContentRectHeight;
                ToolObject.AddNewObject(drawingCanvas, selectedGraphics);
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
