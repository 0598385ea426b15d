/*
 * Pointer tool for the montage template canvas that never draws. Every press, move and release
 * goes to MontageTemplateToolShapeModify with the default cursor, and the base ToolPointer handles
 * a release only when that helper returns false.
 */
using Braveren.RenroTia.EditorComponents.Util.DrawCanvas;
using System.Windows;
using System.Windows.Input;

namespace MontageTemplateEditor
{
    public class MontageTemplateToolPointer : ToolPointer
    {
        public override void OnMouseDown(DrawingCanvas drawingCanvas, MouseButtonEventArgs e)
        {
            drawingCanvas.Wasmove = false; ;
            ((MontageTemplateDrawingCanvas)drawingCanvas).IsModifyShape = false;
            MontageTemplateToolShapeModify.MouseDown(drawingCanvas, e);
        }

        public override void OnMouseMove(DrawingCanvas drawingCanvas, MouseEventArgs e)
        {
            // No press point is recorded by this tool, so the origin (0, 0) is passed in its
            // place.
            MontageTemplateToolShapeModify.MouseMove(drawingCanvas, e, HelperFunctions.DefaultCursor, new Point(0, 0));
        }

        public override void OnMouseUp(DrawingCanvas drawingCanvas, MouseButtonEventArgs e)
        {
            if (!MontageTemplateToolShapeModify.MouseUp(drawingCanvas, e, HelperFunctions.DefaultCursor))
            {
                base.OnMouseUp(drawingCanvas, e);
            }
        }
    }
}
