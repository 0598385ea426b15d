/*
 * Turns mouse input on a mask drawing canvas into edits of the selected graph, choosing the action
 * from the graph's type and from the Ctrl and Shift keys. On press it records the start point and
 * then does one of several things: it hit-tests to pick a move or resize handle, starts a
 * temporary freehand or brush stroke, adds eraser points, or adds and removes dropper samples.
 * Move either continues that action or, with the left button up, updates hover state and the
 * cursor. Release merges any stroke into the multi-polygon, syncs the dropper and releases
 * capture. The three handlers share _lastPoint, _handelNumber, the temporary stroke graphs and
 * _isEffectivePoint, so they are meant to run as press, moves, release. Modifier keys are read
 * live from the keyboard at each call rather than stored.
 */
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    internal class MaskDrawToolPointer : DrawToolBase
    {
        /// <summary>
        /// Pointer position from the last press or drag step; each drag move measures dx and dy
        /// against it and then overwrites it, so the deltas are incremental.
        /// </summary>
        private Point _lastPoint = new Point(0.0, 0.0);

        /// <summary>
        /// Target of a left drag: -1 means nothing, 0 moves the whole selected graph by the drag
        /// delta, and a positive value is a handle number. That number is passed by ref to
        /// MoveHandleTo, which may replace it for later moves.
        /// </summary>
        private int _handelNumber = 0;

        /// <summary>
        /// The three file cursors are static, loaded once by the static constructor, and shared by
        /// every instance of this tool.
        /// </summary>
        private static Cursor _freehandCur;

        /// <summary>
        /// Returned by GetCurToolCursor for a selected dropper while Ctrl is held without Shift.
        /// </summary>
        private static Cursor _dropAddCur;

        /// <summary>
        /// Returned by GetCurToolCursor for a selected dropper whenever Shift is held, with or
        /// without Ctrl.
        /// </summary>
        private static Cursor _dropSubCur;

        /// <summary>
        /// Ring cursors keyed by radius and filled by GetCursor, so each radius is drawn once per
        /// tool instance. Brush and eraser share an entry when their radii are equal.
        /// </summary>
        private Dictionary<int, Cursor> _dic = new Dictionary<int, Cursor>();

        /// <summary>
        /// Temporary stroke graph created on Ctrl+left press when the multi-polygon's original type
        /// is freehand. It gets points while dragging and is removed from the canvas on release.
        /// </summary>
        private MaskGraphFreehand _freehand = null;

        /// <summary>
        /// Temporary brush stroke created on Ctrl+left press when the multi-polygon's original type
        /// is brush. On release its boundary lists are copied into the multi-polygon.
        /// </summary>
        private MaskGraphBrush _brush = null;

        /// <summary>
        /// Radii that GetCursor uses for the brush and eraser rings; a new value creates and caches
        /// a new cursor the first time it is used.
        /// </summary>
        public int BrushRadius = 10;
        public int EraserRadius = 10;

        /// <summary>
        /// True only after a dropper press lands inside the active preview or object rectangle;
        /// OnMouseUp calls AsynToProperty only when it is set.
        /// </summary>
        private bool _isEffectivePoint = false;

        /// <summary>
        /// Runs once before the type is first used and builds all three file cursors from pack URIs
        /// resolved through Application.GetResourceStream.
        /// </summary>
        static MaskDrawToolPointer()
        {
            Uri fileUri = new Uri("pack://application:,,,/X_MovieEditorComponents;component/MaskEditor/Shape/DrawingCanvas/Freehand.cur");
            System.Windows.Resources.StreamResourceInfo info = Application.GetResourceStream(fileUri);
            MaskDrawToolPointer._freehandCur = new Cursor(info.Stream);

            fileUri = new Uri("pack://application:,,,/X_MovieEditorComponents;component/MaskEditor/Shape/DrawingCanvas/MagicWandAdd.cur");
            info = Application.GetResourceStream(fileUri);
            MaskDrawToolPointer._dropAddCur = new Cursor(info.Stream);

            fileUri = new Uri("pack://application:,,,/X_MovieEditorComponents;component/MaskEditor/Shape/DrawingCanvas/MagicWandSub.cur");
            info = Application.GetResourceStream(fileUri);
            MaskDrawToolPointer._dropSubCur = new Cursor(info.Stream);
        }

        /// <summary>
        /// Read-only view of the flag that the most recent press sets.
        /// </summary>
        public bool IsEffectivePoint
        {
            get{ return this._isEffectivePoint; }
        }

        /// <summary>
        /// Starts an action for the press; what it does depends on the button, the selected graph's
        /// type and the modifiers held at this moment.
        /// </summary>
        public override void OnMouseDown(DrawingCanvasBase DrawCanvas, MouseButtonEventArgs e)
        {
            // Reset before any early return, so an ignored press never leaves the flag set for the
            // following release.
            this._isEffectivePoint = false;
            if (DrawCanvas == null)
                return;
            // Only left and right presses are handled; other buttons leave the tool's state
            // untouched.
            if (e.ChangedButton != MouseButton.Left && e.ChangedButton != MouseButton.Right)
                return;
            MaskDrawingCanvas canvas = DrawCanvas as MaskDrawingCanvas;
            Point point = Mouse.GetPosition(DrawCanvas);
            // Each cast below gives null unless the selected graph has that type, and the branches
            // that follow test these nulls to choose an action.
            GraphBase graph = canvas.GetSelectGraph();
            MaskGraphMultiPolygon MultiPolygon = graph as MaskGraphMultiPolygon;
            MaskGraphDropper Dropper = graph as MaskGraphDropper;
            MaskGraphFace MaskFace = graph as MaskGraphFace;


            // A right press never starts a drag or stroke. It only opens the canvas context menu,
            // and returns without updating _lastPoint.
            if (e.ChangedButton == MouseButton.Right)
            {
                MaskPreviewView preView = DrawCanvas.DataContext as MaskPreviewView;
                if (preView == null)
                    return;

                MaskPreviewControl maskPreviewControl = preView.UIElement as MaskPreviewControl;
                if (maskPreviewControl == null)
                    return;

                if (MultiPolygon != null && MultiPolygon.IsDrawRectOnPoint == true)
                {
                    var result = canvas.MakeCurShapeHitTest(point);

                    // The menu opens only for a handle hit whose number is above 5. The handle
                    // number is kept in the preview view's _rightHitHandle, and _handelNumber is
                    // set to -1 so that no drag follows.
                    if (HitResult.Handle == result.Result && result.HitHandleNumber > 5)
                    {
                        this._handelNumber = -1;
                        preView._rightHitHandle = result.HitHandleNumber;

                        maskPreviewControl.DrawCanvasContextMenu.PlacementTarget = maskPreviewControl._drawCancas;
                        maskPreviewControl.DrawCanvasContextMenu.IsOpen = true;
                    }
                }
                return;  
            }

            // Stored before any left-button branch, so the first drag move measures its delta from
            // the press point.
            this._lastPoint = point;

            // A hovered face part claims the click: it is selected, the hover index is cleared,
            // and no hit-test or drag follows.
            if (MaskFace != null)
            {
                if (MaskFace.PrepartHoverIndex != -1)
                {
                    MaskFace.SelectFace(MaskFace.PrepartHoverIndex);
                    MaskFace.PrepartHoverIndex = -1;
                    return;
                }
            }

            // In point-edit mode, a press within 2.5 px of an edge but outside every vertex handle
            // inserts a vertex at that fraction of the edge. The unmodified hit-test below still
            // runs afterwards.
            if (MultiPolygon != null && MultiPolygon.IsDrawRectOnPoint == true)
            {
                int point_Index = -1;
                double proportion = 0.0;
                bool b = IsPointInLine(MultiPolygon, point, ref point_Index, ref proportion);
                if (b == true)
                {
                    MultiPolygon.InsertPoint(proportion, point_Index);
                }
            }

            // With no modifier held, the hit-test decides what the drag will do: None clears the
            // target, Outline targets the whole graph, and a positive handle number targets that
            // handle. Capturing the mouse keeps move and up events arriving when the pointer
            // leaves the canvas.
            if (!this._isCtrlKeyDown && !this._isShiftKeyDown)
            {
                var result = canvas.MakeCurShapeHitTest(point);
                switch (result.Result)
                {
                    case HitResult.None:
                        this._handelNumber = -1;
                        break;

                    case HitResult.Outline:
                        this._handelNumber = 0;
                        DrawCanvas.SelectGraph(result.GraphIndex);
                        DrawCanvas.CaptureMouse();
                        break;

                    case HitResult.Handle:
                        DrawCanvas.SelectGraph(result.GraphIndex);

                        int handleNumber = result.HitHandleNumber;
                        // Only positive handle numbers start a handle drag and capture the mouse.
                        if (handleNumber > 0)
                        {
                            _handelNumber = handleNumber;
                            DrawCanvas.CaptureMouse();
                            break;
                        }
                        break;
                }                
            }
            else if (MultiPolygon != null)
            {
                // Ctrl is checked before Shift, so Ctrl+Shift starts a stroke rather than erasing.
                // Original types other than freehand or brush do nothing here.
                if (this._isCtrlKeyDown)
                {
                    IOperatorPropertyHelper helper = PublicInterface.Get<IOperatorPropertyHelper>();

                    if (MultiPolygon.OrignalGraphType == (int)MultiPolygonGraphType.Freehand)
                    {
                        // The stroke graph is added to the canvas so it is drawn while dragging;
                        // OnMouseUp removes it again.
                        this._freehand = new MaskGraphFreehand(canvas, point.X, point.Y, helper.GetOperatorByID(MaskShapeGuid.MaskShapeOperatorID_Freehand), canvas.EffectPosition, canvas.EffectDuraiont);
                        canvas.AddGraph(this._freehand);
                        DrawCanvas.CaptureMouse();
                        return;
                    }
                    else if (MultiPolygon.OrignalGraphType == (int)MultiPolygonGraphType.Brush)
                    {
                        this._brush = new MaskGraphBrush(canvas, helper.GetOperatorByID(MaskShapeGuid.MaskShapeOperatorID_Brush), canvas.EffectPosition, canvas.EffectDuraiont);
                        // The last argument is 0 on press, 1 in OnMouseMove and 2 in OnMouseUp,
                        // which marks the stroke's phase for the brush.
                        this._brush.AddPoint(point, true, 0 );
                        canvas.AddGraph(this._brush);
                        DrawCanvas.CaptureMouse();
                        return;
                    }

                }
                else if (this._isShiftKeyDown)
                {
                    // Eraser points follow the same 0 on press, 1 on move, 2 on release pattern
                    // used for brush points.
                    MultiPolygon.AddEraserPoint(point, 0, true );
                    canvas.OnRefreshDrawing();
                    return;
                }
            }
            else if (Dropper != null)
            {
                // A dropper press counts only inside the mask object rectangle when object preview
                // is enabled and has content; otherwise it must fall inside the mask preview
                // rectangle.
                MaskPreviewView preView = canvas.PreviewView;

                bool b = true;
                if (preView != null && preView.MaskModel.IsMaskObjectSetContent == true && preView.MaskModel.IsObjectPreviewEnable == true)
                {
                    b = canvas.MouseInMaskObjectRect(point);
                }
                else
                {
                    b = canvas.MouseInMaskPreviewRect(point);
                }

                if (b == false)
                    return;

                this._isEffectivePoint = true;

                // Ctrl adds a sample at the tolerance and Shift removes one, with Ctrl winning if
                // both are held. A plain press inside the rectangle only marks the point effective
                // and redraws.
                if (this._isCtrlKeyDown)
                {
                    Dropper.AddPoint(point, false, Dropper.Tolerance);
                }
                else if (this._isShiftKeyDown)
                {
                    Dropper.RemovePoint(point, Dropper.Tolerance);
                }

                canvas.OnRefreshDrawing();
            }
        }

        /// <summary>
        /// With the left button up, this updates the hover state and cursor; with it down, it
        /// continues the drag, stroke or eraser started by the press.
        /// </summary>
        public override void OnMouseMove(DrawingCanvasBase DrawCanvas, MouseEventArgs e)
        {
            MaskDrawingCanvas canvas = DrawCanvas as MaskDrawingCanvas;
            Point point = Mouse.GetPosition(DrawCanvas);
            GraphBase graph = canvas.GetSelectGraph();
            MaskGraphMultiPolygon MultiPolygon = graph as MaskGraphMultiPolygon;
            MaskGraphDropper Dropper = graph as MaskGraphDropper;


            // Hovering on an edge in point-edit mode shows the add-point cursor and clears the
            // hover handle. It returns before the normal hit-test so that cursor is not
            // overwritten.
            if (MultiPolygon != null && MultiPolygon.IsDrawRectOnPoint == true && e.LeftButton != MouseButtonState.Pressed
                && this.IsMoveToActualLine(MultiPolygon, point) == true)
            {
                MultiPolygon.HoverHandleNumber = 0;

                canvas.Cursor = ((CursorHelper)Application.Current.Resources["Skin_MaskVectorToolAddPoint_Cursor"]).Cursor;
                return;
            }

            // With no button down, the cursor follows the hit-test: None uses the tool cursor,
            // Outline uses Hand for face graphs and SizeAll otherwise, and Handle asks the hit
            // graph for its handle cursor.
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                var result = canvas.MakeCurShapeHitTest(point);
                Cursor cur = null;
                switch (result.Result)
                {
                    case HitResult.None:
                        cur = this.GetCurToolCursor(DrawCanvas);
                        if (MultiPolygon != null && MultiPolygon.IsDrawRectOnPoint == true)
                        {
                            MultiPolygon.HoverHandleNumber = 0;
                        }
                        break;

                    case HitResult.Outline:
                        cur = graph is MaskGraphFace ? Cursors.Hand : Cursors.SizeAll;

                        if (MultiPolygon != null && MultiPolygon.IsDrawRectOnPoint == true)
                        {
                            MultiPolygon.HoverHandleNumber = 0;
                        }
                        break;

                    case HitResult.Handle:
                        {
                            GraphBase graph2 = canvas.GetGraph(result.GraphIndex);
                            cur = graph2.GetHandleCursor(result.HitHandleNumber);
                            if (MultiPolygon != null && MultiPolygon.IsDrawRectOnPoint == true)
                            {
                                MultiPolygon.HoverHandleNumber = result.HitHandleNumber;
                            }
                        }
                        break;
                }

                // The tool cursor is the fallback when the hit graph gives no cursor for that
                // handle.
                if (cur == null)
                {
                    cur = this.GetCurToolCursor(DrawCanvas);
                }

                canvas.Cursor = cur;

                // The dropper's highlight is refreshed only while Shift is held. IsCompleteGraph
                // is set to true afterwards whatever its earlier value was.
                if (Dropper != null)
                {
                    if (this._isShiftKeyDown == true)
                    {
                        point = Mouse.GetPosition(canvas);
                        if (graph is MaskGraphDropper)
                        {
                            Dropper.IsCompleteGraph = false;
                            Dropper.HighLightDrop(point, this._isShiftKeyDown);
                            Dropper.IsCompleteGraph = true;
                        }
                    }
                }
            }
            else if (e.LeftButton == MouseButtonState.Pressed)
            {
                // Plain drag: for example, with _lastPoint (100,50) and the pointer at (104,47),
                // dx is 4 and dy is -3, and _lastPoint becomes (104,47).
                if (!this._isCtrlKeyDown && !this._isShiftKeyDown)
                {
                    GraphBase graph2 = canvas.GetSelectGraph();
                    double dx = point.X - this._lastPoint.X;
                    double dy = point.Y - this._lastPoint.Y;
                    this._lastPoint = point;

                    if (MultiPolygon != null && MultiPolygon.IsDrawRectOnPoint == true)
                    {
                        MultiPolygon.HoverHandleNumber = this._handelNumber;
                    }

                    // A -1 target, set by a missed press or a right-click menu, makes the drag do
                    // nothing.
                    if (this._handelNumber != -1)
                    {
                        if (this._handelNumber == 0)
                        {
                            // For a whole-graph move, MoveHandleTo receives the delta (4,-3) from
                            // the example above rather than an absolute position.
                            point = new Point(dx, dy);
                        }
                        else if (false == (graph2 is MaskGraphRect2))
                        {
                            // Graphs other than MaskGraphRect2 get their aspect ratio recomputed
                            // before a handle from East through North is moved.
                            if (this._handelNumber >= (int)HandleNumber.East && this._handelNumber <= (int)HandleNumber.North)
                            {
                                this.SetAspectRatio(canvas, graph2);
                            }
                        }

                        if (graph2 != null)
                        {
                            // Passing the handle by ref lets the graph change which handle follows
                            // the pointer, and the next move uses the updated number.
                            graph2.MoveHandleTo(point, ref this._handelNumber);
                        }
                    }
                }
                else if (MultiPolygon!=null)
                {
                    // Without a press that created the matching stroke graph, Ctrl dragging does
                    // nothing because the stroke field is null.
                    if (this._isCtrlKeyDown)
                    {
                        if (MultiPolygon.OrignalGraphType == (int)MultiPolygonGraphType.Freehand && this._freehand!=null)
                        {
                            // The freehand stroke receives every drag position as a non-closing
                            // point.
                            this._freehand.MousePoint = point;
                            this._freehand.AddPoint(point, false);
                            return;
                        }
                        else if (MultiPolygon.OrignalGraphType == (int)MultiPolygonGraphType.Brush && this._brush != null)
                        {
                            // The brush marks its image as filled and redraws on each move,
                            // passing phase 1.
                            this._brush.IsImageFilled = true;
                            this._brush.AddPoint(point, false, 1);
                            canvas.OnRefreshDrawing();
                            return;
                        }
                    }
                    else if (this._isShiftKeyDown)
                    {
                        MultiPolygon.AddEraserPoint(point, 1, false);
                        canvas.OnRefreshDrawing();
                    }
                }
            }
        }


        /// <summary>
        /// Ends the press on release: it closes a stroke or eraser pass, syncs an effective dropper
        /// press, and releases mouse capture for any button.
        /// </summary>
        public override void OnMouseUp(DrawingCanvasBase DrawCanvas, MouseButtonEventArgs e)
        {
            MaskDrawingCanvas canvas = DrawCanvas as MaskDrawingCanvas;
            Point point = Mouse.GetPosition(DrawCanvas);
            GraphBase graph = canvas.GetSelectGraph();
            MaskGraphMultiPolygon MultiPolygon = graph as MaskGraphMultiPolygon;
            MaskGraphDropper Dropper = graph as MaskGraphDropper;

            if (e.ChangedButton == MouseButton.Left)
            {
                if (MultiPolygon != null)
                {
                    // Ctrl and Shift are read again here rather than remembered from the press, so
                    // the stroke branch runs only if the key is still held at release.
                    if (this._isCtrlKeyDown)
                    {
                        if (MultiPolygon.OrignalGraphType == (int)MultiPolygonGraphType.Freehand && this._freehand != null)
                        {
                            // Closing the freehand with true decides the result: on success its
                            // boundary points become a new graphic of the multi-polygon, and
                            // either way the temporary graph leaves the canvas.
                            if(this._freehand.AddPoint(point, true))
                            {
                                canvas.RemoveGraphics(this._freehand);
                                MultiPolygon.AddGraphics(this._freehand.ActualBoundaryPointList);
                            }
                            else
                            {
                                canvas.RemoveGraphics(this._freehand);
                            }
                        }
                        else if (MultiPolygon.OrignalGraphType == (int)MultiPolygonGraphType.Brush && this._brush != null)
                        {
                            // The brush gets a final point with phase 2 and is refreshed before
                            // its boundaries are read. Each entry of BoundaryPointList is then
                            // added as a separate graphic before the brush handle is destroyed.
                            this._brush.AddPoint(Mouse.GetPosition(DrawCanvas), false,2);
                            this._brush.RefreshGraph();
                            canvas.RemoveGraphics(this._brush);

                            for (int i = 0; i < this._brush.BoundaryPointList.Count; i++)
                            {
                                MultiPolygon.AddGraphics(this._brush.BoundaryPointList[i]);
                            }
                            this._brush.DestoryBrushHandle();
                        }
                    }
                    else if (this._isShiftKeyDown)
                    {
                        // Phase 2 ends the eraser pass started with phase 0 on press.
                        MultiPolygon.AddEraserPoint(point, 2, false);
                        canvas.OnRefreshDrawing();
                    }
                }
                else if (Dropper != null && this._isEffectivePoint ==true)
                {
                    // The dropper syncs to its property only when the press counted as effective.
                    Dropper.AsynToProperty();
                }
            }
            // Releases the capture taken on press; this runs for every button.
            DrawCanvas.ReleaseMouseCapture();
        }

        /// <summary>
        /// Applies the cursor that matches the current selection and modifier keys; a null canvas
        /// is ignored.
        /// </summary>
        public override void SetCursor(DrawingCanvasBase DrawCanvas)
        {
            if (DrawCanvas != null)
            {
                DrawCanvas.Cursor = this.GetCurToolCursor(DrawCanvas);
            }
        }

        /// <summary>
        /// Chooses the cursor from the selection type and modifiers. For a freehand or brush
        /// multi-polygon, Ctrl alone gives the freehand cursor or the brush ring, Shift gives the
        /// eraser ring, and no key gives Arrow. A dropper gets the add cursor for Ctrl alone and
        /// the subtract cursor with Shift. Any other selection gets Arrow.
        /// </summary>
        private Cursor GetCurToolCursor(DrawingCanvasBase DrawCanvas)
        {
            MaskDrawingCanvas canvas = DrawCanvas as MaskDrawingCanvas;
            GraphBase graph = canvas.GetSelectGraph();
            MaskGraphMultiPolygon MultiPolygon = graph as MaskGraphMultiPolygon;
            MaskGraphDropper Dropper = graph as MaskGraphDropper;
            if (MultiPolygon != null)
            {
                bool isMask = MultiPolygon.OrignalGraphType == (int)MultiPolygonGraphType.Freehand;
                bool isBrush = MultiPolygon.OrignalGraphType == (int)MultiPolygonGraphType.Brush;

                if (isMask || isBrush)
                {
                    if (this._isCtrlKeyDown && !this._isShiftKeyDown)
                    {
                        if (isMask)
                        {
                            return _freehandCur;
                        }
                        else
                        {
                            return this.GetCursor();
                        }
                    }
                    else if (this._isShiftKeyDown)
                    {
                        return this.GetCursor(true);
                    }
                    else 
                    {
                        return Cursors.Arrow;
                    }
                }
                else
                {
                    return Cursors.Arrow;
                }
            }
            else if (Dropper != null)
            {
                if (this._isCtrlKeyDown && !this._isShiftKeyDown)
                {
                    return _dropAddCur;
                }
                else if (this._isShiftKeyDown)
                {
                    return _dropSubCur;
                }
                else
                {
                    return Cursors.Arrow;
                }
            }
            else
            {
                return Cursors.Arrow;
            }
        }

        /// <summary>
        /// Builds a ring cursor: for radius 10, a 22×22 path holds a circle centred at (11,11) with
        /// a 2 px white stroke and transparent fill, and the hotspot is (11,11). Results are cached
        /// per radius.
        /// </summary>
        private Cursor GetCursor(bool isEraser = false)
        {
            Cursor cur;
            int radius = isEraser ? this.EraserRadius : this.BrushRadius;
            if (this._dic.ContainsKey(radius))
            {
                return this._dic[radius];
            }
            else
            {
                EllipseGeometry ellipseGeometry = new EllipseGeometry(new Point(radius + 1, radius + 1), radius, radius);
                Path ellipsePath = new Path();
                ellipsePath.Data = ellipseGeometry;
                ellipsePath.Width = radius * 2 + 2;
                ellipsePath.Height = radius * 2 + 2;

                ellipsePath.Fill = new SolidColorBrush(Colors.Transparent);
                ellipsePath.StrokeThickness = 2;
                ellipsePath.Stroke = new SolidColorBrush(Colors.White);
                cur = CursorHelper.CreateCursor(ellipsePath, radius + 1, radius + 1, true);
                this._dic.Add(radius, cur);
            }
            return cur;
        }

        /// <summary>
        /// Checks the current keyboard state on every read, so the value can differ between the
        /// press, the moves and the release of one drag.
        /// </summary>
        private bool _isCtrlKeyDown
        {
            get
            {
                return Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);
            }
        }

        private bool _isShiftKeyDown
        {
            get
            {
                return Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
            }
        }

        /// <summary>
        /// Sets AspectRatio to 0 first and changes it only when the size-X property's parent has a
        /// lock that is on. Then Shift forces 1; otherwise it is the lock ratio times preview width
        /// over height. For example, lockRatio 0.5 with an 800×400 preview gives 1.0.
        /// </summary>
        private void SetAspectRatio(MaskDrawingCanvas canvas, GraphBase g)
        {
            MaskPreviewView preView = canvas.DataContext as MaskPreviewView;
            if (preView != null && preView.MaskModel != null && g is MaskGraphBase)
            {
                MaskGraphBase baseGraph = (g as MaskGraphBase);
                baseGraph.AspectRatio = 0;

                OperatorPropertyBag bag = preView.MaskModel.GetCurShapePropertyBag();
                if (bag == null || bag.TheBag == null)
                    return;

                // Translates the common size-X ID into the ID used by this shape's bag before
                // searching for it.
                string sizeXIDString = bag.GetBagValueID(OperatorIDs.MaskGraphCommonID_SizeX);

                ValuePropertyBase proSizeX = GetBagProperty(bag.TheBag, sizeXIDString);

                ValuePropertyBase parentProperty = proSizeX == null ? null : proSizeX.Parent;
                if (parentProperty != null && parentProperty.PropertyLocking != null && parentProperty.PropertyLocking.IsLocked == true)
                {
                    if (Keyboard.IsKeyDown(Key.LeftShift) == true || Keyboard.IsKeyDown(Key.RightShift) == true)
                    {
                        baseGraph.AspectRatio = 1;
                    }
                    else
                    {
                        baseGraph.AspectRatio = parentProperty.PropertyLocking.lockRatio * (canvas.PreviewView.PreviewUIElementWidth / canvas.PreviewView.PreviewUIElementHeight);
                    }
                }                
            }
        }

        /// <summary>
        /// Searches nested bags depth-first and returns the first leaf whose ID matches, or null.
        /// Nested bag entries are searched but never matched by their own ID.
        /// </summary>
        private ValuePropertyBase GetBagProperty(ValuePropertyBag bag, string id)
        {
            foreach (var it in bag.ValuePropertyList)
            {
                if (it is ValuePropertyBag)
                {
                    var p = GetBagProperty(it as ValuePropertyBag, id);
                    if (p != null)
                        return p;
                }
                else
                {
                    if (it.ID == id)
                        return it;
                }
            }
            return null;
        }

        /// <summary>
        /// Tests each edge, including the closing edge from the last point back to the first. It
        /// computes the projection fraction t as the dot product over the squared length, and for t
        /// in [0,1] the distance as the cross product over the length. Example: edge (0,0)-(10,0)
        /// and pointer (4,2) give t 0.4 and distance 2. A zero-length edge gives NaN and is
        /// skipped.
        /// </summary>
        private bool IsMoveToActualLine(MaskGraphMultiPolygon MultiPolygon, Point p)
        {
            List<Point> pointArray = MultiPolygon.GetActualPointAfterRotate();
            // Fewer than three points never count as an edge hit.
            if (pointArray.Count < 3)
            {
                return false;
            }

            for (int i = 0; i < pointArray.Count; ++i)
            {
                double x1 = pointArray[i].X;
                double y1 = pointArray[i].Y;

                double x2, y2;

                if (i == (pointArray.Count - 1))
                {
                    x2 = pointArray[0].X;
                    y2 = pointArray[0].Y;
                }
                else
                {
                    x2 = pointArray[i + 1].X;
                    y2 = pointArray[i + 1].Y;
                }

                double x = p.X;
                double y = p.Y;

                double u1 = x2 - x1;
                double v1 = y2 - y1;

                double v2 = x - x1;
                double v3 = y - y1;


                double dotValue = (u1 * v2 + v1 * v3) / (u1 * u1 + v1 * v1);

                if (dotValue >= 0 && dotValue <= 1)
                {
                    //计算点到直线最短距离 
                    double proportion = Math.Sqrt(u1 * u1 + v1 * v1);
                    double distance = Math.Abs(u1 * v3 - v1 * v2) / proportion;
                    // A near edge still returns false when the pointer is inside any vertex handle
                    // square, so handle hits take precedence over edge hits.
                    if (distance < 2.5)
                    {
                        for (int j = 0; j < pointArray.Count; ++j)
                        {
                            Point realPoint = new Point(pointArray[j].X, pointArray[j].Y);

                            double size = MultiPolygon.GetHandleRectangleSize();
                            Rect rect = new Rect(realPoint.X - size / 2, realPoint.Y - size / 2, size, size);
                            if (rect.Contains(p))
                            {
                                return false;
                            }
                        }
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Uses the same edge test as IsMoveToActualLine, but reports which edge matched. The first
        /// matching edge in order wins, and the ref outputs change only when true is returned.
        /// </summary>
        private bool IsPointInLine(MaskGraphMultiPolygon MultiPolygon, Point p, ref int point_Index, ref double proportion)
        {
            List<Point> pointArray = MultiPolygon.GetActualPointAfterRotate();
            if (pointArray.Count < 3)
            {
                return false;
            }

            for (int i = 0; i < pointArray.Count; ++i)
            {
                double x1 = pointArray[i].X;
                double y1 = pointArray[i].Y;

                double x2, y2;

                if (i == (pointArray.Count - 1))
                {
                    x2 = pointArray[0].X;
                    y2 = pointArray[0].Y;
                }
                else
                {
                    x2 = pointArray[i + 1].X;
                    y2 = pointArray[i + 1].Y;
                }

                double x = p.X;
                double y = p.Y;

                double u1 = x2 - x1;
                double v1 = y2 - y1;

                double v2 = x - x1;
                double v3 = y - y1;

                double dotValue = (u1 * v2 + v1 * v3) / (u1 * u1 + v1 * v1);

                if (dotValue >= 0 && dotValue <= 1)
                {
                    //计算点到直线最短距离 
                    double temp1 = Math.Sqrt(u1 * u1 + v1 * v1);
                    double distance = Math.Abs(u1 * v3 - v1 * v2) / temp1;
                    if (distance < 2.5)
                    {
                        for (int j = 0; j < pointArray.Count; ++j)
                        {
                            Point realPoint = new Point(pointArray[j].X, pointArray[j].Y);

                            double size = MultiPolygon.GetHandleRectangleSize();
                            Rect rect = new Rect(realPoint.X - size / 2, realPoint.Y - size / 2, size, size);
                            if (rect.Contains(p))
                            {
                                return false;
                            }
                        }

                        // In the earlier example, this yields edge index 0 and proportion 0.4,
                        // which OnMouseDown passes to InsertPoint.
                        point_Index = i;
                        proportion = dotValue;
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
