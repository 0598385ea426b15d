/*
 * Hosts one DrawingVisual on which a MaskPanelAssetPipItem draws an editable box over the preview,
 * and passes size changes, mouse input and new property sources on to that item. After each change
 * that can move the box, the canvas reopens the visual and has the item draw into it again. The
 * item calls back into the canvas to read the link mode and to write edited size, position and
 * rotation to the MaskModel reached through the DataContext.
 */
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class MaskPanelAssetPipCanvas : DrawingCanvasBase, INotifyPropertyChanged
    {
        private MaskPanelAssetPipItem _maskPanelAssetPipItem;

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string property)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
        }

        private DrawingVisual _drawingVisaul = new DrawingVisual();
        /// <summary>
        /// The item is created first because it keeps this canvas for pointer coordinates, mouse
        /// capture, cursor changes and model access.
        /// </summary>
        public MaskPanelAssetPipCanvas()
        {
            _maskPanelAssetPipItem = new MaskPanelAssetPipItem(this);

            AddVisualChild(_drawingVisaul);
            AddLogicalChild(_drawingVisaul);
            // Clearing the focus style stops the Focus call on each press from drawing a focus
            // rectangle around the canvas.
            FocusVisualStyle = null;
            SizeChanged += OnSizeChanged;
        }

        public void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The box geometry scales with Width and Height, so it is recomputed before the
            // redraw.
            _maskPanelAssetPipItem.RefreshPipInfo();
            RefreshDrawing();
        }

        protected override void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Focus is taken before the button test, so any press focuses the canvas even when no
            // edit starts.
            Focus();
            // Only a plain left press, with middle and right released, may start an edit.
            if (e.LeftButton != MouseButtonState.Pressed || e.MiddleButton != MouseButtonState.Released || e.RightButton != MouseButtonState.Released)
                return;
            if (_maskPanelAssetPipItem == null)
                return;
            _maskPanelAssetPipItem.OnMouseDown(e);
        }

        protected override void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (_maskPanelAssetPipItem != null)
                _maskPanelAssetPipItem.OnMouseMove(e);

            // The item marks a move as handled only when it updated the hover cursor or applied a
            // drag step, so other moves cost no redraw.
            if (e.Handled)
                RefreshDrawing();
        }

        protected override void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Middle || e.ChangedButton == MouseButton.Right)
                return;
            if (_maskPanelAssetPipItem == null)
                return;
            _maskPanelAssetPipItem.OnMouseUp(e);
        }

        public void RefreshPipInfo(ISequence sequence, IMaskPanelSource source, IOperatorProperty assetIOP, IOperatorProperty linkGroupIOP, IOperatorProperty linkShapeIOP, double position)
        {
            if (_maskPanelAssetPipItem == null)
                return;
            _maskPanelAssetPipItem.RefreshPipInfo(sequence, source, assetIOP, linkGroupIOP, linkShapeIOP, position);

            RefreshDrawing();
        }

        /// <summary>
        /// The canvas has exactly one visual child, so GetVisualChild returns it for any index.
        /// </summary>
        protected override int VisualChildrenCount { get { return 1; } }
        protected override Visual GetVisualChild(int index)
        {
            return _drawingVisaul;
        }

        private void RefreshDrawing()
        {
            if (_drawingVisaul == null)
                return;
            // RenderOpen discards the previous content and Close commits the new drawing, so each
            // refresh replaces the whole picture.
            DrawingContext drawingContext = _drawingVisaul.RenderOpen();
            Draw(drawingContext);
            drawingContext.Close();
        }

        private void Draw(DrawingContext dc)
        {
            if (dc == null)
                return;
            _maskPanelAssetPipItem.Draw(dc);
        }

        public void SetPanelAssetProperty(double sizeX, double sizeY, double positionX, double positionY, double rotateDegree)
        {
            var viewModel = this.DataContext as MaskPreviewView;
            if (viewModel == null || viewModel.MaskModel == null)
                return;

            // The final argument is always true from this path.
            viewModel.MaskModel.SetPanelAssetProeprty(sizeX, sizeY, positionX, positionY, rotateDegree, true);
        }

        public int GetLinkMode()
        {
            var viewModel = this.DataContext as MaskPreviewView;
            // -1 means no view model or no MaskModel, and the item then uses the whole canvas as
            // its link frame.
            if (viewModel == null || viewModel.MaskModel == null)
                return -1;

            return viewModel.MaskModel.CurLinkAssetMode;
        }
    }
}
