/*
 * Mouse tool that moves, resizes and rotates a mask shape on a MaskDrawingCanvas. Each press or
 * hover first reads position, size and rotation from the model's 3D operator property at the
 * effect position and turns them into four rotated corner points plus a rotate handle. A press is
 * hit-tested in the order handles, body, empty space to choose what the drag changes. Each drag
 * step edits the cached values and writes them back uncommitted, and releasing the left button
 * writes them again with commit set. Position and size are kept as fractions of the preview
 * element's size, measured from the canvas center.
 */
using System;
using System.Windows.Input;
using System.Collections.Generic;
using System.Windows;
using Braveren.RenroTia.ElromexTools;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Shape state lives only in the fields below between events, so a drag relies on the values
    /// kept from the previous mouse event.
    /// </summary>
    public class MaskImportObjectMoveTools : DrawingToolsBase
    {
        /// <summary>
        /// Shape center as an offset from the canvas center, in fractions of the preview width and
        /// height; e.g. 0.25 with a 640 px wide preview is 160 px right of center.
        /// </summary>
        private double _shapePosX;
        private double _shapePosY;
        /// <summary>
        /// Shape width and height as fractions of the preview size; 1.0 is the full preview width
        /// or height.
        /// </summary>
        private double _shapeSizeX;
        private double _shapeSizeY;
        /// <summary>
        /// Rotation in degrees in screen orientation, which is the negative of the stored operator
        /// value.
        /// </summary>
        private double _shapeRotate;

        /// <summary>
        /// Width-to-height factor handed to MaskGraphicsHelper.GetAspectPoint; SetAspectRatio sets
        /// it to 0 unless the size property is locked.
        /// </summary>
        double _aspectRatio;
        /// <summary>
        /// Filled by CalCulatePoint in the order top-left, top-right, bottom-right, bottom-left,
        /// rotate handle; a handle number is its index plus one.
        /// </summary>
        private List<Point> _importObjectHandlePoint = new List<Point>();
        /// <summary>
        /// -1 means no drag, 0 means the body is being moved, and 1 to 5 is the handle grabbed at
        /// mouse down.
        /// </summary>
        private int _handleNumber = -1;
        /// <summary>
        /// Mouse position from the previous event, used to turn a body drag into per-step deltas.
        /// </summary>
        private Point _lastPoint = new Point();

        //Rectangle的最小边长
        private const double _minRectangleSize = 2.0;
        /// <summary>
        /// The minimum side during a resize is 1% of the preview width or height, but never less
        /// than _minRectangleSize pixels.
        /// </summary>
        private const double _minRectangleSizeRatio = 0.01;

        //定义handle属性
        //handle的边长/handle的半宽
        private const double _handleSize = 12.0;
        private const int _handleCount = 5;

        /// <summary>
        /// Gets or sets the area where the draw canvas is.
        /// The draw canvas's mouse event call this stand between block mouse event.
        /// </summary>
        public override IDrawSource DrawTarget
        {
            get { return base.DrawTarget; }
            set
            {
                base.DrawTarget = value;
            }
        }

        /// <summary>
        /// Processes the mouse down event.
        /// </summary>
        /// <param name="sender">The sending object.</param>
        /// <param name="e">The event arguments.</param>
        public override void OnTargetMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // UpdateGraph runs before the hit test so the handle points match the model's current
            // values, which may have changed since the last event.
            if (!this.IsEnabled) { return; }
            base.OnTargetMouseDown(sender, e);
            UpdateGraph();

            Point point = Mouse.GetPosition(DrawCanvas);

            if (e.ChangedButton == MouseButton.Left)
            {
                //思路：若有重叠时，总是优先handle->图形->空白
                _lastPoint = point;
                // Handles are tested before the body, so a handle that overlaps the shape wins.
                BraverenDrawHitResultStruct result = ImportObjectMakeHitTest(point);
                switch (result.Result)
                {
                    case HitResult.None:
                        _handleNumber = -1;
                        break;

                    case HitResult.MouseWithin:
                        // Grabbing the body starts a move; capturing the mouse keeps move and up
                        // events coming to the canvas when the pointer leaves it.
                        _handleNumber = 0;
                        DrawCanvas.CaptureMouse();
                        break;
                    case HitResult.HandleWithin:
                        // HitHandleNumber is already one-based, so it can be stored directly as
                        // _handleNumber.
                        int number = result.HitHandleNumber;
                        if (number > 0)
                        {
                            _handleNumber = number;
                            DrawCanvas.CaptureMouse();
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Processes the mouse move event.
        /// </summary>
        /// <param name="sender">The sending object.</param>
        /// <param name="e">The event arguments.</param>
        public override void OnTargetMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (!this.IsEnabled) { return; }
            base.OnTargetMouseMove(sender, e);

            Point point = Mouse.GetPosition(DrawCanvas);

            //若未按鼠标键进行拖动
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                // With no button pressed, the shape is refreshed and the cursor shows what a press
                // at this spot would grab.
                UpdateGraph();
                BraverenDrawHitResultStruct result = ImportObjectMakeHitTest(point);
                Cursor cursor = null;

                switch (result.Result)
                {
                    case HitResult.None:
                        cursor = Cursors.Arrow;
                        break;

                    case HitResult.MouseWithin:
                        cursor = Cursors.SizeAll;
                        break;

                    case HitResult.HandleWithin:
                        cursor = ImportObjectGetHandleCursor(result.HitHandleNumber);
                        break;

                    default:
                        cursor = Cursors.Arrow;
                        break;
                }

                DrawCanvas.Cursor = cursor;
            }
            //若按下鼠标键进行拖动（_handleNumber指的是开始捕获的编号）
            else if (e.LeftButton == MouseButtonState.Pressed)
            {
                // The delta is taken against the previous event and _lastPoint advances every
                // step, so a body move adds up small steps instead of measuring from the press
                // point.
                double deltaX = point.X - _lastPoint.X;
                double deltaY = point.Y - _lastPoint.Y;

                _lastPoint = point;

                // With no grab, dragging does nothing. A body drag passes the delta instead of a
                // position. Corner handles first read the aspect lock, and the rotate handle uses
                // the absolute pointer position.
                if (_handleNumber < 0)
                    return;
                else if (_handleNumber == 0)
                    point = new Point(deltaX, deltaY);
                else if (_handleNumber >= (int)GraphHandleNumber.Graph_TopLeft && _handleNumber <= (int)GraphHandleNumber.Graph_BottomLeft)
                    SetAspectRatio();

                ImportObjectMoveHandleTo(point, _handleNumber);
                // Every drag step writes the model without committing; OnTargetMouseUp writes the
                // final values with commit set.
                ModifyProperty(false);
            }
        }

        /// <summary>
        /// Processes the mouse up event.
        /// </summary>
        /// <param name="sender">The sending object.</param>
        /// <param name="e">The event arguments.</param>
        public override void OnTargetMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (!this.IsEnabled) { return; }
            base.OnTargetMouseUp(sender, e);

            if (e.ChangedButton == MouseButton.Left)
            {
                // Only a left-button release commits, while capture is released for any button.
                ModifyProperty(true);
            }

            DrawCanvas.ReleaseMouseCapture();
        }

        /// <summary>
        /// 鼠标点击判断，并输出判断结果与在handlePoint的位置
        /// </summary>
        private BraverenDrawHitResultStruct ImportObjectMakeHitTest(Point point)
        {
            // The result defaults to no hit when the point is on no handle and outside the shape.
            BraverenDrawHitResultStruct hitStruct = new BraverenDrawHitResultStruct();

            for (int i = 0; i < _importObjectHandlePoint.Count; i++)
            {
                // Handles are tested in list order, so where two handle squares overlap the lower
                // number wins.
                if (GetHandleRectangle(_importObjectHandlePoint[i]).Contains(point))
                {
                    hitStruct.Result = HitResult.HandleWithin;
                    hitStruct.HitHandleNumber = i + 1;
                    return hitStruct;
                }
            }

            // Body hit uses the rotated outline, so a rotated shape is hit only inside its real
            // corners and not inside its bounding box.
            if (ImportObjectContains(point))
            {
                hitStruct.Result = HitResult.MouseWithin;
                return hitStruct;
            }

            return hitStruct;
        }


        /// <summary>
        /// 计算并获得handle矩形
        /// </summary>
        /// <returns></returns>
        private Rect GetHandleRectangle(Point handlePoint)
        {
            // A square of _handleSize centered on the handle, e.g. handle (100, 50) gives a
            // rectangle at (94, 44) of size 12 x 12.
            return new Rect(handlePoint.X - (_handleSize / 2), handlePoint.Y - (_handleSize / 2), _handleSize, _handleSize);
        }

        /// <summary>
        /// 矩形顶点进行顺次相连查看分析是否动
        /// </summary>
        private bool ImportObjectContains(Point point)
        {
            // Inside test for a convex polygon: for each edge between successive corners, the
            // cross product of the edge vector with the vector from the edge start to the point
            // must not be negative. On screen, with y pointing down, an inside point gives
            // positive values for the corner order used here, and a point on an edge gives 0 and
            // counts as inside.
            double x = point.X,
                    y = point.Y;

            double vX = 0, vY = 0, rX = 0, rY = 0;
            double vectorMul = 0;

            // Count - 1 leaves out the rotate handle, so only the four corners form the outline.
            for (int i = 0; i < _importObjectHandlePoint.Count - 1; i++)
            {
                //点与各顶点构造的向量
                vX = x - _importObjectHandlePoint[i].X;
                vY = y - _importObjectHandlePoint[i].Y;

                //构造矩形所有边的向量
                if (i != _importObjectHandlePoint.Count - 2)
                {
                    rX = _importObjectHandlePoint[i + 1].X - _importObjectHandlePoint[i].X;
                    rY = _importObjectHandlePoint[i + 1].Y - _importObjectHandlePoint[i].Y;
                }
                else
                {
                    rX = _importObjectHandlePoint[0].X - _importObjectHandlePoint[i].X;
                    rY = _importObjectHandlePoint[0].Y - _importObjectHandlePoint[i].Y;
                }

                //顺时针转动时，所有的向量积值为负
                vectorMul = rX * vY - vX * rY;
                // One negative cross product puts the point outside that edge, so the test can
                // stop early.
                if (vectorMul < 0)
                    return false;

            }
            // If the point list is empty the loop never runs and the point counts as inside.
            return true;
        }

        /// <summary>
        /// 获得鼠标悬浮在对应节点的样式
        /// 获取的是旋转后直接顶点样式
        /// </summary>
        /// <param name="handleNumber">Handle number.</param>
        private Cursor ImportObjectGetHandleCursor(int handleNumber)
        {
            // Corner cursors are angled from the current rotation, e.g. rotation 30 with the
            // top-right handle asks for a resize cursor at 165 degrees.
            GraphHandleNumber handle = (GraphHandleNumber)handleNumber;
            double cursorAngle = 0.0f;

            switch (handle)
            {
                case GraphHandleNumber.Graph_TopLeft:
                    cursorAngle = 45f;
                    break;

                case GraphHandleNumber.Graph_TopRight:
                    cursorAngle = 135f;
                    break;

                case GraphHandleNumber.Graph_BottomRight:
                    cursorAngle = 45f;
                    break;

                case GraphHandleNumber.Graph_BottomLeft:
                    cursorAngle = 135f;
                    break;

                case GraphHandleNumber.Graph_Rotate:
                    return ((CursorHelper)Application.Current.FindResource("TitlePlayerRotateCursor")).Cursor;
            }

            // Handle numbers past the end of the point list get the plain arrow.
            return (handleNumber <= _importObjectHandlePoint.Count) ? SequenceHelper.GetResizeCursor(_shapeRotate + cursorAngle) : Cursors.Arrow;
        }

        /// <summary>
        /// 移动Handle，参数为移动后该节点点的位置
        /// </summary>
        /// <returns>The move handle to.</returns>
        /// <param name="point">Point.</param>
        /// <param name="handleNumber">Handle number.</param>
        private void ImportObjectMoveHandleTo(Point point, int handleNumber)
        {
            // For handle 0 the point holds the delta from OnTargetMouseMove, not a position.
            if (handleNumber == 0)
            {
                ImportObjectMove(point.X, point.Y);
                return;
            }

            GraphHandleNumber handle = (GraphHandleNumber)handleNumber;

            MaskDrawingCanvas maskCanvas = DrawCanvas as MaskDrawingCanvas;
            // Resizing and rotating need all five handle points that CalCulatePoint builds; with
            // any other count the drag step does nothing.
            if (maskCanvas == null || _importObjectHandlePoint.Count != 5)
                return;

            // Angle in radians with the sign flipped back to the operator's direction.
            double angle = -_shapeRotate / 180 * Math.PI; //旋转角度
            Point lt_previous = _importObjectHandlePoint[0];
            Point rt_previous = _importObjectHandlePoint[1];
            Point rb_previous = _importObjectHandlePoint[2];
            Point lb_previous = _importObjectHandlePoint[3];
            // The rotation center is the midpoint of the top-left and bottom-right corners, which
            // is the shape center for any rotation.
            Point rotateCenter = new Point((lt_previous.X + rb_previous.X) / 2, (lt_previous.Y + rb_previous.Y) / 2);

            //在旋转后的矩形中，我们得加最小限制，保证其在限制范围内
            //max-size的设置
            double temp;
            // E.g. a 1280 px wide preview gives 12.8 px, while a 150 px one gives 1.5 px and is
            // raised to the 2 px floor.
            double minRectangleSizeWidth = ((temp = _minRectangleSizeRatio * maskCanvas.PreviewView.PreviewUIElementWidth) < _minRectangleSize) ? _minRectangleSize : temp;
            double minRectangleSizeHeight = ((temp = _minRectangleSizeRatio * maskCanvas.PreviewView.PreviewUIElementHeight) < _minRectangleSize) ? _minRectangleSize : temp;

            //drag时对应与handle移动后座标的改变
            switch (handle)
            {
                // Each corner case puts the dragged corner at the pointer, limits it against the
                // opposite corner, rebuilds the other corners, applies the aspect factor, then
                // stores position and size from top-left and bottom-right.
                case GraphHandleNumber.Graph_TopLeft:
                    lt_previous = point;
                    MaskGraphicsHelper.GetLimitPoint(ref lt_previous, rb_previous, rotateCenter, angle, minRectangleSizeWidth, minRectangleSizeHeight, handle);
                    MaskGraphicsHelper.GetResizeRectFrame(handle, angle, ref lt_previous, ref rt_previous, ref rb_previous, ref lb_previous);
                    MaskGraphicsHelper.GetAspectPoint(handle, _aspectRatio, angle, ref lt_previous, ref rt_previous, ref rb_previous, ref lb_previous);
                    SetPoint(lt_previous, rb_previous);
                    break;

                case GraphHandleNumber.Graph_TopRight:
                    rt_previous = point;
                    MaskGraphicsHelper.GetLimitPoint(ref rt_previous, lb_previous, rotateCenter, angle, minRectangleSizeWidth, minRectangleSizeHeight, handle);
                    MaskGraphicsHelper.GetResizeRectFrame(handle, angle, ref lt_previous, ref rt_previous, ref rb_previous, ref lb_previous);
                    MaskGraphicsHelper.GetAspectPoint(handle, _aspectRatio, angle, ref lt_previous, ref rt_previous, ref rb_previous, ref lb_previous);
                    SetPoint(lt_previous, rb_previous);
                    break;

                case GraphHandleNumber.Graph_BottomRight:
                    rb_previous = point;
                    MaskGraphicsHelper.GetLimitPoint(ref rb_previous, lt_previous, rotateCenter, angle, minRectangleSizeWidth, minRectangleSizeHeight, handle);
                    MaskGraphicsHelper.GetResizeRectFrame(handle, angle, ref lt_previous, ref rt_previous, ref rb_previous, ref lb_previous);
                    MaskGraphicsHelper.GetAspectPoint(handle, _aspectRatio, angle, ref lt_previous, ref rt_previous, ref rb_previous, ref lb_previous);
                    SetPoint(lt_previous, rb_previous);
                    break;

                case GraphHandleNumber.Graph_BottomLeft:
                    lb_previous = point;
                    MaskGraphicsHelper.GetLimitPoint(ref lb_previous, rt_previous, rotateCenter, angle, minRectangleSizeWidth, minRectangleSizeHeight, handle);
                    MaskGraphicsHelper.GetResizeRectFrame(handle, angle, ref lt_previous, ref rt_previous, ref rb_previous, ref lb_previous);
                    MaskGraphicsHelper.GetAspectPoint(handle, _aspectRatio, angle, ref lt_previous, ref rt_previous, ref rb_previous, ref lb_previous);
                    SetPoint(lt_previous, rb_previous);
                    break;

                case GraphHandleNumber.Graph_Rotate:
                    // The helper works in the operator's sign convention, so the angle is negated
                    // going in and the result negated coming out.
                    _shapeRotate = -GraphicsHelper.GetGraphRotate(point, rotateCenter, -_shapeRotate);
                    break;
            }
        }

        /// <summary>
        /// 移动整个区域，参数为坐标增加的量
        /// </summary>
        private void ImportObjectMove(double dX, double dY)
        {
            MaskDrawingCanvas maskCanvas = DrawCanvas as MaskDrawingCanvas;

            if (maskCanvas == null)
                return;

            // The pixel delta becomes a fraction of the preview, e.g. 10 px on a 500 px wide
            // preview adds 0.02.
            _shapePosX = _shapePosX + (dX / maskCanvas.PreviewView.PreviewUIElementWidth);
            _shapePosY = _shapePosY + (dY / maskCanvas.PreviewView.PreviewUIElementHeight);
        }

        /// <summary>
        /// resize和restore后需要设置新的中心点、camera中的pos以及size
        /// 里面存着Draw Center
        /// 将move resize rotate后的点求出center 和size
        /// 对应将pos size转化为z值为0的图像 所以需要先将 中心点转化为z=0上的点 然后算出图像坐标那么就算出pos
        /// each时刻shape的pos和size的比重都不一样
        /// </summary>
        private void SetPoint(Point tl, Point br)
        {
            MaskDrawingCanvas maskCanvas = DrawCanvas as MaskDrawingCanvas;
            if (maskCanvas == null)
                return;
            // Turns two corners back into fractional center and size. E.g. canvas 800 x 600,
            // preview 640 x 360, corners (100, 50) and (300, 150) give size 0.3125 x 0.2778 and
            // center (200, 100), so position is (-0.3125, -0.5556).
            Point Center = new Point(maskCanvas.ActualWidth / 2, maskCanvas.ActualHeight / 2);
            _shapeSizeX = (br.X - tl.X) / maskCanvas.PreviewView.PreviewUIElementWidth;
            _shapeSizeY = (br.Y - tl.Y) / maskCanvas.PreviewView.PreviewUIElementHeight;

            _shapePosX = (((br.X + tl.X) / 2) - Center.X) / maskCanvas.PreviewView.PreviewUIElementWidth;
            _shapePosY = (((br.Y + tl.Y) / 2) - Center.Y) / maskCanvas.PreviewView.PreviewUIElementHeight;

            // The handle points are rebuilt at once so the next hit test and cursor match the new
            // size.
            CalCulatePoint();
        }

        /// <summary>
        /// 从OPERATOR获取参数并计算handle点
        /// </summary>
        private void UpdateGraph()
        {
            // The parameters are read before CalCulatePoint runs, because it builds the handle
            // points from those fields.
            GetParameterFromIOP();
            CalCulatePoint();
        }

        /// <summary>
        /// 从IOP获取shape的位置、大小以及旋转参数
        /// </summary>
        private void GetParameterFromIOP()
        {
            MaskEditorModel maskmodel = this.DataContext as MaskEditorModel;
            if (maskmodel == null)
            {
                return;
            }
            // Stored values are percentages and are divided by 100; Y and rotation are negated for
            // screen orientation. With a missing parameter, position and rotation default to 0 and
            // size to 100, which is the full preview.
            _shapePosX = GetValue<double>(OperatorIDs.Mask3DParameterID_ShapePositionX, 0, maskmodel.Get3DProeprty()) / 100;
            _shapePosY = -GetValue<double>(OperatorIDs.Mask3DParameterID_ShapePositionY, 0, maskmodel.Get3DProeprty()) / 100;
            _shapeSizeX = GetValue<double>(OperatorIDs.Mask3DParameterID_ShapeSizeX, 100, maskmodel.Get3DProeprty()) / 100;
            _shapeSizeY = GetValue<double>(OperatorIDs.Mask3DParameterID_ShapeSizeY, 100, maskmodel.Get3DProeprty()) / 100;
            _shapeRotate = -GetValue<double>(OperatorIDs.Mask3DParameterID_ShapeRotate, 0, maskmodel.Get3DProeprty());
        }

        /// <summary>
        /// size 锁定时进行调整
        /// </summary>
        private void SetAspectRatio()
        {
            MaskDrawingCanvas maskCanvas = DrawCanvas as MaskDrawingCanvas;
            MaskEditorModel model = this.DataContext as MaskEditorModel;
            if (model == null || maskCanvas == null)
            {
                return;
            }

            // The factor is reset on every call, so it stays 0 unless the size lock is found and
            // locked.
            _aspectRatio = 0;;

            ValuePropertyBase v, vp;
            string theID;
            Braveren.RenroTia.EditorComponents.Util.OperatorPropertyBag opb = model.MaskObjectContentOperatorPropertyBag;
            if (opb != null)
            {
                theID = opb.GetBagValueID(Braveren.TaltaNia.OperatorIDs.Mask3DParameterID_ShapeSizeX);
                if (opb.TheBag != null)
                {
                    v = opb.TheBag.GetProperty(theID);
                    vp = v == null ? null : v.Parent;
                    if (vp != null && vp.PropertyLocking != null)
                    {
                        // The lock ratio is scaled by the preview's width-to-height ratio, e.g.
                        // lockRatio 1 with a 640 x 360 preview gives about 1.778.
                        if (vp.PropertyLocking.IsLocked)
                            _aspectRatio = vp.PropertyLocking.lockRatio * (maskCanvas.PreviewView.PreviewUIElementWidth / maskCanvas.PreviewView.PreviewUIElementHeight);
                    }
                }
            } 
        }

        /// <summary>
        /// Creates the screen cordinates corresponding to the graph coordinates.
        /// </summary>
        private void CalCulatePoint()
        {
            MaskDrawingCanvas maskCanvas = DrawCanvas as MaskDrawingCanvas;
            if (maskCanvas == null)
                return;
            // The fractional state is turned back into pixels around the canvas center; this is
            // the reverse of SetPoint.
            Point Center = new Point(maskCanvas.ActualWidth / 2, maskCanvas.ActualHeight / 2);
            Size DrawSize = new Size(maskCanvas.PreviewView.PreviewUIElementWidth, maskCanvas.PreviewView.PreviewUIElementHeight);

            // E.g. canvas 800 x 600, preview 640 x 360 and position 0 put the shape center at
            // (400, 300).
            Point shapePoint = new Point(Center.X + _shapePosX * DrawSize.Width, Center.Y + _shapePosY * DrawSize.Height);

            // The corners lie half a size from the center; with size 0.5 x 0.5 this gives top-left
            // (240, 210) and bottom-right (560, 390) before rotation.
            Point drawPoint = new Point(shapePoint.X - (_shapeSizeX * DrawSize.Width / 2), shapePoint.Y - (_shapeSizeY * DrawSize.Height / 2));
            Point drawPoint2 = new Point(shapePoint.X + (_shapeSizeX * DrawSize.Width / 2), shapePoint.Y - (_shapeSizeY * DrawSize.Height / 2));
            Point drawPoint3 = new Point(shapePoint.X - (_shapeSizeX * DrawSize.Width / 2), shapePoint.Y + (_shapeSizeY * DrawSize.Height / 2));
            Point drawPoint4 = new Point(shapePoint.X + (_shapeSizeX * DrawSize.Width / 2), shapePoint.Y + (_shapeSizeY * DrawSize.Height / 2));

            // The rotate handle sits 10 px above the middle of the unrotated top edge, e.g. (400,
            // 200) in the example above.
            Point m_rotatePoint = new Point((drawPoint.X + drawPoint2.X) / 2, (drawPoint.Y + drawPoint2.Y) / 2 - 10);

            // All five points are rotated about the shape center by _shapeRotate, so the handles
            // follow the drawn rotation.
            double angle = _shapeRotate / 180 * Math.PI;
            Point drawPointA = GraphicsHelper.RotatePoint(drawPoint, angle, shapePoint);
            Point drawPointB = GraphicsHelper.RotatePoint(drawPoint2, angle, shapePoint);
            Point drawPointC = GraphicsHelper.RotatePoint(drawPoint3, angle, shapePoint);
            Point drawPointD = GraphicsHelper.RotatePoint(drawPoint4, angle, shapePoint);

            Point m_rotatePointA = GraphicsHelper.RotatePoint(m_rotatePoint, angle, shapePoint);
            // The list is rebuilt each time; corners are added clockwise as top-left, top-right,
            // bottom-right, bottom-left, which ImportObjectContains and ImportObjectMoveHandleTo
            // depend on.
            _importObjectHandlePoint.Clear();
            _importObjectHandlePoint.Add(drawPointA);
            _importObjectHandlePoint.Add(drawPointB);
            _importObjectHandlePoint.Add(drawPointD);
            _importObjectHandlePoint.Add(drawPointC);
            _importObjectHandlePoint.Add(m_rotatePointA);
        }
        
        /// <summary>
        /// Gets the interpolated parameter value at the effect position.
        /// </summary>
        /// <returns>The value.</returns>
        /// <param name="pID">Parameter ID.</param>
        /// <param name="defaultV">Default value.</param>
        /// <param name="iop">Operator property.</param>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        private T GetValue<T>(int pID, T defaultV, Braveren.TaltaNia.IOperatorProperty iop)
        {
            // Without a property, a model, a parameter or an interpolated value, the caller's
            // default comes back.
            MaskEditorModel maskmodel = this.DataContext as MaskEditorModel;
            if (iop == null || maskmodel == null)
            {
                return defaultV;
            }
            IParameter pa = iop.GetParameter(pID);

            if (pa == null)
            {
                return defaultV;
            }

            // The value is interpolated at the model's current effect position, so the tool shows
            // the shape as it is at that time.
            ParameterValue pv = pa.InterpolatedValue(maskmodel.EffectPosition);
            if (pv == null)
            {
                return defaultV;
            }
            // Int, Double and Binary values are converted to T with Convert.ChangeType; any other
            // value type returns the default.
            switch (pv.ValueType)
            {
                case ParameterType.Int:
                    return (T)System.Convert.ChangeType(((TypedParameterValue<int>)pv).Value, typeof(T));
                case ParameterType.Double:
                    return (T)System.Convert.ChangeType(((TypedParameterValue<double>)pv).Value, typeof(T));
                case ParameterType.Binary:
                    return (T)System.Convert.ChangeType(((TypedParameterValue<byte[]>)pv).Value, typeof(T));
                default:
                    break;
            }
            return defaultV;
        }

        private void ModifyProperty(bool commit)
        {
            MaskEditorModel model = this.DataContext as MaskEditorModel;

            if (model == null)
            {
                return;
            }

            // Builds SetValueAndInterpolation actions for position X and Y, size X and Y, and
            // rotation at the current effect position, with relative time, Bezier value
            // interpolation and linear time interpolation.
            List<OperatorInterpolationAction> actionsPositionCenter = new List<OperatorInterpolationAction>();
            OperatorInterpolationAction action = new OperatorInterpolationAction();
            action.type = OperatorInterpolationActionType.SetValueAndInterpolation;
            action.ParameterID = OperatorIDs.Mask3DParameterID_ShapePositionX;
            // Fractions are stored back as percentages, e.g. position 0.25 is written as 25; Y and
            // rotation are negated again to match GetParameterFromIOP.
            action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, _shapePosX * 100), new MTime((double)model.EffectPosition)) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE }, null, InterpolationTypes.Bezier, TimeInterpolation.linear);
            actionsPositionCenter.Add(action);

            action.ParameterID = OperatorIDs.Mask3DParameterID_ShapePositionY;
            action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, -_shapePosY * 100), model.EffectPosition) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE }, null, InterpolationTypes.Bezier, TimeInterpolation.linear);
            actionsPositionCenter.Add(action);

            action.ParameterID = OperatorIDs.Mask3DParameterID_ShapeSizeX;
            action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, _shapeSizeX * 100), model.EffectPosition) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE }, null, InterpolationTypes.Bezier, TimeInterpolation.linear);
            actionsPositionCenter.Add(action);

            action.ParameterID = OperatorIDs.Mask3DParameterID_ShapeSizeY;
            action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, _shapeSizeY * 100), model.EffectPosition) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE }, null, InterpolationTypes.Bezier, TimeInterpolation.linear);
            actionsPositionCenter.Add(action);

            action.ParameterID = OperatorIDs.Mask3DParameterID_ShapeRotate;
            action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, -_shapeRotate), model.EffectPosition) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE }, null, InterpolationTypes.Bezier, TimeInterpolation.linear);
            actionsPositionCenter.Add(action);

            IOperatorProperty iop = model.Get3DProeprty();
            IOperatorPropertyHelper helper = AppFramework.PublicInterface.Get<IOperatorPropertyHelper>();
            // The helper returns the modified operator property, which replaces iop before it is
            // stored.
            iop = helper.ModifyOperator(iop, actionsPositionCenter.ToArray(), new MTime(0), true);
            // commit is false for each drag step and true only when the left button is released.
            model.Set3DProperty(iop, commit);
        }
    }
}
