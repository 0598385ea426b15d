/*
 * Edits a gradient mask on a drawing canvas in two phases. First a start-to-end arrow is shown.
 * Once DrawEnd marks the graph complete, it becomes a rectangle covering the canvas that can be
 * moved, resized by its corners and rotated. Corners are kept unrotated, in canvas pixels, in
 * _pointList; the rotation is applied only when drawing, hit-testing and locating handles. Each
 * edit ends with CalcPosAndSize, AsynToProperty and RefreshDrawing, which turn the pixel geometry
 * into canvas-relative position and size, write them with the serialized path as keyframes on the
 * operator, and redraw. GetParameterFromIOP reads those values back and rebuilds pixel geometry,
 * while the gradient pixels come from a native GraphCalculate.dll call.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;


namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Mask graph whose geometry lives in pixel fields while the operator holds canvas-relative
    /// values; the two are kept in step by the Calc* methods.
    /// </summary>
    internal class MaskGraphGradient : MaskGraphBase
    {
        /// <summary>
        /// Corner points in the converted form produced by CalcPathPoint; only top-left and
        /// bottom-right are serialized, the other two are derived again from them.
        /// </summary>
        private Point _topLeftPt;
        private Point _topRightPt;
        private Point _bottomRightPt;
        private Point _bottomLeftPt;
        /// <summary>
        /// Start and end of the gradient arrow in canvas pixels; corner drags rescale them with the
        /// rectangle and Move shifts them.
        /// </summary>
        private Point _startPt;
        private Point _endPt;

        /// <summary>
        /// Size as a fraction of canvas width and height, so 1.0 spans the full canvas; the
        /// operator stores it multiplied by 100.
        /// </summary>
        private double _sizeX = 1.0;
        private double _sizeY = 1.0;
        /// <summary>
        /// Four unrotated corners in canvas pixels, ordered top-left, top-right, bottom-right,
        /// bottom-left; indices 0 and 2 form the diagonal used for the centre. Empty until DrawEnd
        /// or CalcActualPoint fills it.
        /// </summary>
        private List<Point> _pointList = new List<Point>() ;
        /// <summary>
        /// Offset of the rectangle centre from the canvas centre, as a fraction of canvas size.
        /// </summary>
        private double _positionX;
        private double _positionY;
        /// <summary>
        /// Rotation in degrees; the operator stores it with the opposite sign.
        /// </summary>
        private double _rotate;

        /// <summary>
        /// During a resize, opposite corners keep at least the larger of 1% of the parent's size
        /// and 2 pixels between them.
        /// </summary>
        private const double _minRectangleSize = 2.0;
        private const double _minRectangleSizeRatio = 0.01;

        public Point StartPt
        {
            get { return _startPt; }
            set
            {
                if (_startPt != value)
                {
                    _startPt = value;
                }
            }
        }

        public Point EndPt
        {
            get { return _endPt; }
            set
            {
                if (_endPt != value)
                {
                    _endPt = value;
                }
            }
        }

        /// <summary>
        /// Arrow start and end converted by CalcPathPoint; together with the two corner fields they
        /// make up the serialized path.
        /// </summary>
        private Point _pathStartPt;
        private Point _pathEndPt;

        /// <summary>
        /// Native routine that fills a BGRA pixel buffer from a packed parameter block;
        /// GetGradientImage is the caller here.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("GraphCalculate.dll",
   EntryPoint = "GraphCalculate_MaskTools_SurroundFeather")]
        public static extern bool GraphCalculate_MaskTools_SurroundFeather(
            int nRows, int nCols, int graphMode, byte[] pData, byte[] pFeatherData, bool isFilled, int nImageRows, int nImageCols, byte[] pInImageData);

        /// <summary>
        /// Pushes the initial field values to the operator at once; _pointList is still empty here,
        /// so the path carries default points.
        /// </summary>
        public MaskGraphGradient(DrawingCanvasBase parent, IOperatorProperty iop, MTime position, MTime duration)
       : base(parent)
        {
            _iop = iop;
            _iop.Duration = duration;
            _position = position;
            _effectDuration = duration;
            AsynToProperty();
        }

        /// <summary>
        /// Writes each parameter as a step-interpolated keyframe at _position and replaces _iop
        /// with what ModifyOperator returns. Position and size are scaled by 100, and Y position
        /// and rotation are negated; GetParameterFromIOP reverses both. Call CalcPosAndSize first,
        /// because PathToArray converts points with the current position and size.
        /// </summary>
        public override void AsynToProperty()
        {
            var opHelper = PublicInterface.Get<IOperatorPropertyHelper>();
            var actions = new List<OperatorInterpolationAction>();
            OperatorInterpolationAction action;
            //positionX
            action = new OperatorInterpolationAction();
            action.type = OperatorInterpolationActionType.InsertKeyFrame;
            action.ParameterID = EffectGuidParameterIDs.MaskParameterID_PositionXID;
            action.key = new Keyframe(new ParameterPoint
            {
                Value = new TypedParameterValue<double>(ParameterType.Double, _positionX * 100),
                Time = new MTime(_position),
                ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_ABSOLUTE,
            }, null, InterpolationTypes.Step, TimeInterpolation.Linear);
            actions.Add(action);
            //positionY
            action = new OperatorInterpolationAction();
            action.type = OperatorInterpolationActionType.InsertKeyFrame;
            action.ParameterID = EffectGuidParameterIDs.MaskParameterID_PositionYID;
            // Y is negated, so a centre at -0.083 of the canvas height (above the middle) is
            // stored as 8.3.
            action.key = new Keyframe(new ParameterPoint
            {
                Value = new TypedParameterValue<double>(ParameterType.Double, -_positionY * 100),
                Time = new MTime(_position),
                ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_ABSOLUTE,
            }, null, InterpolationTypes.Step, TimeInterpolation.Linear);
            actions.Add(action);

            //SizeX
            action = new OperatorInterpolationAction();
            action.type = OperatorInterpolationActionType.InsertKeyFrame;
            action.ParameterID = EffectGuidParameterIDs.MaskParameterID_SizeXID;
            action.key = new Keyframe(new ParameterPoint
            {
                Value = new TypedParameterValue<double>(ParameterType.Double, _sizeX*100),
                Time = new MTime(_position),
                ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_ABSOLUTE,
            }, null, InterpolationTypes.Step, TimeInterpolation.Linear);
            actions.Add(action);
            //SizeY
            action = new OperatorInterpolationAction();
            action.type = OperatorInterpolationActionType.InsertKeyFrame;
            action.ParameterID = EffectGuidParameterIDs.MaskParameterID_SizeYID;
            action.key = new Keyframe(new ParameterPoint
            {
                Value = new TypedParameterValue<double>(ParameterType.Double, _sizeY * 100),
                Time = new MTime(_position),
                ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_ABSOLUTE,
            }, null, InterpolationTypes.Step, TimeInterpolation.Linear);
            actions.Add(action);

            //Rotate
            action = new OperatorInterpolationAction();
            action.type = OperatorInterpolationActionType.InsertKeyFrame;
            action.ParameterID = EffectGuidParameterIDs.MaskParameterID_RotateID;
            action.key = new Keyframe(new ParameterPoint
            {
                Value = new TypedParameterValue<double>(ParameterType.Double, -_rotate),
                Time = new MTime(_position),
                ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_ABSOLUTE,
            }, null, InterpolationTypes.Step, TimeInterpolation.Linear);
            actions.Add(action);

            //Path
            action = new OperatorInterpolationAction();
            action.type = OperatorInterpolationActionType.InsertKeyFrame;
            action.ParameterID = EffectGuidParameterIDs.MaskParameterID_PathID;
            // PathToArray also refreshes the converted path fields as a side effect.
            action.key = new Keyframe(new ParameterPoint
            {
                Value = new TypedParameterValue<byte[]>(ParameterType.Binary, PathToArray()),
                Time = new MTime(_position),
                ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_ABSOLUTE,
            }, null, InterpolationTypes.Step, TimeInterpolation.Linear);
            actions.Add(action);

            //Complete
            action = new OperatorInterpolationAction();
            action.type = OperatorInterpolationActionType.InsertKeyFrame;
            action.ParameterID = EffectGuidParameterIDs.MaskParameterID_CompleteID;
            // The completion flag and display flag are stored as 0 or 1.
            action.key = new Keyframe(new ParameterPoint
            {
                Value = new TypedParameterValue<int>(ParameterType.Int, Convert.ToInt32(IsCompleteGraph)),
                Time = new MTime(_position),
                ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_ABSOLUTE,
            }, null, InterpolationTypes.Step, TimeInterpolation.Linear);
            actions.Add(action);

            //IsDisplayEffect
            action = new OperatorInterpolationAction();
            action.type = OperatorInterpolationActionType.InsertKeyFrame;
            action.ParameterID = OperatorIDs.MaskGraphCommonID_IsDisplayEffect;
            action.key = new Keyframe(new ParameterPoint
            {
                Value = new TypedParameterValue<int>(ParameterType.Int, Convert.ToInt32(IsDisplayEffect)),
                Time = new MTime(_position),
                ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_ABSOLUTE,
            }, null, InterpolationTypes.Step, TimeInterpolation.Linear);
            actions.Add(action);

            // The operator returned by the helper replaces the one held in _iop.
            _iop = opHelper.ModifyOperator(IOP, actions.ToArray(), MTime.Zero, true);
        }
        public override void Draw(DrawingContext drawingContext)
        {
            DrawGradient(drawingContext);
        }
        /// <summary>
        /// Does nothing without a MaskDrawingCanvas parent or when the effect is hidden. Before
        /// completion only the arrow is drawn. Afterwards it draws the handles, the dashed rotated
        /// outline, the native gradient image stretched over the canvas, and a line from the top
        /// edge midpoint to GetHandle(5).
        /// </summary>
        private void DrawGradient(DrawingContext drawingContext)
        {
            var parent = ParentDrawingCanvas as MaskDrawingCanvas;
            if (parent == null || !IsDisplayEffect)
            {
                return;
            }
            // Arrow phase: a dot at the start, the shaft, and two 10-pixel head strokes from
            // GetArrowPoint.
            if (!IsCompleteGraph)
            {
                drawingContext.DrawEllipse(new SolidColorBrush(Colors.White), null, _startPt, 4, 4);

                var pen = new Pen(new SolidColorBrush(Colors.White), 1);
                drawingContext.DrawLine(pen, _startPt, _endPt);
                var arrows = GetArrowPoint(10);
                drawingContext.DrawLine(pen, _endPt, arrows[0]);
                drawingContext.DrawLine(pen, _endPt, arrows[1]);
                return;
            }

            // Everything below indexes corners 0 to 3, so it relies on DrawEnd or CalcActualPoint
            // having filled _pointList.
            var rotatedPoints = GetRectPointAfterRotate();
            for (int i = 1; i <= HandleCount; i++)
            {
                DrawTracker(drawingContext, GetHandle(i), _internalBrush);
            }
            var axisPen = new Pen(_internalBrush, 1);
            axisPen.DashStyle = DashStyles.Dash;
            StreamGeometry streamGeometry = new StreamGeometry();
            using (StreamGeometryContext ctx = streamGeometry.Open())
            {
                // The figure is closed, so the outline joins the last corner back to the first;
                // with a null brush only the dashed stroke shows.
                ctx.BeginFigure(rotatedPoints[0], true /* is filled */, true /* is closed */);

                PointCollection points = new PointCollection();
                for (int i = 1; i < rotatedPoints.Count; i++)
                {
                    points.Add(rotatedPoints[i]);
                }
                ctx.PolyLineTo(points, true /* is stroked */, true /* is smooth join */);
            }
            drawingContext.DrawGeometry(null, axisPen, streamGeometry);

            

            // The image is rebuilt by the native call on each draw, sized to the canvas in whole
            // pixels.
            var image = GetGradientImage(true);
            drawingContext.DrawImage(image, new Rect(0, 0, ParentDrawingCanvas.ActualWidth, ParentDrawingCanvas.ActualHeight));

            // Midpoint of the rotated top edge, between corners 0 and 1.
            var BarCenterPoint = new Point((rotatedPoints[0].X + rotatedPoints[1].X) / 2, (rotatedPoints[0].Y + rotatedPoints[1].Y) / 2);
            drawingContext.DrawLine(new Pen(_internalBrush, 1), BarCenterPoint, GetHandle(5));
        }

        private void DrawTracker(DrawingContext drawingContext, Point center, SolidColorBrush handleBrush)
        {
            drawingContext.DrawEllipse(handleBrush, null, center, 3, 3);
        }

     
        /// <summary>
        /// Rotates each stored corner by -_rotate, converted to radians, about the midpoint of
        /// corners 0 and 2. MoveHandleTo uses +d to map a pointer back into this unrotated frame.
        /// With _rotate 90, d is π/2.
        /// </summary>
        private List<Point> GetRectPointAfterRotate()
        {
            List<Point> rotatedPt = new List<Point>();
            double d = _rotate / 180 * Math.PI;
            var centerX = (_pointList[0].X + _pointList[2].X) / 2;
            var centerY = (_pointList[0].Y + _pointList[2].Y) / 2;
            Point center = new Point(centerX, centerY);
            for (int i = 0; i < _pointList.Count; i++)
            {
                var point = GraphicsHelper.RotatePoint(_pointList[i], -d, center);
                rotatedPt.Add(point);
            }
            return rotatedPt;
        }

        /// <summary>
        /// Handle 0 moves the whole shape, passing point to Move as an X and Y delta. For a corner,
        /// the pointer is rotated by +d about the current centre into the unrotated frame. It is
        /// clamped so the dragged corner stays at least Wspace and Hspace from the opposite sides,
        /// and the adjacent corners follow to stay axis-aligned. The rotate handle changes only
        /// _rotate. Each case then recomputes position and size, writes the operator and redraws;
        /// the return is always null.
        /// </summary>
        public override GraphBase MoveHandleTo(Point point, ref int handleNumber)
        {
            var d = _rotate / 180 * Math.PI;
            var h = (GraphHandleNumber)handleNumber;
            var parent = ParentDrawingCanvas as MaskDrawingCanvas;
            if (handleNumber == 0)
            {
                Move(point.X, point.Y);
                return null;
            }
            
            var centerX = (_pointList[0].X + _pointList[2].X) / 2;
            var centerY = (_pointList[0].Y + _pointList[2].Y) / 2;
            Point center = new Point(centerX, centerY);
            var newPoint = GraphicsHelper.RotatePoint(point, d, center);
            var topLeft = _pointList[0];
            var topRight = _pointList[1];
            var bottomRight = _pointList[2];
            var bottomLeft = _pointList[3];
            // With a parent 1000 pixels wide, Wspace is 10; at 150 pixels wide, 1% is 1.5, so the
            // 2-pixel floor applies.
            var Wspace = _minRectangleSizeRatio * parent.Width < _minRectangleSize ? _minRectangleSize : _minRectangleSizeRatio * parent.Width;
            var Hspace = _minRectangleSizeRatio * parent.Height < _minRectangleSize ? _minRectangleSize : _minRectangleSizeRatio * parent.Height;
            switch (h)
            {
                case GraphHandleNumber.Graph_TopLeft:
                    {
                        if (newPoint.X > topRight.X - Wspace)
                        {
                            newPoint.X = topRight.X - Wspace;
                        }
                        if (newPoint.Y > bottomLeft.Y - Hspace)
                        {
                            newPoint.Y = bottomLeft.Y - Hspace;
                        }
                        // Point is a struct, so these assignments change local copies;
                        // ResizeGradient commits them to _pointList.
                        topLeft.X = bottomLeft.X = newPoint.X ;
                        topLeft.Y = topRight.Y = newPoint.Y;
                        ResizeGradient(h, topLeft, topRight, bottomRight, bottomLeft);
                        break;
                    }
                case GraphHandleNumber.Graph_TopRight:
                    {
                        if (newPoint.X < topLeft.X + Wspace)
                        {
                            newPoint.X = topLeft.X + Wspace;
                        }
                        if (newPoint.Y > bottomRight.Y - Hspace)
                        {
                            newPoint.Y = bottomRight.Y - Hspace;
                        }
                        topRight.X = bottomRight.X = newPoint.X ;
                        topRight.Y = topLeft.Y = newPoint.Y;
                        ResizeGradient(h, topLeft, topRight, bottomRight, bottomLeft);
                        break;
                    }
                case GraphHandleNumber.Graph_BottomRight:
                    {
                        if (newPoint.X < bottomLeft.X + Wspace)
                        {
                            newPoint.X = bottomLeft.X + Wspace;
                        }
                        if (newPoint.Y < topRight.Y + Hspace)
                        {
                            newPoint.Y = topRight.Y + Hspace;
                        }
                        bottomRight.X = topRight.X = newPoint.X ;
                        bottomRight.Y = bottomLeft.Y = newPoint.Y;
                        ResizeGradient(h, topLeft, topRight, bottomRight, bottomLeft);
                        break;
                    }
                case GraphHandleNumber.Graph_BottomLeft:
                    {
                        if (newPoint.X > bottomRight.X - Wspace)
                        {
                            newPoint.X = bottomRight.X - Wspace;
                        }
                        if (newPoint.Y < topLeft.Y + Hspace)
                        {
                            newPoint.Y = topLeft.Y + Hspace;
                        }
                        bottomLeft.X = topLeft.X = newPoint.X ;
                        bottomLeft.Y = bottomRight.Y = newPoint.Y;
                        ResizeGradient(h, topLeft, topRight, bottomRight, bottomLeft);
                        break;
                    }
                case GraphHandleNumber.Graph_Rotate:
                    {
                        // The angle is derived from the raw pointer and the centre, not from the
                        // unrotated point.
                        _rotate = GraphicsHelper.GetGraphRotate(point, center, _rotate);
                        break;
                    }
            }
            CalcPosAndSize();
            AsynToProperty();
            RefreshDrawing();
            return null;
        }

        /// <summary>
        /// Replaces the corners and rescales the arrow about the corner opposite the dragged one,
        /// using both corners' positions from before the drag. This keeps the arrow in the same
        /// place relative to the rectangle.
        /// </summary>
        private void ResizeGradient(GraphHandleNumber handle, Point tl, Point tr, Point br, Point bl)
        {
            var lastTl = _pointList[0];
            var lastTr = _pointList[1];
            var lastBr = _pointList[2];
            var lastBl = _pointList[3];
            _pointList.Clear();
            _pointList.Add(tl);
            _pointList.Add(tr);
            _pointList.Add(br);
            _pointList.Add(bl);

            switch (handle)
            {
                case GraphHandleNumber.Graph_TopLeft:
                    RefreshStartEndPoint(tl, lastTl, lastBr);
                    break;
                case GraphHandleNumber.Graph_TopRight:
                    RefreshStartEndPoint(tr, lastTr, lastBl);
                    break;
                case GraphHandleNumber.Graph_BottomRight:
                    RefreshStartEndPoint(br, lastBr, lastTl);
                    break;
                case GraphHandleNumber.Graph_BottomLeft:
                    RefreshStartEndPoint(bl, lastBl, lastTr);
                    break;
            }
        }

        /// <summary>
        /// Scales each axis by the dragged corner's new distance from the fixed diagonal corner,
        /// divided by its old distance. With diagonal (0,0), old corner (100,100) and new corner
        /// (50,200), the ratios are 0.5 and 2, so a start point at (40,20) moves to (20,40).
        /// </summary>
        private void RefreshStartEndPoint(Point newP, Point oldP, Point diagonal)
        {
            var ratioX = (newP.X - diagonal.X) / (oldP.X - diagonal.X);
            var ratioY = (newP.Y - diagonal.Y) / (oldP.Y - diagonal.Y);
            _startPt = new Point((_startPt.X - diagonal.X) * ratioX + diagonal.X, (_startPt.Y - diagonal.Y) * ratioY + diagonal.Y);
            _endPt = new Point((_endPt.X - diagonal.X) * ratioX + diagonal.X, (_endPt.Y - diagonal.Y) * ratioY + diagonal.Y);
        }

        /// <summary>
        /// Shifts every corner and both arrow ends by the same delta, then recomputes position and
        /// size, writes the operator and redraws.
        /// </summary>
        public override void Move(double deltaX, double deltaY)
        {
            for (int i = 0; i < _pointList.Count; i++)
            {
                _pointList[i] = new Point(_pointList[i].X + deltaX, _pointList[i].Y + deltaY);
            }
            _startPt.X += deltaX;
            _startPt.Y += deltaY;
            _endPt.X += deltaX;
            _endPt.Y += deltaY;

            CalcPosAndSize();
            AsynToProperty();
            RefreshDrawing();
        }

        /// <summary>
        /// Rebuilds pixel points from the converted path fields and the current fractions, so the
        /// shape follows the new canvas size.
        /// </summary>
        public override void OnDrawCanvasSizeChanged(SizeChangedInfo sizeInfo)
        {
            CalcActualPoint();
            RefreshDrawing();
        }

        /// <summary>
        /// Handles sit on the rotated corners. The rotate handle sits 10 pixels beyond the top edge
        /// midpoint, along the direction from the rectangle centre (midpoint of top-left and
        /// bottom-right) to that midpoint. Any other number returns (0,0).
        /// </summary>
        public override Point GetHandle(int handleNumber)
        {
            var rotatedPoints = GetRectPointAfterRotate();
            var topLeft = rotatedPoints[0];
            var topRight = rotatedPoints[1];
            var bottomRight = rotatedPoints[2];
            var bottomLeft = rotatedPoints[3];
            var tempPt = new Point();
            var handle = (GraphHandleNumber)handleNumber;
            switch (handle)
            {
                case GraphHandleNumber.Graph_TopLeft:
                    tempPt = topLeft;
                    break;
                case GraphHandleNumber.Graph_TopRight:
                    tempPt = topRight;
                    break;
                case GraphHandleNumber.Graph_BottomRight:
                    tempPt = bottomRight;
                    break;
                case GraphHandleNumber.Graph_BottomLeft:
                    tempPt = bottomLeft;
                    break;
                case GraphHandleNumber.Graph_Rotate:
                    tempPt = new Point((topLeft.X + topRight.X) / 2, (topLeft.Y + topRight.Y) / 2);
                    var middle1Vector = new Point((topLeft.X + topRight.X) / 2, (topLeft.Y + topRight.Y) / 2);
                    var middle2Vector = new Point((topLeft.X + bottomRight.X) / 2, (topLeft.Y + bottomRight.Y) / 2);
                    var verVector = middle1Vector - middle2Vector;
                    verVector.Normalize();
                    verVector.X *= 10;
                    verVector.Y *= 10;
                    tempPt += verVector;
                    break;
                default:
                    break;
            }
            return tempPt;
        }
        /// <summary>
        /// Corner cursors use a resize cursor angled at 45 or 135 degrees, offset by the negated
        /// rotation. With _rotate 30, top-left asks for 15 degrees. Numbers above the rotate handle
        /// get the arrow cursor.
        /// </summary>
        public override Cursor GetHandleCursor(int handleNumber)
        {
            var h = (GraphHandleNumber)handleNumber;
            var additionAngle = 0.0;
            switch (h)
            {
                case GraphHandleNumber.Graph_TopLeft:
                    additionAngle = 45;
                    break;
                case GraphHandleNumber.Graph_TopRight:
                    additionAngle = 135;
                    break;
                case GraphHandleNumber.Graph_BottomRight:
                    additionAngle = 45;
                    break;
                case GraphHandleNumber.Graph_BottomLeft:
                    additionAngle = 135;
                    break;
                case GraphHandleNumber.Graph_Rotate:
                    return (Application.Current.FindResource("TitlePlayerRotateCursor") as CursorHelper).Cursor;
                default:
                    break;
            }
            if (handleNumber > (int)GraphHandleNumber.Graph_Rotate)
            {
                return Cursors.Arrow;
            }
            return SequenceHelper.GetResizeCursor(-_rotate + additionAngle);
        }
        /// <summary>
        /// Tests against the rotated outline, so hits follow the shape as drawn.
        /// </summary>
        public override bool Contains(Point point)
        {
            var pts = GetRectPointAfterRotate();
            return GraphicsHelper.Containsfunc(pts,point);
        }
        /// <summary>
        /// Handle numbers run from 1 up to the rotate handle's value, so the rotate handle is the
        /// last one tested and drawn.
        /// </summary>
        public override int HandleCount
        {
            get
            {
                return (int)GraphHandleNumber.Graph_Rotate;
            }
        }

        /// <summary>
        /// Handles are tested before the body, in ascending number. A handle lying over the shape
        /// therefore wins, and the lowest matching number is reported.
        /// </summary>
        public override BraverenDrawHitResultStruct MakeHitTest(Point point)
        {
            BraverenDrawHitResultStruct drawHitResult = new BraverenDrawHitResultStruct();
            for (int handleNumber = 1; handleNumber <= HandleCount; handleNumber++)
            {
                Rect r = GetHandleRectangle(handleNumber);
                if (r.Contains(point))
                {
                    drawHitResult.Result = HitResult.Handle;
                    drawHitResult.HitHandleNumber = handleNumber;

                    return drawHitResult;
                }
            }

            if (Contains(point))
            {
                drawHitResult.Result = HitResult.Shape;
                return drawHitResult;
            }
            drawHitResult.Result = HitResult.None;
            return drawHitResult;
        }

        /// <summary>
        /// Reverses the scaling and sign changes of AsynToProperty; size defaults to 100, i.e. the
        /// full canvas, when absent. A missing or wrongly sized path leaves the previous converted
        /// points in place. CalcActualPoint then rebuilds the pixel geometry.
        /// </summary>
        protected override void GetParameterFromIOP()
        {
            _positionX = GetValue(EffectGuidParameterIDs.MaskParameterID_PositionXID, 0.0)/100;
            _positionY = -GetValue(EffectGuidParameterIDs.MaskParameterID_PositionYID, 0.0) / 100;
            _sizeX = GetValue(EffectGuidParameterIDs.MaskParameterID_SizeXID, 100.0) / 100;
            _sizeY = GetValue(EffectGuidParameterIDs.MaskParameterID_SizeYID, 100.0) / 100;
            _rotate = -GetValue(EffectGuidParameterIDs.MaskParameterID_RotateID, 0.0);
            IsCompleteGraph = Convert.ToBoolean(GetValue(EffectGuidParameterIDs.MaskParameterID_CompleteID, 0));
            IsDisplayEffect = GetValue(OperatorIDs.MaskGraphCommonID_IsDisplayEffect, true);
            byte[] newPathArray = GetValue<byte[]>(EffectGuidParameterIDs.MaskParameterID_PathID, null);
            ArrayToPath(newPathArray);
            CalcActualPoint();
        }

        /// <summary>
        /// Expects the 40 bytes PathToArray writes: two ints of canvas size, then four points of
        /// two floats each. Starting at offset 8 skips the size; an array of any other length
        /// changes nothing.
        /// </summary>
        private void ArrayToPath(byte[] arr)
        {
            if (arr == null || arr.Length != 4 + 4 + 4 * 2 * 4)
            {
                return;
            }
            int startindex = 8;
            _topLeftPt = new Point(BitConverter.ToSingle(arr, startindex), BitConverter.ToSingle(arr, startindex + 4)); startindex += 8;
            _bottomRightPt = new Point(BitConverter.ToSingle(arr, startindex), BitConverter.ToSingle(arr, startindex + 4)); startindex += 8;
            _pathStartPt = new Point(BitConverter.ToSingle(arr, startindex), BitConverter.ToSingle(arr, startindex + 4)); startindex += 8;
            _pathEndPt = new Point(BitConverter.ToSingle(arr, startindex), BitConverter.ToSingle(arr, startindex + 4)); startindex += 8;
        }
        /// <summary>
        /// Refreshes the converted points, then packs canvas width and height (truncated to ints),
        /// followed by top-left, bottom-right, arrow start and arrow end as floats: 4 + 4 + 32
        /// bytes. Top-right and bottom-left are left out because CalcActualPoint derives them from
        /// the other two.
        /// </summary>
        private byte[] PathToArray()
        {
            List<byte> newPoint = new List<byte>();
            CalcPathPoint();
            newPoint.AddRange(BitConverter.GetBytes((int)(ParentDrawingCanvas.ActualWidth)));
            newPoint.AddRange(BitConverter.GetBytes((int)(ParentDrawingCanvas.ActualHeight)));
            newPoint.AddRange(BitConverter.GetBytes((Single)_topLeftPt.X));
            newPoint.AddRange(BitConverter.GetBytes((Single)_topLeftPt.Y));
            newPoint.AddRange(BitConverter.GetBytes((Single)_bottomRightPt.X));
            newPoint.AddRange(BitConverter.GetBytes((Single)_bottomRightPt.Y));
            newPoint.AddRange(BitConverter.GetBytes((Single)_pathStartPt.X));
            newPoint.AddRange(BitConverter.GetBytes((Single)_pathStartPt.Y));
            newPoint.AddRange(BitConverter.GetBytes((Single)_pathEndPt.X));
            newPoint.AddRange(BitConverter.GetBytes((Single)_pathEndPt.Y));
            return newPoint.ToArray();
        }

        /// <summary>
        /// Ends the arrow phase: marks the graph complete and gives it a rectangle covering the
        /// whole canvas, then syncs the operator and redraws.
        /// </summary>
        public void DrawEnd()
        {
            IsCompleteGraph = true;
            CreateRectPoint();
            CalcPosAndSize();
            AsynToProperty();
            RefreshDrawing();
        }

        private void CreateRectPoint()
        {
            _pointList.Clear();
            _pointList.Add(new Point(0, 0));
            _pointList.Add(new Point(ParentDrawingCanvas.ActualWidth, 0));
            _pointList.Add(new Point(ParentDrawingCanvas.ActualWidth, ParentDrawingCanvas.ActualHeight));
            _pointList.Add(new Point(0, ParentDrawingCanvas.ActualHeight));
        }

        /// <summary>
        /// Position is the centre's offset from the canvas centre, and size is the diagonal's
        /// extent, both as fractions of canvas size rounded to 3 places. On an 800 by 600 canvas
        /// with corners (100,100) and (500,400), the centre (300,250) gives -0.125 and -0.083, and
        /// the size is 0.5 by 0.5.
        /// </summary>
        private void CalcPosAndSize()
        {
            var center = new Point((_pointList[0].X + _pointList[2].X) / 2, (_pointList[0].Y + _pointList[2].Y) / 2);
            var start = _pointList[0];
            var end = _pointList[2];
            var origin = new Point(ParentDrawingCanvas.ActualWidth / 2, ParentDrawingCanvas.ActualHeight / 2);
            _positionX = Math.Round((center.X - origin.X) / ParentDrawingCanvas.ActualWidth, 3);
            _positionY = Math.Round((center.Y - origin.Y) / ParentDrawingCanvas.ActualHeight, 3);
            _sizeX = Math.Round((end.X - start.X) / ParentDrawingCanvas.ActualWidth, 3);
            _sizeY = Math.Round((end.Y - start.Y) / ParentDrawingCanvas.ActualHeight, 3);
        }

        /// <summary>
        /// Converts the pixel arrow and corners with the current position and size; when there are
        /// no corners yet, the previous values stay.
        /// </summary>
        private void CalcPathPoint()
        {
            if (_pointList.Count == 0)
            {
                return;
            }
            _pathStartPt = GraphicsHelper.ConvertToPercentPoint(_startPt, _positionX, _positionY, _sizeX, _sizeY, ParentDrawingCanvas.ActualWidth, ParentDrawingCanvas.ActualHeight);
            _pathEndPt = GraphicsHelper.ConvertToPercentPoint(_endPt, _positionX, _positionY, _sizeX, _sizeY, ParentDrawingCanvas.ActualWidth, ParentDrawingCanvas.ActualHeight);
            _topLeftPt = GraphicsHelper.ConvertToPercentPoint(_pointList[0], _positionX, _positionY, _sizeX, _sizeY, ParentDrawingCanvas.ActualWidth, ParentDrawingCanvas.ActualHeight);
            _topRightPt = GraphicsHelper.ConvertToPercentPoint(_pointList[1], _positionX, _positionY, _sizeX, _sizeY, ParentDrawingCanvas.ActualWidth, ParentDrawingCanvas.ActualHeight);
            _bottomRightPt = GraphicsHelper.ConvertToPercentPoint(_pointList[2], _positionX, _positionY, _sizeX, _sizeY, ParentDrawingCanvas.ActualWidth, ParentDrawingCanvas.ActualHeight);
            _bottomLeftPt = GraphicsHelper.ConvertToPercentPoint(_pointList[3], _positionX, _positionY, _sizeX, _sizeY, ParentDrawingCanvas.ActualWidth, ParentDrawingCanvas.ActualHeight);
        }

        /// <summary>
        /// Converts the stored arrow and the two serialized corners back to pixels with
        /// ConvertToAxisPoint. It rebuilds _pointList as an axis-aligned rectangle, deriving
        /// top-right and bottom-left from the other two corners.
        /// </summary>
        private void CalcActualPoint()
        {
            _startPt = GraphicsHelper.ConvertToAxisPoint(_pathStartPt, _positionX, _positionY, _sizeX, _sizeY, ParentDrawingCanvas.ActualWidth, ParentDrawingCanvas.ActualHeight);
            _endPt = GraphicsHelper.ConvertToAxisPoint(_pathEndPt, _positionX, _positionY, _sizeX, _sizeY, ParentDrawingCanvas.ActualWidth, ParentDrawingCanvas.ActualHeight);
            var topLeft = GraphicsHelper.ConvertToAxisPoint(_topLeftPt, _positionX, _positionY, _sizeX, _sizeY, ParentDrawingCanvas.ActualWidth, ParentDrawingCanvas.ActualHeight);
            var bottomRight = GraphicsHelper.ConvertToAxisPoint(_bottomRightPt, _positionX, _positionY, _sizeX, _sizeY, ParentDrawingCanvas.ActualWidth, ParentDrawingCanvas.ActualHeight);
            var topRight = new Point(bottomRight.X, topLeft.Y);
            var bottomLeft = new Point(topLeft.X, bottomRight.Y);
            _pointList.Clear();
            _pointList.Add(topLeft);
            _pointList.Add(topRight);
            _pointList.Add(bottomRight);
            _pointList.Add(bottomLeft);
        }

        /// <summary>
        /// Finds the point l pixels back from the end along the arrow, then rotates it 45 degrees
        /// each way about the end to give the two head strokes. Each branch works out to start +
        /// (end - start) * (length - l) / length. With start (0,0), end (100,0) and l 10, that
        /// point is (90,0).
        /// </summary>
        private List<Point> GetArrowPoint(double l)
        {
            var length = Math.Sqrt((_startPt.X - _endPt.X) * (_startPt.X - _endPt.X)+ (_startPt.Y - _endPt.Y) * (_startPt.Y - _endPt.Y));
            double x;
            if (_endPt.X >= _startPt.X)
            {
                x = (_endPt.X - _startPt.X) * (length - l) / length + _startPt.X;
            }
            else {
                x = _startPt.X - (_startPt.X - _endPt.X) * (length - l) / length;
            }
            double y;
            if (_endPt.Y >= _startPt.Y)
            {
                y = (_endPt.Y - _startPt.Y) * (length - l) / length + _startPt.Y;
            }
            else
            {
                y = _startPt.Y - (_startPt.Y - _endPt.Y) * (length - l) / length;
            }

           
            List<Point> p = new List<Point>();
            var ep = new Point(x, y);
            var angle = 45.0 / 180 * Math.PI;
            var p1 = GraphicsHelper.RotatePoint(ep, -angle, EndPt) ;
            var p2 = GraphicsHelper.RotatePoint(ep, angle, EndPt);
            p.Add(p1);
            p.Add(p2);
            return p;
        }

        /// <summary>
        /// Returns null when the effect is hidden. Otherwise it packs position, size, rotation
        /// (truncated to an int), canvas size and the four converted points into a 60-byte block.
        /// The native call fills a width*height*4 buffer, which is wrapped as a 96 DPI Bgra32
        /// bitmap. A 200 by 100 canvas gives 80000 bytes with a stride of 800.
        /// </summary>
        public BitmapSource GetGradientImage(bool isFilled = true)
        {
            if (!IsDisplayEffect)
            {
                return null;
            }
            int width = (int)ParentDrawingCanvas.ActualWidth;
            int height = (int)ParentDrawingCanvas.ActualHeight;
            CalcPathPoint();
            List<byte> mixData = new List<byte>();
            mixData.AddRange(BitConverter.GetBytes((float)(_positionX * 100)));
            mixData.AddRange(BitConverter.GetBytes((float)(-_positionY * 100)));
            mixData.AddRange(BitConverter.GetBytes((float)(_sizeX * 100)));
            mixData.AddRange(BitConverter.GetBytes((float)(_sizeY * 100)));
            // Rotation is cast to int, so 12.7 degrees is sent as 12.
            mixData.AddRange(BitConverter.GetBytes((int)(_rotate)));
            mixData.AddRange(BitConverter.GetBytes((width)));
            mixData.AddRange(BitConverter.GetBytes((height)));
            mixData.AddRange(BitConverter.GetBytes((Single)_topLeftPt.X));
            mixData.AddRange(BitConverter.GetBytes((Single)_topLeftPt.Y));
            mixData.AddRange(BitConverter.GetBytes((Single)_bottomRightPt.X));
            mixData.AddRange(BitConverter.GetBytes((Single)_bottomRightPt.Y));
            mixData.AddRange(BitConverter.GetBytes((Single)_pathStartPt.X));
            mixData.AddRange(BitConverter.GetBytes((Single)_pathStartPt.Y));
            mixData.AddRange(BitConverter.GetBytes((Single)_pathEndPt.X));
            mixData.AddRange(BitConverter.GetBytes((Single)_pathEndPt.Y));
            var featherRData = new byte[width * height * 4];

            // Rows are the canvas height and columns its width; the buffer is written in place and
            // then wrapped below.
            GraphCalculate_MaskTools_SurroundFeather(height, width, 3, mixData.ToArray(), featherRData, isFilled, 0, 0, null);
           
            int stride = width * 4;

            var renderer = BitmapSource.Create(width, height, 96, 96, PixelFormats.Bgra32, null, featherRData, stride);

            return renderer;
        }
    }
}
