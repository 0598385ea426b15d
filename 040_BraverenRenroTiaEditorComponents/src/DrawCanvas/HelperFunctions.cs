/*
 * Gives the drawing tools the arrow cursor as the canvas default, and lets them select or unselect
 * every graphic on a DrawingCanvas in one call.
 */
using System.Windows.Input;

namespace Braveren.RenroTia.EditorComponents.Util.DrawCanvas
{
    /// <summary>
    /// Helpers the drawing tools share: the canvas's default cursor and selecting its graphics.
    /// </summary>
    public static class HelperFunctions
    {
        public static Cursor DefaultCursor
        {
            get { return Cursors.Arrow; }
        }

        public static void SelectAll(DrawingCanvas drawingCanvas)
        {
            SetSelected(drawingCanvas, true);
        }

        public static void UnselectAll(DrawingCanvas drawingCanvas)
        {
            SetSelected(drawingCanvas, false);
        }

        /// <summary>
        /// Visits indexes 0 to Count - 1 and sets IsSelected on each graphic. On an empty canvas
        /// nothing changes.
        /// </summary>
        private static void SetSelected(DrawingCanvas drawingCanvas, bool selected)
        {
            for (int i = 0; i < drawingCanvas.Count; i++)
            {
                drawingCanvas[i].IsSelected = selected;
            }
        }
    }
}
