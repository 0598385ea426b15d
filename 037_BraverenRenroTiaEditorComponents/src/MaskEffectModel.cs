/*
 * Drives mask motion tracking and turns mask property-bag edits into effect interpolation
 * commands. BagChanged receives every UI property change: keyframe and value edits become actions
 * for OnEffectParametersChanged, and the five track buttons go through UpdateMotionParseMode and
 * Analysis. Analysis picks face, segmentation or point tracking from the shape's parameters. Each
 * tracker runs frame by frame on a worker thread behind a modal ProgressWindow, and the results
 * are written back as keyframes through ApplyShapePathChange, BuildShapeAction and
 * OnEffectParametersChanged. The _modified* fields hold the context of one BagChanged call, and
 * the native tracker handles must be created, seeded, used and destroyed in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.TaltaNia;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using System.Runtime.InteropServices;
using System.Windows.Controls.Primitives;
using System.Threading;
using System.Windows.Threading;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Editor模型
    /// </summary>
    public class MaskEffectModel : EffectModel
    {
        /// <summary>
        /// Editor-wide model that supplies the playhead Position, EffectPosition, FrameLength,
        /// decoded samples, the drawing canvas and the current shape and area. Every method
        /// dereferences it, so the constructor rejects null.
        /// </summary>
        MaskEditorModel _MaskEditorModel;

        /// <summary>
        /// Frame size of the last sample decoded by a tracking worker thread. UpdateSegTrackSource
        /// and UpdateMaskFacePath store these as view height and width keyframes. They read them
        /// only after Join has returned, so the values come from the run that just finished.
        /// </summary>
        private int _TrackImgHeight;
        private int _TrackImgWidth;

        /// <summary>
        /// Context captured at the start of BagChanged and cleared by ResetModifyParameter before
        /// it returns. The GetModifyLinkAssetAction* helpers read these fields while BagChanged
        /// calls OnEffectParametersChanged, so they only hold meaningful values during that nested
        /// call.
        /// </summary>
        private bool _isGroup;
        private int[] _modifiedParameterIDs;
        private string _modifiedPropertyName;
        /// <summary>
        /// The extended parameter that raised the current change, or null when the change came from
        /// a bag. The KeyframesEnabled and ToggleKeyframe link helpers read its KeyframesEnabled
        /// and SelectedKeyframe.
        /// </summary>
        private ExtendedParameterValueProperty _modifiedBagItem;
        /// <summary>
        /// Sub-bag set only by the SubPropKeyframesEnabled and SubPropHasKeyframe cases of
        /// BagChanged. GetModifyLinkAssetAction_SubPropKeyFrameEnable reads its
        /// SubPropKeyframesEnabled.
        /// </summary>
        private ValuePropertyBag _modifiedSubBagItem;

        /// <summary>
        /// Binds the model to its editor, switches the effect bag to relative keyframe times, fills
        /// the 2D-to-3D parameter link tables and subscribes to editor property changes so the
        /// track buttons can be refreshed.
        /// </summary>
        public MaskEffectModel(MaskEditorModel maskEditorModel)
        {
            _MaskEditorModel = maskEditorModel;

            // The check runs after the assignment. A null editor therefore ends construction with
            // a bare ArgumentException before any dictionary is built or any event is hooked.
            if (_MaskEditorModel == null)
            {
                throw new ArgumentException(); //Constructor fails
            }
            // Relative time matches the PARAMETER_POINT_TIME_RELATIVE points that the keyframe
            // builders below create, so all tracked keyframes are placed against the same time
            // base as this bag.
            _EffectPropertyBag.ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE;

            // The group table gets no entries here. For a group edit,
            // GetModified3dPropertyParameterID therefore returns an empty array, and the
            // KeyframesEnabled and ToggleKeyframe link helpers return false.
            _groupPropertyLinkParameterDictionary = new Dictionary<int, int>();
            _shapePropertyLinkParameterDictionary = new Dictionary<int, int>();

            // Only the two size parameters are linked. A shape edit that touches position or
            // rotation has no 3D counterpart in this table and is dropped by
            // GetModified3dPropertyParameterID.
            _shapePropertyLinkParameterDictionary.Add(OperatorIDs.MaskGraphCommonID_SizeX, OperatorIDs.Mask3DParameterID_SizeX);
            _shapePropertyLinkParameterDictionary.Add(OperatorIDs.MaskGraphCommonID_SizeY, OperatorIDs.Mask3DParameterID_sizeY);

            // The handler re-evaluates whether tracking is possible whenever the enabled track,
            // the playhead or the scrubbing state changes.
            _MaskEditorModel.PropertyChanged += new PropertyChangedEventHandler(OnMaskEditorPropertyChanged);
        }

        /// <summary>
        /// Re-enables the track buttons when the playhead settles. For an Objects-type multipolygon
        /// shape it then runs SmartBrushTrackTest, which may turn the buttons off again depending
        /// on whether segmentation registration succeeds.
        /// </summary>
        private void OnMaskEditorPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only these three notifications matter. All other editor property changes leave the
            // button state untouched.
            if (e.PropertyName == "EnabledShapeTrack" || e.PropertyName == "Position" || e.PropertyName == "IsScrubbing")
            {
                // While scrubbing or playing nothing is touched, so the buttons keep their
                // previous state. A later IsScrubbing notification, raised when scrubbing stops,
                // re-enters this method.
                if (_MaskEditorModel.IsScrubbing || _MaskEditorModel.IsPlayerPlaying)
                {
                    return;
                }

                // The editor button is enabled before the shape is inspected. Shapes that need no
                // registration test therefore end up enabled, and so does the case where no shape
                // is selected.
                _MaskEditorModel.IsTrackButtonEnable = true;

                OperatorPropertyBag shape = _MaskEditorModel.GetCurShapePropertyBag();
                if (shape != null && shape.TheBag != null && shape.IEP != null)
                {
                    OperatorId shapeType = shape.IEP.ID;
                    shape.TheBag.IsTrackButtonEnable = true;
                    UpdateTrackButtonToolTip(shape.TheBag, true);

                    // Only multipolygon shapes continue. Every other shape type stays enabled
                    // without a native test.
                    if (shape.IEP.ID != OperatorIDs.MaskShapeOperatorID_MultiPolygon)
                    {
                        return;
                    }

                    // The graph type is read at time zero and cast to MultiPolygonGraphType. A
                    // keyframed graph type is therefore judged by its value at the start of the
                    // effect.
                    MultiPolygonGraphType graphType = (MultiPolygonGraphType)shape.IEP.InterpolatePositions<int>(OperatorIDs.MaskGraphCommonID_GraphType, new Braveren.TaltaNia.MTime(0), 1000);
                    if (graphType != MultiPolygonGraphType.Objects)
                    {
                        return;
                    }

                    Braveren.TaltaNia.ITrack parentTrack;
                    Braveren.TaltaNia.IBaseClip parentClip;
                    // Without a resolvable video track and clip no test runs, and the buttons
                    // remain enabled from the steps above.
                    if (_MaskEditorModel.GetVideoTrackAndClip(out parentTrack, out parentClip))
                    {
                        SmartBrushTrackTest(shape.TheBag, parentTrack, parentClip);
                    }
                }
            }
        }

        /// <summary>
        /// Resolves the selected track and clip indices and fetches that clip's effect property by
        /// a fixed GUID. The result can be null; GetClipPropertyValue then falls back to its
        /// defaults, which makes the clip transform an identity.
        /// </summary>
        private IOperatorProperty GetClipPropertyIOP()
        {
            MaskEditorModel context = _MaskEditorModel;
            uint trackIndex;
            uint clipIndex;
            context.GetSelectedTrackIndexAndClipIndex(out trackIndex, out clipIndex);

            IOperatorProperty iopClip = SequenceHelper.GetEffectProperty(context.Sequence, trackIndex, clipIndex, new Guid("1AA2AED0-17F4-460C-B1B8-E71DC489EC7D"));

            return iopClip;
        }

        /// <summary>
        /// Reads one parameter of the clip property at a given time and converts it to T. Each
        /// missing piece returns defaultV: a null property, a missing parameter, a null
        /// interpolated value, or a type other than Int, Double or ByteArray. For example, an Int
        /// value 50 read as double gives 50.0. Callers divide by 100, so a missing SizeX with
        /// default 100 becomes scale 1.0.
        /// </summary>
        protected T GetClipPropertyValue<T>(int pID, T defaultV, IOperatorProperty clipPropertyIOP, Braveren.TaltaNia.MTime positon)
        {
            IOperatorProperty property = clipPropertyIOP;
            if (property == null)
            {
                return defaultV;
            }

            IParameter parameter = property.GetParameter(pID);
            if (parameter == null)
            {
                return defaultV;
            }

            ParameterValue value = parameter.InterpolatedValue(positon);
            if (value == null)
            {
                return defaultV;
            }

            switch (value.ValueType)
            {
                case ParameterType.Int:
                    // Convert.ChangeType handles numeric widening between int and double. For
                    // byte[] it only succeeds when T is byte[] itself, because arrays are not
                    // IConvertible.
                    return (T)Convert.ChangeType(((value as TypedParameterValue<int>).Value), typeof(T));
                case ParameterType.Double:
                    return (T)Convert.ChangeType(((value as TypedParameterValue<double>).Value), typeof(T));
                case ParameterType.ByteArray:
                    return (T)Convert.ChangeType(((value as TypedParameterValue<byte[]>).Value), typeof(T));
                default:
                    return defaultV;
            }
        }

        /// <summary>
        /// Maps the shape's stored sensitivity level to the value passed to the native segmentation
        /// tracker. Level 0 gives 0, 1 gives 3, and 2 gives 6. Any other level, a null property, a
        /// missing parameter or a non-Int value gives 10.
        /// </summary>
        private int GetMotionTrackSensitivity(IOperatorProperty iop)
        {
            int sensitivity = 10;
            if (iop == null)
            {
                return sensitivity;
            }
            IParameter MotionTrackSensitivity = iop.GetParameter(OperatorIDs.MaskParameterID_MotionTrackSensitivity);
            if (MotionTrackSensitivity == null)
            {
                return sensitivity;
            }
            // Sensitivity is read at time zero, so a keyframed level is judged by its value at the
            // start of the effect.
            ParameterValue pv = MotionTrackSensitivity.InterpolatedValue(0);
            if (pv == null || pv.ValueType != ParameterType.Int)
            {
                return sensitivity;
            }
            TypedParameterValue<int> typedpv = pv as TypedParameterValue<int>;
            switch (typedpv.Value)
            {
                case 0:
                    sensitivity = 0;
                    break;
                case 1:
                    sensitivity = 3;
                    break;
                case 2:
                    sensitivity = 6;
                    break;
                default:
                    break;
            }
            return sensitivity;
        }

        /// <summary>
        /// Returns the shape's tracking algorithm number, read at time zero, unchanged. It returns
        /// 0 when the property or the parameter is missing or the value is not an Int. The number
        /// is passed straight to the segmentation tracker.
        /// </summary>
        private int GetMotionTrackAlgorithm(IOperatorProperty iop)
        {
            if (iop == null)
            {
                return 0;
            }
            IParameter motionTrackAlgorithm = iop.GetParameter(OperatorIDs.MaskParameterID_MotionTrackAlgorithm);
            if (motionTrackAlgorithm == null)
            {
                return 0;
            }
            ParameterValue pv = motionTrackAlgorithm.InterpolatedValue(0);
            if (pv == null || pv.ValueType != ParameterType.Int)
            {
                return 0;
            }
            TypedParameterValue<int> typedpv = pv as TypedParameterValue<int>;
            
            return typedpv.Value;
        }

        /// <summary>
        /// Tests whether the current shape outline can be registered with a fresh segmentation
        /// tracker on the current frame. It disables the track buttons, then on a worker thread
        /// rasterises the outline into a mask and registers it under the clip's 2D transform. The
        /// native handle is destroyed right away, and the boolean result is applied to the buttons
        /// and tooltips on the UI dispatcher. No tracking results are kept.
        /// </summary>
        private void SmartBrushTrackTest(ValuePropertyBag bag, Braveren.TaltaNia.ITrack track, Braveren.TaltaNia.IBaseClip clip)
        {
            OperatorPropertyBag shapePropertyBag = _MaskEditorModel.GetCurShapePropertyBag();
            IOperatorProperty iopShape = GetShapeIOPForBag(bag);

            // The outline is decoded from the shape's path at the editor's EffectPosition. An
            // empty outline returns before anything is disabled, leaving the buttons as the caller
            // set them.
            List<Point> strokes = GetShapePotionList(iopShape);
            if (strokes == null || strokes.Count == 0)
            {
                return;
            }

            MTime startTime = (MTime)track.GetClipTime(track.GetClipIndex(clip.ObjectId), 0);
            MTime endTime = (MTime)track.GetClipTime(track.GetClipIndex(clip.ObjectId), 1);
            // A separate player instance is created for this test and bound to the clip. The
            // worker thread shuts it down after registration.
            IBasePlayerModel _M_Player = ClassTypeImplementingInterface.CreateInstance<IBasePlayerModel>();
            if (_M_Player == null)
            {
                return;
            }
            // The application dispatcher is captured on the calling thread, because the worker
            // thread cannot set the bag and editor flags directly.
            Dispatcher parentWindowDispatcher = System.Windows.Application.Current.Dispatcher;

            _M_Player.SetClip(clip);
            // The buttons are turned off for the duration of the test. The worker thread sets them
            // to the registration result when it finishes.
            _MaskEditorModel.IsTrackButtonEnable = false;
            bag.IsTrackButtonEnable = false;
            UpdateTrackButtonToolTip(bag, false);

            // Sensitivity, algorithm, clip property and playhead are read on the UI thread before
            // the thread starts, and the lambda only uses these captured copies.
            int sensitivity = GetMotionTrackSensitivity(iopShape);
            int trakingAlgorithm = GetMotionTrackAlgorithm(iopShape);
            IOperatorProperty clipPropertyIOP = GetClipPropertyIOP();
            MTime currentPosition = (MTime)_MaskEditorModel.Position;
            Thread SmartBrushTrackThrad = new Thread(() =>
            {
                // The first sample comes from the test player. Its size sets the shared track
                // image fields and the size of the mask buffer.
                InlaySample sample = _MaskEditorModel.GetSample(_M_Player, clip);
                if (sample == null)
                {
                    return;
                }
                _TrackImgWidth = (int)sample.GetWidth();
                int nWidth = _TrackImgWidth;
                _TrackImgHeight = (int)sample.GetHeight();
                int nHeight = _TrackImgHeight;

                // 加载ROI
                byte[] ROI_Buf = _MaskEditorModel.ConvertSampleToRGBA(sample);
                // The two offsets stay zero, so the contour rasterisation below is given a zero
                // shift.
                double positionX = 0, positionY = 0;
                byte[] pathArray = null;
                int ReturnByteLen = -1;
                double pathPositionX, pathPositionY, sizeX, sizeY;
                // Preview and canvas sizes are both the frame size. PathToArray's layer-space
                // scale factor previewWidth/canvasWidth is therefore 1, and the packed path is
                // expressed in frame pixels.
                ParseMotionTrackPathInfo(strokes, out pathPositionX, out pathPositionY, out sizeX, out sizeY, out pathArray, nWidth, nHeight, nWidth, nHeight);
                // Unpack is tried first. When it returns null, the raw packed path from
                // PathToArray is used as the contour data instead.
                byte[] roidata_RGBA = MaskBinaryParsing.Unpack(pathArray, ref ReturnByteLen);
                if (roidata_RGBA == null)
                {
                    roidata_RGBA = pathArray;
                }
                // The buffer is one byte per pixel at frame size. GetMaskByContours fills it from
                // the contours, with nRows taken from Height and nCols from Width.
                BufferSample buffer_mat_Mask = new BufferSample(nWidth, nHeight, 1);
                GraphCalculate_GetMaskByContours_MaskEditorModel(buffer_mat_Mask.Buf, buffer_mat_Mask.Height, buffer_mat_Mask.Width, roidata_RGBA, -positionX * nWidth, -positionY * nHeight);

                // 初始化追踪管理器
                IntPtr ptr = IntPtr.Zero;
                // The tracker lives only inside this thread: it is created here, registered once
                // and destroyed before the player shuts down.
                ptr = GraphCalculate_SegmentationTrack_InitTrackingManager();

                // Clip transform values are stored as percentages and converted to fractions. For
                // example, PositionX 25 gives 0.25, and a missing SizeX gives 100/100 = 1.0. The
                // rotation is negated before it is passed on.
                double clipOffsetX = GetClipPropertyValue<double>(OperatorIDs.PropertyID_PositionX, 0, clipPropertyIOP, currentPosition) / 100.0;
                double clipOffsetY = GetClipPropertyValue<double>(OperatorIDs.PropertyID_PositionY, 0, clipPropertyIOP, currentPosition) / 100.0;
                double clipScaleX = GetClipPropertyValue<double>(OperatorIDs.PropertyID_SizeX, 100, clipPropertyIOP, currentPosition) / 100.0;
                double clipScaleY = GetClipPropertyValue<double>(OperatorIDs.PropertyID_SizeY, 100, clipPropertyIOP, currentPosition) / 100.0;
                double clipAngle = -GetClipPropertyValue<double>(OperatorIDs.PropertyID_Rotate, 0, clipPropertyIOP, currentPosition);
                // The registration result is the only output of this test. It is captured for the
                // UI callback below.
                bool res = GraphCalculate_SegmentationTrack_RegisterTrackInfomation_With2DTransform(ptr, ROI_Buf, nWidth, nHeight, nWidth * 4, buffer_mat_Mask.Buf, sensitivity, clipOffsetX, clipOffsetY, clipScaleX, clipScaleY, clipAngle, trakingAlgorithm);

                // 释放追踪管理器
                GraphCalculate_SegmentationTrack_DestroyTrackingManager(ptr);

                _M_Player.Shutdown();

                // Invoke blocks the worker until the UI thread has applied the result. The editor
                // flag, the bag flag and the tooltips are all set from the same value.
                parentWindowDispatcher.Invoke(new Action(() =>
                {
                    _MaskEditorModel.IsTrackButtonEnable = res;
                    bag.IsTrackButtonEnable = res;
                    UpdateTrackButtonToolTip(bag, res);
                }));
            }); SmartBrushTrackThrad.Start();
        }

        /// <summary>
        /// Sets the five track tooltips of a bag from application resources: the per-direction
        /// texts when tracking is allowed, otherwise one shared disabled text. A null bag is
        /// ignored. FindResource throws if a key is missing from the resources.
        /// </summary>
        public void UpdateTrackButtonToolTip(ValuePropertyBag bag, bool isButtonEnable)
        {
            if (bag == null)
            {
                return;
            }
            if (isButtonEnable)
            {
                bag.TrackBackwardAllTip = Application.Current.FindResource("MaskEditor.Effect.MotionTrackBackward").ToString();
                bag.TrackBackwardOneTip = Application.Current.FindResource("MaskEditor.Effect.MotionTrackBackwardStep").ToString();
                bag.TrackBothTip = Application.Current.FindResource("MaskEditor.Effect.MotionTrackBoth").ToString();
                bag.TrackForwardOneTip = Application.Current.FindResource("MaskEditor.Effect.MotionTrackForwardStep").ToString();
                bag.TrackForwardAllTip = Application.Current.FindResource("MaskEditor.Effect.MotionTrackForward").ToString();
            }
            else
            {
                string InvalidToolTip = Application.Current.FindResource("MaskEditor.Effect.MotionTrackDisable").ToString();
                bag.TrackBackwardAllTip = InvalidToolTip;
                bag.TrackBackwardOneTip = InvalidToolTip;
                bag.TrackBothTip = InvalidToolTip;
                bag.TrackForwardAllTip = InvalidToolTip;
                bag.TrackForwardOneTip = InvalidToolTip;
            }
        }

        /// <summary>
        /// Finds the operator property behind a shape bag. It walks every group in the effect bag,
        /// then each group's Shapes sub-list, and compares TheBag by reference. It returns the
        /// first match's IEP, or null when the bag belongs to no group.
        /// </summary>
        private IOperatorProperty GetShapeIOPForBag(ValuePropertyBag bag)
        {
            foreach (var item in _EffectPropertyBag.TheSubProps)
            {
                foreach (var shapeProp in item.Value)
                {
                    List<OperatorPropertyBag> shapeList = shapeProp.TheSubProps[OperatorIDs.MaskShapeGroupID_Shapes] as List<OperatorPropertyBag>;
                    for (int i = 0; i < shapeList.Count; i++)
                    {
                        if (shapeList[i].TheBag == bag)
                        {
                            return shapeList[i].IEP;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Decodes the byte layout written by PathToArray into points normalised to the preview
        /// element. The header is int width, int height, then four floats for position and size, 24
        /// bytes in all. An int contour count follows, then for each contour an int point count and
        /// float x,y pairs. Every contour is flattened into one list. A NaN coordinate stops
        /// parsing and returns the points read so far.
        /// </summary>
        private List<System.Windows.Point> ArrayToPath(byte[] arr, double positionX, double positionY, double sizeX, double sizeY)
        {
            List<System.Windows.Point> pointList = new List<System.Windows.Point>();
            if (arr == null || arr.Length == 0)
            {
                return pointList;
            }

            // The 24-byte header is 4 + 4 bytes of size plus 4 × 4 bytes of float position and
            // size, as written by PathToArray. The contour count therefore starts at offset 24.
            int index = 24;

            // A null, empty or header-only array yields an empty list. Callers treat an empty list
            // as "nothing to track".
            if (index >= arr.Length)
            {
                return pointList;
            }
            int contoursNumber = BitConverter.ToInt32(arr, index);
            index += 4;

            for (int nContours = 0; nContours < contoursNumber; nContours++)
            {
                int contoursPointsNumber = BitConverter.ToInt32(arr, index);
                index += 4;
                for (int i = 0; i < contoursPointsNumber; i++)
                {
                    // The preview size is read from the canvas for every point. This touches WPF
                    // elements, so the method is only called on the UI thread.
                    double displayWidth = _MaskEditorModel.DrawingCanvas.PreviewView.PreviewUIElementWidth;
                    double displayHeight = _MaskEditorModel.DrawingCanvas.PreviewView.PreviewUIElementHeight;

                    // Each point takes 8 bytes, two floats. The index advances by 8 after the
                    // point is stored.
                    Point po = new Point(BitConverter.ToSingle(arr, index), BitConverter.ToSingle(arr, index + 4));
                    if (double.IsNaN(po.X) || double.IsNaN(po.Y))
                    {
                        return pointList;
                    }
                    // positionY is negated here and again in PathToArray, so the two conversions
                    // use the same sign convention. Dividing by the display size normalises the
                    // axis point to a fraction of the preview, e.g. 480 of a 960-wide preview
                    // becomes 0.5.
                    po = ElromexTools.GraphicsHelper.ConvertToAxisPoint(po, positionX, -positionY, sizeX, sizeY, displayWidth, displayHeight);
                    po.X /= displayWidth;
                    po.Y /= displayHeight;
                    pointList.Add(po);

                    index += 8;
                }
            }
            return pointList;
        }

        /// <summary>
        /// Packs normalised points into the path layout that ArrayToPath reads, always as a single
        /// contour. Each point is scaled to preview pixels and converted to percent space in place,
        /// so the caller's list is overwritten. The header stores the preview size and the box in
        /// layer coordinates, followed by the contour count 1, the point count and the float pairs.
        /// </summary>
        private byte[] PathToArray(List<System.Windows.Point> pointList, double positionX, double positionY, double sizeX, double sizeY, double previewWidth, double previewHeight, double canvasWidth, double canvasHeight)
        {
            List<byte> arr = new List<byte>();

            for (int i = 0; i < pointList.Count; i++)
            {
                //上一级坐标系统：采样框像素宽高坐标系
                Point p0 = new Point(pointList[i].X * previewWidth, pointList[i].Y * previewHeight);

                //上一级坐标系统：百分比坐标系(位置X,位置Y,大小X,大小Y)
                Point p1 = ElromexTools.GraphicsHelper.ConvertToPercentPoint(p0, positionX, -positionY, sizeX, sizeY,
                    previewWidth, previewHeight);

                // The caller's list is mutated here. UpdateMaskObjectPath and the tracking loops
                // clear or rebuild their lists after each call, so no list is reused with its
                // converted values.
                pointList[i] = p1;
            }

            // The layer position is the box's top-left corner relative to the canvas. For example,
            // positionX 0, sizeX 0.5 and preview equal to canvas give (0 − 0.25 + 0.5) × 1 = 0.25.
            // positionY 0 and sizeY 0.5 give (0.5 − 0 − 0.25) = 0.25, so a centred half-size box
            // starts at (0.25, 0.25).
            arr.AddRange(BitConverter.GetBytes((int)previewWidth));
            arr.AddRange(BitConverter.GetBytes((int)previewHeight));

            //本级坐标系统 : 图层坐标系统
            Point position = new Point((positionX - sizeX / 2.0 + 0.5) * previewWidth / canvasWidth,
                (0.5 - positionY - sizeY / 2.0) * previewHeight / canvasHeight);
            Point size = new Point(sizeX * previewWidth / canvasWidth, sizeY * previewHeight / canvasHeight);

            arr.AddRange(BitConverter.GetBytes((float)position.X));
            arr.AddRange(BitConverter.GetBytes((float)position.Y));
            arr.AddRange(BitConverter.GetBytes((float)size.X));
            arr.AddRange(BitConverter.GetBytes((float)size.Y));

            // The contour count is fixed at 1 because all points are written as one contour.
            // ArrayToPath reads it back as contoursNumber.
            arr.AddRange(BitConverter.GetBytes(1));

            arr.AddRange(BitConverter.GetBytes(pointList.Count));

            for (int i = 0; i < pointList.Count; i++)
            {
                arr.AddRange(BitConverter.GetBytes((float)pointList[i].X));
                arr.AddRange(BitConverter.GetBytes((float)pointList[i].Y));
            }
            return arr.ToArray();
        }

        /// <summary>
        /// Reads the shape's position and size percentages and its packed path at the editor's
        /// EffectPosition, divides them by 100 and decodes the outline through ArrayToPath.
        /// iopShape must be non-null and must carry these parameters as double and byte[] values.
        /// </summary>
        private List<Point> GetShapePotionList(IOperatorProperty iopShape)
        {
            //图层坐标
            double positionX = (iopShape.GetParameter(EffectGuidParameterIDs.MaskParameterID_PositionXID).InterpolatedValue(_MaskEditorModel.EffectPosition) as TypedParameterValue<double>).Value / 100.00;
            double positionY = (iopShape.GetParameter(EffectGuidParameterIDs.MaskParameterID_PositionYID).InterpolatedValue(_MaskEditorModel.EffectPosition) as TypedParameterValue<double>).Value / 100.00;
            double sizeX = (iopShape.GetParameter(EffectGuidParameterIDs.MaskParameterID_SizeXID).InterpolatedValue(_MaskEditorModel.EffectPosition) as TypedParameterValue<double>).Value / 100.00;
            double sizeY = (iopShape.GetParameter(EffectGuidParameterIDs.MaskParameterID_SizeYID).InterpolatedValue(_MaskEditorModel.EffectPosition) as TypedParameterValue<double>).Value / 100.00;

            byte[] arrayPath = (iopShape.GetParameter(EffectGuidParameterIDs.MaskParameterID_PathID).InterpolatedValue(_MaskEditorModel.EffectPosition) as TypedParameterValue<byte[]>).Value;

            return ArrayToPath(arrayPath, positionX, positionY, sizeX, sizeY);
        }

        //从第一个Track开始顺序取图
        private List<Point> ParseSample(IBasePlayerModel _M_Player, MTime position, MTime vedioPos, IntPtr ptr, ref uint displayTickCount, ref int[] pointIdx, ref int pointCount)
        {
            // Seeks the tracking player, waits for a freshly presented frame and runs one
            // point-tracking step on it. The loop releases any sample whose display tick count
            // equals the previous one and polls again, spinning until a new frame arrives.
            // pointCount comes back as the number of points the tracker found, and pointIdx as
            // their indices in the original shape.
            _M_Player.Player.Seek(vedioPos, false, 0, false);

            InlaySample sample = InlayConnector.GetCurrentMediaSample(_M_Player.hWnd);
            while (sample == null || sample.GetDisplayTickCount() == displayTickCount)
            {
                if (sample != null)
                {
                    sample.Release();
                }
                sample = InlayConnector.GetCurrentMediaSample(_M_Player.hWnd);
            }
            // The tick is stored through the ref parameter, so the next call waits for a frame
            // newer than this one.
            displayTickCount = sample.GetDisplayTickCount();
            byte[] imageBuf = _MaskEditorModel.ConvertSampleToRGBA(sample);

            // The output array is sized to the expected count, and pointIdx is reset to 0..n-1
            // before each call. The caller matches entries of pointIdx against ascending original
            // indices to place the returned points.
            TrackPoint[] pointPro = new TrackPoint[pointCount];  //输出tracker后的shape点
            for (int i = 0; i < pointCount; i++)
            {
                pointIdx[i] = i;
            }
            // Passing element zero by ref hands the whole array to native code. pointCount is
            // updated in place to the number of points actually tracked.
            GraphCalculate_ShapeMotionTrack_GoTracker(ptr, imageBuf, (double)position, ref pointPro[0], ref pointIdx[0], ref pointCount);

            // Only the first pointCount results are copied. Points the tracker dropped are filled
            // with placeholders by the caller.
            List<System.Windows.Point> pcList = new List<System.Windows.Point>();
            for (int i = 0; i < pointCount; i++)
            {
                pcList.Add(new System.Windows.Point(pointPro[i].x, pointPro[i].y));
            }
            return pcList;
        }

        /// <summary>
        /// Returns how many frames a tracking pass may visit. The loops also stop at clip bounds,
        /// so this is an upper limit. For example, with FrameLength 40, CurrentPos 400 and Duration
        /// 4000, Backward gives 10, Forward gives 90, and Both gives 100 for each direction. The
        /// casts through double truncate partial frames.
        /// </summary>
        private uint GetSampleCount(MotionParseMode motionParseMode)
        {
            uint sampleCount = 0;
            switch (motionParseMode)
            {
                case MotionParseMode.Backward:
                    sampleCount = (uint)(double)(CurrentPos / _MaskEditorModel.FrameLength);
                    break;
                case MotionParseMode.BackwardStep:
                    // The step modes return 0 at the edges, which makes every analysis exit before
                    // opening a dialog. Stepping back from the first frame gives a negative
                    // aligned time.
                    if ((new MTime(CurrentPos - _MaskEditorModel.FrameLength).Aligned(_MaskEditorModel.FrameLength)) < 0)
                    {
                        return 0;
                    }
                    sampleCount = 1;
                    break;
                case MotionParseMode.Both:
                    sampleCount = (uint)(double)(Duration / _MaskEditorModel.FrameLength);
                    break;
                case MotionParseMode.ForwardStep:
                    // Stepping forward past Duration is likewise refused, so ForwardStep on the
                    // last frame does nothing.
                    if ((new MTime(CurrentPos + _MaskEditorModel.FrameLength)).Aligned(_MaskEditorModel.FrameLength) > Duration)
                    {
                        return 0;
                    }
                    sampleCount = 1;
                    break;
                case MotionParseMode.Forward:
                    sampleCount = (uint)(double)((Duration - CurrentPos) / _MaskEditorModel.FrameLength);
                    break;
                default:
                    break;
            }
            return sampleCount;
        }

        /// <summary>
        /// After a successful step, moves the editor playhead by one frame, clamped to TlRecIn or
        /// TlRecOut, so repeated step presses walk the clip. The continuous modes and Both leave
        /// the playhead where it was.
        /// </summary>
        private void SeekAfterMotionStep(MotionParseMode motionParseMode)
        {
            switch (motionParseMode)
            {
                case MotionParseMode.BackwardStep:
                    _MaskEditorModel.Position = Math.Max((double)_MaskEditorModel.TlRecIn, _MaskEditorModel.Position - _MaskEditorModel.FrameLength);
                    break;
                case MotionParseMode.ForwardStep:
                    _MaskEditorModel.Position = Math.Min((double)_MaskEditorModel.TlRecOut, _MaskEditorModel.Position + _MaskEditorModel.FrameLength);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Tracks the shape's outline points frame by frame and writes one keyframe per frame
        /// through UpdateMaskObjectPath. The first keyframe stores the untouched outline at
        /// CurrentPos. It returns true once any keyframe has been written, and the updated shape
        /// bag is handed back through the ref parameter after the worker has joined. A frame is
        /// skipped as a miss when no points are tracked. A pass ends at the clip bound, after
        /// missedPointLimited consecutive misses, on a bad deformation, or on cancel.
        /// </summary>
        private bool ObjectAnalysis(Braveren.TaltaNia.ITrack track, Braveren.TaltaNia.IBaseClip clip, ref OperatorPropertyBag shape, MotionParseMode motionParseMode, List<Point> pointList, int missedPointLimited)
        {
            bool trackingResult = false;

            if (pointList == null || pointList.Count <= 0)
            {
                return trackingResult;
            }
            // No reachable frame means no dialog and no thread. The method returns false, so the
            // caller writes nothing.
            uint sampleCount = GetSampleCount(motionParseMode);
            if (sampleCount == 0)
            {
                return trackingResult;
            }

            // The progress window's own dispatcher is used to close it from the worker. Cancel on
            // the window sets isClosed, which both loops check before each frame.
            ProgressWindow pw = new ProgressWindow(StringTranslator.GetString("ProgressWindow.MotionTrackTitle"), StringTranslator.GetString("ProgressWindow.MotionTrackTaskDescription"));
            Dispatcher parentWindowDispatcher = pw.Dispatcher;
            int frameCnt = 0;
            string progressText = StringTranslator.GetString("ProgressWindow.Tracking.ProgressText");
            pw.ProgressText = string.Format(progressText, frameCnt++, sampleCount);
            bool isClosed = false;

            MTime startTime = (MTime)track.GetClipTime(track.GetClipIndex(clip.ObjectId), 0);
            MTime endTime = (MTime)track.GetClipTime(track.GetClipIndex(clip.ObjectId), 1);

            // Preview and canvas sizes are read on the UI thread before the worker starts.
            // UpdateMaskObjectPath runs on the worker and receives them as plain numbers.
            double displayWidth = _MaskEditorModel.DrawingCanvas.PreviewView.PreviewUIElementWidth;
            double displayHeight = _MaskEditorModel.DrawingCanvas.PreviewView.PreviewUIElementHeight;
            double canvasWidth = _MaskEditorModel.DrawingCanvas.ActualWidth;
            double canvasHeight = _MaskEditorModel.DrawingCanvas.ActualHeight;

            // The handle is created inside the worker but destroyed on this thread after Join, so
            // it is never freed while GoTracker may still be using it.
            IntPtr tracker = IntPtr.Zero;
            int MissedPtCnt = 0;

            // The lambda works on this copy, replacing it with each UpdateMaskObjectPath result.
            // It is copied back to the ref parameter only after Join.
            OperatorPropertyBag shapeTemp = shape;
            List<Point> motionPath = new List<Point>();
            //TRACK
            Thread motionParseThrad = new Thread(() =>
            {
                IBasePlayerModel _M_Player = ClassTypeImplementingInterface.CreateInstance<IBasePlayerModel>();
                if (_M_Player == null)
                {
                    return;
                }

                // The first sample is the frame at the current position. It sizes the tracker and
                // supplies the RGBA image the points are seeded on.
                InlaySample sample = _MaskEditorModel.GetSample(_M_Player, parentWindowDispatcher, clip);
                int nWidth = (int)sample.GetWidth();
                int nHeight = (int)sample.GetHeight();
                uint displayTickCount = sample.GetDisplayTickCount();

                // 加载ROI
                byte[] ROI_Buf = _MaskEditorModel.ConvertSampleToRGBA(sample);

                // 初始化追踪管理器
                List<TrackPoint> pointPro = new List<TrackPoint>();
                // trackerPointCnt stays fixed at the shape's point count. Every keyframe path is
                // rebuilt to this length, so point i always refers to the same outline vertex.
                int trackerPointCnt = pointList.Count;        //本次Tracker输出的点数
                int[] pointIdx = new int[trackerPointCnt];   //本次Tracker输出的点在Shape点列表的下标
                for (int i = 0; i < pointList.Count; i++)
                {
                    TrackPoint tp = new TrackPoint();
                    tp.x = (float)pointList[i].X;
                    tp.y = (float)pointList[i].Y;
                    pointPro.Add(tp);
                    motionPath.Add(pointList[i]);
                }
                // The initial keyframe at CurrentPos records the user's outline unchanged. This is
                // why trackingResult becomes true even if every later frame fails.
                shapeTemp = UpdateMaskObjectPath(shapeTemp, new Tuple<List<Point>, MTime>(motionPath, CurrentPos), displayWidth, displayHeight, canvasWidth, canvasHeight);
                trackingResult = true;
                motionPath.Clear();
                List<TrackPoint> old_pointPro = pointPro;
                // The pitch is nWidth × 4 because ConvertSampleToRGBA produces four bytes per
                // pixel. The three float weights and the final 3 are passed to the native
                // initialiser as given.
                tracker = GraphCalculate_ShapeMotionTrack_InitTrackingManager(nWidth, nHeight, nWidth * 4, pointList.Count, 0.114014f, 0.586975f, 0.299011f, 3);
                // StartTracker seeds the handle with the first image and the outline points.
                // ToArray()[0] passes a temporary copy, so pointPro itself stays the unmodified
                // seed set.
                GraphCalculate_ShapeMotionTrack_StartTracker(tracker, ROI_Buf, ref pointPro.ToArray()[0], pointList.Count);

                // Backward, BackwardStep and Both run the backward pass. Both continues with the
                // forward pass after reseeding.
                if (motionParseMode == MotionParseMode.Backward || motionParseMode == MotionParseMode.BackwardStep || motionParseMode == MotionParseMode.Both)
                {
                    MissedPtCnt = 0;
                    for (int frameIdx = 1; frameIdx <= sampleCount && !isClosed; frameIdx++)
                    {
                        // vedioPos is the keyframe time, frameIdx frames before CurrentPos and
                        // aligned to the frame grid. For example, FrameLength 40, CurrentPos 400
                        // and frameIdx 3 give 280. seekPos applies the same offset to the editor
                        // playhead converted into clip time, and is used only to seek the player.
                        MTime vedioPos = (MTime)(-frameIdx * _MaskEditorModel.FrameLength) + CurrentPos;
                        vedioPos = vedioPos.Aligned(_MaskEditorModel.FrameLength);
                        // Stops the pass once the keyframe time would fall before the clip's
                        // start.
                        if (vedioPos < _MaskEditorModel.GetPosInClip(startTime))
                        {
                            break;
                        }

                        pw.ProgressText = string.Format(progressText, frameCnt++, sampleCount);

                        // The expected count is reset each frame, because ParseSample overwrites
                        // it with the number of points actually found.
                        int pointExtractedNumber = trackerPointCnt;
                        MTime seekPos = (MTime)(-frameIdx * _MaskEditorModel.FrameLength) + _MaskEditorModel.GetPosInClip((MTime)_MaskEditorModel.Position);
                        List<System.Windows.Point> result = ParseSample(_M_Player, vedioPos, seekPos, tracker, ref displayTickCount, ref pointIdx, ref pointExtractedNumber);
                        #region Bad Shape Deformation Detect 20180930
                        // A frame with no tracked points counts as a miss, and its keyframe still
                        // gets written with placeholders. With a limit of 30, misses 1 to 30 are
                        // written and the 31st consecutive miss ends the pass.
                        if (pointExtractedNumber <= 0)
                        {
                            if (MissedPtCnt >= missedPointLimited)
                            {
                                break;
                            }
                            else
                            {
                                MissedPtCnt += 1;
                            }
                        }
                        else
                        {
                            //追踪到的点
                            MissedPtCnt = 0;
                            // Any tracked frame resets the miss counter. The tracked points are
                            // converted back to TrackPoint so they can be compared with the last
                            // accepted set.
                            List<TrackPoint> new_pointPro = new List<TrackPoint>();
                            foreach (System.Windows.Point pc in result)
                            {
                                TrackPoint tp = new TrackPoint();
                                tp.x = (float)pc.X;
                                tp.y = (float)pc.Y;
                                new_pointPro.Add(tp);
                            }
                            // A bad deformation against the last accepted frame ends the pass
                            // before this frame is keyframed. The previous good keyframe therefore
                            // remains the last one.
                            if (GraphCalculate_ShapeMotionTrack_IsBadShapeDeformation(ref new_pointPro.ToArray()[0], new_pointPro.Count(), ref old_pointPro.ToArray()[0], old_pointPro.Count()))
                            {
                                break;
                            }
                            // Only accepted frames become the reference. Missed frames leave
                            // old_pointPro unchanged.
                            old_pointPro = new_pointPro;
                        }
                        #endregion
                        // Rebuilds a full-length path by walking every original index. If the next
                        // returned point belongs to this index, it is used; otherwise the fixed
                        // point (2, 2) is used. For example, 4 shape points with pointIdx [0, 2]
                        // give [r0, (2,2), r1, (2,2)]. The walk assumes pointIdx is ascending.
                        int resIdx = 0, ptrIdx = 0;
                        for (; resIdx < trackerPointCnt; resIdx++)
                        {
                            System.Windows.Point pc;

                            if (ptrIdx < pointExtractedNumber && resIdx == pointIdx[ptrIdx])
                            {
                                pc = result[ptrIdx];
                                ptrIdx++;
                            }
                            else
                            {
                                pc = new System.Windows.Point(2, 2);
                            }
                            motionPath.Add(pc);
                        }
                        // Each frame writes its own keyframe at vedioPos and replaces shapeTemp.
                        // motionPath is cleared because PathToArray has already rewritten its
                        // points in place.
                        shapeTemp = UpdateMaskObjectPath(shapeTemp, new Tuple<List<Point>, MTime>(motionPath, vedioPos), displayWidth, displayHeight, canvasWidth, canvasHeight);
                        trackingResult = true;
                        motionPath.Clear();
                    }

                    // Before the forward half of Both, the player returns to CurrentPos and waits
                    // for a new frame. The tracker is reseeded with the original image and the
                    // original points, so the forward pass starts from the user's outline rather
                    // than from the last backward frame.
                    if (motionParseMode == MotionParseMode.Both)
                    {
                        _M_Player.Player.Seek(CurrentPos, false, 0, true);
                        sample = InlayConnector.GetCurrentMediaSample(_M_Player.hWnd);
                        while (sample == null || sample.GetDisplayTickCount() == displayTickCount)
                        {
                            if (sample != null)
                            {
                                sample.Release();
                            }
                            sample = InlayConnector.GetCurrentMediaSample(_M_Player.hWnd);
                        }
                        displayTickCount = sample.GetDisplayTickCount();
                        GraphCalculate_ShapeMotionTrack_StartTracker(tracker, ROI_Buf, ref pointPro.ToArray()[0], pointList.Count);
                        old_pointPro = pointPro;
                    }
                }

                // Forward, ForwardStep and Both run the forward pass. It mirrors the backward loop
                // with positive offsets and the clip's end as the bound.
                if (motionParseMode == MotionParseMode.Forward || motionParseMode == MotionParseMode.ForwardStep || motionParseMode == MotionParseMode.Both)
                {
                    // Misses are counted separately for each direction, so a backward run of
                    // misses does not shorten the forward pass.
                    MissedPtCnt = 0;
                    for (int frameIdx = 1; frameIdx <= sampleCount && !isClosed; frameIdx++)
                    {
                        // For example, FrameLength 40, CurrentPos 400 and frameIdx 2 give a
                        // keyframe time of 480. The pass stops once this exceeds the clip end
                        // converted into clip time.
                        MTime vedioPos = (MTime)(frameIdx * _MaskEditorModel.FrameLength) + CurrentPos;
                        vedioPos = vedioPos.Aligned(_MaskEditorModel.FrameLength);
                        if (vedioPos > _MaskEditorModel.GetPosInClip(endTime))
                        {
                            break;
                        }

                        pw.ProgressText = string.Format(progressText, frameCnt++, sampleCount);

                        int pointExtractedNumber = trackerPointCnt;
                        MTime seekPos = (MTime)(frameIdx * _MaskEditorModel.FrameLength) + _MaskEditorModel.GetPosInClip((MTime)_MaskEditorModel.Position);
                        List<System.Windows.Point> result = ParseSample(_M_Player, vedioPos, seekPos, tracker, ref displayTickCount, ref pointIdx, ref pointExtractedNumber);
                        #region Bad Shape Deformation Detect 20180930
                        if (pointExtractedNumber <= 0)
                        {
                            if (MissedPtCnt >= missedPointLimited)
                            {
                                break;
                            }
                            else
                            {
                                MissedPtCnt += 1;
                            }
                        }
                        else
                        {
                            //追踪到的点
                            MissedPtCnt = 0;
                            List<TrackPoint> new_pointPro = new List<TrackPoint>();
                            foreach (System.Windows.Point pc in result)
                            {
                                TrackPoint tp = new TrackPoint();
                                tp.x = (float)pc.X;
                                tp.y = (float)pc.Y;
                                new_pointPro.Add(tp);
                            }
                            if (GraphCalculate_ShapeMotionTrack_IsBadShapeDeformation(ref new_pointPro.ToArray()[0], new_pointPro.Count(), ref old_pointPro.ToArray()[0], old_pointPro.Count()))
                            {
                                break;
                            }
                            old_pointPro = new_pointPro;
                        }

                        #endregion
                        int resIdx = 0, ptrIdx = 0;
                        for (; resIdx < trackerPointCnt; resIdx++)
                        {
                            // The placeholder is the default here and is replaced only when the
                            // returned index matches. The resulting path has the same layout as in
                            // the backward loop.
                            System.Windows.Point pc = new System.Windows.Point(2, 2);

                            if (ptrIdx < pointExtractedNumber && resIdx == pointIdx[ptrIdx])
                            {
                                pc = result[ptrIdx];
                                ptrIdx++;
                            }
                            motionPath.Add(pc);
                        }
                        shapeTemp = UpdateMaskObjectPath(shapeTemp, new Tuple<List<Point>, MTime>(motionPath, vedioPos), displayWidth, displayHeight, canvasWidth, canvasHeight);
                        trackingResult = true;
                        motionPath.Clear();
                    }
                }

                // The worker shuts its player down and closes the dialog only when the user has
                // not cancelled. Closing the dialog ends ShowDialog below.
                _M_Player.Shutdown();
                if (!isClosed)
                {
                    parentWindowDispatcher.Invoke(new Action(() => { pw.Close(); }));
                }
            });

            // Cancel only raises the flag. Both loops check it at the top of each frame, so a
            // frame that is already running completes and may still be keyframed.
            pw.Cancel += (s, args) =>
            {
                isClosed = true;
            };

            // The worker starts on Load, so the dialog exists and can be closed by the worker
            // before any frame is processed.
            pw.Load += (s, args) =>
            {
                motionParseThrad.Start();
            };

            Window parentWindow = System.Windows.Application.Current.MainWindow;
            pw.Owner = parentWindow;
            // ShowDialog blocks the UI thread until the worker closes the window or the user
            // cancels.
            pw.ShowDialog();

            // Join waits for the worker before the handle is destroyed and before shapeTemp is
            // read. After a cancel this also lets the current frame finish.
            motionParseThrad.Join();
            GraphCalculate_ShapeMotionTrack_DestroyTrackingManager(tracker);
            shape = shapeTemp;
            return trackingResult;
        }

        /// <summary>
        /// Merges per-shape timed point lists into one list of point groups sorted by time. Equal
        /// times share a group, in path order. Each path is walked with a cursor: an existing time
        /// appends to its group, and a smaller time inserts a new group. Reaching the end appends
        /// the remaining points as new groups. For example, [(A,t1),(B,t3)] merged with
        /// [(P,t1),(Q,t2),(R,t4)] gives t1:[A,P], t2:[Q], t3:[B], t4:[R].
        /// </summary>
        private List<Tuple<List<Point>, MTime>> ConvertPathListToPointList(List<List<Tuple<Point, MTime>>> motionPathList)
        {
            List<Tuple<List<Point>, MTime>> pointList = new List<Tuple<List<Point>, MTime>>();
            for (int j = motionPathList.Count, i = 0; i < j; i++)
            {
                int pCnt = motionPathList[i].Count;
                MTime timeSample;
                int j0 = 0, p = 0;
                while (p < pCnt)
                {
                    timeSample = motionPathList[i][p].Item2;
                    while (j0 < pointList.Count && pointList[j0].Item2 < timeSample)
                    {
                        ++j0;
                    }
                    // The first path meets an empty result, so it breaks at once and the trailing
                    // loop appends all its points in order.
                    if (j0 == pointList.Count)//走到末尾
                    {
                        break;
                    }
                    if (pointList[j0].Item2 == timeSample)
                    {
                        Point point = motionPathList[i][p].Item1;
                        pointList[j0].Item1.Add(point);
                    }
                    else
                    {
                        pointList.Insert(j0, new Tuple<List<Point>, MTime>(new List<Point> { motionPathList[i][p].Item1 }, motionPathList[i][p].Item2));
                    }
                    ++p;
                }
                while (p < pCnt)
                {
                    pointList.Add(new Tuple<List<Point>, MTime>(new List<Point> { motionPathList[i][p].Item1 }, motionPathList[i][p].Item2));
                    ++p;
                }
            }
            return pointList;
        }

        /// <summary>
        /// Derives the shape's box from the points' bounding box, packs the path and returns
        /// position and size in percent rounded to one decimal. For example, x and y in [0.25,
        /// 0.75] give size 0.5 × 0.5. positionX is 0.75 − 1.5/2 = 0 and positionY is 0.25 − 0.25 =
        /// 0, so the result is 50, 50, 0, 0. positionY grows upward: a box with y in [0, 0.5] gives
        /// +25.
        /// </summary>
        private void ParseMotionTrackPathInfo(List<Point> pointList, out double positionX, out double positionY, out double sizeX, out double sizeY, out byte[] arr, double previewWidth, double previewHeight, double canvasWidth, double canvasHeight)
        {
            // An empty list returns 0, 0 and sizes of 1 with a null path. These defaults are
            // neither scaled to percent nor rounded.
            if (pointList.Count == 0)
            {
                positionX = positionY = 0;
                sizeX = sizeY = 1;
                arr = null;
                return;
            }

            double minX = double.MaxValue;
            double minY = double.MaxValue;
            double maxX = double.MinValue;
            double maxY = double.MinValue;

            for (int i = 0; i < pointList.Count; i++)
            {
                minX = Math.Min(minX, pointList[i].X);
                maxX = Math.Max(maxX, pointList[i].X);
                minY = Math.Min(minY, pointList[i].Y);
                maxY = Math.Max(maxY, pointList[i].Y);
            }

            Point p1 = new Point(minX, minY);
            Point p2 = new Point(maxX, minY);
            Point p3 = new Point(maxX, maxY);
            Point p4 = new Point(minX, maxY);

            sizeX = p2.X - p1.X;
            sizeY = p4.Y - p1.Y;

            positionX = p2.X - (1 + sizeX) / 2;
            positionY = (1 - sizeY) / 2 - p2.Y;


            // PathToArray receives the unrounded fractions and rewrites pointList in place. The
            // rounding below affects only the four returned numbers.
            arr = PathToArray(pointList, positionX, positionY, sizeX, sizeY, previewWidth, previewHeight, canvasWidth, canvasHeight);

            // Rounding goes through decimal with AwayFromZero, so 33.35 becomes 33.4 rather than
            // being exposed to binary halfway errors.
            sizeX = Convert.ToDouble(Math.Round(Convert.ToDecimal(sizeX * 100), 1, MidpointRounding.AwayFromZero));
            sizeY = Convert.ToDouble(Math.Round(Convert.ToDecimal(sizeY * 100), 1, MidpointRounding.AwayFromZero));
            positionX = Convert.ToDouble(Math.Round(Convert.ToDecimal(positionX * 100), 1, MidpointRounding.AwayFromZero));
            positionY = Convert.ToDouble(Math.Round(Convert.ToDecimal(positionY * 100), 1, MidpointRounding.AwayFromZero));
        }

        /// <summary>
        /// Writes one tracked outline as keyframes at the path's time: position X and Y, size X and
        /// Y, and the packed path, each with Constant interpolation and relative time. It applies
        /// them to bag.IEP through ModifyOperator and returns the same bag object.
        /// ParseMotionTrackPathInfo rewrites the points of path.Item1 in place along the way.
        /// </summary>
        private OperatorPropertyBag UpdateMaskObjectPath(OperatorPropertyBag bag, Tuple<List<Point>, MTime> path, double previewWidth, double previewHeight, double canvasWidth, double canvasHeight)
        {
            IOperatorPropertyHelper iopHelper = AppFramework.PublicInterface.Get<IOperatorPropertyHelper>();

            double x, y, w, h;
            byte[] array;
            ParseMotionTrackPathInfo(path.Item1, out x, out y, out w, out h, out array, previewWidth, previewHeight, canvasWidth, canvasHeight);

            var time = path.Item2;
            {
                OperatorInterpolationAction action = new OperatorInterpolationAction();
                action.type = OperatorInterpolationActionType.ModifyKeyframe;
                action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, x), time) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE }, null, InterpolationTypes.Constant, TimeInterpolation.linear);
                action.ParameterID = EffectGuidParameterIDs.MaskParameterID_PositionXID;

                var actionList = new List<OperatorInterpolationAction>() { action };
                {
                    action = new OperatorInterpolationAction();
                    action.type = OperatorInterpolationActionType.ModifyKeyframe;
                    action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, y), time) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE }, null, InterpolationTypes.Constant, TimeInterpolation.linear);
                    action.ParameterID = EffectGuidParameterIDs.MaskParameterID_PositionYID;
                }
                actionList.Add(action);
                {
                    action = new OperatorInterpolationAction();
                    action.type = OperatorInterpolationActionType.ModifyKeyframe;
                    action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, w), time) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE }, null, InterpolationTypes.Constant, TimeInterpolation.linear);
                    action.ParameterID = EffectGuidParameterIDs.MaskParameterID_SizeXID;
                }
                actionList.Add(action);
                {
                    action = new OperatorInterpolationAction();
                    action.type = OperatorInterpolationActionType.ModifyKeyframe;
                    action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, h), time) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE }, null, InterpolationTypes.Constant, TimeInterpolation.linear);
                    action.ParameterID = EffectGuidParameterIDs.MaskParameterID_SizeYID;
                }
                actionList.Add(action);
                {
                    action = new OperatorInterpolationAction();
                    action.type = OperatorInterpolationActionType.ModifyKeyframe;
                    action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<byte[]>(ParameterType.ByteArray, array), time) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE }, null, InterpolationTypes.Constant, TimeInterpolation.linear);
                    action.ParameterID = EffectGuidParameterIDs.MaskParameterID_PathID;
                }
                actionList.Add(action);
                // All five parameters change in one ModifyOperator call. The shape's box and path
                // therefore always receive keyframes at the same times.
                bag.IEP = iopHelper.ModifyOperator(bag.IEP, actionList.ToArray(), MTime.Zero, true);
            }
            return bag;
        }

        /// <summary>
        /// Stores the shape list as a SubProp keyframe at time zero in the group property. The
        /// editor model then wraps the group into a select-area action, which is committed through
        /// OnEffectParametersChanged. The reassigned iopGroup is local; only the committed action
        /// reaches the effect.
        /// </summary>
        private void BuildShapeAction(IOperatorProperty iopGroup, List<IOperatorProperty> iopList)
        {
            OperatorInterpolationAction action = new OperatorInterpolationAction();
            action.type = OperatorInterpolationActionType.ModifyKeyframe;
            ParameterPoint price = new ParameterPoint(new TypedParameterValue<IOperatorProperty[]>(ParameterType.SubProp, iopList.ToArray()), MTime.Zero);
            action.key = new Keyframe(price);
            action.ParameterID = OperatorIDs.MaskShapeGroupID_Shapes;
            var actionList = new List<OperatorInterpolationAction>() { action };

            IOperatorPropertyHelper iopHelper = AppFramework.PublicInterface.Get<IOperatorPropertyHelper>();
            iopGroup = iopHelper.ModifyOperator(iopGroup, actionList.ToArray(), MTime.Zero, true);

            action = new OperatorInterpolationAction();
            _MaskEditorModel.GetModifySelectAreaAction(iopGroup, ref action);

            actionList = new List<OperatorInterpolationAction>() { action };
            OnEffectParametersChanged(actionList.ToArray(), true);
        }

        /// <summary>
        /// Prepares a shape for tracked keyframes. In the first group containing the bag, that
        /// shape gets IsDrawRectOnPoint set to 1 and keyframing enabled on its path at the shape's
        /// CurrentPos. The group is committed through BuildShapeAction, and the method stops after
        /// that group.
        /// </summary>
        private void SetShapeModifyEnable(ValuePropertyBag bag)
        {
            foreach (var item in _EffectPropertyBag.TheSubProps)
            {
                foreach (var shapeProp in item.Value)
                {
                    List<OperatorPropertyBag> shapeList = shapeProp.TheSubProps[OperatorIDs.MaskShapeGroupID_Shapes] as List<OperatorPropertyBag>;
                    List<IOperatorProperty> iopList = new List<IOperatorProperty>();
                    bool find = false;
                    for (int i = 0; i < shapeList.Count; i++)
                    {
                        if (shapeList[i].TheBag == bag)
                        {
                            find = true;
                            OperatorInterpolationAction shapeAction;
                            shapeAction = new OperatorInterpolationAction();
                            shapeAction.type = OperatorInterpolationActionType.ModifyKeyframe;
                            shapeAction.key = new Keyframe(new ParameterPoint(new TypedParameterValue<int>(ParameterType.Int, 1), MTime.Zero) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE }, null, InterpolationTypes.Constant, TimeInterpolation.linear);
                            shapeAction.ParameterID = OperatorIDs.MaskGraphCommonID_IsDrawRectOnPoint;
                            var actionList = new List<OperatorInterpolationAction>() { shapeAction };

                            IOperatorPropertyHelper iopHelper = AppFramework.PublicInterface.Get<IOperatorPropertyHelper>();
                            shapeList[i].IEP = iopHelper.ModifyOperator(shapeList[i].IEP, actionList.ToArray(), MTime.Zero, true);

                            List<int> parameterIdList = new List<int>() { EffectGuidParameterIDs.MaskParameterID_PathID };
                            shapeList[i].IEP = iopHelper.ModifyOperator(shapeList[i].IEP, OperatorParameterAction.EnableKeyframes, parameterIdList.ToArray(), shapeList[i].CurrentPos, ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE);
                        }
                        // Every shape's IEP is collected in its original order, the modified one
                        // included. The rewritten array therefore keeps each shape at its index.
                        iopList.Add(shapeList[i].IEP);
                    }
                    if (find)
                    {
                        BuildShapeAction(shapeProp.IEP, iopList);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Point tracking entry point. It reads the outline at EffectPosition, enables sub-prop and
        /// path keyframing, and tracks with a limit of 30 consecutive misses. Only when a keyframe
        /// was written does it commit the shape and move the playhead for the step modes.
        /// </summary>
        private void OnMotionTrackObjectAnalysis(ValuePropertyBag bag, Braveren.TaltaNia.ITrack track, Braveren.TaltaNia.IBaseClip clip, MotionParseMode motionParseMode)
        {
            IOperatorProperty iop = GetShapeIOPForBag(bag);
            List<System.Windows.Point> pointList = GetShapePotionList(iop);
            // An empty outline ends here, before keyframing is switched on, so nothing in the
            // effect changes.
            if (pointList.Count == 0)
            {
                return;
            }
            bag.SubPropKeyframesEnabled = true;
            SetShapeModifyEnable(bag);
            OperatorPropertyBag shape = _MaskEditorModel.GetCurShapePropertyBag();
            if (!ObjectAnalysis(track, clip, ref shape, motionParseMode, pointList, 30))
            {
                return;
            }

            // The tracked bag replaces the current shape in the current area and is committed once
            // for the whole run.
            ApplyShapePathChange(shape);
            SeekAfterMotionStep(motionParseMode);
        }

        /// <summary>
        /// Segmentation tracking entry point. A shape whose path already holds a finished track,
        /// IsTrackFinished 1 plus a 16-byte Guid path, takes its outline from the selected
        /// multipolygon on the canvas; any other shape uses its own path. New per-frame results are
        /// merged with the old ones, except in Both, and stored as a static source under a new
        /// Guid. The shape is then pointed at that source.
        /// </summary>
        private void OnMotionTrackSegmentationAnalysis(ValuePropertyBag bag, Braveren.TaltaNia.ITrack track, Braveren.TaltaNia.IBaseClip clip, MotionParseMode motionParseMode)
        {
            OperatorPropertyBag shape = _MaskEditorModel.GetCurShapePropertyBag();
            IOperatorProperty iop = GetShapeIOPForBag(bag);
            int isTrackFinished = (iop.GetParameter(EffectGuidParameterIDs.MaskParameterID_IsTrackFinishedID).InterpolatedValue(_MaskEditorModel.EffectPosition) as TypedParameterValue<int>).Value;
            byte[] arrayPath = (iop.GetParameter(EffectGuidParameterIDs.MaskParameterID_PathID).InterpolatedValue(_MaskEditorModel.EffectPosition) as TypedParameterValue<byte[]>).Value;
            // A 16-byte path is the Guid.ToByteArray length that UpdateSegTrackSource writes.
            // Together with IsTrackFinished 1 it marks a shape whose path refers to stored
            // tracking data.
            bool shapeEnable = (isTrackFinished == 1) && (arrayPath.Length == 16);

            List<System.Windows.Point> pointList = new List<Point>();

            if (shapeEnable)
            {
                double positionX = (iop.GetParameter(EffectGuidParameterIDs.MaskParameterID_PositionXID).InterpolatedValue(_MaskEditorModel.EffectPosition) as TypedParameterValue<double>).Value / 100.00;
                double positionY = (iop.GetParameter(EffectGuidParameterIDs.MaskParameterID_PositionYID).InterpolatedValue(_MaskEditorModel.EffectPosition) as TypedParameterValue<double>).Value / 100.00;
                double sizeX = (iop.GetParameter(EffectGuidParameterIDs.MaskParameterID_SizeXID).InterpolatedValue(_MaskEditorModel.EffectPosition) as TypedParameterValue<double>).Value / 100.00;
                double sizeY = (iop.GetParameter(EffectGuidParameterIDs.MaskParameterID_SizeYID).InterpolatedValue(_MaskEditorModel.EffectPosition) as TypedParameterValue<double>).Value / 100.00;
                // For a finished track, the canvas must have a multipolygon graph selected.
                // Otherwise nothing is tracked and nothing changes.
                MaskGraphMultiPolygon curGraph = _MaskEditorModel.DrawingCanvas.GetSelectGraph() as MaskGraphMultiPolygon;
                if (curGraph == null)
                {
                    return;
                }
                byte[] curPathArray = curGraph.GetPathArray();
                pointList = ArrayToPath(curPathArray, positionX, positionY, sizeX, sizeY);
            }
            else
            {
                pointList = GetShapePotionList(iop);
            }
            // No outline points means a warning with a do-not-show-again option. No tracking runs.
            if (pointList.Count == 0)
            {
                BraverenMessageBox.Show("SegmentationTrackAgain", MessageBoxResult.OK,
                                    Application.Current.MainWindow,
                                    StringTranslator.GetString("BraverenMessageBox.SegmentationTrackAgain.WarningMessage"),
                                    StringTranslator.GetString("BraverenMessageBox.SegmentationTrack.WarningCaption"),
                                    MessageBoxButton.OK, MessageBoxImage.Exclamation, MessageBoxResult.OK, true,
                                    string.Empty, StringTranslator.GetString("BraverenMessageBox.SegmentationTrack.NotDisplay"));
                return;
            }
            // The editor finishes any drawing in progress before the dialog opens.
            _MaskEditorModel.MaskDrawDone();

            int sensitivity = GetMotionTrackSensitivity(iop);
            int trakingAlgorithm = GetMotionTrackAlgorithm(iop);
            byte[] tmp = SegmentationTrack_ObjectObjectAnalysis(track, clip, motionParseMode, pointList, sensitivity, trakingAlgorithm);
            if (tmp == null || tmp.Length == 0)
            {
                return;
            }
            byte[] result;
            if (shapeEnable)
            {
                Guid colorID = Guid.Empty;
                List<MontionFaceInfo> faces = new List<MontionFaceInfo>();
                // Both retracks the whole range, so the old results are not loaded and the new
                // ones replace them. Other modes need existing results; if there are none, the
                // freshly tracked data is discarded.
                if (motionParseMode != MotionParseMode.Both)
                {
                    faces = _MaskEditorModel.GetShapeFaceInfos(iop, ref colorID);
                    if (faces == null || faces.Count == 0)
                    {
                        return;
                    }
                }
                List<MontionFaceInfo> newFaces = GraphFaceHelper.ConvertArrayToMontionFaceInfos(tmp);
                // The old and new frame results are merged and repacked with the frame length.
                result = GraphFaceHelper.ConvertMontionFaceInfosToArray(GraphFaceHelper.MergeMontionFaceInfos(faces, newFaces), _MaskEditorModel.FrameLength);
                // The old source's id is the 16-byte path. That source is deleted before the
                // merged data is stored under a new id.
                Guid ID = new Guid(arrayPath);
                _MaskEditorModel.DeleteStaticSource(ID);
            }
            else
            {
                List<MontionFaceInfo> newFaces = GraphFaceHelper.ConvertArrayToMontionFaceInfos(tmp);
                result = GraphFaceHelper.ConvertMontionFaceInfosToArray(newFaces, _MaskEditorModel.FrameLength);
            }

            // Every run stores its result under a fresh Guid. UpdateSegTrackSource writes that
            // Guid into the shape's path, so the path always names the current data.
            Guid colorIDNew = Guid.NewGuid();
            _MaskEditorModel.SetStaticSource(colorIDNew, result);
            shape = UpdateSegTrackSource(shape, colorIDNew);
            ApplyShapePathChange(shape);
            SeekAfterMotionStep(motionParseMode);
        }
        /// <summary>
        /// Runs segmentation tracking behind a modal progress dialog and returns every frame's mask
        /// result packed by GraphFaceHelper. The worker rasterises the outline on the current frame
        /// and registers it with the clip's 2D transform. It then seeks frame by frame, tracking
        /// with the clip transform taken at each frame's time. A failed registration closes the
        /// dialog, and a warning is shown after Join.
        /// </summary>
        byte[] SegmentationTrack_ObjectObjectAnalysis(Braveren.TaltaNia.ITrack track, Braveren.TaltaNia.IBaseClip clip, MotionParseMode motionParseMode, List<Point> pointList, int sensitivity, int trakingAlgorithm)
        {
            uint sampleCount = GetSampleCount(motionParseMode);
            if (sampleCount == 0)
            {
                return null;
            }
            // resultHit is cleared only by a failed registration. A cancelled or short run still
            // counts as a hit and returns whatever frames were collected.
            bool resultHit = true;

            List<byte[]> res = new List<byte[]>();

            ProgressWindow pw = new ProgressWindow(StringTranslator.GetString("ProgressWindow.MotionTrackTitle"), StringTranslator.GetString("ProgressWindow.MotionTrackTaskDescription"));
            Dispatcher parentWindowDispatcher = pw.Dispatcher;
            int frameCnt = 0;
            string progressText = StringTranslator.GetString("ProgressWindow.Tracking.ProgressText");
            pw.ProgressText = string.Format(progressText, frameCnt++, sampleCount);
            bool isClosed = false;

            MTime startTime = (MTime)track.GetClipTime(track.GetClipIndex(clip.ObjectId), 0);
            MTime endTime = (MTime)track.GetClipTime(track.GetClipIndex(clip.ObjectId), 1);
            IntPtr tracker = IntPtr.Zero;
            // The clip property and the playhead are captured on the UI thread before the worker
            // uses them.
            IOperatorProperty clipPropertyIOP = GetClipPropertyIOP();
            MTime currentPosition = (MTime)_MaskEditorModel.Position;
            //TRACK
            Thread motionParseThrad = new Thread(() =>
            {
                IBasePlayerModel _M_Player = ClassTypeImplementingInterface.CreateInstance<IBasePlayerModel>();
                if (_M_Player == null)
                {
                    return;
                }

                InlaySample sample = _MaskEditorModel.GetSample(_M_Player, parentWindowDispatcher, clip);

                _TrackImgWidth = (int)sample.GetWidth();
                int nWidth = _TrackImgWidth;
                _TrackImgHeight = (int)sample.GetHeight();
                int nHeight = _TrackImgHeight;
                uint displayTickCount = sample.GetDisplayTickCount();
                
                // 加载ROI
                byte[] ROI_Buf = _MaskEditorModel.ConvertSampleToRGBA(sample);
                double positionX = 0, positionY = 0;
                byte[] pathArray = null;
                int ReturnByteLen = -1;
                double pathPositionX, pathPositionY, sizeX, sizeY;
                // As in SmartBrushTrackTest, the frame size serves as both preview and canvas
                // size, so the packed path is in frame pixels.
                ParseMotionTrackPathInfo(pointList, out pathPositionX, out pathPositionY, out sizeX, out sizeY, out pathArray, nWidth, nHeight, nWidth, nHeight);
                byte[] roidata_RGBA = MaskBinaryParsing.Unpack(pathArray, ref ReturnByteLen);
                if (roidata_RGBA == null)
                {
                    roidata_RGBA = pathArray;
                }
                BufferSample buffer_mat_Mask = new BufferSample(nWidth, nHeight, 1);
                GraphCalculate_GetMaskByContours_MaskEditorModel(buffer_mat_Mask.Buf, buffer_mat_Mask.Height, buffer_mat_Mask.Width,
                    roidata_RGBA, -positionX * nWidth, -positionY * nHeight);

                tracker = GraphCalculate_SegmentationTrack_InitTrackingManager();
                double clipOffsetX = GetClipPropertyValue<double>(OperatorIDs.PropertyID_PositionX, 0, clipPropertyIOP, currentPosition) / 100.0;
                double clipOffsetY = GetClipPropertyValue<double>(OperatorIDs.PropertyID_PositionY, 0, clipPropertyIOP, currentPosition) / 100.0;
                double clipScaleX = GetClipPropertyValue<double>(OperatorIDs.PropertyID_SizeX, 100, clipPropertyIOP, currentPosition) / 100.0;
                double clipScaleY = GetClipPropertyValue<double>(OperatorIDs.PropertyID_SizeY, 100, clipPropertyIOP, currentPosition) / 100.0;
                double clipAngle = -GetClipPropertyValue<double>(OperatorIDs.PropertyID_Rotate, 0, clipPropertyIOP, currentPosition);
                // A failed registration sets resultHit to false, shuts the player down and closes
                // the dialog. res stays empty, and the warning appears after ShowDialog returns.
                if (!GraphCalculate_SegmentationTrack_RegisterTrackInfomation_With2DTransform(tracker, ROI_Buf, nWidth, nHeight, nWidth * 4, buffer_mat_Mask.Buf, sensitivity, clipOffsetX, clipOffsetY, clipScaleX, clipScaleY, clipAngle, trakingAlgorithm))
                {
                    resultHit = false;
                    _M_Player.Shutdown();
                    if (!isClosed)
                    {
                        parentWindowDispatcher.Invoke(new Action(() =>
                        {
                            // isClosed is checked again inside the UI callback, because Cancel
                            // runs on the UI thread and may have fired after the worker's own
                            // check.
                            if (!isClosed)
                            {
                                pw.Close();
                            }
                        }));
                    }
                    return;
                }

                if (motionParseMode == MotionParseMode.Backward || motionParseMode == MotionParseMode.BackwardStep || motionParseMode == MotionParseMode.Both)
                {
                    if (motionParseMode == MotionParseMode.Both)
                    {
                        // Both first tracks the current frame itself. The player seeks to the
                        // aligned clip-relative playhead, and the result is stored under
                        // CurrentPos.
                        MTime firstposition = _MaskEditorModel.GetPosInClip((MTime)_MaskEditorModel.Position);
                        firstposition.Align(_MaskEditorModel.FrameLength);
                        byte[] resultPtr = SegmentationTrack_GetFrameResultWithClipTransform(tracker, _M_Player, CurrentPos, firstposition, ref displayTickCount, nWidth, nHeight, nWidth * 4, sensitivity, clipPropertyIOP, trakingAlgorithm, isClosed);
                        if (resultPtr != null)
                        {
                            res.Add(GraphFaceHelper.ArrayToKeyframePackage(CurrentPos, null, resultPtr));
                        }
                    }
                    for (int frameIdx = 1; frameIdx <= sampleCount && !isClosed; frameIdx++)
                    {
                        MTime vedioPos = (MTime)(-frameIdx * _MaskEditorModel.FrameLength) + CurrentPos;
                        vedioPos.Align(_MaskEditorModel.FrameLength);
                        MTime seekPos = (MTime)(-frameIdx * _MaskEditorModel.FrameLength) + _MaskEditorModel.GetPosInClip((MTime)_MaskEditorModel.Position);
                        seekPos.Align(_MaskEditorModel.FrameLength);
                        // The pass stops once the clip-relative seek position falls before the
                        // clip start.
                        if (seekPos < _MaskEditorModel.GetPosInClip(startTime))
                        {
                            break;
                        }
                        pw.ProgressText = string.Format(progressText, frameCnt++, sampleCount);

                        // The time stored with each result is the player's Position, read before
                        // this frame's seek.
                        MTime curPosition = _M_Player.Position;
                        // vedioPos is the time handed to the tracker and used to look up the clip
                        // transform; seekPos drives the player. isClosed is passed by value as a
                        // snapshot.
                        byte[] resultPtr = SegmentationTrack_GetFrameResultWithClipTransform(tracker, _M_Player, vedioPos, seekPos, ref displayTickCount, nWidth, nHeight, nWidth * 4, sensitivity, clipPropertyIOP, trakingAlgorithm, isClosed);
                        if (resultPtr != null)
                        {
                            res.Add(GraphFaceHelper.ArrayToKeyframePackage(curPosition, null, resultPtr));
                        }
                    }
                }

                if (motionParseMode == MotionParseMode.Forward || motionParseMode == MotionParseMode.ForwardStep || motionParseMode == MotionParseMode.Both)
                {
                    for (int frameIdx = 1; frameIdx <= sampleCount && !isClosed; frameIdx++)
                    {
                        MTime vedioPos = (MTime)(frameIdx * _MaskEditorModel.FrameLength) + CurrentPos;
                        vedioPos.Align(_MaskEditorModel.FrameLength);
                        MTime seekPos = (MTime)(frameIdx * _MaskEditorModel.FrameLength) + _MaskEditorModel.GetPosInClip((MTime)_MaskEditorModel.Position);
                        seekPos.Align(_MaskEditorModel.FrameLength);
                        // The forward pass ends once the clip-relative seek position exceeds the
                        // clip end.
                        if (seekPos > _MaskEditorModel.GetPosInClip(endTime))
                        {
                            break;
                        }

                        pw.ProgressText = string.Format(progressText, frameCnt++, sampleCount);

                        MTime curPosition = _M_Player.Position;
                        byte[] resultPtr = SegmentationTrack_GetFrameResultWithClipTransform(tracker, _M_Player, vedioPos, seekPos, ref displayTickCount, nWidth, nHeight, nWidth * 4, sensitivity, clipPropertyIOP, trakingAlgorithm, isClosed);
                        if (resultPtr != null)
                        {
                            res.Add(GraphFaceHelper.ArrayToKeyframePackage(curPosition, null, resultPtr));
                        }
                    }
                }
                _M_Player.Shutdown();
                if (!isClosed)
                {
                    parentWindowDispatcher.Invoke(new Action(() =>
                    {
                        if (!isClosed)
                        {
                            pw.Close();
                        }
                    }));
                }
            });

            pw.Cancel += (s, args) =>
            {
                isClosed = true;
            };

            pw.Load += (s, args) =>
            {
                motionParseThrad.Name = "motionParseThrad";
                motionParseThrad.Start();
            };

            Window parentWindow = System.Windows.Application.Current.MainWindow;
            pw.Owner = parentWindow;
            pw.ShowDialog();
            // Join guarantees the worker has stopped using the handle before it is destroyed
            // below.
            motionParseThrad.Join();
            if (!resultHit)
            {
                BraverenMessageBox.Show(System.Windows.Application.Current.MainWindow,
                    StringTranslator.GetString("BraverenMessageBox.SegmentationTrack.WarningMessage"),
                    StringTranslator.GetString("BraverenMessageBox.SegmentationTrack.WarningCaption"),
                    MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            GraphCalculate_SegmentationTrack_DestroyTrackingManager(tracker);
            // The collected per-frame packages are combined into one array with the frame length.
            // OnMotionTrackSegmentationAnalysis treats a null or empty result as nothing to apply.
            return GraphFaceHelper.ListByteToPackage(res, _MaskEditorModel.FrameLength);
        }

        /// <summary>
        /// Tracks one frame without a clip transform. It seeks to one frame after vedioPos and
        /// waits for a new sample. A first call with a null buffer asks for the result size; a
        /// second call fills a buffer of that size. It returns null when the size is zero.
        /// </summary>
        byte[] SegmentationTrack_GetFrameResult(IntPtr ptr, IBasePlayerModel _M_Player, MTime position, MTime vedioPos, ref uint displayTickCount, int nWidth, int nHeight, int nPitch, int sensitivity, int trackAlgorithm)
        {
            MTime oneFrameTime = new MTime(_MaskEditorModel.FrameLength);
            _M_Player.Player.Seek(vedioPos + oneFrameTime, false, 0, false);

            InlaySample sample = InlayConnector.GetCurrentMediaSample(_M_Player.hWnd);
            while (sample == null || sample.GetDisplayTickCount() == displayTickCount)
            {
                if (sample != null)
                {
                    sample.Release();
                }
                sample = InlayConnector.GetCurrentMediaSample(_M_Player.hWnd);
            }
            displayTickCount = sample.GetDisplayTickCount();
            byte[] imageBuf = _MaskEditorModel.ConvertSampleToRGBA(sample);

            byte[] resultPtr = null;
            int MaskSize = 0;
            GraphCalculate_SegmentationTrack_Tracking(ptr, imageBuf, nWidth, nHeight, nPitch, (double)position, ref MaskSize, null, sensitivity, trackAlgorithm);
            if (MaskSize > 0)
            {
                resultPtr = new byte[MaskSize];
                GraphCalculate_SegmentationTrack_Tracking(ptr, imageBuf, nWidth, nHeight, nPitch, (double)position, ref MaskSize, resultPtr, sensitivity, trackAlgorithm);
            }

            return resultPtr;
        }

        /// <summary>
        /// Tracks one frame under the clip's 2D transform. It seeks exactly to videoPos and waits
        /// for a new sample, then reads the clip's offset, scale and rotation at position. An
        /// animated clip transform is therefore followed frame by frame. It uses the same
        /// size-query-then-fill sequence and returns null when nothing was produced.
        /// </summary>
        byte[] SegmentationTrack_GetFrameResultWithClipTransform(IntPtr ptr, IBasePlayerModel _M_Player, MTime position, MTime videoPos, ref uint displayTickCount, int nWidth, int nHeight, int nPitch, int sensitivity, IOperatorProperty clipPropertyIOP, int trakingAlgorithm, bool isClosed)
        {
            _M_Player.Player.Seek(videoPos, false, 0, true);

            InlaySample sample = InlayConnector.GetCurrentMediaSample(_M_Player.hWnd);
            while (sample == null || sample.GetDisplayTickCount() == displayTickCount)
            {
                if (sample != null)
                {
                    sample.Release();
                }
                sample = InlayConnector.GetCurrentMediaSample(_M_Player.hWnd);
            }
            displayTickCount = sample.GetDisplayTickCount();
            byte[] imageBuf = _MaskEditorModel.ConvertSampleToRGBA(sample);

            byte[] resultPtr = null;
            int MaskSize = 0;

            double clipOffsetX = GetClipPropertyValue<double>(OperatorIDs.PropertyID_PositionX, 0, clipPropertyIOP, position) / 100.0;
            double clipOffsetY = GetClipPropertyValue<double>(OperatorIDs.PropertyID_PositionY, 0, clipPropertyIOP, position) / 100.0;
            double clipScaleX = GetClipPropertyValue<double>(OperatorIDs.PropertyID_SizeX, 100, clipPropertyIOP, position) / 100.0;
            double clipScaleY = GetClipPropertyValue<double>(OperatorIDs.PropertyID_SizeY, 100, clipPropertyIOP, position) / 100.0;
            double clipAngle = -GetClipPropertyValue<double>(OperatorIDs.PropertyID_Rotate, 0, clipPropertyIOP, position);
            if (!GraphCalculate_SegmentationTrack_Tracking_With2DTransform(ptr, imageBuf, nWidth, nHeight, nPitch, (double)position, ref MaskSize, null, sensitivity, clipOffsetX, clipOffsetY, clipScaleX, clipScaleY, clipAngle, trakingAlgorithm))
            {
                // When the size query reports false, it is issued once more with the same
                // arguments before MaskSize is checked.
                GraphCalculate_SegmentationTrack_Tracking_With2DTransform(ptr, imageBuf, nWidth, nHeight, nPitch, (double)position, ref MaskSize, null, sensitivity, clipOffsetX, clipOffsetY, clipScaleX, clipScaleY, clipAngle, trakingAlgorithm);
            }
            if (MaskSize > 0)
            {
                resultPtr = new byte[MaskSize];
                GraphCalculate_SegmentationTrack_Tracking_With2DTransform(ptr, imageBuf, nWidth, nHeight, nPitch, (double)position, ref MaskSize, resultPtr, sensitivity, clipOffsetX, clipOffsetY, clipScaleX, clipScaleY, clipAngle, trakingAlgorithm);
            }


            return resultPtr;
        }

        /// <summary>
        /// Points the shape at stored segmentation data. The path keyframe becomes the Guid bytes,
        /// IsTrackFinished becomes 1, position is reset to 0 and size to 100 percent, and the view
        /// size becomes the last tracked frame size. Keyframes are all at time zero with Linear
        /// interpolation. Keyframing is then enabled on the path parameter.
        /// </summary>
        private OperatorPropertyBag UpdateSegTrackSource(OperatorPropertyBag bag, Guid id)
        {
            IOperatorPropertyHelper iopHelper = AppFramework.PublicInterface.Get<IOperatorPropertyHelper>();

            OperatorInterpolationAction action = new OperatorInterpolationAction();

            List<OperatorInterpolationAction> actions = new List<OperatorInterpolationAction>();

            ParameterPoint pp = new ParameterPoint(new TypedParameterValue<byte[]>(ParameterType.ByteArray, id.ToByteArray()), 0);
            pp.ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE;
            action.type = OperatorInterpolationActionType.ModifyKeyframe;
            action.key = new Keyframe(pp, null, InterpolationTypes.Linear, TimeInterpolation.linear);
            action.ParameterID = EffectGuidParameterIDs.MaskParameterID_PathID;
            actions.Add(action);

            action.type = OperatorInterpolationActionType.ModifyKeyframe;
            action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<int>(ParameterType.Int, 1), new MTime(0)), null, InterpolationTypes.Linear, TimeInterpolation.linear);
            action.ParameterID = EffectGuidParameterIDs.MaskParameterID_IsTrackFinishedID;
            actions.Add(action);

            action.type = OperatorInterpolationActionType.ModifyKeyframe;
            action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, 0.0f), new MTime(0)), null, InterpolationTypes.Linear, TimeInterpolation.linear);
            action.ParameterID = EffectGuidParameterIDs.MaskParameterID_PositionXID;
            actions.Add(action);

            action.type = OperatorInterpolationActionType.ModifyKeyframe;
            action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, 0.0f), new MTime(0)), null, InterpolationTypes.Linear, TimeInterpolation.linear);
            action.ParameterID = EffectGuidParameterIDs.MaskParameterID_PositionYID;
            actions.Add(action);

            action.type = OperatorInterpolationActionType.ModifyKeyframe;
            action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, 100.0f), new MTime(0)), null, InterpolationTypes.Linear, TimeInterpolation.linear);
            action.ParameterID = EffectGuidParameterIDs.MaskParameterID_SizeXID;
            actions.Add(action);

            action.type = OperatorInterpolationActionType.ModifyKeyframe;
            action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, 100.0f), new MTime(0)), null, InterpolationTypes.Linear, TimeInterpolation.linear);
            action.ParameterID = EffectGuidParameterIDs.MaskParameterID_SizeYID;
            actions.Add(action);

            action.type = OperatorInterpolationActionType.ModifyKeyframe;
            // The view size comes from the shared fields written by the worker thread of the run
            // that just finished.
            action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<int>(ParameterType.Int, _TrackImgHeight), new MTime(0)), null, InterpolationTypes.Linear, TimeInterpolation.linear);
            action.ParameterID = EffectGuidParameterIDs.MaskParameterID_ViewHeightID;
            actions.Add(action);

            action.type = OperatorInterpolationActionType.ModifyKeyframe;
            action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<int>(ParameterType.Int, _TrackImgWidth), new MTime(0)), null, InterpolationTypes.Linear, TimeInterpolation.linear);
            action.ParameterID = EffectGuidParameterIDs.MaskParameterID_ViewWidthID;
            actions.Add(action);

            bag.IEP = iopHelper.ModifyOperator(bag.IEP, actions.ToArray(), MTime.Zero, true);

            OperatorParameterAction action2 = OperatorParameterAction.EnableKeyframes;
            int[] ids = new int[] { EffectGuidParameterIDs.MaskParameterID_PathID };
            bag.IEP = iopHelper.ModifyOperator(bag.IEP, action2, ids, MTime.Zero, ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE);
            return bag;
        }

        /// <summary>
        /// Writes a byte array to the extra track source path parameter at relative time zero with
        /// Constant interpolation and returns the same bag. This ModifyOperator call leaves out the
        /// boolean argument used by the other writers.
        /// </summary>
        private OperatorPropertyBag UpdateExtraTrackSource(OperatorPropertyBag bag, byte[] arr)
        {
            IOperatorPropertyHelper iopHelper = AppFramework.PublicInterface.Get<IOperatorPropertyHelper>();

            List<OperatorInterpolationAction> actions = new List<OperatorInterpolationAction>();

            OperatorInterpolationAction action = new OperatorInterpolationAction();
            action.type = OperatorInterpolationActionType.ModifyKeyframe;
            action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<byte[]>(ParameterType.ByteArray, arr), 0) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE }, null, InterpolationTypes.Constant, TimeInterpolation.linear);
            action.ParameterID = EffectGuidParameterIDs.MaskParameterID_ExtraTrackSourcePathID;

            actions.Add(action);
            bag.IEP = iopHelper.ModifyOperator(bag.IEP, actions.ToArray(), MTime.Zero);
            return bag;
        }

        /// <summary>
        /// Face tracking entry point. It loads the shape's stored face results and their source id,
        /// and picks the face at CurrentPos. If there is none, it moves the editor to the nearest
        /// frame that has one. It then tracks from that face's boundary, merges the new results
        /// into the old, replaces the static source and points the shape's path at the new id.
        /// </summary>
        private void OnMotionTrackFaceAnalysis(ValuePropertyBag bag, Braveren.TaltaNia.ITrack track, Braveren.TaltaNia.IBaseClip clip, MotionParseMode motionParseMode)
        {
            IOperatorProperty iop = GetShapeIOPForBag(bag);
            Guid oldID = Guid.Empty;
            List<MontionFaceInfo> faces = _MaskEditorModel.GetShapeFaceInfos(iop, ref oldID);
            if (faces == null || faces.Count == 0)
            {
                return;
            }

            MontionFaceInfo info = GraphFaceHelper.GetCurrentFaceInfo(faces, (double)CurrentPos);
            if (info == null || info.FacePoints == null || info.FacePoints.Count == 0)
            {
                // SeekToHasFaceFrame also moves the editor playhead to the chosen face's time. If
                // no stored frame has face points, nothing is tracked.
                info = SeekToHasFaceFrame(motionParseMode, faces);
                if (info == null || info.FacePoints == null || info.FacePoints.Count == 0)
                {
                    return;
                }
            }

            _MaskEditorModel.MaskDrawDone();

            // The boundary comes from the chosen face's first outline. An empty tracking result
            // leaves the stored faces and the shape untouched.
            byte[] tmp = FaceTrack_ObjectObjectAnalysis(track, clip, motionParseMode, FaceTrack_GetSelectedFaceBoundary(info));
            if (tmp == null || tmp.Length == 0)
            {
                return;
            }

            List<MontionFaceInfo> newFaces = GraphFaceHelper.ConvertArrayToMontionFaceInfos(tmp);
            byte[] result = GraphFaceHelper.ConvertMontionFaceInfosToArray(GraphFaceHelper.MergeMontionFaceInfos(faces, newFaces), _MaskEditorModel.FrameLength);

            Guid colorID = Guid.NewGuid();
            // The old source is deleted before the merged data is stored under a new Guid, so only
            // the latest face data stays registered.
            _MaskEditorModel.DeleteStaticSource(oldID);
            _MaskEditorModel.SetStaticSource(colorID, result);

            OperatorPropertyBag shape = _MaskEditorModel.GetCurShapePropertyBag();
            shape = UpdateMaskFacePath(shape, colorID);

            ApplyShapePathChange(shape);
            SeekAfterMotionStep(motionParseMode);
        }

        /// <summary>
        /// Runs face tracking behind a modal progress dialog and returns the packed per-frame face
        /// results. The worker creates the face tracker at frame size and selects the face on the
        /// current frame with the clip transform. It then tracks backward and/or forward frame by
        /// frame. Each result is stored in the face slot of a keyframe package, with the mask slot
        /// null.
        /// </summary>
        byte[] FaceTrack_ObjectObjectAnalysis(Braveren.TaltaNia.ITrack track, Braveren.TaltaNia.IBaseClip clip, MotionParseMode motionParseMode, float[] faceBoundary)
        {
            uint sampleCount = GetSampleCount(motionParseMode);
            if (sampleCount == 0)
            {
                return null;
            }
            List<byte[]> res = new List<byte[]>();

            ProgressWindow pw = new ProgressWindow(StringTranslator.GetString("ProgressWindow.MotionTrackTitle"), StringTranslator.GetString("ProgressWindow.FaceTrack.Description"));
            Dispatcher parentWindowDispatcher = pw.Dispatcher;
            int frameCnt = 0;
            string progressText = StringTranslator.GetString("ProgressWindow.Tracking.ProgressText");
            pw.ProgressText = string.Format(progressText, frameCnt++, sampleCount);
            bool isClosed = false;

            MTime startTime = (MTime)track.GetClipTime(track.GetClipIndex(clip.ObjectId), 0);
            MTime endTime = (MTime)track.GetClipTime(track.GetClipIndex(clip.ObjectId), 1);

            // Created in the worker, destroyed on this thread after Join.
            IntPtr FaceTracker = IntPtr.Zero;
            IOperatorProperty clipPropertyIOP = GetClipPropertyIOP();
            MTime currentPosition = (MTime)_MaskEditorModel.Position;
            //TRACK
            Thread motionParseThrad = new Thread(() =>
            {
                IBasePlayerModel _M_Player = ClassTypeImplementingInterface.CreateInstance<IBasePlayerModel>();
                if (_M_Player == null)
                {
                    return;
                }
                InlaySample sample = _MaskEditorModel.GetSample(_M_Player, parentWindowDispatcher, clip);
                _TrackImgWidth = (int)sample.GetWidth();
                int nWidth = _TrackImgWidth;
                _TrackImgHeight = (int)sample.GetHeight();
                int nHeight = _TrackImgHeight;
                uint displayTickCount = sample.GetDisplayTickCount();

                byte[] ROI_Buf = _MaskEditorModel.ConvertSampleToRGBA(sample);

                // 初始化追踪管理器
                FaceTracker = GraphCalculate_FaceTrack_InitTrackingManager(nWidth, nHeight, nWidth * 4);
                // The clip transform is read at the captured playhead and applies only to face
                // selection. Per-frame tracking reads it again at each frame's time.
                double clipOffsetX = GetClipPropertyValue<double>(OperatorIDs.PropertyID_PositionX, 0, clipPropertyIOP, currentPosition) / 100.0;
                double clipOffsetY = GetClipPropertyValue<double>(OperatorIDs.PropertyID_PositionY, 0, clipPropertyIOP, currentPosition) / 100.0;
                double clipScaleX = GetClipPropertyValue<double>(OperatorIDs.PropertyID_SizeX, 100, clipPropertyIOP, currentPosition) / 100.0;
                double clipScaleY = GetClipPropertyValue<double>(OperatorIDs.PropertyID_SizeY, 100, clipPropertyIOP, currentPosition) / 100.0;
                double clipAngle = -GetClipPropertyValue<double>(OperatorIDs.PropertyID_Rotate, 0, clipPropertyIOP, currentPosition);
                GraphCalculate_FaceTrack_SelectFace_With2DTransform(FaceTracker, ROI_Buf, faceBoundary, clipOffsetX, clipOffsetY, clipScaleX, clipScaleY, clipAngle);

                if (motionParseMode == MotionParseMode.Backward || motionParseMode == MotionParseMode.BackwardStep || motionParseMode == MotionParseMode.Both)
                {
                    if (motionParseMode == MotionParseMode.Both)
                    {
                        // In Both mode the face is selected again on the start image before the
                        // backward pass. The forward pass is reseeded on the start image as well.
                        GraphCalculate_FaceTrack_SelectFace_With2DTransform(FaceTracker, ROI_Buf, faceBoundary, clipOffsetX, clipOffsetY, clipScaleX, clipScaleY, clipAngle);
                    }
                    for (int frameIdx = 1; frameIdx <= sampleCount && !isClosed; frameIdx++)
                    {
                        // Only vedioPos is aligned here. seekPos is used as computed, and
                        // FaceTrack_GetFrameResult seeks one frame past it.
                        MTime vedioPos = (MTime)(-frameIdx * _MaskEditorModel.FrameLength) + CurrentPos;
                        vedioPos.Align(_MaskEditorModel.FrameLength);
                        MTime seekPos = (MTime)(-frameIdx * _MaskEditorModel.FrameLength) + _MaskEditorModel.GetPosInClip((MTime)_MaskEditorModel.Position);
                        if (seekPos < _MaskEditorModel.GetPosInClip(startTime))
                        {
                            break;
                        }

                        pw.ProgressText = string.Format(progressText, frameCnt++, sampleCount);

                        // The stored time is the player's Position, read before
                        // FaceTrack_GetFrameResult seeks.
                        MTime curPosition = _M_Player.Position;

                        byte[] result = FaceTrack_GetFrameResult(FaceTracker, _M_Player, vedioPos, seekPos, ref displayTickCount, clipPropertyIOP);
                        if (result != null)
                        {
                            res.Add(GraphFaceHelper.ArrayToKeyframePackage(curPosition, result, null));
                        }
                    }
                }

                if (motionParseMode == MotionParseMode.Forward || motionParseMode == MotionParseMode.ForwardStep || motionParseMode == MotionParseMode.Both)
                {
                    // Both reselects the face on the original frame before going forward, so the
                    // forward pass starts from the selected boundary.
                    if (motionParseMode == MotionParseMode.Both)
                    {
                        GraphCalculate_FaceTrack_SelectFace_With2DTransform(FaceTracker, ROI_Buf, faceBoundary, clipOffsetX, clipOffsetY, clipScaleX, clipScaleY, clipAngle);
                    }
                    for (int frameIdx = 1; frameIdx <= sampleCount && !isClosed; frameIdx++)
                    {
                        MTime vedioPos = (MTime)(frameIdx * _MaskEditorModel.FrameLength) + CurrentPos;
                        vedioPos.Align(_MaskEditorModel.FrameLength);
                        MTime seekPos = (MTime)(frameIdx * _MaskEditorModel.FrameLength) + _MaskEditorModel.GetPosInClip((MTime)_MaskEditorModel.Position);
                        if (seekPos > _MaskEditorModel.GetPosInClip(endTime))
                        {
                            break;
                        }

                        pw.ProgressText = string.Format(progressText, frameCnt++, sampleCount);

                        MTime curPosition = _M_Player.Position;
                        byte[] result = FaceTrack_GetFrameResult(FaceTracker, _M_Player, vedioPos, seekPos, ref displayTickCount, clipPropertyIOP);
                        if (result != null)
                        {
                            res.Add(GraphFaceHelper.ArrayToKeyframePackage(curPosition, result, null));
                        }

                    }
                }
                _M_Player.Shutdown();
                if (!isClosed)
                {
                    parentWindowDispatcher.Invoke(new Action(() => { pw.Close(); }));
                }
            });

            pw.Cancel += (s, args) =>
            {
                isClosed = true;
            };

            pw.Load += (s, args) =>
            {
                motionParseThrad.Start();
            };

            Window parentWindow = System.Windows.Application.Current.MainWindow;
            pw.Owner = parentWindow;
            pw.ShowDialog();
            motionParseThrad.Join();
            // The handle is destroyed only after Join, so no frame is still being tracked when it
            // is freed.
            GraphCalculate_FaceTrack_DestroyTrackingManager(FaceTracker);
            return GraphFaceHelper.ListByteToPackage(res, _MaskEditorModel.FrameLength);
        }

        /// <summary>
        /// Seeks to one frame past vedioPos, e.g. 40 past it when FrameLength is 40, and waits for
        /// a new sample. It then runs face tracking: plain when no clip property is given,
        /// otherwise with the clip transform read at position. A size query comes first, then a
        /// fill into a buffer of that size; null means nothing was found.
        /// </summary>
        private byte[] FaceTrack_GetFrameResult(IntPtr ptr, IBasePlayerModel _M_Player, MTime position, MTime vedioPos, ref uint displayTickCount, IOperatorProperty clipPropertyIOP = null)
        {
            MTime oneFrameTime = new MTime(_MaskEditorModel.FrameLength);
            _M_Player.Player.Seek(vedioPos + oneFrameTime, false, 0, false);

            InlaySample sample = InlayConnector.GetCurrentMediaSample(_M_Player.hWnd);
            while (sample == null || sample.GetDisplayTickCount() == displayTickCount)
            {
                if (sample != null)
                {
                    sample.Release();
                }
                sample = InlayConnector.GetCurrentMediaSample(_M_Player.hWnd);
            }
            displayTickCount = sample.GetDisplayTickCount();
            byte[] imageBuf = _MaskEditorModel.ConvertSampleToRGBA(sample);

            byte[] resultPtr = null;
            int MaskSize = 0;

            if (clipPropertyIOP == null)
            {
                GraphCalculate_FaceTrack_Tracking(ptr, imageBuf, (double)position, ref MaskSize, null);
                if (MaskSize > 0)
                {
                    resultPtr = new byte[MaskSize];
                    GraphCalculate_FaceTrack_Tracking(ptr, imageBuf, (double)position, ref MaskSize, resultPtr);
                }
            }
            else
            {
                double clipOffsetX = GetClipPropertyValue<double>(OperatorIDs.PropertyID_PositionX, 0, clipPropertyIOP, position) / 100.0;
                double clipOffsetY = GetClipPropertyValue<double>(OperatorIDs.PropertyID_PositionY, 0, clipPropertyIOP, position) / 100.0;
                double clipScaleX = GetClipPropertyValue<double>(OperatorIDs.PropertyID_SizeX, 100, clipPropertyIOP, position) / 100.0;
                double clipScaleY = GetClipPropertyValue<double>(OperatorIDs.PropertyID_SizeY, 100, clipPropertyIOP, position) / 100.0;
                double clipAngle = -GetClipPropertyValue<double>(OperatorIDs.PropertyID_Rotate, 0, clipPropertyIOP, position);
                GraphCalculate_FaceTrack_Tracking_With2DTransform(ptr, imageBuf, (double)position, ref MaskSize, null, clipOffsetX, clipOffsetY, clipScaleX, clipScaleY, clipAngle);
                if (MaskSize > 0)
                {
                    resultPtr = new byte[MaskSize];
                    GraphCalculate_FaceTrack_Tracking_With2DTransform(ptr, imageBuf, (double)position, ref MaskSize, resultPtr, clipOffsetX, clipOffsetY, clipScaleX, clipScaleY, clipAngle);
                }
            }


            return resultPtr;
        }

        /// <summary>
        /// Builds the four-float selection rectangle [x0, y0, x2, y2] from points 0 and 2 of the
        /// first outline of the first face entry. That outline must have at least three points.
        /// </summary>
        float[] FaceTrack_GetSelectedFaceBoundary(MontionFaceInfo info)
        {
            float[] boundary = new float[4];
            boundary[0] = (float)info.FacePoints[0][0][0].X;
            boundary[1] = (float)info.FacePoints[0][0][0].Y;
            boundary[2] = (float)info.FacePoints[0][0][2].X;
            boundary[3] = (float)info.FacePoints[0][0][2].Y;

            return boundary;
        }

        /// <summary>
        /// Points the shape at stored face data. The path becomes the Guid bytes, IsTrackFinished
        /// becomes 1, and the view size becomes the last tracked frame size, all at time zero. Path
        /// keyframing is then enabled. Unlike UpdateSegTrackSource, position and size are left as
        /// they are.
        /// </summary>
        private OperatorPropertyBag UpdateMaskFacePath(OperatorPropertyBag bag, Guid id)
        {
            IOperatorPropertyHelper iopHelper = AppFramework.PublicInterface.Get<IOperatorPropertyHelper>();

            OperatorInterpolationAction action = new OperatorInterpolationAction();
            List<OperatorInterpolationAction> actions = new List<OperatorInterpolationAction>();
            ParameterPoint pp = new ParameterPoint(new TypedParameterValue<byte[]>(ParameterType.ByteArray, id.ToByteArray()), 0);
            pp.ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE;
            action.type = OperatorInterpolationActionType.ModifyKeyframe;
            action.key = new Keyframe(pp, null, InterpolationTypes.Linear, TimeInterpolation.linear);
            action.ParameterID = EffectGuidParameterIDs.MaskParameterID_PathID;
            actions.Add(action);

            action.type = OperatorInterpolationActionType.ModifyKeyframe;
            action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<int>(ParameterType.Int, 1), new MTime(0)), null, InterpolationTypes.Linear, TimeInterpolation.linear);
            action.ParameterID = EffectGuidParameterIDs.MaskParameterID_IsTrackFinishedID;
            actions.Add(action);

            action.type = OperatorInterpolationActionType.ModifyKeyframe;
            action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<int>(ParameterType.Int, _TrackImgHeight), new MTime(0)), null, InterpolationTypes.Linear, TimeInterpolation.linear);
            action.ParameterID = EffectGuidParameterIDs.MaskParameterID_ViewHeightID;
            actions.Add(action);

            action.type = OperatorInterpolationActionType.ModifyKeyframe;
            action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<int>(ParameterType.Int, _TrackImgWidth), new MTime(0)), null, InterpolationTypes.Linear, TimeInterpolation.linear);
            action.ParameterID = EffectGuidParameterIDs.MaskParameterID_ViewWidthID;
            actions.Add(action);

            bag.IEP = iopHelper.ModifyOperator(bag.IEP, actions.ToArray(), MTime.Zero, true);

            OperatorParameterAction action2 = OperatorParameterAction.EnableKeyframes;
            int[] ids = new int[] { EffectGuidParameterIDs.MaskParameterID_PathID };
            bag.IEP = iopHelper.ModifyOperator(bag.IEP, action2, ids, MTime.Zero, ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE);

            return bag;
        }

        /// <summary>
        /// Puts the updated shape into the current area's shape array at the editor's current shape
        /// index and commits the whole array through BuildShapeAction. With no current area or no
        /// shape array, nothing is written.
        /// </summary>
        private void ApplyShapePathChange(OperatorPropertyBag shape)
        {
            int curIindex = _MaskEditorModel.GetCurShapeIndex();
            IOperatorProperty iopProperty = _MaskEditorModel.GetCurAreaProperty();

            if (iopProperty == null)
            {
                return;
            }

            IOperatorProperty[] shapes = _MaskEditorModel.GetShapePropertys(iopProperty);

            if (shapes == null)
            {
                return;
            }
            shapes[curIindex] = shape.IEP;

            List<IOperatorProperty> shapList = new List<IOperatorProperty>(shapes);
            BuildShapeAction(iopProperty, shapList);
        }

        /// <summary>
        /// Picks the face entry with points whose time is closest to CurrentPos; on ties the
        /// earlier entry wins. It moves the editor playhead to RecIn plus that time. For example,
        /// with CurrentPos 400 and faces with points at 280 and 480, 480 wins with distance 80
        /// against 120. It returns null, and leaves the playhead alone, when no entry has points.
        /// </summary>
        private MontionFaceInfo SeekToHasFaceFrame(MotionParseMode mode, List<MontionFaceInfo> faces)
        {
            MontionFaceInfo targetFace = null;
            if (faces == null || faces.Count == 0)
            {
                return targetFace;
            }

            double minDistance = double.MaxValue;
            for (int i = 0; i < faces.Count; i++)
            {
                if (faces[i].FacePoints == null || faces[i].FacePoints.Count == 0)
                {
                    continue;
                }
                double fDistance = Math.Abs((double)(faces[i].Time - CurrentPos));
                if (fDistance < minDistance)
                {
                    minDistance = fDistance;
                    targetFace = faces[i];
                }
            }

            if (targetFace != null)
            {
                _MaskEditorModel.Position = (double)((MTime)_MaskEditorModel.RecIn + targetFace.Time);
            }

            return targetFace;
        }

        /// <summary>
        /// Chooses the tracker for a shape bag. A Face graph type uses face tracking,
        /// IsSegmentationTrackEnable 1 uses segmentation, and anything else uses point tracking.
        /// Both flags are read at time zero. Nothing happens without a video track and clip.
        /// </summary>
        private void Analysis(ValuePropertyBag bag, MotionParseMode motionParseMode)
        {
            Braveren.TaltaNia.ITrack parentTrack;
            Braveren.TaltaNia.IBaseClip parentClip;
            if (!_MaskEditorModel.GetVideoTrackAndClip(out parentTrack, out parentClip))
            {
                return;
            }

            IOperatorProperty iopShape = GetShapeIOPForBag(bag);
            int graphType = (iopShape.GetParameter(OperatorIDs.MaskGraphCommonID_Type).InterpolatedValue(0) as TypedParameterValue<int>).Value;
            if (graphType == OperatorIDs.MaskGraphTypeID_Face)
            {
                OnMotionTrackFaceAnalysis(bag, parentTrack, parentClip, motionParseMode);
                return;
            }
            int isSegmentationTrackEnable = (iopShape.GetParameter(EffectGuidParameterIDs.MaskParameterID_IsSegmentationTrackEnableID).InterpolatedValue(0) as TypedParameterValue<int>).Value;

            if (isSegmentationTrackEnable == 1)
            {
                OnMotionTrackSegmentationAnalysis(bag, parentTrack, parentClip, motionParseMode);
            }
            else
            {
                OnMotionTrackObjectAnalysis(bag, parentTrack, parentClip, motionParseMode);
            }

        }

        #region CallBack
        /// <summary>
        /// Turns actions into an effect interpolation command. Clip-level effects without a parent
        /// track go to ClipEffectParameters, and virtual aux tracks to SetExternEffectParameters.
        /// Otherwise it snapshots the mask properties on the first change of an edit and appends
        /// linked 3D or asset actions. It executes the command synchronously when commit is true
        /// and as an async simulation otherwise.
        /// </summary>
        protected override void OnEffectParametersChanged(OperatorInterpolationAction[] actions, bool commit)
        {
            if (actions.Length != 0 && this.ParentTrack == null)
            {
                ClipEffectParameters(actions, commit);

                return;
            }

            // An empty action list, or any missing parent, ends here without a command.
            if (actions.Length == 0 || this.ParentSequence == null || this.ParentTrack == null || this.ParentClip == null)
            {
                return;
            }

            uint trackIndex = this.ParentSequence.GetTrackIndex(this.ParentTrack);
            uint clipIndex = this.ParentTrack.GetClipIndex(this.ParentClip.ObjectId);

            // Check for aux track
            if (EffectCollectionHandler.IsTrackSourceCategoriesVirtual(this.ParentSequence, trackIndex))
            {
                this.SetExternEffectParameters(actions, commit);

                return;
            }

            // Clips with extern effects also receive the actions through SetEffectParameters. The
            // command below is still built afterwards.
            if (this.ParentTrack.GetClipExternEffects(clipIndex) != null)
            {
                this.SetEffectParameters(actions, commit);
            }

            if (!this.DisableResetPresetOnParamChange)
            {
                this.ResetCurrentPreset();
            }

            this.OnChangingProperties();

            // The four snapshots are filled only while null, so during a drag they keep the state
            // from before the first uncommitted change. A commit clears them for the next edit.
            if (_MaskEditorModel.PreviousMaskShapeProperty == null)
            {
                IOperatorProperty iopProperty = _MaskEditorModel.GetCurAreaProperty();
                _MaskEditorModel.PreviousMaskShapeProperty = GetMaskShapeProperty(iopProperty);
            }

            if (_MaskEditorModel.PreviousMaskGroupProperty == null)
            {
                IOperatorProperty iopGraphProperty = _MaskEditorModel.GetCurAreaProperty();
                _MaskEditorModel.PreviousMaskGroupProperty = GetMaskShapeProperty_Graph(iopGraphProperty);
            }

            if (_MaskEditorModel.PreviousMaskAssetProperty == null)
            {
                _MaskEditorModel.PreviousMaskAssetProperty = _MaskEditorModel.GetMaskAssetProperty();
            }

            if (_MaskEditorModel.PreviousMaskObjectProperty == null)
            {
                _MaskEditorModel.PreviousMaskObjectProperty = _MaskEditorModel.GetMaskObjectProperty();
            }

            // Linked actions are appended only for a single shapes-array action in Mask mode. They
            // depend on the _modified* context that BagChanged captured before calling here.
            if (actions.Length == 1 && actions[0].ParameterID == Braveren.TaltaNia.OperatorIDs.MaskParameterID_Shapes && _MaskEditorModel.CurMaskType == Braveren.TaltaNia.MaskType.Mask)
            {
                List<Braveren.TaltaNia.OperatorInterpolationAction> moifyActions = new List<OperatorInterpolationAction>();
                if (GetModifyLinkAssetAction(actions[0], ref moifyActions))
                {
                    List<Braveren.TaltaNia.OperatorInterpolationAction> newActions = new List<OperatorInterpolationAction>();
                    newActions.AddRange(actions);
                    newActions.AddRange(moifyActions);
                    actions = newActions.ToArray();
                }
            }

            if (commit)
            {
                _MaskEditorModel.PreviousMaskShapeProperty = null;
                _MaskEditorModel.PreviousMaskGroupProperty = null;
                _MaskEditorModel.PreviousMaskAssetProperty = null;
                _MaskEditorModel.PreviousMaskObjectProperty = null;
            }

            ICommandRegistry registry = AppFramework.PublicInterface.Get<ICommandRegistry>();

            var command = registry.CreateCommand<Braveren.TaltaNia.IEffectInterpolationCommand>();
            command.EffectId = this.iE.ObjectId;
            command.SetActions(actions);
            // Keys within one frame of each other snap together. Simulate marks drag updates that
            // are not yet committed.
            command.KeySnapTolerance = this.FrameLength;
            command.Simulate = !commit;
            command.SyncKeyframes = this._syncKeyframes;
            command.EffectDuration = this._iEP.Duration;

            // When the context lock cannot be taken, the command is not executed.
            if (this.CommandSequence.TryLockContext(command))
            {
                if (commit)
                {
                    this.CommandSequence.Execute(command);
                }
                else
                {
                    this.CommandSequence.ExecuteAsync(command, null, null);
                }
            }
        }

        /// <summary>
        /// Reports whether the change belongs to a shape group. For an extended parameter it finds
        /// the root sub-prop bag; for a bag it takes the first child bag in its list. It compares
        /// that bag's ID with "MaskShape_ShapeGroup", ignoring case. A null sender, an empty list
        /// or a missing ID gives false.
        /// </summary>
        private bool GetIsGroup(AppFramework.ValuePropertyBase sender)
        {
            if (sender == null)
            {
                return false;
            }
            ValuePropertyBag bag = null;
            ExtendedParameterValueProperty param = sender as ExtendedParameterValueProperty;
            if (param == null)
            {
                ValuePropertyBag ownerBag = sender as ValuePropertyBag;
                if (ownerBag == null || ownerBag.ValuePropertyList == null || ownerBag.ValuePropertyList.Count == 0)
                {
                    return false;
                }
                bag = ownerBag.ValuePropertyList[0] as ValuePropertyBag;
            }
            else
            {
                bag = _EffectPropertyBag.FindRootSubProp(param.ValueProperty, false);
            }
            if (bag == null || bag.ID == null)
            {
                return false;
            }
            return bag.ID.Equals("MaskShape_ShapeGroup", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Central handler for property-bag changes. It captures the modify context, then routes
        /// extended-parameter events to keyframe operations and other events by name. Each of the
        /// three return paths calls ResetModifyParameter, so the context never outlives one call.
        /// </summary>
        protected override void BagChanged(AppFramework.ValuePropertyBase sender, string propertyName)
        {
            AppFramework.ValuePropertyBase ownerBag = sender;
            // When the sender is not an extended parameter, its parent is used for group detection
            // and ID lookup. The cast for _modifiedBagItem then yields null.
            if (!(ownerBag is ExtendedParameterValueProperty))
            {
                ownerBag = ownerBag.Parent;
            }

            _isGroup = GetIsGroup(ownerBag);
            _modifiedParameterIDs = _EffectPropertyBag.GetSubPropertyParameterID(ownerBag as ExtendedParameterValueProperty);
            _modifiedPropertyName = propertyName;
            _modifiedBagItem = ownerBag as ExtendedParameterValueProperty;

            // Expanding or collapsing a top-level composite is passed to the base class only, and
            // no actions are built.
            if (sender is ValuePropertyBag && sender.Parent == _EffectPropertyBag.TheBag && propertyName == "IsExpanded") //组合体（圆、矩形、点、折线）的IsExpanded改变
            {
                base.BagChanged(sender, propertyName);
                ResetModifyParameter();
                return;
            }

            object actions;
            object parameterIDs;

            if (sender is ExtendedParameterValueProperty)
            {
                ExtendedParameterValueProperty extended = (ExtendedParameterValueProperty)sender;
                // The target bag is looked up once because the drag cases toggle its
                // IgnoreSetValue.
                MaskKeyframeMunipulator munipulator = (MaskKeyframeMunipulator)(_EffectPropertyBag.CreateMunipulator(PageType.Mask));
                OperatorPropertyBag property = munipulator.FindTargetPropertyBag(extended);

                switch (propertyName)
                {
                    case "KeyframesEnabled":
                        actions = null;
                        // An action array goes through OnEffectParametersChanged, committing once
                        // the change has finished (Changing false). Otherwise the bag supplies no
                        // array, and a parameter-level enable or disable is sent for the locked
                        // IDs at CurrentPos.
                        _EffectPropertyBag.GetSubKeyframeEnabledAction(extended, out actions);
                        if (actions is OperatorInterpolationAction[])
                        {
                            OnEffectParametersChanged((OperatorInterpolationAction[])actions, !sender.Changing);
                        }
                        else
                        {
                            AppFramework.ValuePropertyBase vpb = extended.ValueProperty;

                            OperatorParameterAction opAction = extended.KeyframesEnabled == true ? OperatorParameterAction.EnableKeyframes : OperatorParameterAction.DisableKeyframes;
                            int[] lockParameterIDs = _EffectPropertyBag.GetLocksIDS(extended);

                            OnEffectParametersChanged2(opAction, CurrentPos, lockParameterIDs);
                        }

                        // Toggling keyframes on the Shape parameter also switches the editor's
                        // auto-advance.
                        if (extended.ID == "Shape")
                        {
                            _MaskEditorModel.CurrentAutoAdvance = extended.KeyframesEnabled;
                            _MaskEditorModel.EnableKeyframeChange = true;
                        }
                        break;

                    // The position change only updates CurrentPos, which the tracking passes and
                    // keyframe toggles use as the current time.
                    case "Position":
                        CurrentPos = extended.Position;
                        break;

                    case "ToggleKeyframe":
                        UnSelectAllKeyframes();

                        // Other keyframes are deselected first, and the changed one is marked for
                        // selection, so the toggled keyframe ends up as the only one selected.
                        _EffectPropertyBag.GetToggleKeyframeAction(extended, out actions, out parameterIDs, true, OperatorInterpolationActionType.none);
                        SetNeedSelectChangedKeyframe(sender);
                        if (actions is OperatorInterpolationAction[])
                        {
                            OnEffectParametersChanged((OperatorInterpolationAction[])actions, !sender.Changing);
                        }
                        break;

                    case "DeleteKeyframe":
                        _EffectPropertyBag.CreateMunipulator(PageType.Mask).Delete(extended, out actions);

                        UnSelectAllKeyframes();
                        if (actions is OperatorInterpolationAction[])
                        {
                            OnEffectParametersChanged((OperatorInterpolationAction[])actions, !sender.Changing);
                        }
                        break;

                    case "CopyKeyframe":
                        _EffectPropertyBag.CreateMunipulator(PageType.Mask).Copy(sender as ExtendedParameterValueProperty);
                        break;

                    case "CanCopyKeyframe":
                        extended.CanCopyKeyframe = _EffectPropertyBag.CreateMunipulator(PageType.Mask).CanCopy(extended);
                        break;

                    case "PasteKeyframe":
                    case "PasteBlankKeyframe":
                        UnSelectAllKeyframes();

                        _EffectPropertyBag.CreateMunipulator(PageType.Mask).Paste(extended, out actions, propertyName == "PasteBlankKeyframe");
                        if (actions is OperatorInterpolationAction[])
                        {
                            OnEffectParametersChanged((OperatorInterpolationAction[])actions, !sender.Changing);
                        }
                        break;
                    case "CanPasteKeyframe":
                        extended.CanPasteKeyframe = _EffectPropertyBag.CreateMunipulator(PageType.Mask).CanPaste(extended);
                        break;

                    case "CanDeleteKeyframe":
                        extended.CanDeleteKeyframe = _EffectPropertyBag.CreateMunipulator(PageType.Mask).CanDelete(extended);
                        break;

                    case "GroupSelectedKeyframes":
                        _EffectPropertyBag.CreateMunipulator(PageType.Mask).Group(extended, out actions);
                        OperatorInterpolationAction[] actionGroup = actions as OperatorInterpolationAction[];
                        if (actionGroup != null && actionGroup.Length > 0)
                        {
                            OnEffectParametersChanged(actionGroup, !sender.Changing);
                        }
                        break;

                    case "UnGroupSelectedKeyframes":
                        _EffectPropertyBag.CreateMunipulator(PageType.Mask).UnGroup(extended, out actions);
                        OperatorInterpolationAction[] actionUnGroup = actions as OperatorInterpolationAction[];
                        if (actionUnGroup != null && actionUnGroup.Length > 0)
                        {
                            OnEffectParametersChanged(actionUnGroup, !sender.Changing);
                        }
                        break;

                    case "StartDragKeyframe":
                        if (extended.IsCurpositionKeyframeSelected())
                        {
                            break;
                        }
                        UnSelectAllKeyframes();
                        break;

                    // During a drag the target bag ignores value sets and no command is sent.
                    // EndDragKeyframe restores the flag and emits the Move actions once.
                    case "DragKeyframeDelta":
                        if (property == null)
                        {
                            break;
                        }
                        property.IgnoreSetValue = true;
                        break;

                    case "EndDragKeyframe":
                        if (property != null)
                        {
                            property.IgnoreSetValue = false;
                        }
                        _EffectPropertyBag.CreateMunipulator(PageType.Mask).Move(extended, out actions);
                        if (actions is OperatorInterpolationAction[])
                        {
                            OnEffectParametersChanged((OperatorInterpolationAction[])actions, !sender.Changing);
                        }
                        break;

                    // Only the transition to false produces actions, and these are always
                    // committed.
                    case "IsPasteStage":
                        if (!extended.IsPasteStage)
                        {
                            _EffectPropertyBag.GetModifyKeyframeIsPasteStageAction(extended, out actions, false);
                            if (actions is OperatorInterpolationAction[])
                            {
                                OnEffectParametersChanged(actions as OperatorInterpolationAction[], true);
                            }
                        }
                        break;
                }
                ResetModifyParameter();
                return;
            }

            switch (propertyName)
            {
                // A visibility change becomes a parameter action at CurrentPos.
                case "IsActive":
                    {
                        _EffectPropertyBag.GetActionsForVisibleProperty(sender, out actions, out parameterIDs);

                        if (actions is OperatorParameterAction)
                        {
                            OnEffectParametersChanged2((OperatorParameterAction)actions, CurrentPos, parameterIDs as int[]);
                        }
                        break;
                    }
                case "ColorSelectArea":
                case "CompleteColorSelectArea":
                case "ColorSelectAreaRevertIsActiveChange":
                    this.OnEffectColorSelectArea(propertyName, sender as AppFramework.ValuePropertyBinary);
                    break;

                case "ColorSelectStraw":
                case "CompleteColorSelectStraw":
                    this.OnMaskColorSelectStraw(propertyName, sender as AppFramework.ValuePropertyColor);
                    break;

                case "ColorBasicWhiteBalance":
                case "CompleteColorBasicWhiteBalance":
                case "ColorColorBasicWhiteBalanceRevertIsActiveChange":
                    this.OnEffectColorBasicWhiteBalance(propertyName, sender as WhiteBalanceSelectorValueProperty);
                    break;

                case "HSLAdjust":
                case "CompleteHSLAdjust":
                    this.OnColorHSLAdjust(propertyName, sender as AppFramework.ValuePropertyBinary);
                    break;

                case "AddAnotherColor":
                case "DeleteSelectiveColor":
                    this.OnEffectSelectiveColor(propertyName, sender);
                    break;

                // The delete keeps "DeleteSubProp" in the context, so the nested
                // OnEffectParametersChanged can reset the link mode through
                // GetModifyLinkAssetAction_DeleteShape.
                case "DeleteSubProp":
                    OnPropertyChanged("DeleteSubProp");
                    TryDeleteSubProp(sender);
                    _MaskEditorModel.UpdateCurGroupPositionIsExpended = true;
                    break;

                case "DisplayEffect":
                    TryDisplaySubPropEffect(sender);
                    break;

                case "SubPropKeyframesEnabled":
                    {
                        // The sub-bag is kept in the context so
                        // GetModifyLinkAssetAction_SubPropKeyFrameEnable can mirror the switch
                        // onto the 3D property.
                        _modifiedSubBagItem = sender as ValuePropertyBag;
                        object action;
                        _EffectPropertyBag.GetSubBagKeyframesEnabledActions(sender as ValuePropertyBag, out action);
                        if (action is OperatorInterpolationAction[])
                        {
                            OnEffectParametersChanged((OperatorInterpolationAction[])action, !sender.Changing);
                        }

                        _MaskEditorModel.CurrentAutoAdvance = _modifiedSubBagItem.SubPropKeyframesEnabled;
                        _MaskEditorModel.EnableKeyframeChange = true;
                    }
                    break;

                case "SubPropHasKeyframe":
                    _modifiedSubBagItem = (object)sender as ValuePropertyBag;
                    // Adds or removes keyframes on every parameter of the sub-bag, depending on
                    // the new flag.
                    bool param = _modifiedSubBagItem.SubPropHasKeyframe;
                    _EffectPropertyBag.GetAllToggleKeyframeAction(_modifiedSubBagItem, out actions, param);
                    if (actions is OperatorInterpolationAction[])
                    {
                        OnEffectParametersChanged((OperatorInterpolationAction[])actions, !sender.Changing);
                    }
                    break;

                case "IsModifyProperty":
                    OnPropertyChanged("IsModifyProperty");
                    break;

                case "IsReplaceProperty":
                    OnPropertyChanged("IsReplaceProperty");
                    break;

                //MotionTrack 处理
                case "MotionTrackBackward":
                case "MotionTrackBackwardStep":
                case "MotionTrackBoth":
                case "MotionTrackForwardStep":
                case "MotionTrackForward":
                    {
                        // Each track button starts a full tracking run inside this call. The run
                        // shows a modal dialog and commits its keyframes before BagChanged resets
                        // its context.
                        UpdateMotionParseMode(propertyName, sender as ValuePropertyBag);
                        break;
                    }
                default:
                    // Hint texts are display-only and produce no action.
                    if (propertyName == "Hint" || propertyName == "HintCaption")
                    {
                        break;
                    }
                    // Any other change is turned into interpolation or parameter actions by the
                    // effect bag. Value edits then select the changed keyframe.
                    _EffectPropertyBag.GetActionsForModifiedProperty(sender, out actions, out parameterIDs);

                    if (actions is OperatorInterpolationAction[])
                    {
                        OnEffectParametersChanged(actions as OperatorInterpolationAction[], !sender.Changing);
                    }
                    else if (actions is OperatorParameterAction)
                    {
                        OnEffectParametersChanged2((OperatorParameterAction)actions, CurrentPos, parameterIDs as int[]);
                    }
                    if (propertyName == "Value")
                    {
                        UnSelectAllKeyframes();
                        SetNeedSelectChangedKeyframe(sender);
                    }
                    break;
            }

            ResetModifyParameter();
        }

        /// <summary>
        /// Maps the five track button names to a parse mode and starts Analysis for the bag. Any
        /// unknown name falls back to Backward.
        /// </summary>
        public void UpdateMotionParseMode(string propertyName, AppFramework.ValuePropertyBag bag)
        {
            MotionParseMode curMoitionParseMode = MotionParseMode.Backward;
            switch (propertyName)
            {
                case "MotionTrackBackward":
                    curMoitionParseMode = MotionParseMode.Backward;
                    break;
                case "MotionTrackBackwardStep":
                    curMoitionParseMode = MotionParseMode.BackwardStep;
                    break;
                case "MotionTrackBoth":
                    curMoitionParseMode = MotionParseMode.Both;
                    break;
                case "MotionTrackForwardStep":
                    curMoitionParseMode = MotionParseMode.ForwardStep;
                    break;
                case "MotionTrackForward":
                    curMoitionParseMode = MotionParseMode.Forward;
                    break;
                default:
                    break;
            }
            Analysis(bag, curMoitionParseMode);
        }
        /// <summary>
        /// Clears the context captured by BagChanged, so a later OnEffectParametersChanged from
        /// tracking or BuildShapeAction sees no stale edit.
        /// </summary>
        private void ResetModifyParameter()
        {
            _isGroup = false;
            _modifiedParameterIDs = null;
            _modifiedPropertyName = null;
            _modifiedBagItem = null;
            _modifiedSubBagItem = null;
        }

        private void UnSelectAllKeyframes()
        {
            if (_MaskEditorModel != null)
            {
                _MaskEditorModel.UnSelectAllKeyframeControl();
            }
        }

        private void SetNeedSelectChangedKeyframe(AppFramework.ValuePropertyBase sender)
        {
            if (_MaskEditorModel != null)
            {
                _MaskEditorModel.SetNeedSelectChangedKeyframe(sender);
            }
        }

        /// <summary>
        /// Reads the current shape's box from a group property. It takes the shapes array at time
        /// zero and the shape at the editor's current index. Position and size are read at
        /// EffectPosition and divided by 100; rotation may be Int or Double. Any missing array,
        /// index, parameter or other rotation type gives null.
        /// </summary>
        private MaskShapeProperty GetMaskShapeProperty(IOperatorProperty graphProeprty)
        {
            if (graphProeprty == null)
            {
                return null;
            }
            IParameter shapesParameter = graphProeprty.GetParameter(OperatorIDs.MaskShapeGroupID_Shapes);
            if (shapesParameter == null)
            {
                return null;
            }
            TypedParameterValue<IOperatorProperty[]> shapes = shapesParameter.InterpolatedValue(MTime.Zero) as TypedParameterValue<IOperatorProperty[]>;
            if (shapes == null || shapes.Value == null || shapes.Value.Length == 0)
            {
                return null;
            }
            int index = _MaskEditorModel.GetCurShapeIndex(); //获取当前Shapemodel所在位置
            if (index < 0 || index >= shapes.Value.Length)
            {
                return null;
            }
            IOperatorProperty curShape = shapes.Value[index];

            if (curShape == null)
            {
                return null;
            }

            IParameter positionXParameter = curShape.GetParameter(EffectGuidParameterIDs.MaskParameterID_PositionXID);
            if (positionXParameter == null)
            {
                return null;
            }

            double X = (positionXParameter.InterpolatedValue(_MaskEditorModel.EffectPosition) as TypedParameterValue<double>).Value / 100.00;

            IParameter positionYParameter = curShape.GetParameter(EffectGuidParameterIDs.MaskParameterID_PositionYID);

            if (positionYParameter == null)
            {
                return null;
            }
            double Y = (positionYParameter.InterpolatedValue(_MaskEditorModel.EffectPosition) as TypedParameterValue<double>).Value / 100.00;

            IParameter sizeXParameter = curShape.GetParameter(EffectGuidParameterIDs.MaskParameterID_SizeXID);

            if (sizeXParameter == null)
            {
                return null;
            }
            double SizeX = (sizeXParameter.InterpolatedValue(_MaskEditorModel.EffectPosition) as TypedParameterValue<double>).Value / 100.00;

            IParameter sizeYParameter = curShape.GetParameter(EffectGuidParameterIDs.MaskParameterID_SizeYID);

            if (sizeYParameter == null)
            {
                return null;
            }
            double SizeY = (sizeYParameter.InterpolatedValue(_MaskEditorModel.EffectPosition) as TypedParameterValue<double>).Value / 100.00;

            IParameter curRotateParameter = curShape.GetParameter(EffectGuidParameterIDs.MaskParameterID_RotateID);
            if (curRotateParameter == null)
            {
                return null;
            }
            ParameterValue pv = curRotateParameter.InterpolatedValue(_MaskEditorModel.EffectPosition);
            double rotate = 0;
            switch (pv.ValueType)
            {
                case ParameterType.Int:
                    {
                        rotate = (pv as TypedParameterValue<int>).Value;
                    }
                    break;
                case ParameterType.Double:
                    {
                        rotate = (pv as TypedParameterValue<double>).Value;
                    }
                    break;
                default:
                    return null;
            }

            return new MaskShapeProperty(X, Y, SizeX, SizeY, rotate);
        }

        /// <summary>
        /// Reads only the group's position at EffectPosition, divided by 100, and returns it with
        /// size 1 × 1 and rotation 0. The group property must carry both position parameters as
        /// doubles.
        /// </summary>
        private MaskShapeProperty GetMaskShapeProperty_Graph(IOperatorProperty graphProeprty)
        {
            if (graphProeprty == null)
            {
                return null;
            }

            IParameter positionXParameter = graphProeprty.GetParameter(OperatorIDs.MaskGraphCommonID_PositionX);
            double X = (positionXParameter.InterpolatedValue(_MaskEditorModel.EffectPosition) as TypedParameterValue<double>).Value / 100.00;

            IParameter positionYParameter = graphProeprty.GetParameter(OperatorIDs.MaskGraphCommonID_PositionY);

            double Y = (positionYParameter.InterpolatedValue(_MaskEditorModel.EffectPosition) as TypedParameterValue<double>).Value / 100.00;
           
            return new MaskShapeProperty(X, Y, 1, 1, 0);
        }

        /// <summary>
        /// Decides whether an edit must also update the linked asset. A link mode of -1 or below
        /// disables it, and deleting a sub-prop always qualifies. In mode 0, any group edit
        /// qualifies; in other modes, any group edit except KeyframesEnabled or ToggleKeyframe
        /// does. For shapes, mode k links shape index k−1, so mode 2 qualifies only edits to shape
        /// 1.
        /// </summary>
        private bool GetIsModifyLinkAssetActionEnable()
        {
            if (_MaskEditorModel.CurLinkAssetMode <= -1)    //不是映射模式
            {
                return false;
            }

            if (_modifiedPropertyName == "DeleteSubProp")    //删除形状
            {
                return true;
            }

            if (_isGroup)
            {
                if (_MaskEditorModel.CurLinkAssetMode == 0) //形状映射
                {
                    return true;
                }
                else if (_modifiedPropertyName != "KeyframesEnabled" && _modifiedPropertyName != "ToggleKeyframe")    //修改组合体属性
                {
                    return true;
                }
            }

            int curIndex = _MaskEditorModel.GetCurShapeIndex();
            if (!_isGroup && _MaskEditorModel.CurLinkAssetMode > 0 && curIndex == _MaskEditorModel.CurLinkAssetMode - 1)  //修改形状属性
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Routes to the link helper matching the captured property name. The general case uses the
        /// first shape of the shapes array written by the action. Returns false when linking does
        /// not apply.
        /// </summary>
        private bool GetModifyLinkAssetAction(OperatorInterpolationAction modifyShapeAction, ref List<OperatorInterpolationAction> actionList)
        {
            if (!GetIsModifyLinkAssetActionEnable())
            {
                return false;
            }
            if (_modifiedPropertyName == "SubPropKeyframesEnabled")
            {
                return GetModifyLinkAssetAction_SubPropKeyFrameEnable(ref actionList);
            }
            else if (_modifiedPropertyName == "KeyframesEnabled")
            {
                return GetModifyLinkAssetAction_KeyFrameEnable(ref actionList);
            }
            else if (_modifiedPropertyName == "DeleteSubProp")
            {
                return GetModifyLinkAssetAction_DeleteShape(ref actionList);
            }
            else if (_modifiedPropertyName == "ToggleKeyframe")
            {
                return GetModifyLinkAssetAction_ToggleKeyframe(ref actionList);
            }
            else
            {
                TypedParameterValue<IOperatorProperty[]> shapes = modifyShapeAction.key.key.Value as TypedParameterValue<IOperatorProperty[]>;
                if (shapes != null && shapes.Value != null && shapes.Value.Length > 0)
                {
                    int index = 0;
                    if (index >= 0 && index < shapes.Value.Length)
                    {
                        IOperatorProperty curShape = shapes.Value[index];
                        return GetModifyLinkAssetAction_SetValue(curShape, ref actionList);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Builds the link action for a value edit, replacing actionList. A group edit passes the
        /// group position to the editor. A shape edit counts only when the modified IDs include
        /// size X or Y, and then the editor builds a shape action for those IDs.
        /// </summary>
        private bool GetModifyLinkAssetAction_SetValue(IOperatorProperty graphProeprty, ref List<OperatorInterpolationAction> actionList)
        {
            if (graphProeprty == null)
            {
                return false;
            }
            actionList = new List<OperatorInterpolationAction>();

            if (_isGroup)
            {
                MaskShapeProperty maskGroupProperty = GetMaskShapeProperty_Graph(graphProeprty);
                OperatorInterpolationAction groupAction;
                groupAction = new OperatorInterpolationAction();
                if (!_MaskEditorModel.GetModifiedLinkAssetAction_Group(maskGroupProperty, ref groupAction))
                {
                    return false;
                }
                actionList.Add(groupAction);
            }
            else
            {
                MaskShapeProperty maskShapeProperty = GetMaskShapeProperty(graphProeprty);
                OperatorInterpolationAction shapeAction;
                shapeAction = new OperatorInterpolationAction();
                List<int> postionParameterIDs = new List<int>();
                for (int i = 0; i < _modifiedParameterIDs.Length; i++)
                {
                    if (_modifiedParameterIDs[i] == OperatorIDs.MaskGraphCommonID_SizeX ||
                        _modifiedParameterIDs[i] == OperatorIDs.MaskGraphCommonID_SizeY)
                    {
                        postionParameterIDs.Add(_modifiedParameterIDs[i]);
                    }
                }
                if (postionParameterIDs.Count == 0)
                {
                    return false;
                }

                if (!_MaskEditorModel.GetModifyLinkAssetAction_Shape(maskShapeProperty, ref shapeAction, postionParameterIDs))
                {
                    return false;
                }
                actionList.Add(shapeAction);
            }
            return true;
        }

        /// <summary>
        /// Map 2D mask parameter IDs to 3D property parameter IDs. They are filled only in the
        /// constructor, and the group table stays empty.
        /// </summary>
        private Dictionary<int, int> _shapePropertyLinkParameterDictionary;
        private Dictionary<int, int> _groupPropertyLinkParameterDictionary;

        /// <summary>
        /// Translates the modified IDs through the table chosen by _isGroup, dropping IDs without a
        /// mapping. For example, [SizeX, PositionX] for a shape gives [Mask3D SizeX]. A group edit
        /// always gives an empty array.
        /// </summary>
        private int[] GetModified3dPropertyParameterID(int[] ids)
        {
            Dictionary<int, int> dic = _isGroup ? _groupPropertyLinkParameterDictionary : _shapePropertyLinkParameterDictionary;
            if (dic == null)
            {
                return null;
            }

            List<int> parameterIDs = new List<int>();
            foreach (int id in ids)
            {
                if (dic.ContainsKey(id))
                {
                    parameterIDs.Add(dic[id]);
                }
            }
            return parameterIDs.ToArray();
        }

        /// <summary>
        /// Wraps a 3D property as a one-element SubProp keyframe at time zero on the 3D property
        /// parameter. Null gives false, and the action is left unchanged.
        /// </summary>
        private bool GetSetProperty3DAction(IOperatorProperty property3d, ref OperatorInterpolationAction action)
        {
            if (property3d == null)
            {
                return false;
            }

            IOperatorProperty[] property3ds = new IOperatorProperty[] { property3d };
            action = new OperatorInterpolationAction();
            action.type = OperatorInterpolationActionType.ModifyKeyframe;
            action.ParameterID = OperatorIDs.MaskParameterID_3DProperty;
            action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<IOperatorProperty[]>(ParameterType.SubProp, property3ds), MTime.Zero), null, InterpolationTypes.Linear, TimeInterpolation.linear);
            return true;
        }

        /// <summary>
        /// Mirrors a sub-bag keyframe switch onto both 3D size parameters at EffectPosition and
        /// returns the rewritten 3D property as one action.
        /// </summary>
        private bool GetModifyLinkAssetAction_SubPropKeyFrameEnable(ref List<OperatorInterpolationAction> actionList)
        {
            if (_modifiedPropertyName != "SubPropKeyframesEnabled" || _modifiedSubBagItem == null)
            {
                return false;
            }
            int[] subProperty3dParameterIDs = { OperatorIDs.Mask3DParameterID_SizeX, OperatorIDs.Mask3DParameterID_sizeY };
            IOperatorProperty iop3D = _MaskEditorModel.Get3DProeprty();
            if (iop3D == null)
            {
                return false;
            }
            OperatorParameterAction opAction = _modifiedSubBagItem.SubPropKeyframesEnabled == true ? OperatorParameterAction.EnableKeyframes : OperatorParameterAction.DisableKeyframes;

            IOperatorPropertyHelper iopHelper = AppFramework.PublicInterface.Get<IOperatorPropertyHelper>();
            iop3D = iopHelper.ModifyOperator(iop3D, opAction, subProperty3dParameterIDs, _MaskEditorModel.EffectPosition, _EffectPropertyBag.ParameterPointTimeType);
            OperatorInterpolationAction action;
            action = new OperatorInterpolationAction();
            if (!GetSetProperty3DAction(iop3D, ref action))
            {
                return false;
            }
            actionList = new List<OperatorInterpolationAction>();
            actionList.Add(action);
            return true;
        }

        /// <summary>
        /// Mirrors a parameter's keyframe switch onto the mapped 3D parameters at EffectPosition.
        /// It returns false when nothing maps, which covers every group edit.
        /// </summary>
        private bool GetModifyLinkAssetAction_KeyFrameEnable(ref List<OperatorInterpolationAction> actionList)
        {
            if (_modifiedParameterIDs == null || _modifiedPropertyName != "KeyframesEnabled" || _modifiedBagItem == null)
            {
                return false;
            }
            int[] properetyParameterIDs = GetModified3dPropertyParameterID(_modifiedParameterIDs);
            if (properetyParameterIDs == null || properetyParameterIDs.Length == 0)
            {
                return false;
            }

            IOperatorProperty iop3D = _MaskEditorModel.Get3DProeprty();
            if (iop3D == null)
            {
                return false;
            }
            OperatorParameterAction opAction = _modifiedBagItem.KeyframesEnabled == true ? OperatorParameterAction.EnableKeyframes : OperatorParameterAction.DisableKeyframes;

            IOperatorPropertyHelper iopHelper = AppFramework.PublicInterface.Get<IOperatorPropertyHelper>();
            iop3D = iopHelper.ModifyOperator(iop3D, opAction, properetyParameterIDs, _MaskEditorModel.EffectPosition, _EffectPropertyBag.ParameterPointTimeType);
            OperatorInterpolationAction action;
            action = new OperatorInterpolationAction();
            if (!GetSetProperty3DAction(iop3D, ref action))
            {
                return false;
            }
            actionList = new List<OperatorInterpolationAction>();
            actionList.Add(action);
            return true;
        }

        /// <summary>
        /// Resets the link mode index to 0 when a group is deleted or when the deleted shape is the
        /// linked one (index = mode − 1). Deleting any other shape gives false.
        /// </summary>
        private bool GetModifyLinkAssetAction_DeleteShape(ref List<OperatorInterpolationAction> actionList)
        {
            if (_modifiedPropertyName != "DeleteSubProp")
            {
                return false;
            }
            actionList = new List<OperatorInterpolationAction>();
            int curIndex = _MaskEditorModel.GetCurShapeIndex();
            if (!_isGroup && curIndex != _MaskEditorModel.CurLinkAssetMode - 1)
            {
                return false;
            }

            OperatorInterpolationAction groupAction;
            groupAction = new OperatorInterpolationAction();
            groupAction.type = OperatorInterpolationActionType.ModifyKeyframe;
            groupAction.ParameterID = OperatorIDs.MaskParameterID_LinkAssetModeIndex;
            groupAction.key = new Keyframe(new ParameterPoint(new TypedParameterValue<int>(ParameterType.Int, 0), 0), null, InterpolationTypes.Constant, TimeInterpolation.linear);
            actionList.Add(groupAction);
            return true;
        }

        /// <summary>
        /// Mirrors a keyframe toggle onto the first mapped 3D parameter at EffectPosition. With no
        /// keyframe selected, it adds a Constant keyframe holding the currently interpolated value.
        /// Otherwise it deletes the keyframe found at that exact time, and returns false if none is
        /// found.
        /// </summary>
        private bool GetModifyLinkAssetAction_ToggleKeyframe(ref List<OperatorInterpolationAction> actionList)
        {
            if (_modifiedParameterIDs == null || _modifiedPropertyName != "ToggleKeyframe" || _modifiedBagItem == null)
            {
                return false;
            }
            int[] properetyParameterIDs = GetModified3dPropertyParameterID(_modifiedParameterIDs);
            if (properetyParameterIDs == null || properetyParameterIDs.Length == 0)
            {
                return false;
            }

            IOperatorProperty iop3D = _MaskEditorModel.Get3DProeprty();
            if (iop3D == null)
            {
                return false;
            }


            MTime actionTime = _MaskEditorModel.EffectPosition;
            OperatorInterpolationActionType type = _modifiedBagItem.SelectedKeyframe == null
                ? OperatorInterpolationActionType.AddKeyframe
                : OperatorInterpolationActionType.DeleteKeyframe;
            var list = new List<OperatorInterpolationAction>();
            {
                int parameterID = properetyParameterIDs[0];
                IParameter parameter = iop3D.GetParameter(parameterID);
                if (parameter == null)
                {
                    return false;
                }

                // The group ID −1 is set on a placeholder that both branches replace, either with
                // the new keyframe or with the one found at the time.
                Keyframe keyframe = new Keyframe();
                keyframe.SetGroupID(-1);
                if (_modifiedBagItem.SelectedKeyframe == null)
                {
                    keyframe = new Keyframe(new ParameterPoint(parameter.InterpolatedValue(actionTime), actionTime) { ParameterPointTimeType = _EffectPropertyBag.ParameterPointTimeType }, null, InterpolationTypes.Constant, TimeInterpolation.linear);
                }
                else if (!GetKeyframeAtTime(parameter.Keyframes, actionTime, ref keyframe))
                {
                    return false;
                }

                OperatorInterpolationAction action = new OperatorInterpolationAction();

                action.type = type;
                action.key = keyframe;
                action.ParameterID = parameterID;
                list.Add(action);
            }
            IOperatorPropertyHelper iopHelper = AppFramework.PublicInterface.Get<IOperatorPropertyHelper>();
            iop3D = iopHelper.ModifyOperator(iop3D, list.ToArray(), MTime.Zero);
            OperatorInterpolationAction action3D;
            action3D = new OperatorInterpolationAction();
            if (!GetSetProperty3DAction(iop3D, ref action3D))
            {
                return false;
            }
            actionList = new List<OperatorInterpolationAction>();
            actionList.Add(action3D);
            return true;
        }

        /// <summary>
        /// Returns the first keyframe whose own time, or the time of any of its anchor points,
        /// equals the given time exactly. A null list gives false.
        /// </summary>
        private bool GetKeyframeAtTime(IList<Keyframe> list, MTime time, ref Keyframe key)
        {
            if (list == null)
            {
                return false;
            }
            foreach (Keyframe keyframe in list)
            {
                if (keyframe.key.Time == time)
                {
                    key = keyframe;
                    return true;
                }
                ParameterPoint[] anchorPoints = keyframe.AnchorPoints;
                if (anchorPoints == null || anchorPoints.Length == 0)
                {
                    continue;
                }
                foreach (ParameterPoint anchorPoint in anchorPoints)
                {
                    if (anchorPoint.Time == time)
                    {
                        key = keyframe;
                        return true;
                    }
                }

            }
            return false;
        }

        /// <summary>
        /// Each call creates a new mask munipulator from the effect bag, so no munipulator state is
        /// shared between callers.
        /// </summary>
        public override object GetKeyframeMunipulator()
        {
            return _EffectPropertyBag.CreateMunipulator(PageType.Mask);
        }

        #endregion
        /// <summary>
        /// Backward and Forward run to the clip bound, and the Step modes move one frame. Both runs
        /// backward from the current frame, then reseeds and runs forward.
        /// </summary>
        public enum MotionParseMode
        {
            Backward,
            BackwardStep,
            Both,
            ForwardStep,
            Forward,
        }

        /// <summary>
        /// Uses the default sequential layout of two floats, so a ref to element zero of a
        /// TrackPoint array reaches native code as consecutive x,y pairs.
        /// </summary>
        public struct TrackPoint
        {
            public float x;
            public float y;
        }
 
        /// <summary>
        /// The point tracker is used in the order Init, then StartTracker to seed, then GoTracker
        /// per frame, then Destroy. The size argument must match the length of the points array
        /// passed by ref.
        /// </summary>
        [DllImport("ShapeMotionTrack.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr GraphCalculate_ShapeMotionTrack_InitTrackingManager(
            int nWidth,
            int nHeight,
            int nPitch,
            int size,
            float b,
            float g,
            float r,
            int motionType);

        [DllImport("ShapeMotionTrack.dll", CharSet = CharSet.Unicode)]
        public static extern void GraphCalculate_ShapeMotionTrack_StartTracker(
            IntPtr ptr,
            [In, Out] byte[] pBuffer,
            ref TrackPoint pts,
            int size);

        /// <summary>
        /// The pts and pointIdx refs point to arrays sized to the expected count. size returns the
        /// number of points actually tracked.
        /// </summary>
        [DllImport("ShapeMotionTrack.dll", CharSet = CharSet.Unicode)]
        public static extern void GraphCalculate_ShapeMotionTrack_GoTracker(
           IntPtr ptr,
           [In, Out] byte[] pBuffer,
           double position,
           ref TrackPoint pts,
           ref int pointIdx,
           ref int size);

        [DllImport("ShapeMotionTrack.dll", CharSet = CharSet.Unicode)]
        public static extern void GraphCalculate_ShapeMotionTrack_DestroyTrackingManager(IntPtr ptr);

        /// <summary>
        /// The face tracker is used in the order Init, then SelectFace, then Tracking per frame,
        /// then Destroy. The Tracking calls are made twice, first with a null pResult to get length
        /// and then with a filled buffer.
        /// </summary>
        [DllImport("FaceTrack.dll", CharSet = CharSet.Unicode)]
        public static extern void GraphCalculate_FaceTrack_DestroyTrackingManager(IntPtr ptr);

        [DllImport("FaceTrack.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr GraphCalculate_FaceTrack_InitTrackingManager(
            Int32 nWidth,
            Int32 nHeight,
            Int32 nPitch);

        [DllImport("FaceTrack.dll", CharSet = CharSet.Unicode)]
        public static extern bool GraphCalculate_FaceTrack_Tracking(
            IntPtr ptr,
            [In, Out] byte[] pBuffer,
            Double curTime,
            ref Int32 length,
            [In, Out] byte[] pResult);

        [DllImport("FaceTrack.dll", CharSet = CharSet.Unicode)]
        public static extern void GraphCalculate_FaceTrack_SelectFace(
            IntPtr ptr,
            [In, Out] byte[] pBuffer,
            float[] SelectedFaceBoundary);

        [DllImport("FaceTrack.dll", CharSet = CharSet.Unicode)]
        public static extern bool GraphCalculate_FaceTrack_Tracking_With2DTransform(
            IntPtr ptr,
            [In, Out] byte[] pBuffer,
            Double curTime,
            ref Int32 length,
            [In, Out] byte[] pResult,
           double xOffsetPercent,
           double yOffsetPercent,
           double widthScale,
           double heightScale,
           double rotateAngle);

        [DllImport("FaceTrack.dll", CharSet = CharSet.Unicode)]
        public static extern void GraphCalculate_FaceTrack_SelectFace_With2DTransform(
            IntPtr ptr,
            [In, Out] byte[] pBuffer,
            float[] SelectedFaceBoundary,
            double xOffsetPercent,
            double yOffsetPercent,
            double widthScale,
            double heightScale,
            double rotateAngle);

        /// <summary>
        /// Compares the new point set with the last accepted one. A true result ends the current
        /// tracking pass.
        /// </summary>
        [DllImport("ShapeMotionTrack.dll", CharSet = CharSet.Unicode)]
        public static extern bool GraphCalculate_ShapeMotionTrack_IsBadShapeDeformation(
            ref TrackPoint newPts,
            int newSize,
            ref TrackPoint oldPts,
            int oldSize);

        /// <summary>
        /// The segmentation tracker is used in the order Init, then RegisterTrackInfomation with
        /// the first image and mask, then Tracking per frame, then Destroy. Tracking follows the
        /// same null-buffer size query as the face calls.
        /// </summary>
        [DllImport("SegmentationTrack.dll", CharSet = CharSet.Unicode)]
        public static extern void GraphCalculate_SegmentationTrack_DestroyTrackingManager(IntPtr ptr);

        [DllImport("SegmentationTrack.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr GraphCalculate_SegmentationTrack_InitTrackingManager();

        [DllImport("SegmentationTrack.dll", CharSet = CharSet.Unicode)]
        public static extern bool GraphCalculate_SegmentationTrack_Tracking(
            IntPtr ptr, 
            [In, Out] byte[] pBuffer, 
            int ImageWidth, 
            int ImageHeight, 
            int ImagePitch, 
            Double curTime,
            ref Int32 length,
            [In, Out] byte[] pResult,
            int sensitivity, int trackAlgorithm);

        [DllImport("SegmentationTrack.dll", CharSet = CharSet.Unicode)]
        public static extern bool GraphCalculate_SegmentationTrack_RegisterTrackInfomation(
            IntPtr ptr, 
            [In, Out] byte[] pBuffer,
            int ImageWidth,
            int ImageHeight,
            int ImagePitch,
            [In, Out] byte[] MaskBuffer,
            int Sensitivity, int trackAlgorithm);

        [DllImport("SegmentationTrack.dll", CharSet = CharSet.Unicode)]
        public static extern bool GraphCalculate_SegmentationTrack_Tracking_With2DTransform(IntPtr ptr, [In, Out] byte[] pBuffer, int ImageWidth, int ImageHeight, int ImagePitch, Double curTime,
            ref Int32 length,
            [In, Out] byte[] pResult,
            int sensitivity,
           double xOffsetPercent,
           double yOffsetPercent,
           double widthScale,
           double heightScale,
           double rotateAngle, int trackAlgorithm);

        [DllImport("SegmentationTrack.dll", CharSet = CharSet.Unicode)]
        public static extern bool GraphCalculate_SegmentationTrack_RegisterTrackInfomation_With2DTransform(IntPtr ptr, [In, Out] byte[] pBuffer, int ImageWidth, int ImageHeight, int ImagePitch, [In, Out] byte[] MaskBuffer, int Sensitivity, double xOffsetPercent, double yOffsetPercent, double widthScale, double heightScale,double rotateAngle, int trackAlgorithm);

        /// <summary>
        /// Rasterises packed contours into a one-byte-per-pixel mask. The call sites pass Height as
        /// nRows and Width as nCols, and the shift defaults to zero.
        /// </summary>
        [DllImport("GraphCalculate.dll", EntryPoint = "GraphCalculate_GetMaskByContours_MaskEditorModel")]
        public static extern void GraphCalculate_GetMaskByContours_MaskEditorModel([In, Out]byte[] pMask, int nRows, int nCols, [In, Out] byte[] pContours, double deltaX = 0, double deltaY = 0);
    }

}
