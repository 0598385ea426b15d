/*
 * Mouse handling drives the single shown graphics object through one left-button drag. MouseDown
 * picks a handle and captures the mouse, MouseMove resizes or moves the object while _dragging is
 * set, and MouseUp releases the capture and hands the result to the Motion3DTrackEditorModel found
 * in DataContext. A press with the Pointer tool needs an object already shown; with none, nothing
 * happens. A moved path is sent as handle points divided by the canvas's actual size.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Braveren.RenroTia.EditorComponents.Util.DrawCanvas;

namespace Motion3DTrackEditor.DrawTools
{
    /// <summary>
    /// The motion editor's drawing surface: it holds one graphics object as its only visual child.
    /// The Rectangle tool draws a selection rectangle; the Pointer tool moves the shown path or
    /// picks layer points. A finished rectangle or moved path goes to the editor model as a path
    /// in fractions of the canvas size; picked layer points add a layer.
    /// </summary>
    public class DrawingCanvas : Canvas
    {
        /// <summary>
        /// Tool decides what a left press does: Rectangle starts a new rectangle, and any other
        /// value hit-tests the shown object.
        /// </summary>
        public static readonly DependencyProperty ToolProperty = DependencyProperty.Register("Tool",
            typeof(ShapeToolType), typeof(DrawingCanvas), new PropertyMetadata(ShapeToolType.Pointer));
        /// <summary>
        /// ActualScale, LineWidth and ObjectColor are used only when a press creates a new
        /// rectangle.
        /// </summary>
        public static readonly DependencyProperty ActualScaleProperty = DependencyProperty.Register("ActualScale",
            typeof(double), typeof(DrawingCanvas), new PropertyMetadata(1.0));
        public static readonly DependencyProperty LineWidthProperty = DependencyProperty.Register("LineWidth",
            typeof(double), typeof(DrawingCanvas), new PropertyMetadata(2.0));
        public static readonly DependencyProperty ObjectColorProperty = DependencyProperty.Register("ObjectColor",
            typeof(Color), typeof(DrawingCanvas), new PropertyMetadata(Color.FromRgb(255, 255, 255)));

        /// <summary>
        /// Holds at most one visual. Exposing it through VisualChildrenCount and GetVisualChild is
        /// what lets the object render and take hits.
        /// </summary>
        private readonly VisualCollection _graphicsList;
        /// <summary>
        /// The previous mouse position, so a polygon move uses the distance covered since the last
        /// move event.
        /// </summary>
        private Point _lastPoint;
        /// <summary>
        /// Starts at -1. In MouseMove, a value above 0 drags that handle of a rectangle and 0 moves
        /// a polygon as a whole.
        /// </summary>
        private int _handleNumber = -1;
        private bool _dragging;
        /// <summary>
        /// Records whether any drag step changed the object; MouseUp reports a path only when it
        /// did, so a plain click sends nothing to the model.
        /// </summary>
        private bool _moved;

        public DrawingCanvas()
        {
            _graphicsList = new VisualCollection(this);
            FocusVisualStyle = null;
            // A canvas without a background is not hit-tested where it is empty.
            Background = Brushes.Transparent;
            MouseDown += OnCanvasMouseDown;
            MouseMove += OnCanvasMouseMove;
            MouseUp += OnCanvasMouseUp;
        }

        public ShapeToolType Tool
        {
            get { return (ShapeToolType)GetValue(ToolProperty); }
            set { SetValue(ToolProperty, value); }
        }

        public double ActualScale
        {
            get { return (double)GetValue(ActualScaleProperty); }
            set { SetValue(ActualScaleProperty, value); }
        }

        public double LineWidth
        {
            get { return (double)GetValue(LineWidthProperty); }
            set { SetValue(LineWidthProperty, value); }
        }

        public Color ObjectColor
        {
            get { return (Color)GetValue(ObjectColorProperty); }
            set { SetValue(ObjectColorProperty, value); }
        }

        /// <summary>
        /// The one graphics object shown, or null; assigning replaces what was shown.
        /// </summary>
        public GraphicsBase GraphicsObject
        {
            // Returns the first child if it is a GraphicsBase, and null otherwise.
            get { return _graphicsList.Count > 0 ? _graphicsList[0] as GraphicsBase : null; }
            set
            {
                // Cleared first so the collection never holds more than one object.
                _graphicsList.Clear();
                if (value != null)
                {
                    _graphicsList.Add(value);
                }
            }
        }

        /// <summary>
        /// Removes the shown object and goes back to the Pointer tool.
        /// </summary>
        public void Clear()
        {
            _graphicsList.Clear();
            Tool = ShapeToolType.Pointer;
        }

        protected override int VisualChildrenCount
        {
            get { return _graphicsList.Count; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return _graphicsList[index];
        }

        private void OnCanvasMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Left)
            {
                return;
            }
            Point point = e.GetPosition(this);
            _lastPoint = point;
            _moved = false;
            if (Tool == ShapeToolType.Rectangle)
            {
                // The new rectangle starts one pixel wide and high at the press point and is
                // marked selected.
                GraphicsObject = new GraphicsRectangle(point.X, point.Y, point.X + 1, point.Y + 1, LineWidth, ObjectColor, ActualScale);
                GraphicsObject.IsSelected = true;
                // Handle 3 is the bottom right corner, which follows the mouse.
                _handleNumber = 3;
            }
            else if (GraphicsObject != null)
            {
                // The hit-test result becomes the handle number that MouseMove and MouseUp act on.
                _handleNumber = GraphicsObject.MakeHitTest(point);
            }
            else
            {
                // A Pointer press with nothing shown starts no drag and takes no capture.
                return;
            }
            _dragging = true;
            // Capture keeps move and up events arriving even if the mouse leaves the canvas during
            // the drag.
            CaptureMouse();
        }

        private void OnCanvasMouseMove(object sender, MouseEventArgs e)
        {
            GraphicsBase graphics = GraphicsObject;
            if (graphics == null)
            {
                return;
            }
            Point point = e.GetPosition(this);
            if (!_dragging)
            {
                // Hovering over the layer points updates the suggested layer.
                if (graphics is GraphicsMotion3DTrackPoint)
                {
                    graphics.MakeHitTest(point);
                    graphics.RefreshDrawing();
                }
                return;
            }
            // Rectangles follow only a handle above 0, and polygons move whole only for handle 0;
            // any other case leaves the object alone but still updates _lastPoint.
            if (graphics is GraphicsRectangleBase && _handleNumber > 0)
            {
                // The handle is passed by ref, so MoveHandleTo may change which handle is dragged
                // from then on.
                graphics.MoveHandleTo(point, ref _handleNumber);
                _moved = true;
            }
            else if (graphics is GraphicsPolygon && _handleNumber == 0)
            {
                // Example: with a last point of (10,10) and a current point of (13,8), the polygon
                // moves by (3,-2).
                graphics.Move(point.X - _lastPoint.X, point.Y - _lastPoint.Y);
                _moved = true;
            }
            _lastPoint = point;
        }

        private void OnCanvasMouseUp(object sender, MouseButtonEventArgs e)
        {
            // A release with no drag started here, or a release of another button, is ignored.
            if (!_dragging || e.ChangedButton != MouseButton.Left)
            {
                return;
            }
            _dragging = false;
            // Capture is released before the null checks, so the mouse is freed even when no model
            // is bound.
            ReleaseMouseCapture();
            GraphicsBase graphics = GraphicsObject;
            Motion3DTrackEditorModel model = DataContext as Motion3DTrackEditorModel;
            if (graphics == null || model == null)
            {
                return;
            }
            Point point = e.GetPosition(this);
            GraphicsMotion3DTrackPoint layerPoints = graphics as GraphicsMotion3DTrackPoint;
            if (layerPoints != null)
            {
                // A handle above 0 counts as picking a point; otherwise the click can only accept
                // the suggested layer.
                bool picked = _handleNumber > 0;
                if (picked)
                {
                    layerPoints.MouseUp(point, ref _handleNumber);
                }
                // A suggested layer (clicked without Ctrl) or three picked points give the layer.
                if ((!picked && layerPoints.IsRecommendedLayerSelected) || layerPoints.SelectList.Count == 3)
                {
                    // The model gets a copy of the array, not the graphics object's own array.
                    model.PolygonPoint3D = (float[])layerPoints.PolygonPoint3D.Clone();
                    model.AddLayer();
                }
                else
                {
                    // With fewer than three points and no accepted suggestion, the canvas only
                    // redraws to show the picks so far.
                    layerPoints.RefreshDrawing();
                }
                return;
            }
            // Rectangles and polygons end their handle drag here, before the path is read.
            graphics.MouseUp(point, ref _handleNumber);
            // Without movement, or on a canvas of zero size (which would make the division below
            // meaningless), no path is reported.
            if (!_moved || ActualWidth <= 0 || ActualHeight <= 0)
            {
                return;
            }
            // Handles are read only after Normalize has run.
            graphics.Normalize();
            List<Point> path = new List<Point>();
            // Handles are numbered from 1 to HandleCount.
            for (int i = 1; i <= graphics.HandleCount; i++)
            {
                Point handle = graphics.GetHandle(i);
                // Example: a handle at (100,50) on a 400 by 200 canvas becomes (0.25,0.25).
                path.Add(new Point(handle.X / ActualWidth, handle.Y / ActualHeight));
            }
            model.OnMotionLayerPathChanged(path);
        }
    }
}
