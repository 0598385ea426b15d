/*
 * Extends a shape-drawing canvas so that a single editable shape can be drawn over a video preview
 * area. Shapes move between two forms. In canvas pixels they are edited by the inherited tools. In
 * coordinates normalized to a preview rectangle centered in the canvas, they are exchanged as
 * SplitGraph objects with the editor model found in DataContext. SetGraphicsObject loads a
 * SplitGraph into the inherited GraphicsObject. Mouse-up, Delete, click selection and drops then
 * report back through the model's callbacks. PreviewContentRectWidth, PreviewContentRectHeight and
 * m_PreviewContentRect are shared by every conversion and by the snapping code, and they stay zero
 * until Resize is called. A child overlay canvas holds the edit mode that decides whether mouse
 * input goes to the drawing tools at all.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Braveren.RenroTia.EditorComponents.Util.DrawCanvas;
using Braveren.TaltaNia.AssetDb;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;
using System.Windows.Media;
using System.Collections.Generic;
using Braveren.AppFramework.WPF;
using Braveren.AppFramework;
using System.ComponentModel;
using Braveren.RenroTia.ElromexTools;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;


namespace MontageTemplateEditor
{
    /// <summary>
    /// Works on the one shape held in the base class's GraphicsObject. GraphicsTransSplitGraph and
    /// ChangeSplitGraphValue turn that shape into a normalized SplitGraph, and SetGraphicsObject
    /// goes the other way. ScreenAlignHelp snaps the shape to guide lines computed from the preview
    /// area or from the model's other split graphs.
    /// </summary>
    public class MontageTemplateDrawingCanvas : DrawingCanvas
    {
        /// <summary>
        /// Backing field for IsModifyShape. NotifyPropertyValueChange reads it, while shape buttons
        /// are enabled, to choose between reporting NoModify and reporting a move.
        /// </summary>
        private bool _isModifyShape;

        /// <summary>
        /// 指标内容，如mos、缩放、旋转value、点击选中、字幕点击状态等
        /// </summary>
        public MontageTemplateClipEditCanvas m_montageTemplateClipEditCanvas;

        /// <summary>
        /// Pixel size of the preview content area. It is centered in the canvas, so every
        /// conversion takes its origin as ((ActualWidth - width) / 2, (ActualHeight - height) / 2).
        /// Both values stay 0 until Resize or the public setters assign them. With 0, the
        /// normalized conversions divide by zero and produce infinite or NaN coordinates.
        /// </summary>
        private double m_PreviewContentRectWidth;
        private double m_PreviewContentRectHeight;

        /// <summary>
        /// Set only when a left press reached a tool, and cleared on the matching left release.
        /// DrawingCanvas_MouseUp uses it to ignore releases whose press was filtered out by the
        /// edit mode or never reached a tool.
        /// </summary>
        private bool _mouseDown;
        /// <summary>
        /// _isDrag is true between an accepted OnDragOver and the following OnDragLeave or OnDrop,
        /// and OnRender draws the drop-area highlight only while it is set. _dragPoint holds the
        /// drag position in canvas pixels and is always converted to normalized coordinates before
        /// the model sees it.
        /// </summary>
        protected bool _isDrag;
        protected Point _dragPoint;
        /// <summary>
        /// The preview area in canvas pixels, rebuilt only in Resize. Alignment uses it as the
        /// frame for preview-edge guides, as the extent of line-angle guides, and in RectContains.
        /// </summary>
        private Rect m_PreviewContentRect;

        /// <summary>
        /// 对齐辅助线相关的
        /// </summary>
        private List<AlignLineInfo> m_AlignLines;
        /// <summary>
        /// Set by ScreenAlignHelp when the guide set changed or was cleared, and read by OnRender
        /// to decide whether m_AlignLines is drawn.
        /// </summary>
        private bool m_IsUpdateAlignLines;

        /// <summary>
        /// Creates the overlay and replaces the listed entries of the inherited tools array, which
        /// is indexed by ShapeToolType, with montage template tool variants. The mouse handlers
        /// dispatch to whichever object sits at the current Tool index.
        /// </summary>
        public MontageTemplateDrawingCanvas() : base()
        {
            m_montageTemplateClipEditCanvas = new MontageTemplateClipEditCanvas();
            m_AlignLines = new List<AlignLineInfo>();

            //画图工具
            this.DataContextChanged += new DependencyPropertyChangedEventHandler(OnDataContextChanged);
            tools[(int)ShapeToolType.Pointer] = new MontageTemplateToolPointer();
            tools[(int)ShapeToolType.Line] = new MontageTemplateToolLine();
            tools[(int)ShapeToolType.Curve] = new MontageTemplateToolCurve();
            tools[(int)ShapeToolType.Rectangle] = new MontageTemplateToolRectangle();
            tools[(int)ShapeToolType.Ellipse] = new MontageTemplateToolEllipse();
            tools[(int)ShapeToolType.Hexagon] = new MontageTemplateToolHexagon();
            tools[(int)ShapeToolType.Triangle] = new MontageTemplateToolTriangle();
            tools[(int)ShapeToolType.Pentacle] = new MontageTemplateToolPentacle();
            tools[(int)ShapeToolType.Arrow] = new MontageTemplateToolArrow();
            tools[(int)ShapeToolType.Heart] = new MontageTemplateToolHeart();
            tools[(int)ShapeToolType.Moon] = new MontageTemplateToolMoon();
            tools[(int)ShapeToolType.Pentagon] = new MontageTemplateToolPentagon();
            tools[(int)ShapeToolType.Star] = new MontageTemplateToolStar();
            tools[(int)ShapeToolType.Hexagram] = new MontageTemplateToolHexagram();

            //剪辑辅助
            AddVisualChild(m_montageTemplateClipEditCanvas);
            // The overlay is attached as an extra visual and logical child rather than through a
            // panel's children. It is therefore reachable only through the VisualChildrenCount and
            // GetVisualChild overrides below, and it is measured and arranged by hand in
            // DrawingCanvas_SizeChanged.
            AddLogicalChild(m_montageTemplateClipEditCanvas);
            Canvas.SetTop(m_montageTemplateClipEditCanvas, 0);
            Canvas.SetLeft(m_montageTemplateClipEditCanvas, 0);

            // A transparent brush, unlike a null background, makes the whole overlay hit-testable.
            // Mouse input over its empty parts therefore lands on the overlay and bubbles up to
            // this canvas.
            m_montageTemplateClipEditCanvas.Background = Brushes.Transparent;
        }

        /// <summary>
        /// Plain flag with no change notification. Only NotifyPropertyValueChange reads it, and
        /// only while ShapeButtonEnable is true.
        /// </summary>
        public bool IsModifyShape
        {
            get { return _isModifyShape; }
            set
            {
                if (_isModifyShape != value)
                {
                    _isModifyShape = value;
                }
            }
        }

        /// <summary>
        /// Assigning this does not rebuild m_PreviewContentRect and does not move the current
        /// shape. Resize remaps the shape using the old value first and only then assigns the new
        /// one, so the order of steps there matters.
        /// </summary>
        public double PreviewContentRectWidth
        {
            get
            {
                return m_PreviewContentRectWidth;
            }
            set
            {
                if (m_PreviewContentRectWidth != value)
                {
                    m_PreviewContentRectWidth = value;
                }

            }
        }
        /// <summary>
        /// Height counterpart of PreviewContentRectWidth, used for every Y conversion between
        /// pixels and normalized coordinates.
        /// </summary>
        public double PreviewContentRectHeight
        {
            get
            {
                return m_PreviewContentRectHeight;
            }
            set
            {
                if (m_PreviewContentRectHeight != value)
                {
                    m_PreviewContentRectHeight = value;
                }

            }
        }

        /// <summary>
        /// Counts the overlay as one extra child after the base children. Because WPF renders
        /// children in index order, the overlay is drawn above everything the base canvas holds.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get
            {
                return base.VisualChildrenCount + 1;
            }
        }

        /// <summary>
        /// Indices below the base count are passed to the base, and the single remaining index
        /// returns the overlay. For example, with three base children, indices 0 to 2 come from the
        /// base, 3 is the overlay, and 4 throws.
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            if (index < 0 || index >= VisualChildrenCount)
            {
                throw new ArgumentOutOfRangeException("index");
            }

            if ((index >= 0) && (index < base.VisualChildrenCount))
            {
                return base.GetVisualChild(index);
            }

            return this.m_montageTemplateClipEditCanvas;
        }

        protected override void DrawingCanvas_Loaded(object sender, RoutedEventArgs e)
        {
            base.DrawingCanvas_Loaded(sender, e);

            //用于监听示图切换，再切换为图形工具
            var editModel = this.DataContext as MontageTemplateEditorModel;
            // Subscribes to PropertyChanged only when DataContext already holds a
            // MontageTemplateEditorModel at load time. Values of other types are ignored.
            if (editModel != null)
            {
                editModel.PropertyChanged += new PropertyChangedEventHandler(OnModelPropertyChanged);
            }
        }

        /// <summary>
        /// 更新DataContext
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            //移除旧的
            MontageTemplateEditorModel oldModel = e.OldValue as MontageTemplateEditorModel;
            // The old model is detached first, so a replaced model no longer reaches
            // OnModelPropertyChanged. Removing with a freshly created delegate works because
            // delegates compare equal by target and method.
            if (oldModel != null)
            {
                oldModel.PropertyChanged -= new PropertyChangedEventHandler(OnModelPropertyChanged);
            }

            //添加新的
            MontageTemplateEditorModel newModel = e.NewValue as MontageTemplateEditorModel;
            if (newModel != null)
            {
                newModel.PropertyChanged += new PropertyChangedEventHandler(OnModelPropertyChanged);
            }
        }

        /// <summary>
        /// 鼠标松开执动作
        /// </summary>
        private void OnButtonUp()
        {
            // Runs after the tool's mouse-up has finished the gesture. It redraws the shape and
            // reports it to the model as a final, non-simulated change. It is called only from
            // DrawingCanvas_MouseUp, and only in SplitGraphEditMode.
            if (GraphicsObject != null)
            {
                GraphicsObject.RefreshDrawing();
            }
            NotifyPropertyValueChange(false);
        }

        /// <summary>
        /// 鼠标按下执动作
        /// </summary>
        /// <param name="point"></param>
        private void OnButtonDown(Point point)
        {
            // Runs after the tool's OnMouseDown, so GraphicsObject and HandleNumber reflect this
            // press. On an already selected curve, grabbing handle 1 or 2 switches the pointer
            // tool into size mode with no resize target.
            if (Tool == ShapeToolType.Pointer && GraphicsObject is MonatageTemplateGraphicsCurve)
            {
                if (GraphicsObject.IsSelected && (HandleNumber == 1 || HandleNumber == 2))
                {
                    (tools[(int)Tool] as ToolPointer).ResizeObject = null;
                    (tools[(int)Tool] as ToolPointer).SelectMode = Braveren.RenroTia.EditorComponents.Util.DrawCanvas.SelectionMode.Size;
                }
            }
            // A pointer press that hit no handle, meaning HandleNumber is below zero, is sent as a
            // selection point in normalized coordinates so the model can pick the object at that
            // position.
            if (Tool == ShapeToolType.Pointer && HandleNumber < 0)
            {
                NotifySelectValueChange(point);
            }
        }

        private void OnModelPropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
        }

        protected override void DrawingCanvas_KeyEventHandle(object sender, KeyEventArgs e)
        {
            // The base key handling runs first. A Delete then reports the selected shape's removal
            // with a null graph and GraphControl.Delete, leaving the removal to the model. The
            // Focus call in DrawingCanvas_MouseDown is what lets keys reach this canvas after a
            // click.
            base.DrawingCanvas_KeyEventHandle(sender, e);

            if (e.Key == Key.Delete && GraphicsObject != null && GraphicsObject.IsSelected)
            {
                var model = this.DataContext as IMontageTemplateEditorModel;
                if (model != null)
                {
                    model.OnSelectObjectPathChanged(null, GraphControl.Delete, false);
                }
            }
        }

        protected override void DrawingCanvas_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // In ClipPropertyEditMode the press is neither handled nor passed to a tool, so clip
            // editing on the overlay owns the mouse. The mode is read from the overlay, which the
            // MontageTemplateEditModeValue setter keeps current.
            if (m_montageTemplateClipEditCanvas.MontageTemplateEditModeValue == MontageTemplateEditMode.ClipPropertyEditMode)
            {
                return;
            }

            // With no tool at the current index, the press is swallowed so nothing else reacts to
            // it.
            if (tools[(int)Tool] == null)
            {
                e.Handled = true;
                return;
            }

            // Only the left button drives tools and sets _mouseDown. Other buttons skip straight
            // to the pass-through test and cursor update below.
            if (e.ChangedButton == MouseButton.Left)
            {
                _mouseDown = true;
                Focus();
                tools[(int)Tool].OnMouseDown(this, e);
                OnButtonDown(e.GetPosition(this));
            }
            var editModel = this.DataContext as MontageTemplateEditorModel;
            // With the pointer tool, no shape, visible preview scroll bars and no inspector
            // selection, the event returns unhandled so an enclosing element can process it. Every
            // other path below marks the press handled.
            if (Tool == ShapeToolType.Pointer && GraphicsObject == null && editModel.PreviewScrollBarVis == System.Windows.Controls.ScrollBarVisibility.Visible && editModel.Inspector_SelectedIndex == -1)
            {
                return;
            }
            // The overlay sits above the drawing surface and would otherwise show its own cursor,
            // so it receives the current tool cursor after each press, move and release.
            m_montageTemplateClipEditCanvas.Cursor = Cursor;
            e.Handled = true;
        }
        protected override void DrawingCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            // Same edit-mode gate as DrawingCanvas_MouseDown. In ClipPropertyEditMode no tool sees
            // the movement.
            if (m_montageTemplateClipEditCanvas.MontageTemplateEditModeValue == MontageTemplateEditMode.ClipPropertyEditMode)
            {
                return;
            }

            //实际上只要放大比例大于1就会一直滚动，会和滚轮冲突，这里是放大比例大于1不滚动，=1才滚动
            var editModel = this.DataContext as MontageTemplateEditorModel;
            // Same pass-through condition as in DrawingCanvas_MouseDown. When it holds, the base
            // move handling is skipped and the event stays available to an enclosing element.
            if (Tool == ShapeToolType.Pointer && GraphicsObject == null && editModel.PreviewScrollBarVis == System.Windows.Controls.ScrollBarVisibility.Visible && editModel.Inspector_SelectedIndex == -1)
            {
                return;
            }
            base.DrawingCanvas_MouseMove(sender, e);
            m_montageTemplateClipEditCanvas.Cursor = Cursor;
        }
        protected override void DrawingCanvas_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Releases without a recorded left press, or with no current tool, are ignored.
            if (!_mouseDown || tools[(int)Tool] == null)
            {
                return;
            }

            if (e.ChangedButton == MouseButton.Left)
            {
                _mouseDown = false;

                tools[(int)Tool].OnMouseUp(this, e);
                // The tool always finishes its gesture, but the result is reported to the model
                // only in SplitGraphEditMode.
                if (m_montageTemplateClipEditCanvas.MontageTemplateEditModeValue == MontageTemplateEditMode.SplitGraphEditMode)
                {
                    OnButtonUp();
                }
            }

            m_montageTemplateClipEditCanvas.Cursor = Cursor;
        }

        /**
         * 通知剪辑控件形状改变
         */
        private void NotifyPropertyValueChange(bool IsSimulate)
        {
            // Chooses the change type. When shape buttons are enabled and IsModifyShape is false,
            // it reports NoModify even if nothing moved. In every other case it reports Move only
            // when Wasmove is set, and otherwise returns without any call. For example, a click
            // that selects a shape without dragging it, with IsModifyShape true, sends nothing.
            var model = this.DataContext as IMontageTemplateEditorModel;
            if (model != null)
            {
                GraphControl controlType;
                if (ShapeButtonEnable)
                {
                    if (!IsModifyShape)
                    {
                        //界面关闭或切换形状后如果graphicsObject再被改变下面都直接赋值eNoNodeModify
                        controlType = GraphControl.NoModify;
                    }
                    else
                    {
                        if (Wasmove)
                        {
                            controlType = GraphControl.Move;
                        }
                        else
                        {
                            return;
                        }
                    }
                }
                else
                {
                    if (Wasmove)
                    {
                        controlType = GraphControl.Move;
                    }
                    else
                    {
                        return;
                    }
                }

                // The shape is converted to normalized form, given its shared attributes, and
                // passed on. A shape that GraphicsTransSplitGraph cannot convert, or whose points
                // IsDraw rejects, yields null, and nothing is sent.
                if (GraphicsObject != null)
                {
                    var split = GraphicsTransSplitGraph(GraphicsObject, Width, Height);

                    if (split != null)
                    {
                        ChangeSplitGraphValue(ref split, GraphicsObject);
                        model.OnSelectObjectPathChanged(split, controlType, IsSimulate);
                    }
                }
            }
        }
        /// <summary>
        /// Maps a canvas pixel to preview coordinates, where the preview's top-left is (0,0) and
        /// its bottom-right is (1,1). With ActualWidth 800 and a preview width of 600, the origin X
        /// is 100, so X 400 becomes (400 - 100) / 600 = 0.5 and X 50 becomes about -0.083. Values
        /// outside the preview are not clamped.
        /// </summary>
        private TGPoint GraphicsPointTransSplitGraphPoint(Point point)
        {
            double startPointX = (ActualWidth - PreviewContentRectWidth) / 2;
            double startPointY = (ActualHeight - PreviewContentRectHeight) / 2;
            TGPoint centerpoint = new TGPoint((point.X - startPointX) / PreviewContentRectWidth, (point.Y - startPointY) / PreviewContentRectHeight);
            return centerpoint;
        }

        /// <summary>
        /// Inverse of GraphicsPointTransSplitGraphPoint: with the same sizes, 0.5 maps back to 0.5
        /// * 600 + 100 = 400. Both directions use the rendered ActualWidth and ActualHeight, not
        /// the Width and Height that Resize assigns.
        /// </summary>
        private Point SplitGraphPointTransGraphicsPoint(TGPoint point)
        {

            double startPointX = (ActualWidth - PreviewContentRectWidth) / 2;
            double startPointY = (ActualHeight - PreviewContentRectHeight) / 2;
            Point centerpoint = new Point(point.X * PreviewContentRectWidth + startPointX, point.Y * PreviewContentRectHeight + startPointY);
            return centerpoint;
        }

        /// <summary>
        /// DrawingProcess中保存的SplitGraph图形转为在画布上绘制的图形显示
        /// </summary>
        public SplitGraph GraphicsTransSplitGraph(GraphicsBase b, double Width, double Height)
        {
            // Tests the line type first, then the curve, then the rectangle-based family; any
            // other GraphicsBase yields null. Each branch returns null when IsDraw rejects the
            // shape's defining points. Only geometry is filled in here, and ChangeSplitGraphValue
            // adds color, center, rotation and corners afterwards.
            MontageTemplateGraphicsLine line = b as MontageTemplateGraphicsLine;
            MonatageTemplateGraphicsCurve curve = b as MonatageTemplateGraphicsCurve;
            GraphicsRectangleBase rectBase = b as GraphicsRectangleBase;
            if (line != null)
            {
                //获取坐标
                if (!line.IsDraw(line.Start, line.End))
                {
                    return null;
                }
                // A line keeps only its two endpoints, normalized. Its rotation and center come
                // later from ChangeSplitGraphValue.
                SplitGraphLine splitLine = new SplitGraphLine();
                splitLine.Point1 = GraphicsPointTransSplitGraphPoint(line.Start);
                splitLine.Point2 = GraphicsPointTransSplitGraphPoint(line.End);
                return splitLine;
            }
            else if (curve != null)
            {
                if (!curve.IsDraw(curve.Start, curve.End))
                {
                    return null;
                }
                // The curve carries six normalized points: both ends, the control point, the drag
                // point taken from CurvePoint, and the outer ends of the two tangent lines.
                SplitGraphCurve splitcurve = new SplitGraphCurve();
                splitcurve.ControlPoint = GraphicsPointTransSplitGraphPoint(curve.ControlPoint);
                splitcurve.CurveEndPoint1 = GraphicsPointTransSplitGraphPoint(curve.Start);
                splitcurve.CurveEndPoint2 = GraphicsPointTransSplitGraphPoint(curve.End);
                splitcurve.DragPoint = GraphicsPointTransSplitGraphPoint(curve.CurvePoint);
                splitcurve.StraightLineEndPoint1 = GraphicsPointTransSplitGraphPoint(curve.StartTangentsPoint);
                splitcurve.StraightLineEndPoint2 = GraphicsPointTransSplitGraphPoint(curve.EndTangentsPoint);
                return splitcurve;
            }
            else if (rectBase != null)
            {
                if (!rectBase.IsDraw(rectBase.TLPt, rectBase.BRPt))
                {
                    return null;
                }
                // Within the rectangle family, the ellipse is tested first, then the plain
                // rectangle, then the point-list shapes. All of them get their four corners later
                // in ChangeSplitGraphValue.
                GraphicsEllipse ellipse = b as GraphicsEllipse;
                GraphicsRectangle graphRect = b as GraphicsRectangle;
                GraphicsUnique unique = b as GraphicsUnique;
                if (ellipse != null)
                {
                    // An ellipse is reduced to its radii, each divided by the preview size on its
                    // own axis. For example, a RadiusX of 150 pixels in a 600-pixel preview
                    // becomes 0.25. Its position is carried only by the center and corners set
                    // later.
                    SplitGraphOval splitellipse = new SplitGraphOval();
                    splitellipse.RadiusX = ellipse.RadiusX / PreviewContentRectWidth;
                    splitellipse.RadiusY = ellipse.RadiusY / PreviewContentRectHeight;
                    return splitellipse;
                }
                else if (graphRect != null)
                {
                    // A rectangle is emitted as a four-point polygon in the order TL, TR, BR, BL.
                    // SetGraphicsObject turns any four-point polygon back into a rectangle, so the
                    // point count is what identifies the shape on the return trip.
                    SplitGraphGeneralPolygon splitlist = new SplitGraphGeneralPolygon();
                    splitlist.PointList.Add(GraphicsPointTransSplitGraphPoint(graphRect.TLPt));
                    splitlist.PointList.Add(GraphicsPointTransSplitGraphPoint(graphRect.TRPt));
                    splitlist.PointList.Add(GraphicsPointTransSplitGraphPoint(graphRect.BRPt));
                    splitlist.PointList.Add(GraphicsPointTransSplitGraphPoint(graphRect.BLPt));
                    return splitlist;
                }
                else if (unique != null)
                {
                    GraphicsHeart heart = b as GraphicsHeart;
                    GraphicsMoon moon = b as GraphicsMoon;
                    if (heart != null)
                    {
                        // Hearts and moons are read from fixed slots 0 to 5 of _pointList, so that
                        // list must hold at least six points in this order. Each slot lands in a
                        // named property instead of a point list.
                        SplitGraphHeart splitheart = new SplitGraphHeart();
                        splitheart.StartPoint = GraphicsPointTransSplitGraphPoint(heart._pointList[0]);
                        splitheart.EndPoint = GraphicsPointTransSplitGraphPoint(heart._pointList[1]);
                        splitheart.LeftControlPointUp = GraphicsPointTransSplitGraphPoint(heart._pointList[2]);
                        splitheart.LeftControlPointBottom = GraphicsPointTransSplitGraphPoint(heart._pointList[3]);
                        splitheart.RightControlPointUp = GraphicsPointTransSplitGraphPoint(heart._pointList[4]);
                        splitheart.RightControlPointBottom = GraphicsPointTransSplitGraphPoint(heart._pointList[5]);
                        return splitheart;
                    }
                    else if (moon != null)
                    {
                        SplitGraphMoon splitmoon = new SplitGraphMoon();
                        splitmoon.StartPoint = GraphicsPointTransSplitGraphPoint(moon._pointList[0]);
                        splitmoon.EndPoint = GraphicsPointTransSplitGraphPoint(moon._pointList[1]);
                        splitmoon.ControlPoint1_Start = GraphicsPointTransSplitGraphPoint(moon._pointList[2]);
                        splitmoon.ControlPoint1_End = GraphicsPointTransSplitGraphPoint(moon._pointList[3]);
                        splitmoon.ControlPoint2_Start = GraphicsPointTransSplitGraphPoint(moon._pointList[4]);
                        splitmoon.ControlPoint2_End = GraphicsPointTransSplitGraphPoint(moon._pointList[5]);
                        return splitmoon;
                    }
                    else
                    {
                        // Every other point-list shape becomes a general polygon, and its point
                        // count alone selects the class when it is loaded back: 3 triangle, 5
                        // pentagon, 6 hexagon, 7 arrow, 8 star, 10 pentacle, 12 hexagram.
                        SplitGraphGeneralPolygon splitgeneral = new SplitGraphGeneralPolygon();
                        foreach (var item in unique._pointList)
                        {
                            splitgeneral.PointList.Add(GraphicsPointTransSplitGraphPoint(item));
                        }
                        return splitgeneral;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// 转换控制节点参数到SplitGraph的propertie
        /// </summary>
        public void ChangeSplitGraphValue(ref SplitGraph graph, GraphicsBase graphBase)
        {
            // Copies the attributes shared by all shapes onto the converted graph and marks it
            // selected. Color is packed by ParseRGB and opacity is copied unchanged. The effective
            // line width is truncated to an integer, so 2.7 becomes 2. Nothing happens if either
            // argument is null.
            if (graph != null && graphBase != null)
            {
                graph.IsSelected = true;
                graph.BorderColor = ParseRGB(graphBase.ObjectColor);
                graph.BorderOpacity = graphBase.ObjectOpacity;
                graph.BorderWidth = (int)graphBase.EffectLineWidth;
                // The center is normalized like every other point, so a shape centered in the
                // preview gets (0.5, 0.5).
                graph.CenterPoint = GraphicsPointTransSplitGraphPoint(graphBase.Center);
                graph.RotateAngle = graphBase.RotateAngle;
                // Swivel and tilt are copied only for shapes that implement the three-dimensional
                // interface. Other shapes leave the graph's values as they were.
                if (graphBase is IMontageTemplateGraphicsThreeD)
                {
                    graph.SwivelAngle = (graphBase as IMontageTemplateGraphicsThreeD).SwivelAngle;
                    graph.TiltAngle = (graphBase as IMontageTemplateGraphicsThreeD).TiltAngle;
                }
                // Rectangle-family shapes also carry their four corners and rotation base point,
                // normalized, plus the deviation angle unchanged. Lines and curves get none of
                // these.
                if (graphBase is GraphicsRectangleBase)
                {
                    var rect = graphBase as GraphicsRectangleBase;
                    graph.TopLeft = GraphicsPointTransSplitGraphPoint(rect.TLPt);
                    graph.TopRight = GraphicsPointTransSplitGraphPoint(rect.TRPt);
                    graph.BottomRight = GraphicsPointTransSplitGraphPoint(rect.BRPt);
                    graph.BottomLeft = GraphicsPointTransSplitGraphPoint(rect.BLPt);
                    graph.RotateBasePoint = GraphicsPointTransSplitGraphPoint(rect.RotateBasePt);
                    graph.DeviationAngle = rect.deviationAngle;
                }
                // Closed shapes store their rotation negated, and SetGraphicsObject negates it
                // again on load. For example, 30 degrees on the canvas is saved as -30 and
                // restored as 30. Lines and curves keep the sign as is.
                if (!graph.IsLineOrCurve())
                {
                    graph.RotateAngle = -graph.RotateAngle;
                }
            }
        }

        /// <summary>
        /// 获得图形的rgb值
        /// </summary>
        public uint ParseRGB(Color color)
        {
            // Packs the color as R, G, B, A from the most significant byte down. For example, R
            // 0x10, G 0x20, B 0x30 and A 0xFF give 0x102030FF. RGB further down is the exact
            // inverse of this layout.
            return (Convert.ToUInt32(color.R) << 24) + (Convert.ToUInt32(color.G) << 16) + (Convert.ToUInt32(color.B) << 8) + Convert.ToUInt32(color.A);
        }

        /**
         * 发送在画布上选中的坐标点，需要告知逻辑判断选中对象
         */
        public void NotifySelectValueChange(Point point)
        {
            // Converts the clicked pixel to normalized coordinates and asks the model to select
            // whatever object lies there. Without a model in DataContext, the click is dropped.
            var model = this.DataContext as IMontageTemplateEditorModel;
            if (model != null)
            {
                TGPoint tgPoint = GraphicsPointTransSplitGraphPoint(point);
                model.OnDoubleClickSelectObject(tgPoint);
            }
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            // Marking the event handled keeps base drag processing from running. Only database
            // objects whose asset type matches the registry's "Video" or "Picture" type id are
            // candidates.
            e.Handled = true;
            var dbObject = DataObjectHelper.GetData(e.Data, DragDropFormats.DbObject) as IDbObject;
            var registry = PublicInterface.Get<IAssetTypeRegistry>();

            bool enable = dbObject != null && (dbObject.Record.AssetType == registry.GetTypeIdByName("Video") || dbObject.Record.AssetType == registry.GetTypeIdByName("Picture"));
            if (enable)
            {
                var editModel = this.DataContext as MontageTemplateEditorModel;
                List<TGPoint> vertexList = new List<TGPoint>();
                uint colorValue = 0;
                // The model is asked for the area under _dragPoint. In templates for which
                // IsDiamondOrScrapbookSplitScreenTemplate is true, an area whose color value comes
                // back as zero rejects the drag.
                if (editModel.GetAreaByPoint(GraphicsPointTransSplitGraphPoint(_dragPoint), ref vertexList, ref colorValue))
                {
                    if (colorValue == 0 && editModel.IsDiamondOrScrapbookSplitScreenTemplate())
                    {
                        //切图不支持拖拽图片
                        enable = false;
                    }
                }
            }
            // A rejected drag shows the no-drop effect and returns before _isDrag and _dragPoint
            // are touched.
            if (!enable)
            {
                e.Effects = DragDropEffects.None;
                return;
            }

            // An accepted drag records the cursor position and repaints, so OnRender highlights
            // the area now under the cursor.
            e.Effects = DragDropEffects.Move;
            _isDrag = true;
            _dragPoint = e.GetPosition(this);
            InvalidateVisual();
        }

        protected override void OnDragLeave(DragEventArgs e)
        {
            // Clears the highlight once the drag leaves the canvas. The recorded point is kept but
            // is no longer drawn.
            e.Handled = true;
            _isDrag = false;
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext dc)
        {
            // Draws over the base content in a fixed order. First comes the drop-area highlight
            // during an accepted drag, looked up from the model again on every render. Then come
            // the alignment guides, but only while m_IsUpdateAlignLines is set.
            base.OnRender(dc);

            var editModel = this.DataContext as MontageTemplateEditorModel;
            if (editModel != null)
            {
                if (_isDrag)
                {
                    List<TGPoint> vertexList = new List<TGPoint>();
                    uint colorValue = 0;
                    if (editModel.GetAreaByPoint(GraphicsPointTransSplitGraphPoint(_dragPoint), ref vertexList, ref colorValue))
                    {
                        DrawPointList(vertexList, dc);
                    }
                }
            }
            if (m_IsUpdateAlignLines)
            {
                DrawScreenAlignLine(dc);
            }
        }

        /// <summary>
        /// Handles the Drop event of the canvas.
        /// </summary>
        /// <param name="e">The <see cref="System.Windows.DragEventArgs"/> instance containing the event data.</param>
        protected override void OnDrop(DragEventArgs e)
        {
            // The highlight is cleared before the model is asked to place the object. The cast
            // result, which may be null, is passed as is, together with the drop point in
            // normalized preview coordinates. The model therefore receives the drop even when
            // OnDragOver would have shown no-drop.
            e.Handled = true;
            _isDrag = false;
            InvalidateVisual();

            var dbObject = DataObjectHelper.GetData(e.Data, DragDropFormats.DbObject) as IDbObject;
            var editModel = this.DataContext as MontageTemplateEditorModel;
            if (editModel != null)
            {
                _dragPoint = e.GetPosition(this);
                editModel.OnCanvasDrop(dbObject, GraphicsPointTransSplitGraphPoint(_dragPoint));
            }
        }


        /// <summary>
        /// Fills a polygon given in normalized coordinates after mapping each vertex back to canvas
        /// pixels. BeginFigure places the first vertex, PolyLineTo adds the rest, and the closed
        /// flag joins the last vertex back to the first. An empty list draws nothing, and a
        /// one-vertex list produces a figure with no segments.
        /// </summary>
        protected void DrawPointList(List<TGPoint> list, DrawingContext dc)
        {
            if (list.Count == 0)
            {
                return;
            }

            StreamGeometry splitGeo = new StreamGeometry();
            using (StreamGeometryContext cxt = splitGeo.Open())
            {
                cxt.BeginFigure(SplitGraphPointTransGraphicsPoint(list[0]), true, true);//FillRule设置为NonZero，即使线段交叉也会全部填满
                int count = list.Count;
                PointCollection points = new PointCollection();
                for (int i = 1; i < count; i++)
                {
                    points.Add(SplitGraphPointTransGraphicsPoint(list[i]));
                }
                cxt.PolyLineTo(points, true, true);//FillRule设置为NonZero，即使线段交叉也会全部填满
            }
            // White with alpha 76 of 255, about 30 percent opaque, and no outline, so the preview
            // stays visible under the highlighted area.
            dc.DrawGeometry(new SolidColorBrush(Color.FromArgb(76, 255, 255, 255)), null, splitGeo);
        }


        /// <summary>
        /// 窗口尺寸变化计算相关参数
        /// </summary>
        protected override void DrawingCanvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The overlay is not laid out by a panel, so it is measured and arranged here to cover
            // the whole canvas at its new rendered size.
            base.DrawingCanvas_SizeChanged(sender, e);

            m_montageTemplateClipEditCanvas.Measure(new Size(ActualWidth, ActualHeight));
            m_montageTemplateClipEditCanvas.Arrange(new Rect(0, 0, ActualWidth, ActualHeight));
        }

        /// <summary>
        /// Inverse of ParseRGB despite the local names. The top byte read into A is red, the low
        /// byte read into B is alpha, and the FromArgb argument order puts each back in place. For
        /// example, 0x102030FF gives alpha 0xFF, red 0x10, green 0x20 and blue 0x30.
        /// </summary>
        private Color RGB(uint color)
        {
            Byte A = Convert.ToByte((color & 0XFF000000) >> 24);
            Byte R = Convert.ToByte((color & 0X00FF0000) >> 16);
            Byte G = Convert.ToByte((color & 0X0000FF00) >> 8);
            Byte B = Convert.ToByte((color & 0X000000FF));
            return Color.FromArgb(B, A, R, G);
        }

        #region 切图工具函数
        /// <summary>
        /// 在画布上画出具体的参数图形并设置相关参数，此函数用于画新对象，如果是修改对象需要修改对象参数，需要消耗更多资源，切图用画新图形看起来效率更高
        /// </summary>
        public void SetGraphicsObject(SplitGraph graph)
        {
            // Loads a SplitGraph into GraphicsObject. It reuses the current object when it already
            // has the matching type and builds a new one otherwise, so loading the same kind of
            // shape again updates it in place. Every point is mapped from normalized to canvas
            // pixels first. A null graph leaves GraphicsObject untouched.
            if (graph != null)
            {
                double int_GraphLineWidth = 2.0f;
                double lineWidth = 1.0f;
                // Shared attributes are decoded once up front, and each branch below uses the
                // subset its shape needs. Unused points are still converted for every shape.
                Color fColor = RGB(graph.BorderColor);
                double intGraphObjectOpacity = graph.BorderOpacity;
                double intGraphLineWidth = graph.BorderWidth;
                Point centerPoint = SplitGraphPointTransGraphicsPoint(graph.CenterPoint);
                double rotateAngle = graph.RotateAngle;
                double deviationAngle = graph.DeviationAngle;
                Point topLeft = SplitGraphPointTransGraphicsPoint(graph.TopLeft);
                Point topRight = SplitGraphPointTransGraphicsPoint(graph.TopRight);
                Point bottomRight = SplitGraphPointTransGraphicsPoint(graph.BottomRight);
                Point bottomLeft = SplitGraphPointTransGraphicsPoint(graph.BottomLeft);
                Point rotateBasePoint = SplitGraphPointTransGraphicsPoint(graph.RotateBasePoint);
                Point rotatePoint = SplitGraphPointTransGraphicsPoint(graph.RotatePoint);

                // Undoes the sign flip that ChangeSplitGraphValue applied to closed shapes, so the
                // canvas sees the original rotation again.
                if (!graph.IsLineOrCurve())
                {
                    rotateAngle = -rotateAngle;
                }

                // The constructors receive 1 when the stored border width is under 2, and 2
                // otherwise. For example, a border of 5 draws with 2 and a border of 1 draws with
                // 1. lineWidth is fixed at 1, and the real border width is assigned to
                // EffectLineWidth afterwards.
                int_GraphLineWidth = intGraphLineWidth < int_GraphLineWidth ? 1.0f : int_GraphLineWidth;

                // Each type test below is a separate if statement, and a matching branch assigns
                // GraphicsObject itself.
                SplitGraphLine line = graph as SplitGraphLine;
                SplitGraphCurve curve = graph as SplitGraphCurve;
                SplitGraphOval oval = graph as SplitGraphOval;
                SplitGraphHeart heart = graph as SplitGraphHeart;
                SplitGraphMoon moon = graph as SplitGraphMoon;
                SplitGraphGeneralPolygon generalPolygon = graph as SplitGraphGeneralPolygon;
                if (line != null)
                {
                    Point point1 = SplitGraphPointTransGraphicsPoint(line.Point1);
                    Point point2 = SplitGraphPointTransGraphicsPoint(line.Point2);
                    MontageTemplateGraphicsLine graphicsObject = null;
                    // The current object is reused only when it is already a line of this class.
                    // Rotation and opacity are applied after it becomes GraphicsObject.
                    if (GraphicsObject == null || !(GraphicsObject is MontageTemplateGraphicsLine))
                    {
                        graphicsObject = new MontageTemplateGraphicsLine(point1, point2, ActualWidth, ActualHeight,
                        int_GraphLineWidth, fColor, lineWidth);
                    }
                    else
                    {
                        graphicsObject = GraphicsObject as MontageTemplateGraphicsLine;
                        graphicsObject.SetParam(point1, point2, ActualWidth, ActualHeight,
                         int_GraphLineWidth, fColor, lineWidth);
                    }
                    graphicsObject.EffectLineWidth = intGraphLineWidth;
                    GraphicsObject = graphicsObject;
                    graphicsObject.RotateAngle = rotateAngle;
                    graphicsObject.ObjectOpacity = intGraphObjectOpacity;
                }
                if (curve != null)
                {
                    Point curveEndPoint1 = SplitGraphPointTransGraphicsPoint(curve.CurveEndPoint1);
                    Point curveEndPoint2 = SplitGraphPointTransGraphicsPoint(curve.CurveEndPoint2);
                    Point controlPoint = SplitGraphPointTransGraphicsPoint(curve.ControlPoint);
                    Point straightLineEndPoint1 = SplitGraphPointTransGraphicsPoint(curve.StraightLineEndPoint1);
                    Point straightLineEndPoint2 = SplitGraphPointTransGraphicsPoint(curve.StraightLineEndPoint2);
                    MonatageTemplateGraphicsCurve graphicsCurve = null;
                    // The curve is rebuilt from its two ends, control point and tangent-line ends,
                    // and the rendered size. No rotation angle is applied to it here.
                    if (GraphicsObject == null || !(GraphicsObject is MonatageTemplateGraphicsCurve))
                    {
                        graphicsCurve = new MonatageTemplateGraphicsCurve(curveEndPoint1, curveEndPoint2, controlPoint,
                    straightLineEndPoint1, straightLineEndPoint2, ActualWidth,
                    ActualHeight, int_GraphLineWidth, fColor, lineWidth);
                    }
                    else
                    {
                        graphicsCurve = GraphicsObject as MonatageTemplateGraphicsCurve;
                        graphicsCurve.SetParamCurve(curveEndPoint1, curveEndPoint2, controlPoint,
                    straightLineEndPoint1, straightLineEndPoint2, ActualWidth,
                    ActualHeight, int_GraphLineWidth, fColor, lineWidth);
                    }
                    graphicsCurve.EffectLineWidth = intGraphLineWidth;
                    graphicsCurve.ObjectOpacity = intGraphObjectOpacity;
                    GraphicsObject = graphicsCurve;
                }
                if (oval != null)
                {
                    GraphicsEllipse graphicsEllipse = null;
                    // A new ellipse is always created as the montage template class, but any
                    // existing GraphicsEllipse is reused. Both paths take the center, rotation and
                    // corner box.
                    if (GraphicsObject == null || !(GraphicsObject is GraphicsEllipse))
                    {
                        graphicsEllipse = new MontageTemplateGraphicsEllipse(centerPoint, rotateAngle, ActualWidth,
                   ActualHeight, int_GraphLineWidth, fColor, lineWidth,
                    topLeft, topRight, bottomRight, bottomLeft);
                    }
                    else
                    {
                        graphicsEllipse = GraphicsObject as GraphicsEllipse;
                        graphicsEllipse.SetParam(centerPoint, rotateAngle, ActualWidth,
                           ActualHeight, int_GraphLineWidth, fColor, lineWidth,
                            topLeft, topRight, bottomRight, bottomLeft);
                    }
                    graphicsEllipse.EffectLineWidth = intGraphLineWidth;
                    graphicsEllipse.RotateBasePt = rotateBasePoint;
                    graphicsEllipse.deviationAngle = deviationAngle;
                    graphicsEllipse.ObjectOpacity = intGraphObjectOpacity;
                    // Swivel and tilt are restored only on objects that implement the
                    // three-dimensional interface, mirroring what ChangeSplitGraphValue saved.
                    if(graphicsEllipse is IMontageTemplateGraphicsThreeD)
                    {
                        (graphicsEllipse as IMontageTemplateGraphicsThreeD).SwivelAngle = graph.SwivelAngle;
                        (graphicsEllipse as IMontageTemplateGraphicsThreeD).TiltAngle = graph.TiltAngle;
                    }

                    GraphicsObject = graphicsEllipse;
                }
                if (heart != null)
                {
                    GraphicsHeart graphicsHeart = null;
                    Point startPoint = SplitGraphPointTransGraphicsPoint(heart.StartPoint);
                    Point endPoint = SplitGraphPointTransGraphicsPoint(heart.EndPoint);
                    Point leftControlPointUp = SplitGraphPointTransGraphicsPoint(heart.LeftControlPointUp);
                    Point leftControlPointBottom = SplitGraphPointTransGraphicsPoint(heart.LeftControlPointBottom);
                    Point rightControlPointUp = SplitGraphPointTransGraphicsPoint(heart.RightControlPointUp);
                    Point rightControlPointBottom = SplitGraphPointTransGraphicsPoint(heart.RightControlPointBottom);
                    // Hearts and moons are rebuilt from the rotation, the corner box and, when an
                    // existing object is reused, the center. The point list passed in is empty.
                    if (GraphicsObject == null || !(GraphicsObject is GraphicsHeart))
                    {
                        graphicsHeart = new MontageTemplateGraphicsHeart(new List<Point>(), rotateAngle, ActualWidth,
                     ActualHeight, int_GraphLineWidth, fColor, lineWidth,
                     topLeft, topRight, bottomRight, bottomLeft);
                    }
                    else
                    {
                        graphicsHeart = GraphicsObject as GraphicsHeart;
                        graphicsHeart.SetParam(new List<Point>(), centerPoint, rotateAngle, ActualWidth,
                     ActualHeight, int_GraphLineWidth, fColor, lineWidth,
                     topLeft, topRight, bottomRight, bottomLeft);
                    }
                    graphicsHeart.EffectLineWidth = intGraphLineWidth;
                    graphicsHeart.RotateBasePt = rotateBasePoint;
                    graphicsHeart.deviationAngle = deviationAngle;
                    graphicsHeart.ObjectOpacity = intGraphObjectOpacity;
                    if (graphicsHeart is IMontageTemplateGraphicsThreeD)
                    {
                        (graphicsHeart as IMontageTemplateGraphicsThreeD).SwivelAngle = graph.SwivelAngle;
                        (graphicsHeart as IMontageTemplateGraphicsThreeD).TiltAngle = graph.TiltAngle;
                    }

                    GraphicsObject = graphicsHeart;

                }
                if (moon != null)
                {
                    GraphicsMoon graphicsMoon = null;
                    Point startPoint = SplitGraphPointTransGraphicsPoint(moon.StartPoint);
                    Point endPoint = SplitGraphPointTransGraphicsPoint(moon.EndPoint);
                    Point controlPoint1Start = SplitGraphPointTransGraphicsPoint(moon.ControlPoint1_Start);
                    Point controlPoint1End = SplitGraphPointTransGraphicsPoint(moon.ControlPoint1_End);
                    Point controlPoint2Start = SplitGraphPointTransGraphicsPoint(moon.ControlPoint2_Start);
                    Point controlPoint2End = SplitGraphPointTransGraphicsPoint(moon.ControlPoint2_End);
                    if (GraphicsObject == null || !(GraphicsObject is GraphicsMoon))
                    {
                        graphicsMoon = new MontageTemplateGraphicsMoon(new List<Point>(), rotateAngle, ActualWidth,
                    ActualHeight, int_GraphLineWidth, fColor, lineWidth,
                     topLeft, topRight, bottomRight, bottomLeft);
                    }
                    else
                    {
                        graphicsMoon = GraphicsObject as GraphicsMoon;
                        graphicsMoon.SetParam(new List<Point>(), centerPoint, rotateAngle, ActualWidth,
                    ActualHeight, int_GraphLineWidth, fColor, lineWidth,
                     topLeft, topRight, bottomRight, bottomLeft);
                    }
                    graphicsMoon.EffectLineWidth = intGraphLineWidth;
                    graphicsMoon.RotateBasePt = rotateBasePoint;
                    graphicsMoon.deviationAngle = deviationAngle;
                    graphicsMoon.ObjectOpacity = intGraphObjectOpacity;
                    if (graphicsMoon is IMontageTemplateGraphicsThreeD)
                    {
                        (graphicsMoon as IMontageTemplateGraphicsThreeD).SwivelAngle = graph.SwivelAngle;
                        (graphicsMoon as IMontageTemplateGraphicsThreeD).TiltAngle = graph.TiltAngle;
                    }

                    GraphicsObject = graphicsMoon;
                }
                if (generalPolygon != null)
                {
                    GraphicsUnique graphicsUnique = null;
                    List<Point> spitePointList = new List<Point>();
                    for (int k = 0; k < generalPolygon.PointList.Count; k++)
                    {
                        spitePointList.Add(SplitGraphPointTransGraphicsPoint(generalPolygon.PointList[k]));
                    }
                    // The point count selects the shape class. Counts with no case, such as 9 or
                    // 11, leave graphicsUnique null, and the method returns below without changing
                    // GraphicsObject.
                    switch (generalPolygon.PointList.Count)
                    {
                        case 3:
                            if (GraphicsObject == null || !(GraphicsObject is GraphicsTriangle))
                            {
                                graphicsUnique = new MontageTemplateGraphicsTriangle(spitePointList,
                                rotateAngle, ActualWidth,
                                ActualHeight, int_GraphLineWidth, fColor,
                                lineWidth, topLeft, topRight, bottomRight,
                                bottomLeft);
                            }
                            else
                            {
                                graphicsUnique = GraphicsObject as GraphicsTriangle;
                                graphicsUnique.SetParam(spitePointList, centerPoint,
                               rotateAngle, ActualWidth,
                               ActualHeight, int_GraphLineWidth, fColor,
                               lineWidth, topLeft, topRight, bottomRight,
                               bottomLeft);
                            }
                            break;
                        case 4:
                            if (GraphicsObject == null || !(GraphicsObject is MontageTemplateGraphicsRectangle))
                            {
                                // A new rectangle is built from the four listed points themselves,
                                // in the TL, TR, BR, BL order that GraphicsTransSplitGraph writes,
                                // plus the rotation. The other shapes take the point list together
                                // with the corner box instead.
                                graphicsUnique = new MontageTemplateGraphicsRectangle(SplitGraphPointTransGraphicsPoint(generalPolygon.PointList[0]),
                                SplitGraphPointTransGraphicsPoint(generalPolygon.PointList[1]),
                                SplitGraphPointTransGraphicsPoint(generalPolygon.PointList[2]),
                                SplitGraphPointTransGraphicsPoint(generalPolygon.PointList[3]),
                                ActualWidth, ActualHeight, int_GraphLineWidth, fColor,
                                lineWidth, rotateAngle);
                            }
                            else
                            {
                                graphicsUnique = GraphicsObject as MontageTemplateGraphicsRectangle;
                                graphicsUnique.SetParam(spitePointList, centerPoint,
                                rotateAngle, ActualWidth,
                                ActualHeight, int_GraphLineWidth, fColor,
                                lineWidth, topLeft, topRight, bottomRight,
                                bottomLeft);
                            }
                            break;
                        case 5:

                            if (GraphicsObject == null || !(GraphicsObject is GraphicsPentagon))
                            {
                                graphicsUnique = new MontageTemplateGraphicsPentagon(
                                spitePointList, rotateAngle,
                                ActualWidth,
                                ActualHeight, int_GraphLineWidth, fColor,
                                lineWidth, topLeft, topRight, bottomRight,
                                bottomLeft);
                            }
                            else
                            {
                                graphicsUnique = GraphicsObject as GraphicsPentagon;
                                graphicsUnique.SetParam(spitePointList, centerPoint,
                               rotateAngle,
                               ActualWidth,
                               ActualHeight, int_GraphLineWidth, fColor,
                               lineWidth, topLeft, topRight, bottomRight,
                               bottomLeft);
                            }
                            break;
                        case 6:
                            if (GraphicsObject == null || !(GraphicsObject is GraphicsHexagon))
                            {
                                graphicsUnique = new MontageTemplateGraphicsHexagon(spitePointList, rotateAngle,
                                ActualWidth, ActualHeight, int_GraphLineWidth, fColor,
                                lineWidth,
                                topLeft, topRight, bottomRight,
                                bottomLeft);
                            }
                            else
                            {
                                graphicsUnique = GraphicsObject as GraphicsHexagon;
                                graphicsUnique.SetParam(spitePointList, centerPoint,
                                rotateAngle, ActualWidth,
                                ActualHeight, int_GraphLineWidth, fColor,
                                lineWidth, topLeft, topRight, bottomRight,
                                bottomLeft);
                            }

                            break;
                        case 7:
                            if (GraphicsObject == null || !(GraphicsObject is GraphicsArrow))
                            {
                                graphicsUnique = new MontageTemplateGraphicsArrow(
                                spitePointList,
                                rotateAngle,
                                ActualWidth,
                                ActualHeight, int_GraphLineWidth, fColor,
                                lineWidth, topLeft, topRight, bottomRight,
                                bottomLeft);
                            }
                            else
                            {
                                graphicsUnique = GraphicsObject as GraphicsArrow;
                                graphicsUnique.SetParam(spitePointList, centerPoint,
                               rotateAngle, ActualWidth,
                               ActualHeight, int_GraphLineWidth, fColor,
                               lineWidth, topLeft, topRight, bottomRight,
                               bottomLeft);
                            }
                            break;
                        case 8:
                            // Unlike the other new polygon shapes, the star constructor also takes
                            // the center point.
                            if (GraphicsObject == null || !(GraphicsObject is GraphicsStar))
                            {
                                graphicsUnique = new MontageTemplateGraphicsStar(spitePointList,
                                centerPoint, rotateAngle,
                                ActualWidth,
                                ActualHeight, int_GraphLineWidth, fColor,
                                lineWidth, topLeft, topRight, bottomRight,
                                bottomLeft);
                            }
                            else
                            {
                                graphicsUnique = GraphicsObject as GraphicsStar;
                                graphicsUnique.SetParam(spitePointList, centerPoint,
                               rotateAngle, ActualWidth,
                               ActualHeight, int_GraphLineWidth, fColor,
                               lineWidth, topLeft, topRight, bottomRight,
                               bottomLeft);
                            }
                            break;
                        case 10:
                            if (GraphicsObject == null || !(GraphicsObject is GraphicsPentacle))
                            {
                                graphicsUnique = new MontageTemplateGraphicsPentacle(
                                spitePointList, rotateAngle,
                                ActualWidth,
                                ActualHeight, int_GraphLineWidth, fColor,
                                lineWidth, topLeft, topRight, bottomRight,
                                bottomLeft);
                            }
                            else
                            {
                                graphicsUnique = GraphicsObject as GraphicsPentacle;
                                graphicsUnique.SetParam(spitePointList, centerPoint,
                               rotateAngle, ActualWidth,
                               ActualHeight, int_GraphLineWidth, fColor,
                               lineWidth, topLeft, topRight, bottomRight,
                               bottomLeft);
                            }
                            break;
                        case 12:
                            if (GraphicsObject == null || !(GraphicsObject is GraphicsHexagram))
                            {
                                graphicsUnique = new MontageTemplateGraphicsHexagram(spitePointList, rotateAngle,
                                ActualWidth, ActualHeight, int_GraphLineWidth, fColor,
                                lineWidth, topLeft, topRight, bottomRight,
                                bottomLeft);
                            }
                            else
                            {
                                graphicsUnique = GraphicsObject as GraphicsHexagram;
                                graphicsUnique.SetParam(spitePointList, centerPoint,
                               rotateAngle, ActualWidth,
                               ActualHeight, int_GraphLineWidth, fColor,
                               lineWidth, topLeft, topRight, bottomRight,
                               bottomLeft);
                            }
                            break;
                    }
                    if (graphicsUnique == null)
                    {
                        return;
                    }
                    // The shared attributes are applied after the switch, so every polygon class
                    // gets the real border width, rotation base, deviation angle and opacity in
                    // the same way.
                    graphicsUnique.EffectLineWidth = intGraphLineWidth;
                    graphicsUnique.RotateBasePt = rotateBasePoint;
                    graphicsUnique.deviationAngle = deviationAngle;
                    graphicsUnique.ObjectOpacity = intGraphObjectOpacity;
                    if (graphicsUnique is IMontageTemplateGraphicsThreeD)
                    {
                        (graphicsUnique as IMontageTemplateGraphicsThreeD).SwivelAngle = graph.SwivelAngle;
                        (graphicsUnique as IMontageTemplateGraphicsThreeD).TiltAngle = graph.TiltAngle;
                    }

                    GraphicsObject = graphicsUnique;
                }
            }
        }

        /// <summary>
        /// 界面尺寸变化调整Graphics参数用于DrawingProcess保存图形参数
        /// </summary>
        public void Resize(double canvasWidth, double canvasHeight, double previewContentWidth, double previewContentHeight)
        {
            // Remaps the current shape from the old preview rectangle to the new one before the
            // stored sizes change. The old origin and size come from ActualWidth, ActualHeight and
            // the current preview size. Take an old canvas of 800 with a preview of 600 (origin
            // 100) and a new canvas of 1000 with a preview of 900 (origin 50). X 400 then becomes
            // (400 - 100) / 600 * 900 + 50 = 500.
            if (GraphicsObject != null)
            {
                double oldPreviewContentOriginalPointX = (ActualWidth - PreviewContentRectWidth) / 2;
                double oldPreviewContentOriginalPointY = (ActualHeight - PreviewContentRectHeight) / 2;

                double newPreviewContentOriginalPointX = (canvasWidth - previewContentWidth) / 2;
                double newPreviewContentOriginalPointY = (canvasHeight - previewContentHeight) / 2;

                // The shape's canvas size fields, both pairs, take the new canvas size.
                GraphicsObject.canvasW = GraphicsObject.canvasWidth = canvasWidth;
                GraphicsObject.canvasH = GraphicsObject.canvasHeight = canvasHeight;

                // Only rectangle-family shapes, GraphicsLine and GraphicsCurve have their points
                // remapped. Each of these branches calls RefreshPoint after moving its points, and
                // every shape is redrawn afterwards.
                if (GraphicsObject is GraphicsRectangleBase)
                {
                    GraphicsRectangleBase rectangleBase = GraphicsObject as GraphicsRectangleBase;

                    rectangleBase.TLPt.X = (rectangleBase.TLPt.X - oldPreviewContentOriginalPointX) / PreviewContentRectWidth
                        * previewContentWidth + newPreviewContentOriginalPointX;
                    rectangleBase.TLPt.Y = (rectangleBase.TLPt.Y - oldPreviewContentOriginalPointY) / PreviewContentRectHeight
                        * previewContentHeight + newPreviewContentOriginalPointY;

                    rectangleBase.TRPt.X = (rectangleBase.TRPt.X - oldPreviewContentOriginalPointX) / PreviewContentRectWidth
                        * previewContentWidth + newPreviewContentOriginalPointX;
                    rectangleBase.TRPt.Y = (rectangleBase.TRPt.Y - oldPreviewContentOriginalPointY) / PreviewContentRectHeight
                        * previewContentHeight + newPreviewContentOriginalPointY;

                    rectangleBase.BLPt.X = (rectangleBase.BLPt.X - oldPreviewContentOriginalPointX) / PreviewContentRectWidth
                        * previewContentWidth + newPreviewContentOriginalPointX;
                    rectangleBase.BLPt.Y = (rectangleBase.BLPt.Y - oldPreviewContentOriginalPointY) / PreviewContentRectHeight
                        * previewContentHeight + newPreviewContentOriginalPointY;

                    rectangleBase.BRPt.X = (rectangleBase.BRPt.X - oldPreviewContentOriginalPointX) / PreviewContentRectWidth
                        * previewContentWidth + newPreviewContentOriginalPointX;
                    rectangleBase.BRPt.Y = (rectangleBase.BRPt.Y - oldPreviewContentOriginalPointY) / PreviewContentRectHeight
                        * previewContentHeight + newPreviewContentOriginalPointY;

                    rectangleBase.RefreshPoint();
                }
                else if (GraphicsObject is GraphicsLine)
                {
                    GraphicsLine graphicsLine = GraphicsObject as GraphicsLine;

                    graphicsLine.Start = new Point((graphicsLine.Start.X - oldPreviewContentOriginalPointX) / PreviewContentRectWidth
                        * previewContentWidth + newPreviewContentOriginalPointX,
                        (graphicsLine.Start.Y - oldPreviewContentOriginalPointY) / PreviewContentRectHeight
                        * previewContentHeight + newPreviewContentOriginalPointY);

                    graphicsLine.End = new Point((graphicsLine.End.X - oldPreviewContentOriginalPointX) / PreviewContentRectWidth
                        * previewContentWidth + newPreviewContentOriginalPointX,
                        (graphicsLine.End.Y - oldPreviewContentOriginalPointY) / PreviewContentRectHeight
                        * previewContentHeight + newPreviewContentOriginalPointY);

                    graphicsLine.RefreshPoint();
                }
                else if (GraphicsObject is GraphicsCurve)
                {
                    GraphicsCurve graphicsCurve = GraphicsObject as GraphicsCurve;

                    graphicsCurve.Start = new Point((graphicsCurve.Start.X - oldPreviewContentOriginalPointX) / PreviewContentRectWidth
                        * previewContentWidth + newPreviewContentOriginalPointX,
                        (graphicsCurve.Start.Y - oldPreviewContentOriginalPointY) / PreviewContentRectHeight
                          * previewContentHeight + newPreviewContentOriginalPointY);

                    graphicsCurve.End = new Point((graphicsCurve.End.X - oldPreviewContentOriginalPointX) / PreviewContentRectWidth
                        * previewContentWidth + newPreviewContentOriginalPointX,
                        (graphicsCurve.End.Y - oldPreviewContentOriginalPointY) / PreviewContentRectHeight
                          * previewContentHeight + newPreviewContentOriginalPointY);

                    graphicsCurve.StartTangentsPoint = new Point((graphicsCurve.StartTangentsPoint.X - oldPreviewContentOriginalPointX) / PreviewContentRectWidth
                        * previewContentWidth + newPreviewContentOriginalPointX,
                        (graphicsCurve.StartTangentsPoint.Y - oldPreviewContentOriginalPointY) / PreviewContentRectHeight
                          * previewContentHeight + newPreviewContentOriginalPointY);

                    graphicsCurve.EndTangentsPoint = new Point((graphicsCurve.EndTangentsPoint.X - oldPreviewContentOriginalPointX) / PreviewContentRectWidth
                        * previewContentWidth + newPreviewContentOriginalPointX,
                        (graphicsCurve.EndTangentsPoint.Y - oldPreviewContentOriginalPointY) / PreviewContentRectHeight
                          * previewContentHeight + newPreviewContentOriginalPointY);

                    graphicsCurve.ControlPoint = new Point((graphicsCurve.ControlPoint.X - oldPreviewContentOriginalPointX) / PreviewContentRectWidth
                        * previewContentWidth + newPreviewContentOriginalPointX,
                        (graphicsCurve.ControlPoint.Y - oldPreviewContentOriginalPointY) / PreviewContentRectHeight
                          * previewContentHeight + newPreviewContentOriginalPointY);

                    graphicsCurve.RefreshPoint();
                }

                GraphicsObject.RefreshDrawing();
            }

            // After the shape, the canvas size, the preview size and m_PreviewContentRect are
            // replaced, and the overlay receives the same four sizes. All later conversions and
            // alignment use these values.
            Width = canvasWidth;
            Height = canvasHeight;

            PreviewContentRectWidth = previewContentWidth;
            PreviewContentRectHeight = previewContentHeight;
            double startPointX = (canvasWidth - PreviewContentRectWidth) / 2;
            double startPointY = (canvasHeight - PreviewContentRectHeight) / 2;
            m_PreviewContentRect = new Rect(startPointX, startPointY, PreviewContentRectWidth, PreviewContentRectHeight);

            m_montageTemplateClipEditCanvas.Resize(canvasWidth, canvasHeight, previewContentWidth, previewContentHeight);
        }

        /// <summary>
        /// 选图工具新增的切图构图，用于选中时剪辑功能支持
        /// </summary>
        /// <param name="externSplitGraphList"></param>
        public void SetExternSplitGraphList(List<SplitGraph> externSplitGraphList)
        {
            // Passed straight to the overlay, which holds the extra split graphs used while a clip
            // is being edited.
            m_montageTemplateClipEditCanvas.SetExternSplitGraphList(externSplitGraphList);
        }
        #endregion


        #region 对齐辅助线相关的
        /// <summary>
        /// Draws each guide as a one-pixel dashed line at its canvas coordinates. Guides against
        /// the preview area are magenta and guides against another split graph are green. Any other
        /// brush type keeps the red default.
        /// </summary>
        protected void DrawScreenAlignLine(DrawingContext dc)
        {
            foreach (AlignLineInfo lineInfo in m_AlignLines)
            {
                var brush = Brushes.Red;
                switch (lineInfo.BrushType)
                {
                    case AlignLineBrushType.PreviewContent:
                        {
                            brush = new SolidColorBrush(Color.FromArgb(255, 255, 0, 255));
                            break;
                        }
                    case AlignLineBrushType.SplitGraph:
                        {
                            brush = new SolidColorBrush(Color.FromArgb(255, 51, 255, 0));
                            break;
                        }
                }
                var pen = new Pen(brush, 1);
                pen.DashStyle = DashStyles.Dash;
                dc.DrawLine(pen, lineInfo.StartPoint, lineInfo.EndPoint);
            }
        }
        protected double PointToPointDistance(Point p1, Point p2)
        {
            // Euclidean distance in canvas pixels, used for every snapping threshold test.
            return Math.Sqrt((p1.X - p2.X) * (p1.X - p2.X) + (p1.Y - p2.Y) * (p1.Y - p2.Y));
        }
        protected double PointToLineDistance(Point startPoint, Point endPoint, Point destinationPoint, ref Point intersection)
        {
            // When both ends are within 1e-5 of each other, the guide is treated as a point. The
            // foot is that point, and the result is a plain point distance.
            if (Math.Abs(startPoint.X - endPoint.X) < 1e-5
                && Math.Abs(startPoint.Y - endPoint.Y) < 1e-5)
            {
                intersection = new Point(startPoint.X, startPoint.Y);
                return PointToPointDistance(startPoint, destinationPoint);
            }

            // Projects the point onto the infinite line through the two ends, not the segment. For
            // example, with ends (0,0) and (10,0) and the point (3,4), dis is 100, the ratio is 30
            // / 100 = 0.3, the foot is (3,0) and the distance is 4. For the point (15,4), the
            // ratio is 1.5 and the foot (15,0) lies past the end.
            double dis = (endPoint.Y - startPoint.Y) * (endPoint.Y - startPoint.Y) + (endPoint.X - startPoint.X) * (endPoint.X - startPoint.X);
            //垂足在线段上的比例
            double footRatio = ((destinationPoint.X - startPoint.X) * (endPoint.X - startPoint.X) + (destinationPoint.Y - startPoint.Y) * (endPoint.Y - startPoint.Y));
            footRatio /= dis;
            //垂足坐标
            intersection.X = (endPoint.X - startPoint.X) * footRatio + startPoint.X;
            intersection.Y = (endPoint.Y - startPoint.Y) * footRatio + startPoint.Y;
            return PointToPointDistance(intersection, destinationPoint);
        }

        /// <summary>
        /// Single-point form, used to snap a shape's center to a middle guide.
        /// </summary>
        protected bool CalculationLineAlign(AlignLineInfo line, Point point, ref Point offset)
        {
            List<Point> pointList = new List<Point>();
            pointList.Add(point);
            return CalculationLineAlign(line, pointList, ref offset);
        }
        /// <summary>
        /// Finds the listed point closest to the guide's infinite line. If its distance is below
        /// AlignDistance, offset moves that point onto its foot. Ties keep the earlier point.
        /// offset is zeroed first, so a false result always leaves (0,0). For example, a horizontal
        /// guide at y 100 with corners at y 103 and 110 gives offset (0, -3) when AlignDistance
        /// exceeds 3.
        /// </summary>
        protected bool CalculationLineAlign(AlignLineInfo line, List<Point> pointList, ref Point offset)
        {
            bool isAlign = false;
            offset.X = offset.Y = 0;
            double minDistance = -1;
            int pointIndex = -1;
            Point startPointIntersection = new Point();
            Point intersection;
            for (int i = 0; i < pointList.Count; i++)
            {
                intersection = new Point();
                double distance = PointToLineDistance(line.StartPoint, line.EndPoint, pointList[i], ref intersection);
                if (minDistance == -1 || minDistance > distance)
                {
                    minDistance = distance;
                    pointIndex = i;
                    startPointIntersection = intersection;
                }
            }
            if (pointIndex != -1 && minDistance < MontageTemplateToolShapeModify.AlignDistance)
            {
                offset = offset + (startPointIntersection - pointList[pointIndex]);
                isAlign = true;
            }
            return isAlign;
        }

        /// <summary>
        /// Tries to snap the moving rectangle to a target rectangle given by four corners. The
        /// guides are its four edges, built clockwise from the top, and its two middle lines. Edge
        /// guides test all four corners of the moving shape, while middle guides test only its
        /// center. offset and alignLines are reset first and return the combined move and the
        /// matched guides.
        /// </summary>
        protected AlignType RectangleAlign(Point TLPT, Point TRPT, Point BRPT, Point BLPT, GraphicsRectangleBase moveGraphics, AlignLineBrushType type, ref Point offset, ref List<AlignLineInfo> alignLines)
        {
            offset.X = offset.Y = 0;
            alignLines.Clear();
            List<Point> movePointList = new List<Point>();
            movePointList.Add(moveGraphics.TLPt);
            movePointList.Add(moveGraphics.TRPt);
            movePointList.Add(moveGraphics.BRPt);
            movePointList.Add(moveGraphics.BLPt);
            Point topCenter = new Point((TLPT.X + TRPT.X) / 2, (TLPT.Y + TRPT.Y) / 2);
            Point bottomCenter = new Point((BRPT.X + BLPT.X) / 2, (BRPT.Y + BLPT.Y) / 2);
            Point leftCenter = new Point((TLPT.X + BLPT.X) / 2, (TLPT.Y + BLPT.Y) / 2);
            Point rightCenter = new Point((BRPT.X + TRPT.X) / 2, (BRPT.Y + TRPT.Y) / 2);
            List<AlignLineInfo> startPointList = new List<AlignLineInfo>();
            startPointList.Add(new AlignLineInfo(TLPT, TRPT, type));
            startPointList.Add(new AlignLineInfo(TRPT, BRPT, type));
            startPointList.Add(new AlignLineInfo(BRPT, BLPT, type));
            startPointList.Add(new AlignLineInfo(BLPT, TLPT, type));
            startPointList.Add(new AlignLineInfo(leftCenter, rightCenter, type));
            startPointList.Add(new AlignLineInfo(bottomCenter, topCenter, type));
            Point totalOffset = new Point();
            int alignType = 0;
            // Pass 0 tries j = 0, 2, 4: the top edge, the bottom edge, then the horizontal middle
            // line. Pass 1 tries j = 1, 3, 5: the right edge, the left edge, then the vertical
            // middle line. The first match in each pass wins and adds bit 1 or bit 2, so the
            // returned value is 0 to 3. For an axis-aligned target, pass 0 shifts only vertically
            // and pass 1 only horizontally, so the two offsets add up without interfering.
            for (int i = 0; i < 2; i++)
            {
                for (int j = i; j < startPointList.Count; j += 2)
                {
                    bool isAlign = false;
                    if(j>=4)
                    {
                        isAlign = CalculationLineAlign(startPointList[j], moveGraphics.Center, ref totalOffset);
                    }
                    else
                    {
                        isAlign = CalculationLineAlign(startPointList[j], movePointList, ref totalOffset);
                    }
                    if (isAlign)
                    {
                        offset.X += totalOffset.X;
                        offset.Y += totalOffset.Y;
                        alignLines.Add(startPointList[j]);
                        alignType += (1 << i);
                        break;
                    }
                }
            }

            return (AlignType)alignType;
        }

        /// <summary>
        /// Snaps centers only. When the two are closer than AlignDistance, offset moves formCenter
        /// onto toCenter; otherwise it stays (0,0) and NoneAlign is returned.
        /// </summary>
        protected AlignType CenterAlign(Point formCenter, Point toCenter, ref Point offset)
        {
            offset.X = offset.Y = 0;
            if (PointToPointDistance(formCenter, toCenter) < MontageTemplateToolShapeModify.AlignDistance)
            {
                offset = offset + (toCenter - formCenter);
                return AlignType.CenterAlign;
            }
            return AlignType.NoneAlign;
        }
        /// <summary>
        /// Snaps a line's rotation to horizontal or vertical while one handle is being dragged.
        /// Handle 1 pivots about the end, handle 2 about the start and handle 3 about the center.
        /// Any other handle, or a shape that is not a line, returns NoneAlign with the lists
        /// cleared.
        /// </summary>
        protected AlignType LineRotateAngleAlign(int handleNumber, ref List<AlignLineInfo> alignLines, ref Point offset)
        {
            alignLines.Clear();
            offset.X = offset.Y = 0;
            AlignType type = AlignType.NoneAlign;
            GraphicsLine line = GraphicsObject as GraphicsLine;
            if (line == null)
            {
                return type;
            }
            Point fixedPoint = new Point();
            Point handle = line.GetHandle(handleNumber);
            if (handleNumber == 1)
            {
                fixedPoint = line.End;
            }
            else if (handleNumber == 2)
            {
                fixedPoint = line.Start;
            }
            else if (handleNumber == 3)
            {
                fixedPoint = line.Center;
            }
            else
            {
                return type;
            }

            double angle = 0;
            double rotateAngle = line.RotateAngle;
            bool isVertical = false;
            bool isHorizontal = false;
            // angle becomes the signed correction that brings the rotation to the nearest multiple
            // of 90, and the C# remainder keeps the sign of rotateAngle. Assuming
            // AngleAlignDistance is above 3: 183 gives 3, so it is horizontal with a correction of
            // -3; -178 gives horizontal with +2; 93 gives vertical with -3. The 180 tests run
            // first, so values near 0 or 180 count as horizontal.
            if (Math.Abs(rotateAngle % 180) < MontageTemplateToolShapeModify.AngleAlignDistance)
            {
                isHorizontal = true;
                angle = Math.Abs(rotateAngle % 180);
                angle = rotateAngle > 0 ? -1 * angle : angle;
            }
            else if (Math.Abs(rotateAngle % 180) > 180 - MontageTemplateToolShapeModify.AngleAlignDistance)
            {
                isHorizontal = true;
                angle = 180 - Math.Abs(rotateAngle % 180);
                angle = rotateAngle < 0 ? -1 * angle : angle;
            }
            else if (Math.Abs(rotateAngle % 90) < MontageTemplateToolShapeModify.AngleAlignDistance)
            {
                isVertical = true;
                angle = Math.Abs(rotateAngle % 90);
                angle = rotateAngle > 0 ? -1 * angle : angle;
            }
            else if (Math.Abs(rotateAngle % 90) > 90 - MontageTemplateToolShapeModify.AngleAlignDistance)
            {
                isVertical = true;
                angle = 90 - Math.Abs(rotateAngle % 90);
                angle = rotateAngle < 0 ? -1 * angle : angle;
            }
            // The guide runs through the fixed point across the full preview rectangle, vertically
            // or horizontally as decided above.
            Point alignLineStart = new Point();
            Point alignLineEnd = new Point();
            if (isVertical)
            {
                alignLineStart = new Point(fixedPoint.X, m_PreviewContentRect.Top);
                alignLineEnd = new Point(fixedPoint.X, m_PreviewContentRect.Bottom);
            }
            else if (isHorizontal)
            {
                alignLineStart = new Point(m_PreviewContentRect.Left, fixedPoint.Y);
                alignLineEnd = new Point(m_PreviewContentRect.Right, fixedPoint.Y);
            }
            if (isVertical || isHorizontal)
            {
                type = AlignType.LineRotateAngleAlign;
                alignLines.Add(new AlignLineInfo(alignLineStart, alignLineEnd, AlignLineBrushType.PreviewContent));
                // The correction is converted to radians and handed, together with the handle and
                // the fixed point, to GraphicsHelper.RotatePoint. Its result becomes offset, which
                // ScreenAlignHelp passes to MoveHandleTo rather than to Move.
                angle = angle / 180 * Math.PI;
                offset = GraphicsHelper.RotatePoint(handle, angle, fixedPoint);
            }
            return type;
        }

        /// <summary>
        /// Looks for a snap target among the model's split graphs, from last to first, skipping
        /// lines and curves, and stops at the first match. Unrotated four-point polygons that fully
        /// contain the moving rectangle get edge and middle-line snapping. All other candidates get
        /// center snapping, with their two diagonals shown as guides.
        /// </summary>
        protected AlignType EnumeratingSplitGraphics(GraphicsRectangleBase rectangleBase, ref Point offset, ref List<AlignLineInfo> alignLines)
        {
            var editModel = this.DataContext as MontageTemplateEditorModel;
            AlignType alignType = AlignType.NoneAlign;
            if (editModel == null)
            {
                return alignType;
            }
            offset.X = offset.Y = 0;
            alignLines.Clear();
            var list = editModel.GetSplitGraphItem();
            for (int i = list.Count - 1; i >= 0; i--)
            {
                var item = list[i];
                if (!item.IsLineOrCurve())
                {
                    double rotateAngle = item.RotateAngle;
                    bool isRotate = Math.Abs(rotateAngle) > 0.0001;
                    var TLPT = SplitGraphPointTransGraphicsPoint(item.TopLeft);
                    var TRPT = SplitGraphPointTransGraphicsPoint(item.TopRight);
                    var BRPT = SplitGraphPointTransGraphicsPoint(item.BottomRight);
                    var BLPT = SplitGraphPointTransGraphicsPoint(item.BottomLeft);
                    var Center = SplitGraphPointTransGraphicsPoint(item.CenterPoint);
                    var generalPolygon = item as SplitGraphGeneralPolygon;
                    // isRotate treats angles within 0.0001 of zero as unrotated. Only such
                    // four-point polygons count as axis-aligned rectangles whose bounds can be
                    // computed from two opposite corners.
                    if (generalPolygon != null && generalPolygon.PointList.Count == 4 && !isRotate)
                    {
                        double borderWidth = 2.0f;
                        Color fColor = RGB(item.BorderColor);
                        borderWidth = item.BorderWidth < borderWidth ? 1.0f : borderWidth;
                        var minX = Math.Min(TLPT.X, BRPT.X);
                        var maxX = Math.Max(TLPT.X, BRPT.X);
                        var minY = Math.Min(TLPT.Y, BRPT.Y);
                        var maxY = Math.Max(TLPT.Y, BRPT.Y);
                        // Bounds come from TL and BR only, which matches the full box only because
                        // the polygon is unrotated. All four corners of the moving rectangle must
                        // lie inside for edge snapping to be tried.
                        Rect splitRectBounds = new Rect(minX, minY, maxX - minX, maxY - minY);

                        if (splitRectBounds.Contains(rectangleBase.BLPt) && splitRectBounds.Contains(rectangleBase.BRPt)
                            && splitRectBounds.Contains(rectangleBase.TLPt) && splitRectBounds.Contains(rectangleBase.TRPt))
                        {
                            alignType = RectangleAlign(TLPT, TRPT, BRPT, BLPT, rectangleBase, AlignLineBrushType.SplitGraph, ref offset, ref alignLines);
                            if (alignType == AlignType.NoneAlign)
                            {
                                continue;
                            }
                            break;
                        }
                        else
                        {
                            // When the moving rectangle is not fully inside, only its center is
                            // compared with the candidate's center. A failed match moves on to the
                            // next candidate.
                            alignType = CenterAlign(rectangleBase.Center, Center, ref offset);
                            if (alignType == AlignType.NoneAlign)
                            {
                                continue;
                            }
                            alignLines.Add(new AlignLineInfo(TLPT, BRPT, AlignLineBrushType.SplitGraph));
                            alignLines.Add(new AlignLineInfo(TRPT, BLPT, AlignLineBrushType.SplitGraph));
                            break;
                        }
                    }
                    else
                    {
                        // Rotated or non-rectangular candidates are matched by center only. On
                        // success, the loop stops and both diagonals are shown as guides.
                        alignType = CenterAlign(rectangleBase.Center, Center, ref offset);
                        if (alignType != AlignType.NoneAlign)
                        {
                            alignLines.Add(new AlignLineInfo(TLPT, BRPT, AlignLineBrushType.SplitGraph));
                            alignLines.Add(new AlignLineInfo(TRPT, BLPT, AlignLineBrushType.SplitGraph));
                            break;
                        }
                    }
                }
            }
            return alignType;
        }

        /// <summary>
        /// Tests only the top-left and bottom-right corners against the preview rectangle, edges
        /// inclusive. ScreenAlignHelp uses it to decide whether preview-edge snapping is tried.
        /// </summary>
        private bool RectContains(GraphicsRectangleBase rectangleBase)
        {
            if (m_PreviewContentRect.Top <= rectangleBase.BRPt.Y &&
                m_PreviewContentRect.Bottom >= rectangleBase.BRPt.Y &&
                m_PreviewContentRect.Top <= rectangleBase.TLPt.Y &&
                m_PreviewContentRect.Bottom >= rectangleBase.TLPt.Y &&
               m_PreviewContentRect.Left <= rectangleBase.BRPt.X &&
                m_PreviewContentRect.Right >= rectangleBase.BRPt.X &&
                m_PreviewContentRect.Left <= rectangleBase.TLPt.X &&
                m_PreviewContentRect.Right >= rectangleBase.TLPt.X)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Entry point for snapping. It computes guides for the selected shape and moves the shape
        /// when the guide set has changed. Passing clearAlignLines, or having no selected shape,
        /// removes the guides and repaints only if some were showing. Lines snap their angle
        /// through the dragged handle. Rectangle-family shapes try the model's split graphs first,
        /// then the preview edges if the shape lies inside the preview.
        /// </summary>
        public AlignType ScreenAlignHelp(bool clearAlignLines, int handleNumber = -1)
        {
            AlignType alignType = AlignType.NoneAlign;
            // Reset on every call. It becomes true only when the guides are cleared or differ from
            // the previous set, and it controls both the repaint and OnRender's guide drawing.
            m_IsUpdateAlignLines = false;
            if (clearAlignLines || GraphicsObject == null || !GraphicsObject.IsSelected)
            {
                if (m_AlignLines.Count != 0)
                {
                    m_IsUpdateAlignLines = true;
                    m_AlignLines.Clear();
                }
            }
            else
            {
                GraphicsLine graphicsLine = GraphicsObject as GraphicsLine;
                GraphicsRectangleBase rectangleBase = GraphicsObject as GraphicsRectangleBase;
                List<AlignLineInfo> alignLines = new List<AlignLineInfo>();
                Point offset = new Point();
                if (graphicsLine != null)
                {
                    alignType = LineRotateAngleAlign(handleNumber, ref alignLines, ref offset);
                }
                else if (rectangleBase != null)
                {
                    alignType = EnumeratingSplitGraphics(rectangleBase, ref offset, ref alignLines);
                    if (alignType == AlignType.NoneAlign && RectContains(rectangleBase))
                    {
                        alignType = RectangleAlign(m_PreviewContentRect.TopLeft, m_PreviewContentRect.TopRight, m_PreviewContentRect.BottomRight, m_PreviewContentRect.BottomLeft, rectangleBase, AlignLineBrushType.PreviewContent, ref offset, ref alignLines);
                    }
                }
                // The new guides are sorted with a comparator over start point, then end point,
                // then brush type, before being compared index by index with m_AlignLines.
                alignLines.Sort((left, right) =>
                {
                    if (left.StartPoint.Equals(right.StartPoint))
                    {
                        if (left.EndPoint.Equals(right.EndPoint))
                        {
                            if (left.BrushType <= right.BrushType)
                            {
                                return 0;
                            }
                            else
                            {
                                return 1;
                            }
                        }
                        else
                        {
                            if (left.EndPoint.X == right.EndPoint.X)
                            {
                                if (left.EndPoint.Y <= right.EndPoint.Y)
                                {
                                    return 0;
                                }
                                else
                                {
                                    return 1;
                                }
                            }
                            else
                            {
                                if (left.EndPoint.X <= right.EndPoint.X)
                                {
                                    return 0;
                                }
                                else
                                {
                                    return 1;
                                }
                            }
                        }
                    }
                    else
                    {
                        if (left.StartPoint.X == right.StartPoint.X)
                        {
                            if (left.StartPoint.Y <= right.StartPoint.Y)
                            {
                                return 0;
                            }
                            else
                            {
                                return 1;
                            }
                        }
                        else
                        {
                            if (left.StartPoint.X <= right.StartPoint.X)
                            {
                                return 0;
                            }
                            else
                            {
                                return 1;
                            }
                        }
                    }
                });
                // A different count, or any pair that AlignLineInfo.Equals reports as unequal,
                // counts as a change.
                m_IsUpdateAlignLines = !(alignLines.Count == m_AlignLines.Count);
                if (!m_IsUpdateAlignLines)
                {
                    for (int i = 0; i < alignLines.Count; i++)
                    {
                        if (!alignLines[i].Equals(m_AlignLines[i]))
                        {
                            m_IsUpdateAlignLines = true;
                            break;
                        }
                    }
                }
                // The shape is moved only when the guide set changes. A call that finds the same
                // guides as before neither repaints nor moves the shape again. A line angle snap
                // moves the dragged handle to the computed point, and every other snap shifts the
                // whole shape by the offset.
                if (m_IsUpdateAlignLines)
                {
                    m_AlignLines = alignLines;
                    if (m_AlignLines.Count != 0)
                    {
                        if (alignType == AlignType.LineRotateAngleAlign)
                        {
                            GraphicsObject.MoveHandleTo(offset, handleNumber);
                        }
                        else
                        {
                            GraphicsObject.Move(offset.X, offset.Y);
                        }
                    }
                }
            }
            if (m_IsUpdateAlignLines)
            {
                InvalidateVisual();
            }
            return alignType;
        }
        public void SetPipInfo(PipInfo clipPipInfo, ISequence sequecne)
        {
            // Forwarded to the overlay, which owns picture-in-picture editing.
            m_montageTemplateClipEditCanvas.SetPipInfo(clipPipInfo, sequecne);
        }
        public void SetMotionTrackPath(List<Point> path)
        {
            // Forwarded to the overlay together with SetMotionTrackToolEnable; this canvas keeps
            // no motion-track state of its own.
            m_montageTemplateClipEditCanvas.SetMotionTrackPath(path);
        }
        public void SetMotionTrackToolEnable(bool isEnable)
        {
            m_montageTemplateClipEditCanvas.SetMotionTrackToolEnable(isEnable);
        }
        #endregion

        #region 新增模式切换
        public MontageTemplateEditMode MontageTemplateEditModeValue
        {
            // Write-only. Entering SplitGraphEditMode calls HelperFunctions.SelectAll on this
            // canvas, and entering ClipPropertyEditMode calls UnselectAll. Any other mode changes
            // no selection. The value is always stored on the overlay, where the mouse handlers
            // read it.
            set
            {
                if (value == MontageTemplateEditMode.SplitGraphEditMode)
                {
                    HelperFunctions.SelectAll(this);
                }
                else if (value == MontageTemplateEditMode.ClipPropertyEditMode)
                {
                    HelperFunctions.UnselectAll(this);
                }
                m_montageTemplateClipEditCanvas.MontageTemplateEditModeValue = value;
            }
        }
        #endregion
    }
}
