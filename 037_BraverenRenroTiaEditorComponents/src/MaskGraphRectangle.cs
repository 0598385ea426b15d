/*
 * Keeps a rotatable rectangular mask on a preview canvas in two forms and converts between them.
 * One form is four rotated corner points in canvas units (_pointList), used for drawing and hit
 * testing. The other is normalized parameters (center offset, size, rotation, feather) plus a
 * packed corner path, written to the operator property as keyframes. Handle drags arrive through
 * MoveHandleTo or Move, which update the corners, recompute the parameters through SetPoint, push
 * them with AsynToProperty and redraw. GetParameterFromIOP goes the other way: it reads the
 * keyframed values and path bytes back, and RefreshPoint rebuilds the canvas corners from them,
 * which also happens on a canvas resize. GetFeatherImage packs the same state into a buffer for a
 * native routine that renders the feathered mask into a BGRA bitmap.
 */
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// MoveHandleTo and Move both end by calling AsynToProperty and RefreshDrawing, so the operator
    /// property and the drawing follow each edit. SetPoint on its own only updates the fields.
    /// </summary>
    internal class MaskGraphRectangle : MaskGraphBase
    {
        #region Private member
        /// <summary>
        /// Path corners in the space produced by GraphicsHelper.ConvertToPercentPoint. GetPathPoint
        /// or ArrayToPath fill them, PathToArray and GetFeatherImage serialize them, and
        /// RefreshPoint turns them back into canvas points.
        /// </summary>
        private Point _topLeftPt;
        private Point _topRightPt;
        private Point _bottomRightPt;
        private Point _bottomLeftPt;
        /// <summary>
        /// Center offset of the rectangle from the canvas center, as a fraction of the preview
        /// content size rounded to three decimals; 0.1 means one tenth of the preview width to the
        /// right. It is stored in the property times 100, with Y negated.
        /// </summary>
        private double _positionX;
        private double _positionY;
        /// <summary>
        /// Rotation in degrees. It is written to the property negated and converted to radians
        /// before being passed to GraphicsHelper.RotatePoint.
        /// </summary>
        private double _rotate;
        /// <summary>
        /// Feather amount. It is stored as Int32, so AsynToProperty rounds it with Convert.ToInt32,
        /// while GetFeatherImage truncates it with a cast.
        /// </summary>
        private double _feather;
        /// <summary>
        /// Width and height as fractions of the preview content size. A value of 1 covers the full
        /// preview, matching the default of 100 read back in GetParameterFromIOP.
        /// </summary>
        private double _sizeX = 1;
        private double _sizeY = 1;
        /// <summary>
        /// Canvas corners, already rotated, in the fixed order top-left, top-right, bottom-right,
        /// bottom-left. GetHandle, DrawRectangle and the diagonal midpoint calculations rely on
        /// that order. SetPoint and RefreshPoint overwrite entries by index, so the list must
        /// always hold four points.
        /// </summary>
        private List<Point> _pointList = new List<Point>();
        /// <summary>
        /// The smallest allowed width or height in canvas units is the larger of 2 and one percent
        /// of the preview dimension. With a 1920 wide preview the minimum width is 19.2; with a 150
        /// wide preview one percent is 1.5, so 2 is used.
        /// </summary>
        private const double _minRectangleSize = 2;
        private const double _minRectangleSizeRatio = 0.01;

        /// <summary>
        /// Fixed corner for a resize drag. MoveHandleTo uses it as the corner opposite the dragged
        /// handle, so it must be set before a corner handle is moved.
        /// </summary>
        private Point _mouseDownPoint;
        /// <summary>
        /// Aspect constraint that MaskGraphicsHelper turns into the ratio applied during corner
        /// resizes.
        /// </summary>
        private ShapeAspect _aspect;

        #endregion

        #region interface to c++ dll

        /// <summary>
        /// Native mask renderer called through P/Invoke. GetFeatherImage passes the image height as
        /// rows and the width as columns, the packed rectangle description as pData, and a
        /// preallocated width*height*4 byte array as pFeatherData.
        /// </summary>
        [DllImport("GraphCalculate.dll")]
        public static extern bool GraphCalculate_MaskTools_SurroundFeather(int nRows, int nCols, int graphMode, byte[] pData, byte[] pFeatherData, bool isFilled, int nImageRows, int nImageCols, byte[] pInImageData);
        #endregion

        #region Properties

        /// <summary>
        /// Both setters assign only when the value changes and raise no notification.
        /// </summary>
        public Point MouseDownPoint
        {
            get
            {
                return _mouseDownPoint;
            }
            set
            {
                if (_mouseDownPoint != value)
                {
                    _mouseDownPoint = value;
                }
            }
        }

        public ShapeAspect Aspect
        {
            get
            {
                return _aspect;
            }
            set
            {
                if (_aspect != value)
                {
                    _aspect = value;
                }
            }
        }

        /// <summary>
        /// Returns the live list rather than a copy, so changes made through it skip SetPoint and
        /// leave the normalized fields as they were.
        /// </summary>
        public List<Point> PointList => _pointList;

        #endregion
        #region Constructor

        /// <summary>
        /// The four corners are added first because SetPoint assigns by index, and a List indexer
        /// throws for indexes that do not exist yet. SetPoint then derives position and size from
        /// left, top, right and bottom, and AsynToProperty writes the initial keyframes.
        /// </summary>
        public MaskGraphRectangle(DrawingCanvasBase parent, double left, double top, double right, double bottom,
             IOperatorProperty iop, MTime position, MTime duration) : base(parent)
        {
            _iop = iop;
            _iop.Duration = duration;
            _position = position;
            _effectDuration = duration;
            _pointList.Add(new Point(left, top));
            _pointList.Add(new Point(right, top));
            _pointList.Add(new Point(right, bottom));
            _pointList.Add(new Point(left, bottom));
            SetPoint(_pointList[0], _pointList[1], _pointList[2], _pointList[3]);
            AsynToProperty();
        }
        #endregion

        #region Public function
        /// <summary>
        /// Builds one Key action per parameter, all keyed at _position with relative time, submits
        /// them together, and stores the returned operator property in _iop. Values are rescaled to
        /// the stored form: a size of 0.25 is written as 25, a position Y of 0.1 as -10, and a
        /// rotation of 30 degrees as -30. GetParameterFromIOP undoes these factors and signs.
        /// </summary>
        public override void AsynToProperty()
        {
            var _modifyIOP = PublicInterface.Get<IOperatorPropertyHelper>();
            List<OperatorInterpolationAction> updateoia = new List<OperatorInterpolationAction>();
            var oia = new OperatorInterpolationAction();
            oia.type = OperatorInterpolationActionType.Key;
            oia.ParameterID = EffectGuidParameterIDs.MaskParameterID_PositionXID;
            oia.key = new Keyframe(new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, _positionX * 100), (MTime)_position) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE }, null, InterpolationTypes.None, TimeInterpolation.Linear);
            updateoia.Add(oia);
            oia = new OperatorInterpolationAction();
            oia.type = OperatorInterpolationActionType.Key;
            oia.ParameterID = EffectGuidParameterIDs.MaskParameterID_PositionYID;
            oia.key = new Keyframe(new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, -_positionY * 100), (MTime)_position) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE }, null, InterpolationTypes.None, TimeInterpolation.Linear);
            updateoia.Add(oia);
            oia = new OperatorInterpolationAction();
            oia.type = OperatorInterpolationActionType.Key;
            oia.ParameterID = EffectGuidParameterIDs.MaskParameterID_SizeXID;
            oia.key = new Keyframe(new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, _sizeX * 100), (MTime)_position) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE }, null, InterpolationTypes.None, TimeInterpolation.Linear);
            updateoia.Add(oia);
            oia = new OperatorInterpolationAction();
            oia.type = OperatorInterpolationActionType.Key;
            oia.ParameterID = EffectGuidParameterIDs.MaskParameterID_SizeYID;
            oia.key = new Keyframe(new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, _sizeY * 100), (MTime)_position) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE }, null, InterpolationTypes.None, TimeInterpolation.Linear);
            updateoia.Add(oia);
            oia = new OperatorInterpolationAction();
            oia.type = OperatorInterpolationActionType.Key;
            oia.ParameterID = EffectGuidParameterIDs.MaskParameterID_RotateID;
            oia.key = new Keyframe(new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, -_rotate), (MTime)_position) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE }, null, InterpolationTypes.None, TimeInterpolation.Linear);
            updateoia.Add(oia);
            oia = new OperatorInterpolationAction();
            oia.type = OperatorInterpolationActionType.Key;
            oia.ParameterID = EffectGuidParameterIDs.MaskParameterID_FeatherID;
            // Convert.ToInt32 rounds to the nearest integer, with halves going to the even value,
            // so a feather of 2.5 is stored as 2.
            oia.key = new Keyframe(new ParameterPoint(new TypedParameterValue<Int32>(ParameterType.Int32, Convert.ToInt32(_feather)), (MTime)_position) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE }, null, InterpolationTypes.None, TimeInterpolation.Linear);
            updateoia.Add(oia);
            oia = new OperatorInterpolationAction();
            oia.type = OperatorInterpolationActionType.Key;
            oia.ParameterID = EffectGuidParameterIDs.MaskParameterID_PathID;
            // PathToArray first refreshes the path points from the current canvas corners, so the
            // path bytes match _pointList at the time of the call.
            oia.key = new Keyframe(new ParameterPoint(new TypedParameterValue<byte[]>(ParameterType.Binary, PathToArray()), (MTime)_position) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE }, null, InterpolationTypes.None, TimeInterpolation.Linear);
            updateoia.Add(oia);
            oia = new OperatorInterpolationAction();
            oia.type = OperatorInterpolationActionType.Key;
            oia.ParameterID = EffectGuidParameterIDs.MaskParameterID_CompleteID;
            // Booleans are stored as Int32 values 0 or 1.
            oia.key = new Keyframe(new ParameterPoint(new TypedParameterValue<Int32>(ParameterType.Int32, Convert.ToInt32(IsCompleteGraph)), (MTime)_position) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE }, null, InterpolationTypes.None, TimeInterpolation.Linear);
            updateoia.Add(oia);
            oia = new OperatorInterpolationAction();
            oia.type = OperatorInterpolationActionType.Key;
            oia.ParameterID = OperatorIDs.MaskGraphCommonID_IsDisplayEffect;
            oia.key = new Keyframe(new ParameterPoint(new TypedParameterValue<Int32>(ParameterType.Int32, Convert.ToInt32(IsDisplayEffect)), (MTime)_position) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE }, null, InterpolationTypes.None, TimeInterpolation.Linear);
            updateoia.Add(oia);
            _iop = _modifyIOP.ModifyOperator(IOP, updateoia.ToArray(), MTime.Zero, true);

        }
        public override void Draw(DrawingContext drawingContext)
        {
            DrawRectangle(drawingContext);

        }
        /// <summary>
        /// Draws nothing unless the parent canvas is a MaskDrawingCanvas and the effect is
        /// displayed. Otherwise it draws every handle as a dot, the outline as a closed dashed
        /// figure through the four corners in list order, and a solid connector from the middle of
        /// the top edge to the rotate handle.
        /// </summary>
        private void DrawRectangle(DrawingContext drawingContext)
        {
            MaskDrawingCanvas _maskDrawCanvas = ParentDrawingCanvas as MaskDrawingCanvas;
            if (_maskDrawCanvas == null || IsDisplayEffect == false)
            {
                return;
            }
            for (int i = 1; i <= HandleCount; i++)
            {
                DrawTracker(drawingContext, GetHandle(i), _internalBrush);
            }
            Pen trackerPen = new Pen(_internalBrush, 1.0);
            trackerPen.DashStyle = DashStyles.Dash;
            var _geometry = new StreamGeometry();
            using (StreamGeometryContext ctx = _geometry.Open())
            {
                // The figure starts at the first corner and is closed, so only corners 1 to 3 are
                // added as line segments.
                ctx.BeginFigure(_pointList[0], true, true);
                PointCollection pc = new PointCollection();
                for (int i = 1; i < _pointList.Count; i++)
                {
                    pc.Add(_pointList[i]);
                }
                ctx.PolyLineTo(pc, true, true);
            }
            drawingContext.DrawGeometry(null, trackerPen, _geometry);

            Point nMiddle = new Point();
            nMiddle.X = (_pointList[0].X + _pointList[1].X) / 2;
            nMiddle.Y = (_pointList[0].Y + _pointList[1].Y) / 2;
            drawingContext.DrawLine(new Pen(_internalBrush, 1.0), nMiddle, GetHandle((int)GraphHandleNumber.Graph_Rotate));
        }
        /// <summary>
        /// Handles are filled circles of radius 3 with no outline.
        /// </summary>
        private void DrawTracker(DrawingContext drawingContext, Point center, SolidColorBrush handleBrush)
        {
            drawingContext.DrawEllipse(handleBrush, null, center, 3, 3);
        }
        /// <summary>
        /// Corner cursors use 45 degrees for the top-left/bottom-right diagonal and 135 for the
        /// other one, offset by the negated rotation so the arrow follows the rotated shape; with a
        /// rotation of 30 the top-left handle asks for a 15 degree cursor. The rotate handle uses a
        /// cursor resource, and any other number falls through with angle 0.
        /// </summary>
        public override Cursor GetHandleCursor(int handleNumber)
        {
            GraphHandleNumber graphHandleNumber = (GraphHandleNumber)handleNumber;
            double angle = 0;
            switch (graphHandleNumber)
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
            return SequenceHelper.GetResizeCursor(-_rotate + angle);
        }


        /// <summary>
        /// Takes the four corners before rotation. Unless isRotate is true, it first derives the
        /// normalized center and size from the top-left and bottom-right corners. For example, with
        /// an 800x450 preview, a 1000x600 canvas, tl (400,200) and br (600,400), the center equals
        /// the canvas center so both positions are 0, sizeX is 200/800 = 0.25 and sizeY is 200/450
        /// rounded to 0.444. It then applies _rotate to the corners and stores them in _pointList.
        /// </summary>
        public void SetPoint(Point tl, Point tr, Point br, Point bl, bool isRotate = false)
        {
            // A pure rotation leaves center and size unchanged, so they are not recomputed.
            if (isRotate == false)
            {
                Size nPreviewSize = GetPreviewContentSize();
                Point nMiddle = new Point((tl.X + br.X) / 2, (tl.Y + br.Y) / 2);
                Point nPreviewMiddle = new Point(MaskCanvas.ActualWidth / 2, MaskCanvas.ActualHeight / 2);
                _positionX = Math.Round((nMiddle.X - nPreviewMiddle.X) / nPreviewSize.Width, 3);
                _positionY = Math.Round((nMiddle.Y - nPreviewMiddle.Y) / nPreviewSize.Height, 3);
                _sizeX = Math.Round((br.X - tl.X) / nPreviewSize.Width, 3);
                _sizeY = Math.Round((br.Y - tl.Y) / nPreviewSize.Height, 3);
            }

            //旋转
            GraphicsHelper.GetPointAfterRotation(_rotate, ref tl, ref tr, ref br, ref bl);
            _pointList[0] = tl;
            _pointList[1] = tr;
            _pointList[2] = br;
            _pointList[3] = bl;
        }
        /// <summary>
        /// Handle 0 means a move, and point is passed straight to Move as a delta in canvas units.
        /// For other handles, the current corners and the mouse point are rotated about the
        /// diagonal center by _rotate. Each case then rebuilds the rectangle from shared X and Y
        /// values before SetPoint reapplies the rotation. Every path returns null.
        /// </summary>
        public override GraphBase MoveHandleTo(Point point, ref int handleNumber)
        {
            if (handleNumber == 0) //move
            {
                Move(point.X, point.Y);
                return null;
            }
            double nAspectRatio = MaskGraphicsHelper.GetAspectRatio(_aspect);
            double nRotate = _rotate / 180 * Math.PI;
            GraphHandleNumber nCurAttach = (GraphHandleNumber)handleNumber;
            Size nPreviewSize = GetPreviewContentSize();
            // The midpoint of the top-left to bottom-right diagonal is the rectangle center for
            // any rotation.
            Point nMiddle = new Point((_pointList[0].X + _pointList[2].X) / 2, (_pointList[0].Y + _pointList[2].Y) / 2);
            Point nTl = GraphicsHelper.RotatePoint(_pointList[0], nRotate, nMiddle);
            Point nTr = GraphicsHelper.RotatePoint(_pointList[1], nRotate, nMiddle);
            Point nBr = GraphicsHelper.RotatePoint(_pointList[2], nRotate, nMiddle);
            Point nBl = GraphicsHelper.RotatePoint(_pointList[3], nRotate, nMiddle);
            Point nMousePoint = GraphicsHelper.RotatePoint(point, nRotate, nMiddle);
            // The minimums are recomputed on every call because the preview size can change
            // between drags.
            double minWidth = _minRectangleSizeRatio * nPreviewSize.Width < _minRectangleSize ? _minRectangleSize : _minRectangleSizeRatio * nPreviewSize.Width;
            double minHeight = _minRectangleSizeRatio * nPreviewSize.Height < _minRectangleSize ? _minRectangleSize : _minRectangleSizeRatio * nPreviewSize.Height;

            switch (nCurAttach)
            {
                // The dragged corner is clamped to stay at least minWidth left of the current
                // right edge and minHeight above the bottom edge. The opposite corner comes from
                // _mouseDownPoint, and the other two corners are built from their X and Y values.
                // GetAspectPoint then adjusts all four for the aspect constraint before SetPoint
                // stores them.
                case GraphHandleNumber.Graph_TopLeft:
                    if (nMousePoint.X > nTr.X - minWidth)
                    {
                        nMousePoint.X = nTr.X - minWidth;
                    }
                    if (nMousePoint.Y > nBl.Y - minHeight)
                    {
                        nMousePoint.Y = nBl.Y - minHeight;
                    }
                    nTl = nMousePoint;
                    nBr = _mouseDownPoint;
                    nTr = new Point(nBr.X, nTl.Y);
                    nBl = new Point(nTl.X, nBr.Y);
                    MaskGraphicsHelper.GetAspectPoint(nCurAttach, nAspectRatio, nRotate, ref nTl, ref nTr, ref nBr, ref nBl);
                    SetPoint(nTl, nTr, nBr, nBl);
                    break;
                // Mirror of the top-left case: the dragged corner stays right of the left edge and
                // above the bottom edge by the minimums, and the fixed bottom-left corner comes
                // from _mouseDownPoint.
                case GraphHandleNumber.Graph_TopRight:
                    if (nMousePoint.X < nTl.X + minWidth)
                    {
                        nMousePoint.X = nTl.X + minWidth;
                    }
                    if (nMousePoint.Y > nBr.Y - minHeight)
                    {
                        nMousePoint.Y = nBr.Y - minHeight;
                    }
                    nTr = nMousePoint;
                    nBl = _mouseDownPoint;
                    nTl = new Point(nBl.X, nTr.Y);
                    nBr = new Point(nTr.X, nBl.Y);
                    MaskGraphicsHelper.GetAspectPoint(nCurAttach, nAspectRatio, nRotate, ref nTl, ref nTr, ref nBr, ref nBl);
                    SetPoint(nTl, nTr, nBr, nBl);
                    break;
                // The dragged corner stays right of the left edge and below the top edge by the
                // minimums, and the fixed top-left corner comes from _mouseDownPoint.
                case GraphHandleNumber.Graph_BottomRight:
                    if (nMousePoint.X < nBl.X + minWidth)
                    {
                        nMousePoint.X = nBl.X + minWidth;
                    }
                    if (nMousePoint.Y < nTr.Y + minHeight)
                    {
                        nMousePoint.Y = nTr.Y + minHeight;
                    }
                    nBr = nMousePoint;
                    nTl = _mouseDownPoint;
                    nTr = new Point(nBr.X, nTl.Y);
                    nBl = new Point(nTl.X, nBr.Y);
                    MaskGraphicsHelper.GetAspectPoint(nCurAttach, nAspectRatio, nRotate, ref nTl, ref nTr, ref nBr, ref nBl);
                    SetPoint(nTl, nTr, nBr, nBl);
                    break;
                // The dragged corner stays left of the right edge and below the top edge by the
                // minimums, and the fixed top-right corner comes from _mouseDownPoint.
                case GraphHandleNumber.Graph_BottomLeft:
                    if (nMousePoint.X > nBr.X - minWidth)
                    {
                        nMousePoint.X = nBr.X - minWidth;
                    }
                    if (nMousePoint.Y < nTl.Y + minHeight)
                    {
                        nMousePoint.Y = nTl.Y + minHeight;
                    }
                    nBl = nMousePoint;
                    nTr = _mouseDownPoint;
                    nTl = new Point(nBl.X, nTr.Y);
                    nBr = new Point(nTr.X, nBl.Y);
                    MaskGraphicsHelper.GetAspectPoint(nCurAttach, nAspectRatio, nRotate, ref nTl, ref nTr, ref nBr, ref nBl);
                    SetPoint(nTl, nTr, nBr, nBl);
                    break;
                // The new angle is computed from the raw mouse point and the center. The corners
                // passed on are the ones rotated above, and isRotate true makes SetPoint apply the
                // new angle to them while keeping center and size.
                case GraphHandleNumber.Graph_Rotate:
                    _rotate = GraphicsHelper.GetGraphRotate(point, nMiddle, _rotate);
                    SetPoint(nTl, nTr, nBr, nBl, true);
                    break;
            }
            // Keyframes are written and the canvas is redrawn for every non-move handle number,
            // including numbers outside the switch.
            AsynToProperty();
            RefreshDrawing();
            return null;

        }
        /// <summary>
        /// Four corners plus the rotate handle, so handle numbers run from 1 to 5, matching the
        /// loops in DrawRectangle and MakeHitTest.
        /// </summary>
        public override int HandleCount
        {
            get
            {
                return 5;
            }
        }
        /// <summary>
        /// Tests the point against the polygon formed by the four rotated corners in _pointList.
        /// </summary>
        public override bool Contains(Point point)
        {
            return GraphicsHelper.Containsfunc(_pointList, point);
        }
        /// <summary>
        /// 获取控制点
        /// </summary>
        /// <param name="handleNumber">1=左上 2=右上 3=右下 4=左下 5=旋转 </param>
        /// <returns></returns>
        public override Point GetHandle(int handleNumber)
        {
            Point nTl = _pointList[0];
            Point nTr = _pointList[1];
            Point nBr = _pointList[2];
            Point nBl = _pointList[3];
            GraphHandleNumber nCurAttach = (GraphHandleNumber)handleNumber;
            switch (nCurAttach)
            {
                case GraphHandleNumber.Graph_TopLeft:
                    return nTl;
                case GraphHandleNumber.Graph_TopRight:
                    return nTr;
                case GraphHandleNumber.Graph_BottomRight:
                    return nBr;
                case GraphHandleNumber.Graph_BottomLeft:
                    return nBl;
                // The rotate handle sits 10 canvas units beyond the middle of the top edge, along
                // the line from the center through that midpoint, so it stays outside the shape as
                // it turns. For tl (0,0), tr (100,0) and br (100,50): top middle (50,0), center
                // (50,25), unit direction (0,-1), handle at (50,-10).
                case GraphHandleNumber.Graph_Rotate:
                    Point nTlTr = new Point((nTl.X + nTr.X) / 2, (nTl.Y + nTr.Y) / 2);
                    Point nCenter = new Point((nTl.X + nBr.X) / 2, (nTl.Y + nBr.Y) / 2);
                    Vector rDir = nTlTr - nCenter;
                    rDir.Normalize();
                    rDir.X *= 10;
                    rDir.Y *= 10;
                    return nTlTr + rDir;
            }
            // Any number other than 1 to 5, including 0, gives the origin.
            return new Point(0, 0);
        }
        /// <summary>
        /// Hit Test
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        /// <devdoc>
        ///    <para>Hit test.</para>
        /// </devdoc>
        public override BraverenDrawHitResultStruct MakeHitTest(Point point)
        {
            // Handles are tested first, in order 1 to 5. A handle overlapping the interior
            // therefore wins, and the lowest matching handle number is reported; only after that
            // is the body tested for a move.
            BraverenDrawHitResultStruct nResult = new BraverenDrawHitResultStruct();

            //handles
            for (int i = 1; i <= HandleCount; i++)
            {
                Rect r = GetHandleRectangle(i);
                if (r.Contains(point))
                {
                    nResult.Result = HitResult.HandleHit;
                    nResult.HitHandleNumber = i;
                    return nResult;
                }
            }

            //move
            if (Contains(point))
            {
                nResult.Result = HitResult.Move;
                return nResult;
            }

            // nothing hit
            return new BraverenDrawHitResultStruct() { Result = HitResult.NoHit };
        }
        /// <summary>
        /// 控制点反算
        /// </summary>
        private void RefreshPoint()
        {
            // Rebuilds the canvas corners from the stored path points and normalized parameters,
            // running the steps of GetPathPoint in reverse order. It applies ConvertToAxisPoint,
            // then ConvertCanvasToPreviewContent with true instead of false, then the same
            // rotation SetPoint applies. It uses the current preview size, so calling it after a
            // resize places the shape for the new canvas.
            Size nPreviewSize = GetPreviewContentSize();
            //左上
            var nPt = GraphicsHelper.ConvertToAxisPoint(_topLeftPt, _positionX, _positionY, _sizeX, _sizeY,
                nPreviewSize.Width, nPreviewSize.Height);
            var nTempTL = ConvertCanvasToPreviewContent(true, nPt);
            //右上
            nPt = GraphicsHelper.ConvertToAxisPoint(_topRightPt, _positionX, _positionY, _sizeX, _sizeY,
                nPreviewSize.Width, nPreviewSize.Height);
            var nTempTR = ConvertCanvasToPreviewContent(true, nPt);
            //右下
            nPt = GraphicsHelper.ConvertToAxisPoint(_bottomRightPt, _positionX, _positionY, _sizeX, _sizeY,
                nPreviewSize.Width, nPreviewSize.Height);
            var nTempBR = ConvertCanvasToPreviewContent(true, nPt);


            //左下
            nPt = GraphicsHelper.ConvertToAxisPoint(_bottomLeftPt, _positionX, _positionY, _sizeX, _sizeY,
                nPreviewSize.Width, nPreviewSize.Height);
            var nTempBL = ConvertCanvasToPreviewContent(true, nPt);
            //旋转
            GraphicsHelper.GetPointAfterRotation(_rotate, ref nTempTL, ref nTempTR, ref nTempBR, ref nTempBL);
            _pointList[0] = nTempTL;
            _pointList[1] = nTempTR;
            _pointList[2] = nTempBR;
            _pointList[3] = nTempBL;

        }
        /// <summary>
        /// The shift is in canvas units. Size and rotation are unchanged, so the corners are
        /// translated as they are.
        /// </summary>
        public override void Move(double deltaX, double deltaY)
        {
            Size nRenderSize = GetPreviewContentSize();
            double nWidth = nRenderSize.Width;
            double nHeight = nRenderSize.Height;
            // Position gets the delta divided by the preview size, rounded to three decimals; a
            // 19.2 unit move on a 1920 wide preview adds 0.01 to _positionX.
            _positionX = Math.Round(_positionX + deltaX / nWidth, 3);
            _positionY = Math.Round(_positionY + deltaY / nHeight, 3);
            //更新点位置

            for (int i = 0; i < _pointList.Count; i++)
            {
                _pointList[i] = new Point(_pointList[i].X + deltaX, _pointList[i].Y + deltaY);
            }
            AsynToProperty();
            RefreshDrawing();

        }
        private bool IsShiftKeyDown()
        {
            return Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
        }

        /// <summary>
        /// A canvas resize rebuilds the corners from the stored parameters instead of keeping the
        /// old canvas positions.
        /// </summary>
        public override void OnDrawCanvasSizeChanged(SizeChangedInfo sizeInfo)
        {
            UpdateGraph();
        }

        /// <summary>
        /// Recomputes _pointList from stored state and redraws, without writing anything back to
        /// the operator property.
        /// </summary>
        public override void UpdateGraph()
        {
            RefreshPoint();
            RefreshDrawing();
        }
        /// <summary>
        /// 获取IOP参数，刷新点位置
        /// </summary>
        protected override void GetParameterFromIOP()
        {
            // Reverses the scaling and signs used by AsynToProperty, so a stored size of 25 reads
            // back as 0.25 and a stored position Y of -10 as 0.1. When a value is absent the
            // defaults give a centered, full-size, unrotated, unfeathered, incomplete but
            // displayed mask.
            _positionX = GetValue(EffectGuidParameterIDs.MaskParameterID_PositionXID, 0.0) / 100;
            _positionY = -GetValue(EffectGuidParameterIDs.MaskParameterID_PositionYID, 0.0) / 100;
            _sizeX = GetValue(EffectGuidParameterIDs.MaskParameterID_SizeXID, 100.0) / 100;
            _sizeY = GetValue(EffectGuidParameterIDs.MaskParameterID_SizeYID, 100.0) / 100;
            _rotate = -GetValue(EffectGuidParameterIDs.MaskParameterID_RotateID, 0.0);
            _feather = GetValue(EffectGuidParameterIDs.MaskParameterID_FeatherID, 0);
            IsCompleteGraph = Convert.ToBoolean(GetValue(EffectGuidParameterIDs.MaskParameterID_CompleteID, 0));
            IsDisplayEffect = GetValue(OperatorIDs.MaskGraphCommonID_IsDisplayEffect, true);
            //反变换顶点位置
            byte[] nValueFloat = GetValue<byte[]>(EffectGuidParameterIDs.MaskParameterID_PathID, null);
            // The path bytes must be decoded before RefreshPoint, which builds the canvas corners
            // from them. A missing or wrongly sized path leaves the previous path points in place.
            ArrayToPath(nValueFloat);

            RefreshPoint();
        }

        /// <summary>
        /// Layout in the machine byte order used by BitConverter: preview width and height as
        /// truncated ints, the point count 4, then X and Y as floats for top-left, top-right,
        /// bottom-right and bottom-left. That is 12 + 32 = 44 bytes, the only length ArrayToPath
        /// accepts.
        /// </summary>
        private byte[] PathToArray()
        {
            GetPathPoint();

            Size nPreviewSize = GetPreviewContentSize();
            List<byte> rValue = new List<byte>();
            rValue.AddRange(BitConverter.GetBytes((int)nPreviewSize.Width));
            rValue.AddRange(BitConverter.GetBytes((int)nPreviewSize.Height));
            rValue.AddRange(BitConverter.GetBytes(4));
            rValue.AddRange(BitConverter.GetBytes((float)_topLeftPt.X));
            rValue.AddRange(BitConverter.GetBytes((float)_topLeftPt.Y));
            rValue.AddRange(BitConverter.GetBytes((float)_topRightPt.X));
            rValue.AddRange(BitConverter.GetBytes((float)_topRightPt.Y));
            rValue.AddRange(BitConverter.GetBytes((float)_bottomRightPt.X));
            rValue.AddRange(BitConverter.GetBytes((float)_bottomRightPt.Y));
            rValue.AddRange(BitConverter.GetBytes((float)_bottomLeftPt.X));
            rValue.AddRange(BitConverter.GetBytes((float)_bottomLeftPt.Y));
            return rValue.ToArray();
        }
        /// <summary>
        /// Accepts only the 44-byte layout written by PathToArray. The header values are not
        /// checked, and each corner is read as two consecutive floats, advancing 8 bytes per
        /// corner.
        /// </summary>
        private void ArrayToPath(byte[] arr)
        {
            if (arr == null || arr.Length != 44)
            {
                return;
            }
            int nOffset = 12;//矩形数据抬头占12个字节

            _topLeftPt = new Point(BitConverter.ToSingle(arr, nOffset), BitConverter.ToSingle(arr, nOffset + 4));
            nOffset += 8;
            _topRightPt = new Point(BitConverter.ToSingle(arr, nOffset), BitConverter.ToSingle(arr, nOffset + 4));
            nOffset += 8;
            _bottomRightPt = new Point(BitConverter.ToSingle(arr, nOffset), BitConverter.ToSingle(arr, nOffset + 4));
            nOffset += 8;
            _bottomLeftPt = new Point(BitConverter.ToSingle(arr, nOffset), BitConverter.ToSingle(arr, nOffset + 4));
        }
        /// <summary>
        /// Returns null when the effect is hidden. Otherwise it refreshes the path points and packs
        /// 68 bytes: position X, negated position Y and both sizes times 100 as floats, then
        /// rotation and feather truncated to int. These are followed by the same 44-byte layout as
        /// PathToArray, built from the truncated image size.
        /// </summary>
        public BitmapSource GetFeatherImage(bool isFilled = true)
        {
            if (IsDisplayEffect == false)
            {
                return null;
            }

            Size nPreviewSize = GetPreviewContentSize();
            int _imageWidth = (int)nPreviewSize.Width;
            int _imageHeight = (int)nPreviewSize.Height;
            GetPathPoint();
            List<byte> buffRect = new List<byte>();
            buffRect.AddRange(BitConverter.GetBytes((float)(_positionX * 100)));
            buffRect.AddRange(BitConverter.GetBytes((float)(-_positionY * 100)));
            buffRect.AddRange(BitConverter.GetBytes((float)(_sizeX * 100)));
            buffRect.AddRange(BitConverter.GetBytes((float)(_sizeY * 100)));
            buffRect.AddRange(BitConverter.GetBytes((int)_rotate));
            buffRect.AddRange(BitConverter.GetBytes((int)_feather));
            buffRect.AddRange(BitConverter.GetBytes(_imageWidth));
            buffRect.AddRange(BitConverter.GetBytes(_imageHeight));
            buffRect.AddRange(BitConverter.GetBytes(4));
            buffRect.AddRange(BitConverter.GetBytes((float)_topLeftPt.X));
            buffRect.AddRange(BitConverter.GetBytes((float)_topLeftPt.Y));
            buffRect.AddRange(BitConverter.GetBytes((float)_topRightPt.X));
            buffRect.AddRange(BitConverter.GetBytes((float)_topRightPt.Y));
            buffRect.AddRange(BitConverter.GetBytes((float)_bottomRightPt.X));
            buffRect.AddRange(BitConverter.GetBytes((float)_bottomRightPt.Y));
            buffRect.AddRange(BitConverter.GetBytes((float)_bottomLeftPt.X));
            buffRect.AddRange(BitConverter.GetBytes((float)_bottomLeftPt.Y));
            //方式2.dll直接创建图片数组
            byte[] nImage = new byte[_imageWidth * _imageHeight * 4];
            GraphCalculate_MaskTools_SurroundFeather(_imageHeight, _imageWidth, 0, buffRect.ToArray(), nImage, isFilled, 0, 0, null);
            int nStride = _imageWidth * 4;
            return BitmapSource.Create(_imageWidth, _imageHeight, 96, 96, System.Windows.Media.PixelFormats.Bgra32, null, nImage, nStride);
        }
        /// <summary>
        /// Turns the canvas corners into path points. Each corner is rotated by _rotate about the
        /// diagonal center, mapped with ConvertCanvasToPreviewContent using false, and made
        /// relative to the current position and size with ConvertToPercentPoint. PathToArray and
        /// GetFeatherImage both call it first so their buffers reflect _pointList.
        /// </summary>
        private void GetPathPoint()
        {
            Size nPreviewSize = GetPreviewContentSize();
            double nRotate = _rotate / 180 * Math.PI;
            Point nMiddle = new Point((_pointList[0].X + _pointList[2].X) / 2, (_pointList[0].Y + _pointList[2].Y) / 2);
            //旋转
            Point nTl = GraphicsHelper.RotatePoint(_pointList[0], nRotate, nMiddle);
            Point nTr = GraphicsHelper.RotatePoint(_pointList[1], nRotate, nMiddle);
            Point nBr = GraphicsHelper.RotatePoint(_pointList[2], nRotate, nMiddle);
            Point nBl = GraphicsHelper.RotatePoint(_pointList[3], nRotate, nMiddle);
            //坐标转换
            nTl = ConvertCanvasToPreviewContent(false, nTl);
            _topLeftPt = GraphicsHelper.ConvertToPercentPoint(nTl, _positionX, _positionY, _sizeX, _sizeY, nPreviewSize.Width, nPreviewSize.Height);
            nTr = ConvertCanvasToPreviewContent(false, nTr);
            _topRightPt = GraphicsHelper.ConvertToPercentPoint(nTr, _positionX, _positionY, _sizeX, _sizeY, nPreviewSize.Width, nPreviewSize.Height);
            nBr = ConvertCanvasToPreviewContent(false, nBr);
            _bottomRightPt = GraphicsHelper.ConvertToPercentPoint(nBr, _positionX, _positionY, _sizeX, _sizeY, nPreviewSize.Width, nPreviewSize.Height);
            nBl = ConvertCanvasToPreviewContent(false, nBl);
            _bottomLeftPt = GraphicsHelper.ConvertToPercentPoint(nBl, _positionX, _positionY, _sizeX, _sizeY, nPreviewSize.Width, nPreviewSize.Height);
        }
        #endregion
    }
}
