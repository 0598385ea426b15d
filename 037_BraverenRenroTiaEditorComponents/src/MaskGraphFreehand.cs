/*
 * Implements a freehand mask shape for the movie editor canvas. Mouse points are smoothed into a
 * path by native GraphCalculate routines, and closed strokes are drawn into a mask together with
 * the existing outline and traced back into boundary rings, which are kept in step with keyframed
 * operator parameters. A stroke flows from AddPoint into _freehandPointList, through the native
 * smoothing call into _actualFreehandPointList, and on closing through MergeMaskByContours into
 * _actualBoundaryPointList. An optional native instance in _handle carries eraser state:
 * CreateHandle seeds it, AddEraserPoint feeds it, RefreshGraph reads its contours back into the
 * operator, and DestoryHandle releases it. AsynToProperty and GetParameterFromIOP convert between
 * the fields and the stored values, and DrawEnd hands the rings to a multi-polygon graph.
 */
namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using Braveren.AppFramework;
    using Braveren.AppFramework.WPF;
    using Braveren.RenroTia.ElromexTools;
    using Braveren.TaltaNia;

    internal class MaskGraphFreehand : MaskGraphBase
    {
        #region API

        /// <summary>
        /// Calls that return smoothed paths or contours are used in two passes by the methods
        /// below: a first call with a null output buffer only fills the one-element length array,
        /// then a buffer of that size is allocated and the same call is made again.
        /// </summary>
        [DllImport("GraphCalculate.dll")]
        public static extern bool GraphCalculate_MaskTools_GenerateFreehandSmoothPath(byte[] inIMG, int inPathDataLength, int nSmooth, byte[] outIMG, int[] outPathDataLength, bool bClosed = false);

        [DllImport("GraphCalculate.dll")]
        public static extern bool GraphCalculate_MaskTools_GenerateMaskByActualPoint(int nRows, int nCols, byte[] pData, byte[] pMaskData, bool bFill);

        [DllImport("GraphCalculate.dll")]
        public static extern void GraphCalculate_GetMaskByContours(byte[] pMask, int nRows, int nCols, byte[] pContours, double deltaX = 0, double deltaY = 0);

        [DllImport("GraphCalculate.dll")]
        public static extern bool GraphCalculate_MaskTools_ModifyContours(int nRows, int nCols, byte[] pInData, byte[] outContours, int[] nOutSize, double deltaX = 0, double deltaY = 0);

        [DllImport("GraphCalculate.dll")]
        public static extern long GraphCalculate_MaskTools_MaskFreehand_Create();

        /// <summary>
        /// Releases an instance from the create call; DestoryHandle calls it only for a nonzero
        /// handle.
        /// </summary>
        [DllImport("GraphCalculate.dll")]
        public static extern long GraphCalculate_MaskTools_MaskFreehand_Destory(long Instance);

        [DllImport("GraphCalculate.dll")]
        public static extern long GraphCalculate_MaskTools_SetFreehandMask(long Instance, int InRows, int InCols, byte[] freehandMask);

        [DllImport("GraphCalculate.dll")]
        public static extern long GraphCalculate_MaskTools_MaskFreehand_AddPoint(long Instance, int mouseState, float PointX, float PointY, float RadiusX, float RadiusY);

        [DllImport("GraphCalculate.dll")]
        public static extern bool GraphCalculate_MaskTools_MaskFreehand_GetMask(long Instance, int InRows, int InCols, byte[] MaskData);

        [DllImport("GraphCalculate.dll")]
        public static extern bool GraphCalculate_MaskTools_MaskFreehand_GetContours(long Instance, byte[] pContours, int[] nOutSize, double deltaX = 0, double deltaY = 0);

        [DllImport("GraphCalculate.dll", CharSet = CharSet.Unicode)]
        public static extern bool GraphCalculate_MaskTools_CreatePreviewImageFromMask([In]int InRows, [In]int InCols, [In] byte[] InMaskData, [In]int OutRows, [In]int OutCols, [Out]byte[] OutData, [In]bool bIsFilled = false);
        #endregion

        /// <summary>
        /// Horizontal offset as a fraction; the operator stores it multiplied by 100, so 0.25 here
        /// is 25 there.
        /// </summary>
        private double _positionX;

        /// <summary>
        /// Vertical offset with the opposite sign from the stored value: AsynToProperty writes
        /// -_positionY * 100, so 0.25 here is stored as -25, and GetParameterFromIOP negates it
        /// back.
        /// </summary>
        private double _positionY;

        /// <summary>
        /// Scale as a fraction where 1 means 100 percent; a missing stored size defaults to 100 and
        /// reads back as 1.
        /// </summary>
        private double _sizeX = 1;

        private double _sizeY = 1;

        /// <summary>
        /// Rotation in degrees, stored negated, and also used to orient the resize cursors of the
        /// corner handles.
        /// </summary>
        private double _rotate;

        /// <summary>
        /// Feather width, written to the operator as an integer by Convert.ToInt32, which rounds
        /// halves to even, so 2.5 is stored as 2.
        /// </summary>
        private double _feather;

        /// <summary>
        /// Starting point of the stroke, set once by the constructor.
        /// </summary>
        private Point _mousePoint;

        /// <summary>
        /// 自由绘制的原始坐标
        /// </summary>
        private List<Point> _freehandPointList = new List<Point>();

        /// <summary>
        /// 原图实际坐标，主要用于存储和生成图片
        /// </summary>
        private readonly List<Point> _actualFreehandPointList = new List<Point>();

        #region 实际坐标

        /// <summary>
        /// 图形的实际坐标
        /// </summary>
        private readonly List<List<Point>> _actualBoundaryPointList = new List<List<Point>>();

        /// <summary>
        /// 图形的实际坐标
        /// </summary>
        public List<List<Point>> ActualBoundaryPointList
        {
            get
            {
                // Returns the field itself, not a copy; the field is readonly and is only cleared
                // and refilled, so a reference taken here keeps seeing later changes and changes
                // made through it affect this graph.
                return _actualBoundaryPointList;
            }
        }

        #endregion

        /// <summary>
        /// 自由形状绘制mask预览的view
        /// </summary>
        private MaskPreviewView _maskPreviewView;

        /// <summary>
        /// Native freehand instance or zero; eraser input, contour reads and the live mask preview
        /// only go through it while it is nonzero.
        /// </summary>
        private long _handle;

        public Point MousePoint
        {
            get
            {
                return _mousePoint;
            }
            set
            {
                // Assigns only when the value differs; nothing else happens on assignment.
                if (_mousePoint != value)
                {
                    _mousePoint = value;
                }
            }
        }

        public long Handle
        {
            get
            {
                return _handle;
            }
        }

        /// <summary>
        /// Records the start point as the first raw stroke point and writes all parameters to the
        /// operator at once; at that moment the boundary list is empty, so the stored path is an
        /// empty byte array. The preview view is taken from the parent's DataContext only when the
        /// parent is a MaskDrawingCanvas, and AddPoint reads its smoothing setting without a null
        /// check, so drawing strokes needs such a parent.
        /// </summary>
        public MaskGraphFreehand(DrawingCanvasBase parent, double pointX, double pointY, IOperatorProperty iop, MTime position, MTime duration)
            : base(parent)
        {
            this._iop = iop;
            this._iop.Duration = duration;
            this._position = position;
            this._effectDuration = duration;
            this.MousePoint = new Point(pointX, pointY);
            this._freehandPointList.Add(this.MousePoint);
            AsynToProperty();
            MaskDrawingCanvas par = ParentDrawingCanvas as MaskDrawingCanvas;
            if (par != null)
            {
                this._maskPreviewView = par.DataContext as MaskPreviewView;
            }
        }

        /// <summary>
        /// Builds one ModifyKeyframe action per parameter, all keyed at the effect position as
        /// relative time with linear interpolation, and applies them together. Values are converted
        /// to the operator's units, for example _sizeX 1.5 becomes 150, and the path is serialized
        /// by PathToArray, so the boundary rings must be current before this is called.
        /// </summary>
        public override void AsynToProperty()
        {
            IOperatorPropertyHelper operatorPropertyHelper = PublicInterface.Get<IOperatorPropertyHelper>();
            List<OperatorInterpolationAction> Interpolations = new List<OperatorInterpolationAction>();
            OperatorInterpolationAction interpolationAction;

            interpolationAction = new OperatorInterpolationAction();
            interpolationAction.type = OperatorInterpolationActionType.ModifyKeyframe;
            interpolationAction.ParameterID = EffectGuidParameterIDs.MaskParameterID_PositionXID;
            interpolationAction.key = new Keyframe(
                new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, this._positionX * 100), new MTime((double)this._position))
                {
                    ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE,
                },
                null,
                InterpolationTypes.Linear,
                TimeInterpolation.NotSet);
            Interpolations.Add(interpolationAction);

            interpolationAction = new OperatorInterpolationAction();
            interpolationAction.type = OperatorInterpolationActionType.ModifyKeyframe;
            interpolationAction.ParameterID = EffectGuidParameterIDs.MaskParameterID_PositionYID;
            interpolationAction.key = new Keyframe(
                new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, -this._positionY * 100), new MTime((double)this._position))
                {
                    ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE,
                },
                null,
                InterpolationTypes.Linear,
                TimeInterpolation.NotSet);
            Interpolations.Add(interpolationAction);

            interpolationAction = new OperatorInterpolationAction();
            interpolationAction.type = OperatorInterpolationActionType.ModifyKeyframe;
            interpolationAction.ParameterID = EffectGuidParameterIDs.MaskParameterID_SizeXID;
            interpolationAction.key = new Keyframe(
                new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, this._sizeX * 100), new MTime((double)this._position))
                {
                    ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE,
                },
                null,
                InterpolationTypes.Linear,
                TimeInterpolation.NotSet);
            Interpolations.Add(interpolationAction);

            interpolationAction = new OperatorInterpolationAction();
            interpolationAction.type = OperatorInterpolationActionType.ModifyKeyframe;
            interpolationAction.ParameterID = EffectGuidParameterIDs.MaskParameterID_SizeYID;
            interpolationAction.key = new Keyframe(
                new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, this._sizeY * 100), new MTime((double)this._position))
                {
                    ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE,
                },
                null,
                InterpolationTypes.Linear,
                TimeInterpolation.NotSet);
            Interpolations.Add(interpolationAction);

            interpolationAction = new OperatorInterpolationAction();
            interpolationAction.type = OperatorInterpolationActionType.ModifyKeyframe;
            interpolationAction.ParameterID = EffectGuidParameterIDs.MaskParameterID_RotateID;
            interpolationAction.key = new Keyframe(
                new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, -this._rotate), new MTime((double)this._position))
                {
                    ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE,
                },
                null,
                InterpolationTypes.Linear,
                TimeInterpolation.NotSet);
            Interpolations.Add(interpolationAction);

            interpolationAction = new OperatorInterpolationAction();
            interpolationAction.type = OperatorInterpolationActionType.ModifyKeyframe;
            interpolationAction.ParameterID = EffectGuidParameterIDs.MaskParameterID_FeatherID;
            interpolationAction.key = new Keyframe(
                new ParameterPoint(new TypedParameterValue<int>(ParameterType.Integer, Convert.ToInt32(this._feather)), new MTime((double)this._position))
                {
                    ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE,
                },
                null,
                InterpolationTypes.Linear,
                TimeInterpolation.NotSet);
            Interpolations.Add(interpolationAction);

            interpolationAction = new OperatorInterpolationAction();
            interpolationAction.type = OperatorInterpolationActionType.ModifyKeyframe;
            interpolationAction.ParameterID = EffectGuidParameterIDs.MaskParameterID_PathID;
            // The only binary parameter; its layout is the one ArrayToPath parses when reading
            // back.
            interpolationAction.key = new Keyframe(
                new ParameterPoint(new TypedParameterValue<byte[]>(ParameterType.Binary, PathToArray()), new MTime((double)this._position))
                {
                    ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE,
                },
                null,
                InterpolationTypes.Linear,
                TimeInterpolation.NotSet);
            Interpolations.Add(interpolationAction);

            interpolationAction = new OperatorInterpolationAction();
            interpolationAction.type = OperatorInterpolationActionType.ModifyKeyframe;
            interpolationAction.ParameterID = EffectGuidParameterIDs.MaskParameterID_CompleteID;
            // The completion flag is stored as 0 or 1; GetParameterFromIOP turns it back into a
            // bool with Convert.ToBoolean.
            interpolationAction.key = new Keyframe(
                new ParameterPoint(new TypedParameterValue<int>(ParameterType.Integer, Convert.ToInt32(this.IsCompleteGraph)), new MTime((double)this._position))
                {
                    ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE,
                },
                null,
                InterpolationTypes.Linear,
                TimeInterpolation.NotSet
                );
            Interpolations.Add(interpolationAction);

            interpolationAction = new OperatorInterpolationAction();
            interpolationAction.type = OperatorInterpolationActionType.ModifyKeyframe;
            interpolationAction.ParameterID = OperatorIDs.MaskGraphCommonID_IsDisplayEffect;
            interpolationAction.key = new Keyframe(
                new ParameterPoint(new TypedParameterValue<int>(ParameterType.Integer, Convert.ToInt32(this.IsDisplayEffect)), new MTime((double)this._position))
                {
                    ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE,
                },
                null,
                InterpolationTypes.Linear,
                TimeInterpolation.NotSet);
            Interpolations.Add(interpolationAction);

            // The helper returns the modified operator, which replaces _iop so later reads use the
            // updated values.
            this._iop = operatorPropertyHelper.ModifyOperator(this.IOP, Interpolations.ToArray(), MTime.Zero, true);
        }

        /// <summary>
        /// Inverse of AsynToProperty: stored percentages are divided by 100 and Y position and
        /// rotation are negated, so a stored Y of -25 becomes 0.25 and a missing size of 100
        /// becomes 1.
        /// </summary>
        protected override void GetParameterFromIOP()
        {
            this._positionX = this.GetValue<double>(EffectGuidParameterIDs.MaskParameterID_PositionXID, 0.0, null) / 100;
            this._positionY = -this.GetValue<double>(EffectGuidParameterIDs.MaskParameterID_PositionYID, 0.0, null) / 100;
            this._sizeX = this.GetValue<double>(EffectGuidParameterIDs.MaskParameterID_SizeXID, 100.0, null) / 100;
            this._sizeY = this.GetValue<double>(EffectGuidParameterIDs.MaskParameterID_SizeYID, 100.0, null) / 100;
            this._rotate = -this.GetValue<double>(EffectGuidParameterIDs.MaskParameterID_RotateID, 0.0, null);
            this._feather = this.GetValue<int>(EffectGuidParameterIDs.MaskParameterID_FeatherID, 0, null);
            this.IsCompleteGraph = Convert.ToBoolean(this.GetValue<int>(EffectGuidParameterIDs.MaskParameterID_CompleteID, 0, null));
            this.IsDisplayEffect = this.GetValue<bool>(OperatorIDs.MaskGraphCommonID_IsDisplayEffect, true, null);
            byte[] path = this.GetValue<byte[]>(EffectGuidParameterIDs.MaskParameterID_PathID, null, null);
            // Rebuilds the boundary rings from the stored path bytes.
            this.ArrayToPath(path);
            // When a native eraser session is open, it is reseeded with a mask rendered from the
            // values just read, so the native state matches the operator values.
            if (this._handle != 0)
            {
                Size previewSize = this.GetPreviewContentSize();
                int nCol = (int)previewSize.Width;
                int nRow = (int)previewSize.Height;
                GraphCalculate_MaskTools_SetFreehandMask(this._handle, nRow, nCol, this.GenerateMask(false));
            }
        }

        /// <summary>
        /// Ignored without a native instance. The point is converted back before sending, and the
        /// brush radius is sent per axis as a fraction of the preview size: r 10 on a 1000 by 500
        /// preview gives 0.01 and 0.02. mouseState is passed through unchanged.
        /// </summary>
        public void AddEraserPoint(Point point, double r, int mouseState)
        {
            if (this._handle == 0)
            {
                return;
            }

            point = ConvertPointBack(point);

            Size previewSize = GetPreviewContentSize();
            GraphCalculate_MaskTools_MaskFreehand_AddPoint(this._handle, mouseState, (float)point.X, (float)point.Y, (float)(r / previewSize.Width), (float)(r / previewSize.Height));
        }

        /// <summary>
        /// Order matters: contours are first pulled from the native instance into the boundary
        /// rings, then AsynToProperty serializes those rings; in the other order the operator would
        /// receive the previous path.
        /// </summary>
        public void RefreshGraph()
        {
            this.CalBoundaryList();
            this.AsynToProperty();
        }

        /// <summary>
        /// Does nothing if an instance already exists, so repeated calls create only one. The new
        /// instance is seeded with a one-byte-per-pixel mask of the current rings at preview
        /// resolution, with rows taken from the height and columns from the width.
        /// </summary>
        public void CreateHandle()
        {
            if (this._handle == 0)
            {
                this._handle = GraphCalculate_MaskTools_MaskFreehand_Create();
                Size previewSize = this.GetPreviewContentSize();
                int nCol = (int)previewSize.Width;
                int nRow = (int)previewSize.Height;
                GraphCalculate_MaskTools_SetFreehandMask(this._handle, nRow, nCol, this.GenerateMask(false));
            }
        }

        /// <summary>
        /// Resets _handle to zero after releasing it, so a second call does nothing and
        /// CreateHandle can start a new session.
        /// </summary>
        public void DestoryHandle()
        {
            if (this._handle != 0)
            {
                GraphCalculate_MaskTools_MaskFreehand_Destory(this._handle);
                this._handle = 0;
            }
        }

        /// <summary>
        /// 计算边界点列表
        /// </summary>
        private void CalBoundaryList()
        {
            // Without a native instance the rings stay as they are.
            if (this._handle != 0)
            {
                // The first call only reports the byte size; if that stays at zero or below, the
                // rings are left unchanged. The same coordinate offset is passed to both calls.
                int[] nOutSize = new int[1] { -1 };
                double deltaX = 0;
                double deltaY = 0;
                this.GetCoordinateOffset(ref deltaX, ref deltaY);
                GraphCalculate_MaskTools_MaskFreehand_GetContours(this._handle, null, nOutSize, deltaX, deltaY);
                if (nOutSize[0] <= 0)
                {
                    return;
                }

                byte[] outData = new byte[nOutSize[0]];
                GraphCalculate_MaskTools_MaskFreehand_GetContours(this._handle, outData, nOutSize, deltaX, deltaY);
                // The returned bytes start with a width and height header, which
                // ContoursArrayToActualPath skips.
                this.ContoursArrayToActualPath(outData);
            }
        }

        public override void Draw(DrawingContext drawingContext)
        {
            this.DrawFreehand(drawingContext);
        }

        /// <summary>
        /// Draws nothing when the parent is not a MaskDrawingCanvas or the effect is hidden, and
        /// draws outlines only while the graph is not complete. Rings are stroked with a 1-pixel
        /// dashed pen in the canvas's feather-border brush as segments between consecutive points,
        /// so a ring with a single point yields no segment.
        /// </summary>
        private void DrawFreehand(DrawingContext drawingContext)
        {
            MaskDrawingCanvas par = this.ParentDrawingCanvas as MaskDrawingCanvas;
            if (par == null || !this.IsDisplayEffect)
            {
                return;
            }
            Pen pen = new Pen(par.FeatherAreaBorderBrush, 1);
            pen.DashStyle = DashStyles.Dash;
            if (!this.IsCompleteGraph)
            {
                for (int i = 0; i < this._actualBoundaryPointList.Count; i++)
                {
                    for (int j = 0; j < this._actualBoundaryPointList[i].Count; j++)
                    {
                        if (j + 1 < this._actualBoundaryPointList[i].Count)
                        {
                            drawingContext.DrawLine(pen, this._actualBoundaryPointList[i][j], this._actualBoundaryPointList[i][j + 1]);
                        }
                    }
                    if (i + 1 < this._actualBoundaryPointList.Count && this._actualBoundaryPointList[i].Count > 0)
                    {
                        drawingContext.DrawLine(pen, this._actualBoundaryPointList[i][0], this._actualBoundaryPointList[i][this._actualBoundaryPointList[i].Count - 1]);
                    }
                }

                // The in-progress smoothed stroke is drawn last as an open polyline, so it appears
                // above the rings.
                for (int k = 0; k < this._actualFreehandPointList.Count; k++)
                {
                    if (k + 1 < this._actualFreehandPointList.Count)
                    {
                        drawingContext.DrawLine(pen, this._actualFreehandPointList[k], this._actualFreehandPointList[k + 1]);
                    }
                }
            }
        }

        /// <summary>
        /// Corner handles get a resize cursor whose angle adds the corner's base angle to the
        /// negated rotation: with _rotate 30, the top-right handle gives -30 + 135 = 105. The
        /// rotate handle gets a cursor resource, numbers above 5 get the arrow, and any other
        /// number keeps base angle 0, giving just the negated rotation.
        /// </summary>
        public override Cursor GetHandleCursor(int handleNumber)
        {
            GraphHandleNumber hn = (GraphHandleNumber)handleNumber;
            double decRotate = 0;
            switch (hn)
            {
                case GraphHandleNumber.Graph_TopLeft:
                    decRotate = 45;
                    break;
                case GraphHandleNumber.Graph_TopRight:
                    decRotate = 135;
                    break;
                case GraphHandleNumber.Graph_BottomRight:
                    decRotate = 45;
                    break;
                case GraphHandleNumber.Graph_BottomLeft:
                    decRotate = 135;
                    break;
                case GraphHandleNumber.Graph_Rotate:
                    return (Application.Current.FindResource("TitlePlayerRotateCursor") as CursorHelper).Cursor;
                default:
                    break;
            }
            if (handleNumber > 5)
            {
                return System.Windows.Input.Cursors.Arrow;
            }

            return SequenceHelper.GetResizeCursor(-_rotate + decRotate);
        }

        /// <summary>
        /// Handles are tested before the body, from number 1 upward, so where handle rectangles
        /// overlap the lowest number wins. A point inside the shape but outside every handle means
        /// move, and anything else means none.
        /// </summary>
        public override BraverenDrawHitResultStruct MakeHitTest(Point point)
        {
            BraverenDrawHitResultStruct drawResult = new BraverenDrawHitResultStruct();

            for (int i = 1; i <= this.HandleCount; i++)
            {
                Rect handleRect = this.GetHandleRectangle(i);

                if (handleRect.Contains(point))
                {
                    drawResult.Result = HitResult.Handle;
                    drawResult.HitHandleNumber = i;
                    return drawResult;
                }
            }

            if (this.Contains(point))
            {
                drawResult.Result = HitResult.Move;
                return drawResult;
            }

            return new BraverenDrawHitResultStruct { Result = HitResult.None };
        }

        public override void OnDrawCanvasSizeChanged(SizeChangedInfo sizeInfo)
        {
        }

        /// <summary>
        /// 鼠标移动时增加点
        /// </summary>
        /// <param name="isClose">是否闭合图形</param>
        public bool AddPoint(Point point, bool isClose = false)
        {
            // Each call appends the raw point and smooths the whole stroke again from its start,
            // so the work grows with stroke length. The smoothing level comes from the preview
            // model and is cast to int.
            this._freehandPointList.Add(point);
            byte[] inPointList = this.FreehandPointListToArray();
            // The first pass with a null output buffer only reports the number of smoothed points;
            // at zero or below the method returns false, and the raw point stays appended.
            int[] outLen = new int[1] { -1 };
            GraphCalculate_MaskTools_GenerateFreehandSmoothPath(inPointList, this._freehandPointList.Count, (int)this._maskPreviewView.MaskModel.FreehandSmoothing, null, outLen, isClose);
            if (outLen[0] <= 0)
            {
                return false;
            }

            // Each smoothed point is two four-byte floats, so 50 points need 400 bytes.
            int singleLen = 2;
            byte[] outPointList = new byte[outLen[0] * singleLen * 4];
            bool ret = GraphCalculate_MaskTools_GenerateFreehandSmoothPath(inPointList, this._freehandPointList.Count, (int)this._maskPreviewView.MaskModel.FreehandSmoothing, outPointList, outLen, isClose);
            this.ArrayToActualFreehandPointList(outPointList);
            // An open stroke only redraws. A closed one is merged into the boundary rings as one
            // extra ring, and both stroke lists are then cleared so the next stroke starts empty.
            if (!isClose)
            {
                this.RefreshDrawing();
            }
            else
            {
                List<List<Point>> pointList = new List<List<Point>>();
                pointList.Add(this._actualFreehandPointList);
                this.MergeMaskByContours(pointList);
                this._freehandPointList.Clear();
                this._actualFreehandPointList.Clear();
            }

            // Returns the result of the second smoothing call; the smoothed list has already been
            // replaced whatever that result is.
            return ret;
        }

        /// <summary>
        /// 合并两个图形
        /// </summary>
        /// <param name="pointsList">需要合并的路径</param>
        public void MergeMaskByContours(List<List<Point>> pointsList)
        {
            // An empty list or a zero-sized preview leaves the rings unchanged.
            if (pointsList.Count == 0)
            {
                return;
            }

            Size previewSize = this.GetPreviewContentSize();
            int nCol = (int)previewSize.Width;
            int nRow = (int)previewSize.Height;
            if (nCol == 0 || nRow == 0)
            {
                return;
            }

            double deltaX = 0;
            double deltaY = 0;
            this.GetCoordinateOffset(ref deltaX, ref deltaY);
            // The new paths and the existing rings are both serialized with the width, height and
            // count header the native contour routines read.
            byte[] inArray = this.ModifyPathToArray(pointsList);
            byte[] outContours = this.ModifyPathToArray(this._actualBoundaryPointList);

            // One byte per pixel. The existing rings are drawn in first and the new paths second,
            // both into this same buffer, so the contours traced afterwards come from a single
            // mask holding both.
            byte[] bytesMask = new byte[nCol * nRow];
            int[] pLength = new int[1];
            GraphCalculate_GetMaskByContours(bytesMask, nRow, nCol, outContours, deltaX, deltaY);
            GraphCalculate_GetMaskByContours(bytesMask, nRow, nCol, inArray, deltaX, deltaY);
            // Size query with a null buffer, then the real read; at a size of zero or below the
            // existing rings are kept.
            GraphCalculate_MaskTools_ModifyContours(nRow, nCol, bytesMask, null, pLength, deltaX, deltaY);

            if (pLength[0] <= 0)
            {
                return;
            }

            outContours = new byte[pLength[0]];
            GraphCalculate_MaskTools_ModifyContours(nRow, nCol, bytesMask, outContours, pLength, deltaX, deltaY);
            // Replaces all rings with the traced result.
            this.ContoursArrayToActualPath(outContours);
        }

        /// <summary>
        /// With isReset the existing rings are cleared first, so only the given rings are traced
        /// back; otherwise they are merged into the rings already present.
        /// </summary>
        public void AddToBoundaryPointList(List<List<Point>> pointList, bool isReset)
        {
            if (isReset)
            {
                this._actualBoundaryPointList.Clear();
            }

            // 合并
            this.MergeMaskByContours(pointList);
        }

        /// <summary>
        /// Finishes a freehand edit by moving the rings into a multi-polygon graph. This instance's
        /// native session is released first whatever is selected, and nothing else happens unless
        /// the selected graph is a freehand graph.
        /// </summary>
        public void DrawEnd()
        {
            int curIndex = -1;
            MaskGraphMultiPolygon curMaskPolygon = this.MaskCanvas.GetCurEditGraph(ref curIndex) as MaskGraphMultiPolygon;
            GraphBase curGraph = this.MaskCanvas.GetSelectGraph();
            MaskGraphFreehand curMaskFreehand = curGraph as MaskGraphFreehand;
            this.DestoryHandle();
            if (curMaskFreehand != null)
            {
                // While a multi-polygon is being edited, the freehand graph is removed and the
                // polygon at the recorded index is selected again. Each ring then replaces the
                // polygon's content, with the flags marking the first call (i == 0) and the last
                // one, and the polygon's own handle is released afterwards.
                if (curMaskPolygon != null && curIndex != -1)
                {
                    this.MaskCanvas.RemoveGraphics(curMaskFreehand);
                    this.MaskCanvas.SelectGraph(curIndex);
                    for (int i = 0; i < curMaskFreehand.ActualBoundaryPointList.Count; i++)
                    {
                        curMaskPolygon.ReplaceGraphics(curMaskFreehand.ActualBoundaryPointList[i], i == (curMaskFreehand.ActualBoundaryPointList.Count - 1), i == 0);
                    }

                    curMaskPolygon.DestoryGraphHandle();
                }
                else
                {
                    // Otherwise a new multi-polygon operator is fetched and registered, tagged as
                    // coming from a freehand shape, and filled with the rings. It takes the
                    // freehand graph's place and is selected at the last graph index.
                    IOperatorPropertyHelper operatorPropertyHelper = PublicInterface.Get<IOperatorPropertyHelper>();
                    IOperatorProperty iopBase = operatorPropertyHelper.GetOperatorByID(MaskShapeGuid.MaskShapeOperatorID_MultiPolygon);
                    iopBase = this.MaskCanvas.AsyncSubPropName(iopBase, true);
                    MaskGraphMultiPolygon pMaskGraphPolygon = new MaskGraphMultiPolygon(this.MaskCanvas, iopBase, this.MaskCanvas.EffectPosition, this.MaskCanvas.EffectDuraiont, true);
                    pMaskGraphPolygon.OrignalGraphType = (int)MultiPolygonGraphType.Freehand;
                    pMaskGraphPolygon.AddGraphics(curMaskFreehand.ActualBoundaryPointList);
                    this.MaskCanvas.RemoveGraphics(curMaskFreehand);
                    this.MaskCanvas.AddGraph(pMaskGraphPolygon);
                    this.MaskCanvas.SelectGraph(this.MaskCanvas.GraphCount - 1);
                    // 手动设置更新mask坐标的标志位
                    this.MaskCanvas.SetUpdateCurGroupPositionIsExpended();
                }
            }
        }

        /// <summary>
        /// Packs raw stroke points as consecutive float X and float Y values, 8 bytes per point, in
        /// the byte order BitConverter uses; doubles are narrowed to float.
        /// </summary>
        private byte[] FreehandPointListToArray()
        {
            List<byte> outPointList = new List<byte>();
            for (int i = 0; i < this._freehandPointList.Count; i++)
            {
                outPointList.AddRange(BitConverter.GetBytes((float)this._freehandPointList[i].X));
                outPointList.AddRange(BitConverter.GetBytes((float)this._freehandPointList[i].Y));
            }

            return outPointList.ToArray();
        }

        /// <summary>
        /// A null array leaves the current smoothed stroke untouched; otherwise the list is rebuilt
        /// from 8-byte pairs, so 24 bytes yield 3 points.
        /// </summary>
        private void ArrayToActualFreehandPointList(byte[] arr)
        {
            if (arr == null)
            {
                return;
            }

            this._actualFreehandPointList.Clear();
            for (int i = 0; i < arr.Length; i += 2 * 4)
            {
                if (arr.Length <= i + 4)
                {
                    break;
                }

                this._actualFreehandPointList.Add(new Point((double)BitConverter.ToSingle(arr, i), (double)BitConverter.ToSingle(arr, i + 4)));
            }
        }

        /// <summary>
        /// Layout read by the native contour routines: int width, int height, int ring count, then
        /// for each ring an int point count followed by float X, Y pairs. One ring of 3 points
        /// takes 12 + 4 + 24 = 40 bytes.
        /// </summary>
        private byte[] ModifyPathToArray(List<List<Point>> list)
        {
            List<byte> pathList = new List<byte>();

            // 区域个数
            int listCount = list.Count;
            Size previewSize = this.GetPreviewContentSize();
            pathList.AddRange(BitConverter.GetBytes((int)previewSize.Width));
            pathList.AddRange(BitConverter.GetBytes((int)previewSize.Height));
            pathList.AddRange(BitConverter.GetBytes(listCount));
            for (int i = 0; i < list.Count; i++)
            {
                // 区域内总点数
                pathList.AddRange(BitConverter.GetBytes(list[i].Count));
                for (int j = 0; j < list[i].Count; j++)
                {
                    pathList.AddRange(BitConverter.GetBytes((float)list[i][j].X));
                    pathList.AddRange(BitConverter.GetBytes((float)list[i][j].Y));
                }
            }

            return pathList.ToArray();
        }

        /// <summary>
        /// Parses the layout written by ModifyPathToArray and returned by the native contour calls:
        /// starting at offset 8 skips width and height, then the ring count and each ring are read.
        /// The rings are cleared first and the array is read without length checks, so it must hold
        /// the complete layout.
        /// </summary>
        private void ContoursArrayToActualPath(byte[] arr)
        {
            this._actualBoundaryPointList.Clear();
            int index = 8;
            int boundaryCount = BitConverter.ToInt32(arr, index);
            index += 4;
            for (int i = 0; i < boundaryCount; i++)
            {
                int cnt = BitConverter.ToInt32(arr, index);
                index += 4;
                List<Point> temp = new List<Point>();
                for (int j = 0; j < cnt; j++)
                {
                    temp.Add(new Point(BitConverter.ToSingle(arr, index), BitConverter.ToSingle(arr, index + 4)));
                    index += 8;
                }

                this._actualBoundaryPointList.Add(temp);
            }
        }

        /// <summary>
        /// Parses the stored path parameter: repeated blocks of an int point count followed by
        /// float pairs, with no header, as written by PathToArray. _actualFreehandPointList serves
        /// as the scratch list for each ring and is copied into a new list, so after parsing it
        /// still holds the last ring.
        /// </summary>
        private void ArrayToPath(byte[] arr)
        {
            this._actualBoundaryPointList.Clear();
            int index = 0;
            while (index < arr.Length)
            {
                // Stops once four or fewer bytes remain, so such a trailing fragment is ignored.
                if (arr.Length <= index + 4)
                {
                    break;
                }

                // 一个区域总点数
                int cnt = BitConverter.ToInt32(arr, index);
                index += 4;
                this._actualFreehandPointList.Clear();
                for (int j = 0; j < cnt; j++, index += 2 * 4)
                {
                    if (arr.Length <= index + 4)
                    {
                        break;
                    }

                    this._actualFreehandPointList.Add(new Point(BitConverter.ToSingle(arr, index), BitConverter.ToSingle(arr, index + 4)));
                }

                List<Point> list = new List<Point>(this._actualFreehandPointList);
                this._actualBoundaryPointList.Add(list);
            }
        }

        /// <summary>
        /// Writes the stored path format that ArrayToPath parses: for each ring an int count and
        /// float X, Y pairs, with no preview-size header. An empty ring list gives an empty array.
        /// </summary>
        private byte[] PathToArray()
        {
            List<byte> pathList = new List<byte>();
            for (int i = 0; i < this._actualBoundaryPointList.Count; i++)
            {
                // 区域内总点数
                pathList.AddRange(BitConverter.GetBytes(this._actualBoundaryPointList[i].Count));
                for (int j = 0; j < this._actualBoundaryPointList[i].Count; j++)
                {
                    pathList.AddRange(BitConverter.GetBytes((float)this._actualBoundaryPointList[i][j].X));
                    pathList.AddRange(BitConverter.GetBytes((float)this._actualBoundaryPointList[i][j].Y));
                }
            }

            return pathList.ToArray();
        }

        /// <summary>
        /// 路径点需要截取整数，防止字节数组越界
        /// </summary>
        private double GetPathPointTruncateDouble(double v)
        {
            // Rounds to the nearest whole number with halves going down: 3.6 becomes 4 and 3.5
            // becomes 3. Only a positive remainder above 0.5 rounds up, so negative values move
            // toward zero and -2.7 becomes -2.
            double temp = Math.Truncate(v);
            if (v - temp > 0.5)
            {
                temp++;
            }

            return temp;
        }

        /// <summary>
        /// Renders the rings to a mask at preview resolution and returns null when either dimension
        /// is zero. bFill selects four bytes per pixel instead of one, so a 640 by 360 preview
        /// gives 921600 or 230400 bytes.
        /// </summary>
        public byte[] GenerateMask(bool bFill)
        {
            Size previewSize = this.GetPreviewContentSize();
            int nCol = (int)previewSize.Width;
            int nRow = (int)previewSize.Height;
            if (nCol == 0 || nRow == 0)
            {
                return null;
            }

            List<byte> pathList = new List<byte>();
            // 参数部分
            pathList.AddRange(BitConverter.GetBytes((float)(this._positionX * 100)));
            pathList.AddRange(BitConverter.GetBytes((float)(-this._positionY * 100)));
            pathList.AddRange(BitConverter.GetBytes((float)(this._sizeX * 100)));
            pathList.AddRange(BitConverter.GetBytes((float)(this._sizeY * 100)));
            pathList.AddRange(BitConverter.GetBytes(0));
            pathList.AddRange(BitConverter.GetBytes((int)this._feather));
            pathList.AddRange(BitConverter.GetBytes(nCol));
            pathList.AddRange(BitConverter.GetBytes(nRow));
            double x = 0, y = 0;
            this.GetSelectedGroupPosXY(ref x, ref y);
            pathList.AddRange(BitConverter.GetBytes((float)(x * 100)));
            pathList.AddRange(BitConverter.GetBytes((float)(y * 100)));

            // 路径部分
            pathList.AddRange(BitConverter.GetBytes(this._actualBoundaryPointList.Count));
            for (int i = 0; i < this._actualBoundaryPointList.Count; i++)
            {
                // 区域内总点数
                pathList.AddRange(BitConverter.GetBytes(this._actualBoundaryPointList[i].Count));
                for (int j = 0; j < this._actualBoundaryPointList[i].Count; j++)
                {
                    // Each point is mapped from canvas to preview-content pixels, rounded by
                    // GetPathPointTruncateDouble, and converted to percent coordinates relative to
                    // the shape's position and size before being packed as floats.
                    Point p = this.ConvertCanvasToPreviewContent(false, this._actualBoundaryPointList[i][j]);
                    Point curTemp = new Point(this.GetPathPointTruncateDouble(p.X), this.GetPathPointTruncateDouble(p.Y));
                    curTemp = GraphicsHelper.ConvertToPercentPoint(curTemp, this._positionX, this._positionY, this._sizeX, this._sizeY, previewSize.Width, previewSize.Height);
                    pathList.AddRange(BitConverter.GetBytes((float)curTemp.X));
                    pathList.AddRange(BitConverter.GetBytes((float)curTemp.Y));
                }
            }

            // mask部分
            pathList.AddRange(BitConverter.GetBytes(0));

            byte[] bytesMask = null;
            if (bFill)
            {
                bytesMask = new byte[nCol * nRow * 4];
            }
            else
            {
                bytesMask = new byte[nCol * nRow];
            }

            // The buffer is returned whatever the native call reports.
            GraphCalculate_MaskTools_GenerateMaskByActualPoint(nRow, nCol, pathList.ToArray(), bytesMask, bFill);
            return bytesMask;
        }

        /// <summary>
        /// Returns null while the effect is hidden or the preview is scrubbing. With a native
        /// session the mask is read from it, so eraser strokes show before they are written back;
        /// without one it is rendered from the stored rings.
        /// </summary>
        public BitmapSource GetFreehandImage()
        {
            if (!this.IsDisplayEffect || this.MaskCanvas.PreviewView.MaskModel.IsScrubbing)
            {
                return null;
            }

            Size previewSize = this.GetPreviewContentSize();
            int nCol = (int)previewSize.Width;
            int nRow = (int)previewSize.Height;
            byte[] bytesMask = null;
            if (this._handle != 0)
            {
                bytesMask = new byte[nCol * nRow];
                GraphCalculate_MaskTools_MaskFreehand_GetMask(this._handle, nRow, nCol, bytesMask);
            }
            else
            {
                bytesMask = this.GenerateMask(false);
            }

            if (bytesMask == null)
            {
                return null;
            }

            // The mask becomes a BGRA image of the same size at 4 bytes per pixel, so the stride
            // is nCol * 4: 640 columns give 2560 bytes per row.
            byte[] imageData = new byte[nCol * nRow * 4];
            GraphCalculate_MaskTools_CreatePreviewImageFromMask(nRow, nCol, bytesMask, nRow, nCol, imageData, true);

            int dataStride;
            dataStride = nCol * 4;
            // 96 DPI makes one image pixel equal one device-independent unit in WPF.
            BitmapSource maskImage = BitmapSource.Create(
                nCol,
                nRow,
                96,
                96,
                PixelFormats.Bgra32,
                null,
                imageData,
                dataStride
                );
            return maskImage;
        }
    }
}
