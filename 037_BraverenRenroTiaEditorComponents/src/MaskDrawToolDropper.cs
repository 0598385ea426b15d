/*
 * Magic-wand mask tool driven by mouse and key state on a MaskDrawingCanvas. A left press must
 * land inside the preview area, or inside the object area when object content is set and object
 * preview is enabled. Such a press edits the selected MaskGraphDropper or starts a new one. It can
 * also start a temporary dropper whose result is merged on release into a selected multipolygon,
 * freehand or brush graph. The per-press flags set in OnMouseDown decide what OnMouseUp does.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    using Braveren.TaltaNia;
    using Braveren.RenroTia.ElromexTools;

    class MaskDrawToolDropper : DrawToolBase
    {
        /// <summary>
        /// Tolerance passed to every AddPoint and RemovePoint call and to every MaskGraphDropper
        /// constructor in this class.
        /// </summary>
        public int DropTolerance = 10;

        /// <summary>
        /// Cursors are loaded once from resources in the constructor and reused by SetCursor.
        /// </summary>
        private Cursor _dropNormalCur;
        private Cursor _dropAddCur;
        private Cursor _dropSubCur;
        //line on Drop Area, valid op in line
        private bool _isEffectivePoint;
        /// <summary>
        /// Read from the mask model on a press when a dropper is selected, and cleared when another
        /// graph is selected. SetCursor also refreshes _isReplaceShape on every call.
        /// </summary>
        private bool _isModifyShape = false;
        private bool _isReplaceShape = false;
        /// <summary>
        /// Per-press flags, reset at the start of OnMouseDown. OnMouseUp checks multipolygon, then
        /// freehand, then brush, and acts on the first flag that is set.
        /// </summary>
        private bool _isModifyMultiPolygon = false;
        private bool _isEditBrushGraph = false;
        private bool _isEditFreehandGraph = false;
        /// <summary>
        /// Temporary dropper created for multipolygon, freehand or brush edits. OnMouseUp removes
        /// it from the canvas and reads its result back.
        /// </summary>
        private MaskGraphDropper _dropper;
        public MaskDrawToolDropper()
            : base()
        {
            // Magic wand cursors
            var dropNormalCurUri = new Uri(@"pack://application:,,,/X_MovieEditorComponents;component/MaskEditor/Shape/DrawingCanvas/MagicWandNormal.cur", UriKind.Absolute);
            var dropNormalCurSri = Application.GetResourceStream(dropNormalCurUri);
            _dropNormalCur = new Cursor(dropNormalCurSri.Stream);

            var dropAddCurUri = new Uri(@"pack://application:,,,/X_MovieEditorComponents;component/MaskEditor/Shape/DrawingCanvas/MagicWandAdd.cur", UriKind.Absolute);
            var dropAddCurSri = Application.GetResourceStream(dropAddCurUri);
            _dropAddCur = new Cursor(dropAddCurSri.Stream);

            var dropSubCurUri = new Uri(@"pack://application:,,,/X_MovieEditorComponents;component/MaskEditor/Shape/DrawingCanvas/MagicWandSub.cur", UriKind.Absolute);
            var dropSubCurSri = Application.GetResourceStream(dropSubCurUri);
            _dropSubCur = new Cursor(dropSubCurSri.Stream);
        }

        /// <summary>
        /// Handles only left presses. With a complete dropper selected and neither modify nor
        /// replace set, the dropper branch is skipped and every type check below fails. A new
        /// dropper is then created unless Shift is held.
        /// </summary>
        public override void OnMouseDown(DrawingCanvasBase DrawCanvas, MouseButtonEventArgs e)
        {
            // These flags are cleared before any early return, so a press outside the preview
            // leaves OnMouseUp nothing to merge.
            _isEffectivePoint = false;
            _isModifyMultiPolygon = false;
            _isEditFreehandGraph = false;
            _isEditBrushGraph = false;
            if (DrawCanvas == null)
            {
                return;
            }
            if (e.ChangedButton != MouseButton.Left)
            {
                return;
            }

            MaskDrawingCanvas canvas = DrawCanvas as MaskDrawingCanvas;

            GraphBase curSelectGraph = canvas.GetSelectGraph();
            var curGraph = curSelectGraph as MaskGraphDropper;
            if (curGraph != null)
            {
                MaskPreviewView view = DrawCanvas.DataContext as MaskPreviewView;
                if (view != null && view.MaskModel != null)
                {
                    _isModifyShape = view.MaskModel.GetIsModifyProperty();
                    _isReplaceShape = view.MaskModel.GetIsReplaceProperty();
                }
            }
            else
            {
                _isModifyShape = false;
                _isReplaceShape = false;
            }

            var position = Mouse.GetPosition(canvas);

            MaskPreviewView previewView = canvas.PreviewView;
            bool mouseInPreview = true;
            // When object content is set and object preview is enabled, the hit test uses the
            // object rectangle instead of the preview rectangle.
            if (previewView != null && previewView.MaskModel.IsMaskObjectSetContent && previewView.MaskModel.IsObjectPreviewEnable)
            {
                mouseInPreview = canvas.MouseInMaskObjectRect(position);
            }
            else
            {
                mouseInPreview = canvas.MouseInMaskPreviewRect(position);
            }

            if (!mouseInPreview)
            {
                return;
            }

            _isEffectivePoint = true;

            var graphBase = canvas.GetSelectGraph();
            if (graphBase is MaskGraphDropper)
            {
                var dropper = graphBase as MaskGraphDropper;
                // An incomplete dropper, or any dropper while modify is on, is edited in place.
                // Ctrl adds a point with false, Shift removes one, and a plain click adds with
                // true. Ctrl wins when both keys are held.
                if (!dropper.IsCompleteGraph || _isModifyShape)
                {
                    if (_isCtrlKeyDown)
                        dropper.AddPoint(position, false, DropTolerance);
                    else if (_isShiftKeyDown)
                        dropper.RemovePoint(position, DropTolerance);
                    else
                        dropper.AddPoint(position, true, DropTolerance);
                    canvas.OnRefreshDrawing();
                    return;
                }
                else if (_isReplaceShape)
                {
                    // Replace on a complete dropper starts over from this point and reopens the
                    // graph by clearing IsCompleteGraph.
                    dropper.AddPoint(position, true, DropTolerance);
                    dropper.IsCompleteGraph = false;
                    canvas.OnRefreshDrawing();
                    return;
                }
            }

            var multipolygon = graphBase as MaskGraphMultiPolygon;
            // Only multipolygons whose original type is 3 or 4 take the modify flag from the
            // model.
            if (multipolygon != null && (multipolygon.OrignalGraphType == 4 || multipolygon.OrignalGraphType == 3))
            {
                MaskPreviewView view = DrawCanvas.DataContext as MaskPreviewView;
                if (view != null && view.MaskModel != null)
                {
                    _isModifyMultiPolygon = view.MaskModel.GetIsModifyProperty();
                }
            }
            else
            {
                _isModifyMultiPolygon = false;
            }
            var freehand = graphBase as MaskGraphFreehand;
            if (freehand != null && !freehand.IsCompleteGraph)
            {
                _isEditFreehandGraph = true;
            }
            else
            {
                _isEditFreehandGraph = false;
            }

            var brush = graphBase as MaskGraphBrush;
            if (brush != null && !brush.IsCompleteGraph)
            {
                _isEditBrushGraph = true;
            }
            else
            {
                _isEditBrushGraph = false;
            }
            // Unlike the new-dropper path below, this operator is not passed through
            // AsyncSubPropName. This dropper lives only until OnMouseUp removes it.
            if (_isModifyMultiPolygon || _isEditFreehandGraph || _isEditBrushGraph)
            {
                IOperatorPropertyHelper FXHelper = PublicInterface.Get<IOperatorPropertyHelper>();
                IOperatorProperty dropperOp = FXHelper.GetOperatorByID(MaskShapeGuid.MaskShapeOperatorID_Dropper);
                _dropper = new MaskGraphDropper(canvas, dropperOp, canvas.EffectPosition, canvas.EffectDuraiont, 0, 0, new byte[0], DropTolerance);
                _dropper.AddPoint(position, true, DropTolerance);
                canvas.AddGraph(_dropper);
                canvas.CaptureMouse();
                canvas.OnRefreshDrawing();
                return;
            }

            // A fresh dropper is started only when modify, replace and Shift are all off, so Shift
            // alone never creates one.
            if (!(_isModifyShape || _isReplaceShape || _isShiftKeyDown))
            {
                IOperatorPropertyHelper FXHelper = PublicInterface.Get<IOperatorPropertyHelper>();
                IOperatorProperty dropperOp = FXHelper.GetOperatorByID(MaskShapeGuid.MaskShapeOperatorID_Dropper);

                dropperOp = canvas.AsyncSubPropName(dropperOp, false);
                var dropper = new MaskGraphDropper(canvas, dropperOp, canvas.EffectPosition, canvas.EffectDuraiont, 0, 0, new byte[0], DropTolerance);
                dropper.AddPoint(position, true, DropTolerance);
                canvas.AddGraph(dropper);
                // Selects index GraphCount - 1, the last graph. The canvas then captures the mouse
                // and updates its combination and group state.
                canvas.SelectGraph(canvas.GraphCount - 1);
                canvas.CaptureMouse();
                canvas.SyncGraphCombination();
                canvas.SetUpdateCurGroupPositionIsExpended();
            }
        }

        /// <summary>
        /// Only while Shift is held, asks the selected dropper to highlight the drop under the
        /// pointer. All other moves are ignored.
        /// </summary>
        public override void OnMouseMove(DrawingCanvasBase DrawCanvas, MouseEventArgs e)
        {
            MaskDrawingCanvas canvas = DrawCanvas as MaskDrawingCanvas;
            if (_isShiftKeyDown)
            {
                Point position = Mouse.GetPosition(canvas);
                GraphBase curSelectGraph = canvas.GetSelectGraph();
                if (curSelectGraph is MaskGraphDropper)
                {
                    var dropper = curSelectGraph as MaskGraphDropper;
                    dropper.HighLightDrop(position, _isShiftKeyDown);
                }
            }
        }

        /// <summary>
        /// Releases capture first. If the press was inside the preview, it pushes the selected
        /// dropper to its property. Otherwise it merges the temporary dropper into the graph chosen
        /// at press time.
        /// </summary>
        public override void OnMouseUp(DrawingCanvasBase DrawCanvas, MouseButtonEventArgs e)
        {
            DrawCanvas.ReleaseMouseCapture();
            MaskDrawingCanvas canvas = DrawCanvas as MaskDrawingCanvas;
            GraphBase curSelectGraph = canvas.GetSelectGraph();
            if (curSelectGraph != null && curSelectGraph is MaskGraphDropper && _isEffectivePoint)
            {
                (curSelectGraph as MaskGraphDropper).AsynToProperty();
                return;
            }

            // Each branch removes the temporary dropper from the canvas and stops its rendering
            // before copying its result out.
            if (_isModifyMultiPolygon)
            {
                var curGraph = curSelectGraph as MaskGraphMultiPolygon;
                canvas.RemoveGraphics(_dropper);
                _dropper.StopRendering();
                if (curGraph != null)
                {
                    for (int i = 0; i < _dropper.ActualContorsPointList.Count; i++)
                    {

                        // Only the last contour is passed true. With three contours the calls get
                        // false, false, true.
                        curGraph.ModifyGraphics(_dropper.ActualContorsPointList[i], (i == _dropper.ActualContorsPointList.Count - 1) ? true : false);

                    }
                }
            }
            else if (_isEditFreehandGraph)
            {
                var curGraph = curSelectGraph as MaskGraphFreehand;
                canvas.RemoveGraphics(_dropper);
                _dropper.StopRendering();
                if (curGraph != null)
                {
                    // Freehand graphs take the whole contour list at once, then rebuild and push
                    // to their property.
                    curGraph.AddToBoundaryPointList(_dropper.ActualContorsPointList, false);
                    curGraph.UpdateGraph();
                    curGraph.AsynToProperty();
                }
            }
            else if (_isEditBrushGraph)
            {
                var curGraph = curSelectGraph as MaskGraphBrush;
                canvas.RemoveGraphics(_dropper);
                _dropper.StopRendering();
                if (curGraph != null)
                {
                    int outWidth = 0;
                    int outHeight = 0;
                    // The mask bytes come back with their width and height through the ref
                    // arguments, and all three go to the brush.
                    byte[] mask = _dropper.GetMaskShapeData(ref outWidth, ref outHeight);
                    curGraph.AddMaskShape(mask, outWidth, outHeight);
                    curGraph.RefreshGraph();
                }
            }
        }

        /// <summary>
        /// True when the last left press landed inside the active preview or object area.
        /// </summary>
        public bool IsEffectivePoint
        {
            get { return _isEffectivePoint; }
        }

        /// <summary>
        /// Inside the hit area, Ctrl shows the add cursor and Shift the subtract cursor unless
        /// replace is on; otherwise the normal wand shows. Outside the hit area it falls back to
        /// the arrow.
        /// </summary>
        public override void SetCursor(DrawingCanvasBase DrawCanvas)
        {
            MaskDrawingCanvas canvas = DrawCanvas as MaskDrawingCanvas;
            if (canvas == null) return;
            MaskPreviewView previewView = canvas.PreviewView;
            Point position = Mouse.GetPosition(canvas);
            MaskPreviewView view = DrawCanvas.DataContext as MaskPreviewView;
            if (view != null && view.MaskModel != null)
            {
                _isReplaceShape = view.MaskModel.GetIsReplaceProperty();
            }

            bool mouseInPreview = true;
            if (previewView != null && previewView.MaskModel.IsMaskObjectSetContent && previewView.MaskModel.IsObjectPreviewEnable)
            {
                mouseInPreview = canvas.MouseInMaskObjectRect(position);
            }
            else
            {
                mouseInPreview = canvas.MouseInMaskPreviewRect(position);
            }

            if (mouseInPreview)
            {
                if (_isCtrlKeyDown && !_isReplaceShape)
                {
                    DrawCanvas.Cursor = _dropAddCur;
                    return;
                }
                else if (_isShiftKeyDown && !_isReplaceShape)
                {
                    DrawCanvas.Cursor = _dropSubCur;
                    return;
                }
                else
                {
                    DrawCanvas.Cursor = _dropNormalCur;
                    return;
                }

            }

            DrawCanvas.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Reads the keyboard on every access rather than storing state, so the value can differ
        /// between a press and its release.
        /// </summary>
        private bool _isCtrlKeyDown
        {
            get { return Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl); }
        }

        private bool _isShiftKeyDown
        {
            get {  return Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift); }
        }
    }
}
