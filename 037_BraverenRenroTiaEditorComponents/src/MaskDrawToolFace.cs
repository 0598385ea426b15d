/*
 * Drives the face-mask tool on a mask drawing canvas. Mouse events act only when the canvas has a
 * face graph selected, and the tool type is read from the preview model in the canvas's data
 * context. A left press over a hovered face part selects that face. Moving with the button up
 * switches the cursor between arrow and hand from a hit test. Releasing a face that is in replace
 * mode copies the original's name onto it and moves it into the original face's slot. CreateFace
 * adds a new face graph only after the feature flag and the face-tracking check stored in settings
 * pass, and only once the graph reports it is prepared.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;

#endregion

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents {
    internal class MaskDrawToolFace : DrawToolBase {
        public override void OnMouseDown(DrawingCanvasBase DrawCanvas, MouseButtonEventArgs e) {
            if( e.ChangedButton != MouseButton.Left ) {
                return;
            }

            if( !CanMouseOperation(out MaskShapeToolType tool, out MaskGraphFace face, DrawCanvas) ) {
                return;
            }

            // A PrepartHoverIndex of -1 means no face part is hovered. It is reset to -1 after the
            // selection, so a later press with no new hover selects nothing here.
            if( face is not null && face.PrepartHoverIndex != -1 ) {
                face.SelectFace(face.PrepartHoverIndex);

                face.PrepartHoverIndex = -1;
            }
        }

        public override void OnMouseMove(DrawingCanvasBase DrawCanvas, MouseEventArgs e) {
            // The cursor is only updated while the left button is up, so during a drag the cursor
            // set earlier stays.
            if( e.LeftButton != MouseButtonState.Released ) {
                return;
            }

            if( !CanMouseOperation(out MaskShapeToolType tool, out MaskGraphFace face, DrawCanvas) ) {
                return;
            }

            var canvas = DrawCanvas as MaskDrawingCanvas;
            if( canvas is null ) {
                return;
            }

            // Only a selected face graph gets the hit test. Any hit on the current shape shows the
            // hand cursor, and HitResult.None shows the arrow from GetFaceCursor.
            if( canvas.GetSelectGraph() is MaskGraphFace model ) {
                Point mousePoint = Mouse.GetPosition(DrawCanvas);
                BraverenDrawHitResultStruct result = canvas.MakeCurShapeHitTest(mousePoint);
                DrawCanvas.Cursor = result.Result == HitResult.None ? GetFaceCursor() : Cursors.Hand;
            }
        }

        /// <summary>
        /// Puts the replacement face into the slot of the face it replaces and keeps the original's
        /// name parameter. A null canvas or any negative index makes it return with nothing
        /// changed.
        /// </summary>
        private void ReplaceFace(MaskDrawingCanvas canvas, int newFaceIndex, int oriFaceIndex) {
            if( canvas is null || newFaceIndex < 0 || oriFaceIndex < 0 ) {
                return;
            }

            // 编辑模式下，进入Replace模式，并完成Graph时，需要替换掉当前graph，将新Shape，Clone到表情上
            var newFace = canvas.GetGraph(newFaceIndex) as MaskGraphFace;
            IOperatorPropertyHelper helper = PublicInterface.Get<IOperatorPropertyHelper>();
            var list = new List<OperatorInterpolationAction>();

            // 采集原始IOP的名称信息
            var curFace = canvas.GetGraph(oriFaceIndex) as MaskGraphFace;
            // The name is read at time zero and written back as a single SetValue keyframe at time
            // zero with no interpolation, so the new face's operator carries the same name as the
            // original.
            var parameterName = (curFace.IOP.GetParameter(EffectGuidParameterIDs.MaskParameterID_NameID).InterpolatedValue(new MTime(0d)) as TypedParameterValue<string>)
                .Value;

            var op = new OperatorInterpolationAction {
                type = OperatorInterpolationActionType.SetValue,
                ParameterID = EffectGuidParameterIDs.MaskParameterID_NameID,
                key = new Keyframe(new ParameterPoint(new TypedParameterValue<string>(ParameterType.String, parameterName), new MTime(0d)), null,
                    InterpolationTypes.none)
            };
            list.Add(op);
            // ModifyOperator returns the updated operator, and that result is assigned back onto
            // the new face.
            newFace.IOP = helper.ModifyOperator(newFace.IOP, list.ToArray(), MTime.Zero);
            // The new face object is already held in newFace, so the selected graph entry can be
            // deleted before ReplaceGraph places that object at oriFaceIndex.
            canvas.DeleteGraph(canvas.GetSelectGraphIndex());
            canvas.ReplaceGraph(newFace, oriFaceIndex);
        }

        public override void OnMouseUp(DrawingCanvasBase DrawCanvas, MouseButtonEventArgs e) {
            var canvas = DrawCanvas as MaskDrawingCanvas;
            if( canvas is not null ) {
                var graph = canvas.GetSelectGraph() as MaskGraphFace;
                // Replacement happens on release. The selected graph's own index names the new
                // face, and its OriFaceIndex names the slot to replace.
                if( graph is not null && graph.IsInReplaceMode ) {
                    ReplaceFace(canvas, canvas.GetSelectGraphIndex(), graph.OriFaceIndex);
                }
            }
        }

        public override void SetCursor(DrawingCanvasBase DrawCanvas) {
        }

        /// <summary>
        /// Returns false, with tool None and face null, unless the argument is a MaskDrawingCanvas
        /// whose data context is a MaskPreviewView with a model, and its selected graph is a face.
        /// On success both outputs are filled.
        /// </summary>
        private bool CanMouseOperation(out MaskShapeToolType tool, out MaskGraphFace face, DrawingCanvasBase drawingCanvas) {
            tool = MaskShapeToolType.None;
            face = null;
            // 判断起，终前置条件，返回false
            var canvas = drawingCanvas as MaskDrawingCanvas;
            var view = drawingCanvas.DataContext as MaskPreviewView;
            if( canvas is null || view is null || view.MaskModel is null ) {
                return false;
            }

            face = canvas.GetSelectGraph() as MaskGraphFace;
            if( face is null ) {
                return false;
            }

            tool = view.MaskModel.FaceToolType;
            return true;
        }

        /// <summary>
        /// Returns true only when a face graph was added and selected. A null canvas, a failed
        /// feature or tracking check, or a graph that is not IsFacePrepared gives false, and in
        /// that last case nothing is added to the canvas.
        /// </summary>
        public bool CreateFace(DrawingCanvasBase DrawCanvas, MaskEditorModel model) {
            if( DrawCanvas is null ) {
                return false;
            }

            if( !CheckFaceMaskEnable(model) ) {
                return false;
            }

            var canvas = DrawCanvas as MaskDrawingCanvas;
            IOperatorPropertyHelper helper = PublicInterface.Get<IOperatorPropertyHelper>();
            IOperatorProperty prop = helper.GetOperatorByID(MaskShapeGuid.MaskShapeOperatorID_Face);
            prop = canvas.AsyncSubPropName(prop, false); //不同步parameter名称
            // Face operators are created with motion tracking switched on.
            prop = canvas.SetIsMotionTrackEnable(prop, true);
            var lineGraph = new MaskGraphFace(canvas, prop, model, canvas.EffectPosition, canvas.EffectDuraiont);
            if( lineGraph.IsFacePrepared ) {
                canvas.AddGraph(lineGraph);
                // AddGraph appends, so GraphCount - 1 selects the face just added.
                canvas.SelectGraph(canvas.GraphCount - 1);
                canvas.SetUpdateCurGroupPositionIsExpended();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Gates face masks first on the feature flag, looked up by the enum member's name, then on
        /// the face-tracking check result kept in settings.
        /// </summary>
        private bool CheckFaceMaskEnable(MaskEditorModel model) {
            if( !model.IsFeatureEnabled[Braveren.RenroTia.ElromexTools.PixieFeatureenum.FAEPopkan.ToString()] ) {
                return false;
            }

            var settings = PublicInterface.Get<ISettings>();
            // Polls every 100 ms while the IsChecking setting stays true, blocking the calling
            // thread. The check result is read only after this loop ends.
            while( settings.ReadSettingBool("FaceTrackEnable", "IsChecking", false) ) {
                System.Threading.Thread.Sleep(100);
            }

            // The check result is stored on the model before it is tested. On false, a warning is
            // shown, MessageBoxAlert is written as true, and creation is refused.
            model.IsFaceEffectVis = settings.ReadSettingBool("FaceTrackEnable", "CheckResult", false);
            if( !model.IsFaceEffectVis ) {
                string msg = StringTranslator.GetString("BraverenMessageBox.FaceTrack.WarningMessage");
                string caption = StringTranslator.GetString("BraverenMessageBox.FaceTrack.WarningCaption");
                BraverenMessageBox.Show(Application.Current.MainWindow, msg, caption, MessageBoxButton.OK, MessageBoxImage.Warning);
                settings.WriteSettingBool("FaceTrackEnable", "MessageBoxAlert", true);
                return false;
            }

            return true;
        }

        private Cursor GetFaceCursor() {
            return Cursors.Arrow;
        }
    }
}
