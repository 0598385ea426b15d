/*
 * Holds the bag to draw and the owning canvas, redraws when the bag or the canvas size changes,
 * and maps data points to screen points.
 */
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;
using System.Windows;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    internal abstract class PathGraphBase : GraphBase
    {
        public PathGraphBase(PathEditCanvas parent)
        {
            _parentDrawingCanvas = parent;
        }

        public override void OnDrawCanvasSizeChanged(SizeChangedInfo sizeInfo)
        {
            RefreshDrawing();
        }

        public virtual void SetBag(PathBag bag)
        {
            _bag = bag;
            RefreshDrawing();
        }

        /// <summary>
        /// Data coordinates from -0.5 to 0.5 span the content area, centred in the canvas. With
        /// ContentWidth 200 and ActualWidth 300, x values of -0.5, 0 and 0.5 map to 50, 150 and
        /// 250.
        /// </summary>
        protected Point DataPointToScreenPoint(Point pt)
        {
            return new Point((pt.X + 0.5) * _parentDrawingCanvas.ContentWidth + (_parentDrawingCanvas.ActualWidth - _parentDrawingCanvas.ContentWidth) / 2,
                (pt.Y + 0.5) * _parentDrawingCanvas.ContentHeight + (_parentDrawingCanvas.ActualHeight - _parentDrawingCanvas.ContentHeight) / 2);
        }

        protected PathBag _bag;
        protected PathEditCanvas _parentDrawingCanvas;
    }
}
