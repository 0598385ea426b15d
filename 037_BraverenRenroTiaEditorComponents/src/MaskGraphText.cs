/*
 * Keeps a text mask on the mask editing canvas as four unrotated corner points in canvas pixels,
 * plus normalized position, size and a rotation angle, and converts between the two forms. Values
 * read from the operator property become fields in GetParameterFromIOP and corners in
 * RefreshRectList. Mouse edits in Move and MoveHandleTo change the corners, CalcPosAndSize derives
 * the normalized values from them, and AsynToProperty writes everything back as keyframes at
 * _position. Drawing renders the text through the native GraphCalculate routine into a Bgra32
 * bitmap, then overlays handles and a dashed outline. _rectPointList must hold four points in tl,
 * tr, br, bl order before any hit, handle or draw call; the constructor fills it first.
 */
#region using

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using System.Windows.Input;
using System.Xml;
using System.Runtime.InteropServices;
using System.Windows.Media.Imaging;
using System.IO;
using PublicInterface = Braveren.AppFramework.PublicInterface;

#endregion

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// MaskGraphText
    /// </summary>
    class MaskGraphText : MaskGraphBase
    {
        #region Data Members
        /// <summary>
        /// Offset of the rectangle centre from the canvas centre, as a fraction of the preview
        /// content size. _positionY has the opposite sign to the stored parameter, so it grows
        /// downward like screen Y. For example, parameter X = 25 with a preview 800 px wide gives
        /// 0.25, which is 200 px right of centre.
        /// </summary>
        private double _positionX;
        private double _positionY;
        /// <summary>
        /// Width and height as fractions of the preview size; a parameter of 100 gives 1.0, which
        /// fills the preview.
        /// </summary>
        private double _sizeX = 1;
        private double _sizeY = 1;
        /// <summary>
        /// Kept in the parameter's own units without the /100 scaling, and passed last to the
        /// native routine as a float.
        /// </summary>
        private double _size = 100;
        /// <summary>
        /// Angle in degrees, stored with the opposite sign to MaskParameterID_RotateID; it is
        /// negated on read and on write.
        /// </summary>
        private double _rotate;
        /// <summary>
        /// The minimum distance a dragged corner keeps from the centre is the larger of these two
        /// values per axis. A preview 800 px wide gives 8 px; one 150 px wide gives 1.5, so the 2
        /// px floor applies. Because the limit is measured from the centre, the smallest full side
        /// is twice this value.
        /// </summary>
        private const double _minRectangleSize = 2.0;
        private const double _minRectangleSizeRatio = 0.01;
        /// <summary>
        /// Corners in the order top-left, top-right, bottom-right, bottom-left, unrotated. Indices
        /// 0 and 2 are opposite corners, so their midpoint is the centre used by every rotation and
        /// size calculation.
        /// </summary>
        private List<Point> _rectPointList = new List<Point>();
        private string _text = StringTranslator.GetString("MaskEditor.MaskGraphText.TitleDefaultText");
        private bool _isBold;
        private bool _isItalic;
        private bool _isUnderline;
        private TextAlignTypes _align = TextAlignTypes.Center;
        private TextFlowTypes _flow = TextFlowTypes.LeftToRightTopToBottom;
        /// <summary>
        /// Font name; it is serialized into the path XML and packed, length-prefixed, into the
        /// native parameter block.
        /// </summary>
        private string _fontStyle = "Times New Roman";
        private int _fontSize = 72;
        /// <summary>
        /// The bitmap most recently produced by DrawText.
        /// </summary>
        private BitmapSource _textImage;
        #endregion
        /// <summary>
        /// The native routine fills pFeatherData with pixel data built from the packed parameters
        /// in pData. GetTextImage passes a buffer of 4 bytes per pixel and reads it back as Bgra32
        /// rows of nCols pixels.
        /// </summary>
        [DllImport("GraphCalculate.dll")]
        public static extern bool GraphCalculate_MaskTools_SurroundFeather(
            int nRows, int nCols, int graphMode, byte[] pData, byte[] pFeatherData, bool isFilled,
            int nImageRows, int nImageCols,byte[] pInImageData);
        #region Constructor
        /// <summary>
        /// initial MaskGraphText
        /// </summary>
        /// <param name="parent">The DrawingCanvasBase which hosts this MaskBase object.</param>
        /// <param name="iop">operator data</param>
        /// <param name="position">position of the keyframe</param>
        /// <param name="duration">duration of the graph</param>
        /// <param name="isCompleteGraph">operator exist or not</param>
        public MaskGraphText(DrawingCanvasBase parent, IOperatorProperty iop, MTime position, MTime duration, bool isCompleteGraph)
            : base(parent)
        {
            _iop = iop;
            // The operator's duration is set to the graph's effect duration before any keyframes
            // are written.
            _iop.Duration = duration;
            _position = position;
            _effectDuration = duration;
            // Starts with a rectangle covering the whole preview, so the derived position is 0 and
            // the size is 1 before the first write.
            InitRectList();
            // Set before AsynToProperty so that the CompleteID keyframe carries the caller's flag.
            IsCompleteGraph = isCompleteGraph;
            // Writes the full initial parameter set as keyframes at the given position.
            AsynToProperty();
        }
        #endregion
        #region Public Methods

        /// <summary>
        /// Draws this object on the screen.
        /// </summary>
        public override void Draw(DrawingContext drawingContext)
        {
            DrawText(drawingContext);
        }

        /// <summary>
        /// when canvas changed , refresh grahp
        /// </summary>
        /// <param name="sizeInfo"></param>
        public override void OnDrawCanvasSizeChanged(SizeChangedInfo sizeInfo)
        {
            // Pixel corners depend on the canvas size, so they are rebuilt from the unchanged
            // normalized values.
            UpdateGraph();
        }
        /// <summary>
        /// refresh graph
        /// </summary>
        public override void UpdateGraph()
        {
            // Corners are rebuilt before redrawing, so the drawing uses the current geometry.
            RefreshRectList();
            RefreshDrawing();
        }
        /// <summary>
        /// get parameter from iop
        /// </summary>
        protected override void GetParameterFromIOP()
        {
            // Parameters are stored as percentages and divided by 100 here. The defaults (position
            // 0, size 100) give a rectangle centred on the preview and filling it.
            _positionX = GetValue<double>(EffectGuidParameterIDs.MaskParameterID_PositionXID, 0) / 100.0;
            // The Y parameter is negated so that positive stored values move the mask up on
            // screen.
            _positionY = -GetValue<double>(EffectGuidParameterIDs.MaskParameterID_PositionYID, 0) / 100.0;
            _sizeX = GetValue<double>(EffectGuidParameterIDs.MaskParameterID_SizeXID, 100) / 100.0;
            _sizeY = GetValue<double>(EffectGuidParameterIDs.MaskParameterID_SizeYID, 100) / 100.0;
            // Unlike the other sizes, this value is not divided by 100.
            _size = GetValue<double>(EffectGuidParameterIDs.MaskParameterID_SizeID, 100);
            _rotate = -GetValue<double>(EffectGuidParameterIDs.MaskParameterID_RotateID, 0);
            // The completion flag is stored as an int; any nonzero value reads as true.
            IsCompleteGraph = Convert.ToBoolean(GetValue<int>(EffectGuidParameterIDs.MaskParameterID_CompleteID, 0));
            IsDisplayEffect = GetValue<bool>(OperatorIDs.MaskGraphCommonID_IsDisplayEffect, true);
            // The path parameter holds the text and its style as serialized XML. ArrayToPath
            // leaves the text fields as they were when the data is null, empty or not valid XML.
            byte[] array = GetValue<byte[]>(EffectGuidParameterIDs.MaskParameterID_PathID);
            ArrayToPath(array);
            // Corners are rebuilt from the normalized values just loaded, so hit tests and drawing
            // match the parameters.
            RefreshRectList();
        }

        /// <summary>
        /// check if selected
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public override bool Contains(Point point)
        {
            // The test uses the rotated corners, so hits follow the box as it appears on screen
            // rather than its unrotated frame.
            List<Point> list = GetRectListAfterRotate();
            return GraphicsHelper.Containsfunc(list, point);
        }

        /// <summary>
        /// Gets the number of handles used to manipulate this object.
        /// </summary>
        /// <value>The number of handles.</value>
        public override int HandleCount
        {
            get
            {
                // Four corner handles plus one rotate handle; MakeHitTest and DrawRect loop over
                // handles 1 through this count.
                return 5;
            }
        }

        /// <summary>
        /// Gets the handle with the specified number.
        /// </summary>
        ///<param name="handleNumber">The 1-based index of the handle to retrieve.</param>
        ///<returns>The handle with the specified index.</returns>
        public override Point GetHandle(int handleNumber)
        {
            // Handles come from the rotated corners, so they sit on the visible box. Handle
            // numbers that match no case return (0,0).
            List<Point> list = GetRectListAfterRotate();
            Point tl = list[0];
            Point tr = list[1];
            Point br = list[2];
            Point bl = list[3];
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
                case GraphHandleNumber.Graph_Rotate:
                    // startHandl is the midpoint of the top edge and endHandl is the midpoint of
                    // the tl–br diagonal, which is the centre. The unit vector from centre to top
                    // edge, scaled to 10 px, places the rotate handle 10 px beyond the top edge.
                    // For example, an unrotated box from (0,0) to (100,50) gives (50,0) and
                    // (50,25), a vector (0,-10), and a handle at (50,-10).
                    Point startHandl = new Point((tl.X + tr.X) / 2, (tl.Y + tr.Y) / 2);
                    Point endHandl = new Point((tl.X + br.X) / 2, (tl.Y + br.Y) / 2);
                    Vector vector = startHandl - endHandl;
                    vector.Normalize();

                    vector.X *= 10;
                    vector.Y *= 10;
                    return startHandl + vector;
                default:
                    return new Point(0, 0);
            }

        }

        /// <summary>
        /// Hit testing.
        /// </summary>
        /// <remarks>
        /// Return value is:
        /// <list type="bullet">
        /// <item>-1 - no hit</item>
        /// <item>0 - hit anywhere</item>
        /// <item>1 thru <see cref="HandleCount"/> - hit handle (index + 1)</item>
        /// </list>
        /// </remarks>
        ///<param name="point">The point to test.</param>
        ///<returns>The result of hit-testing.</returns>
        public override BraverenDrawHitResultStruct MakeHitTest(Point point)
        {
            BraverenDrawHitResultStruct braverenDrawHitResult = new BraverenDrawHitResultStruct();
            // Handles are tested before the body, in order 1 to 5, so a handle lying over the body
            // wins and the first matching handle is reported.
            for (int handle = 1; handle <= HandleCount; handle++)
            {
                Rect handleRect = GetHandleRectangle(handle);
                if (handleRect.Contains(point))
                {
                    braverenDrawHitResult.Result = HitResult.Handle;
                    braverenDrawHitResult.HitHandleNumber = handle;
                    return braverenDrawHitResult;
                }
            }

            // For a body hit, HitHandleNumber keeps its default value.
            if (this.Contains(point))
            {
                braverenDrawHitResult.Result = HitResult.Body;
                return braverenDrawHitResult;
            }
            else
            {
                return new BraverenDrawHitResultStruct() { Result = HitResult.None };
            }
        }

        /// <summary>
        /// Calculates position and size from the rectangle points
        /// </summary>
        private void CalcPosAndSize()
        {
            
            // Uses the unrotated corners, so the sizes are measured in the box's own frame and
            // rotation does not change them. For example, with a canvas of 1000x600, a preview of
            // 800x450, tl (300,150) and br (700,375): the centre is (500,262.5), so posX = 0, posY
            // = -37.5/450 → -0.083, and sizeX = sizeY = 0.5.
            Point center = new Point((_rectPointList[0].X + _rectPointList[2].X) / 2,
                (_rectPointList[0].Y + _rectPointList[2].Y) / 2);
            Point p1 = _rectPointList[0];
            Point p2 = _rectPointList[2];
            Size previewSize = GetPreviewContentSize();
            Point previewCenter = new Point(
              MaskCanvas.ActualWidth / 2, MaskCanvas.ActualHeight / 2);
            // Rounding to 3 decimals makes the stored percentages carry one decimal place, for
            // example -8.3. Rebuilding the corners from them can shift them by up to 0.0005 of the
            // preview size.
            _positionX = Math.Round((center.X - previewCenter.X) / previewSize.Width, 3);
            _positionY = Math.Round((center.Y - previewCenter.Y) / previewSize.Height, 3);
            _sizeX = Math.Round((p2.X - p1.X) / previewSize.Width, 3);
            _sizeY = Math.Round((p2.Y - p1.Y) / previewSize.Height, 3);

        }

        /// <summary>
        /// Move 
        /// </summary>
        /// <param name="deltaX"></param>
        /// <param name="deltaY"></param>
        public override void Move(double deltaX, double deltaY)
        {
            // Shifting all four corners moves the centre with them, so the rotation about the
            // centre is unchanged.
            for (int i = 0; i < _rectPointList.Count; i++)
            {
                _rectPointList[i] = new Point(_rectPointList[i].X + deltaX, _rectPointList[i].Y + deltaY);
            }
            // Must run before AsynToProperty; otherwise the old position would be written.
            CalcPosAndSize();
            AsynToProperty();
            RefreshDrawing();
        }

        /// <summary>
        /// move handle to point
        /// </summary>
        /// <param name="point"></param>
        /// <param name="handleNumber"></param>
        /// <returns>a GraphBase which back frame</returns>
        public override GraphBase MoveHandleTo(Point point, ref int handleNumber)
        {
            // Handle 0 means a body drag, and the point is treated as a delta, not an absolute
            // position. Every path returns null.
            if (handleNumber == 0)
            {
                Move(point.X, point.Y);
                return null;
            }
            // Converts degrees to radians for RotatePoint.
            double rotate = _rotate / 180 * Math.PI;
            GraphHandleNumber handle = (GraphHandleNumber)handleNumber;
            Size previewSize = GetPreviewContentSize();

            Point center = new Point((_rectPointList[0].X + _rectPointList[2].X) / 2,
                (_rectPointList[0].Y + _rectPointList[2].Y) / 2);
            Point tl = _rectPointList[0];
            Point tr = _rectPointList[1];
            Point br = _rectPointList[2];
            Point bl = _rectPointList[3];
            // The pointer is rotated with the opposite sign to the one GetRectListAfterRotate
            // uses, so the clamps below compare it against the centre in the unrotated frame where
            // the corners are stored.
            Point curHandlPoint = GraphicsHelper.RotatePoint(point, rotate, center);
            // See the fields above: the larger of 2 px and 1% of the preview dimension.
            double minRectangleSizeX = _minRectangleSizeRatio * previewSize.Width < _minRectangleSize ? _minRectangleSize : _minRectangleSizeRatio * previewSize.Width;
            double minRectangleSizeY = _minRectangleSizeRatio * previewSize.Height < _minRectangleSize ? _minRectangleSize : _minRectangleSizeRatio * previewSize.Height;
            switch (handle)
            {
                case GraphHandleNumber.Graph_TopLeft:
                    // Keeps the top-left handle at least the minimum distance left of and above
                    // the centre. For example, with centre (500,300), a minimum of 8 and pointer
                    // (495,310), the point becomes (492,292).
                    if (curHandlPoint.X > center.X - minRectangleSizeX)
                    {
                        curHandlPoint.X = center.X - minRectangleSizeX;
                    }
                    if (curHandlPoint.Y > center.Y - minRectangleSizeY)
                    {
                        curHandlPoint.Y = center.Y - minRectangleSizeY;
                    }
                    // SetPoint mirrors the point about the centre, so every corner drag resizes
                    // the box symmetrically and the centre stays put.
                    SetPoint(tl, tr, br, bl, curHandlPoint);
                    break;
                case GraphHandleNumber.Graph_TopRight:
                    if (curHandlPoint.X < center.X + minRectangleSizeX)
                    {
                        curHandlPoint.X = center.X + minRectangleSizeX;
                    }
                    if (curHandlPoint.Y > center.Y - minRectangleSizeY)
                    {
                        curHandlPoint.Y = center.Y - minRectangleSizeY;
                    }
                    SetPoint(tl, tr, br, bl, curHandlPoint);
                    break;
                case GraphHandleNumber.Graph_BottomRight:
                    if (curHandlPoint.X < center.X + minRectangleSizeX)
                    {
                        curHandlPoint.X = center.X + minRectangleSizeX;
                    }
                    if (curHandlPoint.Y < center.Y + minRectangleSizeY)
                    {
                        curHandlPoint.Y = center.Y + minRectangleSizeY;
                    }
                    SetPoint(tl, tr, br, bl, curHandlPoint);
                    break;
                case GraphHandleNumber.Graph_BottomLeft:
                    if (curHandlPoint.X > center.X - minRectangleSizeX)
                    {
                        curHandlPoint.X = center.X - minRectangleSizeX;
                    }
                    if (curHandlPoint.Y < center.Y + minRectangleSizeY)
                    {
                        curHandlPoint.Y = center.Y + minRectangleSizeY;
                    }
                    SetPoint(tl, tr, br, bl, curHandlPoint);
                    break;
                case GraphHandleNumber.Graph_Rotate:
                    // Only the angle changes; the corners, position and size stay as they are, so
                    // CalcPosAndSize is not needed for this case.
                    _rotate = GraphicsHelper.GetGraphRotate(point, center, this._rotate);
                    break;
                default:
                    break;
            }
            // Every handle drag writes the new values as keyframes and redraws at once.
            AsynToProperty();
            RefreshDrawing();
            return null;
        }

        /// <summary>
        /// get handle cursor
        /// </summary>
        /// <param name="handleNumber"></param>
        /// <returns></returns>
        public override Cursor GetHandleCursor(int handleNumber)
        {
            GraphHandleNumber handle = (GraphHandleNumber)handleNumber;
            // Opposite corners share a diagonal cursor angle, 45 or 135. Subtracting _rotate turns
            // the cursor with the box. Handle numbers not listed use 0.
            double value = 0;
            switch (handle)
            {
                case GraphHandleNumber.Graph_TopLeft:
                    value = 45;
                    break;
                case GraphHandleNumber.Graph_TopRight:
                    value = 135;
                    break;
                case GraphHandleNumber.Graph_BottomRight:
                    value = 45;
                    break;
                case GraphHandleNumber.Graph_BottomLeft:
                    value = 135;
                    break;
                case GraphHandleNumber.Graph_Rotate:
                    // FindResource throws if the resource key cannot be found.
                    return (Application.Current.FindResource("TitlePlayerRotateCursor") as CursorHelper).Cursor;
            }
            return SequenceHelper.GetResizeCursor(-_rotate + value);
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// draw text
        /// </summary>
        /// <param name="drawingContext"></param>
        private void DrawText(DrawingContext drawingContext)
        {
            MaskDrawingCanvas canvas = this.ParentDrawingCanvas as MaskDrawingCanvas;
            // Nothing is drawn on a canvas of another type, while the mask is hidden, or while
            // scrubbing.
            if (canvas == null || IsDisplayEffect == false || MaskCanvas.PreviewView.MaskModel.IsScrubbing)
            {
                return;
            }
            // Passes isFilled false to the native routine, unlike the default used by other
            // callers.
            _textImage = GetTextImage(false);
            double x = 0, y = 0;
            // The group offset, as a fraction of the preview, shifts the whole image. For example,
            // with a canvas 1000 wide, a preview 800 wide and x = 0.1, left = 100 - 80 = 20.
            GetSelectedGroupPosXY(ref x, ref y);
            Size size = GetPreviewContentSize();
            double left = (MaskCanvas.ActualWidth - size.Width) / 2 - x * size.Width;
            double top = (MaskCanvas.ActualHeight - size.Height) / 2 - y * size.Height;
            // The bitmap covers the full preview area; where the text sits inside it comes from
            // the position packed into the native call.
            drawingContext.DrawImage(_textImage, new Rect(left, top, size.Width, size.Height));

            // The overlay is drawn after the image so that it sits on top.
            DrawRect(drawingContext);
        }

        private void DrawRect(DrawingContext drawingContext)
        {
            if (this.IsSelected == false)
            {
                return;
            }
            // Draws a dot of radius 3 px at each of the five handles.
            for (int i = 1; i <= HandleCount; i++)
            {
                Point handle = GetHandle(i);
                drawingContext.DrawEllipse(_internalBrush, null, handle, 3, 3);
            }
            List<Point> list = GetRectListAfterRotate();
            Pen pen = new Pen(_internalBrush, 1);
            pen.DashStyle = DashStyles.Dash;
            StreamGeometry geometry = new StreamGeometry();
            using (StreamGeometryContext context = geometry.Open())
            {
                // The figure is closed, so PolyLineTo through the other three corners plus the
                // closing edge gives all four sides. It is drawn with a null brush, so only the
                // dashed outline shows.
                context.BeginFigure(list[0], true, true);
                PointCollection points = new PointCollection();
                for (int i = 1; i < list.Count; i++)
                {
                    points.Add(list[i]);
                }
                context.PolyLineTo(points, true, true);
            }
            drawingContext.DrawGeometry(null, pen, geometry);
            // A solid line joins the top-edge midpoint to the rotate handle.
            Point ms = new Point((list[0].X + list[1].X) / 2, (list[0].Y + list[1].Y) / 2);
            drawingContext.DrawLine(new Pen(_internalBrush, 1), ms, GetHandle(5));
        }

        /// <summary>
        /// set new point
        /// </summary>
        /// <param name="tl">top left point</param>
        /// <param name="tr">top right point</param>
        /// <param name="br">bottom right point</param>
        /// <param name="bl">bottom left point</param>
        /// <param name="p">current mouse right point</param>
        public void SetPoint(Point tl, Point tr, Point br, Point bl, Point p)
        {
            // The centre is taken from the old tl/br before anything changes. Point is a struct,
            // so assigning to tl and the other corners does not touch the caller's values.
            Point center = new Point((tl.X + br.X) / 2, (tl.Y + br.Y) / 2);
            // Absolute distances mean the side of the centre the pointer is on does not matter,
            // and the corners always come out in tl, tr, br, bl order. For example, centre
            // (500,300) and p (560,260) give dX 60 and dY 40, so tl becomes (440,260) and br
            // becomes (560,340).
            double dX = Math.Abs(center.X - p.X);
            double dY = Math.Abs(center.Y - p.Y);
            tl.X = center.X - dX;
            tl.Y = center.Y - dY;
            tr.X = center.X + dX;
            tr.Y = center.Y - dY;
            br.X = center.X + dX;
            br.Y = center.Y + dY;
            bl.X = center.X - dX;
            bl.Y = center.Y + dY;
            _rectPointList.Clear();
            _rectPointList.Add(tl);
            _rectPointList.Add(tr);
            _rectPointList.Add(br);
            _rectPointList.Add(bl);
            // Normalized values are derived from the new corners before the caller writes them.
            CalcPosAndSize();
        }

        /// <summary>
        /// Asynchronous new parameters to IOP.
        /// </summary>
        public override void AsynToProperty()
        {
            // Builds one InsertKeyFrame action per parameter, each at _position with a fixed
            // absolute time and no interpolation type. Conversions mirror GetParameterFromIOP:
            // fractions times 100, with Y and rotation negated back.
            Size size = GetPreviewContentSize();
            IOperatorPropertyHelper opHelper = PublicInterface.Get<IOperatorPropertyHelper>();
            List<OperatorInterpolationAction> iopActions = new List<OperatorInterpolationAction>();
            OperatorInterpolationAction iopAction = new OperatorInterpolationAction();

            iopAction.type = OperatorInterpolationActionType.InsertKeyFrame;
            iopAction.ParameterID = EffectGuidParameterIDs.MaskParameterID_PositionXID;
            iopAction.key = new Keyframe(
                new Braveren.TaltaNia.ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, _positionX * 100),
                new MTime(_position)) { ParameterPointTimeType = Braveren.TaltaNia.ParameterPointTimeTypes.PARAMETER_POINT_TIME_FIXED_ABSOLUTE },
                null, InterpolationTypes.none, TimeInterpolation.Linear);

            iopActions.Add(iopAction);

            iopAction = new OperatorInterpolationAction();
            iopAction.type = OperatorInterpolationActionType.InsertKeyFrame;
            iopAction.ParameterID = EffectGuidParameterIDs.MaskParameterID_PositionYID;
            // Y is negated back to the stored sign.
            iopAction.key = new Keyframe(
                new Braveren.TaltaNia.ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, -_positionY * 100),
                new MTime(_position)) { ParameterPointTimeType = Braveren.TaltaNia.ParameterPointTimeTypes.PARAMETER_POINT_TIME_FIXED_ABSOLUTE },
                null, InterpolationTypes.none,
                TimeInterpolation.Linear);

            iopActions.Add(iopAction);

            iopAction = new OperatorInterpolationAction();
            iopAction.type = OperatorInterpolationActionType.InsertKeyFrame;
            iopAction.ParameterID = EffectGuidParameterIDs.MaskParameterID_SizeXID;
            iopAction.key = new Keyframe(
                new Braveren.TaltaNia.ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, _sizeX * 100),
                new MTime(_position)) { ParameterPointTimeType = Braveren.TaltaNia.ParameterPointTimeTypes.PARAMETER_POINT_TIME_FIXED_ABSOLUTE },
                null, InterpolationTypes.none,
                TimeInterpolation.Linear);
            iopActions.Add(iopAction);

            iopAction = new OperatorInterpolationAction();
            iopAction.type = OperatorInterpolationActionType.InsertKeyFrame;
            iopAction.ParameterID = EffectGuidParameterIDs.MaskParameterID_SizeYID;
            iopAction.key = new Keyframe(
                new Braveren.TaltaNia.ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, _sizeY * 100),
                new MTime(_position)) { ParameterPointTimeType = Braveren.TaltaNia.ParameterPointTimeTypes.PARAMETER_POINT_TIME_FIXED_ABSOLUTE },
                null, InterpolationTypes.none,
                TimeInterpolation.Linear);
            iopActions.Add(iopAction);

            iopAction = new OperatorInterpolationAction();
            iopAction.type = OperatorInterpolationActionType.InsertKeyFrame;
            iopAction.ParameterID = EffectGuidParameterIDs.MaskParameterID_SizeID;
            iopAction.key = new Keyframe(
                new Braveren.TaltaNia.ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, _size),
                new MTime(_position)) { ParameterPointTimeType = Braveren.TaltaNia.ParameterPointTimeTypes.PARAMETER_POINT_TIME_FIXED_ABSOLUTE },
                null, InterpolationTypes.none,
                TimeInterpolation.Linear);
            iopActions.Add(iopAction);

            iopAction = new OperatorInterpolationAction();
            iopAction.type = OperatorInterpolationActionType.InsertKeyFrame;
            iopAction.ParameterID = EffectGuidParameterIDs.MaskParameterID_RotateID;
            iopAction.key = new Keyframe(
                new Braveren.TaltaNia.ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, -_rotate),
                new MTime(_position)) { ParameterPointTimeType = Braveren.TaltaNia.ParameterPointTimeTypes.PARAMETER_POINT_TIME_FIXED_ABSOLUTE },
                null, InterpolationTypes.none,
                TimeInterpolation.Linear);
            iopActions.Add(iopAction);

            iopAction = new OperatorInterpolationAction();
            iopAction.type = OperatorInterpolationActionType.InsertKeyFrame;
            iopAction.ParameterID = EffectGuidParameterIDs.MaskParameterID_PathID;
            iopAction.key = new Keyframe(
                new Braveren.TaltaNia.ParameterPoint(new TypedParameterValue<byte[]>(ParameterType.Binary, PathToArray()),
                new MTime(_position)) { ParameterPointTimeType = Braveren.TaltaNia.ParameterPointTimeTypes.PARAMETER_POINT_TIME_FIXED_ABSOLUTE },
                null, InterpolationTypes.none,
                TimeInterpolation.Linear);
            iopActions.Add(iopAction);
            iopAction = new OperatorInterpolationAction();

            iopAction.type = OperatorInterpolationActionType.InsertKeyFrame;
            // The preview width and height are stored truncated to whole pixels, next to the
            // percentages.
            iopAction.ParameterID = EffectGuidParameterIDs.MaskParameterID_ViewWidthID;
            iopAction.key = new Braveren.TaltaNia.Keyframe(
                new Braveren.TaltaNia.ParameterPoint(new Braveren.TaltaNia.TypedParameterValue<int>(Braveren.TaltaNia.ParameterType.Int32, (int)size.Width),
                    new MTime(_position)) { ParameterPointTimeType = Braveren.TaltaNia.ParameterPointTimeTypes.PARAMETER_POINT_TIME_FIXED_ABSOLUTE },
                null, Braveren.TaltaNia.InterpolationTypes.none, Braveren.TaltaNia.TimeInterpolation.Linear);
            iopActions.Add(iopAction);

            iopAction = new OperatorInterpolationAction();
            iopAction.type = OperatorInterpolationActionType.InsertKeyFrame;
            iopAction.ParameterID = EffectGuidParameterIDs.MaskParameterID_ViewHeightID;
            iopAction.key = new Braveren.TaltaNia.Keyframe(
               new Braveren.TaltaNia.ParameterPoint(new Braveren.TaltaNia.TypedParameterValue<int>(Braveren.TaltaNia.ParameterType.Int32, (int)size.Height),
                   new MTime(_position)) { ParameterPointTimeType = Braveren.TaltaNia.ParameterPointTimeTypes.PARAMETER_POINT_TIME_FIXED_ABSOLUTE },
               null, Braveren.TaltaNia.InterpolationTypes.none, Braveren.TaltaNia.TimeInterpolation.Linear);

            iopActions.Add(iopAction);

            iopAction = new OperatorInterpolationAction();
            iopAction.type = OperatorInterpolationActionType.InsertKeyFrame;
            iopAction.ParameterID = EffectGuidParameterIDs.MaskParameterID_CompleteID;
            // Booleans are written as 0 or 1 in Int32 keyframes; GetParameterFromIOP converts the
            // completion flag back with Convert.ToBoolean.
            iopAction.key = new Braveren.TaltaNia.Keyframe(
               new Braveren.TaltaNia.ParameterPoint(new Braveren.TaltaNia.TypedParameterValue<int>(Braveren.TaltaNia.ParameterType.Int32,
               Convert.ToInt32(this.IsCompleteGraph)),
                   new MTime(_position)) { ParameterPointTimeType = Braveren.TaltaNia.ParameterPointTimeTypes.PARAMETER_POINT_TIME_FIXED_ABSOLUTE },
               null, Braveren.TaltaNia.InterpolationTypes.none, Braveren.TaltaNia.TimeInterpolation.Linear);
            iopActions.Add(iopAction);

            iopAction = new OperatorInterpolationAction();
            iopAction.type = OperatorInterpolationActionType.InsertKeyFrame;
            iopAction.ParameterID = OperatorIDs.MaskGraphCommonID_IsDisplayEffect;
            iopAction.key = new Braveren.TaltaNia.Keyframe(
               new Braveren.TaltaNia.ParameterPoint(new Braveren.TaltaNia.TypedParameterValue<int>(Braveren.TaltaNia.ParameterType.Int32,
               Convert.ToInt32(this.IsDisplayEffect)),
                   new MTime(_position)) { ParameterPointTimeType = Braveren.TaltaNia.ParameterPointTimeTypes.PARAMETER_POINT_TIME_FIXED_ABSOLUTE },
               null, Braveren.TaltaNia.InterpolationTypes.none, Braveren.TaltaNia.TimeInterpolation.Linear);
            iopActions.Add(iopAction);
            // The operator returned by ModifyOperator replaces _iop, so later reads use the
            // modified operator.
            _iop = opHelper.ModifyOperator(this.IOP, iopActions.ToArray(), MTime.Zero, true);
        }
        /// <summary>
        /// convert path to array
        /// </summary>
        /// <returns></returns>
        private byte[] PathToArray()
        {
            // The element is never attached to the document; OuterXml still serializes it. The
            // text goes in a CDATA section, so markup characters in it are not escaped.
            XmlDocument doc = new XmlDocument();
            XmlElement xe = doc.CreateElement("Text");
            XmlCDataSection cData = doc.CreateCDataSection(_text);
            xe.AppendChild(cData);
            XmlAttribute xmlAttr = doc.CreateAttribute("isBold");
            // Booleans serialize as "True" or "False" and enums by name, which are the forms
            // ArrayToPath parses back.
            xmlAttr.Value = _isBold.ToString();
            xe.Attributes.Append(xmlAttr);
            xmlAttr = doc.CreateAttribute("isItalic");
            xmlAttr.Value = _isItalic.ToString();
            xe.Attributes.Append(xmlAttr);
            xmlAttr = doc.CreateAttribute("isUnderline");
            xmlAttr.Value = _isUnderline.ToString();
            xe.Attributes.Append(xmlAttr);
            xmlAttr = doc.CreateAttribute("align");
            xmlAttr.Value = _align.ToString();
            xe.Attributes.Append(xmlAttr);
            xmlAttr = doc.CreateAttribute("flow");
            xmlAttr.Value = _flow.ToString();
            xe.Attributes.Append(xmlAttr);
            xmlAttr = doc.CreateAttribute("fontStyle");
            xmlAttr.Value = _fontStyle.ToString();
            xe.Attributes.Append(xmlAttr);
            xmlAttr = doc.CreateAttribute("fontSize");
            xmlAttr.Value = _fontSize.ToString();
            xe.Attributes.Append(xmlAttr);
            // A NUL terminator is appended, and each char becomes 2 bytes (a UTF-16 code unit in
            // machine byte order). An XML string of n characters therefore yields 2(n+1) bytes.
            string xetString = xe.OuterXml+'\0';
            List<Byte> array = new List<byte>();
            for (int i = 0; i < xetString.Length; i ++)
            {
                array.AddRange(BitConverter.GetBytes(xetString[i]));
            }
            return array.ToArray();
        }
        /// <summary>
        /// converte array to path
        /// </summary>
        /// <param name="arr"></param>
        private void ArrayToPath(byte[] arr)
        {
            // Null or empty data keeps the current text and style.
            if (arr == null || arr.Length == 0)
            {
                return;
            }
            try
            {
                string textString = string.Empty;
                // Rebuilds the string two bytes per char, the reverse of PathToArray.
                for (int i = 0; i < arr.Length; i += 2)
                {
                    textString += (BitConverter.ToChar(arr, i)).ToString();
                }
                XmlDocument doc = new XmlDocument();
                // With no resolver, no external resources are resolved while loading.
                doc.XmlResolver = null;
                // Strips the NUL terminator that PathToArray appends before parsing.
                doc.LoadXml(textString.TrimEnd('\0'));
                XmlNodeList nodes = doc.GetElementsByTagName("Text");
                if (nodes.Count > 0)
                {
                    XmlElement textNode = nodes[0] as XmlElement;
                    this._text = textNode.InnerText;
                    // When the CDATA text is empty, the value falls back to a "text" attribute.
                    if (string.IsNullOrEmpty(_text) == true)
                    {
                        _text = textNode.GetAttribute("text");
                    }
                    this._isBold = Convert.ToBoolean(textNode.GetAttribute("isBold"));
                    this._isItalic = Convert.ToBoolean(textNode.GetAttribute("isItalic"));
                    this._isUnderline = Convert.ToBoolean(textNode.GetAttribute("isUnderline"));
                    // Parses the enum names written by PathToArray's ToString calls.
                    this._align = (TextAlignTypes)Enum.Parse((typeof(TextAlignTypes)), textNode.GetAttribute("align"));
                    this._flow = (TextFlowTypes)Enum.Parse((typeof(TextFlowTypes)), textNode.GetAttribute("flow"));
                    this._fontStyle = textNode.GetAttribute("fontStyle");
                    this._fontSize = Convert.ToInt32(textNode.GetAttribute("fontSize"));
                }
            }
            catch (XmlException)
            {
            	
            }
        }
        /// <summary>
        /// get init rect list
        /// 
        /// </summary>
        /// <returns></returns>
        private void InitRectList()
        {
            // Builds a rectangle exactly covering the preview, centred in the canvas. For example,
            // a canvas of 1000x600 with a preview of 800x450 gives tl (100,75) and br (900,525).
            // CalcPosAndSize then yields position 0 and size 1.
            Size previewSize = GetPreviewContentSize();
            Point tl = new Point((MaskCanvas.ActualWidth - previewSize.Width) / 2, (MaskCanvas.ActualHeight - previewSize.Height) / 2);
            Point tr = new Point(tl.X + previewSize.Width, tl.Y);
            Point br = new Point(tr.X, tr.Y + previewSize.Height);
            Point bl = new Point(tl.X, br.Y);
            _rectPointList.Clear();
            _rectPointList.Add(tl);
            _rectPointList.Add(tr);
            _rectPointList.Add(br);
            _rectPointList.Add(bl);
            CalcPosAndSize();
        }
        /// <summary>
        /// refresh rect list
        /// </summary>
        /// <returns></returns>
        private void RefreshRectList()
        {
            // The inverse of CalcPosAndSize: size fraction times preview size gives pixels, and
            // the centre is the canvas centre plus the position fraction times the preview size.
            // For example, sizeX 0.5 with a preview 800 wide gives a width of 400; posX 0 on a
            // canvas 1000 wide puts the centre at 500, so tl.X is 300.
            Size previewSize = GetPreviewContentSize();
            double previewWidth = previewSize.Width;
            double previewHeight = previewSize.Height;
            double width = _sizeX * previewWidth;
            double height = _sizeY * previewHeight;
            Point center = new Point(MaskCanvas.ActualWidth / 2, MaskCanvas.ActualHeight / 2);
            double centerX = _positionX * previewWidth + center.X;
            double centerY = _positionY * previewHeight + center.Y;
            Point tl = new Point(centerX - width / 2, centerY - height / 2);
            Point tr = new Point(centerX + width / 2, centerY - height / 2);
            Point br = new Point(centerX + width / 2, centerY + height / 2);
            Point bl = new Point(centerX - width / 2, centerY + height / 2);
            _rectPointList.Clear();
            _rectPointList.Add(tl);
            _rectPointList.Add(tr);
            _rectPointList.Add(br);
            _rectPointList.Add(bl);
        }

        /// <summary>
        /// Get Rect After Rotate
        /// </summary>
        /// <returns></returns>
        private List<Point> GetRectListAfterRotate()
        {
            // Returns a new list; the stored corners stay unrotated.
            List<Point> list = new List<Point>();
            double rotate = _rotate / 180 * Math.PI;
            double centerX = (_rectPointList[0].X + _rectPointList[2].X) / 2;
            double centerY = (_rectPointList[0].Y + _rectPointList[2].Y) / 2;
            Point center = new Point(centerX, centerY);
            for (int i = 0; i < _rectPointList.Count; i++)
            {
                // Each corner is rotated by -_rotate radians about the centre of the stored
                // rectangle.
                Point point = GraphicsHelper.RotatePoint(_rectPointList[i], -rotate, center);
                list.Add(point);
            }
            return list;
        }

        #endregion
        /// <summary>
        /// Gets the text image which is a rectangle graph AfterRotating.
        /// </summary>
        /// <returns></returns>
        public BitmapSource GetTextImage(bool isFilled= true)
        {
            // Returns null while hidden or scrubbing, and when either preview dimension truncates
            // to 0.
            if (IsDisplayEffect == false || 
                MaskCanvas.PreviewView.MaskModel.IsScrubbing)
            {
                return null;
            }
            Size previewSize = GetPreviewContentSize();
            int width = (int)previewSize.Width;
            int height = (int)previewSize.Height;
            if (width == 0 || height == 0)
            {
                return null;
            }
            // The packed fields carry no tags, so the byte order and widths below are all that
            // tells them apart. The order is: four floats for position and size in percent (Y
            // re-negated to the stored sign), rotation as an int, width and height as ints, group
            // offsets as float percent, the text, three 0/1 flags, align and flow, the font name,
            // the font size, and _size as a float.
            List<byte> array = new List<byte>();
            array.AddRange(BitConverter.GetBytes((float)(_positionX * 100)));
            array.AddRange(BitConverter.GetBytes((float)(-_positionY * 100)));
            array.AddRange(BitConverter.GetBytes((float)(_sizeX * 100)));
            array.AddRange(BitConverter.GetBytes((float)(_sizeY * 100)));
            // The cast truncates toward zero, so 12.7 degrees is sent as 12.
            array.AddRange(BitConverter.GetBytes((int)this._rotate));
            array.AddRange(BitConverter.GetBytes(width));
            array.AddRange(BitConverter.GetBytes(height));
            double x = 0, y = 0;
            GetSelectedGroupPosXY(ref x, ref y);
            array.AddRange(BitConverter.GetBytes((float)(x * 100)));
            array.AddRange(BitConverter.GetBytes((float)(y * 100)));
            // The prefix is the char count, not the byte count; each char then takes 2 bytes. For
            // example, "Hi" becomes an int 2 followed by 4 bytes.
            array.AddRange(BitConverter.GetBytes(this._text.Length));
            for (int i = 0; i < this._text.Length; i ++)
            {
                array.AddRange(BitConverter.GetBytes(this._text[i]));
            }
            array.AddRange(BitConverter.GetBytes(_isBold  == true ? 1 : 0));
            array.AddRange(BitConverter.GetBytes(_isItalic == true ? 1 : 0));
            array.AddRange(BitConverter.GetBytes(_isUnderline == true? 1 : 0));
            array.AddRange(BitConverter.GetBytes((int)this._align));
            array.AddRange(BitConverter.GetBytes((int)this._flow));
            array.AddRange(BitConverter.GetBytes(this._fontStyle.Length));
            for (int i = 0; i < this._fontStyle.Length; i++)
            {
                array.AddRange(BitConverter.GetBytes(this._fontStyle[i]));
            }
            array.AddRange(BitConverter.GetBytes(_fontSize));
            array.AddRange(BitConverter.GetBytes((float)_size));
            // Output buffer of 4 bytes per pixel, filled by the native call.
            byte[] byteData = new byte[4 * width * height];
            byte[] inData = new byte[16];
            // Rows are the height and columns the width; the image-related arguments are passed as
            // 0, 0 and null.
            GraphCalculate_MaskTools_SurroundFeather(height, width, 6,  array.ToArray(), byteData, isFilled,
                0, 0, null);

            // The stride is one row of Bgra32 pixels. At 96 DPI the bitmap's size in
            // device-independent units equals its pixel size, which matches the rectangle DrawText
            // draws it into.
            int stride = width * 4;
            BitmapSource bitmapSource =
                 BitmapSource.Create(width, height, 96,
                     96, PixelFormats.Bgra32, null, byteData,
                     stride);
            return bitmapSource;
        }

        /// <summary>
        /// Gets the graph property.
        /// </summary>
        /// <param name="positionX">The position x.</param>
        /// <param name="positionY">The position y.</param>
        /// <param name="sizeX">The size x.</param>
        /// <param name="sizeY">The size Y.</param>
        /// <param name="rotate">The rotate.</param>
        public void GetGraphProperty(out double positionX, out double positionY, out double sizeX, out double sizeY, out double rotate)
        {
            // Returns the raw fields: fractions rather than percentages, with Y and rotation in
            // the internal sign, opposite to the stored parameters.
            positionX = this._positionX;
            positionY = this._positionY;
            sizeX = this._sizeX;
            sizeY = this._sizeY;
            rotate = this._rotate;
        }
    }
}
