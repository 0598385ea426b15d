/*
 * Ellipse tool for the montage template canvas. A press while the tool cursor shows adds a new 1
 * by 1 ellipse at the press point, with its aspect ratio taken from the preview content. Other
 * presses, every move and every release go to MontageTemplateToolShapeModify, and the base ellipse
 * tool handles a release only when that helper's MouseUp returns false.
 */
using Braveren.RenroTia.EditorComponents.Util.DrawCanvas;
using System.Windows;
using System.Windows.Input;

namespace MontageTemplateEditor
{
    public class MontageTemplateToolEllipse : ToolEllipse
    {
        public override void OnMouseDown(DrawingCanvas drawingCanvas, MouseButtonEventArgs e)
        {
            // Both flags are cleared on every press, and the hard cast throws if the canvas is not
            // a MontageTemplateDrawingCanvas.
            drawingCanvas.Wasmove = false;
            ((MontageTemplateDrawingCanvas)drawingCanvas).IsModifyShape = false;
            // if drawing
            if (drawingCanvas.Cursor == ToolCursor)
            {
                SetMosueDownPoint(drawingCanvas, e);

                // setup new ellipse
                MontageTemplateGraphicsEllipse ellipse = new MontageTemplateGraphicsEllipse(m_MouseDownPoint.X, m_MouseDownPoint.Y, m_MouseDownPoint.X + 1, m_MouseDownPoint.Y + 1, drawingCanvas.ActualWidth, drawingCanvas.ActualHeight, drawingCanvas.LineWidth, drawingCanvas.ObjectColor, drawingCanvas.ActualScale);
                MontageTemplateDrawingCanvas canvas = drawingCanvas as MontageTemplateDrawingCanvas;
                // The ratio is width over height as doubles, e.g. 1920 by 1080 gives about 1.78; a
                // zero height yields infinity rather than an exception.
                ellipse.AspectRatio = (double)canvas.PreviewContentRectWidth / (double)canvas.PreviewContentRectHeight;//修改初始宽高比
                // Put the new ellipse on the drawing canvas
                ToolObject.AddNewObject(drawingCanvas, ellipse);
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
