/*
 * Draws a linear gradient mask by dragging. The press creates a gradient graph with start and end
 * both at the press point, adds and selects it, and captures the mouse. Each move with the left
 * button held moves the selected gradient's end point and redraws it. While Shift is held, the end
 * snaps to a horizontal or vertical line through the start. Release frees the capture and calls
 * DrawEnd on the selected gradient.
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
    internal class MaskDrawToolGradient : DrawToolBase {

        #region Overrides

        /// <summary>
        /// Handels the initiating mouse down events.
        /// </summary>
        public override void OnMouseDown(DrawingCanvasBase DrawCanvas, MouseButtonEventArgs e) {
            if( DrawCanvas is null ) {
                return;
            }

            if( e.ChangedButton != MouseButton.Left ) {
                return;
            }

            var canvas = DrawCanvas as MaskDrawingCanvas;
            Point mousePoint = Mouse.GetPosition(canvas);

            var helper = PublicInterface.Get<IOperatorPropertyHelper>();
            IOperatorProperty prop = helper.GetOperatorByID(MaskShapeGuid.MaskShapeOperatorID_Gradient);
            prop = canvas.AsyncSubPropName(prop, false); //不同步paramter名称

            // Start and end equal the press point, so the gradient has zero length until the first
            // drag.
            MaskGraphGradient graph = new MaskGraphGradient(canvas, prop, canvas.EffectPosition, canvas.EffectDuraiont);
            graph.StartPt = mousePoint;
            graph.EndPt = mousePoint;

            graph.RefreshDrawing();

            canvas.AddGraph(graph);

            // AddGraph appends, so the last index is the new gradient. Selecting it makes the move
            // and up handlers act on it.
            canvas.SelectGraph(canvas.GraphCount - 1);

            canvas.CaptureMouse();
            canvas.SetUpdateCurGroupPositionIsExpended();
        }

        /// <summary>
        ///	Handles the mouse move events.
        /// </summary>
        public override void OnMouseMove(DrawingCanvasBase DrawCanvas, MouseEventArgs e) {
            var canvas = DrawCanvas as MaskDrawingCanvas;
            Point mousePoint = Mouse.GetPosition(DrawCanvas);

            GraphBase graph = canvas.GetSelectGraph();
            if( e.LeftButton == MouseButtonState.Pressed && graph is not null && graph is MaskGraphGradient ) {
                MaskGraphGradient opaqueGradient = graph as MaskGraphGradient;
                if( this.IsShiftKeyDown() ) {
                    Point startPt = opaqueGradient.StartPt;

                    // Atan2 gives the drag direction in radians, which is converted to degrees.
                    // Directions strictly between 45° and 135°, or between -135° and -45°, count
                    // as vertical: start (0,0) and mouse (10,30) give about 71.6°, so the end
                    // becomes (0,30). Every other direction, exactly 45° included, keeps the
                    // start's Y: mouse (30,10) gives about 18.4°, so the end becomes (30,0).
                    double angle = Math.Atan2(mousePoint.Y - startPt.Y, mousePoint.X - startPt.X);

                    double angleDegree = angle * (180 / Math.PI);
                    if( angleDegree is (> 45 and < 135) or (> -135 and < -45) ) {
                        opaqueGradient.EndPt = new Point(startPt.X, mousePoint.Y);
                    } else {
                        opaqueGradient.EndPt = new Point(mousePoint.X, startPt.Y);
                    }
                } else {
                    opaqueGradient.EndPt = mousePoint;
                }

                opaqueGradient.RefreshDrawing();
            }
        }

        /// <summary>
        /// Handles the mouse up event.
        /// </summary>
        public override void OnMouseUp(DrawingCanvasBase DrawCanvas, MouseButtonEventArgs e) {
            // Capture is released before the selection check, so it is freed even when the
            // selection is not a gradient.
            DrawCanvas.ReleaseMouseCapture();
            var canvas = DrawCanvas as MaskDrawingCanvas;

            GraphBase graph = canvas.GetSelectGraph();
            if( graph is not null && graph is MaskGraphGradient ) {
                MaskGraphGradient opaqueGradient = graph as MaskGraphGradient;
                opaqueGradient.DrawEnd();
            }
        }

        /// <summary>
        /// Sets the tool cursor.
        /// </summary>
        public override void SetCursor(DrawingCanvasBase DrawCanvas) {
            if( DrawCanvas is null ) {
                return;
            }

            var canvas = DrawCanvas as MaskDrawingCanvas;
            canvas.Cursor = Cursors.Arrow;
        }

        #endregion

        /// <summary>
        /// Shift Key是否按下
        /// </summary>
        private bool IsShiftKeyDown() {
            // Either Shift key turns on the axis snap.
            return Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
        }
    }
}
