/*
 * Implements freehand drawing on a mask canvas, in one of two ways chosen on mouse down. In an
 * edit mode, a temporary freehand stroke is drawn beside the selected graph and merged into it on
 * mouse up, then removed. The edit modes are a freehand or vector multi-polygon in modify mode, an
 * unfinished brush, or a dropper being built, modified or replaced. Otherwise the press adds a
 * point to an unfinished selected freehand graph, or starts a new one and selects it. The mode
 * flags set in OnMouseDown and the stroke in _freehand are what OnMouseMove and OnMouseUp depend
 * on, so the handlers must run as one press, drag and release.
 */
#region usings

using System;
using System.Windows;
using System.Windows.Input;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;

#endregion

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents {
    internal class MaskDrawToolFreehand : DrawToolBase {
        /// <summary>
        /// Loaded once by the static constructor from a pack resource and shared by every instance.
        /// </summary>
        private static Cursor _freehandCur;

        static MaskDrawToolFreehand() {
            var uri = new Uri("pack://application:,,,/X_MovieEditorComponents;component/MaskEditor/Shape/DrawingCanvas/Freehand.cur", UriKind.Absolute);
            var info = Application.GetResourceStream(uri);
            _freehandCur = new Cursor(info.Stream);
        }

        public override void OnMouseDown(DrawingCanvasBase DrawCanvas, MouseButtonEventArgs e) {
            if( DrawCanvas is null ) {
                return;
            }

            if( e.ChangedButton != MouseButton.Left ) {
                return;
            }

            var canvas = DrawCanvas as MaskDrawingCanvas;
            GraphBase graph = canvas.GetSelectGraph();

            //筛选edit,brush ,并对其特殊处理
            var graphBruush = graph as MaskGraphBrush;
            // Only a brush that is still being built counts as brush editing.
            if( graphBruush is not null && !graphBruush.IsCompleteGraph ) {
                this._isEditBrushGraph = true;
            } else {
                this._isEditBrushGraph = false;
            }

            var graphDropper = graph as MaskGraphDropper;
            // A dropper counts as being edited when it is unfinished or is in modify or replace
            // mode.
            if( graphDropper is not null && (!graphDropper.IsCompleteGraph || graphDropper.IsInModifyMode || graphDropper.IsInReplaceMode) ) {
                this._isEditDropperGraph = true;
                // A finished dropper in replace mode is marked unfinished again. The replace flag
                // is kept and later passed to UnionMaskShape.
                if( graphDropper.IsInReplaceMode && graphDropper.IsCompleteGraph ) {
                    this._isReplaceDropperGraph = true;
                    graphDropper.IsCompleteGraph = false;
                } else {
                    this._isReplaceDropperGraph = false;
                }
            } else {
                this._isEditDropperGraph = false;
                this._isReplaceDropperGraph = false;
            }

            //绘制时获取编辑状态
            var multiGraph = graph as MaskGraphMultiPolygon;
            // Modify state is read only for multi-polygons that began as freehand or vector
            // shapes. If the view model or its mask model is missing, both flags keep the values
            // from the previous press.
            if( multiGraph is not null && (multiGraph.OrignalGraphType == (int)MultiPolygonGraphType.Freehand || multiGraph.OrignalGraphType == (int)MultiPolygonGraphType.Vector) ) {
                var editViewModel = DrawCanvas.DataContext as MaskPreviewView;
                if( editViewModel?.MaskModel is not null ) {
                    this._isModifyShape = editViewModel.MaskModel.GetIsModifyProperty();
                    this._isReplaceShape = editViewModel.MaskModel.GetIsReplaceProperty();
                }
            } else {
                this._isModifyShape = false;
                this._isReplaceShape = false;
            }

            Point mousePoint = Mouse.GetPosition(canvas);
            var helper = PublicInterface.Get<IOperatorPropertyHelper>();

            // In any edit mode the stroke is a separate freehand graph that is added but not
            // selected, so the selected graph stays the target of the edit.
            if( this._isModifyShape || this._isEditDropperGraph || this._isEditBrushGraph ) {
                this._freehand = new MaskGraphFreehand(
                    canvas, mousePoint.X, mousePoint.Y,
                    helper.GetOperatorByID(MaskShapeGuid.MaskShapeOperatorID_Freehand), canvas.EffectPosition, canvas.EffectDuraiont);
                canvas.AddGraph(this._freehand);

                DrawCanvas.CaptureMouse();
                canvas.OnRefreshDrawing();
            }
            else {
                // With no edit mode, a press on an unfinished selected freehand graph adds a
                // vertex to it. Otherwise a new freehand graph starting at the press point is
                // added and selected as the last graph.
                var curGraph = graph as MaskGraphFreehand;
                if( curGraph is not null && !curGraph.IsCompleteGraph ) {
                    curGraph.AddPoint(mousePoint);

                    canvas.OnRefreshDrawing();
                } else {
                    var lineGraph = new MaskGraphFreehand(canvas, mousePoint.X, mousePoint.Y, helper.GetOperatorByID(MaskShapeGuid.MaskShapeOperatorID_Freehand),
                        canvas.EffectPosition, canvas.EffectDuraiont);
                    canvas.AddGraph(lineGraph);
                    canvas.SelectGraph(canvas.GraphCount - 1);
                }
            }

            canvas.CaptureMouse();
        }

        public override void OnMouseMove(DrawingCanvasBase DrawCanvas, MouseEventArgs e) {
            var canvas = DrawCanvas as MaskDrawingCanvas;
            Point mousePoint = Mouse.GetPosition(DrawCanvas);
            GraphBase graph = canvas.GetSelectGraph();
            var curGraph = graph as MaskGraphFreehand;

            // Points are collected only while the left button is held. They go into the temporary
            // stroke in edit modes, or into the selected freehand graph otherwise.
            if( e.LeftButton == MouseButtonState.Pressed ) {
                if( this._isModifyShape || this._isEditDropperGraph || this._isEditBrushGraph ) {
                    this._freehand.MousePoint = mousePoint;
                    this._freehand.AddPoint(mousePoint);
                } else if( curGraph is not null ) {
                    curGraph.MousePoint = mousePoint;
                    curGraph.AddPoint(mousePoint);
                }
            }
        }

        public override void OnMouseUp(DrawingCanvasBase DrawCanvas, MouseButtonEventArgs e) {
            var canvas = DrawCanvas as MaskDrawingCanvas;
            GraphBase selectGraph = canvas.GetSelectGraph();
            var graph = selectGraph as MaskGraphMultiPolygon;
            var curGraph = selectGraph as MaskGraphFreehand;

            // Passing true to AddPoint finishes the stroke, and its result tells whether it forms
            // an actual graph. In modify mode each boundary point goes to the multi-polygon with a
            // flag that is true only for the last one: three points give false, false, true. The
            // temporary stroke is removed either way.
            if( this._isModifyShape && graph is not null ) {
                bool isActualGraph = this._freehand.AddPoint(Mouse.GetPosition(DrawCanvas), true);
                if( isActualGraph ) {
                    canvas.RemoveGraphics(this._freehand);
                    for( int i = 0 ; i < this._freehand.ActualBoundaryPointList.Count ; i++ ) {
                        graph.ModifyGraphics(this._freehand.ActualBoundaryPointList[i], i == this._freehand.ActualBoundaryPointList.Count - 1);
                    }
                } else {
                    canvas.RemoveGraphics(this._freehand);
                }

                // The multi-polygon's handles are destroyed after the modify pass, whether or not
                // the stroke was kept.
                graph.DestoryGraphHandle();
            } else if( this._isEditBrushGraph ) {
                bool isActualGraph = this._freehand.AddPoint(Mouse.GetPosition(DrawCanvas), true);
                canvas.RemoveGraphics(this._freehand);
                if( isActualGraph ) {
                    var graphBrush = selectGraph as MaskGraphBrush;
                    if( graphBrush is not null ) {
                        //迭代Brush 修改当前Mask为映射的mask
                        byte[] mask = this._freehand.GenerateMask(false);
                        Size size = this._freehand.GetPreviewContentSize();
                        int width = (int)size.Width;
                        int height = (int)size.Height;
                        graphBrush.AddMaskShape(mask, width, height);
                        graphBrush.RefreshGraph();
                    }
                }
            } else if( this._isEditDropperGraph ) {
                bool isActualGraph = this._freehand.AddPoint(Mouse.GetPosition(DrawCanvas), true);
                canvas.RemoveGraphics(this._freehand);

                var graphDropper = selectGraph as MaskGraphDropper;
                if( isActualGraph && graphDropper is not null ) {
                    byte[] mask = this._freehand.GenerateMask(false);
                    Size size = this._freehand.GetPreviewContentSize();
                    int width = (int)size.Width;
                    int height = (int)size.Height;
                    // The stroke's mask is merged into the dropper with the replace flag from
                    // mouse down. The dropper then redraws and syncs to its property.
                    graphDropper.UnionMaskShape(mask, width, height, this._isReplaceDropperGraph);
                    graphDropper.UpdateGraph();
                    graphDropper.AsynToProperty();
                }
            } else if( curGraph is not null ) {
                // A plain freehand graph that finishes as an actual graph is redrawn and synced to
                // its property. Otherwise it is removed from the canvas.
                bool isActualGraph = curGraph.AddPoint(Mouse.GetPosition(DrawCanvas), true);
                if( isActualGraph ) {
                    curGraph.RefreshDrawing();
                    curGraph.AsynToProperty();
                } else {
                    canvas.RemoveGraphics(curGraph);
                }
            }

            DrawCanvas.ReleaseMouseCapture();
        }

        public override void SetCursor(DrawingCanvasBase DrawCanvas) {
            if( DrawCanvas is null ) {
                return;
            }

            var canvas = DrawCanvas as MaskDrawingCanvas;
            canvas.Cursor = _freehandCur;
        }

        #region Helper Member

        /// <summary>
        /// Mode flags set on each left-button press and read by the move and up handlers of the
        /// same stroke.
        /// </summary>
        private bool _isModifyShape, _isReplaceShape;
        private bool _isEditBrushGraph;
        private bool _isEditDropperGraph;
        private bool _isReplaceDropperGraph;

        /// <summary>
        /// Temporary stroke, created only in edit modes. It is added to the canvas for display and
        /// removed again on mouse up.
        /// </summary>
        private MaskGraphFreehand _freehand;

        #endregion //Helper Member
    }
}
