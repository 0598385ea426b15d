/*
 * Implements a freehand brush mask with two modes: a plain brush, and a smart brush backed by a
 * native selection instance. The plain brush keeps strokes, per-stroke radii and invert flags as
 * percent coordinates inside a movable, resizable, rotatable box. The smart brush keeps its region
 * as boundary contours. AsynToProperty serializes the strokes, eraser strokes and box values into
 * keyframes, and GetParameterFromIOP reads them back. Pointer samples go through a static queue
 * drained by one worker thread that marshals onto the UI dispatcher. Rendering hands binary blobs
 * to native GraphCalculate routines and wraps the returned pixels in a bitmap.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Runtime.InteropServices;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Threading;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using Application = System.Windows.Application;
using System.Windows.Threading;
using PublicInterface = Braveren.AppFramework.PublicInterface;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Each shape holds two copies of its strokes. Canvas-space points are used for drawing,
    /// dragging and hit testing. Percent-space copies are used for storage. Most edits change the
    /// canvas copies, and the percent copies are re-derived through GetPathPoint before saving.
    /// </summary>
    internal class MaskGraphBrush : MaskGraphBase
    {
        #region define and interface
        /// <summary>
        /// Position is the box center's offset from the canvas center as a fraction of the preview
        /// size, as computed by CalcPosAndSize. The document stores it times 100, with Y
        /// sign-flipped.
        /// </summary>
        private double _positionX = 0;
        private double _positionY = 0;
        /// <summary>
        /// Rotation in degrees, stored negated in the document. GetRectPointAfterRotate turns it
        /// into radians and rotates the corners by its negative.
        /// </summary>
        private double _rotate = 0;
        /// <summary>
        /// Feather amount. It is passed to the native routines truncated to an int.
        /// </summary>
        private double _feather = 0;
        /// <summary>
        /// Cached preview size in pixels. It is refreshed by the constructor, UpdateGraph and
        /// GetFeatherImage, and it sizes _brushSample and _unionSample.
        /// </summary>
        private int _previewWidth;//处理时的view的width
        private int _previewHeight;
        /// <summary>
        /// When true, GetFeatherImage requests a filled smart mask even if the caller asked for the
        /// outline form.
        /// </summary>
        private bool _isImageFilled = false; // 漂白蒙版，从smart roto_master-avid改过来

        /// <summary>
        /// Floor for the minimum box side in MoveHandleTo. The ratio below applies to the preview
        /// dimension, and the larger of the two wins.
        /// </summary>
        private const double _minRectangleSize = 2.0;    //视频图像上可见的最小区域
        private const double _minRectangleSizeRatio = 0.01;// 单方向上百分比小于该比例时认为最小

        /// <summary>
        /// Box size as a fraction of the preview size, so 1 spans the whole preview. Stored times
        /// 100 in the document, and used with the percent radii to get pixel radii.
        /// </summary>
        private double _sizeX = 1;
        private double _sizeY = 1;
        /// <summary>
        /// Chooses between the native smart selection path and the plain stroke path in many
        /// methods. GetParameterFromIOP reloads it from the document.
        /// </summary>
        private bool _isSmartBrush = true;
        /// <summary>
        /// Global invert switch, sent inside each plain brush blob and also saved as its own
        /// parameter.
        /// </summary>
        private int _isInvertEnable = 1;
        /// <summary>
        /// Group position as a fraction of the preview size, read at construction and saved with
        /// Hold interpolation. GetEraserData subtracts the current group position from it.
        /// </summary>
        private double _groupX;
        private double _groupY;

        /// <summary>
        /// Per-stroke brush radii in canvas pixels, one X/Y pair per entry of _actualPointList. The
        /// percent lists below are the size-independent form saved in the document.
        /// CalcRadiusActualList and CalcRadiusPercentList convert between the two using _sizeX and
        /// _sizeY.
        /// </summary>
        private List<double> _brushAxisXList = new List<double>();
        private List<double> _brushAxisYList = new List<double>();
        private List<double> _brushAxisXPercentList = new List<double>();
        private List<double> _brushAxisYPercentList = new List<double>();
        /// <summary>
        /// Same pairing for eraser strokes, indexed like _actualEraserPointList and
        /// _pathEraserPointList.
        /// </summary>
        private List<double> _eraserAxisXList = new List<double>();
        private List<double> _eraserAxisYList = new List<double>();
        private List<double> _eraserAxisXPercentList = new List<double>();
        private List<double> _eraserAxisYPercentList = new List<double>();

        /// <summary>
        /// Corners in canvas space in the order TL, TR, BR, BL, kept unrotated. Corners 0 and 2
        /// give the center used for rotation, position and resizing.
        /// </summary>
        private List<Point> _rectPointList = new List<Point>();     // 包围盒四个点坐标
        private List<List<Point>> _actualPointList = new List<List<Point>>();       // 笔刷或橡皮轨迹点
        private List<List<Point>> _pathPointList = new List<List<Point>>();         // 图像坐标系下的实际点（因为图像坐标系 和 preview content 的坐标系 之间仅仅是平移关系，所以用的时候没区别）
        private List<List<Point>> _actualEraserPointList = new List<List<Point>>();       // 笔刷或橡皮轨迹点
        private List<List<Point>> _pathEraserPointList = new List<List<Point>>();         // 图像坐标系下的实际点（因为图像坐标系 和 preview content 的坐标系 之间仅仅是平移关系，所以用的时候没区别）
        /// <summary>
        /// Parallel to _pathPointList: one 0/1 flag per brush stroke. It is appended as 0 when a
        /// stroke starts and toggled by InvertBrushMask.
        /// </summary>
        private List<int> _isBrushMaskInvert = new List<int>();     // 笔刷位图，分笔刷分别取反参数（4.2）
        /// <summary>
        /// Group position at the start of each eraser stroke, appended by AddEraserPoint. Each pair
        /// is serialized ahead of that stroke's radii.
        /// </summary>
        private List<double> _eraserGroupXList = new List<double>();
        private List<double> _eraserGroupYList = new List<double>(); // 每笔橡皮起始时的指挥点

        /// <summary>
        /// Together these describe the 4-byte BGRA layout the smart mask is read into and then
        /// wrapped as a bitmap.
        /// </summary>
        private int _channel = 4;
        private PixelFormat _pixelFormat = PixelFormats.Bgra32;

        /// <summary>
        /// _brushSample receives the smart mask and _unionSample the plain brush image; both are
        /// resized to the preview before each render. _buffer holds the one-channel output of
        /// GenerateMask and GetEraserImageData, so an array returned by one of them may be
        /// overwritten by the next call.
        /// </summary>
        private BufferSample _brushSample = new BufferSample();
        private BufferSample _unionSample = new BufferSample();   //非填充状态
        private BufferSample _buffer = new BufferSample();
        private BufferSample _pixels = new BufferSample();
        private BufferSample _featherData = new BufferSample();

        /// <summary>
        /// Smart-brush boundary contours in canvas space. _pathBoundaryPointList holds the percent
        /// form that AsynToProperty saves and DrawEndSmartBrush restores from.
        /// </summary>
        private List<List<Point>> _actualBoundaryPointList = new List<List<Point>>();   //魔棒轨迹点
        private List<List<Point>> _pathBoundaryPointList = new List<List<Point>>();     //保存魔棒轨迹点

        /// <summary>
        /// Native smart selection instance, where 0 means none. CreateMaskHandle creates it lazily,
        /// and DestoryBrushHandle releases it and resets it to 0.
        /// </summary>
        private long _brushHandle = 0;

        /// <summary>
        /// Pixel size of the last work image copied into _workImgArray. A size change makes
        /// StrideWorkImageArray reallocate.
        /// </summary>
        private int _curImageSourceWidth = 0;
        private int _curImageSourceHeight = 0;

        /// <summary>
        /// Set when parameters are reloaded from the document. The next smart-mode DrawBrush clears
        /// it and rebuilds the native selection from the loaded contours.
        /// </summary>
        private bool _isDocumentCallBack = false;

        private byte[] _workImgArray = null;
        /// <summary>
        /// Bitmap examined by IsErasedWholeImage; nothing in this class assigns it.
        /// </summary>
        public BitmapSource BrushImg = null;

        /// <summary>
        /// Segmentation tracking flags, read from and written back to the document as ints.
        /// DrawEndSmartBrush sets the enable flag to 1.
        /// </summary>
        private int _IsSegmentationTrackEnable = 0;
        private int _IsSegmentationFinished = 0;

        /// <summary>
        /// Used in two ways here. It renders brush or eraser blobs into a BGRA buffer
        /// (GetFeatherImage, GetEraserImageData). When given a 16-byte output array, it also yields
        /// the normalized bounding box read by RefreshRectFrame.
        /// </summary>
        [DllImport("GraphCalculate.dll")]
        public static extern bool GraphCalculate_MaskTools_SurroundFeather(int nRows, int nCols, int graphMode, byte[] pData, byte[] pFeatherData, bool isFilled, int nImageRows, int nImageCols, byte[] pInImageData, byte[] pOutData);
        [DllImport("GraphCalculate.dll")]
        public static extern bool GraphCalculate_MaskTools_UnionPreview(int nRows, int nCols, int unionType, byte[] prevRegion, byte[] currRegion, byte[] unionRegion);
        /// <summary>
        /// GetFeatherImage passes the same buffer as input and output, replacing the rendered brush
        /// with its boundary.
        /// </summary>
        [DllImport("GraphCalculate.dll", EntryPoint = "GraphCalculate_MaskTools_Getboundary")]
        public static extern bool GraphCalculate_MaskTools_Getboundary(
            int nRows, int nCols, byte[] inIMG, byte[] outIMG, byte[] highLightIMG = null);

        /// <summary>
        /// Creates the selection instance. The canvas arguments are content height and width, and
        /// the optional reference image comes with its own rows and columns.
        /// </summary>
        [DllImport("GraphCalculate.dll", EntryPoint = "GraphCalculate_SmartSelection_Create")]
        public static extern long GraphCalculate_SmartSelection_Create(double nCanvasHeight, double nCanvasWidth,
        int nType, int nTolerance, int nBrushRadius, bool bSmartEdge, byte[] oriIMG = null,
            int nRows = 0, int nCols = 0, bool bAntiAlias = true, int nAntiAliasType = 1);
        [DllImport("GraphCalculate.dll", EntryPoint = "GraphCalculate_SmartSelection_AddPoint")]
        public static extern bool GraphCalculate_SmartSelection_AddPoint(long instacne, double x, double y, double deltaX,
            double deltaY, int mouseState, bool bSmartEdge, int nTolerance = -1, int nBrushRadius = -1, int nPaintType = -1);

        [DllImport("GraphCalculate.dll", EntryPoint = "GraphCalculate_SmartSelection_AddRelativePoint")]
        public static extern bool GraphCalculate_SmartSelection_AddRelativePoint(long instacne, double x, double y,
            int mouseState, bool bSmartEdge, int nTolerance = -1, int nBrushRadius = -1, int nPaintType = -1);

        [DllImport("GraphCalculate.dll", EntryPoint = "GraphCalculate_SmartSelection_GetMask")]
        public static extern bool GraphCalculate_SmartSelection_GetMask(long instance, byte[] pMask, int nRows, int nCols, int nChs, bool isFilled = true, int[] pBoundary = null);
        [DllImport("GraphCalculate.dll", EntryPoint = "GraphCalculate_SmartSelection_Invert")]
        public static extern void GraphCalculate_SmartSelection_Invert(long instance);
        [DllImport("GraphCalculate.dll", EntryPoint = "GraphCalculate_SmartSelection_Destroy")]
        public static extern void GraphCalculate_SmartSelection_Destroy(long instance);

        /// <summary>
        /// Rasterizes packed contours into a one-channel mask with a pixel offset. DrawBrush uses
        /// it to rebuild the selection from saved contours.
        /// </summary>
        [DllImport("GraphCalculate.dll", EntryPoint = "GraphCalculate_GetMaskByContours")]
        public static extern void GraphCalculate_GetMaskByContours(byte[] pMask, int nRows, int nCols, byte[] pContours, double deltaX = 0, double deltaY = 0);
        [DllImport("GraphCalculate.dll", EntryPoint = "GraphCalculate_SmartSelection_ResetMask")]
        public static extern void GraphCalculate_SmartSelection_ResetMask(long instance, byte[] pMask, int nRows, int nCols);

        [DllImport("GraphCalculate.dll", EntryPoint = "GraphCalculate_SmartSelection_SetWorkImage")]
        public static extern void GraphCalculate_SmartSelection_SetWorkImage(long instance, byte[] pImage, int nRows, int nCols, int nType, int nCanvasHeight, int nCanvasWidth);
        /// <summary>
        /// CalBoundaryList calls this twice. The first call passes a null buffer to learn the byte
        /// size in outSize[0]; the second passes a buffer of that size.
        /// </summary>
        [DllImport("GraphCalculate.dll", EntryPoint = "GraphCalculate_SmartSelection_GetContours")]
        public static extern bool GraphCalculate_SmartSelection_GetContours(long instance, byte[] pContours, int[] outSize, double deltaX = 0, double deltaY = 0, bool isFaceInfoContours = false);
        /// <summary>
        /// InsertMask adds a region (AddMaskShape) and RemoveMask subtracts one (DrawEraser). Both
        /// take the height as rows first.
        /// </summary>
        [DllImport("GraphCalculate.dll", EntryPoint = "GraphCalculate_SmartSelection_InsertMask")]
        public static extern bool GraphCalculate_SmartSelection_InsertMask(long instance, byte[] srcMask, int nRows, int nCols);
        [DllImport("GraphCalculate.dll", EntryPoint = "GraphCalculate_SmartSelection_RemoveMask")]
        public static extern bool GraphCalculate_SmartSelection_RemoveMask(long instance, byte[] srcMask, int nRows, int nCols);

        [DllImport("GraphCalculate.dll", EntryPoint = "GraphCalculate_MaskTools_GenerateMaskByActualPoint")]
        public static extern bool GraphCalculate_MaskTools_GenerateMaskByActualPoint(int nRows, int nCols, byte[] pData, byte[] pMaskData, bool bFill);
        [DllImport("GraphCalculate.dll", EntryPoint = "GraphCalculate_MaskTools_GetAlphaChannels")]
        public static extern bool GraphCalculate_MaskTools_GetAlphaChannels(int nRows, int nCols, byte[] pInData, byte[] pOutData);

        /// <summary>
        /// These getters hand out the live lists, not copies, so changes made by a caller act
        /// directly on this shape.
        /// </summary>
        public List<double> BrushAxisXList
        {
            get
            {
                return _brushAxisXList;
            }
        }
        public List<double> BrushAxisYList
        {
            get
            {
                return _brushAxisYList;
            }
        }
        public List<double> EraserAxisXList
        {
            get
            {
                return _eraserAxisXList;
            }
        }
        public List<double> EraserAxisYList
        {
            get
            {
                return _eraserAxisYList;
            }
        }
        public List<List<Point>> BoundaryPointList
        {
            get
            {
                return _actualBoundaryPointList;
            }
        }

        public bool IsSmartBrush
        {
            get
            {
                return _isSmartBrush;
            }
        }
        public long BrushHandle
        {
            get
            {
                return _brushHandle;
            }
        }
        // 控制笔刷蒙版轮廓（漂白蒙版），从smart roto_master-avid改过来
        public bool IsImageFilled
        {
            get { return _isImageFilled; }
            set
            {
                if (_isImageFilled != value)
                {
                    _isImageFilled = value;
                }

            }
        }

        #endregion

        #region function of main class
        /// <summary>
        /// Reads only the mode flag, so the constructor can pick the mode before the first
        /// AsynToProperty chooses which path blob to write.
        /// </summary>
        public void InitIsSmartBrushFromDoc()
        {
            _isSmartBrush = GetValue(OperatorIDs.MaskGraphCommonID_IsSmartBrush, false);
        }

        /// <summary>
        /// Order matters here. Buffers are sized from the current preview, and the operator
        /// property and time range are stored before AsynToProperty writes the initial keyframes at
        /// _position. The mode flag is read first so that the matching path parameter is written.
        /// </summary>
        public MaskGraphBrush(DrawingCanvasBase parent, IOperatorProperty iop, MTime position, MTime duration):base(parent)
        {
            Size previewSize = GetPreviewContentSize();
            _previewWidth = (int)previewSize.Width;
            _previewHeight = (int)previewSize.Height;
            _brushSample.ResizeBuf(_previewWidth, _previewHeight);
            _unionSample.ResizeBuf(_previewWidth, _previewHeight);

            _iop = iop;
            _iop.Duration = duration;
            _position = position;
            _effectDuration = duration;

            // Seeds position with the negated group position. For example, a group at 0.1 gives
            // _positionX = -0.1, which is saved as -10.
            GetSelectedGroupPosXY(ref _groupX, ref _groupY);
            _positionX = -_groupX;
            _positionY = -_groupY;

            InitIsSmartBrushFromDoc();

            AsynToProperty();
        }

        public override void Draw(DrawingContext drawingContext)
        {
            DrawBrush(drawingContext);
        }

        /// <summary>
        /// Draws the five handle dots, the dashed outline of the rotated box, and a line from the
        /// top-edge midpoint to the rotate handle. DrawBrush calls it only for a completed,
        /// selected plain brush.
        /// </summary>
        private void DrawTracker(DrawingContext drawingContext)
        {
            List<System.Windows.Point> a = GetRectPointAfterRotate();
            for (int i = 1; i <= HandleCount; ++i)
            {
                DrawTracker(drawingContext, GetHandle(i), _internalBrush);
            }

            Pen pen = new Pen(_internalBrush, 1);
            pen.DashStyle = DashStyles.Dash;
            // The figure starts at corner 0 and is closed, so the four rotated corners form one
            // dashed quadrilateral.
            StreamGeometry geom = new StreamGeometry();
            using (StreamGeometryContext ctx = geom.Open())
            {
                ctx.BeginFigure(a[0], true, true);
                PointCollection points = new PointCollection();
                for (int i = 1; i < a.Count; ++i)
                {
                    points.Add(a[i]);
                }
                ctx.PolyLineTo(points, true, true);
            }
            drawingContext.DrawGeometry(null, pen, geom);

            Point rotateMidPoint = new Point((a[0].X + a[1].X) / 2, (a[0].Y + a[1].Y) / 2);
            drawingContext.DrawLine(new Pen(_internalBrush, 1),
                                            rotateMidPoint,
                                            GetHandle(5));
        }

        /// <summary>
        /// Skips drawing while hidden or scrubbing. After a document reload in smart mode, it
        /// rebuilds the native selection from the saved contours. It then draws the outline image
        /// over the preview area.
        /// </summary>
        private void DrawBrush(DrawingContext drawingContext)
        {
            if (MaskCanvas == null || (!IsDisplayEffect) || MaskCanvas.PreviewView.MaskModel.IsScrubbing)
            {
                return;
            }

            Size previewSize = GetPreviewContentSize();
            int width = (int)previewSize.Width;
            int height = (int)previewSize.Height;

            double actualOffsetX = 0;
            double actualOffsetY = 0;
            // The image is inset by progressBarWidth pixels on the left, so a preview only 1 pixel
            // wide draws nothing.
            int progressBarWidth = 1;
            GetCoordinateOffset(ref actualOffsetX, ref actualOffsetY);       

            if (_isSmartBrush && _isDocumentCallBack)
            {
                double posX = 0;
                double posY = 0;
                GetSelectedGroupPosXY(ref posX, ref posY);

                Size contentSize = GetContentSize();
                int contentWidth = (int)contentSize.Width;
                int contentHeight = (int)contentSize.Height;

                // Cleared before the rebuild, so the rebuild runs once per reload rather than on
                // every frame.
                _isDocumentCallBack = false;

                int gzipSize = -1;
                List<List<Point>> promaryPointList;
                // Saved contours are in canvas space. They are moved to content pixels and packed
                // with the content size in the header, because the native rasterizer works at
                // content resolution.
                CanvasArrayToContentArr(_actualBoundaryPointList, out promaryPointList);
                byte[] contourArr = PathToArray(promaryPointList, true);

                // Unpack returns null for a blob that is not packed, and then the raw bytes are
                // used. The ArrayToPath readers use the same fallback.
                byte[] contourReallArr = MaskBinaryParsing.Unpack(contourArr, ref gzipSize);
                if (contourReallArr == null)
                {
                    contourReallArr = contourArr;
                }
                BufferSample contourSample = new BufferSample(contentWidth, contentHeight, 1);
                // Rows and columns are height and width. The offset turns the group position from
                // a fraction into content pixels; for example, posX 0.1 on a 1920-wide content
                // shifts by -192.
                GraphCalculate_GetMaskByContours(contourSample.Buf, contourSample.Height, contourSample.Width, contourReallArr,
                                                        -posX * contourSample.Width, -posY * contourSample.Height);
                // The handle is created lazily, so a reloaded smart brush can be redrawn without a
                // prior stroke.
                if (_brushHandle == 0)
                {
                    CreateMaskHandle(true);
                }
                GraphCalculate_SmartSelection_ResetMask(_brushHandle, contourSample.Buf, contourSample.Height, contourSample.Width);
            }
            // false requests the outline form of the mask for on-canvas display.
            var drawBrushImage = GetFeatherImage(false);

            if (width - progressBarWidth > 0 && height > 0)
            {
                drawingContext.DrawImage(
                drawBrushImage,
                new Rect(actualOffsetX + progressBarWidth, actualOffsetY, width - progressBarWidth, height));
            }

            // Handles are shown only for a completed, selected plain brush; the smart brush draws
            // no box tracker.
            if (!_isSmartBrush && IsCompleteGraph && IsSelected)
            {
                DrawTracker(drawingContext);
            }
        }

        /// <summary>
        /// Handle 0 is a body drag: the point is passed to Move as a delta. Handles 1–4 resize the
        /// box from the dragged corner against its opposite corner, and handle 5 only changes
        /// rotation. Afterwards position, size and pixel radii are recomputed and everything is
        /// saved. It always returns null.
        /// </summary>
        public override GraphBase MoveHandleTo(Point point, ref int handleNumber)
        {
            if (handleNumber == 0)
            {
                Move(point.X, point.Y);
                return null;
            }
            else
            {
                double rotateRad = _rotate / 180 * Math.PI; //rotate是角度制，这里要改为弧度
                GraphHandleNumber handle = (GraphHandleNumber)handleNumber;
                Size previewSize = GetPreviewContentSize();
                // The center comes from the unrotated corners 0 and 2; it is also the pivot used
                // by GetRectPointAfterRotate.
                Point center = new Point((_rectPointList[0].X + _rectPointList[2].X) / 2, (_rectPointList[0].Y + _rectPointList[2].Y) / 2);

                List<Point> rect = GetRectPointAfterRotate();

                Point tl = rect[0];
                Point tr = rect[1];
                Point br = rect[2];
                Point bl = rect[3];

                // The minimum side is 1% of the preview dimension but at least 2 pixels, widened
                // by the largest brush diameter. For example, a 1920-wide preview with max radius
                // 10 gives 19.2 + 20 = 39.2, and a 100-wide one gives 2 + 20 = 22.
                double minWidth = _minRectangleSizeRatio * previewSize.Width < _minRectangleSize ? _minRectangleSize : _minRectangleSizeRatio * previewSize.Width;
                double minHeight = _minRectangleSizeRatio * previewSize.Height < _minRectangleSize ? _minRectangleSize : _minRectangleSizeRatio * previewSize.Height;
                minWidth += GetMaxBrushRadius() * 2;
                minHeight += GetMaxBrushRadius() * 2;

                bool needCalcSize = true;

                switch (handle)
                {
                    // Each corner case runs the same steps in order. It clamps the dragged point
                    // against the fixed opposite corner, rebuilds the other corners for the
                    // rotated frame, and applies the aspect ratio. It then rescales the strokes
                    // into the new box.
                    case GraphHandleNumber.Graph_TopLeft:
                        tl = point;
                        MaskGraphicsHelper.GetLimitPoint(ref tl, br, center, rotateRad, minWidth, minHeight, handle);
                        MaskGraphicsHelper.GetResizeRectFrame(handle, rotateRad, ref tl, ref tr, ref br, ref bl);
                        MaskGraphicsHelper.GetAspectPoint(handle, AspectRatio, rotateRad, ref tl, ref tr, ref br, ref bl);
                        ResizeBrush(handle, tl, tr, br, bl);
                        break;
                    case GraphHandleNumber.Graph_TopRight:
                        tr = point;
                        MaskGraphicsHelper.GetLimitPoint(ref tr, bl, center, rotateRad, minWidth, minHeight, handle);
                        MaskGraphicsHelper.GetResizeRectFrame(handle, rotateRad, ref tl, ref tr, ref br, ref bl);
                        MaskGraphicsHelper.GetAspectPoint(handle, AspectRatio, rotateRad, ref tl, ref tr, ref br, ref bl);
                        ResizeBrush(handle, tl, tr, br, bl);
                        break;
                    case GraphHandleNumber.Graph_BottomRight:
                        br = point;
                        MaskGraphicsHelper.GetLimitPoint(ref br, tl, center, rotateRad, minWidth, minHeight, handle);
                        MaskGraphicsHelper.GetResizeRectFrame(handle, rotateRad, ref tl, ref tr, ref br, ref bl);
                        MaskGraphicsHelper.GetAspectPoint(handle, AspectRatio, rotateRad, ref tl, ref tr, ref br, ref bl);
                        ResizeBrush(handle, tl, tr, br, bl);
                        break;
                    case GraphHandleNumber.Graph_BottomLeft:
                        bl = point;
                        MaskGraphicsHelper.GetLimitPoint(ref bl, tr, center, rotateRad, minWidth, minHeight, handle);
                        MaskGraphicsHelper.GetResizeRectFrame(handle, rotateRad, ref tl, ref tr, ref br, ref bl);
                        MaskGraphicsHelper.GetAspectPoint(handle, AspectRatio, rotateRad, ref tl, ref tr, ref br, ref bl);
                        ResizeBrush(handle, tl, tr, br, bl);
                        break;
                    // Rotation leaves the corners alone, so only position is recomputed
                    // afterwards, not size.
                    case GraphHandleNumber.Graph_Rotate:
                        _rotate = GraphicsHelper.GetGraphRotate(point, center, _rotate);
                        needCalcSize = false;
                        break;
                    default:
                        break;
                }

                CalcPosAndSize(needCalcSize);
                // Pixel radii are re-derived from the stored percents and the new size, so
                // enlarging the box also enlarges the brush footprints.
                CalcRadiusActualList(ref _brushAxisXList, ref _brushAxisYList, _brushAxisXPercentList,
                    _brushAxisYPercentList, _sizeX, _sizeY);
                CalcRadiusActualList(ref _eraserAxisXList, ref _eraserAxisYList, _eraserAxisXPercentList,
                    _eraserAxisYPercentList, _sizeX, _sizeY);
            }
            AsynToProperty();
            RefreshDrawing();
            return null;
        }

        /// <summary>
        /// Handles are tested before the body, so a click on a corner dot resizes rather than
        /// moves. The body test uses the rotated box.
        /// </summary>
        public override BraverenDrawHitResultStruct MakeHitTest(Point point)
        {
            var result = new BraverenDrawHitResultStruct();
            for (int handle = 1; handle <= HandleCount; ++handle)
            {
                Rect rect = GetHandleRectangle(handle);
                if (rect.Contains(point))
                {
                    result.Result = HitResult.HANDLE;
                    result.HitHandleNumber = handle;
                    return result;
                }
            }

            if (Contains(point))
            {
                result.Result = HitResult.BODY;
                return result;
            }

            return new BraverenDrawHitResultStruct() { Result = HitResult.NONE };
        }

        /// <summary>
        /// Hit test against the rotated quadrilateral, not the stroke pixels, so clicks in empty
        /// parts of the box still select the shape.
        /// </summary>
        public override bool Contains(Point point)
        {
            var rect = GetRectPointAfterRotate();
            return GraphicsHelper.Containsfunc(rect, point);
        }

        private void DrawTracker(DrawingContext drawingContext, Point center, SolidColorBrush handleBrush)
        {
            var ellipseCenter = new Point(center.X, center.Y);
            drawingContext.DrawEllipse(handleBrush, null, ellipseCenter, 3, 3);
        }

        /// <summary>
        /// Resize cursors follow the box rotation. Opposite corners share 45 or 135 degrees, and
        /// the current rotation is subtracted; for example, _rotate 30 gives 15 degrees at the
        /// top-left. The rotate handle uses a resource cursor, and numbers above 5 fall back to the
        /// arrow.
        /// </summary>
        public override Cursor GetHandleCursor(int handleNumber)
        {
            GraphHandleNumber handle = (GraphHandleNumber)handleNumber;
            
            double toAdd = 0;
            switch (handle)
            {
                case GraphHandleNumber.Graph_TopLeft:
                    toAdd = 45;
                    break;
                case GraphHandleNumber.Graph_TopRight:
                    toAdd = 135;
                    break;
                case GraphHandleNumber.Graph_BottomRight:
                    toAdd = 45;
                    break;
                case GraphHandleNumber.Graph_BottomLeft:
                    toAdd = 135;
                    break;
                case GraphHandleNumber.Graph_Rotate:
                    return (Application.Current.FindResource("TitlePlayerRotateCursor") as CursorHelper).Cursor;
                default:
                    break;
            }
            if (handleNumber > 5)
            {
                return Cursors.Arrow;
            }
            return SequenceHelper.GetResizeCursor(0 - _rotate + toAdd);

        }

        /// <summary>
        /// Returns rotated corner positions for handles 1–4. If no corners exist yet,
        /// GetRectPointAfterRotate returns null and the origin is returned.
        /// </summary>
        public override Point GetHandle(int handleNumber)
        {
            List<Point> rect = GetRectPointAfterRotate();
            if(rect == null)
            {
                return new Point(0,0);
            }
            Point tl = rect[0];
            Point tr = rect[1];
            Point br = rect[2];
            Point bl = rect[3];
            GraphHandleNumber handle = (GraphHandleNumber)handleNumber;
            switch (handle)
            {
                case GraphHandleNumber.Graph_TopLeft:
                    return tl;
                case GraphHandleNumber.Graph_TopRight:
                    return tr;
                case GraphHandleNumber.Graph_BottomRight:
                    return br;
                case GraphHandleNumber.Graph_BottomLeft:
                    return bl;
                // The rotate handle sits 10 pixels beyond the top-edge midpoint, pointing away
                // from the center, so it turns with the box. For example, an unrotated box with
                // its top at y=100 and center at y=200 places it at y=90.
                case GraphHandleNumber.Graph_Rotate:
                    Point mt = new Point((tl.X + tr.X) / 2, (tl.Y + tr.Y) / 2);
                    Point mc = new Point((tl.X + br.X) / 2, (tl.Y + br.Y) / 2);
                    Vector v = mt - mc;
                    v.Normalize();
                    v.X = v.X * 10;
                    v.Y = v.Y * 10;
                    return mt + v;
                default:
                    return new Point(0, 0);
            }
        }

        /// <summary>
        /// Four corners plus the rotate handle, numbered 1 to 5.
        /// </summary>
        public override int HandleCount
        {
            get
            {
                return 5;
            }
        }

        /// <summary>
        /// Translates all canvas brush, eraser and corner points by the delta, then recomputes
        /// position only, since size is unchanged. Points and box center move together, so the
        /// brush percent coordinates regenerated during AsynToProperty stay the same.
        /// </summary>
        public override void Move(double deltaX, double deltaY)
        {
            for (int i = 0; i < _actualPointList.Count; i++)
            {
                for (int j = 0; j < _actualPointList[i].Count; j++)
                {
                    _actualPointList[i][j] = new Point(_actualPointList[i][j].X + deltaX, _actualPointList[i][j].Y + deltaY);
                }
            }
            for (int i = 0; i < _actualEraserPointList.Count; i++)
            {
                for (int j = 0; j < _actualEraserPointList[i].Count; j++)
                {
                    _actualEraserPointList[i][j] = new Point(_actualEraserPointList[i][j].X + deltaX, _actualEraserPointList[i][j].Y + deltaY);
                }
            }
            for (int i = 0; i < _rectPointList.Count; i++)
            {
                _rectPointList[i] = new Point(_rectPointList[i].X + deltaX, _rectPointList[i].Y + deltaY);
            }
            CalcPosAndSize(false);
            AsynToProperty();
            RefreshDrawing();
        }

        /// <summary>
        /// 1. 先获取数据 
        /// 2. 再根据数据中的tl br bl tr 生成rectpointlist 
        /// 3. 再根据rectpointlist计算pathpoint
        /// 绕过实际点（图像坐标系中的点），直接使用了预览窗口中的点
        /// 3 a. 笔刷路径
        /// 3 b. 橡皮路径
        /// </summary>
        protected override void GetParameterFromIOP()
        {
            // Marks a reload so that the next DrawBrush rebuilds the smart selection from the
            // contours loaded here.
            _isDocumentCallBack = true;
            // Document values are percentages and are divided by 100. Y position and rotation are
            // negated, mirroring AsynToProperty; for example, a stored PositionY of 25 becomes
            // _positionY = -0.25.
            _positionX = GetValue(EffectGuidParameterIDs.MaskParameterID_PositionXID, 0d) / 100;
            _positionY = -GetValue(EffectGuidParameterIDs.MaskParameterID_PositionYID, 0d) / 100;
            _sizeX = GetValue(EffectGuidParameterIDs.MaskParameterID_SizeXID, 100d) / 100;
            _sizeY = GetValue(EffectGuidParameterIDs.MaskParameterID_SizeYID, 100d) / 100;
            _rotate = -GetValue(EffectGuidParameterIDs.MaskParameterID_RotateID, 0d);
            _feather = GetValue(EffectGuidParameterIDs.MaskParameterID_FeatherID, 0);
            IsCompleteGraph = Convert.ToBoolean(GetValue(EffectGuidParameterIDs.MaskParameterID_CompleteID, 0));
            IsDisplayEffect = GetValue(OperatorIDs.MaskGraphCommonID_IsDisplayEffect, true);
            _isSmartBrush = GetValue(OperatorIDs.MaskGraphCommonID_IsSmartBrush, false);
            _groupX = GetValue(OperatorIDs.MaskGraphCommonID_DropperGroupX, 0d) / 100;
            _groupY = GetValue(OperatorIDs.MaskGraphCommonID_DropperGroupY, 0d) / 100;
            _IsSegmentationTrackEnable = GetValue(EffectGuidParameterIDs.MaskParameterID_IsSegmentationTrackEnableID, 0);
            _IsSegmentationFinished = GetValue(EffectGuidParameterIDs.MaskParameterID_IsTrackFinishedID, 0);

            // One path parameter holds either boundary contours (smart mode) or strokes with radii
            // and invert flags (plain mode). The mode flag read just above decides which parser
            // runs.
            byte[] data = GetValue(EffectGuidParameterIDs.MaskParameterID_PathID, (byte[])null);

            if (_isSmartBrush)
            {
                // Smart mode decodes the percent contours and maps them to canvas points for
                // display and a later ResetMask.
                ArrayToPath(data, ref _pathBoundaryPointList);
                GetActualPoint(ref _actualBoundaryPointList, _pathBoundaryPointList);
            }
            else
            {
                // GetActualPoint must run after position and size are loaded, because it maps
                // percents to canvas points through them.
                ArrayToPath(data, ref _pathPointList, ref _brushAxisXPercentList, ref _brushAxisYPercentList, ref _isBrushMaskInvert);
                CalcRadiusActualList(ref _brushAxisXList, ref _brushAxisYList, _brushAxisXPercentList,
                    _brushAxisYPercentList, _sizeX, _sizeY);
                GetActualPoint(ref _actualPointList, _pathPointList);
            }

            // Eraser strokes live in their own parameter and are decoded in both modes.
            byte[] eraserData = GetValue(OperatorIDs.MaskGraphCommonID_EraserPath, (byte[])null);
            EraserArrayToPath(eraserData, ref _pathEraserPointList, ref _eraserAxisXPercentList, ref _eraserAxisYPercentList,
                ref _eraserGroupXList, ref _eraserGroupYList);

            CalcRadiusActualList(ref _eraserAxisXList, ref _eraserAxisYList, _eraserAxisXPercentList,
                _eraserAxisYPercentList, _sizeX, _sizeY);
            GetActualPoint(ref _actualEraserPointList, _pathEraserPointList);

            // Only completed shapes get a bounding box; a shape still being drawn has none.
            if (IsCompleteGraph)
            {
                RefreshRectFrame();
            }
        }

        /// <summary>
        /// A canvas resize forces the reference image to be fetched again on the next ResetWorkImg.
        /// UpdateGraph then maps the stored percents onto the new preview.
        /// </summary>
        public override void OnDrawCanvasSizeChanged(System.Windows.SizeChangedInfo sizeInfo)
        {
            IsNeedResetWorkImg = true;
            UpdateGraph();
        }

        /// <summary>
        /// Pushes a fresh reference image into the native selection when IsNeedResetWorkImg is set.
        /// The flag is cleared even when no image was obtained, so the fetch is not repeated until
        /// the flag is set again.
        /// </summary>
        private void ResetWorkImg()
        {
            if (IsNeedResetWorkImg)
            {
                GetWorkImage();
                if (_workImgArray != null)
                {
                    Size contentSize = GetContentSize();
                    int nType = 24;
                    GraphCalculate_SmartSelection_SetWorkImage(_brushHandle, _workImgArray, _curImageSourceHeight, _curImageSourceWidth, nType, (int)contentSize.Height, (int)contentSize.Width);
                }
                IsNeedResetWorkImg = false;
            }
        }

        /// <summary>
        /// 1. 根据比例更新预览窗口的宽高
        /// 2. 根据百分比值重新计算实际点
        /// 3. 计算Rectpoint
        /// </summary>
        public override void UpdateGraph()
        {
            // The preview size is cached and the buffers resized first. Plain mode then recomputes
            // pixel radii and canvas points from percents, so strokes follow the new preview.
            // Smart mode re-reads the native contours.
            Size previewSize = GetPreviewContentSize();
            int width = (int)previewSize.Width;
            int height = (int)previewSize.Height;

            _previewWidth = width;
            _previewHeight = height;
            
            _brushSample.ResizeBuf(_previewWidth, _previewHeight);
            _unionSample.ResizeBuf(_previewWidth, _previewHeight);
            if (!_isSmartBrush)
            {
                CalcRadiusActualList(ref _brushAxisXList, ref _brushAxisYList, _brushAxisXPercentList,
                    _brushAxisYPercentList, _sizeX, _sizeY);
                CalcRadiusActualList(ref _eraserAxisXList, ref _eraserAxisYList, _eraserAxisXPercentList,
                    _eraserAxisYPercentList, _sizeX, _sizeY);
                GetActualPoint(ref _actualPointList, _pathPointList);
                GetActualPoint(ref _actualEraserPointList, _pathEraserPointList);
            }
            else
            {
                // false leaves the saved percent path untouched; only the canvas contours are
                // regenerated.
                CalBoundaryList(false);
            }
            if (IsCompleteGraph)
            {
                RefreshRectFrame();
            }
            RefreshDrawing();
        }

        /// <summary>
        /// Stores the new corners, then rescales the strokes. The dragged corner and its opposite
        /// corner, old and new, define the scale, and the new opposite corner is the anchor. TL
        /// pairs with BR and TR pairs with BL.
        /// </summary>
        private void ResizeBrush(GraphHandleNumber handle, Point tl, Point tr, Point br, Point bl)
        {
            //tl 是实际点， t0是旧值
            Point t0l = _rectPointList[0];
            Point t0r = _rectPointList[1];
            Point t0b = _rectPointList[2];
            Point t0d = _rectPointList[3];

            _rectPointList.Clear();
            _rectPointList.Add(tl);
            _rectPointList.Add(tr);
            _rectPointList.Add(br);
            _rectPointList.Add(bl);

            switch (handle)
            {
                case GraphHandleNumber.Graph_TopLeft:
                    CalcPathPointList(tl, t0l, br, t0b);
                    break;
                case GraphHandleNumber.Graph_TopRight:
                    CalcPathPointList(tr, t0r, bl, t0d);
                    break;
                case GraphHandleNumber.Graph_BottomRight:
                    CalcPathPointList(br, t0b, tl, t0l);
                    break;
                case GraphHandleNumber.Graph_BottomLeft:
                    CalcPathPointList(bl, t0d, tr, t0r);
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// Maps each canvas stroke point from the old box to the new one with a per-axis scale
        /// about the opposite corner. For example, old corner x 100, old opposite x 300, new corner
        /// x 50 and new opposite x 300 give wScale 1.25, so a point at x 200 moves to
        /// (200-300)*1.25+300 = 175.
        /// </summary>
        private void CalcPathPointList(Point newP, Point oldP, Point diagonal, Point oldDiagonal)
        {
            double wScale = (newP.X - diagonal.X) / (oldP.X - oldDiagonal.X);
            double hScale = (newP.Y - diagonal.Y) / (oldP.Y - oldDiagonal.Y);

            for (int i = 0; i < _actualPointList.Count; i++)
            {
                for (int j = 0; j < _actualPointList[i].Count; j++)
                {
                    _actualPointList[i][j] = new Point((_actualPointList[i][j].X - oldDiagonal.X) * wScale + diagonal.X,
                        (_actualPointList[i][j].Y - oldDiagonal.Y) * hScale + diagonal.Y);
                }
            }

            // Eraser strokes get the same transform, so erased regions stay aligned with the brush
            // strokes they cut.
            for (int i = 0; i < _actualEraserPointList.Count; i++)
            {
                for (int j = 0; j < _actualEraserPointList[i].Count; j++)
                {
                    _actualEraserPointList[i][j] = new Point((_actualEraserPointList[i][j].X - oldDiagonal.X) * wScale + diagonal.X,
              (_actualEraserPointList[i][j].Y - oldDiagonal.Y) * hScale + diagonal.Y);
                }
            }
        }

        /// <summary>
        /// Uses the two-call size-then-fetch pattern. A non-positive size leaves both boundary
        /// lists as they were. Contours come back in content pixels and are mapped to canvas
        /// points. isRefreshPath also updates the percent copy that AsynToProperty saves.
        /// </summary>
        private void CalBoundaryList(bool isRefreshPath = true)
        {
            int[] contourSize = new int[1];
            contourSize[0] = -1;
            GraphCalculate_SmartSelection_GetContours(_brushHandle, null, contourSize);
            if (contourSize[0] <= 0)
            {
                return;
            }
            byte[] pContours = new byte[contourSize[0]];
            GraphCalculate_SmartSelection_GetContours(_brushHandle, pContours, contourSize);
            ArrayToPath(pContours, ref _actualBoundaryPointList, true);
            if (isRefreshPath)
            {
                GetPathPoint(_actualBoundaryPointList, ref _pathBoundaryPointList);
            }
        }


        /// <summary>
        /// 笔刷画出所有矩形的集合path，根据path求得包围盒
        /// </summary>
        private void RefreshRectFrame()
        {
            // Renders all strokes natively with the rotation field forced to 0 and reads back the
            // normalized top-left and bottom-right of the result. These become four axis-aligned
            // canvas corners TL, TR, BR, BL. A zero-sized preview leaves the corners unchanged.
            Size previewSize = GetPreviewContentSize();
            int width = (int)previewSize.Width;
            int height = (int)previewSize.Height;
            if (width == 0 || height == 0)
            {
                return;
            }
            List<byte> temList = new List<byte>();

            // The header layout is shared with GetPData. It holds position, size, a rotation int,
            // feather, preview size, group position, current group position, invert switch and
            // stroke count. Each stroke then adds its radii, points and invert flag.
            temList.AddRange(BitConverter.GetBytes((float)(_positionX * 100)));
            temList.AddRange(BitConverter.GetBytes((float)(-_positionY * 100)));
            temList.AddRange(BitConverter.GetBytes((float)(_sizeX * 100)));
            temList.AddRange(BitConverter.GetBytes((float)(_sizeY * 100)));
            temList.AddRange(BitConverter.GetBytes(0));
            temList.AddRange(BitConverter.GetBytes((int)_feather));
            temList.AddRange(BitConverter.GetBytes(width));
            temList.AddRange(BitConverter.GetBytes(height));
            temList.AddRange(BitConverter.GetBytes((float)(_groupX * 100)));
            temList.AddRange(BitConverter.GetBytes((float)(_groupY * 100)));
            double posX = 0, posY = 0;
            GetSelectedGroupPosXY(ref posX, ref posY);
            temList.AddRange(BitConverter.GetBytes((float)(posX * 100)));
            temList.AddRange(BitConverter.GetBytes((float)(posY * 100)));
            temList.AddRange(BitConverter.GetBytes(_isInvertEnable));
            temList.AddRange(BitConverter.GetBytes(_pathPointList.Count));
            for (int i = 0; i < _pathPointList.Count; i++)
            {
                temList.AddRange(BitConverter.GetBytes((float)_brushAxisXPercentList[i]));
                temList.AddRange(BitConverter.GetBytes((float)_brushAxisYPercentList[i]));
                temList.AddRange(BitConverter.GetBytes(_pathPointList[i].Count));
                for (int j = 0; j < _pathPointList[i].Count; j++)
                {
                    temList.AddRange(BitConverter.GetBytes((float)_pathPointList[i][j].X));
                    temList.AddRange(BitConverter.GetBytes((float)_pathPointList[i][j].Y));
                }

                temList.AddRange(BitConverter.GetBytes(_isBrushMaskInvert[i]));
            }

            _featherData.ResizeBuf(width, height);
            // The output holds two float pairs: bytes 0–7 are the normalized top-left and bytes
            // 8–15 the bottom-right.
            byte[] temp1 = new byte[2 * 4 * 2];
            GraphCalculate_MaskTools_SurroundFeather(height, width, (int)GraphCalculate_MaskTools_SurroundFeather_GraphMode.OnAllGraph, temList.ToArray(), _featherData.Buf, true, 0, 0, null, temp1);
            int p = 0;
            Point newTL = new Point(BitConverter.ToSingle(temp1, p), BitConverter.ToSingle(temp1, p + 4));
            p = p + 8;
            Point newBR = new Point(BitConverter.ToSingle(temp1, p), BitConverter.ToSingle(temp1, p + 4));

            Point center = new Point((MaskCanvas).ActualWidth / 2, (MaskCanvas).ActualHeight / 2);
            _rectPointList.Clear();

            // For example, a normalized top-left of (0.25, 0.1) on an 800×450 preview becomes
            // (200, 45) before the canvas offset is added.
            newTL.X = newTL.X * previewSize.Width;
            newTL.Y = newTL.Y * previewSize.Height;
            newBR.X = newBR.X * previewSize.Width;
            newBR.Y = newBR.Y * previewSize.Height;

            newTL = ConvertCanvasToPreviewContent(true, newTL);
            newBR = ConvertCanvasToPreviewContent(true, newBR);

            //还原的时候要正好和拖拽的坐标点正确对应
            _rectPointList.Add(new Point(newTL.X, newTL.Y));
            _rectPointList.Add(new Point(newBR.X, newTL.Y));
            _rectPointList.Add(new Point(newBR.X, newBR.Y));
            _rectPointList.Add(new Point(newTL.X, newBR.Y));
        }

        /// <summary>
        /// Rounds to the nearest integer, with exact halves going toward zero: 3.6 gives 4 and 3.5
        /// gives 3. Negative values are truncated, so -2.7 gives -2 because v - d is -0.7.
        /// </summary>
        private double GetPathPointTruncateDouble(double v)
        {
            double d = Math.Truncate(v);
            if (v - d > 0.5)
            {
                d++;
            }
            return d;
        }

        /// <summary>
        /// Produces a one-channel, preview-sized mask from the smart-brush boundary contours. It
        /// returns null on a zero-sized preview; otherwise it returns the shared _buffer array. Its
        /// header has no group-position or invert fields, unlike GetPData.
        /// </summary>
        public byte[] GenerateMask()
        {
            Size previewSize = GetPreviewContentSize();
            int width = (int)previewSize.Width;
            int height = (int)previewSize.Height;
            if (width == 0 || height == 0)
            {
                return null;
            }

            List<byte> temList = new List<byte>();

            temList.AddRange(BitConverter.GetBytes((float)(_positionX * 100)));
            temList.AddRange(BitConverter.GetBytes((float)(-_positionY * 100)));
            temList.AddRange(BitConverter.GetBytes((float)(_sizeX * 100)));
            temList.AddRange(BitConverter.GetBytes((float)(_sizeY * 100)));
            temList.AddRange(BitConverter.GetBytes(0));
            temList.AddRange(BitConverter.GetBytes((int)_feather));
            temList.AddRange(BitConverter.GetBytes(width));
            temList.AddRange(BitConverter.GetBytes(height));
            double posX = 0, posY = 0;
            GetSelectedGroupPosXY(ref posX, ref posY);
            temList.AddRange(BitConverter.GetBytes((float)(posX * 100)));
            temList.AddRange(BitConverter.GetBytes((float)(posY * 100)));

            temList.AddRange(BitConverter.GetBytes(_actualBoundaryPointList.Count));
            for (int i = 0; i < _actualBoundaryPointList.Count; i++)
            {
                temList.AddRange(BitConverter.GetBytes(_actualBoundaryPointList[i].Count));
                for (int j = 0; j < _actualBoundaryPointList[i].Count; j++)
                {
                    // Each canvas point is moved into preview-content space and rounded before
                    // being made relative to the box, so the mask edges land on whole pixels.
                    Point alteredPoint = ConvertCanvasToPreviewContent(false, _actualBoundaryPointList[i][j]);
                    Point ptCoodinate = new Point(GetPathPointTruncateDouble(alteredPoint.X), GetPathPointTruncateDouble(alteredPoint.Y));
                    ptCoodinate = GraphicsHelper.ConvertToPercentPoint(ptCoodinate,
                        _positionX, _positionY, _sizeX, _sizeY, previewSize.Width, previewSize.Height);
                    temList.AddRange(BitConverter.GetBytes((float)ptCoodinate.X));
                    temList.AddRange(BitConverter.GetBytes((float)ptCoodinate.Y));
                }
            }
            // Ends the blob with a zero eraser count, and bFill false is passed to the rasterizer.
            temList.AddRange(BitConverter.GetBytes(0));     //实际路径计算时不考虑橡皮，此处必须为0
            _buffer.ResizeBuf(width, height, 1);

            GraphCalculate_MaskTools_GenerateMaskByActualPoint(height, width, temList.ToArray(), _buffer.Buf, false);
            return _buffer.Buf;
        }
        //问题:如果我拖拽过时间线 iop中的参数通过property操作改变是不会通知iop参数发生变化的，需要刚画的时候改一下参数值再通知界面更新
        protected void AsynToProperty()
        {
            // Builds one SetValueAndInterpolation action per parameter, each a frame-aligned
            // keyframe at _position, and applies them all in one ModifyOperator call. The returned
            // property replaces _iop.
            IOperatorPropertyHelper propertyHelper = PublicInterface.Get<IOperatorPropertyHelper>();

            List<OperatorInterpolationAction> operatorInterpolationActions = new List<OperatorInterpolationAction>();

            OperatorInterpolationAction actionX = new OperatorInterpolationAction();
            actionX.type = OperatorInterpolationActionType.SetValueAndInterpolation;
            actionX.ParameterID = EffectGuidParameterIDs.MaskParameterID_PositionXID;
            // Fractions are written times 100 and Y is negated, the inverse of
            // GetParameterFromIOP; for example, _positionY -0.25 is stored as 25.
            ParameterPoint pointX = new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, _positionX * 100), new MTime(_position));
            pointX.ParameterPointTimeType = ParameterPointTimeTypes.FrameAligned;
            actionX.key = new Keyframe(pointX, null);
            operatorInterpolationActions.Add(actionX);

            OperatorInterpolationAction actionY = new OperatorInterpolationAction();
            actionY.type = OperatorInterpolationActionType.SetValueAndInterpolation;
            actionY.ParameterID = EffectGuidParameterIDs.MaskParameterID_PositionYID;
            ParameterPoint pointY = new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, -_positionY * 100), new MTime(_position));
            pointY.ParameterPointTimeType = ParameterPointTimeTypes.FrameAligned;
            actionY.key = new Keyframe(pointY, null);
            operatorInterpolationActions.Add(actionY);

            OperatorInterpolationAction actionSX = new OperatorInterpolationAction();
            actionSX.type = OperatorInterpolationActionType.SetValueAndInterpolation;
            actionSX.ParameterID = EffectGuidParameterIDs.MaskParameterID_SizeXID;
            ParameterPoint pointSX = new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, _sizeX * 100), new MTime(_position));
            pointSX.ParameterPointTimeType = ParameterPointTimeTypes.FrameAligned;
            actionSX.key = new Keyframe(pointSX, null);
            operatorInterpolationActions.Add(actionSX);

            OperatorInterpolationAction actionSY = new OperatorInterpolationAction();
            actionSY.type = OperatorInterpolationActionType.SetValueAndInterpolation;
            actionSY.ParameterID = EffectGuidParameterIDs.MaskParameterID_SizeYID;
            ParameterPoint pointSY = new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, _sizeY * 100), new MTime(_position));
            pointSY.ParameterPointTimeType = ParameterPointTimeTypes.FrameAligned;
            actionSY.key = new Keyframe(pointSY, null);
            operatorInterpolationActions.Add(actionSY);

            OperatorInterpolationAction rotateSY = new OperatorInterpolationAction();
            rotateSY.type = OperatorInterpolationActionType.SetValueAndInterpolation;
            rotateSY.ParameterID = EffectGuidParameterIDs.MaskParameterID_RotateID;
            ParameterPoint rotatePoint = new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, -_rotate), new MTime(_position));
            rotatePoint.ParameterPointTimeType = ParameterPointTimeTypes.FrameAligned;
            rotateSY.key = new Keyframe(rotatePoint, null);
            operatorInterpolationActions.Add(rotateSY);

            OperatorInterpolationAction featherSY = new OperatorInterpolationAction();
            featherSY.type = OperatorInterpolationActionType.SetValueAndInterpolation;
            featherSY.ParameterID = EffectGuidParameterIDs.MaskParameterID_FeatherID;
            ParameterPoint featherPoint = new ParameterPoint(new TypedParameterValue<Int32>(ParameterType.Int, Convert.ToInt32(_feather)), new MTime(_position));
            featherPoint.ParameterPointTimeType = ParameterPointTimeTypes.FrameAligned;
            featherSY.key = new Keyframe(featherPoint, null);
            operatorInterpolationActions.Add(featherSY);

            OperatorInterpolationAction invertEnableSY = new OperatorInterpolationAction(); //笔刷反转键，该值设0时点单个笔刷无法反转（实际应用并没用到这个）
            invertEnableSY.type = OperatorInterpolationActionType.SetValueAndInterpolation;
            invertEnableSY.ParameterID = EffectGuidParameterIDs.MaskParameterID_IsInvertMaskEnableID;
            ParameterPoint invertEnablePoint = new ParameterPoint(new TypedParameterValue<int>(ParameterType.Int, Convert.ToInt32(_isInvertEnable)), new MTime(_position));
            invertEnablePoint.ParameterPointTimeType = ParameterPointTimeTypes.FrameAligned;
            invertEnableSY.key = new Keyframe(invertEnablePoint, null);
            operatorInterpolationActions.Add(invertEnableSY);

            // The path parameter depends on the mode. Plain brushes save strokes with radii and
            // invert flags; smart brushes save boundary contours only.
            if (!_isSmartBrush)
            {
                OperatorInterpolationAction pathSY = new OperatorInterpolationAction();
                pathSY.type = OperatorInterpolationActionType.SetValueAndInterpolation;
                pathSY.ParameterID = EffectGuidParameterIDs.MaskParameterID_PathID;
                // This PathToArray overload first regenerates _pathPointList and the brush radius
                // percents from canvas state, so moves and resizes are reflected in what is saved.
                ParameterPoint pathPoint = new ParameterPoint(new TypedParameterValue<byte[]>(ParameterType.Binary, PathToArray(_pathPointList, _brushAxisXPercentList, _brushAxisYPercentList, true)), new MTime(_position));
                pathPoint.ParameterPointTimeType = ParameterPointTimeTypes.FrameAligned;
                pathSY.key = new Keyframe(pathPoint, null);
                operatorInterpolationActions.Add(pathSY);
            }
            else
            {
                OperatorInterpolationAction pathSY = new OperatorInterpolationAction(); //smart笔刷里保存的是边界点路径值
                pathSY.type = OperatorInterpolationActionType.SetValueAndInterpolation;
                pathSY.ParameterID = EffectGuidParameterIDs.MaskParameterID_PathID;
                ParameterPoint pathPoint = new ParameterPoint(new TypedParameterValue<byte[]>(ParameterType.Binary, PathToArray(_pathBoundaryPointList, false)), new MTime(_position));
                pathPoint.ParameterPointTimeType = ParameterPointTimeTypes.FrameAligned;
                pathSY.key = new Keyframe(pathPoint, null);
                operatorInterpolationActions.Add(pathSY);
            }

            OperatorInterpolationAction IsCompleteGraphSY = new OperatorInterpolationAction();
            IsCompleteGraphSY.type = OperatorInterpolationActionType.SetValueAndInterpolation;
            IsCompleteGraphSY.ParameterID = EffectGuidParameterIDs.MaskParameterID_CompleteID;
            ParameterPoint isCompleteGraphPoint = new ParameterPoint(new TypedParameterValue<Int32>(ParameterType.Int, Convert.ToInt32(IsCompleteGraph)), new MTime(_position));
            isCompleteGraphPoint.ParameterPointTimeType = ParameterPointTimeTypes.FrameAligned;
            IsCompleteGraphSY.key = new Keyframe(isCompleteGraphPoint, null);
            operatorInterpolationActions.Add(IsCompleteGraphSY);

            OperatorInterpolationAction IsDisplayEffectSY = new OperatorInterpolationAction();
            IsDisplayEffectSY.type = OperatorInterpolationActionType.SetValueAndInterpolation;
            IsDisplayEffectSY.ParameterID = OperatorIDs.MaskGraphCommonID_IsDisplayEffect;
            ParameterPoint isDisplayEffectPoint = new ParameterPoint(new TypedParameterValue<Int32>(ParameterType.Int, Convert.ToInt32(IsDisplayEffect)), new MTime(_position));
            isDisplayEffectPoint.ParameterPointTimeType = ParameterPointTimeTypes.FrameAligned;
            IsDisplayEffectSY.key = new Keyframe(isDisplayEffectPoint, null);
            operatorInterpolationActions.Add(IsDisplayEffectSY);

            OperatorInterpolationAction IsSmartBrushSY = new OperatorInterpolationAction();
            IsSmartBrushSY.type = OperatorInterpolationActionType.SetValueAndInterpolation;
            IsSmartBrushSY.ParameterID = OperatorIDs.MaskGraphCommonID_IsSmartBrush;
            ParameterPoint isSmartBrushPoint = new ParameterPoint(new TypedParameterValue<Int32>(ParameterType.Int, Convert.ToInt32(_isSmartBrush)), new MTime(_position));
            isSmartBrushPoint.ParameterPointTimeType = ParameterPointTimeTypes.FrameAligned;
            IsSmartBrushSY.key = new Keyframe(isSmartBrushPoint, null);
            operatorInterpolationActions.Add(IsSmartBrushSY);

            OperatorInterpolationAction eraserPathY = new OperatorInterpolationAction();
            eraserPathY.type = OperatorInterpolationActionType.SetValueAndInterpolation;
            eraserPathY.ParameterID = OperatorIDs.MaskGraphCommonID_EraserPath;
            // The eraser blob carries each stroke's group position ahead of its radii, matching
            // what EraserArrayToPath reads.
            ParameterPoint eraserPathPoint = new ParameterPoint(new TypedParameterValue<byte[]>(ParameterType.Binary, PathToArray(_pathEraserPointList, _eraserAxisXPercentList, _eraserAxisYPercentList, false)), new MTime(_position));
            eraserPathPoint.ParameterPointTimeType = ParameterPointTimeTypes.FrameAligned;
            eraserPathY.key = new Keyframe(eraserPathPoint, null);
            operatorInterpolationActions.Add(eraserPathY);

            OperatorInterpolationAction groupXSY = new OperatorInterpolationAction();
            groupXSY.type = OperatorInterpolationActionType.SetValueAndInterpolation;
            groupXSY.ParameterID = OperatorIDs.MaskGraphCommonID_DropperGroupX;
            ParameterPoint groupXPoint = new ParameterPoint(new TypedParameterValue<Double>(ParameterType.Double, _groupX * 100), new MTime(_position));
            groupXPoint.ParameterPointTimeType = ParameterPointTimeTypes.FrameAligned;
            // Group position uses Hold interpolation, so it steps between keyframes instead of
            // blending.
            groupXSY.key = new Keyframe(groupXPoint, null, InterpolationTypes.Hold);
            operatorInterpolationActions.Add(groupXSY);

            OperatorInterpolationAction groupYSY = new OperatorInterpolationAction();
            groupYSY.type = OperatorInterpolationActionType.SetValueAndInterpolation;
            groupYSY.ParameterID = OperatorIDs.MaskGraphCommonID_DropperGroupY;
            ParameterPoint groupYPoint = new ParameterPoint(new TypedParameterValue<Double>(ParameterType.Double, _groupY * 100), new MTime(_position));
            groupYPoint.ParameterPointTimeType = ParameterPointTimeTypes.FrameAligned;
            groupYSY.key = new Keyframe(groupYPoint, null, InterpolationTypes.Hold);
            operatorInterpolationActions.Add(groupYSY);

            OperatorInterpolationAction IsSegmentationTrackEnableSY = new OperatorInterpolationAction();
            IsSegmentationTrackEnableSY.type = OperatorInterpolationActionType.SetValueAndInterpolation;
            IsSegmentationTrackEnableSY.ParameterID = EffectGuidParameterIDs.MaskParameterID_IsSegmentationTrackEnableID;
            ParameterPoint isSegmentationTrackEnablePoint = new ParameterPoint(new TypedParameterValue<Int32>(ParameterType.Int, Convert.ToInt32(_IsSegmentationTrackEnable)), new MTime(_position));
            isSegmentationTrackEnablePoint.ParameterPointTimeType = ParameterPointTimeTypes.FrameAligned;
            IsSegmentationTrackEnableSY.key = new Keyframe(isSegmentationTrackEnablePoint, null);
            operatorInterpolationActions.Add(IsSegmentationTrackEnableSY);

            OperatorInterpolationAction IsSegmentationFinshedSY = new OperatorInterpolationAction();
            IsSegmentationFinshedSY.type = OperatorInterpolationActionType.SetValueAndInterpolation;
            IsSegmentationFinshedSY.ParameterID = EffectGuidParameterIDs.MaskParameterID_IsTrackFinishedID;
            ParameterPoint isSegmentationFinishedPoint = new ParameterPoint(new TypedParameterValue<Int32>(ParameterType.Int, Convert.ToInt32(_IsSegmentationFinished)), new MTime(_position));
            isSegmentationFinishedPoint.ParameterPointTimeType = ParameterPointTimeTypes.FrameAligned;
            IsSegmentationFinshedSY.key = new Keyframe(isSegmentationFinishedPoint, null);
            operatorInterpolationActions.Add(IsSegmentationFinshedSY);

            _iop = propertyHelper.ModifyOperator(IOP, operatorInterpolationActions.ToArray(), MTime.Zero, true);
        }

        /// <summary>
        /// 转换为控制点和半径经过拉伸后的百分比值保存 同时加入了GzipSize大小
        /// </summary>
        private byte[] PathToArray(List<List<Point>> pointList, List<double> axisXList, List<double> axisYList, bool isBrush)
        {
            // The blob has a preview-size header, a stroke count, then for each stroke one of two
            // layouts. A brush stroke has radii, point count, float points and an invert flag. An
            // eraser stroke has group X/Y, radii, point count and points. The blob is packed with
            // gzipSize 1.
            int gzipSize = 1;
            List<byte> temlist = new List<byte>();
            // Runs before writing in both the brush and the eraser call, refreshing the brush
            // percent path and radius percents from canvas data.
            GetPathPoint(_actualPointList, ref _pathPointList);
            CalcRadiusPercentList(_brushAxisXList, _brushAxisYList, ref _brushAxisXPercentList, ref _brushAxisYPercentList, _sizeX, _sizeY);
            Size previewSize = GetPreviewContentSize();

            // This 8-byte width/height header is why every reader starts parsing at offset 8.
            temlist.AddRange(BitConverter.GetBytes((Int32)previewSize.Width));
            temlist.AddRange(BitConverter.GetBytes((Int32)previewSize.Height));

            if (isBrush)
            {
                temlist.AddRange(BitConverter.GetBytes(pointList.Count));
                for (int i = 0; i < pointList.Count; i++)
                {
                    temlist.AddRange(BitConverter.GetBytes((float)axisXList[i]));
                    temlist.AddRange(BitConverter.GetBytes((float)axisYList[i]));
                    temlist.AddRange(BitConverter.GetBytes(pointList[i].Count));
                    for (int j = 0; j < pointList[i].Count; j++)
                    {
                        temlist.AddRange(BitConverter.GetBytes((float)pointList[i][j].X));
                        temlist.AddRange(BitConverter.GetBytes((float)pointList[i][j].Y));
                    }

                    temlist.AddRange(BitConverter.GetBytes(_isBrushMaskInvert[i]));
                }
            }
            else
            {
                temlist.AddRange(BitConverter.GetBytes(pointList.Count));
                for (int i = 0; i < pointList.Count; i++)
                {
                    temlist.AddRange(BitConverter.GetBytes((float)_eraserGroupXList[i]));
                    temlist.AddRange(BitConverter.GetBytes((float)_eraserGroupYList[i]));
                    temlist.AddRange(BitConverter.GetBytes((float)axisXList[i]));
                    temlist.AddRange(BitConverter.GetBytes((float)axisYList[i]));
                    temlist.AddRange(BitConverter.GetBytes(pointList[i].Count));
                    for (int j = 0; j < pointList[i].Count; j++)
                    {
                        temlist.AddRange(BitConverter.GetBytes((float)pointList[i][j].X));
                        temlist.AddRange(BitConverter.GetBytes((float)pointList[i][j].Y));
                    }
                }
            }

            return MaskBinaryParsing.Pack(temlist.ToArray(), gzipSize);
        }        
        /// <summary>
        /// Contour-only blob: size header, path count, then a point count and float points for each
        /// path. isRealContent writes the content size instead of the preview size; DrawBrush uses
        /// it for content-space contours.
        /// </summary>
        private byte[] PathToArray(List<List<Point>> pointList, bool isRealContent = false)
        {
            int gzipSize = 1;
            List<byte> temlist = new List<byte>();
            Size previewSize = GetPreviewContentSize();
            Size contentSize = GetContentSize();

            temlist.AddRange(BitConverter.GetBytes((Int32)(isRealContent? contentSize.Width : previewSize.Width)));
            temlist.AddRange(BitConverter.GetBytes((Int32)(isRealContent ? contentSize.Height : previewSize.Height)));

            temlist.AddRange(BitConverter.GetBytes(pointList.Count));
            for (int i = 0; i < pointList.Count; i++)
            {
                temlist.AddRange(BitConverter.GetBytes(pointList[i].Count));
                for (int j = 0; j < pointList[i].Count; j++)
                {
                    temlist.AddRange(BitConverter.GetBytes((float)pointList[i][j].X));
                    temlist.AddRange(BitConverter.GetBytes((float)pointList[i][j].Y));
                }
            }

            return MaskBinaryParsing.Pack(temlist.ToArray(), gzipSize);
        }

        /// <summary>
        /// 根据CanValue转化contentValue
        /// </summary>
        private void CanvasArrayToContentArr(List<List<Point>> pointList, out List<List<Point>> list)
        {
            // Maps canvas points to content pixels. It subtracts the preview's top-left on the
            // canvas, scales by content/preview, then subtracts the group offset in content
            // pixels. For example, a 1000-wide canvas, 800 preview, 1920 content and group 0 give
            // startX 100, so canvas x 500 maps to 960.
            Size previewSize = GetPreviewContentSize();
            Size contentSize = GetContentSize();
            double posX = 0, posY = 0;
            GetSelectedGroupPosXY(ref posX, ref posY);
            var startX = (MaskCanvas.ActualWidth - previewSize.Width) / 2 - posX * previewSize.Width;
            var startY = (MaskCanvas.ActualHeight - previewSize.Height) / 2 - posY * previewSize.Height;
            list = new List<List<Point>>();
            foreach (var childList in pointList)
            {
                List<Point> childL = new List<Point>();
                foreach (Point point in childList)
                {
                    Point realPoint = new Point();
                    realPoint.X = (point.X - startX) / previewSize.Width * contentSize.Width - posX * contentSize.Width;
                    realPoint.Y = (point.Y - startY) / previewSize.Height * contentSize.Height - posY * contentSize.Height;
                    childL.Add(realPoint);
                }

                list.Add(childL);
            }

        }

        private void ArrayToPath(byte[] array, ref List<List<Point>> pointsList, bool isContourArr = false)
        {
            // The list is cleared first, so null or blobs under 24 bytes leave it empty. With
            // isContourArr, stored content pixels are mapped to canvas space: divide by the
            // content size, scale by the preview size, and add the preview offset.
            if (array == null || array.Length < 24)
            {
                pointsList.Clear();
                return;
            }
            int gzipSize = -1;
            byte[] realArray = MaskBinaryParsing.Unpack(array, ref gzipSize);
            if (realArray == null)
            {
                realArray = array;
            }
            pointsList.Clear();
            // Skips the width/height header; parsing does not use those values.
            int tempPosition = 8;
            int pathCount = 0;
            pathCount = BitConverter.ToInt32(realArray, tempPosition);
            tempPosition += 4;

            var left = 0d;
            var top = 0d;
            Size previewContentSize = default(Size);
            Size contentSize = default(Size);

            if (isContourArr)
            {
                previewContentSize = GetPreviewContentSize();
                contentSize = GetContentSize();
                GetCoordinateOffset(ref left, ref top);
            }

            for (var i = 0; i < pathCount; i++)
            {
                int pointCount = BitConverter.ToInt32(realArray, tempPosition);
                List<Point> pointList = new List<Point>();
                tempPosition += 4;
                for (int j = 0; j < pointCount; j++)//点循环
                {
                    Point tempPoint = new Point((double)BitConverter.ToSingle(realArray, tempPosition),
                        (double)BitConverter.ToSingle(realArray, tempPosition + 4));
                    if (isContourArr)
                    {
                        tempPoint.X = tempPoint.X / contentSize.Width * previewContentSize.Width + left;
                        tempPoint.Y = tempPoint.Y / contentSize.Height * previewContentSize.Height + top;
                    }
                    pointList.Add(tempPoint);
                    tempPosition += 8;
                }
                pointsList.Add(pointList);
            }
        }


        private void ArrayToPath(byte[] array, ref List<List<Point>> pointList, ref List<double> AxisXList,
            ref List<double> AxisYList, ref List<int> invertList)
        {
            // Fills four parallel lists: points, X and Y radius percents, and invert flags. Null
            // or empty input returns without clearing, so the current strokes are kept.
            if (array == null || array.Length == 0)
            {
                return;
            }

            int gzipSize = -1;
            byte[] realArray = MaskBinaryParsing.Unpack(array, ref gzipSize);
            if (realArray == null)
            {
                realArray = array;
            }
            pointList.Clear();
            AxisXList.Clear();
            AxisYList.Clear();
            invertList.Clear();
            int tempPostion = 8;
            int pathCount = BitConverter.ToInt32(realArray, tempPostion);
            tempPostion += 4;

            for (int i = 0; i < pathCount; i++)//路径循环
            {
                float AxisX = BitConverter.ToSingle(realArray, tempPostion);
                tempPostion += 4;
                // When Unpack reports gzipSize of at least 1, each stroke has separate X and Y
                // radii. Otherwise one radius is read and used for both axes, and later offsets
                // are 4 bytes shorter.
                if (gzipSize >= 1)
                {
                    AxisXList.Add(AxisX);
                    float AxisY = BitConverter.ToSingle(realArray, tempPostion);
                    tempPostion += 4;
                    AxisYList.Add(AxisY);
                }
                else
                {
                    AxisXList.Add(AxisX);
                    AxisYList.Add(AxisX);
                }

                int pointCount = BitConverter.ToInt32(realArray, tempPostion);
                tempPostion += 4;
                List<Point> points = new List<Point>();
                for (int j = 0; j < pointCount; j++)//点循环
                {
                    points.Add(new Point(BitConverter.ToSingle(realArray, tempPostion), BitConverter.ToSingle(realArray, tempPostion + 4)));
                    tempPostion += 8;
                }
                pointList.Add(points);
                // Each stroke ends with its 4-byte invert flag, read after its points.
                invertList.Add(BitConverter.ToInt32(realArray, tempPostion));
                tempPostion += 4;
            }
        }

        //类型转换
        private void EraserArrayToPath(byte[] array, ref List<List<Point>> pointList, ref List<double> axisXList,
            ref List<double> axisYList, ref List<double> groupXList, ref List<double> groupYList)
        {
            // Same layout as the brush reader, except that each stroke starts with its group X/Y
            // and has no invert flag. Null or empty input keeps all five lists as they are.
            if (array == null || array.Length == 0)
            {
                return;
            }

            int gzipSize = -1;
            byte[] realArray = MaskBinaryParsing.Unpack(array, ref gzipSize);
            if (realArray == null)
            {
                realArray = array;
            }
            pointList.Clear();
            axisXList.Clear();
            axisYList.Clear();
            groupXList.Clear();
            groupYList.Clear();
            int tempPostion = 8;
            int pathCount = BitConverter.ToInt32(realArray, tempPostion);
            tempPostion += 4;

            for (int i = 0; i < pathCount; i++)//路径循环
            {
                float groupX = BitConverter.ToSingle(realArray, tempPostion);
                tempPostion += 4;
                groupXList.Add(groupX);

                float groupY = BitConverter.ToSingle(realArray, tempPostion);
                tempPostion += 4;
                groupYList.Add(groupY);

                float axisX = BitConverter.ToSingle(realArray, tempPostion);
                tempPostion += 4;
                if (gzipSize >= 1)
                {
                    axisXList.Add(axisX);
                    float axisY = BitConverter.ToSingle(realArray, tempPostion);
                    tempPostion += 4;
                    axisYList.Add(axisY);
                }
                else
                {
                    axisXList.Add(axisX);
                    axisYList.Add(axisX);
                }

                int pointCount = BitConverter.ToInt32(realArray, tempPostion);
                tempPostion += 4;
                List<Point> points = new List<Point>();
                for (int j = 0; j < pointCount; j++)//点循环
                {
                    points.Add(new Point(BitConverter.ToSingle(realArray, tempPostion), BitConverter.ToSingle(realArray, tempPostion + 4)));
                    tempPostion += 8;
                }
                pointList.Add(points);
            }
        }

        private void GetWorkImage()
        {
            // Fetches the smart selection's reference frame. It tries the dropper image source
            // first and falls back to the model's dropper image, both through the dispatcher at
            // ApplicationIdle. A missing image leaves _workImgArray unchanged.
            BitmapSource img = null;
            IImageSource imageSource = null;
            Dispatcher.Invoke(DispatcherPriority.ApplicationIdle, new Action(() =>
            {
                imageSource = MaskCanvas.PreviewView.GetMaskShapeObjetcDropperImageSource();
            }));
            if (imageSource != null)
            {
                img = MaskCanvas.PreviewView.GetMaskShapeObjetcDropperImage(imageSource);
            }
            if (img == null)
            {
                Dispatcher.Invoke(DispatcherPriority.ApplicationIdle, new Action(() =>
                {
                    MaskCanvas.PreviewView.MaskModel.OnGetGetDropperImage(ref img);
                }));
            }
            if (img == null)
            {
                return;
            }
            StrideWorkImageArray(img);
        }

        /// <summary>
        /// Starts the single static worker that drains the queue filled by AddPoint, shared by all
        /// brush instances. Queued samples are processed only after this has run.
        /// </summary>
        public static void StartAddPointThread()
        {
            _addPointThread = new Thread(AddPointThreadProc);
            _addPointThread.Start();
        }

        /// <summary>
        /// Sets the exit flag and blocks until the worker returns. The worker checks the flag once
        /// per loop, so it first finishes its current item or 10 ms sleep.
        /// </summary>
        public static void ShutDownAddPointThread()
        {
            _isExit = true;
            _addPointThread.Join();
        }

        private Size GetContentSize()
        {
            // Returns a working content size with the frame's display aspect and an area of
            // 2304*900 = 2073600. For example, 1280×720 with square pixels gives ratio 1.5 and
            // 1920×1080. Size.Empty is returned when a model piece is missing, the resolution
            // query fails or the frame area is zero.
            Size size = Size.Empty;

            if (MaskCanvas == null || MaskCanvas.PreviewView == null
                || MaskCanvas.PreviewView.MaskModel == null || MaskCanvas.PreviewView.MaskModel.Sequence == null
                || MaskCanvas.PreviewView.MaskModel.Document == null || !MaskCanvas.PreviewView.MaskModel.Document.IsValid)
            {
                return size;
            }

            var resol = MaskCanvas.PreviewView.MaskModel.Sequence.As<IResolution>();

            VideoSourceInfo info = default(VideoSourceInfo);
            if (resol == null || !resol.GetVideoSourceInfo(0, out info))
            {
                return size;
            }

            double nWidth, nHeight, ratio;

            double nPixelAspect = Convert.ToDouble(info.VideoFormat.PixelAspect * info.VideoFormat.PixelX);
            double nPixelY = Convert.ToDouble(info.VideoFormat.PixelY);
            if (nPixelAspect * nPixelY == 0)
            {
                return size;
            }

            size = new Size();

            // 2304 * 900 is evaluated in integer arithmetic as 2073600 before the division by the
            // double product.
            ratio = Math.Sqrt(2304 * 900 / (nPixelAspect * nPixelY));
            nWidth = nPixelAspect * ratio;
            nHeight = nPixelY * ratio;

            size.Width = nWidth;
            size.Height = nHeight;

            return size;
        }

        /// <summary>
        /// Does nothing if a handle already exists or the model or content size is unavailable.
        /// Otherwise it clears the canvas boundary list and creates the native instance at content
        /// size. In smart-edge mode a missing work image leaves _brushHandle at 0. With
        /// needGetWorkImage false, it relies on an image already copied, as _AddPoint does.
        /// </summary>
        private void CreateMaskHandle(bool needGetWorkImage = true)
        {
            if (_brushHandle != 0)
            {
                return;
            }
            if ((MaskCanvas.PreviewView == null) || (MaskCanvas.PreviewView.MaskModel == null))
            {
                return;
            }

            var value = GetContentSize();
            if (value.IsEmpty)
            {
                return;
            }

            _actualBoundaryPointList.Clear();
            int nPaintType = 24;
            // The UI brush radius converted to content pixels; see GetRaduis.
            double radius = GetRaduis();
            if (MaskCanvas.PreviewView.MaskModel.IsSmartEdge)
            {
                if (needGetWorkImage)
                {
                    GetWorkImage();
                }
                if (_workImgArray == null)
                {
                    return;
                }
                _brushHandle = GraphCalculate_SmartSelection_Create(value.Height, value.Width, nPaintType,
                    (int)MaskCanvas.PreviewView.MaskModel.BrushTolerance, (int)radius, true, _workImgArray,
                    _curImageSourceHeight, _curImageSourceWidth, true);
            }
            else
            {
                _brushHandle = GraphCalculate_SmartSelection_Create(value.Height, value.Width, nPaintType, (int)MaskCanvas.PreviewView.MaskModel.BrushTolerance, (int)radius, false, null, 0, 0, true);
            }
        }

        /// <summary>
        /// Queue of pending pointer samples from all brush instances. It is locked on every access,
        /// both in AddPoint and in the worker.
        /// </summary>
        private static List<_AddPointStruct> _addPointList = new List<_AddPointStruct>();
        private static Thread _addPointThread = null;
        /// <summary>
        /// Frame pushed by WaitForAddPoint. AddPoint sets Continue to true, and the worker sets it
        /// to false once the queue is empty, which ends the nested dispatcher loop.
        /// </summary>
        private static DispatcherFrame _addPointFrame = new DispatcherFrame();
        private static bool _isExit = false;

        /// <summary>
        /// One queued pointer sample, tagged with the brush it belongs to.
        /// </summary>
        private class _AddPointStruct
        {
            public MaskGraphBrush Brush;
            public Point Pt;
            public bool IsNew;
            public int MouseState;
        }

        /// <summary>
        /// Takes one item under the lock and processes it outside, so AddPoint is not blocked
        /// meanwhile. An item is marked last when this take emptied the queue. When idle, the loop
        /// releases WaitForAddPoint and sleeps 10 ms.
        /// </summary>
        private static void AddPointThreadProc()
        {
            while (!_isExit)
            {
                _AddPointStruct str = null;
                bool isLast = false;
                lock (_addPointList)
                {
                    if (_addPointList.Count != 0)
                    {
                        str = _addPointList[0];
                        _addPointList.RemoveAt(0);
                        isLast = _addPointList.Count == 0;
                    }
                }
                if (str != null)
                {
                    str.Brush._AddPoint(str, isLast);
                }
                else
                {
                    // Checked again under the lock because AddPoint may have queued a sample since
                    // the failed take.
                    lock (_addPointList)
                    {
                        if (_addPointList.Count == 0)
                        {
                            _addPointFrame.Continue = false;
                        }
                    }

                    Thread.Sleep(10);
                }
            }
        }

        /// <summary>
        /// Same preconditions as CreateMaskHandle, but it only reports whether a handle is needed
        /// and with which settings, so the worker can copy the image before creation. It also
        /// clears _actualBoundaryPointList when it returns true.
        /// </summary>
        private bool NeedCreateHandle(out double width, out double height, out bool isSmart, out int tolerance, out int radius)
        {
            width = height = tolerance = radius = 0;
            isSmart = false;
            if (_brushHandle != 0)
            {
                return false;
            }
            if ((MaskCanvas.PreviewView == null) || (MaskCanvas.PreviewView.MaskModel == null))
            {
                return false;
            }

            var value = GetContentSize();
            if (value.IsEmpty)
            {
                return false;
            }

            _actualBoundaryPointList.Clear();
            radius = (int)GetRaduis();
            tolerance = (int)MaskCanvas.PreviewView.MaskModel.BrushTolerance;
            if (MaskCanvas.PreviewView.MaskModel.IsSmartEdge)
            {
                isSmart = true;
            }
            return true;
        }

        /// <summary>
        /// Runs on the UI thread. A new smart stroke creates the handle if none exists, and a new
        /// plain stroke starts a list with invert flag 0; later plain samples extend the last
        /// stroke. Smart samples go to the native instance as relative points with the current
        /// tolerance and radius.
        /// </summary>
        private void _AddPoint2(_AddPointStruct str, bool isLast)
        {
            var isNew = str.IsNew;
            var pt = str.Pt;
            var mouseState = str.MouseState;

            if (isNew && _isSmartBrush && _brushHandle == 0)
            {
                CreateMaskHandle(false);
                if (_brushHandle == 0)
                {
                    // Without a handle the sample is dropped.
                    return;
                }

            }
            else if (isNew && (!_isSmartBrush))
            {
                List<Point> point = new List<Point>();
                point.Add(pt);
                _actualPointList.Add(point);
                _isBrushMaskInvert.Add(0);
            }
            else if (!_isSmartBrush && _actualPointList.Count > 0)
            {
                _actualPointList[_actualPointList.Count - 1].Add(pt);
            }

            if (_isSmartBrush)
            {
                GetRelativePoint(ref pt);
                ResetWorkImg();
                var radius = GetRaduis();
                GraphCalculate_SmartSelection_AddRelativePoint(_brushHandle, pt.X, pt.Y, mouseState, MaskCanvas.PreviewView.MaskModel.IsSmartEdge,
                    (int)MaskCanvas.PreviewView.MaskModel.BrushTolerance, (int)radius, 1);
            }

            RefreshDrawing();

            // The canvas is refreshed only for the last sample of a queued burst, which limits
            // full redraws during fast strokes.
            if (isLast)
            {
                MaskCanvas.OnRefreshDrawing();
            }
        }

        /// <summary>
        /// Runs on the worker thread. It reads the view and handle settings on the UI thread,
        /// synchronously through Invoke when needed. Then it copies the reference image off the UI
        /// thread if a new smart-edge stroke needs a handle, and finally runs _AddPoint2 on the UI
        /// thread.
        /// </summary>
        private void _AddPoint(_AddPointStruct str, bool isLast)
        {
            MaskPreviewView view = null;
            double width = 0;
            double height = 0;
            bool isSmart = false;
            bool needCreateHandle = false;
            int tolerance = 0;
            int radius = 0;

            if (Application.Current.Dispatcher.CheckAccess())
            {
                view = MaskCanvas.PreviewView;
                needCreateHandle = NeedCreateHandle(out width, out height, out isSmart, out tolerance, out radius);
            }
            else
            {
                Application.Current.Dispatcher.Invoke(DispatcherPriority.ApplicationIdle,
                new Action(() =>
                {
                    view = MaskCanvas.PreviewView;
                    needCreateHandle = NeedCreateHandle(out width, out height, out isSmart, out tolerance, out radius);
                }));
            }

            // Only the first sample of a stroke can trigger the image copy, and only in smart-edge
            // mode without an existing handle.
            if (str.IsNew && _brushHandle == 0 && needCreateHandle && isSmart)
            {
                BitmapSource img = null;
                IImageSource imageSource = null;
                imageSource = view.GetMaskShapeObjetcDropperImageSource();
                if (imageSource != null)
                {
                    img = view.GetMaskShapeObjetcDropperImage(imageSource);
                }

                if (img == null)
                {
                    view.MaskModel.OnGetGetDropperImage(ref img);
                }

                StrideWorkImageArray(img);
            }

            if (Application.Current.Dispatcher.CheckAccess())
            {
                _AddPoint2(str,isLast);
                return;
            }

            Application.Current.Dispatcher.Invoke(DispatcherPriority.ApplicationIdle,
            new Action(() =>
            {
                _AddPoint2(str,isLast);
            }));
        }

        /// <summary>
        /// Copies pixels into _workImgArray, reallocating at 4 bytes per pixel only when the size
        /// changes or no array exists. The stride comes from the image's own format, and a null
        /// image is ignored.
        /// </summary>
        private void StrideWorkImageArray(BitmapSource img)
        {
            if (img != null)
            {
                if (_curImageSourceHeight != img.PixelHeight || _curImageSourceWidth != img.PixelWidth || _workImgArray == null)
                {
                    _curImageSourceWidth = img.PixelWidth;
                    _curImageSourceHeight = img.PixelHeight;
                    _workImgArray = new byte[_curImageSourceWidth * _curImageSourceHeight * 4];
               }
                int nImageStride = img.PixelWidth * img.Format.BitsPerPixel / 8;
                img.CopyPixels(_workImgArray, nImageStride, 0);
            }
        }

        /// <summary>
        /// Merges an external mask into the smart selection, then refreshes both contour copies and
        /// redraws. It is ignored when no handle exists.
        /// </summary>
        public void AddMaskShape(byte[] pMaskShapeData, int width, int height)
        {
            if (_brushHandle != 0)
            {
                GraphCalculate_SmartSelection_InsertMask(_brushHandle, pMaskShapeData, height, width);
                CalBoundaryList();
                RefreshDrawing();
            }
        }

        /// <summary>
        /// Runs a nested dispatcher loop until the worker clears Continue. The worker's
        /// Dispatcher.Invoke calls need the UI thread to keep dispatching while it waits.
        /// </summary>
        public void WaitForAddPoint()
        {
            //等待add point结束，因为可能页面重新被初始化了
            Dispatcher.PushFrame(_addPointFrame);
        }

        public void AddPoint(Point point, bool isNew, int mouseState)
        {
            // Continue is set under the same lock the worker uses for its empty check, so the two
            // stay consistent.
            lock (_addPointList)
            {
                _addPointFrame.Continue = true;
                _addPointList.Add(new _AddPointStruct() { Brush = this, Pt = point, IsNew = isNew, MouseState = mouseState });
            }
        }

        /// <summary>
        /// Converts the UI brush radius to content pixels by the ratio of the square roots of the
        /// two areas. For example, radius 20, a 960×540 preview and 1920×1080 content give
        /// 20/720*1440 = 40.
        /// </summary>
        private double GetRaduis()
        {
            Size compositeSize = GetPreviewContentSize();
            Size contentSize = GetContentSize();

            double radius = MaskCanvas.PreviewView.MaskModel.BrushRadius;
            radius = radius / Math.Sqrt(compositeSize.Width * compositeSize.Height) * Math.Sqrt(contentSize.Width * contentSize.Height);
            return radius;
        }

        /// <summary>
        /// A new eraser stroke records the current group position; later samples extend the last
        /// stroke. Each call re-renders all eraser strokes and subtracts them from the native
        /// selection through the current _brushHandle.
        /// </summary>
        public void AddEraserPoint(Point point, bool isNew)
        {
            if (isNew)
            {
                List<Point> point1 = new List<Point>();
                point1.Add(point);
                _actualEraserPointList.Add(point1);

                double groupX = 0;
                double groupY = 0;
                GetSelectedGroupPosXY(ref groupX, ref groupY);

                _eraserGroupXList.Add(groupX);
                _eraserGroupYList.Add(groupY);
            }
            else if (_actualEraserPointList.Count > 0)
            {
                _actualEraserPointList[_actualEraserPointList.Count - 1].Add(point);
            }
            //画擦除
            DrawEraser();
            RefreshDrawing();
        }

        /// <summary>
        /// Renders the eraser strokes into a one-channel, preview-sized mask and removes that
        /// region from the smart selection.
        /// </summary>
        private void DrawEraser()
        {
            byte[] eraserBuf = GetEraserImageData();
            Size previewSize = GetPreviewContentSize();
            int width = (int)previewSize.Width;
            int height = (int)previewSize.Height;
            GraphCalculate_SmartSelection_RemoveMask(_brushHandle, eraserBuf, height, width);
        }

        /// <summary>
        /// Order matters here. Radius percents and the eraser percent path are refreshed from
        /// canvas data before the blob is built. The blob is then rendered to BGRA, and its alpha
        /// channel is extracted into _buffer. Returns null on a zero-sized preview.
        /// </summary>
        private byte[] GetEraserImageData()
        {
            Size previewSize = GetPreviewContentSize();
            int width = (int)previewSize.Width;
            int height = (int)previewSize.Height;
            if (width == 0 || height == 0)
            {
                return null;
            }

            CalcRadiusPercentList(_eraserAxisXList, _eraserAxisYList, ref _eraserAxisXPercentList,
            ref _eraserAxisYPercentList, _sizeX, _sizeY);

            GetEraserPathPoint();

            byte[] data = GetEraserData();

            _featherData.ResizeBuf(width, height);
            GraphCalculate_MaskTools_SurroundFeather(height, width, (int)GraphCalculate_MaskTools_SurroundFeather_GraphMode.OnAllGraph, data.ToArray(), _featherData.Buf, true, 0, 0, null, null);

            _buffer.ResizeBuf(width, height, 1);
            GraphCalculate_MaskTools_GetAlphaChannels(height, width, _featherData.Buf, _buffer.Buf);
            return (_buffer.Buf);
        }

        /// <summary>
        /// Finishes drawing only once, because later calls see IsCompleteGraph already set. Smart
        /// brushes become polygon data and release their native handle. Plain brushes compute their
        /// box, position and size, then save and redraw.
        /// </summary>
        public void DrawEnd()
        {
            if (!IsCompleteGraph)
            {
                IsCompleteGraph = true;
                if (_isSmartBrush)
                {
                    DrawEndSmartBrush();
                    DestoryBrushHandle();
                }
                else
                {
                    // RefreshRectFrame must come before CalcPosAndSize, which reads the new
                    // corners 0 and 2.
                    RefreshRectFrame();
                    CalcPosAndSize();
                    AsynToProperty();
                    RefreshDrawing();
                }
            }
        }

        /// <summary>
        /// If a multi-polygon is being edited, the brush is removed and its contours replace that
        /// polygon's graphics. Otherwise a non-empty result becomes a new MultiPolygon, added and
        /// selected at the end of the canvas list. An empty result just removes the brush.
        /// </summary>
        public void DrawEndSmartBrush()
        {
            int index = -1;
            var curGraph = MaskCanvas.GetCurEditGraph(ref index);
            GraphBase selected = MaskCanvas.GetSelectGraph();
            if (selected != null && selected is MaskGraphBrush)
            {
                // Restores the canvas contours from the saved percent path before they are copied
                // out.
                GetActualPoint(ref _actualBoundaryPointList, _pathBoundaryPointList);
                MaskGraphBrush mskbrush = selected as MaskGraphBrush;

                if (curGraph != null && curGraph is MaskGraphMultiPolygon && index != -1)
                {
                    MaskCanvas.RemoveGraphics(mskbrush);
                    MaskCanvas.SelectGraph(index);
                    // For each contour this passes whether it is the last and whether it is the
                    // first.
                    for (int i = 0; i < BoundaryPointList.Count; i++)
                    {
                        (curGraph as MaskGraphMultiPolygon).ReplaceGraphics(BoundaryPointList[i]
                            , i == BoundaryPointList.Count - 1, i == 0);
                    }
                    // Both native handles are released after the contours have been copied into
                    // the polygon.
                    mskbrush.DestoryBrushHandle();

                    // 删除正在使用的魔棒时，会把相关组件注销
                    (curGraph as MaskGraphMultiPolygon).DestoryGraphHandle();

                    return;
                }

                if (_actualBoundaryPointList.Count != 0)
                {
                    // 在scrubbing运动中画完了魔棒时，把创建的新组件添加到组里
                    IOperatorPropertyHelper operatorPropertyHelper = PublicInterface.Get<IOperatorPropertyHelper>();
                    IOperatorProperty multiProperty =
                                operatorPropertyHelper.GetOperatorByID(MaskShapeGuid.MaskShapeOperatorID_MultiPolygon);
                    multiProperty = MaskCanvas.AsyncSubPropName(multiProperty);
                    // The new polygon gets segmentation tracking enabled, and this brush records
                    // the same flag.
                    multiProperty = MaskCanvas.SetIsSegmentationTrackEnable(multiProperty, true);
                    _IsSegmentationTrackEnable = 1;
                    MaskGraphMultiPolygon multiGraph = new
                    MaskGraphMultiPolygon(MaskCanvas, multiProperty, MaskCanvas.EffectPosition, MaskCanvas.EffectDuraiont);
                    multiGraph.OrignalGraphType = 3;// MaskEffctGraphType.Brush;
                    multiGraph.AddGraphicsOnly(_actualBoundaryPointList);
                    MaskCanvas.RemoveGraphics(mskbrush);
                    MaskCanvas.AddGraph(multiGraph);
                    MaskCanvas.SelectGraph(MaskCanvas.GraphCount - 1);
                    //保证正确的组件是展开的
                    MaskCanvas.SetUpdateCurGroupPositionIsExpended();
                }
                else
                {
                    MaskCanvas.RemoveGraphics(mskbrush);
                }
            }
        }


        /// <summary>
        /// Drops the eraser pixel radii and percent path; the canvas eraser strokes in
        /// _actualEraserPointList stay. It then re-reads smart contours and saves.
        /// </summary>
        public void RefreshGraph()
        {
            _eraserAxisXList.Clear();
            _eraserAxisYList.Clear();
            _pathEraserPointList.Clear();

            if (_isSmartBrush)
            {
                CalBoundaryList();
            }
            AsynToProperty();
        }

        /// <summary>
        /// Calls after the handle is reset to 0 do nothing.
        /// </summary>
        public void DestoryBrushHandle()
        {
            if (_brushHandle != 0)
            {
                GraphCalculate_SmartSelection_Destroy(_brushHandle);
                _brushHandle = 0;
            }
        }

        public BitmapSource GetFeatherImage(bool isFilled = true)
        {
            // Returns null when the shape is hidden, scrubbing is on, a plain brush has no
            // strokes, or the preview is empty.
            if ((!IsDisplayEffect) || MaskCanvas.PreviewView.MaskModel.IsScrubbing)
            {
                return null;
            }

            if (!_isSmartBrush && _actualPointList.Count == 0)
            {
                return null;
            }
            int width = 0;
            int height = 0;

            Size previewSize = GetPreviewContentSize();
            width = (int)previewSize.Width;
            height = (int)previewSize.Height;

            if (width == 0 || height == 0)
            {
                return null;
            }

            _previewWidth = width;
            _previewHeight = height;
            _brushSample.ResizeBuf(_previewWidth, _previewHeight);
            _unionSample.ResizeBuf(_previewWidth, _previewHeight);

            if (!_isSmartBrush)
            {
                // A filled request first rebuilds pixel radii and canvas points from the saved
                // percents. The outline pass used while drawing keeps the live canvas points.
                if (isFilled)
                {
                    CalcRadiusActualList(ref _brushAxisXList, ref _brushAxisYList, _brushAxisXPercentList,
                        _brushAxisYPercentList, _sizeX, _sizeY);
                    GetActualPoint(ref _actualPointList, _pathPointList);
                }

                // The percent path and radius percents are then refreshed from canvas data and
                // packed with GetPData for the native renderer.
                GetPathPoint(_actualPointList, ref _pathPointList);

                CalcRadiusPercentList(_brushAxisXList, _brushAxisYList, ref _brushAxisXPercentList,
                    ref _brushAxisYPercentList, _sizeX, _sizeY);

                byte[] data = GetPData(_pathPointList, _brushAxisXPercentList, _brushAxisYPercentList, _isBrushMaskInvert, _isInvertEnable, _groupX, _groupY);
                GraphCalculate_MaskTools_SurroundFeather(height, width, (int)GraphCalculate_MaskTools_SurroundFeather_GraphMode.OnAllGraph, data.ToArray(), _unionSample.Buf, true, 0, 0, null, null);
               
                if (!isFilled)
                {
                    GraphCalculate_MaskTools_Getboundary(height, width, _unionSample.Buf, _unionSample.Buf, null);
                }
                // Four bytes per BGRA pixel, so the stride is width * 4.
                int nImageStride = width * 4;
                return BitmapSource.Create(width, height, 96, 96, PixelFormats.Bgra32, null, _unionSample.Buf, nImageStride);
            }

            // _isImageFilled forces the filled smart mask even for outline requests.
            isFilled = isFilled || _isImageFilled;
            GraphCalculate_SmartSelection_GetMask(_brushHandle, _brushSample.Buf, _brushSample.Height, _brushSample.Width, _channel, isFilled, null);
            return BitmapSource.Create(width, height, 96, 96, _pixelFormat, null, _brushSample.Buf, _brushSample.Stride);
        }
        /// <summary>
        /// Uses the same header layout as GetPData, but with an identity transform: position 0,
        /// size 100, rotation and feather 0, first group pair 0. The second pair is the group's
        /// shift since drawing, and the invert switch is 0; strokes carry no invert flag.
        /// </summary>
        private byte[] GetEraserData()
        {
            Size previewSize = GetPreviewContentSize();
            int width = (int)previewSize.Width;
            int height = (int)previewSize.Height;

            List<byte> temList = new List<byte>();
            temList.AddRange(BitConverter.GetBytes((float)0)); //x
            temList.AddRange(BitConverter.GetBytes((float)0)); //y
            temList.AddRange(BitConverter.GetBytes((float)100)); //sx
            temList.AddRange(BitConverter.GetBytes((float)100)); //sy
            temList.AddRange(BitConverter.GetBytes(0));
            temList.AddRange(BitConverter.GetBytes(0));
            temList.AddRange(BitConverter.GetBytes(width));
            temList.AddRange(BitConverter.GetBytes(height));
            temList.AddRange(BitConverter.GetBytes((float)0));
            temList.AddRange(BitConverter.GetBytes((float)0));
            double posX = 0, posY = 0;
            GetSelectedGroupPosXY(ref posX, ref posY);
            temList.AddRange(BitConverter.GetBytes((float)((_groupX - posX) * 100))); //绘制橡皮时已考虑指挥移动，无需再次考虑指挥的作用
            temList.AddRange(BitConverter.GetBytes((float)((_groupY - posY) * 100)));
            temList.AddRange(BitConverter.GetBytes(0));

            temList.AddRange(BitConverter.GetBytes(_pathEraserPointList.Count));
            for (int i = 0; i < _pathEraserPointList.Count; i++)
            {
                temList.AddRange(BitConverter.GetBytes((float)_eraserAxisXPercentList[i]));
                temList.AddRange(BitConverter.GetBytes((float)_eraserAxisYPercentList[i]));
                temList.AddRange(BitConverter.GetBytes(_pathEraserPointList[i].Count));
                for (int j = 0; j < _pathEraserPointList[i].Count; j++)
                {
                    temList.AddRange(BitConverter.GetBytes((float)_pathEraserPointList[i][j].X));
                    temList.AddRange(BitConverter.GetBytes((float)_pathEraserPointList[i][j].Y));
                }
            }
            return temList.ToArray();
        }
        /// <summary>
        /// Packs the plain brush for native rendering. The header has position and size times 100
        /// (Y negated), rotation and feather as truncated ints, preview size, the given and current
        /// group positions, and the invert switch. For example, _rotate -30.7 is written as -30.
        /// Each stroke adds its radii, points and, if invertList is given, its flag.
        /// </summary>
        private byte[] GetPData(List<List<Point>> pathList, List<double> axisXList, List<double> axisYList, List<int> invertList
            , int isInvertEnable, double groupX, double groupY)
        {
            Size previewSize = GetPreviewContentSize();
            int width = (int)previewSize.Width;
            int height = (int)previewSize.Height;
            List<byte> temList = new List<byte>();

            temList.AddRange(BitConverter.GetBytes((float)(_positionX * 100)));
            temList.AddRange(BitConverter.GetBytes((float)(-_positionY * 100)));
            temList.AddRange(BitConverter.GetBytes((float)(_sizeX * 100)));
            temList.AddRange(BitConverter.GetBytes((float)(_sizeY * 100)));
            temList.AddRange(BitConverter.GetBytes((int)_rotate));
            temList.AddRange(BitConverter.GetBytes((int)_feather));
            temList.AddRange(BitConverter.GetBytes(width));
            temList.AddRange(BitConverter.GetBytes(height));
            temList.AddRange(BitConverter.GetBytes((float)(groupX * 100)));
            temList.AddRange(BitConverter.GetBytes((float)(groupY * 100)));
            double posX = 0, posY = 0;
            GetSelectedGroupPosXY(ref posX, ref posY);
            temList.AddRange(BitConverter.GetBytes((float)(posX * 100)));
            temList.AddRange(BitConverter.GetBytes((float)(posY * 100)));
            temList.AddRange(BitConverter.GetBytes(isInvertEnable));
            temList.AddRange(BitConverter.GetBytes(pathList.Count));
            for (int i = 0; i < pathList.Count; i++)
            {
                temList.AddRange(BitConverter.GetBytes((float)axisXList[i]));
                temList.AddRange(BitConverter.GetBytes((float)axisYList[i]));
                temList.AddRange(BitConverter.GetBytes(pathList[i].Count));
                for (int j = 0; j < pathList[i].Count; j++)
                {
                    temList.AddRange(BitConverter.GetBytes((float)pathList[i][j].X));
                    temList.AddRange(BitConverter.GetBytes((float)pathList[i][j].Y));
                }
                if (invertList != null)
                {
                    temList.AddRange(BitConverter.GetBytes(invertList[i]));
                }
            }
            return temList.ToArray();
        }

        /// <summary>
        /// Derives position and size from corners 0 and 2, relative to the canvas center and
        /// preview size, rounded to three decimals. For example, a 1000-wide canvas, 800 preview
        /// and corners at x 400 and 800 give position (600-500)/800 = 0.125 and size 400/800 = 0.5.
        /// </summary>
        private void CalcPosAndSize(bool needCalcSize = true)
        {
            Point center = new Point((_rectPointList[0].X + _rectPointList[2].X) / 2, (_rectPointList[0].Y + _rectPointList[2].Y) / 2);
            Point tl = _rectPointList[0];
            Point br = _rectPointList[2];
            Size previewSize = GetPreviewContentSize();
            Point realCenter = new Point((MaskCanvas).ActualWidth / 2, (MaskCanvas).ActualHeight / 2);
            _positionX = Math.Round((center.X - realCenter.X) / previewSize.Width, 3);
            _positionY = Math.Round((center.Y - realCenter.Y) / previewSize.Height, 3);

            if (needCalcSize)
            {
                _sizeX = Math.Round((br.X - tl.X) / previewSize.Width, 3);
                _sizeY = Math.Round((br.Y - tl.Y) / previewSize.Height, 3);
            }
        }

        /// <summary>
        /// Canvas to percent: moves each point into preview-content space, then expresses it
        /// relative to the current box position and size. It needs position and size to be current;
        /// GetActualPoint is the inverse.
        /// </summary>
        private void GetPathPoint(List<List<Point>> pointList, ref List<List<Point>> pathList)
        {
            pathList.Clear();
            for (int i = 0; i < pointList.Count; i++)
            {
                List<Point> point = new List<Point>();
                for (int j = 0; j < pointList[i].Count; j++)
                {
                    Size previewSize = GetPreviewContentSize();
                    Point alteredPoint = ConvertCanvasToPreviewContent(false, pointList[i][j]);
                    Point pathPoint = GraphicsHelper.ConvertToPercentPoint(alteredPoint,
                        _positionX, _positionY, _sizeX, _sizeY, previewSize.Width, previewSize.Height);
                    point.Add(pathPoint);
                }
                pathList.Add(point);
            }
        }

        /// <summary>
        /// Eraser points are stored against the whole preview (position 0, size 1) rather than the
        /// box. The group offset in pixels is added back first.
        /// </summary>
        private void GetEraserPathPoint()
        {
            _pathEraserPointList.Clear();
            for (int i = 0; i < _actualEraserPointList.Count; i++)
            {
                List<Point> point = new List<Point>();
                for (int j = 0; j < _actualEraserPointList[i].Count; j++)
                {
                    Size previewSize = GetPreviewContentSize();
                    Point alteredPoint = ConvertCanvasToPreviewContent(false, _actualEraserPointList[i][j]);
                    alteredPoint.X += _groupX * previewSize.Width;
                    alteredPoint.Y += _groupY * previewSize.Height;
                    Point pathPoint = GraphicsHelper.ConvertToPercentPoint(alteredPoint,
                        0, 0, 1, 1, previewSize.Width, previewSize.Height);
                    point.Add(pathPoint);
                }
                _pathEraserPointList.Add(point);
            }
        }

        /// <summary>
        /// Percent to canvas: clears pointList and rebuilds it from pathList with the current box,
        /// then converts from preview-content to canvas space.
        /// </summary>
        private void GetActualPoint(ref List<List<Point>> pointList, List<List<Point>> pathList)
        {
            pointList.Clear();
            for (int i = 0; i < pathList.Count; i++)
            {
                List<Point> point = new List<Point>();
                for (int j = 0; j < pathList[i].Count; j++)
                {
                    Size previewSize = GetPreviewContentSize();
                    Point tempPoint = GraphicsHelper.ConvertToAxisPoint(pathList[i][j],
                        _positionX, _positionY, _sizeX, _sizeY, previewSize.Width, previewSize.Height);
                    tempPoint = ConvertCanvasToPreviewContent(true, tempPoint);
                    point.Add(tempPoint);
                }
                pointList.Add(point);
            }
        }

        /// <summary>
        /// Rotates each stored corner by -_rotate radians about the box center. Returns null when
        /// fewer than three corners exist, which GetHandle checks.
        /// </summary>
        private List<Point> GetRectPointAfterRotate()
        {
            List<Point> rect = new List<Point>();
            if (_rectPointList.Count < 3)
            {
                return null;
            }
            double rotateRad = _rotate / 180 * Math.PI;
            double centerX = (_rectPointList[0].X + _rectPointList[2].X) / 2;
            double centerY = (_rectPointList[0].Y + _rectPointList[2].Y) / 2;
            Point center = new Point(centerX, centerY);
            for (int i = 0; i < _rectPointList.Count; i++)
            {
                Point temp = GraphicsHelper.RotatePoint(_rectPointList[i], -rotateRad, center);
                rect.Add(temp);
            }
            return rect;
        }

        /// <summary>
        /// Largest X or Y pixel radius over all brush strokes, or 0 with no strokes. It indexes the
        /// Y list with the X list's indices.
        /// </summary>
        private double GetMaxBrushRadius()
        {
            if (_brushAxisXList.Count == 0)
            {
                return 0;
            }
            double maxRadius = Math.Max(_brushAxisXList[0], _brushAxisYList[0]);
            for (int i = 1; i < _brushAxisXList.Count; i++)
            {
                maxRadius = Math.Max(maxRadius, Math.Max(_brushAxisXList[i], _brushAxisYList[i]));
            }
            return maxRadius;
        }

        /// <summary>
        /// Plain mode toggles only the last stroke's flag between 0 and 1, then saves. Smart mode
        /// inverts the native selection, reloads the work image, and refreshes the contours, saved
        /// path and canvas data.
        /// </summary>
        public void InvertBrushMask()
        {
            if (!_isSmartBrush)
            {
                if (_isBrushMaskInvert.Count > 0)
                {
                    int i = _isBrushMaskInvert.Count - 1; //因为目前笔刷是多组合成的一个组件，因此需要知道那组笔刷需要进行反转，需要知道选择的轨迹点索引
                    _isBrushMaskInvert[i] = 1 - _isBrushMaskInvert[i];
                    AsynToProperty();
                }
                return;
            }
            if (_brushHandle != 0)
            {
                GraphCalculate_SmartSelection_Invert(_brushHandle);
                IsNeedResetWorkImg = true;
                ResetWorkImg();
                GetFeatherImage(false);
                RefreshGraph();
                UpdateGraph();
            }
        }
        /// <summary>
        /// Returns the raw fields: fractions, with Y and rotation in the internal sign convention
        /// rather than the document's.
        /// </summary>
        public void GetGraphProperty(ref double positionX, ref double positionY, ref double sizeX, ref double sizeY,
            ref double rotate)
        {
            positionX = _positionX;
            positionY = _positionY;
            sizeX = _sizeX;
            sizeY = _sizeY;
            rotate = _rotate;
        }

        /// <summary>
        /// True only when no pixel of BrushImg has a non-zero alpha byte, which is offset 3 of each
        /// 4-byte pixel. It is false when BrushImg is null. Pixels are copied into _pixels sized to
        /// the preview, so BrushImg is read at preview dimensions.
        /// </summary>
        public bool IsErasedWholeImage()
        {
            if (BrushImg == null)
            {
                return false;
            }
            Size previewSize = GetPreviewContentSize();
            int width = (int)previewSize.Width;
            int height = (int)previewSize.Height;
            int nImageStride = BrushImg.PixelWidth * BrushImg.Format.BitsPerPixel / 8;
            _pixels.ResizeBuf(width, height);
            BrushImg.CopyPixels(_pixels.Buf, nImageStride, 0);
            for (int y = 0; y < height; ++y)
            {
                int offset = y * width;
                for (int x = 0; x < width; ++x)
                {
                    if (_pixels.Buf[((offset + x) * 4) + 3] > 0)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        #endregion
    }
}
