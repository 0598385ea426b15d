/*
 * Shows and edits the placement of a mask panel asset as a rotated box on the canvas.
 * RefreshPipInfo reads size, position and rotation from the asset's operator properties at a
 * timeline position, fits the clip into the sequence frame, and places the box relative to a link
 * frame stored in _linkData. Until a refresh succeeds, _isValid stays false and drawing and mouse
 * handling do nothing. A press picks a handle, each move applies the drag to a fresh copy of the
 * committed rectangle, and the release turns the last valid result back into percentages and
 * degrees that go to the canvas.
 */
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class MaskPanelAssetPipItem
    {
        private MaskPanelAssetPipCanvas _parentCanvas;

        private ISequence _sequence;
        private IMaskPanelSource _source;
        private IOperatorProperty _assetIOP;
        private IOperatorProperty _linkGroupIOP;
        private IOperatorProperty _linkShapeIOP;
        /// <summary>
        /// Starts at double.MinValue until RefreshPipInfo supplies a timeline position.
        /// </summary>
        private double _position = double.MinValue;

        /// <summary>
        /// Link frame from the last refresh: [0] width, [1] height, [2] X offset, [3] Y offset in
        /// canvas pixels, [4] rotation in degrees. It is filled only on a successful refresh, which
        /// is also the only case where mouse handling runs and indexes it.
        /// </summary>
        private List<double> _linkData = new List<double>();

        private bool _isValid;
        /// <summary>
        /// _PipRectParam is the committed rectangle built from the properties;
        /// _ModifiedPipRectParam is the last valid drag result and stays null until a drag produces
        /// one.
        /// </summary>
        private MaskPanelAssetPipRectParam _PipRectParam;
        private MaskPanelAssetPipRectParam _ModifiedPipRectParam;

        /// <summary>
        /// Canvas positions of the handles, set by RefreshPoint from whichever rectangle is being
        /// shown, committed or dragged.
        /// </summary>
        private Point _LeftTopPt;
        private Point _CenterTopPt;
        private Point _RightTopPt;
        private Point _RightCenterPt;
        private Point _RightBottomPt;
        private Point _CenterBottomPt;
        private Point _LeftBottomPt;
        private Point _LeftCenterPt;
        private Point _RotatePt;
        private const int LineWidth = 2;
        private const double PointRadius = 5.0;

        /// <summary>
        /// Distance in pixels from the top edge center to the rotate handle, measured in the box's
        /// own rotated frame.
        /// </summary>
        private const double RotateHandleLength = 20.0;

        private enum PipItemHandle
        {
            None,
            Rotate,
            TopLeft,
            TopCenter,
            TopRight,
            RightCenter,
            BottomRight,
            BottomCenter,
            BottomLeft,
            LeftCenter,
            Move
        }

        /// <summary>
        /// Handle picked at mouse down; every later move and the release apply the drag to it.
        /// </summary>
        private PipItemHandle _Handle;
        private readonly SolidColorBrush LineColorBrush = new SolidColorBrush(Color.FromArgb(255, 0, 0, 255));

        /// <summary>
        /// Pointer position at mouse down; Move drags add the offset from this point.
        /// </summary>
        protected Point _MouseDownPoint;
        private bool _isMouseDown;

        public MaskPanelAssetPipItem(MaskPanelAssetPipCanvas canvas)
        { 
            _parentCanvas = canvas;
        }

        public void Draw(DrawingContext dc)
        {
            // Draws the four edges and the stem to the rotate handle, then a filled circle of
            // radius 5 on each of the nine handles.
            if (!_isValid || dc == null)
                return;

            Pen pen = new Pen(LineColorBrush, LineWidth);
            dc.DrawLine(pen, _LeftTopPt, _RightTopPt);
            dc.DrawLine(pen, _LeftTopPt, _LeftBottomPt);
            dc.DrawLine(pen, _LeftBottomPt, _RightBottomPt);
            dc.DrawLine(pen, _RightBottomPt, _RightTopPt);
            dc.DrawLine(pen, _CenterTopPt, _RotatePt);

            dc.DrawEllipse(LineColorBrush, pen, _LeftTopPt, PointRadius, PointRadius);
            dc.DrawEllipse(LineColorBrush, pen, _CenterTopPt, PointRadius, PointRadius);
            dc.DrawEllipse(LineColorBrush, pen, _RightTopPt, PointRadius, PointRadius);
            dc.DrawEllipse(LineColorBrush, pen, _RightCenterPt, PointRadius, PointRadius);

            dc.DrawEllipse(LineColorBrush, pen, _RightBottomPt, PointRadius, PointRadius);
            dc.DrawEllipse(LineColorBrush, pen, _CenterBottomPt, PointRadius, PointRadius);
            dc.DrawEllipse(LineColorBrush, pen, _LeftBottomPt, PointRadius, PointRadius);
            dc.DrawEllipse(LineColorBrush, pen, _LeftCenterPt, PointRadius, PointRadius);

            dc.DrawEllipse(LineColorBrush, pen, _RotatePt, PointRadius, PointRadius);
        }

        /// <summary>
        /// Returns false when any source is missing, the clip is null, either resolution cannot be
        /// read or has a zero side, or the link mode has no matching link properties;
        /// RefreshPipInfo then leaves the box invalid.
        /// </summary>
        private bool RefreshPipRectParam()
        {
            _linkData.Clear();
            if (_sequence == null || _source == null || _assetIOP == null)
                return false;

            IBaseClip clip = _source.GetClip();
            if (clip == null)
                return false;

            if (_parentCanvas == null)
                return false;

            double clipwidth = 0;
            double clipheight = 0;
            if (!SequenceHelper.GetResolutionWidthAndHeight(clip.As<IResolution>(), ref clipwidth, ref clipheight))
                return false;
            if (clipwidth == 0 || clipheight == 0)
                return false;

            double sequenceWidth = 0;
            double sequenceHeight = 0;
            if (!SequenceHelper.GetResolutionWidthAndHeight(_sequence.As<IResolution>(), ref sequenceWidth, ref sequenceHeight))
                return false;
            if (sequenceWidth == 0 || sequenceHeight == 0)
                return false;

            // A sequence height of 480 is treated as 486 for the fit below.
            if (sequenceHeight == 480)
                sequenceHeight = 486;

            // The smaller scale is used for both axes so the clip fits inside the sequence frame
            // with its aspect kept. Example: clip 1000x1000 in a 1280x720 sequence gives 1.28 and
            // 0.72, so both become 0.72.
            double widthScale = sequenceWidth / clipwidth;
            double heightScale = sequenceHeight / clipheight;

            if (widthScale > heightScale)
                widthScale = heightScale;
            else
                heightScale = widthScale;

            // Rounds each scaled pixel size to an even count: 720.72 gives floor(721.72 / 2) =
            // 360, so 720; 721.5 gives 361, so 722.
            widthScale = System.Math.Floor((widthScale * clipwidth + 1) / 2) * 2 / clipwidth;
            heightScale = System.Math.Floor((heightScale * clipheight + 1) / 2) * 2 / clipheight;

            // Fraction of the sequence frame covered by the fitted clip. Continuing the example:
            // 720/1280 = 0.5625 wide and 720/720 = 1 high, so on a 640x360 canvas the box at 100%
            // size is 360x360.
            double ratioWidth = widthScale * clipwidth / sequenceWidth;
            double ratioHeight = heightScale * clipheight / sequenceHeight;

            double canvasWidth = _parentCanvas.Width;
            double canvasHeight = _parentCanvas.Height;

            double assetWidth = _parentCanvas.Width * ratioWidth;
            double assetHeight = _parentCanvas.Height * ratioHeight;

            // Sizes are read with 100 as the last argument and the rest with 0; dividing by 100
            // turns sizes into factors of the fitted size and positions into fractions of the link
            // frame.
            double sizeX = _assetIOP.InterpolatePositions<double>(OperatorIDs.Mask3DParameterID_SizeX, _position, 100) / 100;
            double sizeY = _assetIOP.InterpolatePositions<double>(OperatorIDs.Mask3DParameterID_sizeY, _position, 100) / 100;
            double positionX = _assetIOP.InterpolatePositions<double>(OperatorIDs.Mask3DParameterID_PositionX, _position, 0) / 100;
            // Y is negated so a positive stored value moves the box up on the canvas, where Y
            // grows downward.
            double positionY = -_assetIOP.InterpolatePositions<double>(OperatorIDs.Mask3DParameterID_PositionY, _position, 0) / 100;
            double rotate = _assetIOP.InterpolatePositions<double>(OperatorIDs.Mask3DParameterID_Rotate, _position, 0);

            {
                // Link mode -1 uses the canvas with no offset; 0 adds the group's position as a
                // percentage of the canvas; above 0 adds group and shape positions and takes the
                // shape's size and rotation. Any other case, such as mode 0 with no group
                // property, fails the refresh.
                int linkMode = _parentCanvas.GetLinkMode();
                _PipRectParam = new MaskPanelAssetPipRectParam();

                _PipRectParam.OrigionWidth = assetWidth;
                _PipRectParam.OrigionHeight = assetHeight;

                _PipRectParam.Width = assetWidth * sizeX;
                _PipRectParam.Height = assetHeight * sizeY;

                if (linkMode == -1)
                {
                    _linkData.Add(canvasWidth);
                    _linkData.Add(canvasHeight);
                    _linkData.Add(0);
                    _linkData.Add(0);
                    _linkData.Add(0);
                }
                else if (linkMode == 0 && _linkGroupIOP != null)
                {
                    double linkGroupPositionX = _linkGroupIOP.InterpolatePositions<double>(OperatorIDs.MaskGraphCommonID_PositionX, _position, 0);
                    double linkGroupPositionY = -_linkGroupIOP.InterpolatePositions<double>(OperatorIDs.MaskGraphCommonID_PositionY, _position, 0);

                    double linkPositionX = 0;
                    double linkPositionY = 0;
                    linkPositionX += canvasWidth * linkGroupPositionX / 100;
                    linkPositionY += canvasHeight * linkGroupPositionY / 100;

                    _linkData.Add(canvasWidth);
                    _linkData.Add(canvasHeight);
                    _linkData.Add(linkPositionX);
                    _linkData.Add(linkPositionY);
                    _linkData.Add(0);
                }
                else if (linkMode > 0 && _linkGroupIOP != null && _linkShapeIOP != null)
                {
                    double linkPositionX = 0;
                    double linkPositionY = 0;

                    double linkGroupPositionX = _linkGroupIOP.InterpolatePositions<double>(OperatorIDs.MaskGraphCommonID_PositionX, _position, 0) / 100;
                    double linkGroupPositionY = -_linkGroupIOP.InterpolatePositions<double>(OperatorIDs.MaskGraphCommonID_PositionY, _position, 0) / 100;
                    linkPositionX += canvasWidth * linkGroupPositionX;
                    linkPositionY += canvasHeight * linkGroupPositionY;

                    double linkShapePositionX = _linkShapeIOP.InterpolatePositions<double>(OperatorIDs.MaskGraphCommonID_PositionX, _position, 0) / 100;
                    double linkShapePositionY = -_linkShapeIOP.InterpolatePositions<double>(OperatorIDs.MaskGraphCommonID_PositionY, _position, 0) / 100;
                    linkPositionX += canvasWidth * linkShapePositionX;
                    linkPositionY += canvasHeight * linkShapePositionY;

                    // The shape's size percentages scale the canvas size, giving the frame that
                    // position fractions are measured against.
                    double linkSizeX = canvasWidth * _linkShapeIOP.InterpolatePositions<double>(OperatorIDs.MaskGraphCommonID_SizeX, _position, 100) / 100;
                    double linkSizeY = canvasHeight * _linkShapeIOP.InterpolatePositions<double>(OperatorIDs.MaskGraphCommonID_SizeY, _position, 100) / 100;
                    double linkRotate = _linkShapeIOP.InterpolatePositions<double>(OperatorIDs.MaskGraphCommonID_Rotate, _position, 0);

                    _linkData.Add(linkSizeX);
                    _linkData.Add(linkSizeY);
                    _linkData.Add(linkPositionX);
                    _linkData.Add(linkPositionY);
                    _linkData.Add(linkRotate);
                }
                else
                    return false;

                // The position fraction is scaled by the link frame size, rotated by the link
                // rotation, then added to the canvas center and link offset. Example: mode -1 on a
                // 640-wide canvas with PositionX 25 gives 0.25 * 640 = 160, so center X = 320 +
                // 160 = 480.
                Point move = new Point(_linkData[0] * positionX, _linkData[1] * positionY);
                double theta = _linkData[4] / 180 * System.Math.PI;
                move = SequenceHelper.RotationPoint(move, -theta);
                positionX = move.X;
                positionY = move.Y;
                _PipRectParam.CenterPoint = new Point((canvasWidth / 2) + positionX + _linkData[2], (canvasHeight / 2) + positionY + _linkData[3]);
                // The box rotation is the asset's own rotation plus the link rotation.
                _PipRectParam.RotateDegree = rotate + _linkData[4];
            }

            return true;
        }

        private bool RefreshPoint(MaskPanelAssetPipRectParam pipRectParam)
        {
            if (pipRectParam == null)
                return false;

            // Corners, edge midpoints and the rotate handle are laid out around the origin in the
            // unrotated box frame, then ConvertPoint rotates and moves them onto the canvas.
            _LeftTopPt = ConvertPoint(new Point(-pipRectParam.Width / 2, -pipRectParam.Height / 2), pipRectParam);
            _CenterTopPt = ConvertPoint(new Point(0, -pipRectParam.Height / 2), pipRectParam);
            _RightTopPt = ConvertPoint(new Point(pipRectParam.Width / 2, -pipRectParam.Height / 2), pipRectParam);
            _RightCenterPt = ConvertPoint(new Point(pipRectParam.Width / 2, 0), pipRectParam);
            _RightBottomPt = ConvertPoint(new Point(pipRectParam.Width / 2, pipRectParam.Height / 2), pipRectParam);
            _CenterBottomPt = ConvertPoint(new Point(0, pipRectParam.Height / 2), pipRectParam);
            _LeftBottomPt = ConvertPoint(new Point(-pipRectParam.Width / 2, pipRectParam.Height / 2), pipRectParam);
            _LeftCenterPt = ConvertPoint(new Point(-pipRectParam.Width / 2, 0), pipRectParam);
            _RotatePt = ConvertPoint(new Point(0, -pipRectParam.Height / 2 - RotateHandleLength), pipRectParam);
            return true;
        }

        /// <summary>
        /// Stores the sources and recomputes; the parameterless overload reuses the stored ones,
        /// which is how the canvas refreshes after a resize.
        /// </summary>
        public void RefreshPipInfo(ISequence sequence, IMaskPanelSource source, IOperatorProperty assetIOP, IOperatorProperty linkGroupIOP, IOperatorProperty linkShapeIOP, double position)
        {
            _sequence = sequence;
            _source = source;
            _assetIOP = assetIOP;
            _linkGroupIOP = linkGroupIOP;
            _linkShapeIOP = linkShapeIOP;
            _position = position;
            RefreshPipInfo();
        }

        public void RefreshPipInfo()
        {
            // Cleared first so a failed refresh hides the box and disables mouse handling instead
            // of keeping old geometry.
            _isValid = false;
            if (!RefreshPipRectParam())
                return;
            if (!RefreshPoint(_PipRectParam))
                return;
            _isValid = true;
        }

        public void OnMouseDown(MouseButtonEventArgs e)
        {
            // _isMouseDown stops a second press from restarting a drag that is still in progress.
            if (e.Handled || _isMouseDown || !_isValid)
                return;

            Point pt = e.GetPosition(_parentCanvas);
            _Handle = GetHandle(pt);
            if (_Handle == PipItemHandle.None)
                return;

            _MouseDownPoint = pt;
            // Any result left from an earlier drag is dropped so it cannot be committed by this
            // one.
            _ModifiedPipRectParam = null;
            // Capture keeps moves and the release coming to the canvas while the pointer is
            // outside it.
            _parentCanvas.CaptureMouse();
            _isMouseDown = true;
            e.Handled = true;
        }

        public void OnMouseMove(MouseEventArgs e)
        {
            if (e.Handled || !_isValid)
                return;
            Point pt = e.GetPosition(_parentCanvas);

            // With no drag and the left button up, a move only updates the cursor to match the
            // handle under the pointer.
            if (!_isMouseDown && (e.LeftButton == MouseButtonState.Released))
            {
                PipItemHandle hadnle = GetHandle(pt);
                _parentCanvas.Cursor = GetCursor(hadnle);
            }
            else if (_isMouseDown && e.LeftButton == MouseButtonState.Pressed)
            {
                // Each step starts from a copy of the committed _PipRectParam, so the drag is
                // measured from the state at mouse down and not added up step by step.
                MaskPanelAssetPipRectParam pipRectParam = new MaskPanelAssetPipRectParam(_PipRectParam);
                MoveHandleTo(_Handle, pt, pipRectParam);

                // An invalid result is skipped, so the box stays at its last valid shape;
                // _PipRectParam itself is not changed during the drag.
                if (pipRectParam.IsValid())
                {
                    _ModifiedPipRectParam = pipRectParam;
                    RefreshPoint(_ModifiedPipRectParam);
                }
            }
            else
            {
                return;
            }

            // Marking the event handled makes the canvas redraw.
            e.Handled = true;
        }

        public void OnMouseUp(MouseButtonEventArgs e)
        {
            if (e.Handled || !_isValid)
                return;

            // Acts only when a drag is in progress and the left button is up, so releasing another
            // button while left is held keeps the drag going.
            if (!_isMouseDown || e.LeftButton == MouseButtonState.Pressed)
                return;
            Point pt = e.GetPosition(_parentCanvas);

            {
                // The release point is applied once more so the final pointer position counts; if
                // it is invalid, the last valid move result is committed instead.
                MaskPanelAssetPipRectParam pipRectParam = new MaskPanelAssetPipRectParam(_PipRectParam);
                MoveHandleTo(_Handle, pt, pipRectParam);

                if (pipRectParam.IsValid())
                {
                    _ModifiedPipRectParam = pipRectParam;
                }
            }

            if (_ModifiedPipRectParam != null)
            {
                double canvasWidth = _parentCanvas.Width;
                double canvasHeight = _parentCanvas.Height;

                // Inverts RefreshPipRectParam: size becomes a percentage of the fitted size, and
                // position loses the canvas center and link offset, gets Y flipped back, is
                // rotated by the same -theta (flipping Y first makes this undo the forward
                // rotation) and is divided by the link frame size. Example: center X 480 on a 640
                // canvas with no link gives 160 / 640 * 100 = 25.
                double sizeX = _ModifiedPipRectParam.Width / _ModifiedPipRectParam.OrigionWidth * 100;
                double sizeY = _ModifiedPipRectParam.Height / _ModifiedPipRectParam.OrigionHeight * 100;
                double positionX = _ModifiedPipRectParam.CenterPoint.X - canvasWidth / 2 - _linkData[2];
                double positionY = -(_ModifiedPipRectParam.CenterPoint.Y - canvasHeight / 2 - _linkData[3]);

                Point move = new Point(positionX, positionY);
                double theta = _linkData[4] / 180 * System.Math.PI;
                move = SequenceHelper.RotationPoint(move, -theta);
                positionX = move.X / _linkData[0] * 100;
                positionY = move.Y / _linkData[1] * 100;

                // The link rotation is removed so only the asset's own rotation is written back.
                double rotateDegree = _ModifiedPipRectParam.RotateDegree - _linkData[4];

                _parentCanvas.SetPanelAssetProperty(sizeX, sizeY, positionX, positionY, rotateDegree);
            }

            // Capture is released and the drag ended even when nothing was committed.
            _parentCanvas.ReleaseMouseCapture();
            _isMouseDown = false;
            e.Handled = true;
        }

        private Rect GetHandleRectangle(Point handlePoint)
        {
            // A 10x10 hit square centered on the handle, matching the drawn radius of 5.
            return new Rect(handlePoint.X - 5, handlePoint.Y - 5, 10, 10);
        }

        private PipItemHandle GetHandle(Point point)
        {
            // The tests run in a fixed order and the first match wins, so where squares overlap on
            // a small box the earlier handle is chosen, and every handle beats Move.
            if (GetHandleRectangle(_LeftTopPt).Contains(point))
                return PipItemHandle.TopLeft;
            if (GetHandleRectangle(_CenterTopPt).Contains(point))
                return PipItemHandle.TopCenter;
            if (GetHandleRectangle(_RightTopPt).Contains(point))
                return PipItemHandle.TopRight;
            if (GetHandleRectangle(_RightCenterPt).Contains(point))
                return PipItemHandle.RightCenter;
            if (GetHandleRectangle(_RightBottomPt).Contains(point))
                return PipItemHandle.BottomRight;
            if (GetHandleRectangle(_CenterBottomPt).Contains(point))
                return PipItemHandle.BottomCenter;
            if (GetHandleRectangle(_LeftBottomPt).Contains(point))
                return PipItemHandle.BottomLeft;
            if (GetHandleRectangle(_LeftCenterPt).Contains(point))
                return PipItemHandle.LeftCenter;
            if (GetHandleRectangle(_RotatePt).Contains(point))
                return PipItemHandle.Rotate;
            // The corners are given in order around the box; a true result from
            // GraphicsHelper.Containsfunc means the body was hit.
            List<Point> rectPointList = new List<Point>(){ _LeftTopPt, _RightTopPt, _RightBottomPt, _LeftBottomPt };
            if (GraphicsHelper.Containsfunc(rectPointList, point))
                return PipItemHandle.Move;

            return PipItemHandle.None;
        }

        private Cursor GetCursor(PipItemHandle handle)
        {
            // Opposite handles share an offset: 45 for TopLeft and BottomRight, 90 for the center
            // top and bottom, 135 for TopRight and BottomLeft, 0 for the center left and right.
            // Subtracting the box rotation turns the resize cursor with the box.
            double degreeOffset = 0;
            switch (handle)
            {
                case PipItemHandle.TopLeft:
                    degreeOffset = 45;
                    break;
                case PipItemHandle.TopCenter:
                    degreeOffset = 90;
                    break;
                case PipItemHandle.TopRight:
                    degreeOffset = 135;
                    break;
                case PipItemHandle.RightCenter:
                    degreeOffset = 0;
                    break;
                case PipItemHandle.BottomRight:
                    degreeOffset = 45;
                    break;
                case PipItemHandle.BottomCenter:
                    degreeOffset = 90;
                    break;
                case PipItemHandle.BottomLeft:
                    degreeOffset = 135;
                    break;
                case PipItemHandle.LeftCenter:
                    degreeOffset = 0;
                    break;
                case PipItemHandle.Move:
                    return Cursors.SizeAll;
                case PipItemHandle.Rotate:
                    // The rotate cursor comes from an application resource; FindResource throws if
                    // that key is not defined.
                    return (System.Windows.Application.Current.FindResource("TitlePlayerRotateCursor") as CursorHelper).Cursor;
                default:                   
                    return Cursors.Arrow;
            }
            return SequenceHelper.GetResizeCursor(degreeOffset - _PipRectParam.RotateDegree);
        }

        private void MoveHandleTo(PipItemHandle handle, Point point, MaskPanelAssetPipRectParam pipRectParam)
        {
            if (handle == PipItemHandle.None)
                return;

            // Center of the box as shown, taken as the midpoint of its diagonal; only Rotate uses
            // it.
            Point centerPoint = new Point(((_LeftTopPt.X + _RightBottomPt.X) / 2), ((_LeftTopPt.Y + _RightBottomPt.Y) / 2));
            // Corner drags keep the opposite corner fixed: width comes from the pointer X in the
            // box frame and height from the committed aspect ratio, so pointer Y is ignored.
            // Example: committed 200x100, pointer at local X -150, opposite corner at (100, 50):
            // width 250, height 125, dragged corner Y = 50 - 125 = -75, and the new center is the
            // midpoint of the two corners.
            if (handle == PipItemHandle.TopLeft)
            {
                point = ConvertBackPoint(point, pipRectParam);
                Point newOriginRightBottomPt = ConvertBackPoint(_RightBottomPt, pipRectParam);
                double width = newOriginRightBottomPt.X - point.X;
                double height = _PipRectParam.Height / _PipRectParam.Width * width;
                point.Y = newOriginRightBottomPt.Y - height;
                point = ConvertPoint(point, _PipRectParam);
                newOriginRightBottomPt = ConvertPoint(newOriginRightBottomPt, _PipRectParam);
                pipRectParam.Width = width;
                pipRectParam.Height = height;
                pipRectParam.CenterPoint = new Point((point.X + newOriginRightBottomPt.X) / 2, (point.Y + newOriginRightBottomPt.Y) / 2);
            }
            else if (handle == PipItemHandle.TopCenter)
            {
                // Edge drags scale about the unchanged center: the size is twice the pointer's
                // distance from the center and the other side follows the aspect ratio. Example:
                // 200x100 with pointer at local Y -70 gives height 140 and width 280. Dragging
                // past the center gives a negative size, which IsValid rejects.
                point = ConvertBackPoint(point, pipRectParam);
                double height = -point.Y * 2;
                double width = height * _PipRectParam.Width / _PipRectParam.Height;
                pipRectParam.Width = width;
                pipRectParam.Height = height;
            }
            else if (handle == PipItemHandle.TopRight)
            {
                point = ConvertBackPoint(point, pipRectParam);
                Point newOriginLeftBottomPt = ConvertBackPoint(_LeftBottomPt, pipRectParam);
                double width = point.X - newOriginLeftBottomPt.X;
                double height = _PipRectParam.Height / _PipRectParam.Width * width;
                point.Y = newOriginLeftBottomPt.Y - height;
                point = ConvertPoint(point, _PipRectParam);
                newOriginLeftBottomPt = ConvertPoint(newOriginLeftBottomPt, _PipRectParam);
                pipRectParam.Width = width;
                pipRectParam.Height = height;
                pipRectParam.CenterPoint = new Point((point.X + newOriginLeftBottomPt.X) / 2, (point.Y + newOriginLeftBottomPt.Y) / 2);
            }
            else if (handle == PipItemHandle.RightCenter)
            {
                point = ConvertBackPoint(point, pipRectParam);
                double width = point.X * 2;
                double height = _PipRectParam.Height / _PipRectParam.Width * width;
                pipRectParam.Width = width;
                pipRectParam.Height = height;
            }
            else if (handle == PipItemHandle.BottomRight)
            {
                point = ConvertBackPoint(point, pipRectParam);
                Point newOriginLeftTopPt = ConvertBackPoint(_LeftTopPt, pipRectParam);
                double width = point.X - newOriginLeftTopPt.X;
                double height = _PipRectParam.Height / _PipRectParam.Width * width;
                point.Y = newOriginLeftTopPt.Y + height;
                point = ConvertPoint(point, _PipRectParam);
                newOriginLeftTopPt = ConvertPoint(newOriginLeftTopPt, _PipRectParam);
                pipRectParam.Width = width;
                pipRectParam.Height = height;
                pipRectParam.CenterPoint = new Point((point.X + newOriginLeftTopPt.X) / 2, (point.Y + newOriginLeftTopPt.Y) / 2);
            }
            else if (handle == PipItemHandle.BottomCenter)
            {
                point = ConvertBackPoint(point, pipRectParam);
                double height = point.Y * 2;
                double width = height * _PipRectParam.Width / _PipRectParam.Height;
                pipRectParam.Width = width;
                pipRectParam.Height = height;
            }
            else if (handle == PipItemHandle.BottomLeft)
            {
                point = ConvertBackPoint(point, pipRectParam);
                Point newOriginRighTopPt = ConvertBackPoint(_RightTopPt, pipRectParam);
                double width = newOriginRighTopPt.X - point.X;
                double height = _PipRectParam.Height / _PipRectParam.Width * width;
                point.Y = newOriginRighTopPt.Y + height;
                point = ConvertPoint(point, _PipRectParam);
                newOriginRighTopPt = ConvertPoint(newOriginRighTopPt, _PipRectParam);
                pipRectParam.Width = width;
                pipRectParam.Height = height;
                pipRectParam.CenterPoint = new Point((point.X + newOriginRighTopPt.X) / 2, (point.Y + newOriginRighTopPt.Y) / 2);
            }
            else if (handle == PipItemHandle.LeftCenter)
            {
                point = ConvertBackPoint(point, pipRectParam);
                double width = -point.X * 2;
                double height = _PipRectParam.Height / _PipRectParam.Width * width;
                pipRectParam.Width = width;
                pipRectParam.Height = height;
            }
            else if (handle == PipItemHandle.Move)
            {
                // The whole offset since mouse down is added to the committed center, because
                // pipRectParam is a fresh copy on every call.
                pipRectParam.CenterPoint.X += (point.X - _MouseDownPoint.X);
                pipRectParam.CenterPoint.Y += (point.Y - _MouseDownPoint.Y);
            }
            else if (handle == PipItemHandle.Rotate)
            {
                // The pointer angle from straight up minus the current rotation is wrapped into
                // -180..180 so the box turns the short way and the total stays continuous past
                // ±180. Example: current 170 and pointer angle -175 give -345, wrapped to 15, so
                // 185. The total is then brought within ±720 in steps of 1440.
                Vector parentCenter = point - centerPoint;
                double rotateMovement = Vector.AngleBetween(parentCenter, new Vector(0, -1)) - pipRectParam.RotateDegree;
                while (rotateMovement > 180)
                    rotateMovement -= 360;
                while (rotateMovement < -180)
                    rotateMovement += 360;
                double nowRotateDegree = pipRectParam.RotateDegree + rotateMovement;
                while (nowRotateDegree < -720)
                    nowRotateDegree += 1440;
                while (nowRotateDegree > 720)
                    nowRotateDegree -= 1440;
                pipRectParam.RotateDegree = nowRotateDegree;
            }
        }

        private Point ConvertPoint(Point point, MaskPanelAssetPipRectParam pipRectParam)
        {
            // Maps a point from the box frame to the canvas by rotating it by -RotateDegree and
            // adding the center of the given rectangle.
            double theta = -pipRectParam.RotateDegree / 180 * System.Math.PI;
            Point result = SequenceHelper.RotationPoint(point, theta);
            return new Point(pipRectParam.CenterPoint.X + result.X, pipRectParam.CenterPoint.Y + result.Y);
        }

        private Point ConvertBackPoint(Point point, MaskPanelAssetPipRectParam pipRectParam)
        {
            // Goes the other way from ConvertPoint: it subtracts the committed _PipRectParam
            // center, then rotates by +RotateDegree of the given rectangle.
            double theta = pipRectParam.RotateDegree / 180 * System.Math.PI;
            Point result = new Point(point.X - _PipRectParam.CenterPoint.X, point.Y - _PipRectParam.CenterPoint.Y);
            return SequenceHelper.RotationPoint(result, theta);
        }

        /// <summary>
        /// Adds a rotation in degrees to PipRectParam; the copy constructor copies RotateDegree
        /// here and leaves the other fields to the PipRectParam constructor.
        /// </summary>
        private class MaskPanelAssetPipRectParam : PipRectParam
        {
            public double RotateDegree;

            public MaskPanelAssetPipRectParam()
            {
            }

            public MaskPanelAssetPipRectParam(MaskPanelAssetPipRectParam other) : base(other)
            {
                RotateDegree = other.RotateDegree;
            }

            public bool IsValid()
            {
                // A result is valid when all sizes are positive, the scale on each axis is between
                // 0.1% and 200%, and the center lies within two widths and two heights of
                // (OrigionWidth/2, OrigionHeight/2). Example: OrigionWidth 360 with CenterPoint.X
                // 1100 gives |920 / 360| = 2.56, so it is rejected.
                if (Width <= 0 || Height <= 0 || OrigionWidth <= 0 || OrigionHeight <= 0 || CenterPoint == null)
                    return false;

                double widthScale = Width / OrigionWidth * 100;
                double heightScale = Height / OrigionHeight * 100;
                if (widthScale < 0.1 || heightScale < 0.1 || widthScale > 200 || heightScale > 200)
                    return false;

                double movementWidth = System.Math.Abs((CenterPoint.X - OrigionWidth / 2) / OrigionWidth);
                double movementHeight = System.Math.Abs((CenterPoint.Y - OrigionHeight / 2) / OrigionHeight);
                if (movementWidth > 2.0 || movementHeight > 2.0)
                    return false;
                return true;
            }
        }
    }
}
