/*
 * Implements the shared select, move and resize dragging for shape tools on the drawing canvas,
 * with temporary snapping to alignment guides. MouseDown picks a mode from a hit test on the
 * canvas's GraphicsObject and captures the mouse. MouseMove or its line and curve variants then
 * turn each mouse delta into a move, a handle drag or, with no mode, a new-shape drag, and MouseUp
 * or MouseUp_LineAndCurve ends the drag and clears state. All state is static, so one drag at a
 * time is tracked for every tool that calls in, and calls must come in down, move, up order. After
 * a move the canvas's ScreenAlignHelp reports an alignment that StartAlign switches on;
 * updateAlignData and updateRotateData then hold the shape still until the pointer strays past a
 * threshold.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Braveren.RenroTia.EditorComponents.Util.DrawCanvas;

namespace MontageTemplateEditor
{
    public static class MontageTemplateToolShapeModify
    {
        /// <summary>
        /// Drag mode set by MouseDown: Size after a handle hit, Move after a body hit, None
        /// otherwise; None with the button held makes MouseMove reshape a newly added shape.
        /// </summary>
        static SelectionMode selectMode = SelectionMode.None;
        /// <summary>
        /// Shape hit inside its body at MouseDown; it being non-null is what switches MouseDown to
        /// Move mode.
        /// </summary>
        static GraphicsBase movedObject = null;
        /// <summary>
        /// Shape and handle number grabbed at MouseDown; the handle number is above zero here, and
        /// updateRotateData reads both to pick the pivot for angle snapping.
        /// </summary>
        static GraphicsBase resizedObject;
        static int resizedObjectHandle;
        /// <summary>
        /// Pointer position at the previous event; each drag event measures dx and dy from it and
        /// then overwrites it with the raw pointer.
        /// </summary>
        static private Point lastPoint = new Point(0, 0);
        /// <summary>
        /// Distance the pointer must drift, summed since a snap began, before a position snap lets
        /// go.
        /// </summary>
        public static double AlignDistance = 10.0;
        /// <summary>
        /// Angle in degrees, the unit Vector.AngleBetween returns, that a line handle must turn
        /// from its held direction before the rotate snap lets go.
        /// </summary>
        public static double AngleAlignDistance = 5.0;
        /// <summary>
        /// Snap flags set by StartAlign: horizontal holds X, vertical holds Y, center holds both,
        /// and the rotate flag holds a line handle's angle.
        /// </summary>
        static bool isVerticalAlign = false;
        static bool isHorizontalAlign = false;
        static bool isCenterAlign = false;
        static bool isLineRotateAngleAlign = false;
        /// <summary>
        /// Motion swallowed while a snap is held, banked here so it can be paid out in one step on
        /// release.
        /// </summary>
        static double offsetX = 0.0, offsetY = 0.0;
        /// <summary>
        /// Clears every snap flag, the rotate flag included, and drops banked motion; called at
        /// each press and release so no snap carries into the next drag.
        /// </summary>
        private static void ResetAlignData()
        {
            isVerticalAlign = isHorizontalAlign = isCenterAlign = isLineRotateAngleAlign = false;
            offsetX = offsetY = 0.0;
        }
        /// <summary>
        /// Switches on the snap the canvas reported. Each branch acts only when its flag is off, so
        /// the same alignment reported again on every move leaves the bank alone and the hold keeps
        /// counting toward AlignDistance. The vertical and horizontal tests are separate ifs, so
        /// VerticalHorizontalAlign turns both on, each zeroing only its own axis bank.
        /// </summary>
        private static void StartAlign(AlignType type)
        {
            // NoneAlign drops the position snaps and their bank but leaves the rotate flag as it
            // is.
            if (type == AlignType.NoneAlign)
            {
                isVerticalAlign = isHorizontalAlign = isCenterAlign = false;
                offsetX = offsetY = 0.0;
            }
            
            //中心点对齐
            else if (type == AlignType.CenterAlign)
            {
                if (!isCenterAlign)
                {
                    isCenterAlign = true;
                    isVerticalAlign = isHorizontalAlign = false;
                    offsetX = offsetY = 0.0;
                }
            }

            //X/Y轴对齐
            if (type == AlignType.VerticalAlign || type == AlignType.VerticalHorizontalAlign)
            {
                if (!isVerticalAlign)
                {
                    isVerticalAlign = true;
                    isCenterAlign = false;
                    offsetY = 0.0;
                }
            }
            if (type == AlignType.HorizontalAlign || type == AlignType.VerticalHorizontalAlign)
            {
                if (!isHorizontalAlign)
                {
                    isHorizontalAlign = true;
                    isCenterAlign = false;
                    offsetX = 0.0;
                }
            }

            //水平线，垂直角度对齐
            if (type == AlignType.LineRotateAngleAlign)
            {
                // The rotate snap excludes all position snaps, so turning it on clears them and
                // their bank.
                if (!isLineRotateAngleAlign)
                {
                    isLineRotateAngleAlign = true;
                    isVerticalAlign = isHorizontalAlign = isCenterAlign = false;
                    offsetX = offsetY = 0.0;
                }
            }
        }
        /// <summary>
        /// Applies held snaps to a drag delta in place. While a snap is on, the delta is added to
        /// its bank and zeroed so the shape stays put; once the bank passes AlignDistance, the
        /// whole bank becomes the delta and the snap ends, so the shape jumps to where the pointer
        /// has gone. For example, with AlignDistance 10 and a horizontal snap, dx steps of 4, 4 and
        /// 4 bank 4 and 8 with no X motion, then 12 exceeds 10 and the shape moves 12 at once.
        /// </summary>
        private static void updateAlignData(ref double dx, ref double dy)
        {
            if (isHorizontalAlign)
            {
                offsetX += dx;

                dx = 0.0;
                if (Math.Abs(offsetX) > AlignDistance)
                {
                    dx = offsetX;
                    offsetX = 0;
                    isHorizontalAlign = false;
                }
            }
            if (isVerticalAlign)
            {
                offsetY += dy;

                dy = 0.0;
                if (Math.Abs(offsetY) > AlignDistance)
                {
                    dy = offsetY;
                    offsetY = 0;
                    isVerticalAlign = false;
                }
            }
            // Center snap measures the bank as a straight-line length: banks of 6 and 8 give
            // exactly 10, which is not above AlignDistance, so the hold lasts at least one more
            // step.
            if (isCenterAlign)
            {
                offsetY += dy;
                offsetX += dx;

                dy = dx = 0.0;

                if (Math.Sqrt(offsetY * offsetY + offsetX * offsetX) > AlignDistance)
                {
                    dy = offsetY;
                    dx = offsetX;
                    offsetX = offsetY = 0;
                    isCenterAlign = false;
                }
            }
        }
        /// <summary>
        /// Holds a line handle where it is while the pointer turns less than AngleAlignDistance
        /// degrees about a pivot. Handle 1 turns about the line's End, handle 2 about its Start and
        /// handle 3 about the shape Center; any other handle, a shape that is not a GraphicsLine,
        /// or no rotate snap passes the pointer through unchanged.
        /// </summary>
        private static Point updateRotateData(Point newHandle)
        {
            if (isLineRotateAngleAlign)
            {
                GraphicsLine line = resizedObject as GraphicsLine;
                if (line != null)
                {
                    Point pt = line.GetHandle(resizedObjectHandle);
                    Point logicalCnn;
                    if (resizedObjectHandle == 1)
                    {
                        logicalCnn = line.End;
                    }
                    else if (resizedObjectHandle == 2)
                    {
                        logicalCnn = line.Start;
                    }
                    else if (resizedObjectHandle == 3)
                    {
                        logicalCnn = resizedObject.Center;
                    }
                    else
                    {
                        return newHandle;
                    }
                    // AngleBetween gives the signed angle from the current handle direction to the
                    // pointer direction. For example, with pivot (0,0) and handle (100,0), pointer
                    // (100,5) is about 2.9 degrees off, so the handle stays at (100,0); pointer
                    // (100,10) is about 5.7 degrees, above 5, so the snap ends and the handle
                    // follows.
                    Vector v1 = pt - logicalCnn;
                    Vector v2 = newHandle - logicalCnn;
                    var angle = Vector.AngleBetween(v1, v2);

                    var result = Math.Abs(angle) > AngleAlignDistance;
                    if (result)
                    {
                        isLineRotateAngleAlign = false;
                    }
                    if (!result) return pt; else return newHandle;
                }
            }
            return (newHandle);
        }

        
        /// <summary>
        /// Chooses the drag mode for a press on the canvas's GraphicsObject. A selected shape is
        /// tested for a handle first; failing that, a body hit gives Move and selects the shape.
        /// With no shape the method returns before capturing the mouse, so MouseMove's drag branch
        /// does not run for that press.
        /// </summary>
        public static void MouseDown(DrawingCanvas drawingCanvas, MouseButtonEventArgs e)
        {
            Point point = e.GetPosition(drawingCanvas);
            selectMode = SelectionMode.None;

            // ==================================
            int toReturn = -1;

            // Reset
            drawingCanvas.HandleNumber = -1;

            GraphicsBase graphics = (drawingCanvas.GraphicsObject as GraphicsBase);
            if (graphics == null)
            {
                return;
            }

            //if it hit a handle
            if (graphics.IsSelected)
            {
                // MakeHitTest results above 0 are handle numbers and 0 is the shape body; only a
                // selected shape is tested for handles.
                toReturn = graphics.MakeHitTest(point);
                if (toReturn > 0) //Is a handle
                {
                    selectMode = SelectionMode.Size;
                    resizedObject = graphics;
                    resizedObjectHandle = toReturn;
                }
            }


            // 似乎没有命中句柄，测试是否打击一个对象
            if (selectMode == SelectionMode.None)
            {
                // The body test runs on unselected shapes too, so a press inside one selects it
                // and starts a move at once.
                if (graphics.MakeHitTest(point) == 0) 
                {
                    movedObject = graphics;
                }

                if (movedObject != null)
                {
                    selectMode = SelectionMode.Move;

                    // 控制键未按下,请注意不要重复Obj已选择
                    if ((Keyboard.Modifiers != ModifierKeys.Control) && (!movedObject.IsSelected))
                    {
                        // Other shapes are deselected unless Ctrl alone is held or this shape was
                        // already selected; Ctrl together with another modifier counts as not
                        // held.
                        HelperFunctions.UnselectAll(drawingCanvas);
                    }

                    movedObject.IsSelected = true;

                    drawingCanvas.Cursor = Cursors.SizeAll;
                }
            }

            // A press that hit nothing clears the selection unless Ctrl alone is held.
            if ((selectMode == SelectionMode.None) && (Keyboard.Modifiers != ModifierKeys.Control))
            {
                HelperFunctions.UnselectAll(drawingCanvas);
            }

            // Seeding lastPoint here makes the first drag delta run from the press point instead
            // of the previous drag's last position.
            lastPoint = point;
            // Snaps left from the previous drag are cleared so the new drag starts free.
            ResetAlignData();

            // SelectIndex is reset unless a selected shape was hit, on a handle or its body; an
            // unselected shape leaves toReturn at -1 even on a body hit.
            if (toReturn == -1)
            {
                drawingCanvas.SetParameter("SelectIndex", -1);
            }
            drawingCanvas.HandleNumber = toReturn;
            // MouseMove's drag branch and the cleanup in MouseUp both test this capture.
            drawingCanvas.CaptureMouse();
        }
        /// <summary>
        /// Handles pointer motion for rectangle-based tools. With the left button up it only picks
        /// the hover cursor; with it down and the mouse captured it applies the delta since
        /// lastPoint according to selectMode. An alignment found after a move is handed to
        /// StartAlign and so affects the next move, not this one.
        /// </summary>
        public static void MouseMove(DrawingCanvas drawingCanvas, MouseEventArgs e, System.Windows.Input.Cursor toolCursor, Point mouseDownPoint)
        {
            Point point = e.GetPosition(drawingCanvas);
            if (e.LeftButton != MouseButtonState.Pressed)   //get the hit handle number and its cursor according to the current pos
            {
                Cursor cursor = null;
                if (drawingCanvas.GraphicsObject != null)
                {
                    // A handle shows its own cursor, the body of a selected shape shows SizeAll,
                    // anything else the tool cursor; the tools' OnMouseDown compares against that
                    // tool cursor to decide whether to add a new shape.
                    int toTest = drawingCanvas.GraphicsObject.MakeHitTest(point);
                    if (toTest > 0)
                    {
                        cursor = drawingCanvas.GraphicsObject.GetHandleCursor(toTest);
                    }
                    if (toTest == 0)    //inside the graphics, so use the SizeAll cursor
                    {
                        if (drawingCanvas.GraphicsObject.IsSelected)
                        {
                            cursor = Cursors.SizeAll;
                        }
                    }
                }
                if (cursor == null)
                {
                    cursor = toolCursor;
                }
                drawingCanvas.Cursor = cursor;
            }

            else if (e.LeftButton == MouseButtonState.Pressed && drawingCanvas.IsMouseCaptured)
            {
                double dx = point.X - lastPoint.X;
                double dy = point.Y - lastPoint.Y;
                // lastPoint takes the raw pointer before snapping alters dx and dy, so motion held
                // by a snap is banked in offsetX and offsetY rather than lost.
                lastPoint = point;

                if (selectMode == SelectionMode.Size)
                {
                    if (resizedObject != null)
                    {
                        // Size mode needs the editor model for the aspect lock; without it the
                        // event is dropped, with lastPoint already advanced.
                        MontageTemplateEditorModel editModel = (drawingCanvas as MontageTemplateDrawingCanvas).DataContext as MontageTemplateEditorModel;
                        if (editModel == null)
                            return;
                        // IsShapeLocked reaches only rectangle handle moves, as their keep-aspect
                        // flag.
                        bool IsKeepAspect = editModel.IsShapeLocked;
                        MontageTemplateGraphicsLine line = resizedObject as MontageTemplateGraphicsLine;
                        MonatageTemplateGraphicsCurve curve = resizedObject as MonatageTemplateGraphicsCurve;
                        GraphicsRectangleBase rect = resizedObject as GraphicsRectangleBase;
                        // Line is tested before curve and rectangle, so the first matching cast
                        // decides; a shape of none of these types is not reshaped but is still
                        // flagged as moved below.
                        if (line != null)
                        {
                            line.MoveHandleTo(updateRotateData(point), resizedObjectHandle);
                        }
                        else if (curve != null)
                        {
                            curve.MoveHandleTo(updateRotateData(point), resizedObjectHandle);
                        }
                        else if (rect != null)
                        {
                            rect.MoveHandleTo(updateRotateData(point), resizedObjectHandle, IsKeepAspect);
                        }
                        
                        // Flags the canvas as changed by dragging an existing shape, unlike the
                        // drawing branch below, which sets IsModifyShape false.
                        drawingCanvas.Wasmove = true;

                        //修改为手动框的手动画线
                        (drawingCanvas as MontageTemplateDrawingCanvas).IsModifyShape = true;

                        // Only lines ask for an alignment while a handle is dragged, passing the
                        // handle number so the canvas knows which end moved.
                        if (drawingCanvas.GraphicsObject is GraphicsLine)
                        {
                            var type = (drawingCanvas as MontageTemplateDrawingCanvas).ScreenAlignHelp(false, resizedObjectHandle);
                            StartAlign(type);
                        }
                        
                    }
                }
                else if (selectMode == SelectionMode.Move)
                {
                    if (drawingCanvas.GraphicsObject != null)
                    {
                        if (drawingCanvas.GraphicsObject.IsSelected)
                        {
                            // Snapping may zero or enlarge the delta before it is applied.
                            updateAlignData(ref dx, ref dy);

                            drawingCanvas.GraphicsObject.Move(dx, dy);

                            drawingCanvas.Wasmove = true;

                            //修改为手动框的手动画线
                            (drawingCanvas as MontageTemplateDrawingCanvas).IsModifyShape = true;

                            // Only rectangle-based shapes ask for alignment during a move, with -1
                            // in place of a handle number.
                            if (drawingCanvas.GraphicsObject is GraphicsRectangleBase)
                            {
                                AlignType type = (drawingCanvas as MontageTemplateDrawingCanvas).ScreenAlignHelp(false, -1);
                                StartAlign(type);
                            }
                            
                        }
                    }
                }
                else    //draw a new graphics
                {
                    // With no mode, the drag reshapes the newly added shape as the box from the
                    // press point to the pointer; triangles are left out of this path.
                    if (drawingCanvas.GraphicsObject != null)
                    {
                        if ((drawingCanvas.GraphicsObject is GraphicsRectangleBase) && drawingCanvas.Tool != ShapeToolType.Triangle)
                        {
                            (drawingCanvas.GraphicsObject as GraphicsRectangleBase).SetPoint(mouseDownPoint, e.GetPosition(drawingCanvas));


                            
                            //修改为手动框的手动画线
                            (drawingCanvas as MontageTemplateDrawingCanvas).IsModifyShape = false;
                        }
                    }
                }
            }
            // ==================================
        }
        /// <summary>
        /// Ends a drag. Without capture it returns false after resetting the cursor and mode,
        /// letting the caller fall back to its base handler; otherwise it clears drag state,
        /// releases capture and returns true.
        /// </summary>
        public static bool MouseUp(DrawingCanvas drawingCanvas, MouseButtonEventArgs e, System.Windows.Input.Cursor toolCursor)
        {
            if (!drawingCanvas.IsMouseCaptured)
            {
                drawingCanvas.Cursor = toolCursor;
                selectMode = SelectionMode.None;
                GraphicsBase graphics = drawingCanvas.GraphicsObject;
                if (graphics as GraphicsRectangleBase != null)
                {
                    (graphics as GraphicsRectangleBase).RefreshAspectRatio();
                }
                return false;
            }

            // ==================================
            if (resizedObject != null)
            {
                // A resized rectangle's aspect ratio is refreshed once, when the drag ends, not on
                // every move.
                if (resizedObject as GraphicsRectangleBase != null)
                {
                    GraphicsRectangleBase rectangle = resizedObject as GraphicsRectangleBase;
                    rectangle.RefreshAspectRatio();
                }
                resizedObject = null;
            }

            if (movedObject != null)
            {
                movedObject = null;
            }

            (drawingCanvas as MontageTemplateDrawingCanvas).ScreenAlignHelp(true, -1);
            // ScreenAlignHelp is told the drag is over with true and its result ignored, and snaps
            // are cleared so none survives into hover moves.
            ResetAlignData();

            // Capture is released only after cleanup, since IsMouseCaptured is what this method
            // checks first.
            drawingCanvas.ReleaseMouseCapture();
            drawingCanvas.Cursor = toolCursor;
            selectMode = SelectionMode.None;
            // ==================================
            return (true);
        }

        /// <summary>
        /// Same hover, size and move handling as MouseMove, for lines: a handle drag calls
        /// MoveHandleTo directly with no editor model lookup or aspect lock. A drag with no mode
        /// moves handle 2 of a new MontageTemplateGraphicsLine to the pointer, the handle
        /// updateRotateData pivots about Start, so the line stretches out from its start.
        /// </summary>
        public static void MouseMove_Line(DrawingCanvas drawingCanvas, MouseEventArgs e, System.Windows.Input.Cursor toolCursor)
        {
            Point point = e.GetPosition(drawingCanvas);
            if (e.LeftButton != MouseButtonState.Pressed)   //get the hit handle number and its cursor according to the current pos
            {
                Cursor cursor = null;
                if (drawingCanvas.GraphicsObject != null)
                {
                    int toTest = drawingCanvas.GraphicsObject.MakeHitTest(point);
                    if (toTest > 0)
                    {
                        cursor = drawingCanvas.GraphicsObject.GetHandleCursor(toTest);
                    }
                    if (toTest == 0)    //inside the graphics, so use the SizeAll cursor
                    {
                        if (drawingCanvas.GraphicsObject.IsSelected)
                        {
                            cursor = Cursors.SizeAll;
                        }
                    }
                }
                if (cursor == null)
                {
                    cursor = toolCursor;
                }
                drawingCanvas.Cursor = cursor;
            }

            else if (e.LeftButton == MouseButtonState.Pressed && drawingCanvas.IsMouseCaptured)
            {
                double dx = point.X - lastPoint.X;
                double dy = point.Y - lastPoint.Y;
                lastPoint = point;

                if (selectMode == SelectionMode.Size)
                {
                    if (resizedObject != null)
                    {
                        // updateRotateData holds a line handle at its snapped angle; for other
                        // shapes it passes the pointer through.
                        resizedObject.MoveHandleTo(updateRotateData(point), resizedObjectHandle);
                        drawingCanvas.Wasmove = true;

                        //修改为手动框的手动画线
                        (drawingCanvas as MontageTemplateDrawingCanvas).IsModifyShape = true;

                        if (drawingCanvas.GraphicsObject is GraphicsLine)
                        {
                            var type = (drawingCanvas as MontageTemplateDrawingCanvas).ScreenAlignHelp(false, resizedObjectHandle);
                            StartAlign(type);
                        }
                    }
                }
                else if (selectMode == SelectionMode.Move)
                {
                    if (drawingCanvas.GraphicsObject != null)
                    {
                        if (drawingCanvas.GraphicsObject.IsSelected)
                        {
                            updateAlignData(ref dx, ref dy);
                            drawingCanvas.GraphicsObject.Move(dx, dy);
                            drawingCanvas.Wasmove = true;

                            //修改为手动框的手动画线
                            (drawingCanvas as MontageTemplateDrawingCanvas).IsModifyShape = true;

                            if (drawingCanvas.GraphicsObject is GraphicsRectangleBase)
                            {
                                AlignType type = (drawingCanvas as MontageTemplateDrawingCanvas).ScreenAlignHelp(false, -1);
                                StartAlign(type);
                            }
                        }
                    }
                }
                else    //draw a new graphics
                {

                    if (drawingCanvas.GraphicsObject != null)
                    {
                        if (drawingCanvas.GraphicsObject is MontageTemplateGraphicsLine)
                        {
                            (drawingCanvas.GraphicsObject as MontageTemplateGraphicsLine).MoveHandleTo(e.GetPosition(drawingCanvas), 2);


                            
                            //修改为手动框的手动画线
                            (drawingCanvas as MontageTemplateDrawingCanvas).IsModifyShape = false;
                        }
                    }
                }
            }
            // ==================================
        }
        /// <summary>
        /// Mirror of MouseMove_Line for curves: the size and move paths are identical, including
        /// line-only rotate alignment, and the drawing branch moves handle 2 of a new
        /// MonatageTemplateGraphicsCurve to the pointer.
        /// </summary>
        public static void MouseMove_Curve(DrawingCanvas drawingCanvas, MouseEventArgs e, System.Windows.Input.Cursor toolCursor)
        {
            Point point = e.GetPosition(drawingCanvas);
            if (e.LeftButton != MouseButtonState.Pressed)   //get the hit handle number and its cursor according to the current pos
            {
                Cursor cursor = null;
                if (drawingCanvas.GraphicsObject != null)
                {
                    int toTest = drawingCanvas.GraphicsObject.MakeHitTest(point);
                    if (toTest > 0)
                    {
                        cursor = drawingCanvas.GraphicsObject.GetHandleCursor(toTest);
                    }
                    if (toTest == 0)    //inside the graphics, so use the SizeAll cursor
                    {
                        if (drawingCanvas.GraphicsObject.IsSelected)
                        {
                            cursor = Cursors.SizeAll;
                        }
                    }
                }
                if (cursor == null)
                {
                    cursor = toolCursor;
                }
                drawingCanvas.Cursor = cursor;
            }

            else if (e.LeftButton == MouseButtonState.Pressed && drawingCanvas.IsMouseCaptured)
            {
                double dx = point.X - lastPoint.X;
                double dy = point.Y - lastPoint.Y;
                lastPoint = point;

                if (selectMode == SelectionMode.Size)
                {
                    if (resizedObject != null)
                    {
                        resizedObject.MoveHandleTo(updateRotateData(point), resizedObjectHandle);
                        drawingCanvas.Wasmove = true;
                        //修改为手动框的手动画线
                        (drawingCanvas as MontageTemplateDrawingCanvas).IsModifyShape = true;

                        if (drawingCanvas.GraphicsObject is GraphicsLine)
                        {
                            var type = (drawingCanvas as MontageTemplateDrawingCanvas).ScreenAlignHelp(false, resizedObjectHandle);
                            StartAlign(type);
                        }
                    }
                }
                else if (selectMode == SelectionMode.Move)
                {
                    if (drawingCanvas.GraphicsObject != null)
                    {
                        if (drawingCanvas.GraphicsObject.IsSelected)
                        {
                            updateAlignData(ref dx, ref dy);
                            drawingCanvas.GraphicsObject.Move(dx, dy);
                            drawingCanvas.Wasmove = true;
                            //修改为手动框的手动画线
                            (drawingCanvas as MontageTemplateDrawingCanvas).IsModifyShape = true;

                            if (drawingCanvas.GraphicsObject is GraphicsRectangleBase)
                            {
                                AlignType type = (drawingCanvas as MontageTemplateDrawingCanvas).ScreenAlignHelp(false, -1);
                                StartAlign(type);
                            }
                        }
                    }
                }
                else    //draw a new graphics
                {
                    

                    if (drawingCanvas.GraphicsObject != null)
                    {
                        if (drawingCanvas.GraphicsObject is MonatageTemplateGraphicsCurve)
                        {
                            (drawingCanvas.GraphicsObject as MonatageTemplateGraphicsCurve).MoveHandleTo(e.GetPosition(drawingCanvas), 2);
 
                            //修改为手动框的手动画线
                            (drawingCanvas as MontageTemplateDrawingCanvas).IsModifyShape = false;
                        }
                    }
                }
            }
            // ==================================
        }

        /// <summary>
        /// Ends a line or curve drag like MouseUp but returns nothing and skips the aspect-ratio
        /// refresh. Without capture it sets the library's default cursor instead of the tool cursor
        /// and still calls ReleaseMouseCapture.
        /// </summary>
        public static void MouseUp_LineAndCurve(DrawingCanvas drawingCanvas, MouseButtonEventArgs e, System.Windows.Input.Cursor toolCursor)
        {
            if (!drawingCanvas.IsMouseCaptured)
            {
                drawingCanvas.Cursor = Braveren.RenroTia.EditorComponents.Util.DrawCanvas.HelperFunctions.DefaultCursor;
                selectMode = SelectionMode.None;
                drawingCanvas.ReleaseMouseCapture();
                return;
            }

            // ==================================
            if (resizedObject != null)
            {
                resizedObject = null;
            }

            if (movedObject != null)
            {
                movedObject = null;
            }

            (drawingCanvas as MontageTemplateDrawingCanvas).ScreenAlignHelp(true, -1);
            ResetAlignData();

            drawingCanvas.ReleaseMouseCapture();
            drawingCanvas.Cursor = toolCursor;
            selectMode = SelectionMode.None;
            // ==================================
        }
    }
}
