/*
 * Represents an elliptical mask on a mask canvas and keeps it in sync with an effect operator's
 * keyframed parameters. The four box corners in _pointList are the canvas-side state. SetPoint and
 * Move derive a normalized position and size from them, and AsynToProperty writes those values,
 * rotation, feather and a packed 24-byte path as constant keyframes at _position. Going the other
 * way, GetParameterFromIOP and UpdateGraph call RefreshPoint to rebuild the canvas corners from
 * the stored percent-space corner fields. MakeHitTest reports a handle number, MoveHandleTo turns
 * such a number into a resize, rotation or move and then pushes the result back to the operator,
 * and GetFeatherImage packs the same geometry for a native routine that fills a Bgra32 bitmap.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using System.Windows.Documents;
using System.Linq;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;
using Braveren.RenroTia.ElromexTools;
using System.Runtime.InteropServices;

#endregion


namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	internal class MaskGraphCircle : MaskGraphBase
	{
		#region field
        /// <summary>
        /// Corners in the space produced by GraphicsHelper.ConvertToPercentPoint; GetPathPoint and
        /// ArrayToPath fill them, and RefreshPoint turns them back into canvas points in
        /// _pointList.
        /// </summary>
        private Point _topLeftPt;
        private Point _topRightPt;
        private Point _bottomRightPt;
        private Point _bottomLeftPt;
        /// <summary>
        /// Offset of the box center from the mask canvas center as a fraction of the preview
        /// content size, rounded to three decimals; Y is negated when stored in the operator and
        /// negated back on read.
        /// </summary>
        private double _positionX;
        private double _positionY;
        /// <summary>
        /// Rotation in degrees; the code converts it with /180*PI and stores it negated in the
        /// operator.
        /// </summary>
        private double _rotate;
        /// <summary>
        /// Feather amount; it is written as an Int32 keyframe, so Convert.ToInt32 rounds any
        /// fraction.
        /// </summary>
        private double _feather;
        /// <summary>
        /// The minimum box side is the larger of 1% of the parent canvas side and 2; e.g. a width
        /// of 640 gives 6.4, while a width of 150 gives 1.5, so the floor of 2 applies.
        /// </summary>
        private const double _minCircleSize = 2;//矢量框最小高宽
        private const double _minCircleSizeRatio = 0.01;//矢量框最小高宽占遮罩显示区高宽比例
        /// <summary>
        /// Box width and height as fractions of the preview content size; 1 means the full width or
        /// height, matching the default of 100 read back in GetParameterFromIOP.
        /// </summary>
        private double _sizeX = 1;
        private double _sizeY = 1;
        #endregion
        #region DLLImport
        /// <summary>
        /// Native renderer called by GetFeatherImage, with pFeatherData as the caller-allocated
        /// buffer of width*height*4 bytes that the bitmap is built from.
        /// </summary>
        [DllImport("GraphCalculate.dll")]
        public static extern bool GraphCalculate_MaskTools_SurroundFeather(int nRows, int nCols, int graphMode, byte[] pData, byte[] pFeatherData, bool isFilled, int nImageRows, int nImageCols, byte[] pInImageData);
        #endregion
        #region property
        /// <summary>
        /// Anchor for corner resizing: MoveHandleTo places the corner opposite the dragged handle
        /// at this point and rebuilds the box between the two, so it must hold that corner before a
        /// drag.
        /// </summary>
        Point _mouseDownPoint;
        public Point MouseDownPoint
        {
            get
            {
                return _mouseDownPoint;
            }
            set
            {
                if (this._mouseDownPoint != value)
                {
                    this._mouseDownPoint = value;
                }
            }
        }
        /// <summary>
        /// Constraint passed to MaskGraphicsHelper.GetAspectRatio whenever a corner is dragged.
        /// </summary>
        ShapeAspect _aspect;
        /// <summary>
        /// 形状约束方式
        /// </summary>
        public ShapeAspect Aspect
        {
            get
            {
                return _aspect;
            }
            set
            {
                if (this._aspect != value)
                {
                    this._aspect = value;
                }
            }
        }
        #endregion
        #region List
        /// <summary>
        /// Canvas-space box corners in the order top-left, top-right, bottom-right, bottom-left;
        /// indices 0 and 2 are opposite corners and give the box center throughout.
        /// </summary>
        private List<Point> _pointList = new List<Point>();
        #endregion
        #region Construct
        /// <summary>
        /// Builds the box from the given edges, derives position and size from it, and writes the
        /// first keyframes at position.
        /// </summary>
        public MaskGraphCircle(DrawingCanvasBase parent, double left, double top, double right, double bottom, IOperatorProperty iop, MTime position, MTime duration)
            : base(parent)
        {
            _iop = iop;
            _iop.Duration = duration;
            _position = position;
            _effectDuration = duration;

            // SetPoint assigns by index, and List<T> throws for an index at or past its count, so
            // all four corners must be added first.
            _pointList.Add(new Point(left, top));
            _pointList.Add(new Point(right, top));
            _pointList.Add(new Point(right, bottom));
            _pointList.Add(new Point(left, bottom));
            SetPoint(_pointList[0], _pointList[1], _pointList[2], _pointList[3]);

            // Writes the initial geometry to the operator immediately, so its parameters match the
            // drawn box.
            AsynToProperty();
        }
		#endregion
		#region method
		/// <summary>
		/// convert graph param to iop
		/// </summary>
		public override void AsynToProperty()
		{
			// Nine keyframe actions are built, one per parameter, each at _position with relative
			// time and constant interpolation, and then applied together in one ModifyOperator
			// call.
			IOperatorPropertyHelper helper = PublicInterface.Get<IOperatorPropertyHelper>();
			List<OperatorInterpolationAction> actions = new List<OperatorInterpolationAction>();
			
			OperatorInterpolationAction action;
			action = new OperatorInterpolationAction();
			action.type = OperatorInterpolationActionType.AddKeyframe;
			action.ParameterID = EffectGuidParameterIDs.MaskParameterID_PositionXID;
			// Fractions become percentages here: a _positionX of 0.1 is stored as 10.
			action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, _positionX * 100), new MTime((double)_position)) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE },
				null, InterpolationTypes.Constant);
			actions.Add(action);

			action = new OperatorInterpolationAction();
			action.type = OperatorInterpolationActionType.AddKeyframe;
			action.ParameterID = EffectGuidParameterIDs.MaskParameterID_PositionYID;
			// Y is negated so the stored value runs opposite to canvas Y; GetParameterFromIOP
			// negates it back.
			action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, -_positionY * 100), new MTime((double)_position)) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE },
				null, InterpolationTypes.Constant);
			actions.Add(action);

			action = new OperatorInterpolationAction();
			action.type = OperatorInterpolationActionType.AddKeyframe;
			action.ParameterID = EffectGuidParameterIDs.MaskParameterID_SizeXID;
			action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, _sizeX * 100), new MTime((double)_position)) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE },
				null, InterpolationTypes.Constant);
			actions.Add(action);
			
			action = new OperatorInterpolationAction();
			action.type = OperatorInterpolationActionType.AddKeyframe;
			action.ParameterID = EffectGuidParameterIDs.MaskParameterID_SizeYID;
			action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, _sizeY * 100), new MTime((double)_position)) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE },
				null, InterpolationTypes.Constant);
			actions.Add(action);
			
			action = new OperatorInterpolationAction();
			action.type = OperatorInterpolationActionType.AddKeyframe;
			action.ParameterID = EffectGuidParameterIDs.MaskParameterID_RotateID;
			// Rotation is stored negated, and the sign is undone again on read.
			action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, -_rotate), new MTime((double)_position)) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE },
				null, InterpolationTypes.Constant);
			actions.Add(action);

			action = new OperatorInterpolationAction();
			action.type = OperatorInterpolationActionType.AddKeyframe;
			action.ParameterID = EffectGuidParameterIDs.MaskParameterID_FeatherID;
			action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<int>(ParameterType.Int32, Convert.ToInt32(_feather)), new MTime((double)_position)) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE },
				null, InterpolationTypes.Constant);
			actions.Add(action);

			action = new OperatorInterpolationAction();
			action.type = OperatorInterpolationActionType.AddKeyframe;
			action.ParameterID = EffectGuidParameterIDs.MaskParameterID_PathID;
			// PathToArray also refreshes the percent-space corner fields through GetPathPoint
			// before packing them.
			action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<byte[]>(ParameterType.AIntType, PathToArray()), new MTime((double)_position)) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE },
				null, InterpolationTypes.Constant);
			actions.Add(action);

			action = new OperatorInterpolationAction();
			action.type = OperatorInterpolationActionType.AddKeyframe;
			action.ParameterID = EffectGuidParameterIDs.MaskParameterID_CompleteID;
			action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<int>(ParameterType.Int32, Convert.ToInt32(IsCompleteGraph)), new MTime((double)_position)) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE },
				null, InterpolationTypes.Constant);
			actions.Add(action);

			action = new OperatorInterpolationAction();
			action.type = OperatorInterpolationActionType.AddKeyframe;
			action.ParameterID = OperatorIDs.MaskGraphCommonID_IsDisplayEffect;
			action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<int>(ParameterType.Int32, Convert.ToInt32(IsDisplayEffect)), new MTime((double)_position)) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE },
				null, InterpolationTypes.Constant);
			actions.Add(action);
			// The operator returned by the helper replaces _iop, so later reads see the modified
			// keyframes.
			_iop = helper.ModifyOperator(
				IOP, actions.ToArray(),
				MTime.Zero,
				true);
		}

		/// <summary>
		/// draw
		/// </summary>
		/// <param name="drawingContext"></param>
		public override void Draw(DrawingContext drawingContext)
		{
			DrawCircle(drawingContext);
        }

        /// <summary>
        /// 绘制羽化区域边线
        /// </summary>
        /// <param name="drawingContext"></param>
        private void DrawMaskFeatherBorder(DrawingContext drawingContext)
        {
            // Draws nothing unless the parent is a MaskDrawingCanvas, which supplies the border
            // brush, and the effect is displayed.
            MaskDrawingCanvas maskDrawingCanvas = this.ParentDrawingCanvas as MaskDrawingCanvas;
            if (maskDrawingCanvas == null)
            {
                return;
            }
            if (!IsDisplayEffect)
            {
                return;
            }
            Pen pen = new Pen((System.Windows.Media.Brush)maskDrawingCanvas.FeatherAreaBorderBrush, 1.0);
            pen.DashStyle = DashStyles.Dash;
            // The 36-point ellipse from GetCirclePointList is drawn as a closed dashed polyline:
            // pointList[0] starts the figure and the rest follow it.
            List<System.Windows.Point> pointList = this.GetCirclePointList();
            StreamGeometry sg = new StreamGeometry();
            using (StreamGeometryContext ctx = sg.Open())
            {
                ctx.BeginFigure(pointList[0], true, true);
                PointCollection pts = new PointCollection();
                for (int i = 1; i < pointList.Count; i++)
                {
                    pts.Add(pointList[i]);
                }
                ctx.PolyLineTo(pts, true, true);
            }
            drawingContext.DrawGeometry(null, pen, sg);
        }

        /// <summary>
        /// 绘制遮罩对象边界线
        /// </summary>
        /// <param name="drawingContext"></param>
        private void DrawCircle(DrawingContext drawingContext)
		{
			// Same guards as the feather border: without a MaskDrawingCanvas parent, or with
			// IsDisplayEffect off, neither the handles nor the outline are drawn.
			MaskDrawingCanvas maskDrawingCanvas = this.ParentDrawingCanvas as MaskDrawingCanvas;
			if (maskDrawingCanvas == null)
			{
				return;
			}
			if (!IsDisplayEffect) 
			{
				return;
			}
            // Handles are numbered from 1 to HandleCount, the same range MakeHitTest checks, and
            // each is drawn as a filled dot.
            for (int i = 1; i <= this.HandleCount; i++)
            {
                this.DrawTracker(drawingContext, GetHandle(i), _internalBrush);
            }

            Pen pen = new Pen(_internalBrush, 1);

            pen.DashStyle = DashStyles.Dash;
			StreamGeometry sg = new StreamGeometry();

			using (StreamGeometryContext ctx = sg.Open())
			{
				// The dashed closed quadrilateral runs through the four stored corners, i.e. the
				// bounding box rather than the ellipse.
				ctx.BeginFigure(_pointList[0], true, true);
				PointCollection pts = new PointCollection();
				for (int i = 1; i < _pointList.Count; i++)
				{
					pts.Add(_pointList[i]);
				}
				ctx.PolyLineTo(pts, true, true);
			}

			drawingContext.DrawGeometry(null, pen, sg);

            // The ellipse is drawn after the box, so its outline appears on top.
            DrawMaskFeatherBorder(drawingContext);

            // Connector from the midpoint of the top edge (corners 0 and 1) to the point GetHandle
            // returns for handle number 5.
            Point topCenter = new Point((_pointList[0].X + _pointList[1].X) / 2, (_pointList[0].Y + _pointList[1].Y) / 2);
            drawingContext.DrawLine(new Pen(_internalBrush, 1), topCenter, GetHandle(5));
		}

        /// <summary>
        /// Returns null when the effect is hidden; otherwise renders the mask at the preview
        /// content's pixel size.
        /// </summary>
        public System.Windows.Media.Imaging.BitmapSource GetFeatherImage(bool isFilled = true)
        {
            if (!IsDisplayEffect)
            {
                return null;
            }

            // Refreshes the percent-space corner fields from the current canvas box, because the
            // center and half-extents below are read from them.
            GetPathPoint();

            Size media_size = GetPreviewContentSize();
            int width = (int)media_size.Width;
            int height = (int)media_size.Height;

            Point center = new Point((_topLeftPt.X + _bottomRightPt.X) / 2, (_topLeftPt.Y + _bottomRightPt.Y) / 2);
            // Half-extents of the box in percent space; e.g. corners (10,20) and (70,60) give
            // center (40,40), diffX 30 and diffY 20.
            double diffX = Math.Abs(_topLeftPt.X - _bottomRightPt.X) / 2;
            double diffY = Math.Abs(_topLeftPt.Y - _bottomRightPt.Y) / 2;

            // Packs 48 bytes in this order: position X/Y and size X/Y as float percentages,
            // rotation and feather truncated to int, width and height as int, then center X/Y and
            // the two half-extents as float.
            List<byte> lpData = new List<byte>();
            lpData.AddRange(BitConverter.GetBytes((float)(_positionX * 100)));
            lpData.AddRange(BitConverter.GetBytes((float)(-_positionY * 100)));
            lpData.AddRange(BitConverter.GetBytes((float)(_sizeX * 100)));
            lpData.AddRange(BitConverter.GetBytes((float)(_sizeY * 100)));
            lpData.AddRange(BitConverter.GetBytes((int)_rotate));
            lpData.AddRange(BitConverter.GetBytes((int)_feather));
            lpData.AddRange(BitConverter.GetBytes((int)width));
            lpData.AddRange(BitConverter.GetBytes((int)height));
            lpData.AddRange(BitConverter.GetBytes((float)center.X));
            lpData.AddRange(BitConverter.GetBytes((float)center.Y));
            lpData.AddRange(BitConverter.GetBytes((float)diffX));
            lpData.AddRange(BitConverter.GetBytes((float)diffY));

            // Four bytes per pixel to match Bgra32; a 640x360 preview needs 921,600 bytes.
            byte[] data = new byte[width * height * 4];
            // Rows are the height and columns the width; graph mode 1 is passed, with no input
            // image (zero size and null data).
            GraphCalculate_MaskTools_SurroundFeather(height, width, 1, lpData.ToArray(), data, isFilled, 0, 0, null);

            // Stride is one row of Bgra32 pixels; e.g. a width of 640 gives 2560 bytes.
            int stride = width * 4;
            // Built at 96 DPI, so one pixel maps to one device-independent unit in WPF.
            System.Windows.Media.Imaging.BitmapSource imageBitmap = BitmapSource.Create(width, height, 96, 96, PixelFormats.Bgra32, null, data, stride);

            return imageBitmap;
        }

        /// <summary>
        /// Maps the canvas box into the percent space stored in the path parameter: each corner is
        /// rotated by _rotate about the box center, converted from canvas to preview content
        /// coordinates, and then converted to percent coordinates using the current position and
        /// size.
        /// </summary>
        private void GetPathPoint()
        {
            Size media_size = GetPreviewContentSize();

            double angle = _rotate / 180 * Math.PI;
            Point center = new Point((_pointList[0].X + _pointList[2].X) / 2, (_pointList[0].Y + _pointList[2].Y) / 2);
            Point topLPt = GraphicsHelper.RotatePoint(_pointList[0], angle, center);
            Point topRPt = GraphicsHelper.RotatePoint(_pointList[1], angle, center);
            Point bottRPt = GraphicsHelper.RotatePoint(_pointList[2], angle, center);
            Point bottLPt = GraphicsHelper.RotatePoint(_pointList[3], angle, center);

            topLPt = ConvertCanvasToPreviewContent(false, topLPt);
            _topLeftPt = GraphicsHelper.ConvertToPercentPoint(topLPt, _positionX, _positionY, _sizeX, _sizeY, media_size.Width, media_size.Height);
            topRPt = ConvertCanvasToPreviewContent(false, topRPt);
            _topRightPt = GraphicsHelper.ConvertToPercentPoint(topRPt, _positionX, _positionY, _sizeX, _sizeY, media_size.Width, media_size.Height);
            bottRPt = ConvertCanvasToPreviewContent(false, bottRPt);
            _bottomRightPt = GraphicsHelper.ConvertToPercentPoint(bottRPt, _positionX, _positionY, _sizeX, _sizeY, media_size.Width, media_size.Height);
            bottLPt = ConvertCanvasToPreviewContent(false, bottLPt);
            _bottomLeftPt = GraphicsHelper.ConvertToPercentPoint(bottLPt, _positionX, _positionY, _sizeX, _sizeY, media_size.Width, media_size.Height);
        }

        /// <summary>
        /// 获取遮罩羽化区域点列表
        /// </summary>
        /// <returns></returns>
        public List<System.Windows.Point> GetCirclePointList()
        {
            // Returns null only when no corners exist; after construction the list holds four.
            if (_pointList.Count == 0)
            {
                return null;
            }
            List<System.Windows.Point> featherAreaPointList = new List<System.Windows.Point>();
            // The ellipse is inscribed in the box spanned by corners 0 and 2 and is axis-aligned
            // in canvas coordinates.
            System.Windows.Point featherCenterPointList = new System.Windows.Point((this._pointList[2].X + this._pointList[0].X) / 2.0, (this._pointList[2].Y + this._pointList[0].Y) / 2.0);
            double radiusX = Math.Abs(this._pointList[0].X - this._pointList[2].X) / 2.0;
            double radiusY = Math.Abs(this._pointList[0].Y - this._pointList[2].Y) / 2.0;
            // With 36 segments a point falls every 10 degrees; e.g. radii 50 and 30 around
            // (100,100) give the first point at (150,100) and the tenth (90 degrees) at (100,130).
            int segmentCount = 36;
            for (int i = 0; i < segmentCount; i++)
            {
                double degree = 360.0 / segmentCount * i;
                double x = radiusX * Math.Cos(degree / 180.0 * Math.PI) + featherCenterPointList.X;
                double y = radiusY * Math.Sin(degree / 180.0 * Math.PI) + featherCenterPointList.Y;
                featherAreaPointList.Add(new System.Windows.Point(x, y));
            }
            return featherAreaPointList;
        }

        private void DrawTracker(DrawingContext drawingContext
                                , Point center
                                , SolidColorBrush handleBrush)
		{
			// Tracker dot with radius 3 in both axes and no outline pen.
			drawingContext.DrawEllipse(handleBrush
				               , null
				               , center
				               , 3
				               , 3);
		}

		public override Cursor GetHandleCursor(int handleNumber)
		{
			GraphHandleNumber graphHandleNumber = (GraphHandleNumber)handleNumber;
			// Corner handles pick a diagonal resize cursor: 45 degrees for top-left and
			// bottom-right, 135 for the other two, then offset by the negated rotation; other
			// handle numbers keep 0.
			double baseAngle = 0;
			switch (graphHandleNumber)
			{
				case GraphHandleNumber.Graph_TopLeft:
					baseAngle = 45;
					break;
				case GraphHandleNumber.Graph_TopRight:
					baseAngle = 135;
					break;
				case GraphHandleNumber.Graph_BottomRight:
					baseAngle = 45;
					break;
				case GraphHandleNumber.Graph_BottomLeft:
					baseAngle = 135;
					break;
				case GraphHandleNumber.Graph_Rotate:
					// The rotate cursor comes from an application resource, and null is returned
					// when that resource is not a CursorHelper; FindResource throws if the key is
					// absent.
					var cusorRotate = System.Windows.Application.Current.FindResource("TitlePlayerRotateCursor");
                    CursorHelper cursorHelper = cusorRotate as CursorHelper;
                    if (cursorHelper != null)
                    {
                        return cursorHelper.Cursor;
                    }
                    return null;
			}
			// E.g. the top-right handle with _rotate 30 asks for a 105-degree resize cursor.
			return SequenceHelper.GetResizeCursor(-_rotate + baseAngle);
		}
		
		/// <summary>
		/// 矢量框闭合曲线的方式显示
		/// </summary>
		/// <param name="tl"></param>
		/// <param name="tr"></param>
		/// <param name="br"></param>
		/// <param name="bl"></param>
		/// <param name="isRotate"></param>
		public void SetPoint(Point tl, Point tr, Point br, Point bl, bool isRotate = false)
		{
			//矢量框尺寸和方向数据计算
			if (!isRotate)
			{
				// Reached only for resizes, because a rotation leaves position and size unchanged.
				Size media_size = GetPreviewContentSize();
				Point pointCenter = new Point((tl.X + br.X) / 2, (tl.Y + br.Y) / 2);
				Point canvasCenter = new Point(this.MaskCanvas.ActualWidth / 2, this.MaskCanvas.ActualHeight / 2);
				// Position is the box center's offset from the mask canvas center divided by the
				// preview size and rounded to three places; e.g. a center 50 px right of the
				// canvas center on a 500-px-wide preview gives 0.1.
				_positionX = (Math.Round((pointCenter.X - canvasCenter.X) / media_size.Width, 3));
				_positionY = (Math.Round((pointCenter.Y - canvasCenter.Y) / media_size.Height, 3));
				// Size is br minus tl over the preview size; e.g. a 250-px-wide box on a
				// 500-px-wide preview gives 0.5.
				_sizeX = (Math.Round((br.X - tl.X) / media_size.Width, 3));
				_sizeY = (Math.Round((br.Y - tl.Y) / media_size.Height, 3));
			}
			// When _rotate is nonzero the corners pass through
			// GraphicsHelper.GetPointAfterRotation before being stored, the same step RefreshPoint
			// ends with, so both paths leave _pointList in one form.
			if (_rotate != 0) //还原旋转
			{
				GraphicsHelper.GetPointAfterRotation(_rotate, ref tl, ref tr, ref br, ref bl);
			}
			//同步到矢量框
			this._pointList[0] = tl;
			this._pointList[1] = tr;
			this._pointList[2] = br;
			this._pointList[3] = bl;
		}

		/// <summary>
		/// 根据控制矢量图handle编号将图形的某个handle移至鼠标滑动后的point
		/// </summary>
		/// <param name="point"></param>
		/// <param name="handleNumber"></param>
		/// <returns></returns>
		public override GraphBase MoveHandleTo(System.Windows.Point point,
			  ref int handleNumber)
		{
			// Handle 0 means the body was grabbed: the point's coordinates are passed to Move as
			// deltas, not as a position, and Move does its own sync and redraw.
			if (handleNumber == 0)
			{
				Move(point.X, point.Y);
				return null;
			}

			double aspectRatio = MaskGraphicsHelper.GetAspectRatio(_aspect);
			double angle = _rotate / 180 * Math.PI;
			GraphHandleNumber graphHandlerNumber = (GraphHandleNumber)handleNumber;
			MaskDrawingCanvas canvas = this.ParentDrawingCanvas as MaskDrawingCanvas;
			// The corners and the mouse point are rotated by _rotate about the box center, so the
			// clamping below can compare plain X and Y values.
			Point center = new Point((_pointList[0].X + _pointList[2].X) / 2, (_pointList[0].Y + _pointList[2].Y) / 2);
			Point topLeftPt = GraphicsHelper.RotatePoint(_pointList[0], angle, center);
			Point topRightPt = GraphicsHelper.RotatePoint(_pointList[1], angle, center);
			Point bottomRightPt = GraphicsHelper.RotatePoint(_pointList[2], angle, center);
			Point bottomLeftPt = GraphicsHelper.RotatePoint(_pointList[3], angle, center);
			Point rotatePoint = GraphicsHelper.RotatePoint(point, angle, center);
			double minSizeWidth = (_minCircleSizeRatio * canvas.Width) < _minCircleSize ? _minCircleSize : (_minCircleSizeRatio * canvas.Width);
			double minSizeHeight = (_minCircleSizeRatio * canvas.Height) < _minCircleSize ? _minCircleSize : (_minCircleSizeRatio * canvas.Height);
			switch (graphHandlerNumber)
			{
				case GraphHandleNumber.Graph_TopLeft:
					// The dragged corner is clamped to stay at least the minimum size from the
					// opposite sides; e.g. with top-right at X 200 and a minimum of 6.4, top-left
					// X is capped at 193.6. The opposite corner is then fixed at MouseDownPoint,
					// and the other two corners are rebuilt from these two.
					if (rotatePoint.X > topRightPt.X - minSizeWidth)
						rotatePoint.X = topRightPt.X - minSizeWidth;
					if (rotatePoint.Y > bottomLeftPt.Y - minSizeHeight)
						rotatePoint.Y = bottomLeftPt.Y - minSizeHeight;
					topLeftPt = rotatePoint;
					bottomRightPt = _mouseDownPoint;
					topRightPt = new Point(bottomRightPt.X, topLeftPt.Y);
					bottomLeftPt = new Point(topLeftPt.X, bottomRightPt.Y);
					// The corners pass by reference through MaskGraphicsHelper.GetAspectPoint for
					// the aspect constraint, and SetPoint then recomputes position and size from
					// the result.
					MaskGraphicsHelper.GetAspectPoint(graphHandlerNumber, aspectRatio, angle, ref topLeftPt, ref topRightPt, ref bottomRightPt, ref bottomLeftPt);
					SetPoint(topLeftPt, topRightPt, bottomRightPt, bottomLeftPt, false);
					break;
				case GraphHandleNumber.Graph_TopRight:
					if (rotatePoint.X < topLeftPt.X + minSizeWidth)
						rotatePoint.X = topLeftPt.X + minSizeWidth;
					if (rotatePoint.Y > bottomRightPt.Y - minSizeHeight)
						rotatePoint.Y = bottomRightPt.Y - minSizeHeight;
					topRightPt = rotatePoint;
					bottomLeftPt = _mouseDownPoint;
					topLeftPt = new Point(bottomLeftPt.X, topRightPt.Y);
					bottomRightPt = new Point(topRightPt.X, bottomLeftPt.Y);
					MaskGraphicsHelper.GetAspectPoint(graphHandlerNumber, aspectRatio, angle, ref topLeftPt, ref topRightPt, ref bottomRightPt, ref bottomLeftPt);
					SetPoint(topLeftPt, topRightPt, bottomRightPt, bottomLeftPt, false);
					break;
				case GraphHandleNumber.Graph_BottomRight:
					if (rotatePoint.X < bottomLeftPt.X + minSizeWidth)
						rotatePoint.X = bottomLeftPt.X + minSizeWidth;
					if (rotatePoint.Y < topRightPt.Y + minSizeHeight)
						rotatePoint.Y = topRightPt.Y + minSizeHeight;
					bottomRightPt = rotatePoint;
					topLeftPt = _mouseDownPoint;
					topRightPt = new Point(bottomRightPt.X, topLeftPt.Y);
					bottomLeftPt = new Point(topLeftPt.X, bottomRightPt.Y);
					MaskGraphicsHelper.GetAspectPoint(graphHandlerNumber, aspectRatio, angle, ref topLeftPt, ref topRightPt, ref bottomRightPt, ref bottomLeftPt);
					SetPoint(topLeftPt, topRightPt, bottomRightPt, bottomLeftPt, false);
					break;
				case GraphHandleNumber.Graph_BottomLeft:
					if (rotatePoint.X > bottomRightPt.X - minSizeWidth)
						rotatePoint.X = bottomRightPt.X - minSizeWidth;
					if (rotatePoint.Y < topLeftPt.Y + minSizeHeight)
						rotatePoint.Y = topLeftPt.Y + minSizeHeight;
					bottomLeftPt = rotatePoint;
					topRightPt = _mouseDownPoint;
					topLeftPt = new Point(bottomLeftPt.X, topRightPt.Y);
					bottomRightPt = new Point(topRightPt.X, bottomLeftPt.Y);
					MaskGraphicsHelper.GetAspectPoint(graphHandlerNumber, aspectRatio, angle, ref topLeftPt, ref topRightPt, ref bottomRightPt, ref bottomLeftPt);
					SetPoint(topLeftPt, topRightPt, bottomRightPt, bottomLeftPt, false);
					break;
				case GraphHandleNumber.Graph_Rotate:
					// Only _rotate changes; SetPoint with isRotate true keeps position and size
					// and applies the new rotation to the corners.
					_rotate = GraphicsHelper.GetGraphRotate(point, center, _rotate);
					SetPoint(topLeftPt, topRightPt, bottomRightPt, bottomLeftPt, true);
					break;
				default:
					break;
			}

			// Every branch, including unknown handle numbers, ends by writing keyframes and
			// redrawing, and null is returned in all cases.
			AsynToProperty();

			this.RefreshDrawing();

			return null;
		}

		/// <summary>
		/// 控制矢量图handle的编号
		/// </summary>
		public override int HandleCount
		{
			get
			{
				return 5;
			}
		}

		/// <summary>
		/// 测试控制矢量图handle上的point是否包含鼠标点击到的point
		/// </summary>
		/// <param name="point"></param>
		/// <returns></returns>
		public override bool Contains(Point point)
		{
			// Ellipse hit test: the point is moved relative to the box center and turned by
			// -angle, then tested with x²/a² + y²/b² ≤ 1, where a and b are half the box extents
			// after the same turn.
			double angle = _rotate / 180 * Math.PI;
			Point center = new Point((_pointList[0].X + _pointList[2].X) / 2, (_pointList[0].Y + _pointList[2].Y) / 2);
			Point topLeft = GraphicsHelper.TransPoint(_pointList[0], -angle);
			Point bottRight = GraphicsHelper.TransPoint(_pointList[2], -angle);
			double a = Math.Abs(topLeft.X - bottRight.X) / 2;
			double b = Math.Abs(topLeft.Y - bottRight.Y) / 2;

			point.X = point.X - center.X;
			point.Y = point.Y - center.Y;
			point = GraphicsHelper.TransPoint(point, -angle);
			// E.g. a=50, b=30 and a local point (25,15) give 0.25+0.25=0.5, so the point is
			// inside; a point exactly on the ellipse gives 1 and also counts as inside.
			if ((Math.Pow(point.X, 2) / Math.Pow(a, 2)) + (Math.Pow(point.Y, 2) / Math.Pow(b, 2)) <= 1)
				return true;
			return false;
		}

		/// <summary>
		/// 获取控制矢量图handle上的point
		/// </summary>
		/// <param name="handleNumber"></param>
		/// <returns></returns>
		public override Point GetHandle(int handleNumber)
		{
			Point topLeftPt = _pointList[0];
			Point topRightPt = _pointList[1];
			Point bottomRightPt = _pointList[2];
			Point bottomLeftPt = _pointList[3];
			GraphHandleNumber graphHandlerNumber = (GraphHandleNumber)handleNumber;
			switch (graphHandlerNumber)
			{
				case GraphHandleNumber.Graph_TopLeft:
					return topLeftPt;
				case GraphHandleNumber.Graph_TopRight:
					return topRightPt;
				case GraphHandleNumber.Graph_BottomRight:
					return bottomRightPt;
				case GraphHandleNumber.Graph_BottomLeft:
					return bottomLeftPt;
				case GraphHandleNumber.Graph_Rotate:
					// The rotate handle sits 10 units past the top-edge midpoint, in the direction
					// from the box center (midpoint of corners 0 and 2) to that midpoint, so it
					// follows the box's turn.
					Point topCenter = new Point((topLeftPt.X + topRightPt.X) / 2, (topLeftPt.Y + topRightPt.Y) / 2);
					Point leftCenter = new Point((topLeftPt.X + bottomRightPt.X) / 2, (topLeftPt.Y + bottomRightPt.Y) / 2);
					Vector verDir = topCenter - leftCenter;
					verDir.Normalize();
					verDir.X = verDir.X * 10;
					verDir.Y = verDir.Y * 10;
					return (topCenter + verDir);
				// Unknown handle numbers fall back to the origin.
				default:
					return new Point(0, 0);
			}
		}

		/// <summary>
		/// 测试点击区域是否包含在控制矢量图的handle的point或者矢量图内，这个用在当控制矢量图的handler point被创建时
		/// </summary>
		/// <param name="point"></param>
		/// <returns></returns>
		public override BraverenDrawHitResultStruct MakeHitTest(Point point)
		{
			BraverenDrawHitResultStruct result;
			result = new BraverenDrawHitResultStruct();
			// Handles are tested before the body, in order from 1 to HandleCount, and the first
			// rectangle containing the point wins, so a handle overlapping the ellipse takes
			// priority.
			for (int handle = 1; handle <= this.HandleCount; handle++)
			{
				Rect rect = this.GetHandleRectangle(handle);
				if (rect.Contains(point))
				{
					result.Result = HitResult.HitControlPoint;
					result.HitHandleNumber = handle;
					return result;
				}
			}
			if (this.Contains(point))
			{
				result.Result = HitResult.HitGraph;
				return result;
			}
			return new BraverenDrawHitResultStruct
			{
				Result = HitResult.NoHit
			};
		}

		/// <summary>
		/// Rebuilds the canvas corners from the percent-space corner fields: each is converted with
		/// the current position and size to axis coordinates, then to canvas coordinates, and the
		/// four finally pass through GetPointAfterRotation.
		/// </summary>
		private void RefreshPoint()
		{
			Size media_size = GetPreviewContentSize();

			Point topLeftPoint = GraphicsHelper.ConvertToAxisPoint(_topLeftPt, _positionX, _positionY, _sizeX, _sizeY, media_size.Width, media_size.Height);
			Point topLeftPt = ConvertCanvasToPreviewContent(true, topLeftPoint);
			Point topRightPoint = GraphicsHelper.ConvertToAxisPoint(_topRightPt, _positionX, _positionY, _sizeX, _sizeY, media_size.Width, media_size.Height);
			Point topRightPt = ConvertCanvasToPreviewContent(true, topRightPoint);
			Point bottomRightPoint = GraphicsHelper.ConvertToAxisPoint(_bottomRightPt, _positionX, _positionY, _sizeX, _sizeY, media_size.Width, media_size.Height);
			Point bottomRightPt = ConvertCanvasToPreviewContent(true, bottomRightPoint);
			Point bottomLeftPoint = GraphicsHelper.ConvertToAxisPoint(_bottomLeftPt, _positionX, _positionY, _sizeX, _sizeY, media_size.Width, media_size.Height);
			Point bottomLeftPt = ConvertCanvasToPreviewContent(true, bottomLeftPoint);
			GraphicsHelper.GetPointAfterRotation(_rotate, ref topLeftPt, ref topRightPt, ref bottomRightPt, ref bottomLeftPt);
			_pointList[0] = topLeftPt;
			_pointList[1] = topRightPt;
			_pointList[2] = bottomRightPt;
			_pointList[3] = bottomLeftPt;
		}

		/// <summary>
		/// move the circle
		/// </summary>
		/// <param name="deltaX"></param>
		/// <param name="deltaY"></param>
		public override void Move(double deltaX, double deltaY)
		{
			Size media_size = GetPreviewContentSize();

			double mediaWidth = media_size.Width;
			double mediaHeight = media_size.Height;

			// Position shifts by the delta over the preview size, rounded to three places; e.g. a
			// deltaX of 32 on a 640-px preview adds 0.05.
			_positionX = (Math.Round(_positionX + deltaX / mediaWidth, 3));
			_positionY = (Math.Round(_positionY + deltaY / mediaHeight, 3));

			// The canvas corners move by the same raw delta, so they stay consistent with the new
			// position without a RefreshPoint.
			for (int i = 0; i < 4; i++)
			{
				_pointList[i] = new Point(_pointList[i].X + deltaX, _pointList[i].Y + deltaY);
			}
            AsynToProperty();

			base.RefreshDrawing();
		}
		private bool IsShiftKeyDown()
		{
			return (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift));
		}

		/// <summary>
		/// After a canvas resize, the corners are rebuilt from the stored percent-space values, so
		/// the box keeps its place relative to the preview.
		/// </summary>
		public override void OnDrawCanvasSizeChanged(SizeChangedInfo sizeInfo)
		{
			UpdateGraph();
		}

		/// <summary>
		/// convert iop to graph param
		/// </summary>
		public override void UpdateGraph()
		{
			RefreshPoint();
			base.RefreshDrawing();
		}

		/// <summary>
		/// get parameter from iop
		/// </summary>
		protected override void GetParameterFromIOP()
		{
			// Reverses the scaling in AsynToProperty: percentages become fractions again, with Y
			// and rotation negated; a missing size defaults to 100, i.e. the full preview.
			_positionX = this.GetValue<double>(EffectGuidParameterIDs.MaskParameterID_PositionXID, 0) / 100 ;
			_positionY = -this.GetValue<double>(EffectGuidParameterIDs.MaskParameterID_PositionYID, 0) / 100;
			_sizeX = this.GetValue<double>(EffectGuidParameterIDs.MaskParameterID_SizeXID, 100) / 100;
			_sizeY = this.GetValue<double>(EffectGuidParameterIDs.MaskParameterID_SizeYID, 100) / 100;
			_rotate = -this.GetValue<double>(EffectGuidParameterIDs.MaskParameterID_RotateID, 0);
			_feather = this.GetValue<int>(EffectGuidParameterIDs.MaskParameterID_FeatherID, 0);
			IsCompleteGraph = Convert.ToBoolean(this.GetValue<int>(EffectGuidParameterIDs.MaskParameterID_CompleteID, 0));
            IsDisplayEffect = this.GetValue<bool>(OperatorIDs.MaskGraphCommonID_IsDisplayEffect, true);
            byte[] pathData = this.GetValue<byte[]>(EffectGuidParameterIDs.MaskParameterID_PathID, null);
			// A null path, or one that is not exactly 24 bytes, leaves the percent-space corners
			// unchanged, and RefreshPoint then rebuilds _pointList from whatever they held.
			ArrayToPath(pathData);

			// RefreshPoint runs last because it needs both the position and size values and the
			// corners read above.
			RefreshPoint();
		}
		/// <summary>
		/// Packs the 24-byte path: preview width and height as int, then center X/Y and the
		/// half-extents as float in percent space; GetPathPoint is called first to refresh those
		/// corner fields, and ArrayToPath reads back only the last 16 bytes.
		/// </summary>
		private byte[] PathToArray()
		{
			GetPathPoint();
			Size media_size = GetPreviewContentSize();

			Point center = new Point((_topLeftPt.X + _bottomRightPt.X) / 2, (_topLeftPt.Y + _bottomRightPt.Y) / 2);
			double hDiff = Math.Abs(_topLeftPt.X - _bottomRightPt.X) / 2;
			double vDiff = Math.Abs(_topLeftPt.Y - _bottomRightPt.Y) / 2;
			
			System.Collections.Generic.List<byte> pathData = new System.Collections.Generic.List<byte>();
			pathData.AddRange(BitConverter.GetBytes((int)media_size.Width));
			pathData.AddRange(BitConverter.GetBytes((int)media_size.Height));
			pathData.AddRange(BitConverter.GetBytes((float)center.X));
			pathData.AddRange(BitConverter.GetBytes((float)center.Y));
			pathData.AddRange(BitConverter.GetBytes((float)hDiff));
			pathData.AddRange(BitConverter.GetBytes((float)vDiff));

			return pathData.ToArray();
		}
		private void ArrayToPath(byte[] arr)
		{
			if (arr == null || arr.Length != 24)
				return;

			// Bytes 0 to 7 hold the preview width and height, which are not needed to rebuild the
			// corners, so reading starts at offset 8.
			int index = 8;
			Point center = new Point((float)BitConverter.ToSingle(arr, index), (float)BitConverter.ToSingle(arr, index + 4));
			index += 8;
			double hDiff = (float)BitConverter.ToSingle(arr, index);
			index += 4;
			double vDiff = (float)BitConverter.ToSingle(arr, index);

			// Corners are rebuilt axis-aligned around the center; e.g. center (40,40) with
			// half-extents 30 and 20 gives top-left (10,20) and bottom-right (70,60).
			_topLeftPt = new Point(center.X - hDiff, center.Y - vDiff);
			_topRightPt = new Point(center.X + hDiff, center.Y - vDiff);
			_bottomRightPt = new Point(center.X + hDiff, center.Y + vDiff);
			_bottomLeftPt = new Point(center.X - hDiff, center.Y + vDiff);
		}
		#endregion
    }
}
