/*
 * A mask tool whose mouse handlers do nothing; choosing it only sets the arrow cursor on a
 * non-null canvas.
 */
using System.Windows;
using System.Windows.Input;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    internal class MaskDrawToolImport : DrawToolBase
    {
        #region override methods

        /// <summary>
        /// Presses, drags and releases are ignored with this tool, so no graph is created or
        /// changed through it.
        /// </summary>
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
            if( DrawCanvas is null )
            {
                return;
            }

            DrawCanvas.Cursor = Cursors.Arrow;
        }

        #endregion
    }
}
