/*
 * Represents a freehand polygon mask that the user builds one point at a time on a drawing canvas
 * and then moves, resizes, rotates or edits one vertex at a time. Vertices are kept in canvas
 * coordinates. After each edit the code recomputes a padded bounding box and derives a position
 * and size as fractions of the preview content size, measured from the canvas centre. It then
 * converts the vertices to path points relative to that box and writes everything as keyframes to
 * the operator. Loading runs the chain backwards: values read from the operator rebuild the box,
 * then the canvas vertices. Rotation is not applied to the stored vertices; drawing, hit-testing
 * and handle placement rotate copies about the box centre, and handle drags unrotate the pointer
 * first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// MaskGraphVector
    /// </summary>
    class MaskGraphVector : MaskGraphBase
    {
        /// <summary>
        /// Position is the box centre's offset from the canvas centre as a fraction of the preview
        /// content size. For example, 0.1 on an 800-wide content is 80 canvas units to the right.
        /// AsynToProperty stores these values multiplied by 100.
        /// </summary>
        private double _positionX = 0;
        private double _positionY = 0;
        /// <summary>
        /// Box width and height as fractions of the preview content size; 1 means the full content
        /// width or height. It is also the fallback GetParameterFromIOP uses when no size is
        /// stored.
        /// </summary>
        private double _sizeX = 1;
        private double _sizeY = 1;
        /// <summary>
        /// Rotation in degrees. It is applied only to the copies of points used for drawing,
        /// hit-testing and handle placement.
        /// </summary>
        private double _rotate = 0;
        /// <summary>
        /// Feather amount. It is sent to the operator and to the native feather call as an integer.
        /// </summary>
        private double _feather = 0;

        //矩形原点及书线上的点（画布坐标）
        private List<Point> _rectPointList = new List<Point>();

        //路径
        private List<Point> _vectorPointList = new List<Point>();

        //路径（画布点坐标）
        private List<Point> _actualVectorPointList = new List<Point>();
        /// <summary>
        /// Exposes the live list of canvas-space vertices, not a copy. A caller that changes it
        /// skips the box, position and keyframe updates that AddPoint, Move and MoveHandleTo
        /// perform.
        /// </summary>
        public List<Point> ActualVectorPointList
        {
            get { return _actualVectorPointList; }
        }

        //矩形最小宽度及高度
        private const double _minRectangleSize = 2;
        /// <summary>
        /// A corner drag keeps the box at least this fraction of the preview content size, and
        /// never below _minRectangleSize canvas units; see MoveHandleTo.
        /// </summary>
        private const double _minRectangleSizeRatio = 0.01;

        //记录鼠标当前位置(非矢量图的顶点)
        private Point _mousePoint;
        /// <summary>
        /// End point of the rubber-band segment drawn from the last vertex while the path is still
        /// open. It is not a vertex and is not saved.
        /// </summary>
        public Point MousePoint
        {
            get
            {
                return _mousePoint;
            }
            set
            {
                if (_mousePoint != value)
                {
                    _mousePoint = value;
                }
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public MaskGraphVector(DrawingCanvasBase parent, double pointX, double pointY, IOperatorProperty iop, MTime position, MTime duration)
            : base(parent)
        {
            // _position is the keyframe time used by every action in AsynToProperty. The
            // operator's duration is set before any keyframe is written.
            this._iop = iop;
            _iop.Duration = duration;
            _position = position;
            _effectDuration = duration;
            // The creating click becomes the first vertex. It must be added before GetPointList,
            // which reads element 0. CalcPosAndSize needs the box GetPointList builds, and
            // AsynToProperty then writes the initial keyframes.
            MousePoint = new Point(pointX, pointY);
            _actualVectorPointList.Add(MousePoint);
            GetPointList();
            CalcPosAndSize();
            AsynToProperty();
        }

        /// <summary>
        /// 作到effect中
        /// </summary>
        public override void AsynToProperty()
        {
            // Collects one InsertKeyFrame action per mask parameter, nine in all. Each uses the
            // time in _position, a relative time type and linear interpolation. All are applied in
            // a single ModifyOperator call. Move, AddPoint and MoveHandleTo all end with this
            // call, after position, size and vertices are updated.
            IOperatorPropertyHelper opHelper = PublicInterface.Get<IOperatorPropertyHelper>();
            List<OperatorInterpolationAction> actionList = new List<OperatorInterpolationAction>();

            OperatorInterpolationAction action;

            action = new OperatorInterpolationAction();
            action.type = OperatorInterpolationActionType.InsertKeyFrame;
            action.ParameterID = EffectGuidParameterIDs.MaskParameterID_PositionXID;
            // Fractions are stored as percentages, so a position of 0.1 becomes 10;
            // GetParameterFromIOP divides by 100 to undo this.
            action.key = new Keyframe(new ParameterPoint(
                new TypedParameterValue<double>(ParameterType.Double, _positionX * 100),
                new MTime((double)this._position)) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE }, null, InterpolationTypes.linear);
            actionList.Add(action);

            action = new OperatorInterpolationAction();
            action.type = OperatorInterpolationActionType.InsertKeyFrame;
            action.ParameterID = EffectGuidParameterIDs.MaskParameterID_PositionYID;
            // The Y position is stored negated, and so is the rotation below. GetParameterFromIOP
            // negates both back, so the two methods must be changed together.
            action.key = new Keyframe(new ParameterPoint(
                new TypedParameterValue<double>(ParameterType.Double, -_positionY * 100),
                new MTime((double)this._position)) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE }, null, InterpolationTypes.linear);
            actionList.Add(action);

            action = new OperatorInterpolationAction();
            action.type = OperatorInterpolationActionType.InsertKeyFrame;
            action.ParameterID = EffectGuidParameterIDs.MaskParameterID_SizeXID;
            action.key = new Keyframe(new ParameterPoint(
                new TypedParameterValue<double>(ParameterType.Double, _sizeX * 100),
                new MTime((double)this._position)) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE }, null, InterpolationTypes.linear);
            actionList.Add(action);

            action = new OperatorInterpolationAction();
            action.type = OperatorInterpolationActionType.InsertKeyFrame;
            action.ParameterID = EffectGuidParameterIDs.MaskParameterID_SizeYID;
            action.key = new Keyframe(new ParameterPoint(
                new TypedParameterValue<double>(ParameterType.Double, _sizeY * 100),
                new MTime((double)this._position)) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE }, null, InterpolationTypes.linear);
            actionList.Add(action);

            action = new OperatorInterpolationAction();
            action.type = OperatorInterpolationActionType.InsertKeyFrame;
            action.ParameterID = EffectGuidParameterIDs.MaskParameterID_RotateID;
            action.key = new Keyframe(new ParameterPoint(
                new TypedParameterValue<double>(ParameterType.Double, -_rotate),
                new MTime((double)this._position)) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE }, null, InterpolationTypes.linear);
            actionList.Add(action);

            action = new OperatorInterpolationAction();
            action.type = OperatorInterpolationActionType.InsertKeyFrame;
            action.ParameterID = EffectGuidParameterIDs.MaskParameterID_FeatherID;
            // Convert.ToInt32 rounds to the nearest integer with ties to even, so a feather of 2.5
            // is stored as 2 and 3.5 as 4.
            action.key = new Keyframe(new ParameterPoint(
                new TypedParameterValue<int>(ParameterType.Int32, Convert.ToInt32(_feather)),
                new MTime((double)this._position)) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE }, null, InterpolationTypes.linear);
            actionList.Add(action);

            action = new OperatorInterpolationAction();
            action.type = OperatorInterpolationActionType.InsertKeyFrame;
            action.ParameterID = EffectGuidParameterIDs.MaskParameterID_PathID;
            // PathToArray recomputes the path points from the current canvas vertices, position
            // and size, so CalcPosAndSize must have run after the last vertex change.
            action.key = new Keyframe(new ParameterPoint(
                new TypedParameterValue<byte[]>(ParameterType.Binary, PathToArray()),
                new MTime((double)this._position)) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE }, null, InterpolationTypes.linear);
            actionList.Add(action);

            action = new OperatorInterpolationAction();
            action.type = OperatorInterpolationActionType.InsertKeyFrame;
            action.ParameterID = EffectGuidParameterIDs.MaskParameterID_CompleteID;
            // The completion flag is stored as 1 or 0 and read back with Convert.ToBoolean.
            action.key = new Keyframe(new ParameterPoint(
                new TypedParameterValue<int>(ParameterType.Int32, Convert.ToInt32(this.IsCompleteGraph)),
                new MTime((double)this._position)) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE }, null, InterpolationTypes.linear);
            actionList.Add(action);

            action = new OperatorInterpolationAction();
            action.type = OperatorInterpolationActionType.InsertKeyFrame;
            action.ParameterID = OperatorIDs.MaskGraphCommonID_IsDisplayEffect;
            action.key = new Keyframe(new ParameterPoint(
                new TypedParameterValue<int>(ParameterType.Int32, Convert.ToInt32(this.IsDisplayEffect)),
                new MTime((double)this._position)) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE }, null, InterpolationTypes.linear);
            actionList.Add(action);

            // The returned operator replaces _iop, so later code in this class that uses _iop
            // works on the updated one.
            this._iop = opHelper.ModifyOperator(IOP, actionList.ToArray(), MTime.Zero, true);
        }

        /// <summary>
        /// 画图
        /// </summary>
        /// <param name="drawingContext"></param>
        public override void Draw(DrawingContext drawingContext)
        {
            // All drawing goes through DrawVector, which also decides whether the selection
            // tracker is shown.
            DrawVector(drawingContext);
        }

        /// <summary>
        /// 画path
        /// </summary>
        /// <param name="drawingContext"></param>
        private void DrawVector(DrawingContext drawingContext)
        {
            // Nothing is drawn when the effect is hidden or when the parent is not a
            // MaskDrawingCanvas, because the border brush comes from that canvas type.
            MaskDrawingCanvas maskCanvas = ParentDrawingCanvas as MaskDrawingCanvas;
            if (maskCanvas == null || !IsDisplayEffect)
                return;

            // The rotated copy is drawn. As a side effect, this call also rebuilds _rectPointList
            // from the current vertices.
            List<Point> pointList = GetActualPointAfterRotate();

            Pen pen = new Pen(maskCanvas.FeatherAreaBorderBrush, 1);
            pen.DashStyle = DashStyles.Dash;

            for (int i = 0; i < pointList.Count; i++)
            {
                // Each vertex gets a filled 5 by 5 square centred on it, so a vertex at (100, 50)
                // covers (97.5, 47.5) to (102.5, 52.5).
                drawingContext.DrawRectangle(maskCanvas.FeatherAreaBorderBrush, pen, new Rect(pointList[i].X - 2.5, pointList[i].Y - 2.5, 5, 5));

                if (i + 1 < pointList.Count)
                {
                    // Segments join consecutive vertices only while the path is open. A finished
                    // path is outlined as a closed figure by DrawTracker, and only while it is
                    // selected.
                    if (!IsCompleteGraph)//绘画中，不绘制最后一段
                    {
                        drawingContext.DrawLine(pen, pointList[i], pointList[i + 1]);
                    }
                }
            }

            // While the path is open, a rubber-band segment runs from the last vertex to the mouse
            // position. The index uses the vertex count, which matches the rotated list's count.
            if (pointList.Count != 0 && !IsCompleteGraph)
                drawingContext.DrawLine(pen, pointList[_actualVectorPointList.Count - 1], _mousePoint);

            //选中状态画出边框及控制点
            if (IsCompleteGraph && IsSelected)
            {
                DrawTracker(drawingContext);
            }
        }

        /// <summary>
        /// 画边框及controller
        /// </summary>
        /// <param name="drawingContext"></param>
        private void DrawTracker(DrawingContext drawingContext)
        {
            // Draws the selection decoration for a finished path: circle handles, the rotated
            // bounding box, the closed polygon and a stem to handle 5. Returns early on any other
            // canvas type.
            MaskDrawingCanvas maskCanvas = ParentDrawingCanvas as MaskDrawingCanvas;
            if (maskCanvas == null)
                return;

            // Getting the rotated vertices first refreshes _rectPointList, so the box drawn next
            // fits the current vertices.
            List<Point> pointList = GetActualPointAfterRotate();
            List<Point> rectPointList = GetRectPointAfterRotate();

            //画边框的controller
            for (int n = 1; n <= 5; n++)
            {
                // Handles 1 to 5 are drawn as circles from their rotated positions. Vertex handles
                // get no circle; DrawVector already marks each vertex with a square.
                DrawTracker(drawingContext, GetHandle(n), GraphBase._internalBrush);
            }

            //画外边框
            Pen pen = new Pen(GraphBase._internalBrush, 1);
            pen.DashStyle = DashStyles.Dash;
            StreamGeometry geometry = new StreamGeometry();
            using (StreamGeometryContext context = geometry.Open())
            {
                // The corners are ordered top-left, top-right, bottom-right, bottom-left, so one
                // closed figure through them traces the rectangle.
                context.BeginFigure(rectPointList[0], true, true);
                PointCollection tp = new PointCollection();
                for (int i = 1; i < rectPointList.Count; i++)
                {
                    tp.Add(rectPointList[i]);
                }
                context.PolyLineTo(tp, true, true);
            }
            drawingContext.DrawGeometry(null, pen, geometry);

            pen = new Pen(maskCanvas.FeatherAreaBorderBrush, 1);
            pen.DashStyle = DashStyles.Dash;
            geometry = new StreamGeometry();
            using (StreamGeometryContext context = geometry.Open())
            {
                // The closed-figure flag joins the last vertex back to the first, giving the
                // finished polygon outline; element 0 is read, so at least one vertex is needed.
                context.BeginFigure(pointList[0], true, true);
                PointCollection tp = new PointCollection();
                for (int i = 1; i < pointList.Count; i++)
                {
                    tp.Add(pointList[i]);
                }
                context.PolyLineTo(tp, true, true);
            }
            drawingContext.DrawGeometry(null, pen, geometry);

            // This is the midpoint of the top edge (corners 0 and 1), not the box centre. The
            // solid line joins it to handle 5.
            Point center = new Point((rectPointList[0].X + rectPointList[1].X) / 2, (rectPointList[0].Y + rectPointList[1].Y) / 2);
            drawingContext.DrawLine(new Pen(GraphBase._internalBrush, 1), center, GetHandle(5));
        }

        /// <summary>
        /// 画tracker
        /// </summary>
        /// <param name="drawingContext"></param>
        /// <param name="center"></param>
        /// <param name="handleBrush"></param>
        private void DrawTracker(DrawingContext drawingContext, Point center, SolidColorBrush handleBrush)
        {
            // Handles are filled circles of radius 3 with no outline.
            drawingContext.DrawEllipse(handleBrush, null, center, 3, 3);
        }

        /// <summary>
        /// 获取controller对应的鼠标样式
        /// </summary>
        /// <param name="handleNumber"></param>
        /// <returns></returns>
        public override Cursor GetHandleCursor(int handleNumber)
        {
            // Corners get a resize cursor whose base angle, 45 or 135 degrees, is offset by the
            // negated rotation. With _rotate at 30, the top-left handle asks for a cursor at 15
            // degrees. The rotate handle uses a cursor from application resources.
            GraphHandleNumber graphRectangleHandleNumber = (GraphHandleNumber)handleNumber;
            double angle = 0;
            switch (graphRectangleHandleNumber)
            {
                case GraphHandleNumber.Graph_TopLeft:
                    angle = 45;
                    break;
                case GraphHandleNumber.Graph_TopRight:
                    angle = 135;
                    break;
                case GraphHandleNumber.Graph_BottomRight:
                    angle = 45;
                    break;
                case GraphHandleNumber.Graph_BottomLeft:
                    angle = 135;
                    break;
                case GraphHandleNumber.Graph_Rotate:
                    return (Application.Current.FindResource("TitlePlayerRotateCursor") as CursorHelper).Cursor;
            }

            // Checked after the switch because vertex handle numbers match none of its cases; they
            // get the plain arrow.
            if (handleNumber > (int)GraphHandleNumber.Graph_Rotate)
            {
                return Cursors.Arrow;
            }

            return SequenceHelper.GetResizeCursor(-_rotate + angle);
        }

        /// <summary>
        /// 根据图形oper的类型来生成图形
        /// </summary>
        protected override void GetParameterFromIOP()
        {
            // Reverses AsynToProperty: percentages are divided by 100, and the Y position and
            // rotation are negated back. The second argument of each GetValue is the fallback. A
            // shape with nothing stored comes out centred, full size, unrotated, unfeathered, open
            // and displayed.
            _positionX = GetValue(EffectGuidParameterIDs.MaskParameterID_PositionXID, 0.0) / 100;
            _positionY = -GetValue(EffectGuidParameterIDs.MaskParameterID_PositionYID, 0.0) / 100;
            _sizeX = GetValue(EffectGuidParameterIDs.MaskParameterID_SizeXID, 100.0) / 100;
            _sizeY = GetValue(EffectGuidParameterIDs.MaskParameterID_SizeYID, 100.0) / 100;
            _rotate = -GetValue(EffectGuidParameterIDs.MaskParameterID_RotateID, 0.0);
            _feather = GetValue(EffectGuidParameterIDs.MaskParameterID_FeatherID, 0);
            IsCompleteGraph = Convert.ToBoolean(GetValue(EffectGuidParameterIDs.MaskParameterID_CompleteID, 0));
            IsDisplayEffect = GetValue(OperatorIDs.MaskGraphCommonID_IsDisplayEffect, true);

            // Order matters here. The path is parsed, and the box is rebuilt from position and
            // size, before GetActualPoint converts the path points back to canvas coordinates
            // using both.
            byte[] pathArr = GetValue<byte[]>(EffectGuidParameterIDs.MaskParameterID_PathID, null);
            ArrayToPath(pathArr);
            RefreshPoint();
            GetActualPoint();
        }

        /// <summary>
        /// 矩形顶点
        /// </summary>
        private void RefreshPoint()
        {
            // Rebuilds the box from the normalized values, without padding. Example: content 800
            // by 450 on a 1000 by 600 canvas, position (0.1, -0.2), size (0.5, 0.5). That gives a
            // 400 by 225 box centred at (580, 210), with top-left at (380, 97.5).
            var size = GetPreviewContentSize();
            //preview框的长宽
            double imageWidth = _sizeX * size.Width;
            double imageHeight = _sizeY * size.Height;
            // Canvas centre; a position of 0 puts the box centre here.
            Point IMCenter = new Point(((FrameworkElement)MaskCanvas).ActualWidth / 2, ((FrameworkElement)MaskCanvas).ActualHeight / 2);
            //preivew框的中心点坐标
            double imageCenterX = (_positionX * size.Width) + IMCenter.X;
            double imageCenterY = (_positionY * size.Height) + IMCenter.Y;
            Point topLeft = new Point(imageCenterX - imageWidth / 2, imageCenterY - imageHeight / 2);
            Point topRight = new Point(imageCenterX + imageWidth / 2, imageCenterY - imageHeight / 2);
            Point bottomRight = new Point(imageCenterX + imageWidth / 2, imageCenterY + imageHeight / 2);
            Point bottomLeft = new Point(imageCenterX - imageWidth / 2, imageCenterY + imageHeight / 2);
            _rectPointList.Clear();
            _rectPointList.Add(topLeft);
            _rectPointList.Add(topRight);
            _rectPointList.Add(bottomRight);
            _rectPointList.Add(bottomLeft);
        }

        /// <summary>
        /// 计算边框，获取左上及右下坐标
        /// </summary>
        private void GetPointList()
        {
            // Finds the bounding box of the canvas vertices; top holds the smallest X and left the
            // smallest Y, and the corners below use them that way. The box is grown by 1 on every
            // side, so a single vertex at (10, 20) gives corners (9, 19) and (11, 21). This keeps
            // the box at least 2 units wide and high, so SetPoint's scale divisors are non-zero
            // for a box built here. At least one vertex is required.
            double top = _actualVectorPointList[0].X;
            double left = _actualVectorPointList[0].Y;
            double bottom = _actualVectorPointList[0].Y;
            double right = _actualVectorPointList[0].X;

            for (int i = 1; i < _actualVectorPointList.Count; i++)
            {
                if (_actualVectorPointList[i].X < top)
                {
                    top = _actualVectorPointList[i].X;
                }
                if (_actualVectorPointList[i].X > right)
                {
                    right = _actualVectorPointList[i].X;
                }
                if (_actualVectorPointList[i].Y < left)
                {
                    left = _actualVectorPointList[i].Y;
                }
                if (_actualVectorPointList[i].Y > bottom)
                {
                    bottom = _actualVectorPointList[i].Y;
                }
            }
            top -= 1;
            left -= 1;
            right += 1;
            bottom += 1;

            Point topLeft = new Point(top, left);
            Point topRight = new Point(right, left);
            Point bottomRight = new Point(right, bottom);
            Point bottomLeft = new Point(top, bottom);

            _rectPointList.Clear();
            _rectPointList.Add(topLeft);
            _rectPointList.Add(topRight);
            _rectPointList.Add(bottomRight);
            _rectPointList.Add(bottomLeft);
        }

        /// <summary>
        /// 计算pathPath属性
        /// </summary>
        private void CalcPosAndSize()
        {
            // Inverse of RefreshPoint, using corners 0 and 2. A box from (380, 97.5) to (780,
            // 322.5) on a 1000 by 600 canvas with 800 by 450 content gives centre (580, 210). That
            // is position (0.1, -0.2) and size (0.5, 0.5).
            Point center = new Point((_rectPointList[0].X + _rectPointList[2].X) / 2, (_rectPointList[0].Y + _rectPointList[2].Y) / 2);
            Point topLeft = _rectPointList[0];
            Point bottomRight = _rectPointList[2];
            Point IMCenter = new Point(((FrameworkElement)MaskCanvas).ActualWidth / 2, ((FrameworkElement)MaskCanvas).ActualHeight / 2);
            var size = GetPreviewContentSize();

            // Rounding to three decimals means position and size move in steps of 0.001 of the
            // content size, which is 0.8 units on an 800-wide content.
            _positionX = Math.Round((center.X - IMCenter.X) / size.Width, 3);
            _positionY = Math.Round((center.Y - IMCenter.Y) / size.Height, 3);
            _sizeX = Math.Round((bottomRight.X - topLeft.X) / size.Width, 3);
            _sizeY = Math.Round((bottomRight.Y - topLeft.Y) / size.Height, 3);
        }

        /// <summary>
        /// 获取点
        /// </summary>
        private void GetPathPoint()
        {
            // Converts each canvas vertex to preview-content coordinates, then through
            // GraphicsHelper to a point relative to the current position and size. The result
            // depends on CalcPosAndSize having run since the last vertex change. Nothing is done
            // while the box is empty.
            if (_rectPointList.Count == 0)
            {
                return;
            }

            _vectorPointList.Clear();
            for (int i = 0; i < _actualVectorPointList.Count; i++)
            {
                var size = GetPreviewContentSize();
                Point point = ConvertCanvasToPreviewContent(false, _actualVectorPointList[i]);

                Point vectorPoint = GraphicsHelper.ConvertToPercentPoint(point, _positionX, _positionY, _sizeX, _sizeY, size.Width, size.Height);
                _vectorPointList.Add(vectorPoint);
            }
        }

        /// <summary>
        /// 确定画布坐标
        /// </summary>
        private void GetActualPoint()
        {
            // Inverse of GetPathPoint. Each stored path point is placed using the current position
            // and size, then converted back to canvas coordinates. The list is cleared first, so
            // an empty path leaves no vertices.
            _actualVectorPointList.Clear();
            for (int i = 0; i < _vectorPointList.Count; i++)
            {
                var size = GetPreviewContentSize();
                Point point = GraphicsHelper.ConvertToAxisPoint(_vectorPointList[i], _positionX, _positionY, _sizeX, _sizeY, size.Width, size.Height);
                point = ConvertCanvasToPreviewContent(true, point);
                _actualVectorPointList.Add(point);
            }
        }

        /// <summary>
        /// 旋转用
        /// </summary>
        /// <returns></returns>
        private List<Point> GetActualPointAfterRotate()
        {
            List<Point> list = new List<Point>();
            // Degrees become radians, so 90 becomes π/2. The box is rebuilt from the vertices
            // first, which overwrites _rectPointList. Each vertex is then rotated by the negated
            // angle about the box centre to give its on-screen position; the stored vertices stay
            // unrotated.
            double angle = _rotate / 180 * Math.PI;

            GetPointList();
            double x = (_rectPointList[0].X + _rectPointList[2].X) / 2;
            double y = (_rectPointList[0].Y + _rectPointList[2].Y) / 2;
            Point center = new Point(x, y);
            for (int i = 0; i < _actualVectorPointList.Count; i++)
            {
                Point point = GraphicsHelper.RotatePoint(_actualVectorPointList[i], -angle, center);
                list.Add(point);
            }
            return list;
        }

        /// <summary>
        /// 返还旋转后的点
        /// </summary>
        /// <returns></returns>
        private List<Point> GetRectPointAfterRotate()
        {
            List<Point> list = new List<Point>();
            // Rotates the stored box corners about their centre in the same way, but without
            // rebuilding the box. It therefore reflects _rectPointList as it stands, for example
            // right after SetPoint or Move.
            double angle = _rotate / 180 * Math.PI;

            double x = (_rectPointList[0].X + _rectPointList[2].X) / 2;
            double y = (_rectPointList[0].Y + _rectPointList[2].Y) / 2;
            Point center = new Point(x, y);
            for (int i = 0; i < _rectPointList.Count; i++)
            {
                Point point = GraphicsHelper.RotatePoint(_rectPointList[i], -angle, center);
                list.Add(point);
            }
            return list;
        }

        /// <summary>
        /// 当points改变时候重设属性值
        /// </summary>
        /// <param name="tl"></param>
        /// <param name="tr"></param>
        /// <param name="br"></param>
        /// <param name="bl"></param>
        private void SetPoint(Point tl, Point tr, Point br, Point bl, GraphHandleNumber graphRectangleHandleNumber)
        {
            // Scales every vertex about the corner opposite the dragged one, using the ratio of
            // new to old box extent on each axis. Dragging top-left from (0, 0) to (-100, 50) with
            // bottom-right at (100, 100) gives factors 2 and 0.5. A vertex at (50, 50) then moves
            // to (0, 75). The new corners replace the box and position and size are recomputed;
            // writing keyframes is left to the caller.
            Point topLeft = this._rectPointList[0];
            Point topRight = this._rectPointList[1];
            Point bottomRight = this._rectPointList[2];
            Point bottomLeft = this._rectPointList[3];
            switch (graphRectangleHandleNumber)
            {
                case GraphHandleNumber.Graph_TopLeft:
                    //1.计算缩放比例
                    double p1 = (tl.X - bottomRight.X) / (topLeft.X - bottomRight.X);
                    double p2 = (tl.Y - bottomRight.Y) / (topLeft.Y - bottomRight.Y);
                    //2.修改绘制点
                    for (int i = 0; i < this._actualVectorPointList.Count; i++)
                    {
                        this._actualVectorPointList[i] = new Point((this._actualVectorPointList[i].X - bottomRight.X) * p1 + bottomRight.X, (this._actualVectorPointList[i].Y - bottomRight.Y) * p2 + bottomRight.Y);
                    }
                    break;
                case GraphHandleNumber.Graph_TopRight:
                    //1.计算缩放比例
                    double p3 = (tr.X - bottomLeft.X) / (topRight.X - bottomLeft.X);
                    double p4 = (tr.Y - bottomLeft.Y) / (topRight.Y - bottomLeft.Y);
                    //2.修改绘制点
                    for (int i = 0; i < this._actualVectorPointList.Count; i++)
                    {
                        this._actualVectorPointList[i] = new Point((this._actualVectorPointList[i].X - bottomLeft.X) * p3 + bottomLeft.X, (this._actualVectorPointList[i].Y - bottomLeft.Y) * p4 + bottomLeft.Y);
                    }
                    break;
                case GraphHandleNumber.Graph_BottomLeft:
                    //1.计算缩放比例
                    double p5 = (bl.X - topRight.X) / (bottomLeft.X - topRight.X);
                    double p6 = (bl.Y - topRight.Y) / (bottomLeft.Y - topRight.Y);
                    //2.修改绘制点
                    for (int i = 0; i < this._actualVectorPointList.Count; i++)
                    {
                        this._actualVectorPointList[i] = new Point((this._actualVectorPointList[i].X - topRight.X) * p5 + topRight.X, (this._actualVectorPointList[i].Y - topRight.Y) * p6 + topRight.Y);
                    }
                    break;
                case GraphHandleNumber.Graph_BottomRight:
                    //1.计算缩放比例
                    double p7 = (br.X - topLeft.X) / (bottomRight.X - topLeft.X);
                    double p8 = (br.Y - topLeft.Y) / (bottomRight.Y - topLeft.Y);
                    //2.修改绘制点
                    for (int i = 0; i < this._actualVectorPointList.Count; i++)
                    {
                        this._actualVectorPointList[i] = new Point((this._actualVectorPointList[i].X - topLeft.X) * p7 + topLeft.X, (this._actualVectorPointList[i].Y - topLeft.Y) * p8 + topLeft.Y);
                    }
                    break;
            }

            //3.修改transform坐标
            this._rectPointList.Clear();
            this._rectPointList.Add(tl);
            this._rectPointList.Add(tr);
            this._rectPointList.Add(br);
            this._rectPointList.Add(bl);

            CalcPosAndSize();
        }

        #region DrawingChartBase

        #region abstract method

        /// <summary>
        /// 拉伸
        /// </summary>
        /// <param name="point"></param>
        /// <param name="handleNumber"></param>
        /// <returns>手动生成图形保存当前图形，其余情况返回空值</returns>
        public override GraphBase MoveHandleTo(Point point, ref int handleNumber)
        {
            // The pointer is rotated by the positive angle about the box centre, which undoes the
            // display rotation. Corner and vertex edits therefore work in the unrotated frame of
            // the stored points.
            double angle = _rotate / 180 * Math.PI;
            GraphHandleNumber graphRectangleHandleNumber = (GraphHandleNumber)handleNumber;
            Size size = GetPreviewContentSize();
            double x = (_rectPointList[0].X + _rectPointList[2].X) / 2;
            double y = (_rectPointList[0].Y + _rectPointList[2].Y) / 2;
            Point center = new Point(x, y);
            Point py = GraphicsHelper.RotatePoint(point, angle, center);

            Point tl = _rectPointList[0];
            Point tr = _rectPointList[1];
            Point br = _rectPointList[2];
            Point bl = _rectPointList[3];

            //修改_actualVectorPointList坐标
            if (handleNumber == 0)
            {
                // For handle 0 the point is passed to Move as an offset, not as a position.
                Move(point.X, point.Y);
                return null;
            }
            else if (handleNumber > (int)GraphHandleNumber.Graph_Rotate)
            {
                // Vertex handles start at 6, so handle 6 edits the first vertex. The box, position
                // and size are rebuilt from the vertices before the keyframes are written.
                this._actualVectorPointList[handleNumber - 6] = py;
                GetPointList();
                CalcPosAndSize();
                AsynToProperty();
                RefreshDrawing();
                return null;
            }

            // The floor is 1 percent of the content size or 2 units, whichever is larger. With
            // content 800 wide the box can shrink to 8 units; with content 150 wide, 1.5 is below
            // 2, so 2 applies.
            double minWidth = _minRectangleSizeRatio * size.Width < _minRectangleSize ? _minRectangleSize : _minRectangleSizeRatio * size.Width;
            double minHeight = _minRectangleSizeRatio * size.Height < _minRectangleSize ? _minRectangleSize : _minRectangleSizeRatio * size.Height;
            switch (graphRectangleHandleNumber)
            {
                case GraphHandleNumber.Graph_TopLeft:
                    // The dragged corner is clamped to stay at least the minimum size from the
                    // opposite edges, so the box cannot collapse or flip.
                    if (py.X > tr.X - minWidth)
                    {
                        py.X = tr.X - minWidth;
                    }
                    if (py.Y > bl.Y - minHeight)
                    {
                        py.Y = bl.Y - minHeight;
                    }
                    // The corners sharing the dragged corner's vertical edge take its X, and those
                    // sharing its horizontal edge take its Y. This keeps the box axis-aligned
                    // before SetPoint rescales the vertices.
                    tl.X = bl.X = py.X;
                    tl.Y = py.Y;
                    tr.Y = py.Y;
                    SetPoint(tl, tr, br, bl, graphRectangleHandleNumber);
                    break;
                case GraphHandleNumber.Graph_TopRight:
                    if (py.X < tl.X + minWidth)
                    {
                        py.X = tl.X + minWidth;
                    }
                    if (py.Y > br.Y - minHeight)
                    {
                        py.Y = br.Y - minHeight;
                    }
                    tr.X = br.X = py.X;
                    tl.Y = py.Y;
                    tr.Y = py.Y;
                    SetPoint(tl, tr, br, bl, graphRectangleHandleNumber);
                    break;
                case GraphHandleNumber.Graph_BottomRight:
                    if (py.X < bl.X + minWidth)
                    {
                        py.X = bl.X + minWidth;
                    }
                    if (py.Y < tr.Y + minHeight)
                    {
                        py.Y = tr.Y + minHeight;
                    }
                    tr.X = br.X = py.X;
                    br.Y = py.Y;
                    bl.Y = py.Y;
                    SetPoint(tl, tr, br, bl, graphRectangleHandleNumber);
                    break;
                case GraphHandleNumber.Graph_BottomLeft:
                    if (py.X > br.X - minWidth)
                    {
                        py.X = br.X - minWidth;
                    }
                    if (py.Y < tl.Y + minHeight)
                    {
                        py.Y = tl.Y + minHeight;
                    }
                    tl.X = bl.X = py.X;
                    bl.Y = py.Y;
                    br.Y = py.Y;
                    SetPoint(tl, tr, br, bl, graphRectangleHandleNumber);
                    break;
                case GraphHandleNumber.Graph_Rotate:
                    // Rotation changes only the angle; vertices and box stay as they are.
                    _rotate = GraphicsHelper.GetGraphRotate(point, center, _rotate);
                    break;
            }
            // Every handle kind returns null, and handleNumber is never changed.
            AsynToProperty();
            RefreshDrawing();
            return null;
        }

        /// <summary>
        /// 控制点数量，4个角点 + 旋转点 + 路径
        /// </summary>
        public override int HandleCount
        {
            get
            {
                // Vertex handles follow the corner and rotate handles, so the count is the numeric
                // value of Graph_Rotate plus one per vertex.
                return _actualVectorPointList.Count + (int)GraphHandleNumber.Graph_Rotate;
            }
        }

        /// <summary>
        /// 画布中是否包含此点
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public override Boolean Contains(Point point)
        {
            double x = point.X;
            double y = point.Y;

            Boolean result = false;

            List<Point> pointList = GetActualPointAfterRotate();

            // j trails i, so the first pair checked is the last and first vertex, and the polygon
            // is treated as closed.
            for (int i = 0, j = pointList.Count - 1; i < pointList.Count; j = i++)
            {
                double sx = pointList[i].X;
                double sy = pointList[i].Y;
                double tx = pointList[j].X;
                double ty = pointList[j].Y;

                // Check for trivial reject on exact vertex hits
                if ((sx == x && sy == y) || (tx == x && ty == y))
                    return true;

                // An edge counts only when it straddles the horizontal line through the point,
                // with one end below and the other at or above. This excludes horizontal edges, so
                // the divisor below is never zero.
                if ((sy < y && ty >= y) || (sy >= y && ty < y))
                {
                    // X is where the edge meets that line, and each crossing to the right of the
                    // point toggles the result. For the square (0,0) to (10,10) and point (5,5),
                    // only the edge at X = 10 toggles, giving true. At (15,5) nothing toggles,
                    // giving false.
                    double X = sx + (y - sy) * (tx - sx) / (ty - sy);

                    // Check for exact hit along a segment
                    if (X == x)
                    {
                        return true;
                    }

                    if (X > x)
                    {
                        result = !result;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 获取或设置controller的位置
        /// </summary>
        /// <param name="handleNumber"></param>
        /// <returns></returns>
        public override Point GetHandle(int handleNumber)
        {
            // Corners come from the rotated box, so handles follow the shape on screen.
            List<Point> rectPointList = GetRectPointAfterRotate();

            Point topLeft = rectPointList[0];
            Point topRight = rectPointList[1];
            Point bottomRight = rectPointList[2];
            Point bottomLeft = rectPointList[3];

            GraphHandleNumber graphRectangleHandleNumber = (GraphHandleNumber)handleNumber;
            switch (graphRectangleHandleNumber)
            {
                case GraphHandleNumber.Graph_TopLeft:
                    return topLeft;
                case GraphHandleNumber.Graph_TopRight:
                    return topRight;
                case GraphHandleNumber.Graph_BottomRight:
                    return bottomRight;
                case GraphHandleNumber.Graph_BottomLeft:
                    return bottomLeft;
                case GraphHandleNumber.Graph_Rotate:
                    // The rotate handle sits 10 units beyond the top-edge midpoint, along the
                    // direction from the box centre, so it stays outside the top edge at any
                    // rotation.
                    Point top = new Point((topLeft.X + topRight.X) / 2, (topLeft.Y + topRight.Y) / 2);
                    Point center = new Point((topLeft.X + bottomRight.X) / 2, (topLeft.Y + bottomRight.Y) / 2);
                    Vector offset = top - center;
                    offset.Normalize();
                    offset.X *= 10;
                    offset.Y *= 10;
                    return top + offset;
                default:
                    // Any other number is a vertex handle, taken from the rotated vertices at
                    // index number minus 6.
                    var pointList = GetActualPointAfterRotate();
                    return pointList[handleNumber - 6];
            }
        }

        /// <summary>
        /// 点击时元素是调转还是移动
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public override BraverenDrawHitResultStruct MakeHitTest(Point point)
        {
            // Handles are tested before the shape, in ascending number, and the first handle
            // rectangle containing the point wins. A handle over the polygon therefore takes
            // priority, and only a miss on every handle falls back to the polygon test.
            BraverenDrawHitResultStruct result = new BraverenDrawHitResultStruct();
            for (int i = 1; i <= HandleCount; ++i)
            {
                Rect rect = GetHandleRectangle(i);

                if (rect.Contains(point))
                {
                    result.Result = HitResult.HIT_TEST_RESULT_HANDLE;
                    result.HitHandleNumber = i;
                    return result;
                }
            }

            if (Contains(point))
            {
                result.Result = HitResult.HIT_TEST_RESULT_DRAWING;
                return result;
            }

            return new BraverenDrawHitResultStruct { Result = HitResult.HIT_TEST_RESULT_NULL };
        }

        /// <summary>
        /// 移动
        /// </summary>
        /// <param name="deltaX"></param>
        /// <param name="deltaY"></param>
        public override void Move(double deltaX, double deltaY)
        {
            // Shifts vertices and box corners by the same offset, so the box needs no rebuild.
            // Only the position changes, because width and height stay the same.
            for (int i = 0; i < _actualVectorPointList.Count; ++i)
            {
                _actualVectorPointList[i] = new Point(_actualVectorPointList[i].X + deltaX, _actualVectorPointList[i].Y + deltaY);
            }

            for (int i = 0; i < _rectPointList.Count; ++i)
            {
                _rectPointList[i] = new Point(_rectPointList[i].X + deltaX, _rectPointList[i].Y + deltaY);
            }
            CalcPosAndSize();
            AsynToProperty();
            RefreshDrawing();
        }

        public override void OnDrawCanvasSizeChanged(SizeChangedInfo sizeInfo)
        {
            // A canvas resize keeps the normalized position, size and path. The mask is placed
            // again from them instead of keeping canvas coordinates that no longer fit.
            UpdateGraph();
        }

        public override void UpdateGraph()
        {
            // The box must be rebuilt from position and size before the vertices are converted
            // from path points; the keyframes are not rewritten here.
            RefreshPoint();
            GetActualPoint();            
            RefreshDrawing();
        }

        #endregion

        #region others

        public void AddPoint(Point point)
        {
            // Appends a vertex in canvas coordinates and runs the full update chain: box, position
            // and size, keyframes including the path, then a redraw.
            this._actualVectorPointList.Add(point);
            this.GetPointList();
            this.CalcPosAndSize();
            AsynToProperty();
            RefreshDrawing();
        }

        private byte[] PathToArray()
        {
            // Layout: three 32-bit integers (content width, content height, point count), then an
            // X and a Y as 32-bit floats for each point, in the platform's byte order. Three
            // points give 12 + 3 × 8 = 36 bytes. Width and height are truncated to whole numbers.
            List<byte> topList = new List<byte>();

            GetPathPoint();
            var size = GetPreviewContentSize();
            topList.AddRange(BitConverter.GetBytes((int)size.Width));
            topList.AddRange(BitConverter.GetBytes((int)size.Height));
            topList.AddRange(BitConverter.GetBytes(_vectorPointList.Count));
            for (int i = 0; i < _vectorPointList.Count; i++)
            {
                topList.AddRange(BitConverter.GetBytes((float)_vectorPointList[i].X));
                topList.AddRange(BitConverter.GetBytes((float)_vectorPointList[i].Y));
            }

            return topList.ToArray();
        }

        /// <summary>
        /// 根据k100模板解析数据
        /// </summary>
        /// <param name="arr"></param>
        /// <returns></returns>
        private void ArrayToPath(byte[] arr)
        {
            // Fewer than 20 bytes (a 12-byte header plus one point) leaves _vectorPointList as it
            // was. Otherwise the header's width, height and count are skipped, and pairs are read
            // every 8 bytes from byte 12. For 36 bytes the reads start at 12, 20 and 28.
            if (arr == null || arr.Length < 20)
            {
                return;
            }

            int start = 3 * 4;
            _vectorPointList.Clear();
            for (int i = start; i < arr.Length && arr.Length > i + 4; i += 8)
            {
                _vectorPointList.Add(new Point(BitConverter.ToSingle(arr, i), BitConverter.ToSingle(arr, i + 4)));
            }
        }
        #endregion

        #endregion

        /// <summary>
        /// 羽化效果返回为图片，提供给ui显示的控件
        /// </summary>
        /// <param name="isFilled"></param>
        /// <returns></returns>
        public BitmapSource GetFeatherImage(bool isFilled = true)
        {
            // Returns null while the effect is hidden, so callers must handle a missing image.
            if (!IsDisplayEffect)
            {
                return null;
            }

            Size contentSize = GetPreviewContentSize();
            int imageWidth = (int)contentSize.Width;
            int imageHeight = (int)contentSize.Height;

            // The parameter block starts with position and size as percentage floats, Y negated as
            // in the keyframes. Then come rotation, feather, image width, image height and point
            // count as integers, followed by the path points as float pairs.
            GetPathPoint();
            List<byte> topList = new List<byte>();
            topList.AddRange(BitConverter.GetBytes((float)(_positionX * 100)));
            topList.AddRange(BitConverter.GetBytes((float)(-_positionY * 100)));
            topList.AddRange(BitConverter.GetBytes((float)(_sizeX * 100)));
            topList.AddRange(BitConverter.GetBytes((float)(_sizeY * 100)));
            topList.AddRange(BitConverter.GetBytes((int)_rotate));
            topList.AddRange(BitConverter.GetBytes((int)_feather));
            topList.AddRange(BitConverter.GetBytes(imageWidth));
            topList.AddRange(BitConverter.GetBytes(imageHeight));
            topList.AddRange(BitConverter.GetBytes(_vectorPointList.Count));
            for (int i = 0; i < _vectorPointList.Count; i++)
            {
                topList.AddRange(BitConverter.GetBytes((float)_vectorPointList[i].X));
                topList.AddRange(BitConverter.GetBytes((float)_vectorPointList[i].Y));
            }

            // Four bytes per pixel, matching Bgra32 below. An 800 by 450 content size needs
            // 1,440,000 bytes and a stride of 3,200.
            byte[] inByteArray = new byte[imageWidth * imageHeight * 4];//返回的数据

            // Rows are the height and columns the width, and zeros and null are passed for the
            // trailing image arguments. The buffer given as pFeatherData is the one turned into
            // the bitmap.
            GraphCalculate_MaskTools_SurroundFeather(imageHeight, imageWidth, 0, topList.ToArray(), inByteArray, isFilled, 0, 0, null);


            int tempStride = imageWidth * 4;
            BitmapSource featherImage = BitmapSource.Create(imageWidth, imageHeight, 96, 96, PixelFormats.Bgra32, null, inByteArray, tempStride);
            return featherImage;
        }

        /// <summary>
        /// Uses default marshalling, under which the bool return value and isFilled are passed as
        /// 4-byte Win32 BOOL values. The library is loaded by file name on the first call.
        /// </summary>
        [DllImport("GraphCalculate.dll")]
        public static extern bool GraphCalculate_MaskTools_SurroundFeather(int nRows, int nCols, int graphMode, byte[] pData, byte[] pFeatherData, bool isFilled, int nImageRows, int nImageCols, byte[] pInImageData);
    }
}
