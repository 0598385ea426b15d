/*
 * Builds an editable rectangular mask from an imported image or video frame and keeps its
 * placement in sync with an operator's keyframed parameters. Position and size are held as
 * fractions of the preview content size, with position measured from the canvas centre.
 * AsynToProperty writes them into the operator, and GetParameterFromIOP reads them back together
 * with threshold and invert. GetImportMask loads the asset frame, scales and centres it into a
 * canvas-sized pixel buffer that it caches, then has the native library cut a one-byte-per-pixel
 * mask. GetImportImage turns that mask into a feathered BGRA bitmap for display. Handle dragging,
 * moving and hit testing work in canvas pixels, and SetPoint converts the results back to
 * fractions.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Text;
using System.Windows.Input;
using System.Windows.Media;
using System.Runtime.InteropServices;
using System.IO;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;
using Braveren.RenroTia.ElromexTools;
using System.Windows.Media.Imaging;
using System.Windows.Media.Effects;
namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents

{
    /// <summary>
    /// Rectangle-shaped mask graph whose shape comes from imported asset pixels instead of drawn
    /// points.
    /// </summary>
    class MaskGraphImport : MaskGraphBase
    {
        /// <summary>
        /// Mask for the current placement, one byte per pixel at _dataWidth by _dataHeight; it is
        /// null when there is no asset, no image or the native call fails.
        /// </summary>
        private byte[] _data = new byte[0];
        /// <summary>
        /// Cached BGRA copy of the asset frame, four bytes per pixel, sized to the canvas content
        /// when the scaled image had to be centred.
        /// </summary>
        private byte[] _imgPixelsEx = null;
        /// <summary>
        /// Size in pixels of the asset frame after it has been scaled to fit the content; GetHandle
        /// uses it to fit the handles to the image area.
        /// </summary>
        private int _imgWidth;
        private int _imgHeight;
        /// <summary>
        /// Asset type id, stored in the operator as an int and compared with the video type to
        /// decide whether the cache depends on the timeline position.
        /// </summary>
        private uint _assertType;
        /// <summary>
        /// Content size the cached pixels were built for; the initial 0 makes the first
        /// GetImportMask call with a non-empty content size build the cache.
        /// </summary>
        private int _dataWidth = 0;
        private int _dataHeight = 0;
        /// <summary>
        /// Preview view taken from the canvas DataContext; GetImportMask reads the timeline
        /// position and the asset image through it.
        /// </summary>
        private MaskPreviewView _MaskPreviewView = null;
        /// <summary>
        /// Size and position are fractions of the content width and height, so 1.0 spans the whole
        /// content and position 0 is the canvas centre.
        /// </summary>
        private double _sizeX = 1.0;
        private double _sizeY = 1.0;
        private double _positionX = 0.0;
        private double _positionY = 0.0;
        /// <summary>
        /// Timeline position the cached frame was taken at; starts at -1 and is reset on each
        /// rebuild.
        /// </summary>
        private double _timeLinePosition = -1.0;
        private Guid _dataId;
        /// <summary>
        /// Smallest rectangle side in pixels, used as the floor in MoveHandleTo; the 0.01 ratio
        /// also converts stored percentages back to fractions.
        /// </summary>
        private const double _minRectangleSize = 2.0;
        private const double _minRectangleSizeRatio = 0.01;
        /// <summary>
        /// Native routine used by GetImportImage to turn the resized mask into BGRA feathered
        /// output; a false return makes the caller give null.
        /// </summary>
        [DllImport("GraphCalculate.dll")]
        public static extern bool GraphCalculate_MaskTools_SurroundFeather(int nRows,
                                                                            int nCols,
                                                                            int nObjType,
                                                                            Byte[] pObjData,
                                                                            Byte[] pFeatherZoneData,
                                                                            bool isFilled,
                                                                            int nImageRows,
                                                                            int nImageCols,
                                                                            Byte[] pInImageData,
                                                                            Byte[] pOutData,
                                                                            Byte[] pDropperRegion);

        /// <summary>
        /// Native resize of a one-byte mask from nRows by nCols to tRows by tCols; a false return
        /// makes GetImportImage give null.
        /// </summary>
        [DllImport("GraphCalculate.dll")]
        public static extern bool GraphCalculate_MaskTools_Resize(int nRows,
                                                                   int nCols,
                                                                   Byte[] pObjData,
                                                                   int tRows,
                                                                   int tCols,
                                                                   Byte[] pOutData);

        /// <summary>
        /// Native routine that builds the mask from the BGRA frame, placement, threshold and invert
        /// flag; a false return makes GetImportMask give null.
        /// </summary>
        [DllImport("GraphCalculate.dll")]
        public static extern bool GraphCalculate_MaskTools_GetImportMask(
                                            int nSrcRows,
                                            int nSrcCols,
                                            int nRows,
                                           int nCols,
                                           byte[] pInData,
                                           double positionX,
                                           double positionY,
                                           double sizeX,
                                           double sizeY,
                                           int thresh,
                                           bool invert,
                                           byte[] pOutData,
                                           int nOutSize
            );
        /// <summary>
        /// Wires the operator, timing and asset, builds the first mask at the default placement,
        /// then writes the initial keyframes.
        /// </summary>
        public MaskGraphImport(DrawingCanvasBase parent, IOperatorProperty iop, MTime position, MTime duration, Guid dataId, uint assertType)
            : base(parent)
        {
            // Only a MaskDrawingCanvas supplies the preview view; on other canvases
            // _MaskPreviewView stays null.
            var maskCanvas = ParentDrawingCanvas as MaskDrawingCanvas;
            if (maskCanvas != null) 
            {
                _MaskPreviewView = maskCanvas.DataContext as MaskPreviewView;
            }
            // The asset type must be set before GetImportMask, which checks it to decide whether
            // the cache is stale.
            _assertType = assertType;
            this._iop = iop;
            this._iop.Duration = duration;
            this._position = position;
            this._effectDuration = duration;
            _dataId = dataId;
            // The defaults at this point are position 0,0 and size 1,1, so the first mask covers
            // the whole content around the centre.
            _data = GetImportMask(_dataId);
            // Pushes the asset id, type and default placement into the operator so
            // GetParameterFromIOP can later read them back.
            AsynToProperty();
        }

        /// <summary>
        /// Builds six keyframe edits at the graph's position (asset id, asset type, position X/Y,
        /// size X/Y), each with hold timing, and applies them in one ModifyOperator call whose
        /// result replaces _iop; threshold and invert are not written here.
        /// </summary>
        public override void AsynToProperty()

            {
                IOperatorPropertyHelper G = PublicInterface.Get<IOperatorPropertyHelper>();

                List<OperatorInterpolationAction> k = new List<OperatorInterpolationAction>();

                OperatorInterpolationAction keyPathID = new OperatorInterpolationAction();

                keyPathID.type = OperatorInterpolationActionType.ModifyKeyframe;

                keyPathID.ParameterID = EffectGuidParameterIDs.MaskParameterID_PathID;

                // The asset id is stored as its 16-byte Guid form, which GetParameterFromIOP turns
                // back into a Guid.
                keyPathID.key = new Keyframe(new ParameterPoint(
                        new TypedParameterValue<byte[]>(ParameterType.Binary, _dataId.ToByteArray()),
                    new MTime(_position)) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE }
                        , null, InterpolationTypes.Linear, TimeInterpolation.Hold);

                k.Add(keyPathID);

                OperatorInterpolationAction KeyGroupType = new OperatorInterpolationAction();

                KeyGroupType.type = OperatorInterpolationActionType.ModifyKeyframe;

                KeyGroupType.ParameterID = EffectGuidParameterIDs.MaskParameterID_AssetTypeID;

                KeyGroupType.key = new Keyframe(new ParameterPoint(
                        new TypedParameterValue<int>(ParameterType.Int, Convert.ToInt32(_assertType)),
                    new MTime(_position)) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE }
                        , null, InterpolationTypes.Linear, TimeInterpolation.Hold);

                k.Add(KeyGroupType);

                OperatorInterpolationAction keyPositionX = new OperatorInterpolationAction();

                keyPositionX.type = OperatorInterpolationActionType.ModifyKeyframe;

                keyPositionX.ParameterID = EffectGuidParameterIDs.MaskParameterID_PositionXID;

                // Fractions are stored multiplied by 100, so a position of 0.25 is saved as 25.
                keyPositionX.key = new Keyframe(new ParameterPoint(
                        new TypedParameterValue<double>(ParameterType.Real, _positionX*100),
                    new MTime(_position)) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE }
                        , null, InterpolationTypes.Linear, TimeInterpolation.Hold);

                k.Add(keyPositionX);

                OperatorInterpolationAction keyPositionY = new OperatorInterpolationAction();

                keyPositionY.type = OperatorInterpolationActionType.ModifyKeyframe;

                keyPositionY.ParameterID = EffectGuidParameterIDs.MaskParameterID_PositionYID;

                // Y is negated here and negated again in GetParameterFromIOP, so the round trip
                // returns the same value.
                keyPositionY.key = new Keyframe(new ParameterPoint(
                        new TypedParameterValue<double>(ParameterType.Real, -_positionY*100),
                    new MTime(_position)) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE }
                        , null, InterpolationTypes.Linear, TimeInterpolation.Hold);

                k.Add(keyPositionY);

                OperatorInterpolationAction keySizeX = new OperatorInterpolationAction();

                keySizeX.type = OperatorInterpolationActionType.ModifyKeyframe;

                keySizeX.ParameterID = EffectGuidParameterIDs.MaskParameterID_SizeXID;

                keySizeX.key = new Keyframe(new ParameterPoint(
                        new TypedParameterValue<double>(ParameterType.Real, _sizeX*100),
                    new MTime(_position)) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE }
                        , null, InterpolationTypes.Linear, TimeInterpolation.Hold);

                k.Add(keySizeX);

                OperatorInterpolationAction keySizeY = new OperatorInterpolationAction();

                keySizeY.type = OperatorInterpolationActionType.ModifyKeyframe;

                keySizeY.ParameterID = EffectGuidParameterIDs.MaskParameterID_SizeYID;

                keySizeY.key = new Keyframe(new ParameterPoint(
                        new TypedParameterValue<double>(ParameterType.Real, _sizeY*100),
                    new MTime(_position)) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE }
                        , null, InterpolationTypes.Linear, TimeInterpolation.Hold);

                k.Add(keySizeY);

                // The returned operator replaces the current one so later reads see these
                // keyframes.
                this._iop = G.ModifyOperator(IOP, k.ToArray(), MTime.Zero, true);

            }
        public override void Draw(DrawingContext drawingContext)
        {
             DrawRect(drawingContext);
        }
        /// <summary>
        /// Draws the outline only for the selected graph: a dot of radius 3 at each handle and a
        /// dashed line from each handle to the next.
        /// </summary>
        private void DrawRect(DrawingContext drawingContext)
        {
           if(!IsSelected)
           {
                return;
           }
           Pen linePen = new Pen(MaskCanvas.FeatherAreaBorderBrush, 1.0);
           linePen.DashStyle = DashStyles.Dash;
           // The loop follows handle numbers 1 to HandleCount, and the last handle is joined back
           // to handle 1 to close the outline.
           for (int i = 1; i <= HandleCount; i++) 
           {
                drawingContext.DrawEllipse(_internalBrush, null, GetHandle(i), 3.0,3.0);
                if (i + 1 > HandleCount)
                {
                    drawingContext.DrawLine(linePen, GetHandle(i), GetHandle(1));
                }
                else 
                {
                    drawingContext.DrawLine(linePen, GetHandle(i), GetHandle(i+1));
                }
           }
        }
        /// <summary>
        /// A canvas resize only redraws; the cached mask is rebuilt the next time GetImportMask
        /// runs and sees the new content size.
        /// </summary>
        public override void OnDrawCanvasSizeChanged(SizeChangedInfo sizeInfo)
        {
            UpdateGraph();
        }
        public override void UpdateGraph()
        {
            RefreshDrawing();
        }
        /// <summary>
        /// Reads the placement back from the operator, undoing the ×100 and Y negation from
        /// AsynToProperty, then rebuilds the mask for that placement.
        /// </summary>
        protected override void GetParameterFromIOP()
        {
            byte[] data = GetValue<byte[]>(EffectGuidParameterIDs.MaskParameterID_PathID);
            // Multiplying by 0.01 turns the stored percentage back into a fraction, so 25 becomes
            // 0.25.
            _positionX = GetValue<double>(EffectGuidParameterIDs.MaskParameterID_PositionXID)*_minRectangleSizeRatio;
            _positionY = -GetValue<double>(EffectGuidParameterIDs.MaskParameterID_PositionYID) * _minRectangleSizeRatio;
            _sizeX = GetValue<double>(EffectGuidParameterIDs.MaskParameterID_SizeXID) * _minRectangleSizeRatio;
            _sizeY = GetValue<double>(EffectGuidParameterIDs.MaskParameterID_SizeYID) * _minRectangleSizeRatio;
            // The threshold percentage is mapped to a 0-255 style value: 50 gives 50 × 0.01 × 256
            // = 128, minus 1 = 127.
            int thresh = Convert.ToInt32(GetValue<int>(EffectGuidParameterIDs.MaskParameterID_ThresholdID)*_minRectangleSizeRatio*256) - 1;
            bool invert = Convert.ToBoolean(GetValue<int>(EffectGuidParameterIDs.MaskParameterID_InvertID));
            _assertType = Convert.ToUInt32(GetValue<int>(EffectGuidParameterIDs.MaskParameterID_AssetTypeID));

            // The stored bytes must form a valid 16-byte Guid, or the Guid constructor throws.
            _dataId = new Guid(data);
            _data = GetImportMask(_dataId, _positionX, _positionY, _sizeX, _sizeY, thresh, invert);
            // IsDisplayEffect defaults to true when the parameter is absent; GetImportImage
            // returns null while it is false.
            IsDisplayEffect = GetValue<bool>(OperatorIDs.MaskGraphCommonID_IsDisplayEffect, true);
        }
        /// <summary>
        /// Body hit area: the stored rectangle around the offset centre, scaled by the content
        /// size; unlike GetHandle, no image aspect correction is applied.
        /// </summary>
        public override bool Contains(Point point)
        {
            Point center = new Point(MaskCanvas.ActualWidth/2, MaskCanvas.ActualHeight/2);
            Size contentSize = GetPreviewContentSize();
            // Position fractions move the centre, so positionX 0.1 on 800-pixel-wide content
            // shifts it 80 pixels right.
            Point realCenter = new Point(center.X + _positionX * contentSize.Width, center.Y + _positionY * contentSize.Height);
            Point realStart = new Point(realCenter.X - _sizeX * contentSize.Width / 2, realCenter.Y - _sizeY * contentSize.Height / 2);
            Point realEnd = new Point(realCenter.X + _sizeX * contentSize.Width / 2, realCenter.Y + _sizeY * contentSize.Height / 2);
            Rect realRect = new Rect(realStart, realEnd);
            return realRect.Contains(point);
        }
        #region Painter's
        /// <summary>
        /// Four corner handles, numbered through GraphHandleNumber.
        /// </summary>
        public override int HandleCount
        {
            get
            {
                return 4;
            }
        }
        /// <summary>
        /// Corner positions in canvas pixels, with the rectangle shrunk along one axis so it
        /// matches the scaled image's proportions within the content.
        /// </summary>
        public override Point GetHandle(int handleNumber)
        {
            Point center = new Point(MaskCanvas.ActualWidth / 2, MaskCanvas.ActualHeight / 2);
            Size contentSize = GetPreviewContentSize();
            double sizeY = _sizeY, sizeX = _sizeX;
            // Both ratios compare the scaled image to the content on one axis; they differ when
            // the image was letterboxed or pillarboxed.
            double imgAspect = _imgWidth * 1.0 / contentSize.Width;
            double contAspect = _imgHeight * 1.0 / contentSize.Height;
            // Example: content 800×600 with an image scaled to 800×450 gives 1.0 and 0.75, so
            // sizeY is multiplied by 0.75 and a full-size rectangle spans 450 pixels in height.
            if (Math.Abs(imgAspect - contAspect) > 0.00001)
            {
                if (imgAspect < contAspect)
                {
                    sizeX *= (imgAspect / contAspect);
                }
                else
                {
                    sizeY *= (contAspect / imgAspect);
                }
            }
            // The centre is not aspect-corrected; only the half-extents use the adjusted sizeX and
            // sizeY.
            Point realCenter = new Point(center.X + _positionX * contentSize.Width, center.Y + _positionY * contentSize.Height);
            Point realStart = new Point(realCenter.X - sizeX * contentSize.Width / 2, realCenter.Y - sizeY * contentSize.Height / 2);
            Point realEnd1 = new Point(realCenter.X + sizeX * contentSize.Width / 2, realCenter.Y - sizeY * contentSize.Height / 2);
            Point realEnd2 = new Point(realCenter.X - sizeX * contentSize.Width / 2, realCenter.Y + sizeY * contentSize.Height / 2);
            Point realEnd = new Point(realCenter.X + sizeX * contentSize.Width / 2, realCenter.Y + sizeY * contentSize.Height / 2);
          
            // Maps the handle number to its corner; top-left and bottom-right are the start and
            // end points.
            switch ((GraphHandleNumber)handleNumber)
            {
                case GraphHandleNumber.Graph_TopLeft:
                    return realStart;
                case GraphHandleNumber.Graph_TopRight:
                    return realEnd1;
                case GraphHandleNumber.Graph_BottomRight:
                    return realEnd;
                case GraphHandleNumber.Graph_BottomLeft:
                    return realEnd2;
            }
            // Any number that is not one of the four corners gives the origin.
            return new Point(0, 0);
        }

        /// <summary>
        /// Checks handles before the body, so a point on a corner handle is reported as a handle
        /// even though it also lies inside the body.
        /// </summary>
        public override BraverenDrawHitResultStruct MakeHitTest(Point point)
        {
            BraverenDrawHitResultStruct result = new BraverenDrawHitResultStruct();
            // The first handle whose rectangle contains the point wins, and its number is returned
            // for dragging.
            for (int handleNumber = 1; handleNumber <= HandleCount; handleNumber++)
            {
                Rect handleRect = GetHandleRectangle(handleNumber);

                if (handleRect.Contains(point))
                {
                    result.Result = HitResult.HitTestGraphHandle;
                    result.HitHandleNumber = handleNumber;

                    return result;
                }

            }
            // No handle was hit, so the point is tested against the body rectangle from Contains.
            if (Contains(point))
            {
                result.Result = HitResult.HitTestGraphBody;

                return result;
            }
            return new BraverenDrawHitResultStruct() { Result = HitResult.HitTestNone };
        }

        /// <summary>
        /// Converts a pixel delta to fractions of the content size, writes the new position to the
        /// operator and redraws.
        /// </summary>
        public override void Move(double deltaX, double deltaY)
        {
            var size = GetPreviewContentSize();
            // Example: a 40-pixel drag on 800-pixel-wide content adds 0.05 to positionX.
            _positionX += deltaX / size.Width;
            _positionY += deltaY / size.Height;
            AsynToProperty();
            RefreshDrawing();
        }

        /// <summary>
        /// Resizes by dragging one corner while the opposite corner stays put, then stores the new
        /// rectangle; it never returns a new graph.
        /// </summary>
        public override GraphBase MoveHandleTo(Point point, ref int handleNumber)
        {
           // Handle 0 means the body: the point's coordinates go to Move as its delta.
           if (handleNumber == 0)
            {
                Move(point.X, point.Y);
                return null;
            }
           GraphHandleNumber handle = (GraphHandleNumber)handleNumber;
           var contentSize = GetPreviewContentSize();
           Point center = new Point(MaskCanvas.ActualWidth / 2, MaskCanvas.ActualHeight / 2);
           // Minimum side is 1% of the content, but at least 2 pixels: 150-pixel content gives 2,
           // 800-pixel content gives 8.
           double minRectangleSizeXVal = _minRectangleSizeRatio * contentSize.Width < _minRectangleSize ? _minRectangleSize : _minRectangleSizeRatio * contentSize.Width;
           double minRectangleSizeYVal = _minRectangleSizeRatio * contentSize.Height < _minRectangleSize ? _minRectangleSize : _minRectangleSizeRatio * contentSize.Height;
           Point realCenter = new Point(center.X + _positionX * contentSize.Width, center.Y + _positionY * contentSize.Height);
           Point realTopLeft = new Point(realCenter.X - _sizeX * contentSize.Width / 2, realCenter.Y - _sizeY * contentSize.Height / 2);
           Point realTopRight = new Point(realCenter.X + _sizeX * contentSize.Width / 2, realCenter.Y - _sizeY * contentSize.Height / 2);
           Point realBottomLeft = new Point(realCenter.X - _sizeX * contentSize.Width / 2, realCenter.Y + _sizeY * contentSize.Height / 2);
           Point realBottomRight = new Point(realCenter.X + _sizeX * contentSize.Width / 2, realCenter.Y + _sizeY * contentSize.Height / 2);
           // The rectangle centre is passed to the limit helper together with the opposite corner.
           Point fixedPoint = new Point((realTopLeft.X + realBottomRight.X) / 2, (realTopLeft.Y + realBottomRight.Y) / 2);
           switch (handle)
           {
               // Each case replaces the dragged corner, clamps it against the opposite corner and
               // minimum size, adjusts for AspectRatio, then stores the edges.
               case GraphHandleNumber.Graph_TopLeft:
                    realTopLeft = point;
                    MaskGraphicsHelper.GetLimitPoint(ref realTopLeft, realBottomRight, fixedPoint, 0, minRectangleSizeXVal, minRectangleSizeYVal, handle);
                    MaskGraphicsHelper.GetAspectPoint(handle, AspectRatio, 0, ref realTopLeft, ref realTopRight, ref realBottomRight, ref realBottomLeft);
                    SetPoint(realTopLeft.X, realTopLeft.Y, realBottomRight.X, realBottomRight.Y);
                   break;
               // For the top-right corner, the left edge comes from bottom-left X and the top from
               // top-right Y.
               case GraphHandleNumber.Graph_TopRight:
                    realTopRight = point;
                    MaskGraphicsHelper.GetLimitPoint(ref realTopRight, realBottomLeft, fixedPoint, 0, minRectangleSizeXVal, minRectangleSizeYVal, handle);
                    MaskGraphicsHelper.GetAspectPoint(handle, AspectRatio, 0, ref realTopLeft, ref realTopRight, ref realBottomRight, ref realBottomLeft);
                    SetPoint(realBottomLeft.X, realTopRight.Y, realTopRight.X, realBottomLeft.Y);

                   break;
               case GraphHandleNumber.Graph_BottomLeft:
                    realBottomLeft = point;
                    MaskGraphicsHelper.GetLimitPoint(ref realBottomLeft, realTopRight, fixedPoint, 0, minRectangleSizeXVal, minRectangleSizeYVal, handle);
                    MaskGraphicsHelper.GetAspectPoint(handle, AspectRatio, 0, ref realTopLeft, ref realTopRight, ref realBottomRight, ref realBottomLeft);
                    SetPoint(realBottomLeft.X, realTopRight.Y, realTopRight.X, realBottomLeft.Y);
                   break;
               case GraphHandleNumber.Graph_BottomRight:
                    realBottomRight = point;
                    MaskGraphicsHelper.GetLimitPoint(ref realBottomRight, realTopLeft, fixedPoint, 0, minRectangleSizeXVal, minRectangleSizeYVal, handle);
                    MaskGraphicsHelper.GetAspectPoint(handle, AspectRatio, 0, ref realTopLeft, ref realTopRight, ref realBottomRight, ref realBottomLeft);
                    SetPoint(realTopLeft.X, realTopLeft.Y, realBottomRight.X, realBottomRight.Y);
                   break;
           }
           return null;
        }
        /// <summary>
        /// Converts canvas pixel edges to size and centre-offset fractions, writes them to the
        /// operator and redraws.
        /// </summary>
        private void SetPoint(double left, double top, double right, double bottom) 
        {
            Point center = new Point(MaskCanvas.ActualWidth / 2, MaskCanvas.ActualHeight / 2);
            Size contentSize = GetPreviewContentSize();
            // Example: content 800×600 centred at (500,350); edges 300,200,700,500 give size
            // 0.5×0.5 and position 0,0.
            _sizeX = (right - left) / contentSize.Width;
            _sizeY = (bottom - top) / contentSize.Height;
            _positionX = ((right + left) / 2 - center.X) / contentSize.Width;
            _positionY = ((bottom + top) / 2 - center.Y) / contentSize.Height;
            AsynToProperty();
            RefreshDrawing();
        }
        /// <summary>
        /// Diagonal resize cursors: 45 degrees for top-left and bottom-right, 135 for top-right and
        /// bottom-left.
        /// </summary>
        public override Cursor GetHandleCursor(int handleNumber)
        {
            GraphHandleNumber graphHandleNumber = (GraphHandleNumber)handleNumber;

            double rotation = 0.0;
            switch (graphHandleNumber)
            {
                case GraphHandleNumber.Graph_TopLeft:
                    rotation = 45;
                    break;
                case GraphHandleNumber.Graph_TopRight:
                    rotation = 135;
                    break;
                case GraphHandleNumber.Graph_BottomRight:
                    rotation = 45;
                    break;
                case GraphHandleNumber.Graph_BottomLeft:
                    rotation = 135;
                    break;
                default:
                    break;
            }
            // Numbers above HandleCount get the arrow; all others, including ones matching no
            // corner, get a resize cursor at the chosen rotation.
            if (handleNumber > HandleCount)
            {
                return Cursors.Arrow;
            }
            else
            {
                return SequenceHelper.GetResizeCursor(rotation);
            }
        }
        #endregion
        /// <summary>
        /// Returns a content-sized one-byte mask for the asset, or null on an empty id, a missing
        /// image or a native failure; the scaled frame is cached and rebuilt only when needed.
        /// </summary>
        private byte[] GetImportMask(Guid dbRecord, double positionX = 0, double positionY = 0, double sizeX = 1, double sizeY = 1, int thresh = 50, bool invert = false)
        {
            // An empty id returns before the cache or the preview view is touched.
            if(dbRecord == Guid.Empty)
            {
                return null;
            }
            var contentSize = GetPreviewContentSize();
            int nSize = (int)contentSize.Width;
            int nSize2 = (int)contentSize.Height;

            // Rebuilds when the content size differs from the cached one, and for video also when
            // the timeline has moved, since each position shows a different frame.
            if ((_assertType == AssetDbHelper.GetTypeId("Video") && _timeLinePosition != _MaskPreviewView.MaskModel.Position) || _dataHeight != nSize2 || _dataWidth != nSize)
            {
                _dataHeight = nSize2;
                _dataWidth = nSize;
                _timeLinePosition = _MaskPreviewView.MaskModel.Position;
                double pixelAspect;
                // The size and timeline position are recorded before loading, so a null image is
                // not retried until one of them changes again.
                BitmapSource bitmapImg = _MaskPreviewView.MaskModel.OnGetImportImage(dbRecord, out pixelAspect);
                if (bitmapImg == null)
                {
                    _imgWidth = 0;
                    _imgHeight = 0;
                    _imgPixelsEx = null;
                    return null;
                }
                // Fit-inside scaling: content 800×600 and a 1920×1080 frame give 0.4167 and
                // 0.5556, so 0.4167 is used and the frame becomes 800×450.
                double widthScale = 1.0 * nSize / bitmapImg.PixelWidth;
                double heightScale = 1.0 * nSize2 / bitmapImg.PixelHeight;
                double scale = Math.Min(widthScale, heightScale);
                widthScale = heightScale = scale;
                // Only the width is multiplied by the pixel aspect, so non-square source pixels
                // are widened or narrowed to display proportions.
                widthScale *= pixelAspect;
                bitmapImg = new TransformedBitmap(bitmapImg, new ScaleTransform(widthScale, heightScale));
                _imgWidth = bitmapImg.PixelWidth;
                _imgHeight = bitmapImg.PixelHeight;
                // An exact fit is copied straight into the cache; otherwise it is centred, as in
                // the 800×450 example with startX 0 and startY 75.
                if (nSize == _imgWidth && nSize2 == _imgHeight)
                {
                    _imgPixelsEx = new byte[_imgWidth * _imgHeight * 4];
                    bitmapImg.CopyPixels(_imgPixelsEx, _imgWidth * 4, 0);
                }
                else
                {
                    byte[] pixels = new byte[_imgWidth * _imgHeight * 4];
                    bitmapImg.CopyPixels(pixels, _imgWidth * 4, 0);
                    _imgPixelsEx = new byte[nSize * nSize2 * 4];
                    // Offsets are half the leftover space, rounded down; they turn negative when
                    // the scaled image is larger than the content.
                    int startX = (int)Math.Floor(((double)(nSize - _imgWidth) / 2));
                    int startY = (int)Math.Floor(((double)(nSize2 - _imgHeight) / 2));
                    for (int heightPos = 0; heightPos < _imgHeight; heightPos++)
                    {
                        for (int widthPos = 0; widthPos < _imgWidth; widthPos++)
                        {
                            int pos = (heightPos * _imgWidth + widthPos) * 4;
                            // The target index uses the canvas width nSize as its stride and
                            // shifts by startX/startY, which centres the scaled image in the nSize
                            // by nSize2 buffer.
                            // Pixels that land outside the canvas, which happens when the scaled
                            // image is larger than the canvas, are skipped.
                            if (widthPos + startX < 0 || widthPos + startX >= nSize || heightPos + startY < 0 || heightPos + startY >= nSize2)
                            {
                                continue;
                            }
                            int pisToPos = ((heightPos + startY) * nSize + (widthPos + startX)) * 4;
                            // The index is clamped to 0 so the write does not start before the
                            // array.
                            pisToPos = pisToPos < 0 ? 0 : pisToPos;
                            for (int i = 0; i < 4; i++)
                            {
                                _imgPixelsEx[pisToPos + i] = pixels[pos + i];
                            }
                        }
                    }
                }
            }
            // The output holds one byte per content pixel.
            var result = new byte[nSize * nSize2];

            // The native call gets the scaled image size and the content size, the cached BGRA
            // pixels and the placement fractions.
            if(!GraphCalculate_MaskTools_GetImportMask(_imgHeight, _imgWidth, nSize2, nSize, _imgPixelsEx, positionX, positionY, sizeX, sizeY, thresh, invert, result, nSize * nSize2))
            {
                return null;
            }
            return result;
        }

        /// <summary>
        /// Builds the display bitmap: the mask is resized to the content size and passed through
        /// the native feather routine to produce a BGRA image.
        /// </summary>
        public BitmapSource GetImportImage(bool isFilled = true)
        {
             // Nothing is shown without a built mask, while the effect is hidden, or while the
             // preview is scrubbing.
             if (_dataWidth == 0 || _dataHeight == 0 || _data == null || _data.Length == 0 || IsDisplayEffect == false || MaskCanvas.PreviewView.MaskModel.IsScrubbing)
            {
                return null;
            }
            Size contentSize = GetPreviewContentSize();
            int nSize = (int)contentSize.Width;
            int nSize2 = (int)contentSize.Height;
            if (nSize == 0 || nSize2 == 0)
            {
                return null;
            }
            // _data was built at _dataWidth by _dataHeight, which GetImportMask keeps equal to the
            // content size at the time it ran.
            var resizeData = new byte[nSize * nSize2];
            if (!GraphCalculate_MaskTools_Resize(_dataHeight, _dataWidth, _data, nSize2, nSize, resizeData))
            {
                return null;
            }
            byte[] resizeDataEx = resizeData;
            // Eight bytes of extra data: the selected group's X and Y position, each multiplied by
            // 100 and stored as a 4-byte float.
            List<byte> zoneData = new List<byte>();
            Double GroupPosition_X_val = 0;
            Double GroupPosition_Y_val = 0;
            GetSelectedGroupPosXY(ref GroupPosition_X_val, ref GroupPosition_Y_val);
            zoneData.AddRange(BitConverter.GetBytes((float)GroupPosition_X_val * 100));
            zoneData.AddRange(BitConverter.GetBytes((float)GroupPosition_Y_val * 100));
            // Four bytes per pixel to match the Bgra32 bitmap created from it.
            byte[] result = new byte[nSize * nSize2 * 4];
            if(!GraphCalculate_MaskTools_SurroundFeather(nSize2, nSize, 4,
                                                         zoneData.ToArray(),
                                                         result,
                                                         isFilled,
                                                         nSize2, nSize, resizeDataEx, null, null))
            {
                return null;
            }
            else
            {
                
                // Wraps the buffer as a 96-dpi Bgra32 bitmap with a stride of four bytes per pixel
                // across the content width.
                BitmapSource convertBufferToBitmap
                         = BitmapSource.Create(nSize, nSize2,
                                               96.0, 96.0,
                                               PixelFormats.Bgra32,
                                               null,
                                               result,
                                               nSize * 4);
                return convertBufferToBitmap;
            }
        }
	   
    }
}
