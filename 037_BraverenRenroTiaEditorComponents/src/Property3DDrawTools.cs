/*
 * Edits a mask's 3D parameters from the preview canvas with two tools: at index 0 a pointer that
 * can drag the pivot, at index 1 a rotate pointer that drives rotation or translation.
 * Property-change notifications from the model select the tool and its mode, and a right click
 * with the rotate tool drops back to the pointer. Mouse events go through the base class and then
 * into two ModifyProperty overloads, and each overload acts only when its own tool is current.
 * Both build SetValue keyframe actions at the model's EffectPosition, apply them through
 * IOperatorPropertyHelper and pass the result to Set3DProperty, committing only on mouse up.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Braveren.AppFramework;
using Braveren.RenroTia.Api;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;
using System.Windows.Input;
using System.Windows;
using Braveren.RenroTia.ElromexTools;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class Property3DDrawTools : Braveren.AppFramework.WPF.DrawingToolsBase
    {

        /// <summary>
        /// True while the pivot handle is being dragged. It is set by a hit inside the pivot box
        /// and cleared only when a commit is made.
        /// </summary>
        private bool _selectedPivot;

        public Property3DDrawTools()
            : base()
        {
            // The order fixes the indices used by _curToolIndex: 0 is the pointer and 1 is the
            // rotate pointer.
            _tools.Add(new MaskDrawToolPointer());
            _tools.Add(new MaskDrawToolRotatePointer());

            _curToolIndex = 0;
        }

        public void OnRefreshShapes()
        {
            
        }

        public override IDrawSource DrawTarget
        { 
            get { return base.DrawTarget; }
            set
            {
                base.DrawTarget = value;
                OnRefreshShapes();
            }
        }

        /// <summary>
        /// Yields null for any canvas that is not a MaskDrawingCanvas, and the pivot overload then
        /// does nothing.
        /// </summary>
        protected MaskDrawingCanvas DrawingCanvas
        {
            get { return this.DrawCanvas as MaskDrawingCanvas; }
        }

        private void SyncTime()
        {
            var model = this.DataContext as MaskEditorModel;
            if (model == null)
                return;

            var drawingCanvas = this.DrawCanvas as MaskDrawingCanvas;
            if (drawingCanvas == null)
                return;

            // Sync to current time
            drawingCanvas.SetEffectTime(model.EffectDuration, model.EffectPosition);
        }

        public void OnMaskModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if(e.PropertyName == "3DOrientation")
            {
                // Switching to the rotate tool in rotation mode while turning the position button
                // off keeps the orientation and position modes exclusive; the 3DPosition branch
                // mirrors this for translation.
                _curToolIndex = 1;
                (CurTool as MaskDrawToolRotatePointer).IsRotateOrTrans = true;
                MaskEditorModel model = this.DataContext as MaskEditorModel;
                if (model != null)
                {
                    model.IsEnable3DPreview = true;
                    model.Set3DToolState(OperatorIDs.Mask3DParameterID_PositionButton, false);
                }
            }
            else if(e.PropertyName == "3DPosition")
            {
                _curToolIndex = 1;
                (CurTool as MaskDrawToolRotatePointer).IsRotateOrTrans = false;
                MaskEditorModel model = this.DataContext as MaskEditorModel;
                if (model != null)
                {
                    model.IsEnable3DPreview = true;
                    model.Set3DToolState(OperatorIDs.Mask3DParameterID_OrientationButton, false);
                }
            }
            else if(e.PropertyName == "StateFalse")
            {
                // StateFalse returns to the pointer tool and restores its cursor at once rather
                // than waiting for a mouse move.
                _curToolIndex = 0;
                _tools[_curToolIndex].SetCursor(DrawCanvas);
            }
        }

        public override void OnTargetMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (!IsEnabled)
                return;
            base.OnTargetMouseDown(sender, e);

            // A right click has an effect only while the rotate tool is active. It switches off
            // the button for the current mode, chosen by IsRotateOrTrans, and returns to the
            // pointer tool.
            if (e.ChangedButton == System.Windows.Input.MouseButton.Right)
            {
                if (CurTool is MaskDrawToolRotatePointer)
                {
                    MaskEditorModel model = this.DataContext as MaskEditorModel;
                    if (model != null)
                    {
                        if ((CurTool as MaskDrawToolRotatePointer).IsRotateOrTrans)
                        {
                            model.Set3DToolState(OperatorIDs.Mask3DParameterID_OrientationButton, false);
                        }
                        else
                        {
                            model.Set3DToolState(OperatorIDs.Mask3DParameterID_PositionButton, false);
                        }
                        _curToolIndex = 0;
                        _tools[_curToolIndex].SetCursor(DrawCanvas);
                    }
                }
            }
            else if(e.ChangedButton == System.Windows.Input.MouseButton.Left)
            {
                // A left press goes only to the pivot overload, which hit-tests the pivot handle.
                // Rotation needs a drag offset, so nothing is rotated on press.
                System.Windows.Point p = e.GetPosition((System.Windows.IInputElement)sender);
                ModifyProperty(false, p);
            }
        }

        public override void OnTargetMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (!IsEnabled)
                return;
            base.OnTargetMouseMove(sender, e);

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // Both overloads run during a left-button drag, but each returns unless its own
                // tool is current, so only one of them acts. commit is false here, so the change
                // is a live preview.
                ModifyProperty(false);
                System.Windows.Point p = e.GetPosition((System.Windows.IInputElement)sender);
                ModifyProperty(false, p);
            }
        }

        public override void OnTargetMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (!IsEnabled)
                return;
            base.OnTargetMouseUp(sender, e);

            if (e.ChangedButton == System.Windows.Input.MouseButton.Left)
            {
                // On release both overloads run with commit true, so the final value is committed
                // and the pivot overload also clears its drag flag.
                ModifyProperty(true);
                System.Windows.Point p = e.GetPosition((System.Windows.IInputElement)sender);
                ModifyProperty(true, p);
            }
        }

        private double LimitRotateAngle(double r)
        {
            // Folds the angle into the open range -360 to 360 while keeping its sign: 725 becomes
            // 365 and then 5, -400 becomes -40, and 360 becomes 0.
            while (r >= 360)                
                r -= 360;
            while (r <= -360)
                r += 360;
            return r;
        }

        // Move pivot pixel
        private void ModifyProperty(bool commit, System.Windows.Point MouseP)
        {
            // Maps between canvas pixels and the 3D pivot values. The pivot values are percentages
            // of the preview size, measured from its centre, with Y pointing up.
            MaskEditorModel model = this.DataContext as MaskEditorModel;
            if (model == null || this.DrawingCanvas == null)
                return;
            if (CurTool is MaskDrawToolPointer)
            {
                IOperatorProperty prop = model.Get3DProeprty();

                //  pixel to center
                IOperatorProperty curArea = model.GetCurAreaProperty();
                // The mask position parameters are divided by 100 to give a fraction of the
                // preview size. Y is negated because screen Y grows downward.
                double CenterX = curArea.InterpolatePositions<double>(
                    EffectGuidParameterIDs.MaskParameterID_PositionXID,
                    model.EffectPosition,
                    0) / 100;

                double CenterY = -curArea.InterpolatePositions<double>(
                    EffectGuidParameterIDs.MaskParameterID_PositionYID,
                    model.EffectPosition,
                    0) / 100;

                double PreviewWidth = this.DrawingCanvas.PreviewView.PreviewUIElementWidth;
                double PreviewHeight = this.DrawingCanvas.PreviewView.PreviewUIElementHeight;
                double PivotX = prop.InterpolatePositions<double>(OperatorIDs.Mask3DParameterID_PivotX,
                    model.EffectPosition,
                    0);
                double PivotY = prop.InterpolatePositions<double>(OperatorIDs.Mask3DParameterID_PivotY,
                    model.EffectPosition,
                    0);
                double PivotZ = prop.InterpolatePositions<double>(OperatorIDs.Mask3DParameterID_PivotZ,
                    model.EffectPosition,
                    0);
                
                // This is the offset of the preview's left and top edges inside the canvas,
                // shifted by the mask position. For example, canvas width 600, preview width 400
                // and CenterX 0 give 100.
                double PreviewCenterXOffset = (DrawCanvas.ActualWidth - PreviewWidth) / 2 - CenterX * PreviewWidth;
                double PreviewCenterYOffset = (DrawCanvas.ActualHeight - PreviewHeight) / 2 - CenterY * PreviewHeight;

                // Converts a pivot percentage to a canvas pixel: PivotX 0 with width 400 and
                // offset 100 puts the pivot at 0.5*400+100 = 300. PivotY is negated for the
                // screen-Y reason above.
                double PreviewPivotX = (PivotX * 0.01 + 0.5) * PreviewWidth + PreviewCenterXOffset;
                double PreviewPivotY = (-PivotY * 0.01 + 0.5) * PreviewHeight + PreviewCenterYOffset;
                // This is the half-size, in pixels, of the square hit box around the pivot. It is
                // 9 at PivotZ 0 and shrinks by one pixel for every 100 units of PivotZ.
                double PreviewPivotZ = PivotZ * (-0.01f) + 9;

                // A press inside the box starts a drag. Later moves keep dragging even after the
                // mouse leaves the box, because the flag is not reset here.
                if (Math.Abs(PreviewPivotX - MouseP.X) < PreviewPivotZ
                    && Math.Abs(PreviewPivotY - MouseP.Y) < PreviewPivotZ)
                {
                    _selectedPivot = true;
                }
                if (_selectedPivot)
                {
                    // mouse position cal relative 3d
                    double px = ((MouseP.X - PreviewCenterXOffset) / PreviewWidth - 0.5) * 100;
                    // Inverts the mapping above: mouse X 350 with offset 100 and width 400 gives
                    // ((250/400)-0.5)*100 = 12.5, and Y is negated again.
                    double py = -((MouseP.Y - PreviewCenterYOffset) / PreviewHeight - 0.5) * 100;

                    List<OperatorInterpolationAction> operatorActions = new List<OperatorInterpolationAction>();
                    OperatorInterpolationAction action = new OperatorInterpolationAction();
                    action.type = OperatorInterpolationActionType.SetValue;
                    action.ParameterID = OperatorIDs.Mask3DParameterID_PivotX;
                    action.key = new Keyframe(
                        new ParameterPoint(
                            new TypedParameterValue<double>(ParameterType.Double, px),
                            model.EffectPosition
                        ),
                        null,
                        InterpolationTypes.hold,
                        TimeInterpolation.Smooth);
                    operatorActions.Add(action);
                    action.ParameterID = OperatorIDs.Mask3DParameterID_PivotY;
                    action.key = new Keyframe(
                        new ParameterPoint(
                            new TypedParameterValue<double>(ParameterType.Double, py),
                            model.EffectPosition
                        ),
                        null,
                        InterpolationTypes.hold,
                        TimeInterpolation.Smooth);
                    operatorActions.Add(action);

                    IOperatorPropertyHelper helper = PublicInterface.Get<IOperatorPropertyHelper>();
                    // The helper applies the collected actions to the 3D property, and its result
                    // replaces the model's property as either a preview or a commit.
                    prop = helper.ModifyOperator(prop, operatorActions.ToArray(), (MTime)0.0);
                    model.Set3DProperty(prop, commit);

                    if (commit)
                        _selectedPivot = false;
                }
            }
        }

        // Rotate
        private void ModifyProperty(bool commit)
        {
            MaskEditorModel model = this.DataContext as MaskEditorModel;
            if (model == null)
                return;
            // Rotation and translation share one path: the rotate tool's stored drag offsets are
            // added to the two parameters chosen below.
            if (CurTool is MaskDrawToolRotatePointer)
            {
                MaskDrawToolRotatePointer tool = CurTool as MaskDrawToolRotatePointer;
                IOperatorProperty prop = model.Get3DProeprty();
                
                bool orzOrRtt = false;
                // Holding either Ctrl key sends the vertical drag to the Z axis instead of Y, for
                // rotation and translation alike.
                if (Keyboard.IsKeyDown(Key.LeftCtrl)
                    || Keyboard.IsKeyDown(Key.RightCtrl))
                    orzOrRtt = true;

                int paramx = 0, paramy = 0;
                if(tool.IsRotateOrTrans)
                {
                    paramx = OperatorIDs.Mask3DParameterID_RotateX;
                    paramy = orzOrRtt ? OperatorIDs.Mask3DParameterID_RotateZ : OperatorIDs.Mask3DParameterID_RotateY;
                }
                else
                {
                    paramx = OperatorIDs.Mask3DParameterID_X;
                    paramy = orzOrRtt ? OperatorIDs.Mask3DParameterID_Z : OperatorIDs.Mask3DParameterID_Y;
                }

                // rotating offset for x, y
                double x = prop.InterpolatePositions<double>(paramx, model.EffectPosition, 0);
                double y = prop.InterpolatePositions<double>(paramy, model.EffectPosition, 0);
                // Rotation adds one degree per pixel and folds the result with LimitRotateAngle.
                // Translation scales the offsets by 0.3 and subtracts DY because screen Y grows
                // downward, so a drag of 10 pixels right and 10 down changes X by +3 and Y by -3.
                if (tool.IsRotateOrTrans)
                {
                    x = LimitRotateAngle(x + tool.DX);
                    y = LimitRotateAngle(y + tool.DY);
                }
                else
                {
                    x = x + tool.DX * 0.3;
                    y = y - tool.DY * 0.3;
                }

                List<OperatorInterpolationAction> operatorActions = new List<OperatorInterpolationAction>();
                OperatorInterpolationAction action = new OperatorInterpolationAction();
                action.type = OperatorInterpolationActionType.SetValue;
                action.ParameterID = paramx;
                action.key = new Keyframe(
                    new ParameterPoint(
                        new TypedParameterValue<double>(ParameterType.Double, x),
                        model.EffectPosition
                    )
                    {
                        ParameterPointTimeType = ParameterPointTimeTypes.Length
                    },
                    null,
                    InterpolationTypes.hold,
                    TimeInterpolation.Smooth);
                operatorActions.Add(action);
                action.ParameterID = paramy;
                action.key = new Keyframe(
                    new ParameterPoint(
                        new TypedParameterValue<double>(ParameterType.Double, y),
                        model.EffectPosition
                    )
                    {
                        ParameterPointTimeType = ParameterPointTimeTypes.Length
                    },
                    null,
                        InterpolationTypes.hold,
                    TimeInterpolation.Smooth);
                operatorActions.Add(action);

                IOperatorPropertyHelper helper = PublicInterface.Get<IOperatorPropertyHelper>();
                prop = helper.ModifyOperator(prop, operatorActions.ToArray(), (MTime)0.0);
                model.Set3DProperty(prop, commit);
            }
        }
    }
}
