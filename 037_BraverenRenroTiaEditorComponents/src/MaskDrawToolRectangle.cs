/*
 * Draws a rectangle mask by left-button drag and, on release, replaces it with an editable
 * multi-polygon mask made from its corner points. OnMouseDown records the press point in
 * _mouseDownPt, creates a 1×1 MaskGraphRectangle there and makes it the selected graph.
 * OnMouseMove resizes that selected graph relative to the press point, so it relies on OnMouseDown
 * having run first. OnMouseUp removes the rectangle and selects the new MaskGraphMultiPolygon in
 * its place. Holding Shift during the drag forces a square.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;
using Braveren.RenroTia.ElromexTools;
using Braveren.AppFramework;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// 工具类(Rectangle)
    /// </summary>
    internal class MaskDrawToolRectangle : DrawToolBase
    {
        private Point _mouseDownPt;
        /// <summary>
        /// Copied into each new rectangle's Aspect at mouse down; it stays at its enum default
        /// unless set from outside.
        /// </summary>
        public ShapeAspect RectangleAspect;
        private Point _lastPoint = new Point(0.0, 0.0);
        public override void OnMouseDown(DrawingCanvasBase DrawCanvas, MouseButtonEventArgs e)
        {
            if (DrawCanvas == null)
            {
                return;
            }
            if (e.ChangedButton != MouseButton.Left)
            {
                return;
            }
            MaskDrawingCanvas maskingCanvas = DrawCanvas as MaskDrawingCanvas;
            Point ptNow = Mouse.GetPosition(maskingCanvas);
            _lastPoint = ptNow;
            this._mouseDownPt = ptNow;
            IOperatorPropertyHelper availableEffects = PublicInterface.Get<IOperatorPropertyHelper>();
            // A one-unit starting size gives the rectangle a nonzero box at once; its operator
            // comes from the rectangle shape ID and its time range from the canvas's effect
            // position and duration.
            MaskGraphRectangle graph = new MaskGraphRectangle(maskingCanvas, ptNow.X, ptNow.Y, ptNow.X + 1.0, ptNow.Y + 1.0, availableEffects.GetOperatorByID(MaskShapeGuid.MaskShapeOperatorID_Rectangle), maskingCanvas.EffectPosition, maskingCanvas.EffectDuraiont);
            graph.MouseDownPoint = this._mouseDownPt;
            graph.Aspect = this.RectangleAspect;
            maskingCanvas.AddGraph(graph);
            // The new graph is the last one, so index GraphCount - 1 selects it; the later
            // handlers reach it through GetSelectGraph.
            maskingCanvas.SelectGraph(maskingCanvas.GraphCount - 1);
            // Mouse capture keeps the drag and the release going to this canvas even outside its
            // bounds.
            maskingCanvas.CaptureMouse();
        }

        public override void OnMouseMove(DrawingCanvasBase DrawCanvas, MouseEventArgs e)
        {
            MaskDrawingCanvas maskingCanvas = DrawCanvas as MaskDrawingCanvas;
            Point ptNow = Mouse.GetPosition(DrawCanvas);
            GraphBase currentGraph = maskingCanvas.GetSelectGraph();
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                {
                    // With Shift held, the vertical distance from the press point is made equal to
                    // the horizontal one, keeping the direction: press (0,0) and cursor (20,-5)
                    // give Y -20.
                    double deltaX = Math.Abs(this._mouseDownPt.X - ptNow.X);
                    ptNow.Y = (ptNow.Y > this._mouseDownPt.Y) ? (this._mouseDownPt.Y + deltaX) : (this._mouseDownPt.Y - deltaX);
                }
                this._lastPoint = ptNow;
                if (currentGraph is MaskGraphRectangle)
                {
                    // The handle number is computed from the press point and the cursor and passed
                    // by ref to MoveHandleTo; only a selected rectangle is resized.
                    int hn = (int)GraphicsHelper.GetDrawingHandleNumber(this._mouseDownPt, ptNow);
                    currentGraph.MoveHandleTo(ptNow, ref hn);
                }
            }
        }

        public override void OnMouseUp(DrawingCanvasBase DrawCanvas, MouseButtonEventArgs e)
        {
            // Capture is released first, whatever kind of graph is selected.
            DrawCanvas.ReleaseMouseCapture();
            MaskDrawingCanvas maskingCanvas = DrawCanvas as MaskDrawingCanvas;

            GraphBase currentGraph = maskingCanvas.GetSelectGraph();
            if (currentGraph is MaskGraphRectangle)
            {
                MaskGraphRectangle r = currentGraph as MaskGraphRectangle;
                IOperatorPropertyHelper availableEffects = PublicInterface.Get<IOperatorPropertyHelper>();
                // The multi-polygon operator is passed through AsyncSubPropName and then
                // SetIsMotionTrackEnable, each with true, and the returned operator is kept each
                // time.
                IOperatorProperty iop = availableEffects.GetOperatorByID(MaskShapeGuid.MaskShapeOperatorID_MultiPolygon);
                iop = maskingCanvas.AsyncSubPropName(iop, true);
                iop = maskingCanvas.SetIsMotionTrackEnable(iop, true);

                MaskGraphMultiPolygon graph = new MaskGraphMultiPolygon(
                    maskingCanvas, iop, maskingCanvas.EffectPosition, maskingCanvas.EffectDuraiont, true);
                // 0 marks a polygon made from a rectangle; the circle tool sets 1.
                graph.OrignalGraphType = 0;
                graph.AddGraphics(r.PointList);
                // Removing the rectangle first makes the added polygon the last graph, which
                // GraphCount - 1 then selects.
                maskingCanvas.RemoveGraphics(r);
                maskingCanvas.AddGraph(graph);
                maskingCanvas.SelectGraph(maskingCanvas.GraphCount - 1);
                maskingCanvas.SetUpdateCurGroupPositionIsExpended();
            }
        }

        public override void SetCursor(DrawingCanvasBase DrawCanvas)
        {
            // A null canvas is skipped; otherwise the cross cursor is shown.
            if (DrawCanvas != null)
            {
                DrawCanvas.Cursor = Cursors.Cross;
            }
        }
    }
}
