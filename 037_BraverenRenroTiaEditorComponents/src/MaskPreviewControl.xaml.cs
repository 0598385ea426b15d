/*
 * Code-behind for a mask-editing preview panel that turns clicks, drags and text input into calls
 * on the MaskModel of the MaskPreviewView held in DataContext. Almost every handler casts
 * DataContext and returns without effect when it or its MaskModel is null, so the control does
 * nothing until a suitable view is bound. Several handlers are shared by multiple named elements
 * and tell them apart by comparing the sender's Name with a named field. Slider-like drags run in
 * sequence: mouse down records _lastPoint, opens a popup flag and captures the mouse; each move
 * turns horizontal travel into a rectangle width and then a parameter value; mouse up closes the
 * popup and releases capture.
 */
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.TaltaNia;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Interaction logic for MaskPreviewControl.xaml
    /// </summary>
    public partial class MaskPreviewControl : UserControl
    {
        /// <summary>
        /// Last pointer position, relative to userControl, from the previous drag event; mouse down
        /// sets it and every move with the left button held replaces it, so each move sees only the
        /// travel since the last event.
        /// </summary>
        Point _lastPoint;

        public MaskPreviewControl()
        {
            this.InitializeComponent();
        }

        private void OnFloatButtonClick(object sender, RoutedEventArgs e)
        {
            // Uses IFloatView rather than MaskPreviewView, so this button works with any
            // DataContext that implements floating.
            IFloatView floatView = DataContext as IFloatView;
            if (floatView != null)
            {
                floatView.IsFloat = true;
            }
        }

        private void OnContentGridSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Recomputes the preview size whenever the content grid is resized; with no
            // MaskPreviewView bound, the resize is ignored.
            MaskPreviewView maskPreviewView = DataContext as MaskPreviewView;
            if (maskPreviewView != null)
            {
                maskPreviewView.RefreshPreviewSize();
            }
        }

        private void OnGridSizeChanged(object sender, SizeChangedEventArgs e)
        {
            MaskPreviewView maskPreviewView = DataContext as MaskPreviewView;
            if (maskPreviewView != null)
            {
                // Derives the tab panel height from the tab control each time the outer grid
                // changes size.
                maskPreviewView.SetTabPanelHeightFromTabControl();
            }
        }

        private void InvertClick(object sender, RoutedEventArgs e)
        {
            MaskPreviewView maskPreviewView = DataContext as MaskPreviewView;
            if (maskPreviewView != null && maskPreviewView.MaskModel != null)
            {
                // Toggles the model's invert flag, so each click flips the current state instead
                // of setting a fixed value.
                maskPreviewView.MaskModel.IsInvertMask = !maskPreviewView.MaskModel.IsInvertMask;
            }
        }

        private void DrawDoneClick(object sender, RoutedEventArgs e)
        {
            // Writes a trace line to the mask editor debug channel before the model call runs.
            ResDebug.wPrintf(DebugUser.Af.MaskEditor.Message, "DrawDoneClick\r\n");

            MaskPreviewView maskPreviewView = DataContext as MaskPreviewView;
            if (maskPreviewView != null && maskPreviewView.MaskModel != null)
            {
                maskPreviewView.MaskModel.MaskDrawDone();
            }
        }

        private void DiscardClick(object sender, RoutedEventArgs e)
        {
            MaskPreviewView maskPreviewView = DataContext as MaskPreviewView;
            if (maskPreviewView != null && maskPreviewView.MaskModel != null)
            {
                maskPreviewView.MaskModel.MaskDiscard();
            }
        }

        private void CancelClick(object sender, RoutedEventArgs e)
        {
            MaskPreviewView maskPreviewView = DataContext as MaskPreviewView;
            if (maskPreviewView != null && maskPreviewView.MaskModel != null)
            {
                maskPreviewView.MaskModel.MaskCancel();
            }
        }

        /// <summary>
        /// Shared by the four "up" buttons; which parameter rises by one depends on which named
        /// button raised the click. Any range limit belongs to the model's property setters, since
        /// nothing here checks bounds.
        /// </summary>
        private void UpButton_Click(object sender, RoutedEventArgs e)
        {
            StateButton s = sender as StateButton;
            if(s == null)
            {
                return;
            }
            

            MaskPreviewView maskPreviewView = DataContext as MaskPreviewView;
            if (maskPreviewView != null && maskPreviewView.MaskModel != null)
            {
                // Matching on Name means a StateButton without one of these four names changes
                // nothing.
                if(s.Name == SmoothingUpButton.Name)
                {
                    maskPreviewView.MaskModel.FreehandSmoothing++;
                }
                else if(s.Name == ToleranceUpButton.Name)
                {
                    maskPreviewView.MaskModel.DropTolerance++;
                }
                else if (s.Name == RadiusUpButton.Name)
                {
                    maskPreviewView.MaskModel.BrushRadius++;
                }
                else if (s.Name == BrushToleranceUpButton.Name)
                {
                    maskPreviewView.MaskModel.BrushTolerance++;
                }
            }
        }

        /// <summary>
        /// Mirror of UpButton_Click: lowers the matching parameter by one and relies on the model
        /// for any lower bound.
        /// </summary>
        private void DownButton_Click(object sender, RoutedEventArgs e)
        {
            StateButton s = sender as StateButton;
            if (s == null)
            {
                return;
            }

            MaskPreviewView maskPreviewView = DataContext as MaskPreviewView;
            if (maskPreviewView != null && maskPreviewView.MaskModel != null)
            {
                if (s.Name == SmoothingDownButton.Name)
                {
                    maskPreviewView.MaskModel.FreehandSmoothing--;
                }
                else if (s.Name == ToleranceDownButton.Name)
                {
                    maskPreviewView.MaskModel.DropTolerance--;
                }
                else if (s.Name == RadiusDownButton.Name)
                {
                    maskPreviewView.MaskModel.BrushRadius--;
                }
                else if (s.Name == BrushToleranceDownButton.Name)
                {
                    maskPreviewView.MaskModel.BrushTolerance--;
                }
            }
        }

        /// <summary>
        /// Starts a drag on one of the four popup grids. The starting point is recorded only when a
        /// model exists, so without one _lastPoint keeps its previous value.
        /// </summary>
        private void OnButtonPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            Grid g = sender as Grid;
            if (g == null)
            {
                return;
            }


            MaskPreviewView maskPreviewView = DataContext as MaskPreviewView;
            if (maskPreviewView != null && maskPreviewView.MaskModel != null)
            {
                // Must be stored before any move so the first move's delta runs from the press
                // position and not from an old drag.
                _lastPoint = e.GetPosition(userControl);

                if (g.Name == SmoothingPopGrid.Name)
                {
                    maskPreviewView.MaskModel.IsSmoothingPopUpOpened = true;
                    // Capturing the mouse sends later move and up events to this grid even when
                    // the pointer leaves it, so the drag continues and the popup still closes on
                    // release.
                    SmoothingPopGrid.CaptureMouse();
                }
                else if (g.Name == TolerancePopupGrid.Name)
                {
                    maskPreviewView.MaskModel.IsTolerancePopUpOpened = true;
                    TolerancePopupGrid.CaptureMouse();
                }
                else if (g.Name == RadiusPopupGrid.Name)
                {
                    maskPreviewView.MaskModel.IsRadiusPopUpOpened = true;
                    RadiusPopupGrid.CaptureMouse();
                }
                else if (g.Name == BrushTolerancePopupGrid.Name)
                {
                    maskPreviewView.MaskModel.IsBrushTolerancePopUpOpened = true;
                    BrushTolerancePopupGrid.CaptureMouse();
                }
            }
        }

        /// <summary>
        /// Turns horizontal drag distance into a parameter change. Vertical travel is ignored, and
        /// moves without the left button held do nothing, not even update _lastPoint.
        /// </summary>
        private void OnButtonPreviewMouseMove(object sender, MouseEventArgs e)
        {
            Grid g = sender as Grid;
            if (g == null)
            {
                return;
            }

            // -1 is the value RectWidToValueConvert returns when it gives no usable result; the
            // model parameter is then left unchanged.
            int convertedValue = -1;

            Point point = e.GetPosition(userControl);

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // Only the X travel counts. For example, moving from X=120 to X=127 gives
                // changedX=7, so the chosen RectWid grows by 7 before conversion.
                double changedX = point.X - _lastPoint.X;

                // _lastPoint moves on even when the truncated delta is zero, so the fractional
                // part is not carried forward: 100.0 to 100.6 adds 0 to the width and the next
                // move starts at 100.6.
                _lastPoint = point;

                MaskPreviewView maskPreviewView = DataContext as MaskPreviewView;
                if (maskPreviewView != null && maskPreviewView.MaskModel != null)
                {
                    if (g.Name == SmoothingPopGrid.Name)
                    {
                        // The width is kept in the model and accumulates across moves; the
                        // parameter value is then derived from the total width, not from this
                        // single delta.
                        maskPreviewView.MaskModel.SmoothingRectWid += (int)changedX;
                        // Converts the accumulated width to a smoothing value using the Smoothing
                        // conversion rule held in the model.
                        convertedValue = maskPreviewView.MaskModel.RectWidToValueConvert(maskPreviewView.MaskModel.SmoothingRectWid, MaskParamter.Smoothing);
                        if(convertedValue != -1)
                        {
                            maskPreviewView.MaskModel.FreehandSmoothing = convertedValue;
                        }
                    }
                    else if (g.Name == TolerancePopupGrid.Name)
                    {
                        // Same accumulate-then-convert steps as smoothing, applied to the drop
                        // tolerance width and value.
                        maskPreviewView.MaskModel.ToleranceRectWid += (int)changedX;
                        convertedValue = maskPreviewView.MaskModel.RectWidToValueConvert(maskPreviewView.MaskModel.ToleranceRectWid, MaskParamter.DropTolerance);
                        if (convertedValue != -1)
                        {
                            maskPreviewView.MaskModel.DropTolerance = convertedValue;
                        }
                    }
                    else if (g.Name == RadiusPopupGrid.Name)
                    {
                        // Same steps for the brush radius.
                        maskPreviewView.MaskModel.RadiusRectWid += (int)changedX;
                        convertedValue = maskPreviewView.MaskModel.RectWidToValueConvert(maskPreviewView.MaskModel.RadiusRectWid, MaskParamter.BrushRadius);
                        if (convertedValue != -1)
                        {
                            maskPreviewView.MaskModel.BrushRadius = convertedValue;
                        }
                    }
                    else if (g.Name == BrushTolerancePopupGrid.Name)
                    {
                        // Same steps for the brush tolerance.
                        maskPreviewView.MaskModel.BrushToleranceRectWid += (int)changedX;
                        convertedValue = maskPreviewView.MaskModel.RectWidToValueConvert(maskPreviewView.MaskModel.BrushToleranceRectWid, MaskParamter.BrushTolerance);
                        if (convertedValue != -1)
                        {
                            maskPreviewView.MaskModel.BrushTolerance = convertedValue;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ends a drag: clears the matching popup flag and releases the capture taken on mouse
        /// down. When no model is bound, neither the flag nor the capture is changed here.
        /// </summary>
        private void OnButtonPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            Grid g = sender as Grid;
            if (g == null)
            {
                return;
            }

            MaskPreviewView maskPreviewView = DataContext as MaskPreviewView;
            if (maskPreviewView != null && maskPreviewView.MaskModel != null)
            {
                if (g.Name == SmoothingPopGrid.Name)
                {
                    maskPreviewView.MaskModel.IsSmoothingPopUpOpened = false;
                    SmoothingPopGrid.ReleaseMouseCapture();
                }
                else if (g.Name == TolerancePopupGrid.Name)
                {
                    maskPreviewView.MaskModel.IsTolerancePopUpOpened = false;
                    TolerancePopupGrid.ReleaseMouseCapture();
                }
                else if (g.Name == RadiusPopupGrid.Name)
                {
                    maskPreviewView.MaskModel.IsRadiusPopUpOpened = false;
                    RadiusPopupGrid.ReleaseMouseCapture();
                }
                else if (g.Name == BrushTolerancePopupGrid.Name)
                {
                    maskPreviewView.MaskModel.IsBrushTolerancePopUpOpened = false;
                    BrushTolerancePopupGrid.ReleaseMouseCapture();
                }
            }
        }

        /// <summary>
        /// Return does not commit directly; moving focus to MaskGrid makes the text box lose focus,
        /// and OnTextBoxLostFocus then applies the typed value.
        /// </summary>
        private void OnTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != System.Windows.Input.Key.Return)
            {
                return;
            }

            MaskGrid.Focus();
        }

        /// <summary>
        /// Clicking the mask grid pulls focus away from any text box, which commits its value
        /// through OnTextBoxLostFocus the same way Return does.
        /// </summary>
        private void OnMaskGridMouseDown(object sender, MouseButtonEventArgs e)
        {
            MaskGrid.Focus();
        }

        /// <summary>
        /// Commits a typed number to the model when the box loses focus. Only the smoothing and
        /// tolerance boxes are handled; other senders are ignored.
        /// </summary>
        private void OnTextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = sender as TextBox;

            MaskPreviewView maskPreviewView = DataContext as MaskPreviewView;
            int nValue = 0;
            // Parsing happens before the model check, but its result is used only when a model is
            // bound.
            bool convertSuccess = int.TryParse(textBox.Text, out nValue);
            if (maskPreviewView != null && maskPreviewView.MaskModel != null)
            {
                if(textBox.Name == SmoothingTextBox.Name)
                {
                    if (convertSuccess)
                    {
                        // A valid integer goes straight to the model, which handles any clamping;
                        // "12" sets FreehandSmoothing to 12.
                        maskPreviewView.MaskModel.FreehandSmoothing = nValue;
                    }
                    else
                    {
                        // Input that is not an integer, such as "abc" or an empty box, is
                        // discarded and the box shows the model's current value again.
                        textBox.Text = maskPreviewView.MaskModel.FreehandSmoothing.ToString();
                    }
                }
                else if(textBox.Name == ToleranceTextBox.Name)
                {
                    if (convertSuccess)
                    {
                        maskPreviewView.MaskModel.DropTolerance = nValue;
                    }
                    else
                    {
                        textBox.Text = maskPreviewView.MaskModel.DropTolerance.ToString();
                    }
                }
            }
        }

        /// <summary>
        /// Clears the drawing canvas's context menu as soon as the canvas is initialized, so
        /// right-clicks there show no menu.
        /// </summary>
        private void DrawCavanas_Initialized(object sender, EventArgs e)
        {
            _drawCancas.ContextMenu = null;
        }

        private void FaceTool_Click(object sender, RoutedEventArgs e)
        {
            MaskPreviewView maskPreviewView = DataContext as MaskPreviewView;
            StateButton stateButton = sender as StateButton;
            if(stateButton == null || maskPreviewView == null || maskPreviewView.MaskModel == null)
            {
                return;
            }

            // Acts only when the button's State is 0; clicks in any other state leave the face
            // tool unchanged.
            if (stateButton.State != 0)
                return;

            // The button's CommandParameter must be a MaskShapeToolType value; it decides which
            // face tool the model uses.
            maskPreviewView.MaskModel.FaceToolType = (MaskShapeToolType)stateButton.CommandParameter;
        }

        private void FaceClearClick(object sender, RoutedEventArgs e)
        {
            MaskPreviewView maskPreviewView = DataContext as MaskPreviewView;
            if (maskPreviewView != null && maskPreviewView.MaskModel != null)
            {
                maskPreviewView.MaskModel.ClearFaceContours();
            }
        }

        /// <summary>
        /// Starts motion tracking by raising a change notification named trackType on the current
        /// shape's property bag; whatever listens to that bag does the tracking. If there is no
        /// current shape bag, nothing happens.
        /// </summary>
        private void ExecuteMotionTrack(string trackType)
        {
            MaskPreviewView maskPreviewView = DataContext as MaskPreviewView;
            if (maskPreviewView != null && maskPreviewView.MaskModel != null)
            {
                OperatorPropertyBag bag = maskPreviewView.MaskModel.GetCurShapePropertyBag();
                if(bag != null && bag.TheBag != null)
                {
                    bag.TheBag.NotifyChanged(trackType);
                }
            }
        }

        private void OnTrackBackwardClick(object sender, RoutedEventArgs e)
        {
            // Each of the five tracking buttons differs only in the notification name it passes.
            this.ExecuteMotionTrack("MotionTrackBackward");
        }

        private void OnTrackBackwardStepClick(object sender, RoutedEventArgs e)
        {
            this.ExecuteMotionTrack("MotionTrackBackwardStep");
        }

        private void OnTrackAllClick(object sender, RoutedEventArgs e)
        {
            this.ExecuteMotionTrack("MotionTrackBoth");
        }

        private void OnTrackForwardStepClick(object sender, RoutedEventArgs e)
        {
            this.ExecuteMotionTrack("MotionTrackForwardStep");
        }

        private void OnTrackForwardClick(object sender, RoutedEventArgs e)
        {
            this.ExecuteMotionTrack("MotionTrackForward");
        }

        /// <summary>
        /// Sets a one-shot request flag on one value property of the current shape:
        /// IsModifyProperty when isModify is true, otherwise IsReplaceProperty. The flag is only
        /// set to true here; clearing it is left to whatever reads it.
        /// </summary>
        private void ExecuteModifyOrReplace(bool isModify)
        {
            MaskPreviewView maskPreviewView = DataContext as MaskPreviewView;
            if (maskPreviewView == null || maskPreviewView.MaskModel == null)
            {
                return;
            }

            OperatorPropertyBag bag = maskPreviewView.MaskModel.GetCurShapePropertyBag();
            // Needs a bag, its inner bag and its IEP; if any is missing, the method returns
            // without changes.
            if (bag != null && bag.TheBag != null)
            {
                if (bag.IEP == null)
                {
                    return;
                }
            }
            else
            {
                return;
            }

            // Dropper and face shapes keep the property to flag first in their value list, so
            // index 0 is always used for them.
            if (bag.IEP.ID == OperatorIDs.MaskShapeOperatorID_Dropper || bag.IEP.ID == OperatorIDs.MaskShapeOperatorID_Face)
            {
                if (bag.TheBag.ValuePropertyList == null || bag.TheBag.ValuePropertyList.Count == 0)
                {
                    return;
                }
                // An entry that is not an ExtendedParameterValueProperty, or has no ValueProperty,
                // stops the request.
                ExtendedParameterValueProperty exbag = bag.TheBag.ValuePropertyList[0] as ExtendedParameterValueProperty;

                if (exbag == null || exbag.ValueProperty == null)
                {
                    return;
                }

                if (isModify == true)
                {
                    exbag.ValueProperty.IsModifyProperty = true;
                }
                else
                {
                    exbag.ValueProperty.IsReplaceProperty = true;
                }
            }
            else if(bag.IEP.ID == OperatorIDs.MaskShapeOperatorID_MultiPolygon)
            {
                // Reads the multi-polygon graph type at time 0, then picks the value property by
                // type: MagicWand uses index 0, Eraser uses index 1, and any other type keeps the
                // default of 0.
                int type = bag.IEP.InterpolatePositions<int>(OperatorIDs.MaskGraphCommonID_GraphType, (MTime)0, 1000);
                MultiPolygonGraphType graphType = (MultiPolygonGraphType)type;
                int i = 0;
                switch (graphType)
                {
                    case MultiPolygonGraphType.MagicWand:
                        i = 0;
                        break;
                    case MultiPolygonGraphType.Eraser:
                        i = 1;
                        break;
                }
                // The list must be long enough for the chosen index; an Eraser shape whose list
                // has only one entry returns here with no flag set.
                if (bag.TheBag.ValuePropertyList == null || bag.TheBag.ValuePropertyList.Count <= i)
                {
                    return;
                }
                ExtendedParameterValueProperty exbag = bag.TheBag.ValuePropertyList[i] as ExtendedParameterValueProperty;
                if (exbag == null || exbag.ValueProperty == null)
                {
                    return;
                }

                if (isModify == true)
                {
                    exbag.ValueProperty.IsModifyProperty = true;
                }
                else
                {
                    exbag.ValueProperty.IsReplaceProperty = true;
                }
            }
        }

        private void OnModifyClick(object sender, RoutedEventArgs e)
        {
            this.ExecuteModifyOrReplace(true);
        }

        private void OnReplaceClick(object sender, RoutedEventArgs e)
        {
            this.ExecuteModifyOrReplace(false);
        }

        /// <summary>
        /// Asks the model to rasterise the mask; does nothing when no view or model is bound.
        /// </summary>
        private void OnRasterisationClick(object sender, RoutedEventArgs e)
        {
            MaskPreviewView maskPreviewView = DataContext as MaskPreviewView;
            if (maskPreviewView != null && maskPreviewView.MaskModel != null)
            {
                maskPreviewView.MaskModel.MaskRasterisation();
            }
        }
    }
}
