/*
 * Edits a mask made of closed polygons on a drawing canvas and keeps it in step with an operator's
 * keyframed parameters. Canvas points sit in _actualPointList, split into rings by
 * _graphPointCntList, with an unrotated bounding box in _rectPointList; rotation is applied only
 * when drawing, hit testing and dragging. Most edits change the points, then run GetRectPoint,
 * CalcPosAndSize, AsynToProperty and RefreshDrawing in that order, so the stored position and size
 * follow the new box before they are written. Erasing, inverting and freehand modifying rebuild
 * contours from a pixel mask through the native GraphCalculate functions. With segmentation
 * tracking enabled and finished, the shape comes instead from per-frame face contours kept in
 * GUID-keyed static sources.
 */
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands;
using Braveren.TaltaNia.Commands.Sequence;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Handle numbers follow one scheme throughout: 0 moves the whole shape, 1 to 5 are the frame
    /// and rotation trackers drawn by InternelDrawTracker, and every number from 6 up addresses a
    /// point, handle n being _actualPointList[n - 6].
    /// </summary>
    internal class MaskGraphMultiPolygon : MaskGraphBase
    {
        /// <summary>
        /// Position and size are fractions of the preview content size, position measured from the
        /// canvas centre; the operator stores them multiplied by 100, with _positionY and _rotate
        /// carrying the opposite sign of the stored values.
        /// </summary>
        private double _positionX;
        private double _positionY;
        /// <summary>
        /// A size of 1.0 means the full preview width or height, which is also the default read
        /// when the parameter is absent.
        /// </summary>
        private double _sizeX = 1.0;
        private double _sizeY = 1.0;
        private double _rotate;
        private double _feather;
        /// <summary>
        /// Snapshot filled by GetOriMask and copied back by ModifyDiscard, so a modify session can
        /// be abandoned and the earlier values written again.
        /// </summary>
        private double _backuppositionX;
        private double _backuppositionY;
        private double _backupsizeX = 1.0;
        private double _backupsizeY = 1.0;
        private double _backuprotate;
        private double _backupfeather;
        /// <summary>
        /// Smallest box edge is 1% of the preview dimension but never under 2 units; a 1920 wide
        /// preview gives 19.2, a 150 wide preview gives 1.5, which is raised to 2. GetRectPoint and
        /// MoveHandleTo both apply this floor.
        /// </summary>
        private const double _minRectangleSize = 2;
        private const double _minRectangleSizeRatio = 0.01;

        /// <summary>
        /// Point count of each ring. Rings are stored back to back in _actualPointList and
        /// _pathPointList, and the serializers and the drawing code walk them by running offsets,
        /// so the counts must add up to the list length.
        /// </summary>
        private List<int> _graphPointCntList = new List<int>();
        /// <summary>
        /// Points in the normalized form written to the path parameter; GetPathPoint fills it from
        /// _actualPointList and GetActualPoint turns it back into canvas points.
        /// </summary>
        private List<Point> _pathPointList = new List<Point>();
        private List<Point> _actualPointList = new List<Point>();
        /// <summary>
        /// Strokes added during a modify batch. Their ring counts are the last entries of
        /// _graphPointCntList, which is how ModifyPathToArray finds them.
        /// </summary>
        private List<Point> _modifyPointList = new List<Point>();
        /// <summary>
        /// Unrotated bounding box in canvas coordinates, ordered top-left, top-right, bottom-right,
        /// bottom-left whenever it holds four points.
        /// </summary>
        private List<Point> _rectPointList = new List<Point>();
        private List<List<Point>> _eraserPointList = new List<List<Point>>();

        /// <summary>
        /// Ring count saved when a modify batch starts; zero means no batch is open.
        /// </summary>
        private int _lastGraphCnt = 0;
        private int _graphCnt = 0;


        /// <summary>
        /// Contour bytes in the width, height, ring-count layout that ArrayToActualPath reads and
        /// the native mask functions take.
        /// </summary>
        private byte[] _boundaryArray;
        /// <summary>
        /// Path bytes that a discard writes back, and the baseline MaskEqual compares the current
        /// path against.
        /// </summary>
        private byte[] _discardArray;
        /// <summary>
        /// Native smart-selection instance, 0 when none exists. ResetMask creates it at preview
        /// size; a canvas resize or DestoryGraphHandle destroys it and sets it back to 0.
        /// </summary>
        private long _graphHandle = 0;
        private bool _isDocumentCallBack = false;
        /// <summary>
        /// Pixel buffer the native feather renderer fills; it is resized to the preview size before
        /// rendering.
        /// </summary>
        private BufferSample _pFeatherData = new BufferSample();
        /// <summary>
        /// Set by UpdateGraph so that GetFeatherImage rebuilds the native mask after a finished
        /// eraser stroke.
        /// </summary>
        private bool _needResetMask = false;
        /// <summary>
        /// Eraser flags: the first records that the eraser changed the path, the second that the
        /// current stroke has ended; together they gate the deferred mask reset in GetFeatherImage.
        /// </summary>
        private bool _isChangePathByEraser = false;
        private bool _isCurEraseCompleted = false;

        /// <summary>
        /// One-element array, so the native contour calls can report back the number of bytes they
        /// need.
        /// </summary>
        private int[] _outDataLength = new int[1];
        private bool _backupisCompleteGraph = false;
        private bool _backupisDrawRectOnPoint = false;
        private bool _backupisDisplayEffect = true;
        private double _width_ratio = 1;
        private double _height_ratio = 1;
        /// <summary>
        /// Graph type compared against 0 to 4 in the handle and keyframe logic; 1000 is the default
        /// read when the parameter is missing.
        /// </summary>
        private int _backuporignalGraphType = 1000;
        private int _orignalGraphType = 1000;
        /// <summary>
        /// Segmentation flags kept as ints; every face-contour branch runs only when both equal 1.
        /// </summary>
        private int _IsSegmentationTrackEnable = 0;
        private int _IsSegmentationFinished = 0;
        private MontionFaceInfo _faceInfo = new MontionFaceInfo();
        /// <summary>
        /// Per-frame contours loaded from the static source named by _Guid; _Modify_faces holds
        /// edited frames published under _Modify_Guid and merged over _faces when the faces are
        /// refreshed.
        /// </summary>
        private List<MontionFaceInfo> _faces = new List<MontionFaceInfo>();
        private Guid _Guid = Guid.Empty;
        private List<MontionFaceInfo> _Modify_faces = new List<MontionFaceInfo>();
        private Guid _Modify_Guid = Guid.Empty;
        /// <summary>
        /// Modify-source GUID captured by GetOriMask, so that MaskEqual can tell whether the modify
        /// source changed since then.
        /// </summary>
        private Guid _Discard_Modify_Guid = Guid.Empty;
        
        protected IOperatorProperty _image_property_iop;
        /// <summary>
        /// Image offset added to the mask position whenever face contours are rasterized, and
        /// written out as keyframes in percent.
        /// </summary>
        private double _image_positionX;
        private double _image_positionY;
        private double _image_positionZ;
        /// <summary>
        /// Point handle under the mouse, or 0; the setter folds values 1 to 5 to 0 so only points
        /// get a hover highlight.
        /// </summary>
        private int _hoverHandleNumber = 0;
        /// <summary>
        /// Shared by all instances and loaded once from the component's pack resources when the
        /// type is first used.
        /// </summary>
        protected static Cursor _curMoveHandle = new Cursor(Application.GetResourceStream(new Uri("pack://application:,,,/X_MovieEditorComponents;component/MaskEditor/Shape/DrawingCanvas/MultiPolygonMoveHandle.cur", UriKind.Absolute)).Stream);

        /// <summary>
        /// One-shot flag that lets GetFeatherImage render a single time while replace mode is on;
        /// GetFeatherImage clears it.
        /// </summary>
        private bool _isNeedRefreshGraph = false;



        /// <summary>
        /// Native functions from GraphCalculate.dll. Contour getters are called twice in this
        /// class: first with a null buffer and the length slot set to -1 to learn the size, then
        /// with a buffer of that size.
        /// </summary>
        [DllImport("GraphCalculate.dll")]
        public static extern bool GraphCalculate_SmartSelection_AddRelativePoint(
            long instacne, double x, double y, int mouseState, bool bSmartEdge,
            int nTolerance = -1, int nBrushRadius = -1, int nPaintType = -1);
        [DllImport("GraphCalculate.dll")]
        public static extern bool GraphCalculate_MaskTools_SurroundFeather(
            int nRows, int nCols, int graphMode,
            Byte[] pData, Byte[] pFeatherData, bool isFilled, int nImageRows, int nImageCols, Byte[] pInImageData);

        [DllImport("GraphCalculate.dll")]
        public static extern void GraphCalculate_SmartSelection_Destroy(long instance);
        [DllImport("GraphCalculate.dll")]
        public static extern void GraphCalculate_GetMaskByContours(
            Byte[] pMask, int nRows, int nCols, Byte[] pContours,
            double deltaX = 0, double deltaY = 0);
        [DllImport("GraphCalculate.dll")]
        public static extern void GraphCalculate_SmartSelection_ResetMask(long instance, byte[] pMask, int nRows, int nCols);
        [DllImport("GraphCalculate.dll")]
        public static extern long GraphCalculate_SmartSelection_Create(
            double nCanvasHeight, double nCanvasWidth, int nType,
            int nTolerance, int nBrushRadius, bool bSmartEdge, Byte[] oriIMG = null,
            int nRows = 0, int nCols = 0, bool bAntiAlias = true, int nAntiAliasType = 1);
        [DllImport("GraphCalculate.dll")]
        public static extern bool GraphCalculate_SmartSelection_AddPoint(
            long instacne, double x, double y, double deltaX, double deltaY, int mouseState, bool bSmartEdge,
            int nTolerance = -1, int nBrushRadius = -1, int nPaintType = -1);
        [DllImport("GraphCalculate.dll")]
        public static extern bool GraphCalculate_SmartSelection_GetContours(
            long instance,
            Byte[] pContours, int[] outSize, double deltaX = 0, double deltaY = 0, bool isFaceInfoContours = false,
            double actual_height_ratio = 1, double actual_width_ratio = 1, double sizeX_ratio = 1, double sizeY_ratio = 1,
            double positionX = 0, double positionY = 0);
        [DllImport("GraphCalculate.dll")]
        public static extern double GraphCalculate_SmartSelection_GetDownSamplingRatio(long instance);
        [DllImport("GraphCalculate.dll")]
        public static extern bool GraphCalculate_MaskTools_ModifyContours(int nRows, int nCols, Byte[] pInData, Byte[] outContours, int[] nOutSize, double deltaX = 0, double deltaY = 0);
        [DllImport("GraphCalculate.dll")]
        public static extern void GraphCalculate_SmartSelection_Invert(long instance);
        [DllImport("GraphCalculate.dll")]
        public static extern bool GraphCalculate_GetMaskByFaceInfoContours(
            byte[] pMask, int nRows, int nCols, byte[] pContours,
            double actual_height_ratio = 1, double actual_width_ratio = 1, double sizeX_ratio = 1, double sizeY_ratio = 1,
            double positionX = 0, double positionY = 0);
        [DllImport("GraphCalculate.dll")]
        public static extern bool GraphCalculate_GetFaceInfoContours(
            byte[] pMask, int nRows, int nCols, ref int length, byte[] pContours = null,
            double actual_height_ratio = 1, double actual_width_ratio = 1, double sizeX_ratio = 1, double sizeY_ratio = 1,
            double positionX = 0, double positionY = 0);

        /// <summary>
        /// Sizes the feather buffer before anything can render, attaches the operator with the
        /// given duration, and unless told otherwise writes the initial state, with no rings yet,
        /// as keyframes at the given position.
        /// </summary>
        public MaskGraphMultiPolygon(DrawingCanvasBase parent, IOperatorProperty iop, MTime position, MTime duration, bool syncToProperty = true)
            : base(parent)
        {
            Size previewSize = GetPreviewContentSize();
            _pFeatherData.ResizeBuf(previewSize.Width, previewSize.Height);

            _iop = iop;
            _iop.Duration = duration;

            _position = position;
            _effectDuration = duration;

            if (syncToProperty)
            {
                AsynToProperty();
            }
        }

        public List<Point> ActualPointList      //测试用
        {
            get { return _actualPointList; }
        }

        /// <summary>
        /// True when the path parameter is keyframed; point removal, and the way points are
        /// inserted, depend on it.
        /// </summary>
        private bool IsPointListEnableKeyframe
        {
            get
            {
                var path = IOP.GetParameter(EffectGuidParameterIDs.MaskParameterID_PathID);
                return path.KeyframesEnabled;
            }
        }

        /// <summary>
        /// The setter does nothing when the value is unchanged; it raises no notification and
        /// writes nothing to the operator.
        /// </summary>
        public int OrignalGraphType
        {
            get
            {
                return _orignalGraphType;
            }
            set
            {
                if (_orignalGraphType != value)
                {
                    _orignalGraphType = value;
                }
            }
        }

        /// <summary>
        /// A point may be removed only while the path is not keyframed and more than three points
        /// remain, so the polygon never drops below three points; handle n maps to point n - 6, so
        /// handle 6 is the first point.
        /// </summary>
        public bool CanRemoveHandle(int HandleNumber)
        {
            if (IsPointListEnableKeyframe == false)
            {
                if (_actualPointList.Count > 3)
                {
                    int index = HandleNumber - 6;
                    if (index < _actualPointList.Count && index >= 0)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Applies the same checks as CanRemoveHandle; when they fail nothing changes and nothing
        /// is written.
        /// </summary>
        public void RemoveHandle(int HandleNumber)
        {
            if (IsPointListEnableKeyframe == false)
            {
                if (_actualPointList.Count > 3)
                {
                    int index = HandleNumber - 6;
                    if (index < _actualPointList.Count && index >= 0)
                    {
                        _actualPointList.RemoveAt(index);
                    }

                    // Each ring count becomes the total point count, so with a single ring the
                    // count stays equal to the list length.
                    for (var i = 0; i < _graphCnt; i++)
                    {
                        _graphPointCntList[i] = _actualPointList.Count;
                    }

                    // Stored path points are recomputed from the edited canvas points first, so
                    // the box, position, size and keyframes that follow all use the new shape.
                    GetPathPoint();
                    GetRectPoint();
                    CalcPosAndSize();

                    AsynToProperty();
                    RefreshDrawing();
                }
            }
        }

        /// <summary>
        /// Splits the edge leaving point curIndex at the given fraction; with a keyframed path
        /// every path keyframe gets the new point as well.
        /// </summary>
        public void InsertPoint(double proportion, int curIndex)
        {
            if (IsPointListEnableKeyframe == false)
            {
                InsertPoint_ApplyToSelf(proportion, curIndex);
            }
            else
            {
                InsertPoint_ApplyToKeyframe(proportion, curIndex);
            }
        }

        /// <summary>
        /// The new point lies proportion of the way from point curIndex to the next one and is
        /// inserted at curIndex + 1; proportion 0.5 between (0,0) and (10,4) gives (5,2).
        /// </summary>
        public void InsertPoint_ApplyToSelf(double proportion, int curIndex)
        {
            double newPointX;
            double newPointY;

            // The last point's edge wraps to point 0, closing the polygon.
            if (curIndex == _actualPointList.Count - 1)
            {
                newPointX = _actualPointList[curIndex].X + proportion * (_actualPointList[0].X - _actualPointList[curIndex].X);
                newPointY = _actualPointList[curIndex].Y + proportion * (_actualPointList[0].Y - _actualPointList[curIndex].Y);
            }
            else
            {
                newPointX = _actualPointList[curIndex].X + proportion * (_actualPointList[curIndex + 1].X - _actualPointList[curIndex].X);
                newPointY = _actualPointList[curIndex].Y + proportion * (_actualPointList[curIndex + 1].Y - _actualPointList[curIndex].Y);
            }

            Point newPoint = new Point(newPointX, newPointY);
            _actualPointList.Insert(curIndex + 1, newPoint);

            for (var i = 0; i < _graphCnt; i++)
            {
                _graphPointCntList[i] = _actualPointList.Count;
            }

            GetPathPoint();
            GetRectPoint();

            AsynToProperty();
            RefreshDrawing();
        }

        /// <summary>
        /// Rebuilds every path keyframe with the extra point, and applies the change to the live
        /// shape exactly once: at the first keyframe at or after _position, or after the loop if no
        /// such keyframe exists.
        /// </summary>
        public void InsertPoint_ApplyToKeyframe(double proportion, int curIndex)
        {
            IParameter path = IOP.GetParameter(EffectGuidParameterIDs.MaskParameterID_PathID);
            IParameter sizeX = IOP.GetParameter(EffectGuidParameterIDs.MaskParameterID_SizeXID);
            IParameter sizeY = IOP.GetParameter(EffectGuidParameterIDs.MaskParameterID_SizeYID);
            IParameter positionX = IOP.GetParameter(EffectGuidParameterIDs.MaskParameterID_PositionXID);
            IParameter positionY = IOP.GetParameter(EffectGuidParameterIDs.MaskParameterID_PositionYID);

            List<OperatorInterpolationAction> actionList = new List<OperatorInterpolationAction>();
            bool KeyframeBiggerThanCurPosition = false;
            for (var i = 0; i < path.Keyframes.Count; i++)
            {
                // A keyframe at the current position is not rebuilt here, because
                // InsertPoint_ApplyToSelf writes that keyframe itself through AsynToProperty.
                if (path.Keyframes[i].key.Time == _position)
                {
                    InsertPoint_ApplyToSelf(proportion, curIndex);
                    KeyframeBiggerThanCurPosition = true;
                    continue;
                }
                else if (path.Keyframes[i].key.Time > _position && KeyframeBiggerThanCurPosition == false)
                {
                    InsertPoint_ApplyToSelf(proportion, curIndex);
                    KeyframeBiggerThanCurPosition = true;
                }
                // The same index i is read from the position and size parameters, so they must
                // have keyframes in the same order as the path.
                var pathValue = (path.Keyframes[i].key.Value as TypedParameterValue<byte[]>).Value;
                double mask_posX = (positionX.Keyframes[i].key.Value as TypedParameterValue<double>).Value / 100.0;
                // Y is negated and every value divided by 100, matching GetParameterFromIOP.
                double mask_posY = -(positionY.Keyframes[i].key.Value as TypedParameterValue<double>).Value / 100.0;
                double mask_sizeX = (sizeX.Keyframes[i].key.Value as TypedParameterValue<double>).Value / 100.0;
                double mask_sizeY = (sizeY.Keyframes[i].key.Value as TypedParameterValue<double>).Value / 100.0;
                List<Point> pathPointList = new List<Point>();
                List<int> graphPointCntList = new List<int>();
                List<Point> tempActualList = new List<Point>();
                List<Point> newActualList = new List<Point>();
                // Stored path bytes begin with a 24-byte header, two ints and four floats as
                // written by PathToArray, so the ring count sits at offset 24.
                int offset = 24;
                int graphCnt = 0;
                graphCnt = BitConverter.ToInt32(pathValue, offset);
                offset += 4;
                for (var j = 0; j < graphCnt; j++)
                {
                    int cnt = BitConverter.ToInt32(pathValue, offset);
                    offset += 4;
                    // Recorded one higher than stored, to hold the point inserted below.
                    graphPointCntList.Add(cnt + 1);
                    for (var k = 0; k < cnt; k++)
                    {
                        pathPointList.Add(new Point(BitConverter.ToSingle(pathValue, offset), BitConverter.ToSingle(pathValue, offset + 4)));
                        offset += 8;
                    }
                }
                Size previewSize = GetPreviewContentSize();
                // Points go to canvas coordinates using this keyframe's own position and size, so
                // the insertion happens in the same space as on the live shape.
                for (var j = 0; j < pathPointList.Count; j++)
                {
                    var actualPoint = GraphicsHelper.ConvertToAxisPoint(pathPointList[j], mask_posX, mask_posY, mask_sizeX, mask_sizeY, previewSize.Width, previewSize.Height);
                    actualPoint = ConvertCanvasToPreviewContent(true, actualPoint);
                    tempActualList.Add(actualPoint);
                }

                if (curIndex == tempActualList.Count - 1)
                {
                    double newPointX = tempActualList[curIndex].X + proportion * (tempActualList[0].X - tempActualList[curIndex].X);
                    double newPointY = tempActualList[curIndex].Y + proportion * (tempActualList[0].Y - tempActualList[curIndex].Y);
                    tempActualList.Insert(curIndex + 1, new Point(newPointX, newPointY));
                }
                else
                {
                    double newPointX = tempActualList[curIndex].X + proportion * (tempActualList[curIndex + 1].X - tempActualList[curIndex].X);
                    double newPointY = tempActualList[curIndex].Y + proportion * (tempActualList[curIndex + 1].Y - tempActualList[curIndex].Y);
                    tempActualList.Insert(curIndex + 1, new Point(newPointX, newPointY));
                }

                // Converted back to the normalized form with the same keyframe values, so the
                // other points keep their stored positions.
                for (var j = 0; j < tempActualList.Count; j++)
                {
                    var canvasPoint = ConvertCanvasToPreviewContent(false, tempActualList[j]);
                    var pathPoint = GraphicsHelper.ConvertToPercentPoint(canvasPoint, mask_posX, mask_posY, mask_sizeX, mask_sizeY, previewSize.Width, previewSize.Height);
                    newActualList.Add(pathPoint);
                }

                // Bounding box of the points, used only to fill the rectangle fields of the
                // header.
                double left = tempActualList[0].X, top = tempActualList[0].Y, right = tempActualList[0].X, bottom = tempActualList[0].Y;
                for (var j = 1; j < tempActualList.Count; j++)
                {
                    if (tempActualList[j].X < left)
                        left = tempActualList[j].X;
                    if (tempActualList[j].X > right)
                        right = tempActualList[j].X;
                    if (tempActualList[j].Y < top)
                        top = tempActualList[j].Y;
                    if (tempActualList[j].Y > bottom)
                        bottom = tempActualList[j].Y;
                }
                Point tl = new Point(left, top);
                Point tr = new Point(right, top);
                Point br = new Point(right, bottom);
                Point bl = new Point(left, bottom);
                tempActualList.Clear();
                tempActualList.Add(tl);
                tempActualList.Add(tr);
                tempActualList.Add(br);
                tempActualList.Add(bl);

                List<byte> pathByteList = new List<byte>();
                pathByteList.AddRange(BitConverter.GetBytes((int)previewSize.Width));
                pathByteList.AddRange(BitConverter.GetBytes((int)previewSize.Height));
                Point rectPosition = new Point(0, 1);
                Point rectSize = new Point(1, 1);
                // Always true here since the list was just refilled with four corners; the
                // rectangle is stored as fractions of the canvas size.
                if (tempActualList.Count == 4)
                {
                    rectPosition = new Point(tempActualList[0].X / MaskCanvas.ActualWidth, tempActualList[0].Y / MaskCanvas.ActualHeight);
                    rectSize = new Point((tempActualList[2].X - tempActualList[0].X) / MaskCanvas.ActualWidth, (tempActualList[2].Y - tempActualList[0].Y) / MaskCanvas.ActualHeight);
                }
                pathByteList.AddRange(BitConverter.GetBytes((float)rectPosition.X));
                pathByteList.AddRange(BitConverter.GetBytes((float)rectPosition.Y));
                pathByteList.AddRange(BitConverter.GetBytes((float)rectSize.X));
                pathByteList.AddRange(BitConverter.GetBytes((float)rectSize.Y));
                // The ring count read from the keyframe is written back unchanged; the per-ring
                // counts come from graphPointCntList.
                pathByteList.AddRange(BitConverter.GetBytes(graphCnt));
                offset = 0;
                for (var j = 0; j < graphPointCntList.Count; j++)
                {
                    pathByteList.AddRange(BitConverter.GetBytes(graphPointCntList[j]));
                    int newOffset = offset + graphPointCntList[j];
                    for (var k = offset; k < newOffset; k++)
                    {
                        pathByteList.AddRange(BitConverter.GetBytes((float)newActualList[k].X));
                        pathByteList.AddRange(BitConverter.GetBytes((float)newActualList[k].Y));
                    }
                    offset = newOffset;
                }

                // Each rebuilt path replaces the keyframe at its own time with linear
                // interpolation.
                OperatorInterpolationAction action = new OperatorInterpolationAction();
                action.type = OperatorInterpolationActionType.AddKeyframe;
                action.ParameterID = EffectGuidParameterIDs.MaskParameterID_PathID;
                action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<byte[]>(ParameterType.ByteArray, pathByteList.ToArray()), path.Keyframes[i].key.Time)
                { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_ABSOLUTE }, null, InterpolationTypes.Linear);

                actionList.Add(action);
            }

            // No keyframe at or after the current position was found, so the live shape still gets
            // the point here.
            if (KeyframeBiggerThanCurPosition == false)
            {
                InsertPoint_ApplyToSelf(proportion, curIndex);
            }

            // All rebuilt keyframes go to the operator in one ModifyOperator call after the loop.
            var propertyHelper = PublicInterface.Get<IOperatorPropertyHelper>();
            _iop = propertyHelper.ModifyOperator(IOP, actionList.ToArray(), MTime.Zero);
            RefreshDrawing();
        }

        /// <summary>
        /// Writes the full state with a polygon path and no discard-array keyframe.
        /// </summary>
        public override void AsynToProperty()
        {
            AsynToProperty(false, true, true);
        }

        /// <summary>
        /// Writes every mask parameter as a keyframe in one ModifyOperator call. The flags decide
        /// what the path parameter holds: the stored discard array, the 16 bytes of a GUID naming
        /// face data, or the serialized polygon from PathToArray.
        /// </summary>
        public void AsynToProperty(bool discard = false, bool NeedRefreshFaces = true, bool NeedRefreshModifyFaces = true , bool isReplaceFaces = false, bool isSetDiscardArray = false)
        {
            ResDebug.wPrintf(DebugUser.Af.MaskEditor.Message, "MultiPolygon AsynToProperty begin\r\n");


            var propertyHelper = PublicInterface.Get<IOperatorPropertyHelper>();

            List<OperatorInterpolationAction> actionList = new List<OperatorInterpolationAction>();

            // Path, position, size and image-position keyframes are constant only when the path is
            // keyframed and the type is 3 or 4, otherwise linear; rotation, feather and the flag
            // parameters are always linear.
            InterpolationTypes keyFrameType = InterpolationTypes.Constant;
            if (IsPointListEnableKeyframe)
            {
                if (OrignalGraphType == 3 || OrignalGraphType == 4)
                {
                    keyFrameType = InterpolationTypes.Constant;
                }
                else
                {
                    keyFrameType = InterpolationTypes.Linear;
                }
            }
            else
            {
                keyFrameType = InterpolationTypes.Linear;
            }

            OperatorInterpolationAction action = new OperatorInterpolationAction();
            action.type = OperatorInterpolationActionType.AddKeyframe;
            action.ParameterID = EffectGuidParameterIDs.MaskParameterID_PositionXID;
            // Values are stored as percent: _positionX 0.25 becomes 25. Y is negated here and
            // negated again when read, so the value round-trips.
            action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, _positionX * 100.0), _position) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_ABSOLUTE }, null, keyFrameType);
            actionList.Add(action);

            action = new OperatorInterpolationAction();
            action.type = OperatorInterpolationActionType.AddKeyframe;
            action.ParameterID = EffectGuidParameterIDs.MaskParameterID_PositionYID;
            action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, -_positionY * 100.0), _position) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_ABSOLUTE }, null, keyFrameType);
            actionList.Add(action);

            action = new OperatorInterpolationAction();
            action.type = OperatorInterpolationActionType.AddKeyframe;
            action.ParameterID = EffectGuidParameterIDs.MaskParameterID_SizeXID;
            action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, _sizeX* 100.0), _position) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_ABSOLUTE }, null, keyFrameType);
            actionList.Add(action);

            action = new OperatorInterpolationAction();
            action.type = OperatorInterpolationActionType.AddKeyframe;
            action.ParameterID = EffectGuidParameterIDs.MaskParameterID_SizeYID;
            action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, _sizeY * 100.0), _position) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_ABSOLUTE }, null, keyFrameType);
            actionList.Add(action);

            action = new OperatorInterpolationAction();
            action.type = OperatorInterpolationActionType.AddKeyframe;
            action.ParameterID = EffectGuidParameterIDs.MaskParameterID_RotateID;
            // Rotation is stored with the opposite sign, matching the negation in
            // GetParameterFromIOP.
            action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, -_rotate), _position) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_ABSOLUTE }, null, InterpolationTypes.Linear);
            actionList.Add(action);

            action = new OperatorInterpolationAction();
            action.type = OperatorInterpolationActionType.AddKeyframe;
            action.ParameterID = EffectGuidParameterIDs.MaskParameterID_FeatherID;
            // Feather is stored as an int; Convert.ToInt32 rounds halves to even, so 2.5 is stored
            // as 2.
            action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<int>(ParameterType.Integer, Convert.ToInt32(_feather)), _position) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_ABSOLUTE }, null, InterpolationTypes.Linear);
            actionList.Add(action);

            action = new OperatorInterpolationAction();
            action.type = OperatorInterpolationActionType.AddKeyframe;
            action.ParameterID = EffectGuidParameterIDs.MaskParameterID_PathID;
            byte[] guidBytes = null;
            // Discard: the modify source is cleared and removed, the path gets the bytes last
            // stored in the discard-array parameter, and the edited faces are dropped.
            if (discard)
            {
                DeleteModifyPath(actionList, keyFrameType);
                _discardArray = GetValue<byte[]>(OperatorIDs.MaskParameterID_DiscardArrayID);
                action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<byte[]>(ParameterType.ByteArray, _discardArray), _position) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_ABSOLUTE }, null, keyFrameType);
                _Modify_faces.Clear();
            }
            else if (_IsSegmentationTrackEnable == 1 && _IsSegmentationFinished == 1 && !isReplaceFaces)
            {
                // Edited frames are merged into the base faces and published as a new static
                // source under a new GUID, after the old source and the modify source are deleted;
                // the path keyframe then holds only the GUID bytes, placed at time 0.
                if (NeedRefreshFaces)
                {
                    DeleteModifyPath(actionList, keyFrameType);
                    MaskCanvas.PreviewView.MaskModel.DeleteStaticSource(_Guid);
                    _Guid = Guid.NewGuid();
                    guidBytes = _Guid.ToByteArray();
                    action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<byte[]>(ParameterType.ByteArray, guidBytes), 0) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_ABSOLUTE }, null, keyFrameType);
                    MaskCanvas.PreviewView.MaskModel.SetStaticSource(_Guid, GraphFaceHelper.ConvertMontionFaceInfosToArray(GraphFaceHelper.MergeMontionFaceInfos(_faces, _Modify_faces),MaskCanvas.PreviewView.MaskModel.FrameLength));
                    _Modify_faces.Clear();
                }
                else
                {
                    // Otherwise the base faces stay as they are; only the modify source is
                    // republished if requested, and the path keeps the current GUID.
                    if (NeedRefreshModifyFaces == true)
                    {
                        UpdataModifyPath(actionList, keyFrameType);
                    }

                    guidBytes = _Guid.ToByteArray();
                    action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<byte[]>(ParameterType.ByteArray, guidBytes), 0) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_ABSOLUTE }, null, keyFrameType);
                }
            }
            else
            {
                // Polygon mode, or replace mode with faces: the path is the serialized polygon at
                // the current position.
                guidBytes = PathToArray();
                action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<byte[]>(ParameterType.ByteArray, guidBytes), _position) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_ABSOLUTE }, null, keyFrameType);
            }

            // The bytes just chosen for the path are kept as the discard baseline and written
            // below as the discard-array keyframe.
            if (isSetDiscardArray)
            {
                _discardArray = guidBytes;
            }

            actionList.Add(action);

            action = new OperatorInterpolationAction();
            action.type = OperatorInterpolationActionType.AddKeyframe;
            action.ParameterID = EffectGuidParameterIDs.MaskParameterID_HoleID;
            // The hole parameter always gets the four zero bytes from HoleToArray.
            action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<byte[]>(ParameterType.ByteArray, HoleToArray()), _position) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_ABSOLUTE }, null, InterpolationTypes.Linear);
            actionList.Add(action);

            action = new OperatorInterpolationAction();
            action.type = OperatorInterpolationActionType.AddKeyframe;
            action.ParameterID = EffectGuidParameterIDs.MaskParameterID_CompleteID;
            // Boolean flags are stored as integers 0 or 1.
            action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<int>(ParameterType.Integer, Convert.ToInt32(IsCompleteGraph)), _position) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_ABSOLUTE }, null, InterpolationTypes.Linear);
            actionList.Add(action);

            action = new OperatorInterpolationAction();
            action.type = OperatorInterpolationActionType.AddKeyframe;
            action.ParameterID = OperatorIDs.MaskGraphCommonID_IsDrawRectOnPoint;
            action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<int>(ParameterType.Integer, Convert.ToInt32(IsDrawRectOnPoint)), _position) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_ABSOLUTE }, null, InterpolationTypes.Linear);
            actionList.Add(action);

            action = new OperatorInterpolationAction();
            action.type = OperatorInterpolationActionType.AddKeyframe;
            action.ParameterID = OperatorIDs.MaskGraphCommonID_IsDisplayEffect;
            action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<int>(ParameterType.Integer, Convert.ToInt32(IsDisplayEffect)), _position) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_ABSOLUTE }, null, InterpolationTypes.Linear);
            actionList.Add(action);

            action = new OperatorInterpolationAction();
            action.type = OperatorInterpolationActionType.AddKeyframe;
            action.ParameterID = OperatorIDs.MaskGraphCommonID_GraphType;
            action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<int>(ParameterType.Integer, Convert.ToInt32(OrignalGraphType)), _position) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_ABSOLUTE }, null, InterpolationTypes.Linear);
            actionList.Add(action);

            action = new OperatorInterpolationAction();
            action.type = OperatorInterpolationActionType.AddKeyframe;
            action.ParameterID = OperatorIDs.MaskGraphCommonID_IsInReplaceMode;
            action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<int>(ParameterType.Integer, Convert.ToInt32(IsInReplaceMode)), _position) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_ABSOLUTE }, null, InterpolationTypes.Linear);
            actionList.Add(action);

            action = new OperatorInterpolationAction();
            action.type = OperatorInterpolationActionType.AddKeyframe;
            action.ParameterID = OperatorIDs.MaskGraphCommonID_IsInModifyMode;
            action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<int>(ParameterType.Integer, Convert.ToInt32(IsInModifyMode)), _position) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_ABSOLUTE }, null, InterpolationTypes.Linear);
            actionList.Add(action);

            action = new OperatorInterpolationAction();
            action.type = OperatorInterpolationActionType.AddKeyframe;
            action.ParameterID = OperatorIDs.MaskGraphCommonID_IsInAutoAdvanceMode;
            action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<int>(ParameterType.Integer, Convert.ToInt32(IsInAutoAdvanceMode)), _position) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_ABSOLUTE }, null, InterpolationTypes.Linear);
            actionList.Add(action);

            action = new OperatorInterpolationAction();
            action.type = OperatorInterpolationActionType.AddKeyframe;
            action.ParameterID = EffectGuidParameterIDs.MaskParameterID_ImageProperty_PsitionXID;
            action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, _image_positionX * 100.0), _position) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_ABSOLUTE }, null, keyFrameType);
            actionList.Add(action);

            action = new OperatorInterpolationAction();
            action.type = OperatorInterpolationActionType.AddKeyframe;
            action.ParameterID = EffectGuidParameterIDs.MaskParameterID_ImageProperty_PsitionYID;
            action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, -_image_positionY * 100.0), _position) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_ABSOLUTE }, null, keyFrameType);
            actionList.Add(action);

            action = new OperatorInterpolationAction();
            action.type = OperatorInterpolationActionType.AddKeyframe;
            action.ParameterID = EffectGuidParameterIDs.MaskParameterID_ImageProperty_PsitionZID;
            action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, _image_positionZ * 100.0), _position) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_ABSOLUTE }, null, keyFrameType);
            actionList.Add(action);

            // The discard-array keyframe is added only on request, so ordinary edits keep the
            // baseline a later discard returns to.
            if (isSetDiscardArray)
            {
                action = new OperatorInterpolationAction();
                action.type = OperatorInterpolationActionType.AddKeyframe;
                action.ParameterID = OperatorIDs.MaskParameterID_DiscardArrayID;
                action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<byte[]>(ParameterType.ByteArray, _discardArray), _position) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_ABSOLUTE }, null, keyFrameType);
                actionList.Add(action);
            }

            // The returned operator replaces _iop, so later reads through IOP see the new values.
            _iop = propertyHelper.ModifyOperator(IOP, actionList.ToArray(), MTime.Zero, true);

            ResDebug.wPrintf(DebugUser.Af.MaskEditor.Message, "MultiPolygon AsynToProperty end\r\n");
        }

        public override void Draw(DrawingContext drawingContext)
        {
            DrawMultiPolygon(drawingContext);
        }

        /// <summary>
        /// The native instance was created for the old preview size, so it is destroyed after the
        /// update; the next ResetMask creates one at the new size.
        /// </summary>
        public override void OnDrawCanvasSizeChanged(SizeChangedInfo sizeInfo)
        {
            UpdateGraph();

            if (_graphHandle != 0)
            {
                GraphCalculate_SmartSelection_Destroy(_graphHandle);
                _graphHandle = 0;
            }
        }

        /// <summary>
        /// Rebuilds canvas points from the stored path for the current preview size, and flags the
        /// native mask for a rebuild after the next finished eraser stroke.
        /// </summary>
        public override void UpdateGraph()
        {
            Size previewSize = GetPreviewContentSize();
            _pFeatherData.ResizeBuf(previewSize.Width, previewSize.Height);
            _needResetMask = true;

            GetActualPoint();
            GetRectPoint();

            RefreshDrawing();
        }

        /// <summary>
        /// Feeds one eraser point to the native instance, reads back the resulting contours and
        /// makes them the shape. In face mode the result is stored as this frame's edited face;
        /// otherwise it replaces the polygon rings and is written straight to the path.
        /// </summary>
        public void AddEraserPoint(Point point, int mouseState, bool NeedRefreshFaces = true)
        {
            _isChangePathByEraser = true;
            double deltaX = 0, deltaY = 0;
            GetCoordinateOffset(ref deltaX, ref deltaY);

            // The native mask is rebuilt from the current shape before every point, so each erase
            // works on the latest path.
            ResetMask();

            // Mouse state 2 marks the stroke as ended; GetFeatherImage uses that to decide whether
            // a pending mask reset applies.
            if (mouseState == 2)
            {
                _isCurEraseCompleted = true;
            }
            // Stop if the native create call returned no instance.
            if (_graphHandle == 0)
            {
                return;
            }

            GetRelativePoint(ref point);
            // The brush radius passed is half the model's eraser radius, truncated to an int.
            GraphCalculate_SmartSelection_AddRelativePoint(
                _graphHandle, point.X, point.Y, mouseState, false,
                0, (int)(MaskCanvas.PreviewView.MaskModel.EraserRadius / 2), 2);

            if (_IsSegmentationTrackEnable == 1 && _IsSegmentationFinished == 1)
            {
                bool IsGetFormModify = true;
                // Edits go into the modify list for this frame; a new entry is timed at the
                // playhead minus RecIn, aligned to the frame length, and is added to the list only
                // after contours are obtained.
                _faceInfo = GraphFaceHelper.GetCurrentFaceInfo(_Modify_faces, Position);
                if (_faceInfo == null)
                {
                    IsGetFormModify = false;
                    _faceInfo = new MontionFaceInfo();
                    var pos = new MTime(MaskCanvas.PreviewView.MaskModel.Position - MaskCanvas.PreviewView.MaskModel.RecIn);
                    MTime time = pos.Align(MaskCanvas.PreviewView.MaskModel.FrameLength);
                    _faceInfo.Time = time;
                }

                // Size query: with a null buffer and the slot set to -1, the call only reports how
                // many bytes it needs.
                _outDataLength[0] = -1;
                GraphCalculate_SmartSelection_GetContours(
                    _graphHandle, null, _outDataLength, deltaX, deltaY, true, _height_ratio, _width_ratio, _sizeX, _sizeY,
                    (_positionX + _image_positionX), (_positionY + _image_positionY));
                // No contour data: nothing changes and nothing is written.
                if (_outDataLength[0] <= 0)
                {
                    return;
                }
                var array = new byte[_outDataLength[0]];

                GraphCalculate_SmartSelection_GetContours(
                    _graphHandle, array, _outDataLength, deltaX, deltaY, true);

                _faceInfo.ContoursPoints = GraphFaceHelper.ConvertArrayToContours(array);
                if (!IsGetFormModify)
                {
                    _Modify_faces.Add(_faceInfo);
                }
              
                // The edited face contours become the displayed canvas points and rings.
                FaceInfosToActualPath(_faceInfo);
                GetRectPoint();

                // Faces are not merged here; the modify source is republished only when
                // NeedRefreshFaces is true.
                AsynToProperty(false, false, NeedRefreshFaces);
                RefreshDrawing();
            }
            else
            {
                // Polygon mode uses the same two-pass read.
                _outDataLength[0] = -1;
                GraphCalculate_SmartSelection_GetContours(
                    _graphHandle, null, _outDataLength, deltaX, deltaY);
                if (_outDataLength[0] <= 0)
                {
                    return;
                }
                _boundaryArray = new byte[_outDataLength[0]];

                GraphCalculate_SmartSelection_GetContours(
                    _graphHandle, _boundaryArray, _outDataLength, deltaX, deltaY);

                // ArrayToActualPath scales the native coordinates by the instance's down-sampling
                // ratio, so it must run while the instance still exists.
                ArrayToActualPath(_boundaryArray);
                GetRectPoint();

                AsynToProperty();
                RefreshDrawing();
            }


        }

        /// <summary>
        /// Rebuilds the native mask from the shape restored by undo or redo, so the next erase
        /// starts from it.
        /// </summary>
        public void UndoRedoReset()
        {
            ResetMask();
        }

        /// <summary>
        /// Creates the native instance at preview size if needed, rasterizes either the current
        /// face contours or the polygon rings into a rows × cols byte mask, and hands that mask to
        /// the instance.
        /// </summary>
        private void ResetMask()
        {
            Size previewSize = GetPreviewContentSize();

            double deltaX = 0, deltaY = 0;
            int paintType = 24;
            int nCols = (int)previewSize.Width;
            int nRows = (int)previewSize.Height;
            // One byte per preview pixel; a 1920 × 1080 preview gives 2,073,600 bytes.
            var oriMask = new byte[nRows * nCols];


            GetCoordinateOffset(ref deltaX, ref deltaY);

            if (_graphHandle == 0)
            {
                _graphHandle = GraphCalculate_SmartSelection_Create(
                    previewSize.Height, previewSize.Width, paintType, 0,
                    (int)MaskCanvas.PreviewView.MaskModel.EraserRadius,
                    false);
            }

            if (_IsSegmentationTrackEnable == 1 && _IsSegmentationFinished == 1)
            {
                _faceInfo = GraphFaceHelper.GetCurrentFaceInfo(_faces, _Modify_faces, Position);
                // No face for this position: the instance keeps whatever mask it already had.
                if (null == _faceInfo)
                {
                    return;
                }

                var array = GraphFaceHelper.ConvertMontionFaceInfoToContoursArray(_faceInfo);
                GraphCalculate_GetMaskByFaceInfoContours(oriMask, nRows, nCols, array,_height_ratio, _width_ratio, _sizeX, _sizeY, (_positionX + _image_positionX), (_positionY + _image_positionY));
            }
            else
            {
                // Polygon mode rasterizes the canvas points, refreshing _boundaryArray as a side
                // effect.
                _boundaryArray = PathToBoundaryArray();
                GraphCalculate_GetMaskByContours(oriMask, nRows, nCols,
                                             _boundaryArray, deltaX, deltaY);
            }

            GraphCalculate_SmartSelection_ResetMask(
                _graphHandle, oriMask, nRows, nCols);
        }

        /// <summary>
        /// A second call does nothing, because the handle is set back to 0.
        /// </summary>
        public void DestoryGraphHandle()
        {
            if (_graphHandle != 0)
            {
                GraphCalculate_SmartSelection_Destroy(_graphHandle);
                _graphHandle = 0;
            }
        }

        /// <summary>
        /// Loads every mask parameter into the fields, converting stored percent values back to
        /// fractions, then rebuilds points and box either from face contours or from the stored
        /// path bytes.
        /// </summary>
        protected override void GetParameterFromIOP()
        {
            // isDocumentCallBack表示工程重新加载时需要重置mask，不然会导致ResetMask过程中访问算法内存非法
            _isDocumentCallBack = true;

            // Percent to fraction; Y position and rotation flip sign, undoing AsynToProperty.
            _positionX = GetValue(EffectGuidParameterIDs.MaskParameterID_PositionXID, 0.0) / 100.0;
            _positionY = -GetValue(EffectGuidParameterIDs.MaskParameterID_PositionYID, 0.0) / 100.0;
            _sizeX = GetValue(EffectGuidParameterIDs.MaskParameterID_SizeXID, 100.0) / 100.0;
            _sizeY = GetValue(EffectGuidParameterIDs.MaskParameterID_SizeYID, 100.0) / 100.0;
            _rotate = -GetValue(EffectGuidParameterIDs.MaskParameterID_RotateID, 0.0);
            _feather = GetValue(EffectGuidParameterIDs.MaskParameterID_FeatherID, 0);

            IsCompleteGraph = Convert.ToBoolean(GetValue(EffectGuidParameterIDs.MaskParameterID_CompleteID, 0));
            IsDrawRectOnPoint = Convert.ToBoolean(GetValue(OperatorIDs.MaskGraphCommonID_IsDrawRectOnPoint, 0));
            IsDisplayEffect = Convert.ToBoolean(GetValue(OperatorIDs.MaskGraphCommonID_IsDisplayEffect, 1));
            OrignalGraphType = (int)GetValue(OperatorIDs.MaskGraphCommonID_GraphType, 1000);
            IsInReplaceMode = Convert.ToBoolean(GetValue(OperatorIDs.MaskGraphCommonID_IsInReplaceMode, 0));
            IsInModifyMode = Convert.ToBoolean(GetValue(OperatorIDs.MaskGraphCommonID_IsInModifyMode, 0));
            IsInAutoAdvanceMode = Convert.ToBoolean(GetValue(OperatorIDs.MaskGraphCommonID_IsInAutoAdvanceMode, 0));

            _IsSegmentationTrackEnable = (int)GetValue(EffectGuidParameterIDs.MaskParameterID_IsSegmentationTrackEnableID, 0);
            _IsSegmentationFinished = (int)GetValue(EffectGuidParameterIDs.MaskParameterID_IsTrackFinishedID, 0);

            SetModifyAndReplaceProperty();

            // Ratios compare the preview rectangle to the preview element; a rectangle 800 wide
            // inside an element 1000 wide gives a width ratio of 0.8.
            if (_IsSegmentationTrackEnable == 1 && _IsSegmentationFinished == 1)
            {
                double width = MaskCanvas.PreviewView.PreviewUIElementWidth;
                double height = MaskCanvas.PreviewView.PreviewUIElementHeight;
                double width_New = MaskCanvas._maskPreviewPointList[2].X - MaskCanvas._maskPreviewPointList[0].X;
                double height_New = MaskCanvas._maskPreviewPointList[2].Y - MaskCanvas._maskPreviewPointList[0].Y;

                _width_ratio = width_New / width;
                _height_ratio = height_New / height;

                // Faces reload only when the stored GUID differs from the cached one.
                GetFacesFromParam(ref _faces, ref _Guid, EffectGuidParameterIDs.MaskParameterID_PathID);
                GetFacesFromParam(ref _Modify_faces, ref _Modify_Guid, EffectGuidParameterIDs.MaskParameterID_ModifySourcePath);

                FaceInfosToActualPath(null);
                GetRectPoint();//根据脸部信息计算 _actualPointList和_rectPointList信息
            }
            else
            {
                // Polygon mode: ring counts and normalized points come from the path bytes and are
                // converted to canvas points with the position and size just read.
                byte[] path = GetValue<byte[]>(EffectGuidParameterIDs.MaskParameterID_PathID);
                ArrayToPath(path);

                GetActualPoint();
                GetRectPoint();
            }
        }

        /// <summary>
        /// Even-odd ray test against the rotated points, treating the whole point list as one ring;
        /// a point exactly on a vertex, or exactly where an edge crosses its row, counts as inside.
        /// </summary>
        public override bool Contains(Point point)
        {
            double x = point.X;
            double y = point.Y;
            bool result = false;
            var pointList = GetActualPointAfterRotate();

            // j trails i, so the first edge checked runs from the last point back to the first.
            int j = pointList.Count - 1;
            for (var i = 0; i < pointList.Count; i++)
            {
                double xi = pointList[i].X, yi = pointList[i].Y;
                double xj = pointList[j].X, yj = pointList[j].Y;

                if (xi == x && yi == y || xj == x && yj == y)
                {
                    return true;
                }
                // The edge straddles the horizontal line through the point; the half-open test
                // keeps a vertex shared by two edges from being counted twice.
                if ((yi < y && yj >= y) || (yi >= y && yj < y))
                {
                    // X where the edge meets that line; the straddle test guarantees yj differs
                    // from yi, so there is no division by zero.
                    var rayPoint = xi + (y - yi) *
                            (xj - xi) / (yj - yi);

                    if (rayPoint == x)
                    {
                        return true;
                    }
                    // Crossings to the right of the point toggle the result: for the square
                    // (0,0),(10,0),(10,10),(0,10) and the point (5,5), only the right edge crosses
                    // at x = 10, so the result becomes true.
                    if (rayPoint > x)
                    {
                        result = !result;
                    }
                }

                j = i;
            }
            return result;
        }

        /// <summary>
        /// Four points give 9 handles, with the points on numbers 6 to 9.
        /// </summary>
        public override int HandleCount
        {
            get
            {
                return _actualPointList.Count + 5;        //5 is Rotate Size 4 corner Point
            }
        }

        public override Point GetHandle(int handleNumber)
        {
            // All handle positions are taken from the rotated box, so they match what is drawn.
            var rect = GetRectPointAfterRotate();

            var TL = rect[0];
            var TR = rect[1];
            var BR = rect[2];
            var BL = rect[3];

            GraphHandleNumber handle = (GraphHandleNumber)handleNumber;
            switch (handle)
            {
                case GraphHandleNumber.Graph_TopLeft:
                    return TL;
                case GraphHandleNumber.Graph_TopRight:
                    return TR;
                case GraphHandleNumber.Graph_BottomRight:
                    return BR;
                case GraphHandleNumber.Graph_BottomLeft:
                    return BL;
                case GraphHandleNumber.Graph_Rotate:
                    // HandleL is the midpoint of the TL–BR diagonal, the box centre; the rotate
                    // handle sits 10 units beyond the top-edge midpoint, pointing away from the
                    // centre.
                    Point HandleT = new Point((TL.X + TR.X) / 2, (TL.Y + TR.Y) / 2);
                    Point HandleL = new Point((TL.X + BR.X) / 2, (TL.Y + BR.Y) / 2);
                    Vector IndicatorVector = HandleT - HandleL;
                    IndicatorVector.Normalize();
                    IndicatorVector.X *= 10;
                    IndicatorVector.Y *= 10;
                    return HandleT + IndicatorVector;
                default:
                    // Point handles map to index handleNumber - 6; an index past the list returns
                    // (0,0).
                    return GetActualPointAfterRotate(handleNumber - 6);
            }
        }

        /// <summary>
        /// Handles take priority over the body; a miss is returned only when neither a handle
        /// square nor the polygon contains the point.
        /// </summary>
        public override BraverenDrawHitResultStruct MakeHitTest(Point point)
        {
            BraverenDrawHitResultStruct result = new BraverenDrawHitResultStruct();
            if (IsDrawRectOnPoint == true)
            {
                // Scanning from the highest number down lets point squares win over the frame
                // handles where they overlap.
                for (var i = HandleCount; i >= 1; --i)
                {
                    var rect = GetHandleRectangle(i);
                    if (rect.Contains(point) == true)
                    {
                        // we hit a resize handle
                        result.Result = HitResult.BraverenDraw_HitGraphicHandle;
                        result.HitHandleNumber = i;
                        return result;
                    }
                }
            }
            else
            {
                // For graph types other than 0, 1 and 2, the scan stops before handle 6, so only
                // the frame and rotation handles can be hit.
                int startNumber = 6;
                bool willStop = (OrignalGraphType == 1 ||
                    OrignalGraphType == 2 ||
                                                OrignalGraphType == 0);
                for (var i = 1; i <= HandleCount; ++i)
                {
                    if (willStop == false)
                    {
                        if (i >= startNumber)
                        {
                            break;
                        }
                    }

                    var rect = GetHandleRectangle(i);
                    if (rect.Contains(point) == true)
                    {
                        // we hit a resize handle
                        result.Result = HitResult.BraverenDraw_HitGraphicHandle;
                        result.HitHandleNumber = i;
                        return result;
                    }
                }
            }


            if (this.Contains(point) == true)
            {
                // we hit a graphic
                result.Result = HitResult.BraverenDraw_HitGraphic;
                return result;
            }

            return new BraverenDrawHitResultStruct() { Result = HitResult.BraverenDraw_HitMiss };
        }

        /// <summary>
        /// The arguments are offsets, not a position; both point lists shift together so the box
        /// stays aligned with the points.
        /// </summary>
        public override void Move(double deltaX, double deltaY)
        {
            for (var i = 0; i < _actualPointList.Count; i++)
            {
                _actualPointList[i] = new Point(_actualPointList[i].X + deltaX, _actualPointList[i].Y + deltaY);
            }
            for (var i = 0; i < _rectPointList.Count; i++)
            {
                _rectPointList[i] = new Point(_rectPointList[i].X + deltaX, _rectPointList[i].Y + deltaY);
            }

            CalcPosAndSize();
            AsynToProperty();
            RefreshDrawing();
        }

        /// <summary>
        /// Applies a handle drag: handle 0 moves, point handles reposition one point, corners
        /// resize by scaling all points, and the rotate handle changes only the angle. It always
        /// returns null.
        /// </summary>
        public override GraphBase MoveHandleTo(Point point, ref int handleNumber)
        {
            // Degrees to radians, used for both limiting and unrotating.
            var angle = _rotate / 180.0 * Math.PI;
            GraphHandleNumber handle = (GraphHandleNumber)handleNumber;
            var size = GetPreviewContentSize();
            // Centre of the box before the change, used as the pivot for this drag.
            Point rectCenter = new Point((_rectPointList[0].X + _rectPointList[2].X) / 2, (_rectPointList[0].Y + _rectPointList[2].Y) / 2);
            // Handle 0 passes the point to Move as an offset.
            if (handleNumber == 0)
            {
                Move(point.X, point.Y);
                return null;
            }
            if (handleNumber > 5)   //modify pointList
            {
                // Points of graph types 3 and 4 cannot be dragged individually.
                if (OrignalGraphType == 3 || OrignalGraphType == 4)
                {
                    return null;
                }
                else
                {
                    if (handleNumber - 6 < _actualPointList.Count)
                    {
                        var pointListAfterRotate = GetActualPointAfterRotate();
                        pointListAfterRotate[handleNumber - 6] = point;
                        // The cursor point is rotated by the opposite angle to the one used for
                        // display, giving the unrotated point to store.
                        _actualPointList[handleNumber - 6] = GraphicsHelper.RotatePoint(point, angle, rectCenter);
                        // Recomputing the rotated position rebuilds the box, whose centre can
                        // shift once the point moves; the difference is added to every point so
                        // the dragged point shows exactly under the cursor.
                        var ptemp = GetActualPointAfterRotate(handleNumber - 6);
                        var deltaX = pointListAfterRotate[handleNumber - 6].X - ptemp.X;
                        var deltaY = pointListAfterRotate[handleNumber - 6].Y - ptemp.Y;
                        for (var i = 0; i < _actualPointList.Count; i++)
                        {
                            _actualPointList[i] = new Point(_actualPointList[i].X + deltaX, _actualPointList[i].Y + deltaY);
                        }
                        GetRectPoint();
                        CalcPosAndSize();
                        AsynToProperty();
                        RefreshDrawing();
                    }
                    return null;
                }
            }

            var rectAfterRotate = GetRectPointAfterRotate();
            var TL = rectAfterRotate[0];       //rotate 
            var TR = rectAfterRotate[1];
            var BR = rectAfterRotate[2];
            var BL = rectAfterRotate[3];

            // Minimum box size for limiting the corner drag: 1% of the preview dimension, floored
            // at 2.
            double xmin = (_minRectangleSizeRatio * size.Width) < (_minRectangleSize) ? _minRectangleSize : (_minRectangleSizeRatio * size.Width);
            double ymin = (_minRectangleSizeRatio * size.Height) < (_minRectangleSize) ? _minRectangleSize : (_minRectangleSizeRatio * size.Height);
            switch (handle)
            {
                // Each corner drag limits the moved corner against the opposite one, rebuilds the
                // frame, applies the aspect ratio, then SetPoint rescales every point about the
                // opposite corner before position and size are rederived.
                case GraphHandleNumber.Graph_TopLeft:
                    TL = point;
                    MaskGraphicsHelper.GetLimitPoint(ref TL, BR, rectCenter, angle, xmin, ymin, handle);
                    MaskGraphicsHelper.GetResizeRectFrame(handle, angle, ref TL, ref TR, ref BR, ref BL);
                    MaskGraphicsHelper.GetAspectPoint(handle, AspectRatio, angle, ref TL, ref TR, ref BR, ref BL);
                    SetPoint(TL, TR, BR, BL, handle);
                    CalcPosAndSize();
                    break;
                case GraphHandleNumber.Graph_TopRight:
                    TR = point;
                    MaskGraphicsHelper.GetLimitPoint(ref TR, BL, rectCenter, angle, xmin, ymin, handle);
                    MaskGraphicsHelper.GetResizeRectFrame(handle, angle, ref TL, ref TR, ref BR, ref BL);
                    MaskGraphicsHelper.GetAspectPoint(handle, AspectRatio, angle, ref TL, ref TR, ref BR, ref BL);
                    SetPoint(TL, TR, BR, BL, handle);
                    CalcPosAndSize();
                    break;
                case GraphHandleNumber.Graph_BottomRight:
                    BR = point;
                    MaskGraphicsHelper.GetLimitPoint(ref BR, TL, rectCenter, angle, xmin, ymin, handle);
                    MaskGraphicsHelper.GetResizeRectFrame(handle, angle, ref TL, ref TR, ref BR, ref BL);
                    MaskGraphicsHelper.GetAspectPoint(handle, AspectRatio, angle, ref TL, ref TR, ref BR, ref BL);
                    SetPoint(TL, TR, BR, BL, handle);
                    CalcPosAndSize();
                    break;
                case GraphHandleNumber.Graph_BottomLeft:
                    BL = point;
                    MaskGraphicsHelper.GetLimitPoint(ref BL, TR, rectCenter, angle, xmin, ymin, handle);
                    MaskGraphicsHelper.GetResizeRectFrame(handle, angle, ref TL, ref TR, ref BR, ref BL);
                    MaskGraphicsHelper.GetAspectPoint(handle, AspectRatio, angle, ref TL, ref TR, ref BR, ref BL);
                    SetPoint(TL, TR, BR, BL, handle);
                    CalcPosAndSize();
                    break;
                case GraphHandleNumber.Graph_Rotate:
                    // Rotation changes only _rotate; points and box stay unrotated.
                    _rotate = GraphicsHelper.GetGraphRotate(point, rectCenter, _rotate);
                    break;
                default:
                    break;
            }

            AsynToProperty();
            RefreshDrawing();
            return null;
        }

        public int HoverHandleNumber
        {
            get { return _hoverHandleNumber; }
            set
            {
                if (_hoverHandleNumber != value)
                {
                    if (value > 5)
                    {
                        _hoverHandleNumber = value;
                    }
                    else
                    {
                        _hoverHandleNumber = 0;
                    }
                    RefreshDrawing();
                }
            }
        }

        /// <summary>
        /// Resize cursors for corners, a rotate cursor for the rotate handle, and a move cursor for
        /// points unless the type forbids point drags.
        /// </summary>
        public override Cursor GetHandleCursor(int handleNumber)
        {
            GraphHandleNumber handle = (GraphHandleNumber)handleNumber;
            var cursorAngle = 0.0;
            switch (handle)
            {
                case GraphHandleNumber.Graph_TopLeft:
                    // Diagonal cursors use 45 for top-left and bottom-right and 135 for the other
                    // corners, offset by the rotation; a top-left corner at _rotate 30 gives 15.
                    cursorAngle = 45;
                    break;
                case GraphHandleNumber.Graph_TopRight:
                    cursorAngle = 135;
                    break;
                case GraphHandleNumber.Graph_BottomRight:
                    cursorAngle = 45;
                    break;
                case GraphHandleNumber.Graph_BottomLeft:
                    cursorAngle = 135;
                    break;
                case GraphHandleNumber.Graph_Rotate:
                    return (Application.Current.FindResource("TitlePlayerRotateCursor") as CursorHelper).Cursor;
                default:
                    break;
            }

            // Types 3 and 4 show the plain arrow over points, as those points cannot be dragged.
            if (handleNumber > 5)
            {
                if (OrignalGraphType == 3 || OrignalGraphType == 4)
                {
                    return Cursors.Arrow;
                }
            }
            if (handleNumber > 5)
            {
                return _curMoveHandle;
            }
            return SequenceHelper.GetResizeCursor(-_rotate + cursorAngle);
        }

        /// <summary>
        /// Inverts the mask through the native instance and turns the result back into the shape; a
        /// temporary instance created for this call is destroyed before it returns.
        /// </summary>
        public void Invert()
        {
            // Remember whether an instance already existed, so only a temporary one is destroyed
            // in finally.
            bool isResetGrapH = false;
            if (_graphHandle == 0)
            {
                isResetGrapH = true;
            }

            ResetMask();

            if (_graphHandle == 0)
            {
                return;
            }

            try
            {
                if (_IsSegmentationTrackEnable == 1 && _IsSegmentationFinished == 1)
                {
                    if (_faceInfo != null)
                    {
                        // If the cached face is more than 0.001 away from the current position,
                        // the mask is rebuilt again.
                        if (_faceInfo.Time - _position > (MTime)0.001 || _faceInfo.Time - _position < (MTime)(-0.001))
                        {
                            ResetMask();
                        }
                    }

                    if (null == _faceInfo)
                    {
                        return;
                    }

                    // Inversion runs on the mask ResetMask loaded; the contours are then read with
                    // the same two-pass size query.
                    GraphCalculate_SmartSelection_Invert(_graphHandle);

                    double deltaX = 0, deltaY = 0;
                    GetCoordinateOffset(ref deltaX, ref deltaY);

                    _outDataLength[0] =  - 1;
                    GraphCalculate_SmartSelection_GetContours(
                        _graphHandle, null, _outDataLength, deltaX, deltaY, true, _height_ratio, _width_ratio, _sizeX, _sizeY,
                        (_positionX + _image_positionX), (_positionY + _image_positionY));
                    if (_outDataLength[0] <= 0)
                    {
                        return;
                    }

                    var array = new byte[_outDataLength[0]];
                    GraphCalculate_SmartSelection_GetContours(
                        _graphHandle, array, _outDataLength, deltaX, deltaY, true);

                    _faceInfo.ContoursPoints = GraphFaceHelper.ConvertArrayToContours(array);
                    FaceInfosToActualPath(_faceInfo);
                    GetRectPoint();
                }
                else
                {
                    GraphCalculate_SmartSelection_Invert(_graphHandle);

                    double deltaX = 0, deltaY = 0;
                    GetCoordinateOffset(ref deltaX, ref deltaY);

                    _outDataLength[0] = -1;
                    GraphCalculate_SmartSelection_GetContours(
                        _graphHandle, null, _outDataLength, deltaX, deltaY);
                    if (_outDataLength[0] <= 0)
                    {
                        return;
                    }
                    // The existing buffer is reused when its length already matches.
                    if ((_boundaryArray == null) || (_boundaryArray.Length != _outDataLength[0]))
                    {
                        _boundaryArray = new byte[_outDataLength[0]];
                    }

                    GraphCalculate_SmartSelection_GetContours(
                        _graphHandle, _boundaryArray, _outDataLength, deltaX, deltaY);

                    ArrayToActualPath(_boundaryArray);
                    GetRectPoint();
                    CalcPosAndSize();
                }
            }
            finally
            {
                // finally also runs on the early returns above, which skip the write-back below; a
                // temporary instance never outlives this call.
                if (isResetGrapH == true)
                {
                    GraphCalculate_SmartSelection_Destroy(_graphHandle);
                    _graphHandle = 0;
                }
            }

            AsynToProperty();
            RefreshDrawing();
        }

        /// <summary>
        /// Width of the outline pen: the polygon's lines are drawn 1 wide.
        /// </summary>
        public double LineWidth
        {
            get { return 1.0; }
        }

        /// <summary>
        /// 获得句柄正方形大小
        /// </summary>
        /// <returns></returns>
        public double GetHandleRectangleSize()
        {
            // With LineWidth 1 the floor is 1.1, so even a HandleSize of 0 gives a 1.1-wide
            // square.
            return Math.Max(HandleSize, LineWidth * 1.1);
        }

        /// <summary>
        /// Returns fractions and degrees with the internal signs, not the stored percent values.
        /// </summary>
        public void GetGraphProperty(ref double positionX, ref double positionY, ref double sizeX, ref double sizeY, ref double rotate)
        {
            positionX = _positionX;
            positionY = _positionY;
            sizeX = _sizeX;
            sizeY = _sizeY;
            rotate = _rotate;
        }

        /// <summary>
        /// Only clears the field; nothing is written to the operator or redrawn here.
        /// </summary>
        public void ResetRotate()
        {
            _rotate = 0.0;
        }

        /// <summary>
        /// Nothing is drawn when hidden or once segmentation has finished; otherwise the tracker
        /// shows only while selected or in replace mode.
        /// </summary>
        private void DrawMultiPolygon(DrawingContext drawingContext)
        {
            if(MaskCanvas == null)
            {
                return;
            }
            if (IsDisplayEffect == false)
            {
                return;
            }

            MaskDrawingCanvas canvas = ParentDrawingCanvas as MaskDrawingCanvas;
            if (_IsSegmentationFinished != 1)
            {
                if (IsSelected == true || IsInReplaceMode == true)
                {
                    InternelDrawTracker(drawingContext);
                }
            }
        }

        /// <summary>
        /// Draws the dashed box, the dashed rings, optional point squares, the five round trackers
        /// and the rotate line, all from rotated coordinates.
        /// </summary>
        private void InternelDrawTracker(DrawingContext drawingContext)
        {
            MaskDrawingCanvas canvas = ParentDrawingCanvas as MaskDrawingCanvas;
            if (canvas == null)
            {
                return;
            }

            if (MaskCanvas == null || MaskCanvas.PreviewView == null || MaskCanvas.PreviewView.MaskModel == null)
            {
                return;
            }

            // Trackers are skipped while scrubbing.
            if (MaskCanvas.PreviewView.MaskModel.IsScrubbing == true)
            {
                return;
            }

            var actualPointList = GetActualPointAfterRotate();
            var rectPointList = GetRectPointAfterRotate();
            if (actualPointList.Count == 0 || rectPointList.Count == 0)
            {
                return;
            }

            //handle
            for (var i = 1; i <= 5; i++)
            {
                // Handle numbers 1 to 5 are drawn as round trackers.
                DrawTracker(drawingContext, GetHandle(i), GraphBase._internalBrush);
            }

            Pen pen = new Pen(GraphBase._internalBrush, 1);
            pen.DashStyle = DashStyles.Dash;
            StreamGeometry geometry = new StreamGeometry();

            //draw rect
            using (StreamGeometryContext gc = geometry.Open())
            {
                gc.BeginFigure(rectPointList[0], true, true);
                var pointList = new PointCollection();
                for (var i = 1; i < rectPointList.Count; i++)
                {
                    pointList.Add(rectPointList[i]);
                }
                gc.PolyLineTo(pointList, true, true);
            }
            drawingContext.DrawGeometry(null, pen, geometry);

            pen = new Pen(canvas.FeatherAreaBorderBrush, 1);
            pen.DashStyle = DashStyles.Dash;
            geometry = new StreamGeometry();

            //draw lines
            using (StreamGeometryContext gc = geometry.Open())
            {
                // Rings are drawn from the rotated list using running offsets from
                // _graphPointCntList, each as a closed figure.
                int offset = 0;
                for (var i = 0; i < _graphPointCntList.Count; i++)
                {
                    var pointCnt = _graphPointCntList[i];
                    gc.BeginFigure(actualPointList[offset], true, true);
                    var pointList = new PointCollection();
                    for (var j = 1; j < pointCnt; j++)
                    {
                        pointList.Add(actualPointList[offset + j]);
                    }
                    gc.PolyLineTo(pointList, true, true);
                    offset += pointCnt;
                }

            }
            drawingContext.DrawGeometry(null, pen, geometry);

            //draw points
            var brush = Application.Current.FindResource("Skin02_Point_Brush") as SolidColorBrush;
            // Point squares are 5 × 5 centred on the point; the hovered one uses the skin point
            // brush.
            if (IsDrawRectOnPoint == true)
            {
                for (var i = 0; i < actualPointList.Count; i++)
                {
                    // Point i is handle i + 6, matching HoverHandleNumber.
                    if (i + 6 == HoverHandleNumber)
                    {
                        drawingContext.DrawRectangle(brush, pen, new Rect(actualPointList[i].X - 2.5, actualPointList[i].Y - 2.5, 5, 5));
                    }
                    else
                    {
                        drawingContext.DrawRectangle(canvas.FeatherAreaBorderBrush, pen, new Rect(actualPointList[i].X - 2.5, actualPointList[i].Y - 2.5, 5, 5));
                    }
                }
            }

            //draw rotate line
            Point HandleT = new Point((rectPointList[0].X + rectPointList[1].X) / 2, (rectPointList[0].Y + rectPointList[1].Y) / 2);

            // The rotate line runs from the top-edge midpoint to handle 5.
            drawingContext.DrawLine(new Pen(GraphBase._internalBrush, 1), HandleT, GetHandle(5));
        }

        private void DrawTracker(DrawingContext drawingContext, Point center, SolidColorBrush handleBrush)
        {
            drawingContext.DrawEllipse(handleBrush, null, center, 3, 3);
        }

        /// <summary>
        /// Rescales every point about the corner opposite the dragged one, so that corner stays
        /// fixed, then stores the new corners as the box. The old extents come from _rectPointList,
        /// which GetRectPoint builds with at least the minimum width and height.
        /// </summary>
        private void SetPoint(Point tl, Point tr, Point br, Point bl, GraphHandleNumber handle)
        {
            Point TL = _rectPointList[0];
            Point TR = _rectPointList[1];
            Point BR = _rectPointList[2];
            Point BL = _rectPointList[3];

            switch (handle)
            {
                case GraphHandleNumber.Graph_TopLeft:
                    //TL
                    {
                        // With the old box (0,0)–(100,100) and the new top-left (-50,0), xscale is
                        // (-50 - 100)/(0 - 100) = 1.5, so the point (50,50) moves to (25,50).
                        double xscale = (tl.X - br.X) / (TL.X - BR.X);
                        double yscale = (tl.Y - br.Y) / (TL.Y - BR.Y);
                        for (var i = 0; i < _actualPointList.Count; i++)
                        {
                            _actualPointList[i] = new Point((_actualPointList[i].X - BR.X) * xscale + br.X, (_actualPointList[i].Y - BR.Y) * yscale + br.Y);
                        }
                        break;
                    }
                case GraphHandleNumber.Graph_TopRight:
                    {
                        double xscale = (tr.X - bl.X) / (TR.X - BL.X);
                        double yscale = (tr.Y - bl.Y) / (TR.Y - BL.Y);
                        for (var i = 0; i < _actualPointList.Count; i++)
                        {
                            _actualPointList[i] = new Point((_actualPointList[i].X - BL.X) * xscale + bl.X, (_actualPointList[i].Y - BL.Y) * yscale + bl.Y);
                        }
                        break;
                    }
                case GraphHandleNumber.Graph_BottomLeft:
                    {
                        double xscale = (bl.X - tr.X) / (BL.X - TR.X);
                        double yscale = (bl.Y - tr.Y) / (BL.Y - TR.Y);
                        for (var i = 0; i < _actualPointList.Count; i++)
                        {
                            _actualPointList[i] = new Point((_actualPointList[i].X - TR.X) * xscale + tr.X, (_actualPointList[i].Y - TR.Y) * yscale + tr.Y);
                        }
                        break;
                    }
                case GraphHandleNumber.Graph_BottomRight:
                    {
                        double xscale = (br.X - tl.X) / (BR.X - TL.X);
                        double yscale = (br.Y - tl.Y) / (BR.Y - TL.Y);
                        for (var i = 0; i < _actualPointList.Count; i++)
                        {
                            _actualPointList[i] = new Point((_actualPointList[i].X - TL.X) * xscale + tl.X, (_actualPointList[i].Y - TL.Y) * yscale + tl.Y);
                        }
                        break;
                    }
                default:
                    break;
            }

            // The box takes the corners as given, in top-left, top-right, bottom-right,
            // bottom-left order.
            _rectPointList.Clear();
            _rectPointList.Add(tl);
            _rectPointList.Add(tr);
            _rectPointList.Add(br);
            _rectPointList.Add(bl);
        }

        /// <summary>
        /// Appends one ring and writes it; a null or empty list does nothing.
        /// </summary>
        public void AddGraphics(List<Point> list)
        {
            if (list == null || list.Count == 0)
            {
                return;
            }

            _graphCnt++;
            _graphPointCntList.Add(list.Count);
            for (var i = 0; i < list.Count; i++)
            {
                _actualPointList.Add(list[i]);
            }

            // Types 3 and 4 are not marked complete by adding a ring.
            if(OrignalGraphType != 4 && OrignalGraphType != 3)
            {
                IsCompleteGraph = true;
            }

            GetRectPoint();
            CalcPosAndSize();
            AsynToProperty();
            RefreshDrawing();
        }

        /// <summary>
        /// Appends each non-empty ring and rederives box, position and size, but neither writes to
        /// the operator nor redraws.
        /// </summary>
        public void AddGraphicsOnly(List<List<Point>> list)
        {
            if (list == null || list.Count == 0)
            {
                return;
            }

            for (var i = 0; i < list.Count; ++i)
            {
                if (list[i].Count != 0)
                {
                    _graphCnt++;
                    _graphPointCntList.Add(list[i].Count);
                    for (var j = 0; j < list[i].Count; j++)
                    {
                        _actualPointList.Add(list[i][j]);
                    }
                }
            }

            if (OrignalGraphType != 4 && OrignalGraphType != 3)
            {
                IsCompleteGraph = true;
            }

            GetRectPoint();
            CalcPosAndSize();
        }

        public void AddGraphics(List<List<Point>> list)
        {
            AddGraphicsOnly(list);
            
            AsynToProperty();
            RefreshDrawing();
        }

        /// <summary>
        /// Adds one freehand stroke to a modify batch; when isSynToProperty is true, the stroke set
        /// is merged with the original shape through a pixel mask and the resulting contours become
        /// the new shape. With false, strokes only accumulate for a later call.
        /// </summary>
        public void ModifyGraphics(List<Point> list, bool isSynToProperty = true)
        {
            if (list == null || list.Count == 0)
            {
                return;
            }
            double deltaX = 0, deltaY = 0;
            GetCoordinateOffset(ref deltaX, ref deltaY);
            Size previewSize = GetPreviewContentSize();
            int nCols = (int)previewSize.Width;
            int nRows = (int)previewSize.Height;

            if (nCols == 0 || nRows == 0)
            {
                return;
            }
            // Start of a batch: the ring count is saved and, outside face mode, rotation is baked
            // into the points, _rotate is reset to 0 and the original shape is captured as
            // _boundaryArray.
            if (_lastGraphCnt == 0)
            {
                _lastGraphCnt = _graphCnt;
                if (_IsSegmentationTrackEnable != 1 || _IsSegmentationFinished != 1)
                {
                    var pointList = GetActualPointAfterRotate();
                    _actualPointList.Clear();
                    _actualPointList = pointList;
                    var rectPointList = GetRectPointAfterRotate();
                    _rectPointList.Clear();
                    _rectPointList = rectPointList;
                    _rotate = 0;
                    _boundaryArray = PathToBoundaryArray();
                }
            }

            // Stroke points go to _modifyPointList, while their count joins the shared ring-count
            // list.
            _graphCnt++;
            _graphPointCntList.Add(list.Count);
            for (var i = 0; i < list.Count; i++)
            {
                _modifyPointList.Add(list[i]);
            }

            if (isSynToProperty == true)
            {
                if (_IsSegmentationTrackEnable == 1 && _IsSegmentationFinished == 1)
                {
                    var modifyArray = ModifyPathToArray();

                    // The original shape and the strokes are rasterized into the same mask buffer.
                    var orignalArray = new byte[nCols * nRows];
                    GraphCalculate_GetMaskByContours(
                        orignalArray, nRows, nCols, _boundaryArray, deltaX, deltaY);
                    GraphCalculate_GetMaskByContours(
                        orignalArray, nRows, nCols, modifyArray, deltaX, deltaY);

                    bool IsGetFormModify = true;
                    _faceInfo = GraphFaceHelper.GetCurrentFaceInfo(_Modify_faces, Position);
                    if (_faceInfo == null)
                    {
                        IsGetFormModify = false;
                        _faceInfo = new MontionFaceInfo();
                        var pos = new MTime(MaskCanvas.PreviewView.MaskModel.Position - MaskCanvas.PreviewView.MaskModel.RecIn);
                        MTime time = pos.Align(MaskCanvas.PreviewView.MaskModel.FrameLength);
                        _faceInfo.Time = time;

                        // A new modify entry still starts from this frame's base face, drawn into
                        // the same mask.
                        var origFaceInfo = GraphFaceHelper.GetCurrentFaceInfo(_faces, Position);
                        if (origFaceInfo != null)
                        {
                            var faceContours = GraphFaceHelper.ConvertMontionFaceInfoToContoursArray(origFaceInfo);
                            GraphCalculate_GetMaskByFaceInfoContours(orignalArray, nRows, nCols, faceContours,_height_ratio, _width_ratio, _sizeX, _sizeY, (_positionX + _image_positionX), (_positionY + _image_positionY));
                        }
                    }
                    else
                    {
                        var faceContours = GraphFaceHelper.ConvertMontionFaceInfoToContoursArray(_faceInfo);
                        GraphCalculate_GetMaskByFaceInfoContours(orignalArray, nRows, nCols, faceContours, _height_ratio, _width_ratio, _sizeX, _sizeY, (_positionX + _image_positionX), (_positionY + _image_positionY));

                    }

                    // Two-pass read of the combined contours, first for the size and then for the
                    // data.
                    int length = 0;
                    GraphCalculate_GetFaceInfoContours(orignalArray, nRows, nCols, ref length, null);
                    if (length <= 0)
                    {
                        // Empty result: the batch stays open, with its strokes kept.
                        return;
                    }
                    var array = new byte[length];
                    GraphCalculate_GetFaceInfoContours(orignalArray, nRows, nCols, ref length, array);

                    _faceInfo.ContoursPoints = GraphFaceHelper.ConvertArrayToContours(array);
                    if (!IsGetFormModify)
                    {
                        _Modify_faces.Add(_faceInfo);
                        // Edited frames are kept sorted by time.
                        _Modify_faces.Sort((a, b) => a.Time > b.Time ? 1 : a.Time < b.Time ? - 1 : 0 );
                    }
                    FaceInfosToActualPath(_faceInfo);
                    GetRectPoint();

                    // Faces are not merged; the modify source is republished.
                    AsynToProperty(false, false);
                    RefreshDrawing();

                    // Closing the batch lets the next stroke start a new one.
                    _lastGraphCnt = 0;
                    _modifyPointList.Clear();
                }
                else
                {
                    var modifyArray = ModifyPathToArray();

                    var orignalArray = new byte[nCols * nRows];
                    GraphCalculate_GetMaskByContours(
                        orignalArray, nRows, nCols, _boundaryArray, deltaX, deltaY);
                    GraphCalculate_GetMaskByContours(
                        orignalArray, nRows, nCols, modifyArray, deltaX, deltaY);

                    // Polygon mode: contours of the combined mask, read with a size query then a
                    // fill.
                    GraphCalculate_MaskTools_ModifyContours(
                        nRows, nCols, orignalArray, null, _outDataLength, deltaX, deltaY);
                    if (_outDataLength[0] <= 0)
                    {
                        return;
                    }
                    _boundaryArray = new byte[_outDataLength[0]];


                    GraphCalculate_MaskTools_ModifyContours(
                        nRows, nCols, orignalArray, _boundaryArray, _outDataLength, deltaX, deltaY);

                    ArrayToActualPath(_boundaryArray);
                    GetRectPoint();
                    CalcPosAndSize();

                    AsynToProperty();
                    RefreshDrawing();

                    _lastGraphCnt = 0;
                    _modifyPointList.Clear();
                }
            }
        }

        /// <summary>
        /// Reads the stored values into both the live fields and the backup fields, and remembers
        /// the current modify-source GUID for MaskEqual.
        /// </summary>
        public void GetOriMask()
        {
            _backuppositionX = _positionX = GetValue(EffectGuidParameterIDs.MaskParameterID_PositionXID, 0.0) / 100.0;
            _backuppositionY = _positionY = -GetValue(EffectGuidParameterIDs.MaskParameterID_PositionYID, 0.0) / 100.0;
            _backupsizeX = _sizeX = GetValue(EffectGuidParameterIDs.MaskParameterID_SizeXID, 100.0) / 100.0;
            _backupsizeY = _sizeY = GetValue(EffectGuidParameterIDs.MaskParameterID_SizeYID, 100.0) / 100.0;
            _backuprotate = _rotate = -GetValue(EffectGuidParameterIDs.MaskParameterID_RotateID, 0.0);
            _backupfeather = _feather = GetValue(EffectGuidParameterIDs.MaskParameterID_FeatherID, 0);

            _backupisCompleteGraph = IsCompleteGraph = Convert.ToBoolean(GetValue(EffectGuidParameterIDs.MaskParameterID_CompleteID, 0));
            _backupisDrawRectOnPoint = IsDrawRectOnPoint = Convert.ToBoolean(GetValue(OperatorIDs.MaskGraphCommonID_IsDrawRectOnPoint, 0));
            _backupisDisplayEffect = IsDisplayEffect = Convert.ToBoolean(GetValue(OperatorIDs.MaskGraphCommonID_IsDisplayEffect, 1));
            _backuporignalGraphType = OrignalGraphType = (int)GetValue(OperatorIDs.MaskGraphCommonID_GraphType, 1000);

            var path = GetValue<byte[]>(EffectGuidParameterIDs.MaskParameterID_ModifySourcePath);
            // A 16-byte value is read as a GUID; anything else leaves the remembered GUID as it
            // was.
            if (path != null && path.Length == 16)
            {
                _Discard_Modify_Guid = new Guid(path);
            }
        }

        /// <summary>
        /// Restores the backed-up values, rebuilds canvas points from _pathPointList with the
        /// restored position and size, then writes with discard set, which puts the stored discard
        /// array back into the path.
        /// </summary>
        public void ModifyDiscard(bool discard = true)
        {
            _positionX = _backuppositionX;
            _positionY = _backuppositionY;
            _sizeX = _backupsizeX;
            _sizeY = _backupsizeY;
            _rotate = _backuprotate;
            _feather = _backupfeather;

            IsCompleteGraph = _backupisCompleteGraph;
            IsDrawRectOnPoint = _backupisDrawRectOnPoint;
            IsDisplayEffect = _backupisDisplayEffect;
            OrignalGraphType = _backuporignalGraphType;

            GetActualPoint();
            GetRectPoint();
            AsynToProperty(true);
            RefreshDrawing();
        }

        /// <summary>
        /// True when the modify source and the path still match the discard baseline. A missing
        /// baseline or path counts as equal.
        /// </summary>
        public bool MaskEqual()
        {
            var path = GetValue<byte[]>(EffectGuidParameterIDs.MaskParameterID_ModifySourcePath);
            if (path != null)
            {
                if (path.Length == 16)
                {
                    var IDGuid = new Guid(path);
                    // A changed modify-source GUID means the mask differs.
                    if (_Discard_Modify_Guid.Equals(IDGuid) == false)
                        return false;
                }
            }

            var pathValue = GetValue<byte[]>(EffectGuidParameterIDs.MaskParameterID_PathID);
            // In face mode both arrays are read from the same path parameter.
            if (_IsSegmentationTrackEnable == 1 && _IsSegmentationFinished == 1)
            {
                _discardArray = GetValue<byte[]>(EffectGuidParameterIDs.MaskParameterID_PathID);
            }
            else
            {
                _discardArray = GetValue<byte[]>(OperatorIDs.MaskParameterID_DiscardArrayID);
            }
            if (_discardArray == null || _discardArray.Length == 0 || pathValue == null)
            {
                return true;
            }

            bool isEqual = false;
            // Different lengths never match.
            if (_discardArray.Length != pathValue.Length)
            {
                return isEqual;
            }
            // Every 4-byte word, header included, is read as a float and must be within 0.00001 of
            // its counterpart; one mismatch ends the loop with false.
            for (var i = 0; i < _discardArray.Length; i += 4)
            {
                if (Math.Abs(BitConverter.ToSingle(_discardArray, i) - BitConverter.ToSingle(pathValue, i)) < 0.00001)
                {
                    isEqual = true;
                }
                else
                {
                    isEqual = false;
                    break;
                }
            }
            return isEqual;
        }

        /// <summary>
        /// Replaces the shape with one ring, or appends it when isNeedClearData is false. In face
        /// mode the ring is rasterized and stored as this frame's base face.
        /// </summary>
        public void ReplaceGraphics(List<Point> list, bool isSynToProperty = true, bool isNeedClearData = true)
        {
            if (list == null || list.Count == 0)
            {
                return;
            }
            double deltaX = 0, deltaY = 0;
            GetCoordinateOffset(ref deltaX, ref deltaY);
            Size previewSize = GetPreviewContentSize();
            int nCols = (int)previewSize.Width;
            int nRows = (int)previewSize.Height;

            if (nCols == 0 || nRows == 0)
            {
                return;
            }

            // Clearing also reloads the discard baseline from its parameter.
            if (isNeedClearData)
            {
                _graphCnt = 0;
                _graphPointCntList.Clear();
                _actualPointList.Clear();
                _discardArray = GetValue<byte[]>(OperatorIDs.MaskParameterID_DiscardArrayID);
            }

            _graphCnt++;
            _graphPointCntList.Add(list.Count);
            for (var i = 0; i < list.Count; i++)
            {
                _actualPointList.Add(list[i]);
            }

            if (isSynToProperty)
            {
                if (_IsSegmentationTrackEnable == 1 && _IsSegmentationFinished == 1)
                {
                    // The ring is rasterized, and its contours are read back with the ratios and
                    // offsets that face contours use.
                    var boundaryArray = PathToBoundaryArray();
                    var orignalArray = new byte[nCols * nRows];
                    GraphCalculate_GetMaskByContours(
                        orignalArray, nRows, nCols, boundaryArray, deltaX, deltaY);

                    int length = 0;
                    GraphCalculate_GetFaceInfoContours(
                        orignalArray, nRows, nCols, ref length, null, _height_ratio, _width_ratio, _sizeX, _sizeY,
                        (_positionX + _image_positionX), (_positionY + _image_positionY));
                    if (length <= 0)
                    {
                        return;
                    }
                    var array = new byte[length];
                    GraphCalculate_GetFaceInfoContours(orignalArray, nRows, nCols, ref length, array);

                    // The frame's face is reused if one exists; its time is then set to the
                    // aligned playhead so ReplaceFace can find the matching entry.
                    _faceInfo = GraphFaceHelper.GetCurrentFaceInfo(_faces, Position);
                    if (_faceInfo == null)
                    {
                        _faceInfo = new MontionFaceInfo();
                    }
                    _faceInfo.ContoursPoints = GraphFaceHelper.ConvertArrayToContours(array);
                    var pos = new MTime(MaskCanvas.PreviewView.MaskModel.Position - MaskCanvas.PreviewView.MaskModel.RecIn);
                    MTime time = pos.Align(MaskCanvas.PreviewView.MaskModel.FrameLength);
                    _faceInfo.Time = time;
                    ReplaceFace(_faceInfo);
                    FaceInfosToActualPath(_faceInfo);

                    // Lets GetFeatherImage render once, even in replace mode.
                    _isNeedRefreshGraph = true;

                    GetRectPoint();
                    CalcPosAndSize();

                    // isReplaceFaces true makes AsynToProperty write the serialized polygon as the
                    // path rather than a face GUID.
                    AsynToProperty(false, true,true,true);
                    RefreshDrawing();
                }
                else
                {
                    _isNeedRefreshGraph = true;


                    GetRectPoint();
                    CalcPosAndSize();

                    AsynToProperty(false, true);
                    RefreshDrawing();
                }
            }
        }


        /// <summary>
        /// Swaps in the face whose time equals faceInfo.Time exactly; only the first match is
        /// replaced, and nothing is added when no frame has that time.
        /// </summary>
        private bool ReplaceFace(MontionFaceInfo faceInfo)
        {
            List<MontionFaceInfo> copyFaces = new List<MontionFaceInfo>(_faces);
            for (var i = 0; i < copyFaces.Count; ++i)
            {
                MontionFaceInfo curFaceInfo = copyFaces[i];
                if (curFaceInfo.Time == faceInfo.Time)
                {
                    _faces[i] = faceInfo;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Serializes the current shape in the stored path layout, refreshing _pathPointList on the
        /// way.
        /// </summary>
        public byte[] GetPathArray()
        {
            return PathToArray();
        }

        /// <summary>
        /// Layout: preview width and height as ints, box position and size as floats, ring count,
        /// then each ring's count followed by X,Y float pairs. One ring of four points takes 24 + 4
        /// + 4 + 32 = 64 bytes.
        /// </summary>
        private byte[] PathToArray()
        {
            List<byte> bytes = new List<byte>();
            GetPathPoint();
            Size previewSize = GetPreviewContentSize();
            bytes.AddRange(BitConverter.GetBytes((int)previewSize.Width));
            bytes.AddRange(BitConverter.GetBytes((int)previewSize.Height));
            Point rectPosition = new Point(0, 1);
            Point rectSize = new Point(1, 1);
            // The box is stored as fractions of the canvas size; without a box the defaults (0,1)
            // and (1,1) are written.
            if (_rectPointList.Count == 4)
            {
                rectPosition = new Point(_rectPointList[0].X / MaskCanvas.ActualWidth, _rectPointList[0].Y / MaskCanvas.ActualHeight);
                rectSize = new Point((_rectPointList[2].X - _rectPointList[0].X) / MaskCanvas.ActualWidth, (_rectPointList[2].Y - _rectPointList[0].Y) / MaskCanvas.ActualHeight);
            }
            bytes.AddRange(BitConverter.GetBytes((float)rectPosition.X));
            bytes.AddRange(BitConverter.GetBytes((float)rectPosition.Y));
            bytes.AddRange(BitConverter.GetBytes((float)rectSize.X));
            bytes.AddRange(BitConverter.GetBytes((float)rectSize.Y));
            bytes.AddRange(BitConverter.GetBytes(_graphCnt));

            int offset = 0;
            for (var i = 0; i < _graphPointCntList.Count; i++)
            {
                bytes.AddRange(BitConverter.GetBytes(_graphPointCntList[i]));
                int newOffset = offset + _graphPointCntList[i];
                for (var j = offset; j < newOffset; j++)
                {
                    bytes.AddRange(BitConverter.GetBytes((float)_pathPointList[j].X));
                    bytes.AddRange(BitConverter.GetBytes((float)_pathPointList[j].Y));
                }
                offset = newOffset;
            }

            return bytes.ToArray();
        }

        /// <summary>
        /// Same layout without the box fields, with canvas points in place of normalized ones, so
        /// the ring count sits at offset 8; one ring of four points gives 48 bytes. It also
        /// refreshes _pathPointList.
        /// </summary>
        private byte[] PathToBoundaryArray()
        {
            List<byte> bytes = new List<byte>();
            GetPathPoint();
            Size previewSize = GetPreviewContentSize();
            bytes.AddRange(BitConverter.GetBytes((int)previewSize.Width));
            bytes.AddRange(BitConverter.GetBytes((int)previewSize.Height));
            bytes.AddRange(BitConverter.GetBytes(_graphCnt));

            int offset = 0;
            for (var i = 0; i < _graphPointCntList.Count; i++)
            {
                bytes.AddRange(BitConverter.GetBytes(_graphPointCntList[i]));
                int newOffset = offset + _graphPointCntList[i];
                for (var j = offset; j < newOffset; j++)
                {
                    bytes.AddRange(BitConverter.GetBytes((float)_actualPointList[j].X));
                    bytes.AddRange(BitConverter.GetBytes((float)_actualPointList[j].Y));
                }
                offset = newOffset;
            }

            return bytes.ToArray();
        }

        /// <summary>
        /// Serializes only the strokes of the open batch: the last cnt ring counts, read against
        /// _modifyPointList from its start. With _lastGraphCnt 1 and _graphCnt 3, the last two
        /// rings are written.
        /// </summary>
        private byte[] ModifyPathToArray()
        {
            List<byte> bytes = new List<byte>();
            int cnt = _graphCnt - _lastGraphCnt;
            Size previewSize = GetPreviewContentSize();
            bytes.AddRange(BitConverter.GetBytes((int)previewSize.Width));
            bytes.AddRange(BitConverter.GetBytes((int)previewSize.Height));
            bytes.AddRange(BitConverter.GetBytes(cnt));

            int offset = 0;
            for (var i = _graphPointCntList.Count - cnt; i < _graphPointCntList.Count; i++)
            {
                bytes.AddRange(BitConverter.GetBytes(_graphPointCntList[i]));
                int newOffset = offset + _graphPointCntList[i];
                for (var j = offset; j < newOffset; j++)
                {
                    bytes.AddRange(BitConverter.GetBytes((float)_modifyPointList[j].X));
                    bytes.AddRange(BitConverter.GetBytes((float)_modifyPointList[j].Y));
                }
                offset = newOffset;
            }
            return bytes.ToArray();
        }

        /// <summary>
        /// Fills ring counts and normalized points. In face mode arr is ignored and the current
        /// face's contours are used; a missing face leaves the lists empty.
        /// </summary>
        private void ArrayToPath(byte[] arr)
        {
            _graphCnt = 0;
            _graphPointCntList.Clear();
            _pathPointList.Clear();

            if (_IsSegmentationTrackEnable == 1 && _IsSegmentationFinished == 1)
            {
                _faceInfo = GraphFaceHelper.GetCurrentFaceInfo(_faces, _Modify_faces, Position);
                if (null == _faceInfo)
                {
                    return;
                }
                if (_faceInfo.ContoursPoints != null)
                {
                    _graphCnt = _faceInfo.ContoursPoints.Count;
                    foreach (var item in _faceInfo.ContoursPoints)
                    {
                        _graphPointCntList.Add(item.Count);
                        foreach (var subItem in item)
                        {
                            _pathPointList.Add(new Point((float)subItem.X, (float)subItem.Y));
                        }
                    }
                }
            }
            else
            {
                if (arr == null || arr.Length == 0)
                {
                    return;
                }

                // Skip the 24-byte header written by PathToArray.
                int offset = 24;
                _graphCnt = BitConverter.ToInt32(arr, offset);
                offset += 4;
                for (var i = 0; i < _graphCnt; i++)
                {
                    int cnt = BitConverter.ToInt32(arr, offset);
                    offset += 4;
                    _graphPointCntList.Add(cnt);
                    for (var j = 0; j < cnt; j++)
                    {
                        _pathPointList.Add(new Point(BitConverter.ToSingle(arr, offset), BitConverter.ToSingle(arr, offset + 4)));
                        offset += 8;
                    }
                }
            }
        }

        /// <summary>
        /// Reads contours in the 8-byte-header layout into canvas points, scaling each coordinate
        /// by the native down-sampling ratio: with a ratio of 2, (10,5) becomes (20,10). Arrays
        /// shorter than 24 bytes leave the shape empty.
        /// </summary>
        private void ArrayToActualPath(byte[] arr)
        {
            _graphCnt = 0;
            _graphPointCntList.Clear();
            _actualPointList.Clear();

            if (arr == null || arr.Length < 24)
            {
                return;
            }

            double ratio = GraphCalculate_SmartSelection_GetDownSamplingRatio(_graphHandle);

            int offset = 8;
            _graphCnt = BitConverter.ToInt32(arr, offset);
            offset += 4;
            for (var i = 0; i < _graphCnt; i++)
            {
                int cnt = BitConverter.ToInt32(arr, offset);
                offset += 4;
                _graphPointCntList.Add(cnt);
                for (var j = 0; j < cnt; j++)
                {
                    _actualPointList.Add(new Point(BitConverter.ToSingle(arr, offset) * ratio, BitConverter.ToSingle(arr, offset + 4) * ratio));
                    offset += 8;
                }
            }
        }

        /// <summary>
        /// Four zero bytes: an int count of 0.
        /// </summary>
        private byte[] HoleToArray()
        {
            List<byte> bytes = new List<byte>();
            bytes.AddRange(BitConverter.GetBytes(0));
            return bytes.ToArray();
        }

        /// <summary>
        /// Position is the box centre measured from the canvas centre, divided by the preview size;
        /// size is the extent over the preview size plus 0.01, all rounded to 3 places. Canvas 1000
        /// × 600, preview 800 × 450 and box (300,150)–(700,450) give position (0,0), sizeX 0.51 and
        /// sizeY 0.677. Face mode keeps its values unchanged.
        /// </summary>
        private void CalcPosAndSize()
        {
            if (_rectPointList.Count == 0)
            {
                return;
            }

            if (_IsSegmentationTrackEnable == 1 && _IsSegmentationFinished == 1)
            {
                return;
            }

            Point rectTLPoint = new Point((_rectPointList[0].X + _rectPointList[2].X) / 2, (_rectPointList[0].Y + _rectPointList[2].Y) / 2);
            Point rectTL = _rectPointList[0];
            Point rectBR = _rectPointList[2];
            Point halfCanvasSize = new Point(MaskCanvas.ActualWidth / 2, MaskCanvas.ActualHeight / 2);
            Size previewSize = GetPreviewContentSize();
            _positionX = Math.Round((rectTLPoint.X - halfCanvasSize.X) / previewSize.Width, 3);
            _positionY = Math.Round((rectTLPoint.Y - halfCanvasSize.Y) / previewSize.Height, 3);
            _sizeX = Math.Round((rectBR.X - rectTL.X) / previewSize.Width + _minRectangleSizeRatio, 3);
            _sizeY = Math.Round((rectBR.Y - rectTL.Y) / previewSize.Height + _minRectangleSizeRatio, 3);
        }

        /// <summary>
        /// Rounds to 0.001, adding 0.001 only when v exceeds the rounded value by more than half a
        /// unit; 0.1236 gives 0.124.
        /// </summary>
        private double GetPathPointTruncateDouble(double v)
        {
            // 对这组路径点规整（三位数）使仿射后路径点更接近直线
            double truncVal = Math.Round(v, 3); //并设置称为3位数的最小单位0.001；
            if (v - truncVal > 0.0005)
            {
                truncVal += 0.001;
            }

            return truncVal;
        }

        /// <summary>
        /// Canvas point, then preview-content point, then rounded, then normalized with the current
        /// position and size.
        /// </summary>
        private void GetPathPoint()
        {
            _pathPointList.Clear();
            Size previewSize = GetPreviewContentSize();
            for (var i = 0; i < _actualPointList.Count; i++)
            {
                // 【前端传入路径点规整】
                var pathPoint = ConvertCanvasToPreviewContent(false, _actualPointList[i]);
                
                // 得到前端传入的规整路径点
                var anglePoint = new Point(GetPathPointTruncateDouble(pathPoint.X), GetPathPointTruncateDouble(pathPoint.Y));
                var pathPointConvert = GraphicsHelper.ConvertToPercentPoint(anglePoint, _positionX, _positionY, _sizeX, _sizeY, previewSize.Width, previewSize.Height);
                _pathPointList.Add(pathPointConvert);
            }
        }

        /// <summary>
        /// Inverse of GetPathPoint, without rounding; it depends on _positionX, _positionY, _sizeX
        /// and _sizeY matching the ones used when the path was made.
        /// </summary>
        private void GetActualPoint()
        {
            _actualPointList.Clear();
            Size previewSize = GetPreviewContentSize();
            for (var i = 0; i < _pathPointList.Count; i++)
            {
                var actualPoint = GraphicsHelper.ConvertToAxisPoint(_pathPointList[i], _positionX, _positionY, _sizeX, _sizeY, previewSize.Width, previewSize.Height);
                actualPoint = ConvertCanvasToPreviewContent(true, actualPoint);
                _actualPointList.Add(actualPoint);
            }
        }

        /// <summary>
        /// Axis-aligned bounding box of the unrotated points, widened to the minimum size by moving
        /// the right and bottom edges; a flat horizontal line gets a height of the minimum. An
        /// empty point list leaves the old box in place.
        /// </summary>
        private void GetRectPoint()
        {
            if (_actualPointList.Count == 0)
            {
                return;
            }
            Size previewSize = GetPreviewContentSize();
            double left = _actualPointList[0].X, top = _actualPointList[0].Y, right = _actualPointList[0].X, bottom = _actualPointList[0].Y;

            for (var i = 1; i < _actualPointList.Count; i++)
            {
                if (_actualPointList[i].X < left)
                    left = _actualPointList[i].X;
                if (_actualPointList[i].X > right)
                    right = _actualPointList[i].X;
                if (_actualPointList[i].Y < top)
                    top = _actualPointList[i].Y;
                if (_actualPointList[i].Y > bottom)
                    bottom = _actualPointList[i].Y;
            }

            double minWidth = (_minRectangleSizeRatio * previewSize.Width) < _minRectangleSize ? _minRectangleSize : (_minRectangleSizeRatio * previewSize.Width);
            double minHeight = (_minRectangleSizeRatio * previewSize.Height) < _minRectangleSize ? _minRectangleSize : (_minRectangleSizeRatio * previewSize.Height);

            if (right - left < minWidth)
            {
                right = left + minWidth;
            }
            if (bottom - top < minHeight)
            {
                bottom = top + minHeight;
            }

            Point tl = new Point(left, top);
            Point tr = new Point(right, top);
            Point br = new Point(right, bottom);
            Point bl = new Point(left, bottom);

            _rectPointList.Clear();
            _rectPointList.Add(tl);
            _rectPointList.Add(tr);
            _rectPointList.Add(br);
            _rectPointList.Add(bl);
        }

        /// <summary>
        /// Returns (0,0) when there is no box; by default the box is rebuilt from the points first.
        /// </summary>
        private Point GetCenterPoint(bool isNeedRecalRectPoint = true)
        {
            double xCenter = 0, yCenter = 0;
            if (isNeedRecalRectPoint == true)
            {
                GetRectPoint();
            }

            if (_rectPointList.Count == 4)
            {
                xCenter = (_rectPointList[0].X + _rectPointList[2].X) / 2;
                yCenter = (_rectPointList[0].Y + _rectPointList[2].Y) / 2;
            }
            return new Point(xCenter, yCenter);

        }

        /// <summary>
        /// Display positions: each point is rotated by minus the angle about the box centre.
        /// </summary>
        public List<Point> GetActualPointAfterRotate()
        {
            var pList = new List<Point>();
            var center = GetCenterPoint();
            var angle = _rotate / 180.0 * Math.PI;
            for (var i = 0; i < _actualPointList.Count; i++)
            {
                var p = GraphicsHelper.RotatePoint(_actualPointList[i], -angle, center);
                pList.Add(p);
            }

            return pList;
        }

        /// <summary>
        /// An index past the list returns (0,0).
        /// </summary>
        public Point GetActualPointAfterRotate(int pointIndex)
        {
            var center = GetCenterPoint();
            var angle = _rotate / 180.0 * Math.PI;
            if (_actualPointList.Count <= pointIndex)
            {
                return new Point();
            }
            return GraphicsHelper.RotatePoint(_actualPointList[pointIndex], -angle, center);
        }

        /// <summary>
        /// Uses the stored box without rebuilding it, so corners being dragged keep their current
        /// values.
        /// </summary>
        private List<Point> GetRectPointAfterRotate()
        {
            var pList = new List<Point>();
            var angle = _rotate / 180.0 * Math.PI;
            var center = GetCenterPoint(false);
            for (var i = 0; i < _rectPointList.Count; i++)
            {
                var p = GraphicsHelper.RotatePoint(_rectPointList[i], -angle, center);
                pList.Add(p);
            }
            return pList;
        }

        /// <summary>
        /// Renders the mask with its feather into a BGRA bitmap at preview size through the native
        /// renderer. Returns null when hidden, while scrubbing, at zero size, or in replace mode
        /// without a pending refresh.
        /// </summary>
        public BitmapSource GetFeatherImage(bool isFilled = true)
        {
            if (IsDisplayEffect == false || MaskCanvas.PreviewView.MaskModel.IsScrubbing == true)
            {
                return null;
            }
            if (_isNeedRefreshGraph == false && IsInReplaceMode == true)
            {
                return null;
            }
            if (_isNeedRefreshGraph == true)
            {
                _isNeedRefreshGraph = false;
            }
            Size previewSize = GetPreviewContentSize();
            int width = (int)previewSize.Width;
            int height = (int)previewSize.Height;

            if (width == 0 || height == 0)
            {
                return null;
            }

            // A pending reset from a reload or resize is applied only after the eraser finished a
            // stroke, and clears all three flags.
            if (_isChangePathByEraser && _isCurEraseCompleted == true)
            {
                if (_isDocumentCallBack || _needResetMask)
                {
                    _isDocumentCallBack = false;
                    _needResetMask = false;
                    _isCurEraseCompleted = false;
                    ResetMask();
                }
            }

            if (isFilled == true)
            {
                GetActualPoint();       //切换图片时会丢失_actualPointList部分数据, 原因未知, 暂时通过这种方式解决。

                GetRectPoint();
                _pFeatherData.ResizeBuf(previewSize.Width, previewSize.Height);
            }

            List<byte> paramList = new List<byte>();
            // Face mode passes identity position and size, since its points already sit in place.
            if (_IsSegmentationTrackEnable == 1 && _IsSegmentationFinished == 1)
            {
                paramList.AddRange(BitConverter.GetBytes(0.00f));
                paramList.AddRange(BitConverter.GetBytes(0.00f));
                paramList.AddRange(BitConverter.GetBytes(100f));
                paramList.AddRange(BitConverter.GetBytes(100f));
            }
            else
            {
                paramList.AddRange(BitConverter.GetBytes((float)(_positionX * 100.0)));
                paramList.AddRange(BitConverter.GetBytes((float)(-_positionY * 100.0)));
                paramList.AddRange(BitConverter.GetBytes((float)(_sizeX * 100.0)));
                paramList.AddRange(BitConverter.GetBytes((float)(_sizeY * 100.0)));
            }

            // Rotation and feather are truncated to ints; 12.7 degrees becomes 12.
            paramList.AddRange(BitConverter.GetBytes((int)_rotate));
            paramList.AddRange(BitConverter.GetBytes((int)_feather));

            paramList.AddRange(BitConverter.GetBytes(width));
            paramList.AddRange(BitConverter.GetBytes(height));

            double groupPosX = 0.0;
            double groupPosY = 0.0;
            GetSelectedGroupPosXY(ref groupPosX, ref groupPosY);
            paramList.AddRange(BitConverter.GetBytes((float)(groupPosX * 100.0)));
            paramList.AddRange(BitConverter.GetBytes((float)(groupPosY * 100.0)));
            // Then each ring's count followed by its normalized points, and a closing zero int.
            paramList.AddRange(BitConverter.GetBytes(_graphCnt));

            int offset = 0;
            for (var i = 0; i < _graphCnt; i++)
            {
                paramList.AddRange(BitConverter.GetBytes(_graphPointCntList[i]));
                int newOffset = offset + _graphPointCntList[i];
                for (var j = offset; j < newOffset; j++)
                {
                    paramList.AddRange(BitConverter.GetBytes((float)_pathPointList[j].X));
                    paramList.AddRange(BitConverter.GetBytes((float)_pathPointList[j].Y));
                }
                offset = newOffset;
            }
            paramList.AddRange(BitConverter.GetBytes(0));
            GraphCalculate_MaskTools_SurroundFeather(height, width, 5, paramList.ToArray(), _pFeatherData.Buf, isFilled, 0, 0, null);

            // Four bytes per BGRA pixel, so a 1920-wide preview gives a stride of 7680.
            int pitch = width * 4;
            return BitmapSource.Create(width, height, 96, 96, PixelFormats.Bgra32, null, _pFeatherData.Buf, pitch);
        }

        /// <summary>
        /// Makes the shape from a face: the given one, or else the face for the current position.
        /// The contours are rasterized with the ratios and offsets, traced back into rings, and
        /// converted to canvas points. A zero preview size leaves the lists untouched; a missing
        /// face leaves them empty.
        /// </summary>
        private void FaceInfosToActualPath(MontionFaceInfo faceInfo = null, List<MontionFaceInfo> faces = null)
        {
            Size previewSize = GetPreviewContentSize();
            int width = (int)previewSize.Width;
            int height = (int)previewSize.Height;

            if (width == 0 || height == 0)
            {
                return;
            }

            _graphCnt = 0;
            _graphPointCntList.Clear();
            _pathPointList.Clear();
            _actualPointList.Clear();

            if (null == faceInfo)
            {
                if (null == faces)
                {
                    faceInfo = GraphFaceHelper.GetCurrentFaceInfo(_faces, _Modify_faces, Position);
                }
                else
                {
                    faceInfo = GraphFaceHelper.GetCurrentFaceInfo(faces, _Modify_faces, Position);
                }
            }

            if (null == faceInfo)
            {
                return;
            }
            var array = GraphFaceHelper.ConvertMontionFaceInfoToContoursArray(faceInfo);
            var orignalArray = new byte[width * height];
            GraphCalculate_GetMaskByFaceInfoContours(orignalArray, height, width, array, _height_ratio, _width_ratio, _sizeX, _sizeY, (_positionX + _image_positionX), (_positionY + _image_positionY));

            int length = 0;
            GraphCalculate_GetFaceInfoContours(orignalArray, height, width, ref length, null);
            if (length <= 0)
            {
                return;
            }
            var maskContours = new byte[length];
            GraphCalculate_GetFaceInfoContours(orignalArray, height, width, ref length, maskContours);

            var points = GraphFaceHelper.ConvertArrayToContours(maskContours);
            if (points != null)
            {
                _graphCnt = points.Count;
                foreach (var item in points)
                {
                    _graphPointCntList.Add(item.Count);
                    foreach (var subItem in item)
                    {
                        _pathPointList.Add(new Point((float)subItem.X, (float)subItem.Y));
                    }
                }
            }

            // Traced contours are already in preview space, so identity position and size are
            // used.
            for (var i = 0; i < _pathPointList.Count; i++)
            {
                var actualPoint = GraphicsHelper.ConvertToAxisPoint(_pathPointList[i], 0, 0, 1.0, 1.0, width, height);
                actualPoint = ConvertCanvasToPreviewContent(true, actualPoint);
                _actualPointList.Add(actualPoint);
            }
        }

        /// <summary>
        /// Deletes the current modify source, if any, and writes the empty GUID's bytes to the
        /// modify-source parameter at time 0.
        /// </summary>
        private void DeleteModifyPath(List<OperatorInterpolationAction> list, InterpolationTypes interpolation)
        {
            OperatorInterpolationAction action = new OperatorInterpolationAction();
            action.type = OperatorInterpolationActionType.AddKeyframe;
            action.ParameterID = EffectGuidParameterIDs.MaskParameterID_ModifySourcePath;
            if(_Modify_Guid.Equals(Guid.Empty) == false)
            {
                MaskCanvas.PreviewView.MaskModel.DeleteStaticSource(_Modify_Guid);
            }
            _Modify_Guid = Guid.Empty;
            action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<byte[]>(ParameterType.ByteArray, _Modify_Guid.ToByteArray()), 0) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_ABSOLUTE }, null, interpolation);
            list.Add(action);
        }

        /// <summary>
        /// Publishes _Modify_faces as a new static source under a fresh GUID, replacing the old
        /// one, and writes that GUID to the modify-source parameter at time 0.
        /// </summary>
        private void UpdataModifyPath(List<OperatorInterpolationAction> list, InterpolationTypes interpolation)
        {
            OperatorInterpolationAction action = new OperatorInterpolationAction();
            action.type = OperatorInterpolationActionType.AddKeyframe;
            action.ParameterID = EffectGuidParameterIDs.MaskParameterID_ModifySourcePath;
            MaskCanvas.PreviewView.MaskModel.DeleteStaticSource(_Modify_Guid);
            _Modify_Guid = Guid.NewGuid();
            var guidBytes = new ParameterPoint(new TypedParameterValue<byte[]>(ParameterType.ByteArray, _Modify_Guid.ToByteArray()), 0);
            MaskCanvas.PreviewView.MaskModel.SetStaticSource(_Modify_Guid, GraphFaceHelper.ConvertMontionFaceInfosToArray(_Modify_faces, MaskCanvas.PreviewView.MaskModel.FrameLength));
            guidBytes.ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_ABSOLUTE ;
            action.key = new Keyframe(guidBytes, null, interpolation);
            list.Add(action);
        }

        /// <summary>
        /// Reloads faces only when the parameter holds 16 bytes naming a GUID different from the
        /// cached one; otherwise faces and guid keep their values.
        /// </summary>
        void GetFacesFromParam(ref List<MontionFaceInfo> faces, ref Guid guid, int ID)
        {
            var data = GetValue<byte[]>(ID);
            if (data != null)
            {
                if (data.Length == 16)
                {
                    var IDGuid = new Guid(data);
                    if (IDGuid.Equals(guid) == false)
                    {
                        guid = IDGuid;

                        var staticSourceHelper = PublicInterface.Get<IStaticSourceHelper>();
                        var staticData = staticSourceHelper.GetStaticSource(guid);
                        faces = GraphFaceHelper.ConvertArrayToMontionFaceInfos(staticData);
                    }
                }
            }
        }
    }
}
