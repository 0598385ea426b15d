/*
 * Keeps a dropper-picked mask as one byte per pixel in _data and keeps it in step with an
 * operator's keyframed parameters. A click goes to GetShapeMask, which asks GraphCalculate.dll for
 * a tolerance-based pick on the preview image. AddPoint, RemovePoint and UnionMaskShape merge that
 * pick into _data, and UpdateGraph then redraws and rebuilds the contours. AsynToProperty writes
 * the tolerance, modes, offsets and a small path record (size plus a Guid) to the operator;
 * GetStaticSource supplies the compressed pixels stored under that Guid, and ArrayToPath reads
 * both back. Shift-hover requests a highlight that the per-frame Rendering handler builds at most
 * once per frame, and GetOriMask must run before ModifyDiscard so there is a snapshot to restore.
 */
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
using Braveren.TaltaNia.Commands.Sequence;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// A mask graph whose shape is a raster rather than a point list. The IGraph handle members are
    /// inert, and editing goes through AddPoint, RemovePoint, UnionMaskShape and the eraser
    /// methods.
    /// </summary>
    internal class MaskGraphDropper : MaskGraphBase
    {
        /// <summary>
        /// One byte per pixel, stored row by row. The code that reads it expects Length ==
        /// _dataWidth * _dataHeight, and AddPoint and RemovePoint rescale it to the size of each
        /// new pick before merging.
        /// </summary>
        private byte[] _data = new byte[0];
        private int _dataWidth;
        private int _dataHeight;

        /// <summary>
        /// The default of 10 matches the fallback that GetParameterFromIOP and GetOriMask use when
        /// the tolerance parameter is absent. The value reaches the native pick as an int.
        /// </summary>
        private double _tolerance = 10;
        private bool _isHighLight;
        private BitmapSource _highLightImg;
        /// <summary>
        /// Holds the selected group position captured at construction, or as read back from the
        /// operator. RefreshHL and GetDropperImage shift the drawn mask by the group's current
        /// position plus _imagePositionX/Y, minus this baseline.
        /// </summary>
        private double _imageGroupX = 0;
        private double _imageGroupY = 0;
        private double _imagePositionX = 0;
        private double _imagePositionY = 0;
        /// <summary>
        /// Names the static source that holds the compressed pixels. ArrayToPath2 reloads _data
        /// only when this id or the stored size differs from the record.
        /// </summary>
        private Guid _dataId;

        /// <summary>
        /// Snapshot filled by GetOriMask and restored by ModifyDiscard. These initial values matter
        /// only if ModifyDiscard runs before any GetOriMask.
        /// </summary>
        private double _backuptolerance = 0;
        private bool _backupisCompleteGraph = false;
        private bool _backupisDisplayEffect = true;
        private double _backupimagePositionX = 1;
        private double _backupimagePositionY = 0;
        private double _backupimageGroupX = 0;
        private double _backupimageGroupY = 0; 
        /// <summary>
        /// The raw path parameter captured by GetOriMask. AsynToProperty(true) writes it back
        /// unchanged, and RestDiscardData clears it.
        /// </summary>
        private byte[] _discardArray;

        /// <summary>
        /// Contours in canvas coordinates, rebuilt by CalculateContors on each UpdateGraph. DrawEnd
        /// hands each list to the container polygon.
        /// </summary>
        public List<List<Point>> ActualContorsPointList
        {
            get
            {
                return _actualContorsPointList;
            }
        }

        public double Tolerance
        {
            get
            {
                return _tolerance;
            }
            set
            {
                _tolerance = value;
            }
        }

        List<double> _eraserAxisXList = new List<double>();
        /// <summary>
        /// Per-stroke eraser radii in preview pixels, filled by callers through this getter and its
        /// Y counterpart. Entry i is paired with stroke i in _actualPointList.
        /// </summary>
        public List<double> EraserAxisXList
        {
            get
            {
                return _eraserAxisXList;
            }
        }

        List<double> _eraserAxisYList = new List<double>();
        public List<double> EraserAxisYList
        {
            get
            {
                return _eraserAxisYList;
            }
        }

        private List<double> _eraserAxisXPercentList = new List<double>();
        private List<double> _eraserAxisYPercentList = new List<double>();
        /// <summary>
        /// _actualPointList holds eraser strokes in canvas coordinates. _pathPointList holds the
        /// same strokes as 0..1 fractions of the preview content and is rebuilt from them by
        /// GetPathPoint.
        /// </summary>
        private List<List<Point>> _actualPointList = new List<List<Point>>();
        private List<List<Point>> _pathPointList = new List<List<Point>>();

        private List<List<Point>> _actualContorsPointList = new List<List<Point>>();
        private MaskPreviewView _MaskPreviewView;
        /// <summary>
        /// These fields pass a highlight request from HighLightDrop to the Rendering handler. The
        /// Require flag marks pending work, and the Imging flag blocks re-entry while RefreshHL
        /// runs.
        /// </summary>
        private Point _hlPoint;
        private bool _RefreshHighlightImgRequire;
        private bool _RefreshHighlightImging;

        /// <summary>
        /// Native mask routines, each taking rows (height) before columns (width). The calls here
        /// that pass an int[] out-length are made twice: first with a null buffer so that outLen[0]
        /// receives the needed size, then with a buffer of that size.
        /// </summary>
        [DllImport("GraphCalculate.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern bool GraphCalculate_MaskTools_SurroundFeather(int nRows, int nCols,
            int nObjType,
            byte[] pObjData,
            byte[] pFeatherZoneData,
            bool isFilled,
            int nImageRows, int nImageCols, byte[] pInImageData,
            byte[] pOutData,
            byte[] pDropperRegion
            );

        [DllImport("GraphCalculate.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern bool GraphCalculate_MaskTools_GetDropper(int nRows, int nCols, byte[] pObjData, int nObjType, double x, double y, int tolerance, byte[] pOutData, float[] boundary, int matchMode, bool bContiguous);

        [DllImport("GraphCalculate.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern bool GraphCalculate_MaskTools_UnionMask(byte[] refMask, byte[] srcMask, int nRows, int nCols, int unionType, byte[] maskUnion);

        [DllImport("GraphCalculate.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern bool GraphCalculate_MaskTools_Resize(int nRows, int nCols, byte[] pObjData, int tRows, int tCols, byte[] pOutData);

        [DllImport("GraphCalculate.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern bool GraphCalculate_MaskUtils_CompressData(int inLen, byte[] inData, int[] outLen, byte[] outData);

        [DllImport("GraphCalculate.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern bool GraphCalculate_MaskUtils_DecompressData(int inLen, byte[] inData, int[] outLen, byte[] outData);

        [DllImport("GraphCalculate.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern bool GraphCalculate_MaskTools_InvertMask(int nRows, int nCols, byte[] maskData, float[] boundary);

        [DllImport("GraphCalculate.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern bool GraphCalculate_MaskTools_GetAlphaChannels(int nRows, int nCols, byte[] pInData, byte[] pOutData);

        [DllImport("GraphCalculate.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern bool GraphCalculate_MaskTools_GetContours(int nRows, int nCols, int nChs, byte[] inImg, byte[] outContours, int[] nOutSize, double deltaX, double deltaY);

        /// <summary>
        /// Stores the operator, time range and initial mask, captures the current group position as
        /// the baseline for later offsets, and writes every parameter to the operator at once. The
        /// Rendering hook stays attached until StopRendering is called. _MaskPreviewView is set
        /// only when the parent is a MaskDrawingCanvas, and GetShapeMask relies on it.
        /// </summary>
        public MaskGraphDropper(DrawingCanvasBase parent, IOperatorProperty iop, MTime position, MTime duration, int width, int height, byte[] data, double tolerance)
            : base(parent)
        {
            _iop = iop;
            _iop.Duration = duration;
            _position = position;
            _effectDuration = duration;

            _dataWidth = width;
            _dataHeight = height;
            _data = data;
            _tolerance = tolerance;

            GetSelectedGroupPosXY(ref _imageGroupX, ref _imageGroupY);
            AsynToProperty();
            CompositionTarget.Rendering += new EventHandler(CompositionTarget_Rendering);

            if (ParentDrawingCanvas is MaskDrawingCanvas mdc)
            {
                _MaskPreviewView = mdc.DataContext as MaskPreviewView;
            }
        }

        /// <summary>
        /// Builds the shift-hover preview. It picks a mask at _hlPoint, merges the stored mask into
        /// that pick with union mode 2, scales the result to the preview content size, and has
        /// SurroundFeather with object type 4 render it as a BGRA image with the group offset
        /// applied. Any failed step returns early and leaves the previous highlight image as it
        /// was.
        /// </summary>
        void RefreshHL()
        {
            Point p = _hlPoint;

            Size correctSize = GetPreviewContentSize();
            int correctWidth = (int)correctSize.Width;
            int correctHeight = (int)correctSize.Height;

            // A zero-sized preview would produce zero-length buffers, so nothing is built.
            if (correctWidth == 0 || correctHeight == 0)
            {
                return;
            }

            int width = 0;
            int height = 0;
            byte[] objData = GetShapeMask(p, ref width, ref height);

            // The pick must hold one byte per pixel of the source image; otherwise it is not
            // passed to the native union.
            if (objData == null || objData.Length != width * height)
            {
                return;
            }

            // Only widths are compared. When they differ, the stored mask is rescaled into a fresh
            // buffer, so _data itself is left as it is and the highlight does not alter the real
            // mask.
            byte[] earsedData = _data;
            if (_dataWidth != width)
            {
                earsedData = new byte[width * height];
                if (!GraphCalculate_MaskTools_Resize(_dataHeight, _dataWidth, _data, height, width, earsedData))
                {
                    return;
                }
            }
            // The result is written into objData (the pick), while _data or its rescaled copy
            // stays the reference operand.
            if (!GraphCalculate_MaskTools_UnionMask(earsedData, objData, height, width, 2, objData))
            {
                return;
            }

            if (width != correctWidth || height != correctHeight)
            {

                byte[] maskData_out = new byte[correctWidth * correctHeight];
                if (!GraphCalculate_MaskTools_Resize(height, width, objData, correctHeight, correctWidth, maskData_out))
                {
                    return;
                }
                objData = maskData_out;
            }

            byte[] output_data = new byte[correctWidth * correctHeight * 4];

            List<byte> prarms = new List<byte>();
            double selectedGroupPosX = 0;
            double selectedGroupPosY = 0;
            GetSelectedGroupPosXY(ref selectedGroupPosX, ref selectedGroupPosY);
            // The offset is sent in percent of the content size. For example, selected group X
            // 0.1, image position 0.05 and baseline group 0.1 give (0.1 + 0.05 - 0.1) * 100 = 5.0,
            // sent as a float.
            prarms.AddRange(BitConverter.GetBytes((float)((selectedGroupPosX + _imagePositionX - _imageGroupX) * 100)));
            prarms.AddRange(BitConverter.GetBytes((float)((selectedGroupPosY + _imagePositionY - _imageGroupY) * 100)));

            if (!GraphCalculate_MaskTools_SurroundFeather(correctHeight, correctWidth,
                4,
                prarms.ToArray(),
                output_data,
                true,
                correctHeight, correctWidth, objData, null, null))
            {
                return;
            }
            // The bitmap is created and the graph refreshed inside Dispatcher.Invoke, which waits
            // until the delegate has run on the dispatcher's thread.
            Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate
                {
                    // The stride is width * 4 because the output buffer holds four bytes per
                    // pixel, matching Bgra32.
                    _highLightImg = BitmapSource.Create(correctWidth, correctHeight, 96, 96, PixelFormats.Bgra32, null, output_data, correctWidth * 4);
                    _isHighLight = true;
                    UpdateGraph();
                }));
        }
        /// <summary>
        /// Detaches the per-frame handler that the constructor attached, once the dropper is
        /// removed from its canvas.
        /// </summary>
        public void StopRendering()
        {
            CompositionTarget.Rendering -= CompositionTarget_Rendering;
        }
        /// <summary>
        /// Runs once per rendered frame, so many HighLightDrop calls between frames collapse into
        /// one RefreshHL for the latest point. The request flag is cleared before the work, so a
        /// request that arrives during RefreshHL triggers another pass next frame. The busy flag
        /// makes a frame that arrives during a pass return at once.
        /// </summary>
        public void CompositionTarget_Rendering(object sender, EventArgs e)
        {
            if (_RefreshHighlightImging)
                return;
            if (_RefreshHighlightImgRequire)
            {
                _RefreshHighlightImgRequire = false;
                _RefreshHighlightImging = true;
                RefreshHL();
                _RefreshHighlightImging = false;
            }
        }

        /// <summary>
        /// The parameterless form writes the live path built by PathToArray, not the discard
        /// snapshot.
        /// </summary>
        public override void AsynToProperty()
        {
            AsynToProperty(false);
        }

        /// <summary>
        /// Writes eleven SetValue actions, each keyed at _position as absolute time, then replaces
        /// _iop with the operator that ModifyOperator returns. Flags, tolerance and the path use
        /// hold interpolation; positions and group offsets use linear. Doubles are stored times 100
        /// and the Y position is negated, so GetParameterFromIOP divides by 100 and negates Y to
        /// round-trip: _imagePositionY 0.25 is stored as -25 and read back as 0.25.
        /// </summary>
        public void AsynToProperty(bool discard)
        {
            IOperatorPropertyHelper opHelper = PublicInterface.Get<IOperatorPropertyHelper>();
            List<OperatorInterpolationAction> actionList = new List<OperatorInterpolationAction>();

            OperatorInterpolationAction action;

            action = new OperatorInterpolationAction();
            action.type = OperatorInterpolationActionType.SetValue;
            action.ParameterID = EffectGuidParameterIDs.MaskParameterID_ToleranceID;
            // Tolerance is stored as Int32, so Convert.ToInt32 rounds a fractional value such as
            // 10.6 to 11.
            action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<int>(ParameterType.Int32, Convert.ToInt32(_tolerance)), new MTime((double)_position))
            {
                ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_ABSOLUTE,
            }, null, InterpolationTypes.hold, TimeInterpolation.linear);
            actionList.Add(action);

            action = new OperatorInterpolationAction();
            action.type = OperatorInterpolationActionType.SetValue;
            action.ParameterID = EffectGuidParameterIDs.MaskParameterID_PathID;
            // With discard set, the bytes captured by GetOriMask are written unchanged. Otherwise
            // a fresh record from PathToArray carries the current size and _dataId.
            if (discard)
            {
                action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<byte[]>(ParameterType.Binary, _discardArray), new MTime((double)_position))
                {
                    ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_ABSOLUTE,
                }, null, InterpolationTypes.hold, TimeInterpolation.linear);
            }
            else
            {
                action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<byte[]>(ParameterType.Binary, PathToArray()), new MTime((double)_position))
                {
                    ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_ABSOLUTE,
                }, null, InterpolationTypes.hold, TimeInterpolation.linear);
            }
            actionList.Add(action);

            action = new OperatorInterpolationAction();
            action.type = OperatorInterpolationActionType.SetValue;
            action.ParameterID = EffectGuidParameterIDs.MaskParameterID_CompleteID;
            action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<int>(ParameterType.Int32, Convert.ToInt32(IsCompleteGraph)), new MTime((double)_position))
            {
                ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_ABSOLUTE,
            }, null, InterpolationTypes.hold, TimeInterpolation.linear);
            actionList.Add(action);

            action = new OperatorInterpolationAction();
            action.type = OperatorInterpolationActionType.SetValue;
            action.ParameterID = OperatorIDs.MaskGraphCommonID_IsDisplayEffect;
            action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<int>(ParameterType.Int32, Convert.ToInt32(IsDisplayEffect)), new MTime((double)_position))
            {
                ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_ABSOLUTE,
            }, null, InterpolationTypes.hold, TimeInterpolation.linear);
            actionList.Add(action);

            action = new OperatorInterpolationAction();
            action.type = OperatorInterpolationActionType.SetValue;
            action.ParameterID = OperatorIDs.MaskGraphCommonID_PositionX;
            action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, _imagePositionX * 100), new MTime((double)_position))
            {
                ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_ABSOLUTE,
            }, null, InterpolationTypes.linear, TimeInterpolation.linear);
            actionList.Add(action);

            action = new OperatorInterpolationAction();
            action.type = OperatorInterpolationActionType.SetValue;
            action.ParameterID = OperatorIDs.MaskGraphCommonID_PositionY;
            action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, -_imagePositionY * 100), new MTime((double)_position))
            {
                ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_ABSOLUTE,
            }, null, InterpolationTypes.linear, TimeInterpolation.linear);
            actionList.Add(action);

            action = new OperatorInterpolationAction();
            action.type = OperatorInterpolationActionType.SetValue;
            action.ParameterID = OperatorIDs.MaskGraphCommonID_ImageGroupX;
            action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, _imageGroupX * 100), new MTime((double)_position))
            {
                ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_ABSOLUTE,
            }, null, InterpolationTypes.linear, TimeInterpolation.linear);
            actionList.Add(action);

            action = new OperatorInterpolationAction();
            action.type = OperatorInterpolationActionType.SetValue;
            action.ParameterID = OperatorIDs.MaskGraphCommonID_ImageGroupY;
            action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, _imageGroupY * 100), new MTime((double)_position))
            {
                ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_ABSOLUTE,
            }, null, InterpolationTypes.linear, TimeInterpolation.linear);
            actionList.Add(action);

            action = new OperatorInterpolationAction();
            action.type = OperatorInterpolationActionType.SetValue;
            action.ParameterID = OperatorIDs.MaskGraphCommonID_IsInReplaceMode;
            action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<int>(ParameterType.Int32, Convert.ToInt32(IsInReplaceMode)), new MTime((double)_position))
            {
                ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_ABSOLUTE,
            }, null, InterpolationTypes.hold, TimeInterpolation.linear);
            actionList.Add(action);

            action = new OperatorInterpolationAction();
            action.type = OperatorInterpolationActionType.SetValue;
            action.ParameterID = OperatorIDs.MaskGraphCommonID_IsInModifyMode;
            action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<int>(ParameterType.Int32, Convert.ToInt32(IsInModifyMode)), new MTime((double)_position))
            {
                ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_ABSOLUTE,
            }, null, InterpolationTypes.hold, TimeInterpolation.linear);
            actionList.Add(action);

            action = new OperatorInterpolationAction();
            action.type = OperatorInterpolationActionType.SetValue;
            action.ParameterID = OperatorIDs.MaskGraphCommonID_IsInAutoAdvanceMode;
            action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<int>(ParameterType.Int32, Convert.ToInt32(IsInAutoAdvanceMode)), new MTime((double)_position))
            {
                ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_ABSOLUTE,
            }, null, InterpolationTypes.hold, TimeInterpolation.linear);
            actionList.Add(action);

            _iop = opHelper.ModifyOperator(IOP, actionList.ToArray(), MTime.Zero, true);
        }

        public override void Draw(DrawingContext drawingContext)
        {
            DrawDropper(drawingContext);
        }

        /// <summary>
        /// A canvas resize changes the preview content size, so the drawing and the canvas-space
        /// contours are rebuilt.
        /// </summary>
        public override void OnDrawCanvasSizeChanged(SizeChangedInfo sizeInfo)
        {
            UpdateGraph();
        }

        /// <summary>
        /// Dropping the snapshot makes MaskEqual return true until GetOriMask captures a new one.
        /// </summary>
        public void RestDiscardData()
        {
            _discardArray = null;
        }

        /// <summary>
        /// After the redraw, CalculateContors rebuilds the outline list from the current _data, so
        /// each edit that ends here also gets fresh contours.
        /// </summary>
        public override void UpdateGraph()
        {
            RefreshDrawing();

            //绘制轮廓
            CalculateContors();
        }

        /// <summary>
        /// Reverses AsynToProperty: doubles are divided by 100, PositionY is negated, int flags
        /// become bools, and a missing tolerance falls back to 10. SetModifyAndReplaceProperty runs
        /// after the three mode flags are read. The path is parsed last, and parsing it may reload
        /// _data from the static source.
        /// </summary>
        protected override void GetParameterFromIOP()
        {
            _tolerance = GetValue<int>(EffectGuidParameterIDs.MaskParameterID_ToleranceID, 10);
            IsCompleteGraph = Convert.ToBoolean(GetValue<int>(EffectGuidParameterIDs.MaskParameterID_CompleteID, 0));
            IsDisplayEffect = GetValue<bool>(OperatorIDs.MaskGraphCommonID_IsDisplayEffect, true);
            _imagePositionX = GetValue<double>(OperatorIDs.MaskGraphCommonID_PositionX) / 100;
            _imagePositionY = -GetValue<double>(OperatorIDs.MaskGraphCommonID_PositionY) / 100;
            _imageGroupX = GetValue<double>(OperatorIDs.MaskGraphCommonID_ImageGroupX) / 100;
            _imageGroupY = GetValue<double>(OperatorIDs.MaskGraphCommonID_ImageGroupY) / 100;
            IsInReplaceMode = Convert.ToBoolean(GetValue<int>(OperatorIDs.MaskGraphCommonID_IsInReplaceMode, 0));
            IsInModifyMode = Convert.ToBoolean(GetValue<int>(OperatorIDs.MaskGraphCommonID_IsInModifyMode, 0));
            IsInAutoAdvanceMode = Convert.ToBoolean(GetValue<int>(OperatorIDs.MaskGraphCommonID_IsInAutoAdvanceMode, 0));
            SetModifyAndReplaceProperty();

            byte[] maskGraphArrayData = GetValue<byte[]>(EffectGuidParameterIDs.MaskParameterID_PathID);
            ArrayToPath(maskGraphArrayData);
        }

        /// <summary>
        /// Loads the same values as GetParameterFromIOP into both the live fields and the backups,
        /// and keeps the raw path bytes instead of parsing them. It does not read the replace,
        /// modify or auto-advance flags, so ModifyDiscard can only clear those, not restore them.
        /// </summary>
        public void GetOriMask()
        {
            _backuptolerance = _tolerance = GetValue<int>(EffectGuidParameterIDs.MaskParameterID_ToleranceID, 10);
            _backupisCompleteGraph = IsCompleteGraph = Convert.ToBoolean(GetValue<int>(EffectGuidParameterIDs.MaskParameterID_CompleteID, 0));
            _backupisDisplayEffect = IsDisplayEffect = GetValue<bool>(OperatorIDs.MaskGraphCommonID_IsDisplayEffect, true);
            _backupimagePositionX = _imagePositionX = GetValue<double>(OperatorIDs.MaskGraphCommonID_PositionX) / 100;
            _backupimagePositionY = _imagePositionY = -GetValue<double>(OperatorIDs.MaskGraphCommonID_PositionY) / 100;
            _backupimageGroupX = _imageGroupX = GetValue<double>(OperatorIDs.MaskGraphCommonID_ImageGroupX) / 100;
            _backupimageGroupY = _imageGroupY = GetValue<double>(OperatorIDs.MaskGraphCommonID_ImageGroupY) / 100;

            byte[] maskGraphArrayData = GetValue<byte[]>(EffectGuidParameterIDs.MaskParameterID_PathID);
            _discardArray = maskGraphArrayData;
        }

        /// <summary>
        /// Restores the snapshot taken by GetOriMask. Values go back first, then _data is rebuilt
        /// from the saved path bytes, then AsynToProperty(true) writes those exact bytes back so
        /// the stored path matches the original byte for byte, and finally the drawing is
        /// refreshed.
        /// </summary>
        public void ModifyDiscard(bool resetModify, bool resetReplace)
        {
            _tolerance = _backuptolerance;
            IsCompleteGraph = _backupisCompleteGraph;
            IsDisplayEffect = _backupisDisplayEffect;
            _imagePositionX = _backupimagePositionX;
            _imagePositionY = _backupimagePositionY;
            _imageGroupX = _backupimageGroupX;
            _imageGroupY = _backupimageGroupY;
            if (resetModify)
            {
                IsInModifyMode = false;
            }
            if (resetReplace)
            {
                IsInReplaceMode = false;
            }
            ArrayToPath(_discardArray);
            AsynToProperty(true);
            RefreshDrawing();
        }

        /// <summary>
        /// Compares the current path parameter with the snapshot byte by byte. A missing array on
        /// either side counts as equal, and a length difference counts as unequal. For the record
        /// PathToArray writes, this compares size and Guid, not pixels.
        /// </summary>
        public bool MaskEqual()
        {
            byte[] maskGraphArrayData = GetValue<byte[]>(EffectGuidParameterIDs.MaskParameterID_PathID);
            if (_discardArray == null || maskGraphArrayData == null)
            {
                return true;
            }
            bool isEqual = false;
            if (_discardArray.Length != maskGraphArrayData.Length)
            {
                return isEqual;
            }
            for (int i = 0; i < _discardArray.Length; i++)
            {
                if (_discardArray[i].Equals(maskGraphArrayData[i]))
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

        #region IGraph 成员

        /// <summary>
        /// The dropper has no handles or hit area of its own. Every point counts as inside, hit
        /// tests return an empty result, and Move and MoveHandleTo do nothing.
        /// </summary>
        public override bool Contains(Point point)
        {
            return true;
        }

        public override int HandleCount
        {
            get { return 0; }
        }

        public override Point GetHandle(int handleNumber)
        {
            return new Point(0, 0);
        }

        public override BraverenDrawHitResultStruct MakeHitTest(Point point)
        {
            return new BraverenDrawHitResultStruct();
        }

        public override void Move(double deltaX, double deltaY)
        {

        }

        public override GraphBase MoveHandleTo(Point point, ref int handleNumber)
        {
            return null;
        }

        public override Cursor GetHandleCursor(int handleNumber)
        {
            return null;
        }

        #endregion

        /// <summary>
        /// Draws only the shift-hover highlight, and only on a MaskDrawingCanvas while effects are
        /// shown and no scrubbing is under way.
        /// </summary>
        private void DrawDropper(DrawingContext drawingContext)
        {
            if (!(ParentDrawingCanvas is MaskDrawingCanvas parent) || !IsDisplayEffect || MaskCanvas.PreviewView.MaskModel.IsScrubbing)
            {
                return;
            }

            if (_isHighLight)
            {
                double selectedGroupPosX = 0;
                double selectedGroupPosY = 0;
                GetSelectedGroupPosXY(ref selectedGroupPosX, ref selectedGroupPosY);

                Size previewContentSize = GetPreviewContentSize();

                // Centres the content in the canvas, then shifts it by the group offset. For
                // example, canvas width 1000, content width 800 and group X 0.1 give (1000 - 800)
                // / 2 - 0.1 * 800 = 20.
                double startX = (MaskCanvas.ActualWidth - previewContentSize.Width) / 2 - (selectedGroupPosX) * previewContentSize.Width;
                double startY = (MaskCanvas.ActualHeight - previewContentSize.Height) / 2 - (selectedGroupPosY) * previewContentSize.Height;

                drawingContext.DrawImage(_highLightImg, new Rect(startX, startY, previewContentSize.Width, previewContentSize.Height));
            }
        }

        /// <summary>
        /// Parses the record PathToArray writes: bytes 1..4 hold the total length, byte 5 the
        /// checksum, then height, width and a Guid start at byte 6, and a closing 0xef byte ends
        /// it. It returns false when the layout does not match, so that ArrayToPath falls back to
        /// the older layout.
        /// </summary>
        private bool ArrayToPath2(byte[] arr)
        {
            int lenSize = 7;
            if (arr == null || arr.Length < lenSize)
            {
                return false;
            }
            int index = 1;
            int lenght = BitConverter.ToInt32(arr, index);//长度
            if (lenght <= 0)
            {
                return false;
            }
            index += 4;
            if (arr.Length < lenght)
            {
                return false;
            }
            // The end marker must sit at length - 1, so any bytes beyond the declared length are
            // ignored.
            if (arr[lenght - 1] != 0xef)
            {
                return false;
            }
            // The checksum is the byte sum of bytes 6..length-2, wrapping modulo 256, and must
            // equal byte 5 as PathToArray wrote it.
            byte sum = 0;
            for (int i = 6; i < lenght - 1; i++)
            {
                sum += arr[i];
            }
            if (arr[5] != sum) 
            {
                return false;
            }
            index++;

            int height = BitConverter.ToInt32(arr, index);//高
            index += 4;
            int width = BitConverter.ToInt32(arr, index);//宽
            index += 4;
            // For the 31-byte record that PathToArray writes, length - 15 is 16, exactly the size
            // of a Guid, copied from offset 14.
            byte[] guidArray = new byte[lenght - 15];
            Array.Copy(arr, index, guidArray, 0, lenght - 15);
            Guid guid = new Guid(guidArray);
            // The same Guid and size mean _data already holds these pixels, so the static source
            // is not read again.
            if (_dataId == guid && _dataWidth == width && _dataHeight == height)
            {
                return true;
            }
            else
            {
                _dataId = guid;
                IStaticSourceHelper staticSourceHelper = PublicInterface.Get<IStaticSourceHelper>();
                // The pixels live in a static source keyed by the Guid. When none is returned,
                // _dataId still changes, but _data and its size stay as they were, and the method
                // still reports true.
                byte[] decompressData = staticSourceHelper.GetStaticSource(_dataId);
                if (decompressData != null)
                {
                    int[] outlen = new int[1];
                    outlen[0] = -1;
                    GraphCalculate_MaskUtils_DecompressData(decompressData.Length, decompressData, outlen, null);
                    int len = width * height;
                    // The decompressed size must cover width * height; any extra bytes are ignored
                    // by the copy.
                    if (outlen[0] < len)
                    {
                        return false;
                    }

                    byte[] outarr = new byte[outlen[0]];
                    GraphCalculate_MaskUtils_DecompressData(decompressData.Length, decompressData, outlen, outarr);
                    if (_data.Length != len)
                    {
                        _data = new byte[len];
                    }
                    Array.Copy(outarr, _data, len);

                    _dataWidth = width;
                    _dataHeight = height;
                }
                return true;
            }
        }

        /// <summary>
        /// Tries the Guid record first and otherwise reads the older inline layout: a 4-byte
        /// height, a 4-byte width, then compressed pixels filling the rest of the array. An array
        /// shorter than eight bytes, or one that decompresses to fewer than width * height bytes,
        /// leaves _data unchanged.
        /// </summary>
        private void ArrayToPath(byte[] arr)
        {
            if (arr == null) return;
            if (ArrayToPath2(arr))
                return;

            // sizeof(ulong) is 8, the size of the two Int32 header fields.
            int lenSize = sizeof(ulong);
            if (arr.Length < lenSize) return;
            int index = 0;

            int height = BitConverter.ToInt32(arr, index);//高
            index += 4;
            int width = BitConverter.ToInt32(arr, index);//宽
            index += 4;

            // In this layout the size is committed only after decompression has filled _data.
            int decompress_length = arr.Length - lenSize;
            byte[] compress = new byte[decompress_length];
            for (int i = 0; i < decompress_length; i++)
            {
                compress[i] = arr[index + i];
            }
            int[] outlen = new int[1];
            outlen[0] = -1;
            GraphCalculate_MaskUtils_DecompressData(decompress_length, compress, outlen, null);
            int len = width * height;
            if (outlen[0] < len)
            {
                return;
            }

            byte[] outarr = new byte[outlen[0]];
            GraphCalculate_MaskUtils_DecompressData(decompress_length, compress, outlen, outarr);
            if (_data.Length != len)
            {
                _data = new byte[len];
            }
            for (int i = 0; i < len; i++)
            {
                _data[i] = outarr[i];
            }
            _dataWidth = width;
            _dataHeight = height;
        }

        /// <summary>
        /// Builds the 31-byte record that ArrayToPath2 reads: 0xee, the total length, the checksum,
        /// then height, width and _dataId, then 0xef. The pixels are not included; GetStaticSource
        /// supplies them under _dataId, and both methods scale the size the same way so the record
        /// matches the stored data. An empty or inconsistent mask yields a zero-length array.
        /// </summary>
        private byte[] PathToArray()
        {
            int height = _dataHeight;
            int width = _dataWidth;
            int len = width * height;

            if (_data == null || _data.Length != len || len == 0)
            {
                return new byte[0];
            }

            List<byte> prarms = new List<byte>();

            // The size is scaled so the shorter side is at most 800. A 2000 x 1000 mask gives
            // ratio 0.8 and a 1600 x 800 record, while a 1000 x 600 mask keeps its size because
            // 800 / 600 is above 1.
            float ratio = 800f / Math.Min(_dataHeight, _dataWidth);
            if (ratio < 1)
            {
                width = (int)(_dataWidth * ratio);
                height = (int)(_dataHeight * ratio);
                len = width * height;
            }

            prarms.AddRange(BitConverter.GetBytes(height));//高
            prarms.AddRange(BitConverter.GetBytes(width));//宽
            prarms.AddRange(_dataId.ToByteArray());

            // The checksum covers height, width and Guid only, as a wrapping byte sum. It lands at
            // index 5, and the payload starts at index 6.
            byte sum = 0;
            for (int i = 0; i < prarms.Count; i++)
            {
                sum += prarms[i];
            }

            int lenght = prarms.Count + 7;
            byte[] ret = new byte[lenght];
            ret[0] = 0xee;
            byte[] len_bytes = BitConverter.GetBytes(lenght);
            Array.Copy(len_bytes, 0, ret, 1, 4);
            ret[5] = sum;
            Array.Copy(prarms.ToArray(), 0, ret, 6, prarms.Count);
            ret[lenght - 1] = 0xef;
            return ret;
        }

        /// <summary>
        /// Finishes a dropper stroke. When a polygon container is being edited and the selected
        /// graph is a dropper, that dropper is removed, its Rendering hook is detached, and each
        /// contour replaces the container's graphics, with flags passed for the last and the first
        /// contour. Otherwise the mask is marked complete only if some pixel is nonzero, and false
        /// means nothing was picked.
        /// </summary>
        public bool DrawEnd()
        {
            if (IsCompleteGraph)
            {
                return true;
            }

            if (_data == null || _data.Length == 0)
            {
                return false;
            }

            int containerIndex = -1;
            MaskGraphMultiPolygon container = MaskCanvas.GetCurEditGraph(ref containerIndex) as MaskGraphMultiPolygon;
            GraphBase selectGraph = MaskCanvas.GetSelectGraph();
            MaskGraphDropper dropperGraph = selectGraph as MaskGraphDropper;//剪影

            if (container != null && containerIndex != -1 && dropperGraph != null)
            {
                MaskCanvas.RemoveGraphics(dropperGraph);
                dropperGraph.StopRendering();

                MaskCanvas.SelectGraph(containerIndex);
                for (int i = 0; i < dropperGraph.ActualContorsPointList.Count; i++)
                {
                    container.ReplaceGraphics(dropperGraph.ActualContorsPointList[i], i == dropperGraph.ActualContorsPointList.Count - 1, i == 0);
                }
                container.DestoryGraphHandle();
            }
            else
            {
                int i = 0;
                for (; i < _data.Length; i++)
                {
                    if (_data[i] != 0)
                    {
                        break;
                    }
                }
                if (i >= _data.Length)
                {
                    return false;
                }

                IsCompleteGraph = true;
                // Outside auto-advance mode, completing also turns off replace and modify mode
                // before the values are written to the operator.
                if (!IsInAutoAdvanceMode)
                {
                    IsInReplaceMode = false;
                    IsInModifyMode = false;
                }
                AsynToProperty();
            }
            return true;
        }

        /// <summary>
        /// Picks at the point with the given tolerance. With isReset, _data is replaced by the
        /// pick. Otherwise _data is rescaled to the pick's size when the widths differ and merged
        /// in place with union mode 0. A failed pick, resize or union returns without redrawing.
        /// </summary>
        public void AddPoint(Point point, bool isReset, double tolerance)
        {
            _tolerance = tolerance;
            int width = 0;
            int height = 0;
            byte[] objData = GetShapeMask(point, ref width, ref height);
            if (objData == null)
            {
                return;
            }

            if (isReset)
            {
                _dataWidth = width;
                _dataHeight = height;
                _data = objData;
            }
            else
            {
                // Resizing follows the new pick, so the stored mask takes the resolution of the
                // latest source image.
                if (_dataWidth != width)
                {
                    byte[] temp = new byte[width * height];
                    if (!GraphCalculate_MaskTools_Resize(_dataHeight, _dataWidth, _data, height, width, temp))
                    { return; }
                    _dataWidth = width;
                    _dataHeight = height;
                    _data = temp;
                }
                if (!GraphCalculate_MaskTools_UnionMask(_data, objData, height, width, 0, _data)) { return; }
            }
            UpdateGraph();
        }

        /// <summary>
        /// Same flow as AddPoint but with union mode 1, and it does nothing while no mask is
        /// stored.
        /// </summary>
        public void RemovePoint(Point point, double tolerance)
        {
            _tolerance = tolerance;

            if (_dataWidth == 0 || _dataHeight == 0 || _data == null || _data.Length == 0)
            {
                return;
            }

            int width = 0;
            int height = 0;
            byte[] maskData = GetShapeMask(point, ref width, ref height);
            if (maskData == null)
            {
                return;
            }

            if (_dataWidth != width)
            {
                byte[] temp = new byte[width * height];
                if (!GraphCalculate_MaskTools_Resize(_dataHeight, _dataWidth, _data, height, width, temp))
                { return; }
                _dataWidth = width;
                _dataHeight = height;
                _data = temp;
            }
            if (!GraphCalculate_MaskTools_UnionMask(_data, maskData, height, width, 1, _data)) { return; }

            UpdateGraph();
        }

        /// <summary>
        /// Merges an external mask into _data with union mode 0. Unlike AddPoint, the incoming mask
        /// is rescaled to the stored size, so _data keeps its resolution. isReset zeroes _data
        /// first, so the result is the incoming shape alone. An existing mask is required.
        /// </summary>
        public void UnionMaskShape(byte[] pMaskShapeData, int width, int height, bool isReset)
        {
            if (_dataWidth == 0 || _dataHeight == 0 || _data == null || _data.Length == 0 || pMaskShapeData == null)
            {
                return;
            }

            if (_dataWidth != width)
            {
                byte[] temp = new byte[_dataWidth * _dataHeight];
                if (!GraphCalculate_MaskTools_Resize(height, width, pMaskShapeData, _dataHeight, _dataWidth, temp))
                { return; }
                pMaskShapeData = temp;
            }

            if (isReset)
            {
                for (int i = 0; i < _dataWidth * _dataHeight; i++)
                {
                    _data[i] = 0;
                }
            }

            if (!GraphCalculate_MaskTools_UnionMask(_data, pMaskShapeData, _dataHeight, _dataWidth, 0, _data)) { return; }
            UpdateGraph();
        }

        /// <summary>
        /// Only records the request; the Rendering handler builds the image on the next frame.
        /// Releasing shift clears a shown highlight and any pending request at once, and a complete
        /// graph ignores hovering.
        /// </summary>
        public void HighLightDrop(Point point, bool isShiftDown)
        {
            if (IsCompleteGraph)
            {
                return;
            }
            if (!isShiftDown)
            {
                if (_isHighLight)
                {
                    _isHighLight = false;
                    _RefreshHighlightImgRequire = false;
                    UpdateGraph();
                }
                return;
            }
            _RefreshHighlightImgRequire = true;
            _hlPoint = point;
        }

        /// <summary>
        /// Returns a copy, so callers can change it without touching _data. Width and height are
        /// set only when a mask exists.
        /// </summary>
        public byte[] GetMaskShapeData(ref int width, ref int height)
        {
            if (_dataWidth == 0 || _dataHeight == 0 || _data == null || _data.Length == 0)
            {
                return null;
            }
            byte[] mask = new byte[_data.Length];
            _data.CopyTo(mask, 0);

            width = _dataWidth;
            height = _dataHeight;
            return mask;
        }

        /// <summary>
        /// Gets the dropper source image from the preview view, or from the mask model when the
        /// view yields none. It converts the canvas point into a 0..1 fraction of the preview
        /// content, including the group offset, and asks the native pick for a width * height byte
        /// mask. It returns null when there is no image or the pick fails; width and height are
        /// already set to the image size by then.
        /// </summary>
        private byte[] GetShapeMask(Point pt, ref int width, ref int height)
        {
            //枚举类型
            int PS_Mask_ObjectType_Mask = 24;
            BitmapSource img = null;
            IImageSource imgsrc = null;
            Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                                delegate
                                {
                                    imgsrc = _MaskPreviewView.GetMaskShapeObjetcDropperImageSource();
                                }));
            if (imgsrc != null)
            {
                img = _MaskPreviewView.GetMaskShapeObjetcDropperImage(imgsrc);
            }

            if (img == null)
            {
                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                                delegate
                                {
                                    if (_MaskPreviewView != null && _MaskPreviewView.MaskModel != null && img == null)
                                        _MaskPreviewView.MaskModel.OnGetGetDropperImage(ref img);
                                }));
            }

            if (img == null)
            {
                return null;
            }
            width = img.PixelWidth;
            height = img.PixelHeight;
            // The buffer and stride assume four bytes per pixel.
            byte[] imgPixels = new byte[width * height * 4];
            img.CopyPixels(imgPixels, width * 4, 0);

            pt = ConvertCanvasToPreviewContent(false, pt);
            //偏移
            Size previewContentSize = GetPreviewContentSize();
            double selectedGroupPosX = 0;
            double selectedGroupPosY = 0;
            GetSelectedGroupPosXY(ref selectedGroupPosX, ref selectedGroupPosY);
            // Adding the group offset in pixels and then dividing by the content size gives a
            // fraction. For example, content 800 x 400, point (200, 100) and group X 0.1 give X =
            // (200 + 80) / 800 = 0.35 and Y = 100 / 400 = 0.25.
            pt.X += selectedGroupPosX * previewContentSize.Width;
            pt.Y += selectedGroupPosY * previewContentSize.Height;
            pt.X /= previewContentSize.Width;
            pt.Y /= previewContentSize.Height;

            List<float> boundary = new List<float>();
            // The pick is limited to the object's rectangle when an object is set and its preview
            // is on, and otherwise to the canvas rectangle.
            if (_MaskPreviewView != null && _MaskPreviewView.MaskModel.IsMaskObjectSetContent && _MaskPreviewView.MaskModel.IsObjectPreviewEnable)
            {
                boundary = MaskCanvas.GetObjectRect();
            }
            else
            {
                boundary = MaskCanvas.GetCanvasRect();
            }

            byte[] pDroperObj = new byte[width * height];
            if (!GraphCalculate_MaskTools_GetDropper(height, width, imgPixels, PS_Mask_ObjectType_Mask, pt.X, pt.Y,
                Convert.ToInt32(_tolerance), pDroperObj, boundary.ToArray(), _MaskPreviewView.MaskModel.MatchModeIndex, _MaskPreviewView.MaskModel.IsContiguous))
            {
                return null;
            }
            return pDroperObj;
        }

        /// <summary>
        /// Renders the stored mask alone at preview content size through SurroundFeather with
        /// object type 4, using the same offset as RefreshHL; isFilled is passed straight through.
        /// It returns null for an empty mask, a hidden effect, scrubbing, a zero-size preview or a
        /// failed native step.
        /// </summary>
        public BitmapSource GetDropperImage(bool isFilled = true)
        {
            if (_dataWidth == 0 || _dataHeight == 0 || _data == null || _data.Length == 0 || !IsDisplayEffect || MaskCanvas.PreviewView.MaskModel.IsScrubbing)
            {
                return null;
            }

            Size correctSize = GetPreviewContentSize();
            int correctWidth = (int)correctSize.Width;
            int correctHeight = (int)correctSize.Height;
            if (correctWidth == 0 || correctHeight == 0)
            {
                return null;
            }

            byte[] objData = _data;
            if (_dataWidth != correctWidth)
            {
                byte[] maskData_out = new byte[correctWidth * correctHeight];
                if (!GraphCalculate_MaskTools_Resize(_dataHeight, _dataWidth, _data, correctHeight, correctWidth, maskData_out))
                {
                    return null;
                }
                objData = maskData_out;
            }

            List<byte> prarms = new List<byte>();
            double selectedGroupPosX = 0;
            double selectedGroupPosY = 0;
            GetSelectedGroupPosXY(ref selectedGroupPosX, ref selectedGroupPosY);
            prarms.AddRange(BitConverter.GetBytes((float)((selectedGroupPosX + _imagePositionX - _imageGroupX) * 100)));
            prarms.AddRange(BitConverter.GetBytes((float)((selectedGroupPosY + _imagePositionY - _imageGroupY) * 100)));

            byte[] imgPixels = new byte[correctWidth * correctHeight * 4];

            if (!GraphCalculate_MaskTools_SurroundFeather(correctHeight, correctWidth,
                4,
                prarms.ToArray(),
                imgPixels,
                isFilled,
                correctHeight, correctWidth, objData, null, null))
            {
                return null;
            }

            BitmapSource resultImg = BitmapSource.Create(correctWidth, correctHeight, 96, 96, PixelFormats.Bgra32, null, imgPixels, correctWidth * 4);

            return resultImg;
        }

        /// <summary>
        /// Changes _data in place within the same object-or-canvas boundary that GetShapeMask uses.
        /// It does not call UpdateGraph itself.
        /// </summary>
        public void InvertDropperMask()
        {

            List<float> boundary = new List<float>();
            if (_MaskPreviewView != null && _MaskPreviewView.MaskModel.IsMaskObjectSetContent && _MaskPreviewView.MaskModel.IsObjectPreviewEnable)
            {
                boundary = MaskCanvas.GetObjectRect();
            }
            else
            {
                boundary = MaskCanvas.GetCanvasRect();
            }

            GraphCalculate_MaskTools_InvertMask(_dataHeight, _dataWidth, _data, boundary.ToArray());
        }

        /// <summary>
        /// Moves the point back by the image position in preview pixels, then starts a new stroke
        /// or extends the last one. A continuing point arriving when no stroke exists is dropped.
        /// Each call applies every stroke to _data again through DrawEraser.
        /// </summary>
        public void AddEraserPoint(Point point, bool isNew)
        {
            Size previewContentSize = GetPreviewContentSize();
            point.X -= _imagePositionX * previewContentSize.Width;
            point.Y -= _imagePositionY * previewContentSize.Height;
            if (isNew)
            {
                List<Point> list = new List<Point>();
                list.Add(point);
                _actualPointList.Add(list);
            }
            else
            {
                if (_actualPointList.Count > 0)
                {
                    _actualPointList[_actualPointList.Count - 1].Add(point);
                }
            }
            DrawEraser();
        }

        /// <summary>
        /// Forgets all eraser strokes and pixel radii. The percent lists are rebuilt from the radii
        /// on the next GetEraserImage.
        /// </summary>
        public void RefreshGraph()
        {
            _actualPointList.Clear();
            _eraserAxisXList.Clear();
            _eraserAxisYList.Clear();
        }

        /// <summary>
        /// Renders every stroke as a Gray8 image at preview size, rescales it to _data's size when
        /// they differ, and merges it into _data with union mode 1. It does not redraw the graph.
        /// </summary>
        public void DrawEraser()
        {
            if (!(ParentDrawingCanvas is MaskDrawingCanvas parent))
            {
                return;
            }
            if (_actualPointList.Count == 0)
            {
                return;
            }

            BitmapSource erasedDropImg = GetEraserImage();
            if (erasedDropImg == null)
            {
                return;
            }
            int width = erasedDropImg.PixelWidth;
            int height = erasedDropImg.PixelHeight;

            byte[] erasedDropImgArr = new byte[width * height];
            // One byte per pixel with a stride equal to the width, matching the Gray8 image that
            // GetEraserImage returns.
            erasedDropImg.CopyPixels(erasedDropImgArr, width, 0);

            byte[] erasedDropImgArr2 = new byte[_dataWidth * _dataHeight];
            if (width != _dataWidth || height != _dataHeight)
            {
                GraphCalculate_MaskTools_Resize(height, width, erasedDropImgArr, _dataHeight, _dataWidth, erasedDropImgArr2);
            }
            else
            {
                erasedDropImgArr2 = erasedDropImgArr;
            }

            GraphCalculate_MaskTools_UnionMask(_data, erasedDropImgArr2, _dataHeight, _dataWidth, 1, _data);
        }

        /// <summary>
        /// Produces the Guid and compressed pixels that ArrayToPath2 later loads. _data is scaled
        /// with the same 800 rule as PathToArray, then compressed in the usual two passes. With no
        /// valid mask, both refs are left as passed.
        /// </summary>
        public void GetStaticSource(ref Guid id, ref byte[] data)
        {
            int height = _dataHeight;
            int width = _dataWidth;
            int len = width * height;
            if (_data == null || _data.Length != len || len == 0)
            {
                return;
            }

            float ratio = 800f / Math.Min(_dataHeight, _dataWidth);
            if (ratio < 1)
            {
                width = (int)(_dataWidth * ratio);
                height = (int)(_dataHeight * ratio);
                len = width * height;
            }
            byte[] src_data = new byte[width * height];
            // Resize runs even when the size is unchanged, producing a separate buffer to
            // compress.
            GraphCalculate_MaskTools_Resize(_dataHeight, _dataWidth, _data, height, width, src_data);

            int[] outlen = new int[1];
            outlen[0] = -1;
            GraphCalculate_MaskUtils_CompressData(len, src_data, outlen, null);
            byte[] outarr = new byte[outlen[0]];
            GraphCalculate_MaskUtils_CompressData(len, src_data, outlen, outarr);

            id = _dataId;
            data = outarr;
        }

        /// <summary>
        /// Pushes the properties at once so the path record carries the new id.
        /// </summary>
        public void SetGuid(Guid id)
        {
            _dataId = id;
            AsynToProperty();
        }

        /// <summary>
        /// Turns each canvas stroke point into a fraction of the preview content: canvas to content
        /// coordinates, plus the group offset in pixels, then ConvertToPercentPoint over a 0..1
        /// rectangle.
        /// </summary>
        private void GetPathPoint()
        {
            _pathPointList.Clear();

            for (int i = 0; i < _actualPointList.Count; i++)
            {
                List<Point> list = new List<Point>();
                for (int j = 0; j < _actualPointList[i].Count; j++)
                {
                    Size previewContentSize = GetPreviewContentSize();
                    Point preContentPt = ConvertCanvasToPreviewContent(false, _actualPointList[i][j]);

                    double selectedGroupPosX = 0;
                    double selectedGroupPosY = 0;
                    GetSelectedGroupPosXY(ref selectedGroupPosX, ref selectedGroupPosY);
                    preContentPt.X += selectedGroupPosX * previewContentSize.Width;
                    preContentPt.Y += selectedGroupPosY * previewContentSize.Height;


                    Point percentPoint = GraphicsHelper.ConvertToPercentPoint(preContentPt, 0, 0, 1, 1, previewContentSize.Width, previewContentSize.Height);
                    list.Add(percentPoint);
                }
                _pathPointList.Add(list);
            }

        }

        /// <summary>
        /// Inverse of GetPathPoint, rebuilding canvas points from fractions. With no path strokes,
        /// the existing canvas strokes are kept.
        /// </summary>
        private void GetActualPoint()
        {
            if (_pathPointList.Count == 0)
            {
                return;
            }
            _actualPointList.Clear();

            for (int i = 0; i < _pathPointList.Count; i++)
            {
                List<Point> list = new List<Point>();
                for (int j = 0; j < _pathPointList[i].Count; j++)
                {
                    Size previewContentSize = GetPreviewContentSize();

                    double selectedGroupPosX = 0;
                    double selectedGroupPosY = 0;
                    GetSelectedGroupPosXY(ref selectedGroupPosX, ref selectedGroupPosY);
                    Point axisPoint = GraphicsHelper.ConvertToAxisPoint(_pathPointList[i][j], 0, 0, 1, 1, previewContentSize.Width, previewContentSize.Height);
                    axisPoint.X -= selectedGroupPosX * previewContentSize.Width;
                    axisPoint.Y -= selectedGroupPosY * previewContentSize.Height;
                    Point canvasPoint = ConvertCanvasToPreviewContent(true, axisPoint);

                    list.Add(canvasPoint);
                }
                _actualPointList.Add(list);
            }
        }

        /// <summary>
        /// Divides each pixel radius by the content size, so a radius of 40 on content 800 wide
        /// becomes 0.05.
        /// </summary>
        private void CalcEraserRadiusPercentList()
        {
            Size previewContentSize = GetPreviewContentSize();
            double width = previewContentSize.Width;
            double height = previewContentSize.Height;

            _eraserAxisXPercentList.Clear();
            _eraserAxisYPercentList.Clear();
            for (int i = 0; i < _eraserAxisXList.Count; i++)
            {
                _eraserAxisXPercentList.Add(_eraserAxisXList[i] / width);
                _eraserAxisYPercentList.Add(_eraserAxisYList[i] / height);
            }
        }
        /// <summary>
        /// Multiplies the stored fractions back by the current content size, so the radii follow a
        /// resized preview.
        /// </summary>
        private void CalcEraserRadiusActualList()
        {
            Size previewContentSize = GetPreviewContentSize();
            double width = previewContentSize.Width;
            double height = previewContentSize.Height;

            _eraserAxisXList.Clear();
            _eraserAxisYList.Clear();
            for (int i = 0; i < _eraserAxisXPercentList.Count; i++)
            {
                _eraserAxisXList.Add(_eraserAxisXPercentList[i] * width);
                _eraserAxisYList.Add(_eraserAxisYPercentList[i] * height);
            }
        }

        /// <summary>
        /// Packs a byte stream for SurroundFeather with object type 2 and no input image: fixed
        /// values, the content size, the group offset, then for each stroke its radius fractions,
        /// point count and fractional points. Only the alpha channel of the result is kept,
        /// returned as a Gray8 image.
        /// </summary>
        public BitmapSource GetEraserImage()
        {
            Size correctSize = GetPreviewContentSize();
            int correctWidth = (int)correctSize.Width;
            int correctHeight = (int)correctSize.Height;
            if (correctWidth == 0 || correctHeight == 0)
            {
                return null;
            }

            List<byte> prarms = new List<byte>();
            GetPathPoint();
            CalcEraserRadiusPercentList();

            double selectedGroupPosX = 0;
            double selectedGroupPosY = 0;
            GetSelectedGroupPosXY(ref selectedGroupPosX, ref selectedGroupPosY);
            prarms.AddRange(BitConverter.GetBytes(0.0f));
            prarms.AddRange(BitConverter.GetBytes(0.0f));
            prarms.AddRange(BitConverter.GetBytes(100.0f));
            prarms.AddRange(BitConverter.GetBytes(100.0f));
            prarms.AddRange(BitConverter.GetBytes(0));
            prarms.AddRange(BitConverter.GetBytes(0));
            prarms.AddRange(BitConverter.GetBytes(correctWidth));
            prarms.AddRange(BitConverter.GetBytes(correctHeight));
            prarms.AddRange(BitConverter.GetBytes(0.0f));
            prarms.AddRange(BitConverter.GetBytes(0.0f));
            // The offset here is baseline minus current group position, the opposite sign to the
            // current-minus-baseline term used in RefreshHL.
            prarms.AddRange(BitConverter.GetBytes((float)((_imageGroupX - selectedGroupPosX) * 100)));
            prarms.AddRange(BitConverter.GetBytes((float)((_imageGroupY - selectedGroupPosY) * 100)));
            prarms.AddRange(BitConverter.GetBytes(0));
            prarms.AddRange(BitConverter.GetBytes(_pathPointList.Count));
            // Stroke i reads radius entry i, so the radius lists need at least as many entries as
            // there are strokes.
            for (int i = 0; i < _pathPointList.Count; i++)
            {
                prarms.AddRange(BitConverter.GetBytes((float)_eraserAxisXPercentList[i]));
                prarms.AddRange(BitConverter.GetBytes((float)_eraserAxisYPercentList[i]));
                prarms.AddRange(BitConverter.GetBytes(_pathPointList[i].Count));
                for (int j = 0; j < _pathPointList[i].Count; j++)
                {
                    prarms.AddRange(BitConverter.GetBytes((float)_pathPointList[i][j].X));
                    prarms.AddRange(BitConverter.GetBytes((float)_pathPointList[i][j].Y));
                }
            }

            byte[] imgPixels = new byte[correctWidth * correctHeight * 4];

            GraphCalculate_MaskTools_SurroundFeather(correctHeight, correctWidth,
                2,
                prarms.ToArray(),
                imgPixels,
                true,
                0, 0, null, null, null);

            // GetAlphaChannels reduces the four bytes per pixel to one byte per pixel.
            byte[] imgPixels_gray = new byte[correctWidth * correctHeight];
            GraphCalculate_MaskTools_GetAlphaChannels(correctHeight, correctWidth, imgPixels, imgPixels_gray);

            BitmapSource erasedDropImg = BitmapSource.Create(correctWidth, correctHeight, 96, 96, PixelFormats.Gray8, null, imgPixels_gray, correctWidth);
            return erasedDropImg;
        }

        /// <summary>
        /// True when every byte is zero, and also when the width or height is zero.
        /// </summary>
        public bool IsErasedWholeImage()
        {
            for (int i = 0; i < _dataHeight; i++)
            {
                int pitch = i * _dataWidth;
                for (int j = 0; j < _dataWidth; j++)
                {
                    if (_data[pitch + j] > 0)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Sizes and then fills the native contour buffer for the one-channel _data. When the
        /// native side reports no bytes, the previous contour list is kept.
        /// </summary>
        private void CalculateContors()
        {
            int[] outlen = new int[1];
            outlen[0] = -1;
            GraphCalculate_MaskTools_GetContours(_dataHeight, _dataWidth, 1, _data, null, outlen, 0, 0);
            if (outlen[0] <= 0)
            {
                return;
            }
            byte[] contors_arr = new byte[outlen[0]];
            GraphCalculate_MaskTools_GetContours(_dataHeight, _dataWidth, 1, _data, contors_arr, outlen, 0, 0);

            ContoursArrayToList(contors_arr, ref _actualContorsPointList);
        }

        /// <summary>
        /// 将数据转换成List
        /// </summary>
        /// <param name="arr"></param>
        /// <param name="pointsList"></param>
        private void ContoursArrayToList(byte[] arr, ref List<List<Point>> pointsList)
        {
            // 24 bytes is the 12-byte header plus one contour count and one point; anything
            // shorter empties the list.
            if (arr == null || arr.Length < 24)
            {
                pointsList.Clear();
                return;
            }

            pointsList.Clear();
            // The first eight bytes are skipped, and the contour count sits at offset 8.
            int index = 8;

            int len = 0;
            len = BitConverter.ToInt32(arr, index);
            index += 4;

            double deltaX = 0;
            double deltaY = 0;
            Size correctSize = GetPreviewContentSize();
            Size contectSize = new Size(_dataWidth, _dataHeight);
            GetCoordinateOffset(ref deltaX, ref deltaY);
            for (int i = 0; i < len; i++)
            {
                int tempLen = BitConverter.ToInt32(arr, index);//画点数量
                List<Point> curPoints = new List<Point>();
                index += 4;
                for (int j = 0; j < tempLen; j++)
                {
                    Point cur = new Point(BitConverter.ToSingle(arr, index), BitConverter.ToSingle(arr, index + 4));
                    // Scales data pixels to preview pixels and adds the canvas offset. For
                    // example, data width 1600, content width 800 and delta 100 map x = 400 to 400
                    // / 1600 * 800 + 100 = 300.
                    cur.X = cur.X / contectSize.Width * correctSize.Width + deltaX;
                    cur.Y = cur.Y / contectSize.Height * correctSize.Height + deltaY;
                    curPoints.Add(cur);
                    index += 8;
                }
                pointsList.Add(curPoints);
            }
        }

        /// <summary>
        /// 获取delta坐标
        /// </summary>
        /// <param name="deltaX"></param>
        /// <param name="deltaY"></param>
        public void GetCoordinateOffset(ref double deltaX, ref double deltaY)
        {
            // Leaves the refs unchanged when there is no canvas or the effect is hidden, so
            // ContoursArrayToList then uses its zero defaults. Otherwise it applies the same
            // centring and group shift as DrawDropper.
            if (MaskCanvas == null || !IsDisplayEffect)
            {
                return;
            }

            Size previewContentSize = GetPreviewContentSize();
            double selectedGroupPosX = 0;
            double selectedGroupPosY = 0;
            GetSelectedGroupPosXY(ref selectedGroupPosX, ref selectedGroupPosY);
            deltaX = (MaskCanvas.ActualWidth - previewContentSize.Width) / 2 - selectedGroupPosX * previewContentSize.Width;
            deltaY = (MaskCanvas.ActualHeight - previewContentSize.Height) / 2 - selectedGroupPosY * previewContentSize.Height;
        }
    }
}
