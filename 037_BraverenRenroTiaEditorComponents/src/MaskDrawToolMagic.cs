/*
 * Supplies a drawing-canvas tool whose mouse-down, mouse-move, mouse-up and cursor overrides all
 * have empty bodies and do not call the base class, so routing canvas events to it changes
 * nothing.
 */
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;
using System.Windows.Input;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    internal class MaskDrawToolMagic : DrawToolBase
    {
        public override void OnMouseDown(DrawingCanvasBase DrawCanvas, MouseButtonEventArgs e)
        {

        }

        public override void OnMouseMove(DrawingCanvasBase DrawCanvas, MouseEventArgs e)
        {

        }

        public override void OnMouseUp(DrawingCanvasBase DrawCanvas, MouseButtonEventArgs e)
        {

        }

        public override void SetCursor(DrawingCanvasBase DrawCanvas)
        {
        }
    }
}
