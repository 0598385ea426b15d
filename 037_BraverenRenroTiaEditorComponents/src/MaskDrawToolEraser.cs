/*
 * Eraser tool that forwards press, drag and release at the pointer to whichever graph is selected
 * on a MaskDrawingCanvas. At press, droppers and brushes get the radius in their eraser axis
 * lists, then eraser points. Freehand graphs, face graphs and multipolygons of original type 3 or
 * 4 get a step value: 0 on press, 1 while dragging with the left button, 2 on release. SetCursor
 * shows a circle matching EraserRadius.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    class MaskDrawToolEraser : DrawToolBase
    {
        /// <summary>
        /// Radius for the cursor circle and for eraser calls. Droppers and brushes read it only at
        /// press time, while freehand and face graphs read it on every call.
        /// </summary>
        public int EraserRadius = 10;
        public MaskDrawToolEraser()
            : base()
        {

        }

        /// <summary>
        /// Cursor cache keyed by radius, so each distinct radius builds its cursor only once.
        /// </summary>
        private Dictionary<int, Cursor> _dic = new Dictionary<int, Cursor>();

        /// <summary>
        /// Set only when a press lands on a face graph. It gates face handling in move and release
        /// and stays set until the next press.
        /// </summary>
        private bool _isEditFaceGraph = false;

        /// <summary>
        /// Only left presses act. The first matching type branch runs and returns after refreshing
        /// the canvas.
        /// </summary>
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

            MaskDrawingCanvas canvas = DrawCanvas as MaskDrawingCanvas;

            var position = Mouse.GetPosition(canvas);
            _isEditFaceGraph = false;
            GraphBase curSelectGraph = canvas.GetSelectGraph();
            if (curSelectGraph is MaskGraphDropper)
            {
                var gDropper = curSelectGraph as MaskGraphDropper;
                // The radius is appended to both axis lists before the first point, and true marks
                // the start of a stroke.
                gDropper.EraserAxisXList.Add((double)EraserRadius);
                gDropper.EraserAxisYList.Add((double)EraserRadius);
                gDropper.AddEraserPoint(position, true);
                canvas.OnRefreshDrawing();
                return;
            }
            else if (curSelectGraph is MaskGraphBrush)
            {
                var graphBrush = curSelectGraph as MaskGraphBrush;
                graphBrush.EraserAxisXList.Add((double)EraserRadius);
                graphBrush.EraserAxisYList.Add((double)EraserRadius);
                graphBrush.AddEraserPoint(position, true);
                canvas.OnRefreshDrawing();
                return;
            }
            else if (curSelectGraph is MaskGraphFreehand)
            {
                var curGraph = curSelectGraph as MaskGraphFreehand;
                // A Handle of 0 means none exists yet, so one is created before the first eraser
                // point.
                if (curGraph.Handle == 0)
                {
                    curGraph.CreateHandle();
                }

                curGraph.AddEraserPoint(position, EraserRadius, 0);
                canvas.OnRefreshDrawing();
                return;
            }
            else if (curSelectGraph is MaskGraphFace)
            {
                var curGraph = curSelectGraph as MaskGraphFace;
                _isEditFaceGraph = true;
                if (_isEditFaceGraph)
                {
                    // Only the face branch captures the mouse. The release handler frees capture
                    // for all types.
                    Point pt = Mouse.GetPosition(DrawCanvas);

                    if (curGraph.Handle == 0)
                    {
                        curGraph.CreateHandle();
                    }
                    curGraph.AddPoint(pt, EraserRadius, 0, false);
                    curGraph.RefreshDrawing();
                    canvas.OnRefreshDrawing();
                    DrawCanvas.CaptureMouse();
                    return;
                }

            }
            else if (curSelectGraph is MaskGraphMultiPolygon )
            {
                // The eraser ignores multipolygons of any other original type.
                if ((curSelectGraph as MaskGraphMultiPolygon).OrignalGraphType == 3 || (curSelectGraph as MaskGraphMultiPolygon).OrignalGraphType == 4)
                {
                    var curGraph = curSelectGraph as MaskGraphMultiPolygon;
                    curGraph.AddEraserPoint(position, 0, false);
                    canvas.OnRefreshDrawing();
                    return;
                }
            }
        }

        /// <summary>
        /// Ignores moves unless the left button is held. Dropper and brush get false to continue
        /// the stroke begun at press.
        /// </summary>
        public override void OnMouseMove(DrawingCanvasBase DrawCanvas, MouseEventArgs e)
        {
            if (DrawCanvas == null)
            {
                return;
            }
            MaskDrawingCanvas canvas = DrawCanvas as MaskDrawingCanvas;
            Point position = Mouse.GetPosition(DrawCanvas);
            GraphBase curSelectGraph = canvas.GetSelectGraph();
            if (e.LeftButton == MouseButtonState.Pressed)
            {

                if (curSelectGraph is MaskGraphDropper)
                {
                    (curSelectGraph as MaskGraphDropper).AddEraserPoint(position, false);
                    canvas.OnRefreshDrawing();
                    return;
                }
                else if (curSelectGraph is MaskGraphBrush)
                {
                    var curGraph = curSelectGraph as MaskGraphBrush;
                    curGraph.AddEraserPoint(position, false);
                    canvas.OnRefreshDrawing();
                    return;
                }
                else if (curSelectGraph is MaskGraphFreehand)
                {
                    var curGraph = curSelectGraph as MaskGraphFreehand;
                    curGraph.AddEraserPoint(position, EraserRadius, 1);
                    canvas.OnRefreshDrawing();
                    return;
                }
                else if (curSelectGraph is MaskGraphFace && _isEditFaceGraph)
                {
                    var curGraph = curSelectGraph as MaskGraphFace;
                    Point pt = Mouse.GetPosition(DrawCanvas);
                    curGraph.AddPoint(pt, EraserRadius, 1, false);
                    curGraph.RefreshDrawing();
                    canvas.OnRefreshDrawing();
                    return;
                }
                else if (curSelectGraph is MaskGraphMultiPolygon)
                {
                    if ((curSelectGraph as MaskGraphMultiPolygon).OrignalGraphType == 3 || (curSelectGraph as MaskGraphMultiPolygon).OrignalGraphType == 4)
                    {
                        var curGraph = curSelectGraph as MaskGraphMultiPolygon;
                        curGraph.AddEraserPoint(position, 1, false);
                        canvas.OnRefreshDrawing();
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Dropper and brush refresh on any button release, while freehand and multipolygon need a
        /// left release. Face ends only if flagged at press. Capture is released afterwards in
        /// every case.
        /// </summary>
        public override void OnMouseUp(DrawingCanvasBase DrawCanvas, MouseButtonEventArgs e)
        {
            MaskDrawingCanvas canvas = DrawCanvas as MaskDrawingCanvas;

            Point position = Mouse.GetPosition(DrawCanvas);
            GraphBase curSelectGraph = canvas.GetSelectGraph();
            if (curSelectGraph is MaskGraphDropper)
            {
                (curSelectGraph as MaskGraphDropper).RefreshGraph();
            }
            else if (curSelectGraph is MaskGraphBrush)
            {
                var curGraph = curSelectGraph as MaskGraphBrush;
                curGraph.RefreshGraph();
            }
            else if (curSelectGraph is MaskGraphFreehand && e.ChangedButton == MouseButton.Left)
            {
                var curGraph = curSelectGraph as MaskGraphFreehand;
                curGraph.AddEraserPoint(position, EraserRadius, 2);
                curGraph.RefreshGraph();
            }
            else if (curSelectGraph is MaskGraphFace && _isEditFaceGraph)
            {
                var curGraph = curSelectGraph as MaskGraphFace;
                Point pt = Mouse.GetPosition(DrawCanvas);
                curGraph.AddPoint(pt, EraserRadius, 2, false);
                curGraph.OneEnd();
            }
            else if (curSelectGraph is MaskGraphMultiPolygon && e.ChangedButton == MouseButton.Left)
            {
                if ((curSelectGraph as MaskGraphMultiPolygon).OrignalGraphType == 3 || (curSelectGraph as MaskGraphMultiPolygon).OrignalGraphType == 4)
                {
                    var curGraph = curSelectGraph as MaskGraphMultiPolygon;
                    // The final multipolygon point is passed true, unlike the press and drag
                    // calls.
                    curGraph.AddEraserPoint(position, 2, true);
                    canvas.OnRefreshDrawing();
                }
            }

          
            DrawCanvas.ReleaseMouseCapture();
        }

        public override void SetCursor(DrawingCanvasBase DrawCanvas)
        {
            if (DrawCanvas == null)
            {
                return;
            }
            // Reuses the cached cursor for the current radius when one exists.
            DrawCanvas.Cursor = GetBrushCursor();
        }
        /// <summary>
        /// Builds a white circle with stroke thickness 2, centred in a box of size 2r+2, with the
        /// hotspot at the centre. For r = 10 this gives centre (11, 11), a 22 by 22 path and
        /// hotspot (11, 11).
        /// </summary>
        private Cursor GetBrushCursor()
        {
            if (_dic.ContainsKey(EraserRadius))
            {
                return _dic[EraserRadius];
            }
            EllipseGeometry gEllipse = new EllipseGeometry(new Point(EraserRadius + 1, EraserRadius + 1), EraserRadius, EraserRadius);
            Path path = new Path();
            path.Data = gEllipse;
            path.Width = EraserRadius * 2 + 2;
            path.Height = EraserRadius * 2 + 2;
            path.StrokeThickness = 2;
            path.Stroke = new SolidColorBrush(Colors.White);
            var cur = CursorHelper.CreateCursor(path, EraserRadius + 1, EraserRadius + 1, true);
            _dic.Add(EraserRadius, cur);
            return cur;
        }

    }
}
