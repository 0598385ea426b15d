/*
 * Provides the two mouse tools used on the path monitor canvas and the tool bar that switches
 * between them. The freehand tool drags handles of the graph it hits and, on left release, hands
 * that graph's point list to PathMonitorCanvas.Apply. The curve tool records a new stroke in value
 * space and shows it as a temporary line while the mouse moves. On release it thins the stroke to
 * a few evenly spaced key points, with times from 0 to 1, and applies those. Choosing the curve
 * tool hides the canvas's own line; the next mouse-up switches back to freehand and shows it
 * again.
 */
using Braveren.AppFramework.WPF;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Interaction logic for PathMonitorDrawTools.xaml
    /// </summary>
    public partial class PathMonitorDrawTools : DrawingToolsBase
    {
        public static readonly DependencyProperty ToolSelectorProperty =
            DependencyProperty.Register("ToolSelector", typeof(PathToolType), typeof(PathMonitorDrawTools));

        public PathMonitorDrawTools()
        {
            InitializeComponent();
            InitTools();
        }

        /// <summary>
        /// List order is the index InitToolSelector uses: freehand at 0, curve at 1. The curve tool
        /// produces linear segments.
        /// </summary>
        private void InitTools()
        {
            _tools.Add(new PathDrawToolFreehand());
            _tools.Add(new PathDrawToolCurveType()
            {
                PathType = Braveren.TaltaNia.GroupPathType.linear
            });
            _curToolIndex = 0;
        }

        private void StateButton_Click(object sender, RoutedEventArgs e)
        {
            StateButton button = sender as StateButton;
            if (button == null)
            {
                return;
            }

            // Curve hides the canvas's line so the new stroke is drawn alone; freehand shows the
            // line again.
            if (button == curveTool)
            {
                InitToolSelector(PathToolType.Curve);
                PathMonitorCanvas canvas = DrawCanvas as PathMonitorCanvas;
                if (canvas != null)
                {
                    canvas.StartDraw();
                }
            }
            else if (button == freeHand)
            {
                InitToolSelector(PathToolType.Freehand);
                PathMonitorCanvas canvas = DrawCanvas as PathMonitorCanvas;
                if (canvas != null)
                {
                    canvas.EndDraw();
                }
            }
        }

        /// <summary>
        /// The enum value is used directly as the list index, so PathToolType's numeric values must
        /// match the order set in InitTools.
        /// </summary>
        private void InitToolSelector(PathToolType type)
        {
            ToolSelector = type;
            _curToolIndex = (int)ToolSelector;
            _tools[_curToolIndex].SetCursor(DrawCanvas);
        }

        /// <summary>
        /// After the base class handles the release, a curve selection lasts for one stroke: it
        /// falls back to freehand and the canvas's line reappears.
        /// </summary>
        public override void OnTargetMouseUp(object sender, MouseButtonEventArgs e)
        {
            base.OnTargetMouseUp(sender, e);

            if (ToolSelector == PathToolType.Curve)
            {
                InitToolSelector(PathToolType.Freehand);
                PathMonitorCanvas canvas = DrawCanvas as PathMonitorCanvas;
                if (canvas != null)
                {
                    canvas.EndDraw();
                }
            }
        }

        public override IDrawSource DrawTarget
        {
            get
            {
                return base.DrawTarget;
            }
            set
            {
                base.DrawTarget = value;
            }
        }

        public PathToolType ToolSelector
        {
            get { return (PathToolType)GetValue(ToolSelectorProperty); }
            set { SetValue(ToolSelectorProperty, value); }
        }
    }

    /// <summary>
    /// Drag tool that remembers what the press hit and moves that handle by the pointer's movement
    /// since the previous event.
    /// </summary>
    internal class PathDrawToolFreehand : DrawToolBase
    {
        /// <summary>
        /// Hit from the last press, cleared after a left release. A HitHandleNumber of -1 means no
        /// handle was hit, and drags then do nothing.
        /// </summary>
        private BraverenDrawHitResultStruct? _hitResult = null;

        private Point _lastPoint = new Point(0, 0);

        public override void OnMouseDown(DrawingCanvasBase drawingCanvas, MouseButtonEventArgs e)
        {
            PathMonitorCanvas canvas = drawingCanvas as PathMonitorCanvas;
            if (canvas == null)
            {
                return;
            }
            // Middle and extra buttons are ignored. Left and right presses both record a hit and
            // may capture the mouse.
            if ((e.ChangedButton != MouseButton.Left) && (e.ChangedButton != MouseButton.Right))
            {
                return;
            }


            Point ptCanvas = Mouse.GetPosition(canvas);
            _hitResult = canvas.MakeHitTest(ptCanvas);
            if (_hitResult == null)
            {
                return;
            }
            _lastPoint = ptCanvas;

            HitResult hitResult = _hitResult.Value.Result;
            if (hitResult == HitResult.HitGraphObjectHandle || hitResult == HitResult.HitGraphView)
            {
                // Capture keeps move and up events coming to the canvas if the pointer leaves it
                // during a drag.
                canvas.CaptureMouse();
            }
        }

        public override void OnMouseMove(DrawingCanvasBase drawingCanvas, MouseEventArgs e)
        {
            PathMonitorCanvas canvas = drawingCanvas as PathMonitorCanvas;
            if (canvas == null)
            {
                return;
            }

            Point ptCanvas = Mouse.GetPosition(canvas);
            // Without the left button held, only the cursor changes: a handle's own cursor while
            // hovering it, otherwise the arrow.
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                BraverenDrawHitResultStruct hitResult = canvas.MakeHitTest(ptCanvas);

                Cursor c = null;
                if (hitResult.Result == HitResult.HitGraphObjectHandle)
                {
                    GraphBase graph = canvas.GetGraph(hitResult.GraphIndex);
                    c = graph.GetHandleCursor(hitResult.HitHandleNumber);
                }
                if (c == null)
                {
                    c = Cursors.Arrow;
                }
                canvas.Cursor = c;
            }
            else if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (_hitResult == null || _hitResult.Value.HitHandleNumber == -1)
                {
                    return;
                }

                GraphBase graph = canvas.GetGraph(_hitResult.Value.GraphIndex);
                if (graph == null)
                {
                    _hitResult = null;
                    return;
                }

                // MoveHandleTo gets the change since the previous event, not the absolute
                // position. Pressed at (100, 50) and moved to (104, 47), it receives (4, -3), and
                // _lastPoint becomes the new base.
                double x = ptCanvas.X - _lastPoint.X;
                double y = ptCanvas.Y - _lastPoint.Y;
                _lastPoint = ptCanvas;

                ptCanvas = new Point(x, y);
                int handleNumber = _hitResult.Value.HitHandleNumber;
                graph.MoveHandleTo(ptCanvas, ref handleNumber);
                graph.RefreshDrawing();
            }
        }

        public override void OnMouseUp(DrawingCanvasBase drawingCanvas, MouseButtonEventArgs e)
        {
            PathMonitorCanvas canvas = drawingCanvas as PathMonitorCanvas;
            if (canvas == null)
            {
                return;
            }

            Point ptCanvas = Mouse.GetPosition(canvas);

            if (e.ChangedButton == MouseButton.Left)
            {
                if (_hitResult == null || _hitResult.Value.HitHandleNumber == -1)
                {
                    canvas.ReleaseMouseCapture();
                    return;
                }

                GraphBase graph = canvas.GetGraph(_hitResult.Value.GraphIndex);
                if (graph == null)
                {
                    _hitResult = null;
                    canvas.ReleaseMouseCapture();
                    return;
                }

                // Movement between the final move event and the release is applied before the list
                // is sent.
                double x = ptCanvas.X - _lastPoint.X;
                double y = ptCanvas.Y - _lastPoint.Y;
                _lastPoint = ptCanvas;

                ptCanvas = new Point(x, y);
                int handleNumber = _hitResult.Value.HitHandleNumber;
                graph.MoveHandleTo(ptCanvas, ref handleNumber);
                graph.RefreshDrawing();

                // The list is read by reflection from any graph with a PointList property. A graph
                // without one, or whose value is not a PathPointCollection, is moved but not
                // applied.
                System.Reflection.PropertyInfo propertyInfo = graph.GetType().GetProperty("PointList");
                if (propertyInfo != null)
                {
                    object value = propertyInfo.GetValue(graph, null);
                    PathPointCollection pointList = value as PathPointCollection;
                    if (pointList != null)
                    {
                        canvas.Apply(pointList);
                    }
                }
                _hitResult = null;
            }
            // Runs for every button, so a right press that captured the mouse is released here
            // too.
            canvas.ReleaseMouseCapture();
        }

        public override void SetCursor(DrawingCanvasBase drawingCanvas) { }
    }

    /// <summary>
    /// Sketch tool that records one stroke per press as a new point list in the axes' value space.
    /// </summary>
    internal class PathDrawToolCurveType : DrawToolBase
    {
        private PathPointCollection _pathPoints;

        private PathMonitorGraphLine _line;

        public Braveren.TaltaNia.GroupPathType PathType
        {
            get;
            set;
        }

        /// <summary>
        /// Axis IDs and ranges, overwritten from the canvas's line graph at each press.
        /// </summary>
        private int _xID;
        private int _yID = 1;

        /// <summary>
        /// Sample counter. Each move event adds 1, so times count events, not elapsed time.
        /// </summary>
        private double _time;
        private double _horMin;
        private double _horMax;
        private double _verMin;
        private double _verMax;

        public override void OnMouseDown(DrawingCanvasBase drawingCanvas, MouseButtonEventArgs e)
        {
            PathMonitorCanvas canvas = drawingCanvas as PathMonitorCanvas;
            if (canvas == null)
            {
                return;
            }

            // Taking IDs and ranges from the existing line gives the stroke the same parameters
            // and scale as what is shown.
            canvas.GetRangeAndID(out _xID, out _horMin, out _horMax, out _yID, out _verMin, out _verMax);
            _time = 0;
            _pathPoints = new PathPointCollection();
            Point pt = e.GetPosition(drawingCanvas);
            pt = PositionPtToValuePt(pt, drawingCanvas);

            PointValue ptValue = new PointValue()
            {
                ParamId = _xID,
                Type = PathType,
                Value = pt.X
            };
            // X goes to the horizontal parameter and Y to the vertical one, both under the same
            // time key.
            _pathPoints.SetPoint(_time, ptValue);

            ptValue = new PointValue()
            {
                ParamId = _yID,
                Type = PathType,
                Value = pt.Y
            };
            _pathPoints.SetPoint(_time, ptValue);

            // The temporary graph is added after the axis and line graphs, so their indices stay 0
            // and 1.
            _line = new PathMonitorGraphLine(drawingCanvas);
            drawingCanvas.AddGraph(_line);
            _line.SetData(_pathPoints, _xID, _yID, _horMin, _horMax, _verMin, _verMax);
        }

        public override void OnMouseMove(DrawingCanvasBase drawingCanvas, MouseEventArgs e)
        {
            // _line is set only between press and release, so moves outside a stroke record
            // nothing.
            if (_line == null)
            {
                return;
            }

            _time = _time + 1.0;

            Point pt = e.GetPosition(drawingCanvas);
            pt = PositionPtToValuePt(pt, drawingCanvas);
            PointValue ptValue = new PointValue()
            {
                ParamId = _xID,
                Type = PathType,
                Value = pt.X
            };
            _pathPoints.SetPoint(_time, ptValue);

            ptValue = new PointValue()
            {
                ParamId = _yID,
                Type = PathType,
                Value = pt.Y
            };
            _pathPoints.SetPoint(_time, ptValue);
            _line.RefreshDrawing();
        }

        public override void OnMouseUp(DrawingCanvasBase drawingCanvas, MouseButtonEventArgs e)
        {
            if (_line == null)
            {
                return;
            }

            PathMonitorCanvas canvas = drawingCanvas as PathMonitorCanvas;
            if (canvas == null)
            {
                return;
            }

            // The stroke graph is removed before any check, so a stroke too short to keep simply
            // vanishes.
            drawingCanvas.DeleteGraph(_line);
            _line = null;

            _time = 0;

            // 驱动数据量，每10帧出一个关键点外加起始点。
            int size = Convert.ToInt32(Convert.ToDouble(_pathPoints.Count) / 10 + 1);
            // Example: 25 samples give 25 / 10 + 1 = 3.5, which Convert.ToInt32 rounds to 4. With
            // 4 or fewer samples, size falls below 2 and nothing is applied.
            size = Math.Min(_pathPoints.Count, size);
            if (size < 2)
            {
                return;
            }

            PathPointCollection newPointList = new PathPointCollection();

            int lastIndex = -1;
            int curIndex = -1;
            for (int i = 0; i < size; i++)
            {
                // Picks evenly spaced samples by rounding: for 25 samples and size 4, i = 0 to 3
                // gives indices 0, 7, 13 and 19. The check below adds a sample only once if two
                // positions round to the same index.
                curIndex = Convert.ToInt32((Convert.ToDouble(i) * Convert.ToDouble(_pathPoints.Count) / Convert.ToDouble(size) + 0.5));
                if (curIndex != lastIndex)
                {
                    lastIndex = curIndex;
                    PathPoint point = _pathPoints[curIndex];
                    // Times are rescaled by output position to fractions from 0 to 1: 0, 1/3, 2/3
                    // and 1 for size 4.
                    point.Time = Convert.ToDouble(i) / Convert.ToDouble(size - 1);
                    newPointList.Add(point);
                }
            }
            canvas.Apply(newPointList);
        }

        public override void SetCursor(DrawingCanvasBase drawingCanvas) { }

        private Point PositionPtToValuePt(Point pt, DrawingCanvasBase drawingCanvas)
        {
            return new Point(PositionToValue(pt.X, drawingCanvas, true), PositionToValue(pt.Y, drawingCanvas, false));
        }

        /// <summary>
        /// Linear map from pixels to axis values, with Y flipped so the bottom edge is verMin.
        /// Example: width 200 and range -200 to 200 map X 50 to -200 + 50 / 200 * 400 = -100;
        /// height 200 maps Y 50 to 100. Results are rounded to two decimals.
        /// </summary>
        private double PositionToValue(double v, DrawingCanvasBase drawingCanvas, bool isHor)
        {
            double result = (isHor ? _horMin : _verMin) + (isHor ? v : drawingCanvas.ActualHeight - v) / (isHor ? drawingCanvas.ActualWidth : drawingCanvas.ActualHeight) * (isHor ? _horMax - _horMin : _verMax - _verMin);
            result = Math.Round(result, 2);
            return result;
        }
    }
}
