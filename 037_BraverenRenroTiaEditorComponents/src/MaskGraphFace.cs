/*
 * Builds the face mask shape for the mask editor. On construction it takes the current video
 * frame, runs native face tracking with the clip's 2D transform, and keeps the detected faces as
 * candidates that are drawn as outlines and hit-tested for hover. After SelectFace picks one
 * candidate, the graph is complete and draws a bitmap that the native mask tools render from that
 * face's points or contours. A native overlay instance, held in _handle between CreateHandle and
 * DestoryHandle, takes brush strokes through AddPoint and returns contours that OneEnd merges into
 * the per-time face list. AsynToProperty saves every change by storing the serialized face list
 * under a fresh GUID and writing that GUID and the graph flags as hold keyframes, which
 * GetParameterFromIOP reads back.
 */
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// The shape has no draggable handles and ignores moves. Its only interactions are hovering and
    /// picking tracked candidates, and brush editing through the native overlay.
    /// </summary>
    internal class MaskGraphFace : MaskGraphBase
    {
        /// <summary>
        /// The face entry for the current position, taken from _faces by
        /// GraphFaceHelper.GetCurrentFaceInfo. Mask rendering and contour edits read and write this
        /// object.
        /// </summary>
        private MontionFaceInfo _faceInfo = new MontionFaceInfo();
        /// <summary>
        /// Face entries ordered by Time. They are serialized into the static source that _Guid
        /// points to, and reloaded from it when the stored GUID changes.
        /// </summary>
        private List<MontionFaceInfo> _faces = new List<MontionFaceInfo>();
        /// <summary>
        /// Key of the static source that holds the serialized _faces. AsynToProperty deletes the
        /// source under the old key and writes the list again under a new one.
        /// </summary>
        private Guid _Guid = Guid.Empty;
        private MaskEditorModel _MaskEditorModel;
        /// <summary>
        /// Tracking result from PrepareForSelect: one entry per detected face, each a list of point
        /// lists, paired with the time it was tracked at. DrawFace shows these outlines only while
        /// Position still equals that time.
        /// </summary>
        private Tuple<List<List<List<Point>>>, MTime> _prepareForSelect;
        /// <summary>
        /// Position of the frame cached in _imgData, _imgWidth and _imgHeight. RefreshImageData
        /// fetches a new frame only when Position differs from it.
        /// </summary>
        private double _prePosition = double.NaN;
        /// <summary>
        /// Index into _prepareForSelect.Item1 of the candidate under the cursor, or -1 for none.
        /// DrawFace paints that candidate in green.
        /// </summary>
        private int _prepartHoverIndex = -1;
        private byte[] _imgData;
        private int _imgWidth;
        private int _imgHeight;
        /// <summary>
        /// Frame size used for tracking. AsynToProperty writes it as the view height and width
        /// keyframes, but only while the value is nonzero.
        /// </summary>
        private int _TrackImgHeight;
        private int _TrackImgWidth;

        protected IOperatorProperty _image_property_iop;
        /// <summary>
        /// Image layer offsets as fractions, so a property value of 25 is stored as 0.25. The Y
        /// offset is kept with its sign flipped compared with the property value.
        /// </summary>
        private double _image_positionX;
        private double _image_positionY;
        private double _image_positionZ;
        private bool _isFacePrepared;

        private int _oriFaceIndex = -1;
        private bool _ignoreDraw = false;
        /// <summary>
        /// Instance value returned by MaskFaceOverlay_Create. Zero means no overlay exists, and
        /// every overlay call here first checks for zero.
        /// </summary>
        private long _handle;


        [DllImport("FaceTrack.dll", EntryPoint = "GraphCalculate_FaceTrack_DestroyTrackingManager", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern void GraphCalculate_FaceTrack_DestroyTrackingManager(IntPtr ptr);

        [DllImport("FaceTrack.dll", EntryPoint = "GraphCalculate_FaceTrack_InitTrackingManager", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern IntPtr GraphCalculate_FaceTrack_InitTrackingManager(int nWidth, int nHeight, int nPitch);

        /// <summary>
        /// The tracking entry points use a two-call protocol. With a null result buffer they only
        /// set length, and a second call with a buffer of that size fills it.
        /// </summary>
        [DllImport("FaceTrack.dll", EntryPoint = "GraphCalculate_FaceTrack_Tracking", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern bool GraphCalculate_FaceTrack_Tracking(IntPtr ptr, byte[] pBuffer, double curTime, ref int length, byte[] pResult);

        [DllImport("FaceTrack.dll", EntryPoint = "GraphCalculate_FaceTrack_Tracking_With2DTransform", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern bool GraphCalculate_FaceTrack_Tracking_With2DTransform(IntPtr ptr, byte[] pBuffer, double curTime, ref int length, byte[] pResult, double xOffsetPercent, double yOffsetPercent, double widthScale, double heightScale, double rotateAngle);

        [DllImport("FaceTrack.dll", EntryPoint = "GraphCalculate_FaceTrack_SelectFace_With2DTransform", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern void GraphCalculate_FaceTrack_SelectFace_With2DTransform(IntPtr ptr, byte[] pBuffer, float[] SelectedFaceBoundary, double xOffsetPercent, double yOffsetPercent, double widthScale, double heightScale, double rotateAngle);

        /// <summary>
        /// Rasterizes face point data into a single-channel mask of OutRows by OutCols, scaled from
        /// the source image size of Rows by Cols.
        /// </summary>
        [DllImport("GraphCalculate.dll", EntryPoint = "GraphCalculate_MaskTools_CreateFaceMask", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern bool GraphCalculate_MaskTools_CreateFaceMask(int Rows, int Cols, [MarshalAs(UnmanagedType.LPArray)][In] byte[] InData, int FaceDataLen, [MarshalAs(UnmanagedType.LPArray)][In] byte[] FaceData, int OutRows, int OutCols, [MarshalAs(UnmanagedType.LPArray)][Out] byte[] OutData, double actual_height_ratio = 1, double actual_width_ratio = 1, double sizeX_ratio = 1, double sizeY_ratio = 1, double positionX = 0, double positionY = 0);

        [DllImport("GraphCalculate.dll", EntryPoint = "GraphCalculate_MaskTools_CreatePreviewImageFromMask", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern bool GraphCalculate_MaskTools_CreatePreviewImageFromMask(int InRows, int InCols, [MarshalAs(UnmanagedType.LPArray)] byte[] InMaskData, int OutRows, int OutCols, [MarshalAs(UnmanagedType.LPArray)] byte[] OutData, bool bIsFilled = false);
        #region 人脸overlay
        //↓↓↓↓↓↓↓↓↓↓↓↓↓↓人脸overlay↓↓↓↓↓↓↓↓↓↓↓↓↓↓↓↓↓↓
        [DllImport("GraphCalculate.dll", EntryPoint = "GraphCalculate_MaskTools_MaskFaceOverlay_Create")]
        public static extern Int64 GraphCalculate_MaskTools_MaskFaceOverlay_Create([In] byte[] img, int nRows, int nCols, int canvasWidth, int canvasHeight);
        [DllImport("GraphCalculate.dll", EntryPoint = "GraphCalculate_MaskTools_MaskFaceOverlay_SetOverlayMask")]
        public static extern bool GraphCalculate_MaskTools_MaskFaceOverlay_SetOverlayMask(Int64 Instance, int InRows, int InCols, [In] byte[] InOverlayMask);
        [DllImport("GraphCalculate.dll", EntryPoint = "GraphCalculate_MaskTools_MaskFaceOverlay_AddPoint")]
        public static extern bool GraphCalculate_MaskTools_MaskFaceOverlay_AddPoint(Int64 Instance, int mouseState, float PointX, float PointY, float RadiusX, float RadiusY, int Tolerance, bool IsBrush, bool IsSmartEdge);
        [DllImport("GraphCalculate.dll", EntryPoint = "GraphCalculate_MaskTools_MaskFaceOverlay_GetMask")]
        public static extern bool GraphCalculate_MaskTools_MaskFaceOverlay_GetMask(Int64 Instance, int InRows, int InCols, [Out] byte[] Mask);
        [DllImport("GraphCalculate.dll", EntryPoint = "GraphCalculate_MaskTools_MaskFaceOverlay_GetContours")]
        public static extern bool GraphCalculate_MaskTools_MaskFaceOverlay_GetContours(Int64 Instance, ref int ContoursDataLen, [Out] byte[] Contours);
        [DllImport("GraphCalculate.dll", EntryPoint = "GraphCalculate_MaskTools_MaskFaceOverlay_Destroy")]
        public static extern void GraphCalculate_MaskTools_MaskFaceOverlay_Destroy(Int64 Instance);
        /**
      * @brief    *根据contours 数据生成mask
      * @param actual_height_ratio sizeY_ratio,为了统一图层变换，传递的矩阵变换参数，对于脸部，默认为1即可.
      *               => 若变换矩阵为scaleA,mask变换矩阵imgMask_scaleN,渲染applyN,业务端contours变换矩阵scaleContours
      *               => scaleN= imgMask_scaleN* applyN
      *               => contours = scaleContours* scaleN
      *               => 因为获取轮廓前已经做过scale,此处减去已经乘过的scaleContours -> inverse(scaleContours) * contours = scaleN
      *               => 传入的参数actual_height_ratio 是需要传入inverse(scaleContours)之前的图层变换矩阵（包含位置、旋转）
      *               => 传入的参数actual_height_ratio 是需要传入inverse(scaleContours)之后的渲染变换矩阵applyN，inverse(scaleContours)自动内部会计算
      * @return   
    */
        [DllImport("GraphCalculate.dll", EntryPoint = "GraphCalculate_MaskTools_MaskFaceOverlay_GetMaskFromContours")]
        public static extern bool GraphCalculate_MaskTools_MaskFaceOverlay_GetMaskFromContours(int Rows, int Cols, [MarshalAs(UnmanagedType.LPArray)][Out] byte[] Mask, int ContoursDataLen, [MarshalAs(UnmanagedType.LPArray)][In] byte[] ContoursData, double actual_height_ratio = 1, double actual_width_ratio = 1, double sizeX_ratio = 1, double sizeY_ratio = 1, double positionX = 0, double positionY = 0);
        //↑↑↑↑↑↑↑↑↑↑↑↑↑↑↑↑↑↑↑↑↑↑↑↑↑↑↑↑↑↑↑↑↑↑↑↑↑↑↑↑↑↑↑↑↑↑
        #endregion
        public override void Draw(DrawingContext drawingContext)
        {
            // All rendering, whether candidate outlines or the finished mask bitmap, happens in
            // DrawFace.
            DrawFace(drawingContext);
        }

        public override GraphBase MoveHandleTo(Point point, ref int handleNumber)
        {
            // The shape has no handles to drag, so it returns no graph to replace it.
            return null;
        }

        public override BraverenDrawHitResultStruct MakeHitTest(Point point)
        {
            // A hit on any candidate's bounding box counts as a body hit. Contains also updates
            // the hover index as a side effect.
            if (Contains(point))
            {
                return new BraverenDrawHitResultStruct { Result = HitResult.Body };
            }

            return new BraverenDrawHitResultStruct { Result = HitResult.None };
        }

        public override bool Contains(Point point)
        {
            // A completed face is no longer pickable, and no hit is possible before tracking has
            // produced candidates.
            if (IsCompleteGraph ||
                _prepareForSelect == null ||
                _prepareForSelect.Item1 == null)
            {
                return false;
            }
            
            // For each tracked face, the bounding box of its first point list is worked out in
            // preview coordinates at scale 1. The first face whose box holds the point wins.
            foreach (var trackResult in _prepareForSelect.Item1)
            {
                // 这边获取的preview大小是没 15% margin的
                Size previewSize = GetPreviewContentSize();

                for (int i = 0; i < trackResult.Count; i++)
                {
                    double minX = double.MaxValue;
                    double minY = double.MaxValue;
                    double maxX = double.MinValue;
                    double maxY = double.MinValue;

                    for (int j = 0; j < trackResult[0].Count; j++)
                    {
                        // 第二个参数宽高是没有 margin的
                        Point p = ConvertPoint(trackResult[0][j], previewSize.Width, previewSize.Height, 1, 1, _image_positionX, _image_positionY);
                        minX = Math.Min(minX, p.X);
                        minY = Math.Min(minY, p.Y);
                        maxX = Math.Max(maxX, p.X);
                        maxY = Math.Max(maxY, p.Y);

                    }
                    if (point.X >= minX && point.X <= maxX && point.Y >= minY && point.Y <= maxY && !IsCompleteGraph)
                    {
                        // The index is looked up by reference. Setting the property redraws only
                        // when the hovered face actually changes.
                        PrepartHoverIndex = _prepareForSelect.Item1.IndexOf(trackResult);
                        return true;
                    }
                }
            }
            // A miss clears the hover, so the earlier green outline is redrawn in the normal
            // brush.
            PrepartHoverIndex = -1;
            return false;
        }

        public override Cursor GetHandleCursor(int handleNumber)
        {
            return Cursors.Arrow;
        }

        public override Point GetHandle(int handleNumber)
        {
            return new Point(0, 0);
        }

        public override int HandleCount
        {
            get { return 5; }
        }

        public override void Move(double deltaX, double deltaY)
        {
            return;
        }

        protected override void GetParameterFromIOP()
        {
            // The mode flags are stored as integer keyframes, matching the TYPE_INT64 values
            // written by AsynToProperty, so they are converted from 0 and 1 here.
            IsDisplayEffect = GetValue<bool>(OperatorIDs.MaskGraphCommonID_IsDisplayEffect, true);
            IsCompleteGraph = Convert.ToBoolean(GetValue<int>(EffectGuidParameterIDs.MaskParameterID_CompleteID, 0));
            IsInModifyMode = Convert.ToBoolean(GetValue<int>(OperatorIDs.MaskGraphCommonID_IsInModifyMode, 0));
            IsInReplaceMode = Convert.ToBoolean(GetValue<int>(OperatorIDs.MaskGraphCommonID_IsInReplaceMode, 0));
            // This runs before the GUID check, so the canvas ignore flags follow replace mode even
            // when no face data has been stored yet.
            SetIngoreProperty();
            byte[] guidBytes = GetValue<byte[]>(EffectGuidParameterIDs.MaskParameterID_PathID, null);
            // When no GUID is stored yet, the method stops here, leaving _faces and _faceInfo
            // untouched.
            if (guidBytes == null || guidBytes.Length == 0)
            {
                return;
            }

            // Guid's byte constructor requires exactly 16 bytes and throws otherwise.
            Guid tmpGuid = new Guid(guidBytes);
            // The face list is reloaded from the static source only when the GUID differs.
            // Repeated reads at other positions reuse the list already in memory.
            if (!tmpGuid.Equals(_Guid))
            {
                _Guid = tmpGuid;
                IStaticSourceHelper helper = PublicInterface.Get<IStaticSourceHelper>();
                byte[] s = helper.GetStaticSource(_Guid);
                _faces = GraphFaceHelper.ConvertArrayToMontionFaceInfos(s);
            }
            // This runs on every parameter read, so _faceInfo follows the playhead even when the
            // GUID has not changed.
            _faceInfo = GraphFaceHelper.GetCurrentFaceInfo(_faces, (double)Position);
            // An existing overlay must be rebuilt for the new position's face data. Without this,
            // brush edits would continue from the previous frame's mask.
            if (_handle != 0)
            {
                SetContoursMask();
            }
            return;
        }


        /// <summary>
        /// Acts only when this graph is selected and the canvas chain down to the mask model
        /// exists. In replace mode, face drawing is first flagged as ignored on the canvas, then
        /// the selected graph's index is passed with false, the only value that argument can have
        /// inside this branch.
        /// </summary>
        private void SetIngoreProperty() 
        {
            if ((MaskCanvas != null) &&
                (MaskCanvas.PreviewView != null) &&
                (MaskCanvas.PreviewView.MaskModel != null) &&
                (IsSelected)) 
            {
                MaskCanvas.SetFaceIgnoreDraw(IsInReplaceMode);
                if (IsInReplaceMode) 
                {
                    MaskCanvas.SetFaceIgnoreDrawByIndex(!IsInReplaceMode, MaskCanvas.GetSelectGraphIndex());    
                }
                
            }
           
        }

        public override void OnDrawCanvasSizeChanged(SizeChangedInfo sizeInfo)
        {
            // Outlines and the bitmap are placed using the canvas and preview sizes, so they have
            // to be redrawn after a resize.
            RefreshDrawing();
        }

        public override void UpdateGraph() 
        {
           
        }
        /// <summary>
        /// Hover index of the candidate face. Assigning a new value triggers a redraw, while
        /// assigning the same value does nothing.
        /// </summary>
        public Int32 PrepartHoverIndex
        {
            get
            {
                return _prepartHoverIndex;
            }
            set
            {
                if (_prepartHoverIndex != value)
                {
                    _prepartHoverIndex = value;
                    RefreshDrawing();
                }
            }

        }

        /// <summary>
        /// When true, DrawFace draws nothing and GetFaceImage returns null.
        /// </summary>
        public Boolean IgnoreDraw
        {
            get
            {
                return _ignoreDraw;
            }
            set
            {
                if (_ignoreDraw != value)
                {
                    _ignoreDraw = value;
                }
            }
        }
        public Int32 OriFaceIndex 
        {
            get 
            {
                return _oriFaceIndex;
            }
            set 
            {
                if (_oriFaceIndex != value) 
                {
                    _oriFaceIndex = value;
                }
            }
        }

        /// <summary>
        /// Result of the PrepareForSelect call made in the constructor: true when tracking found at
        /// least one face.
        /// </summary>
        public Boolean IsFacePrepared
        {
            get
            {
                return _isFacePrepared;
            }
        }

        public MaskGraphFace(DrawingCanvasBase parent, IOperatorProperty iop, MaskEditorModel model, MTime position, MTime duration)
            : base(parent)
        {
            // The model must be set before AsynToProperty, because that method calls
            // DeleteStaticSource and SetStaticSource on it. The initial keyframes are therefore
            // written before tracking runs.
            _iop = iop;
            _iop.Duration = duration;
            _position = position;
            _effectDuration = duration;
            _MaskEditorModel = model;
            AsynToProperty();
            // Tracking runs right away. When no face is found, a warning box appears during
            // construction and IsFacePrepared stays false.
            _isFacePrepared = PrepareForSelect();
        }

        /// <summary>
        /// Looks up, on the clip selected in the editor model, the effect with this fixed GUID. Its
        /// position, size and rotation parameters feed the tracking transform.
        /// </summary>
        private IOperatorProperty GetClipPropertyIOP()
        {
            uint trackIndex, clipIndex;
            _MaskEditorModel.GetSelectedTrackIndexAndClipIndex(out trackIndex, out clipIndex);
            IOperatorProperty prop = SequenceHelper.GetEffectProperty(_MaskEditorModel.Sequence, trackIndex, clipIndex, new Guid("1AA2AED0-17F4-460C-B1B8-E71DC489EC7D"));

            return prop;
        }

        /// <summary>
        /// Interpolates the parameter at the given time and converts it to T. The default is
        /// returned when there is no property, no parameter, no value, or a value type other than
        /// the three handled cases.
        /// </summary>
        protected T GetClipPropertyValue<T>(int pID, T defaultV, IOperatorProperty clipPropertyIOP, MTime positon)
        {
            IOperatorProperty internalProperty = clipPropertyIOP;

            if (internalProperty == null)
            {
                return defaultV;
            }

            IParameter param = internalProperty.GetParameter(pID);

            if (param == null)
            {
                return defaultV;
            }

            ParameterValue v = param.InterpolatedValue(positon);


            if (v == null)
            {
                return defaultV;
            }
            switch (v.ValueType)
            {
                case ParameterType.TYPE_INT64:
                    // Convert.ChangeType throws when the stored value cannot be converted to T,
                    // for example a byte array requested as a double.
                    return (T)Convert.ChangeType((v as TypedParameterValue<int>).Value, typeof(T));
                case ParameterType.Double:
                    return (T)Convert.ChangeType((v as TypedParameterValue<double>).Value, typeof(T));
                case ParameterType.Binary:
                    return (T)Convert.ChangeType((v as TypedParameterValue<byte[]>).Value, typeof(T));
            }
            return defaultV;
        }

        /// <summary>
        /// Returns false without tracking when there is no model or no frame sample. In that case
        /// _TrackImgWidth and _TrackImgHeight keep their previous values.
        /// </summary>
        public bool PrepareForSelect()
        {
            if (_MaskEditorModel == null)
            {
                return false;
            }
            int w = 0, h = 0;
            byte[] data;
            if (!GetCurrentSampleData(out w, out h, out data))
            {
                return false;
            }
            _TrackImgHeight = h;
            _TrackImgWidth = w;

            // The pitch is width times 4 because GetCurrentSampleData returns 4-byte RGBA pixels.
            // A 1920-wide frame gives a pitch of 7680.
            IntPtr ptr = GraphCalculate_FaceTrack_InitTrackingManager(w, h, w * 4);

            #region 2D变换参数
            IOperatorProperty clipIOP = GetClipPropertyIOP();
            // Clip properties are in percent, while the tracker takes fractions and scale factors.
            // A PositionX of 25 becomes 0.25, and the SizeX default of 100 becomes 1.0. The
            // rotation angle is passed with its sign flipped.
            double clip_OffsetXPercent = GetClipPropertyValue<double>(OperatorIDs.PropertyID_PositionX, 0, clipIOP, Position) / 100;
            double clip_OffsetYPercent = GetClipPropertyValue<double>(OperatorIDs.PropertyID_PositionY, 0, clipIOP, Position) / 100;
            double clip_WidthScale = GetClipPropertyValue<double>(OperatorIDs.PropertyID_SizeX, 100.0, clipIOP, Position) / 100;
            double clip_HeightScale = GetClipPropertyValue<double>(OperatorIDs.PropertyID_SizeY, 100.0, clipIOP, Position) / 100;
            double clip_rotateAngle = -GetClipPropertyValue<double>(OperatorIDs.PropertyID_Rotate, 0.0, clipIOP, Position);
            #endregion

            int length = 0;
            // First call with a null buffer only reports how many bytes the result needs.
            GraphCalculate_FaceTrack_Tracking_With2DTransform(ptr, data, (double)Position, ref length, null, clip_OffsetXPercent, clip_OffsetYPercent, clip_WidthScale, clip_HeightScale, clip_rotateAngle);

            if (length > 0)
            {
                byte[] result = new byte[length];
                // Second call, made with the same frame, time and transform, fills the buffer
                // sized by the first call.
                GraphCalculate_FaceTrack_Tracking_With2DTransform(ptr, data, (double)Position, ref length, result, clip_OffsetXPercent, clip_OffsetYPercent, clip_WidthScale, clip_HeightScale, clip_rotateAngle);

                var res = GraphFaceHelper.ConvertArrayToTuple((MTime)Position, result, 0, 0);
                // Replaces any earlier candidates. The stored time lets DrawFace hide outlines
                // once the playhead moves.
                _prepareForSelect = res;
            }
            else
            {
                //跟踪时无法找到人脸
                BraverenMessageBox.Show(Application.Current.MainWindow, StringTranslator.GetString("BraverenMessageBox.FaceTrack.TrackFailMessage"), StringTranslator.GetString("BraverenMessageBox.FaceTrack.WarningCaption"),
                        MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            // The tracking manager is destroyed on both the found and not-found paths, so nothing
            // native outlives this method.
            GraphCalculate_FaceTrack_DestroyTrackingManager(ptr);
            return length > 0;
        }

        private void DrawFace(DrawingContext drawingContext)
        {
            MaskDrawingCanvas drawingCanvas = ParentDrawingCanvas as MaskDrawingCanvas;
            // Nothing is drawn while scrubbing, while IgnoreDraw is set, while the display flag is
            // off, or when the parent is not a mask drawing canvas.
            if (drawingCanvas == null ||
                !IsDisplayEffect ||
                MaskCanvas.PreviewView.MaskModel.IsScrubbing||
                _ignoreDraw)
            {
                return;
            }

            if (IsCompleteGraph)
            {
                // A completed face is shown as an unfilled outline bitmap the size of the preview
                // content, placed at the offset from GetDeltaXY.
                BitmapSource bmp = GetFaceImage(false);
                if (bmp == null)
                {
                    return;
                }
                double deltaX, deltaY;
                GetDeltaXY(out deltaX, out deltaY);
                Size completePreviewSize = GetPreviewContentSize();
                drawingContext.DrawImage(bmp, new Rect(deltaX, deltaY, completePreviewSize.Width, completePreviewSize.Height));
                return;
            }

            // Candidate outlines belong to one frame. They are shown only if the playhead is
            // within 0.001 of the tracked time, so they disappear after the position changes.
            if (_prepareForSelect == null ||
                _prepareForSelect.Item1.Count == 0 ||
                Math.Abs((double)(Position - _prepareForSelect.Item2)) > 0.001)
            {
                return;
            }

            double actualWidth = MaskCanvas.PreviewView.PreviewUIElementWidth;
            double actualHeight = MaskCanvas.PreviewView.PreviewUIElementHeight;

            // Span between entries 0 and 2 of the canvas preview point list. For example, if that
            // span is 1150 pixels wide and the preview element is 1000 pixels wide, widthScale is
            // 1.15.
            double
                margin_Width = MaskCanvas._maskPreviewPointList[2].X - MaskCanvas._maskPreviewPointList[0].X,
                margin_Height = MaskCanvas._maskPreviewPointList[2].Y - MaskCanvas._maskPreviewPointList[0].Y;
            double widthScale = margin_Width / actualWidth, heightScale = margin_Height / actualHeight;

            Size selectPreviewSize = GetPreviewContentSize();
            for (int i = 0; i < _prepareForSelect.Item1.Count; i++)
            {
                var trackResult = _prepareForSelect.Item1[i];
                // A new green brush is created for the hovered candidate on each draw. The other
                // candidates use the shared internal brush.
                Brush drawBrush = (i == _prepartHoverIndex) ? new SolidColorBrush(Colors.Green) : _internalBrush;
                Pen pen = new Pen(drawBrush, 1.0);
                for (int j = 0; j < trackResult.Count; j++)
                {
                    // Consecutive points are joined, so a list of n points draws n - 1 segments
                    // and the shape is not closed back to its first point.
                    for (int k = 0; k < trackResult[j].Count - 1; k++)
                    {
                        Point p1 = ConvertPoint(trackResult[j][k], selectPreviewSize.Width, selectPreviewSize.Height, widthScale, heightScale, _image_positionX, _image_positionY);
                        Point p2 = ConvertPoint(trackResult[j][k + 1], selectPreviewSize.Width, selectPreviewSize.Height, widthScale, heightScale, _image_positionX, _image_positionY);

                        drawingContext.DrawLine(pen, p1, p2);
                    }
                }
            }
        }

        /// <summary>
        /// Builds one batch of hold keyframes and applies it with a single ModifyOperator call. The
        /// batch covers the complete flag, display flag, path GUID, modify and replace modes, the
        /// tracked view size when known, and the image offsets.
        /// </summary>
        public override void AsynToProperty()
        {
            IOperatorPropertyHelper helper = PublicInterface.Get<IOperatorPropertyHelper>();
            List<OperatorInterpolationAction> actionList = new List<OperatorInterpolationAction>();
            OperatorInterpolationAction act;
            act = new OperatorInterpolationAction();
            act.type = OperatorInterpolationActionType.AddKeyframe;
            act.ParameterID = EffectGuidParameterIDs.MaskParameterID_CompleteID;
            // The relative time type anchors the keyframe at _position within the effect. The path
            // GUID below is keyed at time 0 instead.
            ParameterPoint p = new ParameterPoint(new TypedParameterValue<int>(ParameterType.TYPE_INT64, IsCompleteGraph ? 1 : 0), (MTime)_position);
            p.ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE;
            act.key = new Keyframe(p, null, InterpolationTypes.hold, default(TimeInterpolation));
            actionList.Add(act);
            act = new OperatorInterpolationAction();
            act.type = OperatorInterpolationActionType.AddKeyframe;
            act.ParameterID = OperatorIDs.MaskGraphCommonID_IsDisplayEffect;
            act.key = new Keyframe(new ParameterPoint(new TypedParameterValue<int>(ParameterType.TYPE_INT64, Convert.ToInt32(IsDisplayEffect)), (MTime)_position), null, InterpolationTypes.hold, default(TimeInterpolation));
            actionList.Add(act);

            // The old static source is deleted and the face list is stored again under a new GUID.
            // Because the GUID keyframe changes, GetParameterFromIOP sees a different value and
            // reloads.
            _MaskEditorModel.DeleteStaticSource(_Guid);
            _Guid = Guid.NewGuid();
            act = new OperatorInterpolationAction();
            act.type = OperatorInterpolationActionType.AddKeyframe;
            act.ParameterID = EffectGuidParameterIDs.MaskParameterID_PathID;
            p = new ParameterPoint(new TypedParameterValue<byte[]>(ParameterType.Binary, _Guid.ToByteArray()), new MTime(0));
            p.ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE;
            act.key = new Keyframe(p, null, InterpolationTypes.hold, default(TimeInterpolation));
            actionList.Add(act);
            // The face list is serialized with the model's frame length and stored before the
            // operator is modified, so the new GUID already resolves when it is read back.
            _MaskEditorModel.SetStaticSource(_Guid, GraphFaceHelper.ConvertMontionFaceInfosToArray(_faces, _MaskEditorModel.FrameLength));

            act = new OperatorInterpolationAction();
            act.type = OperatorInterpolationActionType.AddKeyframe;
            act.ParameterID = OperatorIDs.MaskGraphCommonID_IsInModifyMode;
            p = new ParameterPoint(new TypedParameterValue<int>(ParameterType.TYPE_INT64, Convert.ToInt32(IsInModifyMode)), (MTime)_position);
            p.ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE;
            act.key = new Keyframe(p, null, InterpolationTypes.hold, default(TimeInterpolation));
            actionList.Add(act);

            act = new OperatorInterpolationAction();
            act.type = OperatorInterpolationActionType.AddKeyframe;
            act.ParameterID = OperatorIDs.MaskGraphCommonID_IsInReplaceMode;
            p = new ParameterPoint(new TypedParameterValue<int>(ParameterType.TYPE_INT64, Convert.ToInt32(IsInReplaceMode)), (MTime)_position);
            p.ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE;
            act.key = new Keyframe(p, null, InterpolationTypes.hold, default(TimeInterpolation));
            actionList.Add(act);

            if (_TrackImgHeight != 0)
            {
                act = new OperatorInterpolationAction();
                act.type = OperatorInterpolationActionType.AddKeyframe;
                act.ParameterID = EffectGuidParameterIDs.MaskParameterID_ViewHeightID;
                p = new ParameterPoint(new TypedParameterValue<int>(ParameterType.TYPE_INT64, Convert.ToInt32(_TrackImgHeight)), (MTime)_position);
                p.ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE;
                act.key = new Keyframe(p, null, InterpolationTypes.hold, default(TimeInterpolation));
                actionList.Add(act);
            }
            if (_TrackImgWidth != 0)
            {
                act = new OperatorInterpolationAction();
                act.type = OperatorInterpolationActionType.AddKeyframe;
                act.ParameterID = EffectGuidParameterIDs.MaskParameterID_ViewWidthID;
                p = new ParameterPoint(new TypedParameterValue<int>(ParameterType.TYPE_INT64, Convert.ToInt32(_TrackImgWidth)), (MTime)_position);
                p.ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE;
                act.key = new Keyframe(p, null, InterpolationTypes.hold, default(TimeInterpolation));
                actionList.Add(act);
            }

            act = new OperatorInterpolationAction();
            act.type = OperatorInterpolationActionType.AddKeyframe;
            act.ParameterID = EffectGuidParameterIDs.MaskParameterID_ImageProperty_PsitionXID;
            // Fractions are stored as percent. The Y offset is negated here, which reverses the
            // negation in GetParamFromImagePropertyIOP: a stored -30 reads back as 0.3, which
            // writes -30 again.
            p = new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, _image_positionX * 100), (MTime)_position);
            p.ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE;
            act.key = new Keyframe(p, null, InterpolationTypes.hold, default(TimeInterpolation));
            actionList.Add(act);

            act = new OperatorInterpolationAction();
            act.type = OperatorInterpolationActionType.AddKeyframe;
            act.ParameterID = EffectGuidParameterIDs.MaskParameterID_ImageProperty_PsitionYID;
            p = new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, -_image_positionY * 100), (MTime)_position);
            p.ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE;
            act.key = new Keyframe(p, null, InterpolationTypes.hold, default(TimeInterpolation));
            actionList.Add(act);

            act = new OperatorInterpolationAction();
            act.type = OperatorInterpolationActionType.AddKeyframe;
            act.ParameterID = EffectGuidParameterIDs.MaskParameterID_ImageProperty_PsitionZID;
            p = new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, _image_positionZ * 100), (MTime)_position);
            p.ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE;
            act.key = new Keyframe(p, null, InterpolationTypes.hold, default(TimeInterpolation));
            actionList.Add(act);
            // The helper returns the modified operator, and it replaces _iop, so later GetValue
            // calls see the new keyframes.
            _iop = helper.ModifyOperator(IOP, actionList.ToArray(), MTime.Zero, true);
        }

        /// <summary>
        /// Reduces the candidate list to just the chosen face. With candidates [a,b,c,d] and
        /// selectIndex 2: a and b are removed while the index shifts to 0, c is kept, and d is
        /// removed after it. An index outside the list removes every candidate and commits nothing.
        /// </summary>
        public void SelectFace(int selectIndex)
        {
            bool remove = false;
            for (int i = 0; i < _prepareForSelect.Item1.Count;)
            {
                if (remove)
                {
                    _prepareForSelect.Item1.RemoveAt(i);
                }
                else if (i == selectIndex)
                {
                    remove = true;
                    i++;
                }
                else
                {
                    _prepareForSelect.Item1.RemoveAt(i);
                    selectIndex--;
                }
            }

            if (remove)
            {
                if (_faceInfo == null)
                {
                    _faceInfo = new MontionFaceInfo();
                }

                // The kept point lists become the face's points at the tracked time. The entry is
                // added to _faces, and AsynToProperty saves the list and the complete flag.
                IsCompleteGraph = true;
                _faceInfo.Time = _prepareForSelect.Item2;
                _faceInfo.FacePoints = _prepareForSelect.Item1;
                _faces.Add(_faceInfo);
                AsynToProperty();
            }
        }
        /// <summary>
        /// Writes only the path GUID keyframe at time 0. Unlike AsynToProperty, it neither stores
        /// nor deletes any static source, and it does not change _Guid.
        /// </summary>
        public void SetGuid(Guid guid)
        {
            IOperatorPropertyHelper helper = PublicInterface.Get<IOperatorPropertyHelper>();
            List<OperatorInterpolationAction> actionList = new List<OperatorInterpolationAction>();
            OperatorInterpolationAction act = new OperatorInterpolationAction();
            act.type = OperatorInterpolationActionType.AddKeyframe;
            act.ParameterID = EffectGuidParameterIDs.MaskParameterID_PathID;
            act.key = new Keyframe(new ParameterPoint(new TypedParameterValue<byte[]>(ParameterType.Binary, guid.ToByteArray()), new MTime(0))
            { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE }, null, InterpolationTypes.hold, default(TimeInterpolation));
            actionList.Add(act);

            _iop = helper.ModifyOperator(IOP, actionList.ToArray(), MTime.Zero);
        }

        /// <summary>
        /// Produces a BGRA preview bitmap of the current mask at preview content size. Filled draws
        /// the mask area, and unfilled is the form DrawFace uses. Returns null under the same
        /// conditions that block DrawFace, or when no mask can be built.
        /// </summary>
        public BitmapSource GetFaceImage(bool isFilled=true)
        {
            if (!IsDisplayEffect || MaskCanvas.PreviewView.MaskModel.IsScrubbing || _ignoreDraw)
            {
                return null;
            }

            Size previewSize = GetPreviewContentSize();

            int width = (int)previewSize.Width;
            int height = (int)previewSize.Height;
            // One byte per pixel. For a 640 by 360 preview this is 230400 bytes, and the BGRA
            // buffer below is 921600 bytes with a stride of 2560.
            byte[] data = new byte[width * height];
            // Mask source, in order: the live overlay when a handle exists, then the face's
            // contour data when it is longer than 4 bytes, then a mask rasterized from the face's
            // points.
            if (_handle != 0)
            {
                GraphCalculate_MaskTools_MaskFaceOverlay_GetMask(_handle, height, width, data);
            }
            else
            {
                byte[] contours = GraphFaceHelper.ConvertMontionFaceInfoToContoursArray(_faceInfo);
                if (contours.Length > 4)
                {
                    GraphCalculate_MaskTools_MaskFaceOverlay_GetMaskFromContours(height, width, data, contours.Length, contours, 1, 1, 1, 1, _image_positionX, _image_positionY);
                }
                else
                {
                    data = GetFaceMask();
                }
            }
            if (data == null)
            {
                return null;
            }

            byte[] previewData = new byte[width * height * 4];

            // Rows are passed as height and columns as width, the same order the mask buffer uses.
            GraphCalculate_MaskTools_CreatePreviewImageFromMask((int)height, (int)width, data, (int)height, (int)width, previewData, isFilled);
            var stride = width * 4;
            var bmp = BitmapSource.Create((int)width, (int)height, 96.0, 96.0, PixelFormats.Bgra32,
                    null, previewData, stride);
            return bmp;
        }

        /// <summary>
        /// Decodes the selected video clip's frame at the editor's current position into RGBA
        /// bytes. The temporary player model is shut down once a sample request has been made,
        /// whether or not a sample came back. On failure the out values remain 0, 0 and null.
        /// </summary>
        private bool GetCurrentSampleData(out int width, out int height, out byte[] data)
        {
            width = 0;
            height = 0;
            data = null;

            ITrack clipTrack;
            IBaseClip baseClip;
            if (!_MaskEditorModel.GetVideoTrackAndClip(out clipTrack, out baseClip))
            {
                return false;
            }

            IBasePlayerModel model = ClassTypeImplementingInterface.CreateInstance<IBasePlayerModel>();
            if (model == null)
            {
                return false;
            }
            InlaySample s = _MaskEditorModel.GetSample(model, Dispatcher.CurrentDispatcher, baseClip);
            if (s == null)
            {
                model.Shutdown();
                return false;
            }

            width = (int)s.GetWidth();
            height = (int)s.GetHeight();
            data = _MaskEditorModel.ConvertSampleToRGBA(s);
            model.Shutdown();
            return true;
        }

        /// <summary>
        /// Centres the preview element inside the canvas, then shifts it by the selected group's
        /// position as a fraction of the element size. A 1200-wide canvas with a 1000-wide element
        /// and posX 0.1 gives 100 - 100 = 0.
        /// </summary>
        private void GetDeltaXY(out double deltaX, out double deltaY)
        {
            double selectGraphPosX = 0, selectGraphPosY = 0;
            GetSelectedGroupPosXY(ref selectGraphPosX, ref selectGraphPosY);

            double actualWidth = MaskCanvas.PreviewView.PreviewUIElementWidth;
            double actualHeight = MaskCanvas.PreviewView.PreviewUIElementHeight;
            deltaX = (ParentDrawingCanvas.ActualWidth - actualWidth) / 2 - selectGraphPosX * actualWidth;
            deltaY = (ParentDrawingCanvas.ActualHeight - actualHeight) / 2 - selectGraphPosY * actualHeight;
        }

        /// <summary>
        /// Rasterizes the current face's point data against the dropper image into a preview-sized
        /// mask. If the frame cannot be fetched, an all-zero buffer is returned. If no dropper
        /// image is available, null is returned.
        /// </summary>
        public byte[] GetFaceMask()
        {
            MaskCanvas.RefreshMaskObjectRect();
            Size previweSize = GetPreviewContentSize();
            int w = (int)previweSize.Width;
            int h = (int)previweSize.Height;
            byte[] data = new byte[w * h];
            if (!RefreshImageData())
            {
                return data;
            }

            double actualWidth = MaskCanvas.PreviewView.PreviewUIElementWidth;
            double actualHeight = MaskCanvas.PreviewView.PreviewUIElementHeight;

            double
                margin_Width = MaskCanvas._maskPreviewPointList[2].X - MaskCanvas._maskPreviewPointList[0].X,
                margin_Height = MaskCanvas._maskPreviewPointList[2].Y - MaskCanvas._maskPreviewPointList[0].Y;

            double widthScale = margin_Width / actualWidth,
                 heightScale = margin_Height / actualHeight;

            IImageSource imgSrc = null;
            // The dropper image is taken from the preview view's image source when there is one.
            // Otherwise the mask model is asked to supply it.
            imgSrc = MaskCanvas.PreviewView.GetMaskShapeObjetcDropperImageSource();

            BitmapSource _MaskBitmapSource = null;
            if (imgSrc != null)
            {
                _MaskBitmapSource = MaskCanvas.PreviewView.GetMaskShapeObjetcDropperImage(imgSrc);
            }
            if (_MaskBitmapSource == null)
            {
                MaskCanvas.PreviewView.MaskModel.OnGetGetDropperImage(ref _MaskBitmapSource);
            }
            if (_MaskBitmapSource == null)
            {
                return null;
            }

            byte[] alpha = new byte[(int)_MaskBitmapSource.Width * (int)_MaskBitmapSource.Height * 4];
            // The stride assumes 4 bytes per pixel, matching the buffer allocated above.
            _MaskBitmapSource.CopyPixels(alpha, (int)_MaskBitmapSource.Width * 4, 0);

            byte[] faceData = GraphFaceHelper.ConvertMontionFaceInfoToFaceArray(_faceInfo);
            // The source is the dropper bitmap at its own size, and the output is the preview
            // size. The margin scales go in as the actual height and width ratios, and the image
            // offsets as the position.
            GraphCalculate_MaskTools_CreateFaceMask((int)_MaskBitmapSource.Height, (int)_MaskBitmapSource.Width, alpha,
                faceData.Length, faceData,
                h, w, data, heightScale, widthScale, 1, 1, _image_positionX, _image_positionY);
            return data;
        }

        /// <summary>
        /// Returns true while the cached frame is still current. After a failed fetch, the old
        /// frame and its position stay cached.
        /// </summary>
        private bool RefreshImageData()
        {
            if ((MTime)_prePosition != Position)
            {
                int w, h;
                byte[] data;
                if (!GetCurrentSampleData(out w, out h, out data))
                {
                    return false;
                }
                _prePosition = (double)Position;
                _imgHeight = h;
                _imgWidth = w;
                _imgData = data;
            }
            return true;
        }


        /// <summary>
        /// True when no overlay instance exists.
        /// </summary>
        public bool MaskEqual() 
        {
            return _handle == 0;
        }
        public Int64 Handle 
        {
            get 
            {
                return _handle;
            }
            
        }
        /// <summary>
        /// Does nothing if an overlay already exists. When contour data exists, SetContoursMask
        /// replaces the instance created here with a new one. Otherwise it pushes the point-based
        /// mask into this instance, which therefore must exist first.
        /// </summary>
        public void CreateHandle() 
        {
            if (_handle == 0)
            {
                RefreshImageData();
                Size previweSize = GetPreviewContentSize();
                _handle = GraphCalculate_MaskTools_MaskFaceOverlay_Create(_imgData, _imgHeight, _imgWidth, (Int32)previweSize.Width, (Int32)previweSize.Height);
                SetContoursMask();
            }
        }

        /// <summary>
        /// Loads the current face into the overlay. Contour data is rasterized, and the overlay is
        /// recreated over the freshly cached frame. Without contours, a point-based mask from
        /// GetFaceMask is set on the existing instance.
        /// </summary>
        private void SetContoursMask()
        {
            Size previweSize = GetPreviewContentSize();
            int w = (int)previweSize.Width;
            int h = (int)previweSize.Height;
            byte[] contoursData = GraphFaceHelper.ConvertMontionFaceInfoToContoursArray(_faceInfo);
            if (contoursData.Length > 4)
            {
                byte[] maskData = new byte[w * h];
                GraphCalculate_MaskTools_MaskFaceOverlay_GetMaskFromContours(h, w, maskData, contoursData.Length, contoursData, 1, 1, 1, 1, _image_positionX, _image_positionY);
                RefreshImageData();
                // Any earlier instance is destroyed before a new one is created, so at most one
                // lives in _handle.
                if (_handle != 0)
                {
                    GraphCalculate_MaskTools_MaskFaceOverlay_Destroy(_handle);
                }
                _handle = GraphCalculate_MaskTools_MaskFaceOverlay_Create(_imgData, _imgHeight, _imgWidth, w, h);
                GraphCalculate_MaskTools_MaskFaceOverlay_SetOverlayMask(_handle, h, w, maskData);
            }
            else
            {
                byte[] ret = GetFaceMask();
                GraphCalculate_MaskTools_MaskFaceOverlay_SetOverlayMask(_handle, h, w, ret);
            }


        }

        /// <summary>
        /// Resets the handle to 0 after destroying it, so repeated calls are harmless and the
        /// overlay calls that check for 0 stop.
        /// </summary>
        public void DestoryHandle()
        {
            if (_handle != 0)
            {
                GraphCalculate_MaskTools_MaskFaceOverlay_Destroy(_handle);
                _handle = 0;
            }
        }

        /// <summary>
        /// Forwards one brush or smart-edge stroke point to the overlay. Nothing happens without a
        /// handle.
        /// </summary>
        public void AddPoint(Point pt, double r, int mouseState, bool isBrush)
        {
            if (_handle == 0)
                return;
            pt = ConvertPointBack(pt);
            Size previewSize = GetPreviewContentSize();
            // The radius is normalized by preview size. A radius of 20 on an 800 by 450 preview
            // gives 0.025 horizontally and about 0.044 vertically. The tolerance comes from the
            // model and is cast to an int.
            GraphCalculate_MaskTools_MaskFaceOverlay_AddPoint(_handle, mouseState, (float)pt.X, (float)pt.Y, (float)(r / previewSize.Width), (float)(r / previewSize.Height), (Int32)_MaskEditorModel.FaceTolerance, isBrush, _MaskEditorModel.IsFaceSmartEdge);
        }

        /// <summary>
        /// Ends an editing stroke: it pulls the overlay contours into the face list, then saves
        /// that list under a new GUID.
        /// </summary>
        public void OneEnd()
        {
            SetContoursToFace();
            AsynToProperty();
        }

        /// <summary>
        /// Same two-call size query as tracking: a null buffer returns the length, and the second
        /// call fills the buffer. A result of zero bytes leaves every face untouched.
        /// </summary>
        public void SetContoursToFace()
        {
            int ContoursDataLen = 0;
            GraphCalculate_MaskTools_MaskFaceOverlay_GetContours(_handle, ref ContoursDataLen, null);
            if (ContoursDataLen <= 0)
            {
                return;
            }
            byte[] ContoursData = new byte[ContoursDataLen];
            GraphCalculate_MaskTools_MaskFaceOverlay_GetContours(_handle, ref ContoursDataLen, ContoursData);

            if (_faceInfo == null)
            {
                _faceInfo = new MontionFaceInfo();
                // A new entry is timed relative to the clip's RecIn and aligned to the frame
                // length.
                MTime tmpTime = new MTime(_MaskEditorModel.Position - _MaskEditorModel.RecIn).Align(_MaskEditorModel.FrameLength);
                _faceInfo.Time = tmpTime;
            }
            _faceInfo.ContoursPoints = GraphFaceHelper.ConvertArrayToContours(ContoursData);
            bool needAdd = false;
            // Searches from the end for an entry within 0.001 of this face's time. Empty contours
            // delete that entry, and non-empty ones replace its contours. In both cases no new
            // entry is added.
            for (int i = _faces.Count - 1; i >= 0; i--)
            {
                if (Math.Abs((double)(_faces[i].Time - _faceInfo.Time)) < 0.001)
                {

                    if (_faceInfo.ContoursPoints.Count() == 0)
                    {
                        _faces.Remove(_faces[i]);
                    }
                    else
                    {
                        _faces[i].ContoursPoints = _faceInfo.ContoursPoints;
                    }
                    needAdd = true;
                    break;
                }
            }
            // No entry at this time, so the face is appended and the list is sorted by ascending
            // Time. This keeps the order that GetCurrentFaceInfo lookups use.
            if (!needAdd)
            {
                _faces.Add(_faceInfo);
                _faces.Sort((MontionFaceInfo a, MontionFaceInfo b) => {
                    return a.Time > b.Time ? 1 : (a.Time < b.Time ? -1 : 0);
                });
            }
        }
        /// <summary>
        /// Reads the image layer offsets from the selected clip's effect with the fixed GUID.
        /// Percent values become fractions, and Y is negated, so a PositionY of 30 is stored as
        /// -0.3.
        /// </summary>
        private void GetParamFromImagePropertyIOP()
        {
            MaskEditorModel modrl = MaskCanvas.PreviewView.MaskModel;
            uint trackIndex, clipIndex;
            modrl.GetSelectedTrackIndexAndClipIndex(out trackIndex, out clipIndex);
            _image_property_iop = SequenceHelper.GetEffectProperty(modrl.Sequence, trackIndex, clipIndex, new Guid("1AA2AED0-17F4-460C-B1B8-E71DC489EC7D"));

            _image_positionX = GetValue<double>(OperatorIDs.PropertyID_PositionX, 0.0, _image_property_iop) / 100;
            _image_positionY = -GetValue<double>(OperatorIDs.PropertyID_PositionY, 0.0, _image_property_iop) / 100;
            _image_positionZ = GetValue<double>(OperatorIDs.PropertyID_PositionZ, 0.0, _image_property_iop) / 100;
        }
    }
}
