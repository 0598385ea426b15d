/*
 * Implements two mouse-driven drawing tools for a mask canvas. The brush tool reads the selected
 * graph on mouse down and sets flags that choose how the stroke is handled. For a tracked
 * multi-polygon in modify mode, an unfinished freehand, or a dropper, it paints into a temporary
 * brush graph and merges that graph into the target on mouse up. A face in modify mode receives
 * its points directly; otherwise the tool extends an unfinished brush or starts a new selected
 * one. OnMouseDown must run before OnMouseMove and OnMouseUp, because the later two rely on the
 * flags and the brush it sets. The object-mask tool adds a small graph on press, drags one of its
 * handles while the button is held, and finishes it on release.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	// MaskDrawToolBrush
	internal class MaskDrawToolBrush : DrawToolBase
	{
		/// <summary>
		/// Time of the last accepted point. OnMouseDown stamps it, and OnMouseMove drops events
		/// that arrive sooner than a minimum span after it, which limits how many points a stroke
		/// gets.
		/// </summary>
		DateTime _addPointTm = DateTime.MinValue;
		
		/// <summary>
		/// Cursors already built, keyed by brush radius, so each radius renders its circle only
		/// once in GetBrushCursor.
		/// </summary>
		Dictionary<int, Cursor> _dic = new Dictionary<int, Cursor>();
		
		/// <summary>
		/// Radius used for brush axis entries, face points and the cursor circle.
		/// </summary>
		public int BrushRadius = 10;
		
		/// <summary>
		/// Taken from the mask model when a tracked multi-polygon is selected on press. It routes
		/// the stroke into _brush, which OnMouseUp merges into the polygon.
		/// </summary>
		bool _isModifyShape;
		
		bool _isReplaceShape;

		/// <summary>
		/// True when the press finds an incomplete freehand graph selected, so the stroke will
		/// extend its boundary.
		/// </summary>
		bool _isEditFreehandGraph;
		
		/// <summary>
		/// True while a face graph in modify mode is painted. Its points go straight to the face,
		/// not through _brush.
		/// </summary>
		bool _isEditFaceGraph;

		bool _isEditDropperGraph;
		/// <summary>
		/// Passed as the replace argument to UnionMaskShape. It is set only when a complete dropper
		/// in replace mode is repainted.
		/// </summary>
		bool _isReplaceDropperGraph;
		
		/// <summary>
		/// Temporary brush for the modify, freehand and dropper edits. It is created on press, fed
		/// on move, and removed from the canvas on release.
		/// </summary>
		MaskGraphBrush _brush;
		
		/// <summary>
		/// The branches are tried in a fixed order: face edit, then the temporary-brush edits, then
		/// continuing an unfinished brush, then a new brush. Each earlier branch returns, so only
		/// one applies per press.
		/// </summary>
		public override void OnMouseDown(DrawingCanvasBase DrawCanvas, MouseButtonEventArgs e)
		{
			if (DrawCanvas == null)
			{
				return;
			}
			if (e.ChangedButton != MouseButton.Left)
			{
				return;
			}
			MaskDrawingCanvas movieDrawCanvas = DrawCanvas as MaskDrawingCanvas;

			GraphBase graphBase = movieDrawCanvas.GetSelectGraph();
			
			MaskGraphFreehand graphFreehand = graphBase as MaskGraphFreehand;
			if (graphFreehand != null && !graphFreehand.IsCompleteGraph)
			{
				_isEditFreehandGraph = true;
			}
			else
			{
				_isEditFreehandGraph = false;
			}

			MaskGraphDropper graphDropper = graphBase as MaskGraphDropper;
			if (graphDropper != null
				&& (!graphDropper.IsCompleteGraph || graphDropper.IsInModifyMode || graphDropper.IsInReplaceMode))
			{
				_isEditDropperGraph = true;
				// Clearing IsCompleteGraph reopens a finished dropper so that the new stroke can
				// redefine it.
				if (graphDropper.IsInReplaceMode && graphDropper.IsCompleteGraph)
				{
					_isReplaceDropperGraph = true;
					graphDropper.IsCompleteGraph = false;						
				}
				else
				{
					_isReplaceDropperGraph = false;						
				}
			}
			else
			{
				_isEditDropperGraph = false;
				_isReplaceDropperGraph = false;
			}

			MaskGraphFace graphFace = graphBase as MaskGraphFace;
			if (graphFace != null)
			{
				if (graphFace.IsInModifyMode)
				{
					_isEditFaceGraph = true;
				}
				else
				{
					_isEditFaceGraph = false;
				}
				
				if (_isEditFaceGraph)
				{
					Point p = Mouse.GetPosition(DrawCanvas);
					// A handle of zero means none exists yet, so one is created before the first
					// point.
					if (graphFace.Handle == 0)
					{
						graphFace.CreateHandle();
					}
					// The mode argument is 0 here, 1 on move and 2 on release. Brush AddPoint
					// calls follow the same pattern.
					graphFace.AddPoint(p, BrushRadius, 0, true);
					graphFace.RefreshDrawing();
					movieDrawCanvas.OnRefreshDrawing();
					DrawCanvas.CaptureMouse();
					return;
				}
			}

			MaskGraphMultiPolygon graphMultiPolygon = graphBase as MaskGraphMultiPolygon;
			// If the preview view or its model is missing in this branch, both shape flags keep
			// the values from the previous press.
			if (graphMultiPolygon != null
				&& (graphMultiPolygon.OrignalGraphType == 3
					|| graphMultiPolygon.OrignalGraphType == 4)) // ObjectTrackerPolygon
			{
				MaskPreviewView previewView = DrawCanvas.DataContext as MaskPreviewView;
				if (previewView != null && previewView.MaskModel != null)
				{
					_isModifyShape = previewView.MaskModel.GetIsModifyProperty();
					_isReplaceShape = previewView.MaskModel.GetIsReplaceProperty();
				}
			}
			else
			{
				_isModifyShape = false;
				_isReplaceShape = false;
			}
			
			// 限制鼠标溢出有效预览区域
			Point p_mouse = Mouse.GetPosition(movieDrawCanvas);
			MaskPreviewView preview = movieDrawCanvas.PreviewView;
			bool isInsection = true;
			if (preview == null || preview.MaskModel == null) {
				return;
			}
			// In smart-edge mode the press must land in the object rectangle when object content
			// is shown, or in the preview rectangle otherwise. A press outside it returns before
			// any graph is made or the mouse is captured.
			if (preview.MaskModel.IsSmartEdge) {
				if (preview.MaskModel.IsMaskObjectSetContent && preview.MaskModel.IsObjectPreviewEnable) { //show the object content
					isInsection = movieDrawCanvas.MouseInMaskObjectRect(p_mouse);
				} else {	// show the source image
					isInsection = movieDrawCanvas.MouseInMaskPreviewRect(p_mouse);
				}
				if (!isInsection)
				return;
			}
			// Stamping here makes the first move wait out the minimum span after the press.
			_addPointTm = DateTime.Now;
					
			IOperatorPropertyHelper op = PublicInterface.Get<IOperatorPropertyHelper>();
			if (_isModifyShape || _isEditFreehandGraph || _isEditDropperGraph)
			{
				// The temporary brush is added but not selected, so GetSelectGraph still returns
				// the edited graph in OnMouseUp.
				_brush = 
					new MaskGraphBrush(movieDrawCanvas, 
								op.GetOperatorByID(MaskShapeGuid.MaskShapeOperatorID_Brush),
								movieDrawCanvas.EffectPosition, movieDrawCanvas.EffectDuraiont);

				_brush.AddPoint(p_mouse, true, 0);
				movieDrawCanvas.AddGraph(_brush);
				
				DrawCanvas.CaptureMouse();
				return;
			}

			GraphBase graphSelected = movieDrawCanvas.GetSelectGraph();
			// A press on an unfinished brush starts a new segment of it. This press's radius goes
			// into both axis lists before the point is added. This path does not capture the
			// mouse.
			if (graphSelected is MaskGraphBrush)
			{
				MaskGraphBrush brush = graphSelected as MaskGraphBrush;
				if (!brush.IsCompleteGraph)
				{
					brush.BrushAxisXList.Add(BrushRadius);
					brush.BrushAxisYList.Add(BrushRadius);
					brush.AddPoint(p_mouse, true, 0);
					movieDrawCanvas.OnRefreshDrawing();
					return;
				}
			}
			
			IOperatorProperty prop = op.GetOperatorByID(MaskShapeGuid.MaskShapeOperatorID_Brush);
			// The canvas adjusts the operator property before the new graph is built from it.
			prop = movieDrawCanvas.AsyncSubPropName(prop, false);
			
			MaskGraphBrush brush_new = new MaskGraphBrush(movieDrawCanvas, prop, movieDrawCanvas.EffectPosition, movieDrawCanvas.EffectDuraiont);
			brush_new.BrushAxisXList.Add(BrushRadius);
			brush_new.BrushAxisYList.Add(BrushRadius);
			brush_new.AddPoint(p_mouse, true, 0);
			movieDrawCanvas.AddGraph(brush_new);
			// AddGraph appends, so index GraphCount-1 is the new brush. Selecting it lets move and
			// release find it through GetSelectGraph.
			movieDrawCanvas.SelectGraph(movieDrawCanvas.GraphCount-1);
			movieDrawCanvas.CaptureMouse();
			
			movieDrawCanvas.SyncGraphCombination();
			movieDrawCanvas.SetUpdateCurGroupPositionIsExpended();
		}
		
		public override void OnMouseMove(DrawingCanvasBase DrawCanvas, MouseEventArgs e)
		{
			MaskDrawingCanvas movieDrawCanvas = DrawCanvas as MaskDrawingCanvas;
			Point p = Mouse.GetPosition(DrawCanvas);

			GraphBase graphSelected = movieDrawCanvas.GetSelectGraph();

			// The minimum span is 50 ms, or 20 ms in smart-edge mode. With events every 10 ms and
			// 50 ms span, points are accepted at 50, 100, 150 ms, so about one event in five.
			int minSpan = 50;
			MaskPreviewView maskPreview = movieDrawCanvas.PreviewView;
			if (maskPreview.MaskModel.IsSmartEdge)
			{
				minSpan = 20;
			}
			TimeSpan span = DateTime.Now - _addPointTm;
			if (span.TotalMilliseconds < minSpan)
			{
				return;
			}
			
			// The stamp also updates when no button is held, so hovering keeps resetting the
			// window.
			_addPointTm = DateTime.Now;
			
			if (e.LeftButton == MouseButtonState.Pressed)
			{
				if (_isModifyShape || _isEditFreehandGraph || _isEditDropperGraph)
				{
					if (_brush != null)
					{
						// Setting IsImageFilled on the temporary brush from the first move onward.
						_brush.IsImageFilled = true;
						_brush.AddPoint(p, false, 1);
					}
					movieDrawCanvas.OnRefreshDrawing();
					return;
				}
				else if (graphSelected is MaskGraphFace && _isEditFaceGraph)
				{
					MaskGraphFace graphFace = graphSelected as MaskGraphFace;
					Point ptFace = Mouse.GetPosition(DrawCanvas);
					graphFace.AddPoint(ptFace, BrushRadius, 1, true);
					graphFace.RefreshDrawing();
					movieDrawCanvas.OnRefreshDrawing();
					return;
				}
				else if (graphSelected != null 
						&& graphSelected is MaskGraphBrush 
						&& !(graphSelected as MaskGraphBrush).IsCompleteGraph)
				{
					(graphSelected as MaskGraphBrush).AddPoint(p, false, 1);
					movieDrawCanvas.OnRefreshDrawing();
				}
			}
		}
		
		/// <summary>
		/// The release is matched to the mode chosen on press, using the same priority as
		/// OnMouseDown. Every path reaches ReleaseMouseCapture at the end.
		/// </summary>
		public override void OnMouseUp(DrawingCanvasBase DrawCanvas, MouseButtonEventArgs e)
		{
			MaskDrawingCanvas movieDrawCanvas = DrawCanvas as MaskDrawingCanvas;

			GraphBase graphSelected = movieDrawCanvas.GetSelectGraph();
			
			MaskGraphMultiPolygon graphMultiPolygon = graphSelected as MaskGraphMultiPolygon;
			if (graphMultiPolygon != null && _isModifyShape)			
			{
				if (_brush != null)
				{
					// Steps for the merge: add the end point, wait for pending points, then
					// refresh so BoundaryPointList is computed from the whole stroke.
					_brush.AddPoint(Mouse.GetPosition(DrawCanvas), false, 2);
					
					_brush.WaitForAddPoint();
					
					_brush.RefreshGraph();
					
					if (_isModifyShape)
					{
						movieDrawCanvas.RemoveGraphics(_brush);
						// Each boundary list is pushed into the polygon, and only the last call
						// passes true. With three lists the flags are false, false, true.
						for (int i = 0; i < _brush.BoundaryPointList.Count; i++)
						{
							graphMultiPolygon.ModifyGraphics(_brush.BoundaryPointList[i], (i == _brush.BoundaryPointList.Count-1));
						}
						// Both native handles are destroyed once the boundaries have been copied
						// into the polygon.
						_brush.DestoryBrushHandle();
						graphMultiPolygon.DestoryGraphHandle();
					}
				}
				
			}
			else if (_isEditFreehandGraph)
			{
				if (_brush != null)
				{
					_brush.AddPoint(Mouse.GetPosition(DrawCanvas), false, 2);
					
					_brush.WaitForAddPoint();
					_brush.RefreshGraph();
					
					movieDrawCanvas.RemoveGraphics(_brush);
					
					MaskGraphFreehand graphFreehand = graphSelected as MaskGraphFreehand;
					if (graphFreehand != null)
					{
						graphFreehand.AddToBoundaryPointList(_brush.BoundaryPointList, false);//modify the graph size to fit the mask border
						graphFreehand.UpdateGraph();
						graphFreehand.AsynToProperty();
					}

					// Only the freehand flag is cleared here. The dropper and modify flags stay
					// set until the next press recomputes them.
					_isEditFreehandGraph = false;
				}
			}
			else if (_isEditDropperGraph)
			{
				if (_brush != null)
				{
					_brush.AddPoint(Mouse.GetPosition(DrawCanvas), false, 2);
					
					_brush.WaitForAddPoint();
					_brush.RefreshGraph();
					
					movieDrawCanvas.RemoveGraphics(_brush);
					
					MaskGraphDropper graphDropper = graphSelected as MaskGraphDropper;
					if (graphDropper != null)
					{
						// The mask is generated at the preview content size, truncated to whole
						// pixels; a size of 1280.6 by 720.4 gives 1280 by 720.
						byte[] bMask = _brush.GenerateMask();
						Size sizeCanvas = _brush.GetPreviewContentSize();
						int nWidth = (int)sizeCanvas.Width;
						int nHeight = (int)sizeCanvas.Height;

						graphDropper.UnionMaskShape(bMask, nWidth, nHeight, _isReplaceDropperGraph);

						graphDropper.UpdateGraph();
						graphDropper.AsynToProperty();
					}
				}
			}
			else if (graphSelected is MaskGraphFace && _isEditFaceGraph)
			{
				MaskGraphFace graphFace = graphSelected as MaskGraphFace;
				Point p = Mouse.GetPosition(DrawCanvas);
				graphFace.AddPoint(p, BrushRadius, 2, true);
				// The end point uses mode 2, and OneEnd then closes this face stroke.
				graphFace.OneEnd();
			}
			else if (graphSelected != null && graphSelected is MaskGraphBrush)
			{
				(graphSelected as MaskGraphBrush).AddPoint(Mouse.GetPosition(DrawCanvas), false, 2);
				(graphSelected as MaskGraphBrush).WaitForAddPoint();
				(graphSelected as MaskGraphBrush).RefreshGraph();
			}
			// For a plain brush, the branch above finishes the segment with the same end-point,
			// wait and refresh sequence before capture is released.
			DrawCanvas.ReleaseMouseCapture();
		}
		
		public override void SetCursor(DrawingCanvasBase DrawCanvas)
		{
			MaskDrawingCanvas previewWnd = DrawCanvas as MaskDrawingCanvas;
			Point p = Mouse.GetPosition(previewWnd);
			if (previewWnd == null)
			{
				return;
			}
			// 限制鼠标溢出有效预览区域
			MaskPreviewView preview = previewWnd.PreviewView;
			bool isInsection = true;
			// With no preview or model the cursor is left unchanged. In smart-edge mode the brush
			// circle shows only inside the active rectangle and an arrow shows elsewhere. Without
			// smart edge the brush circle always shows.
			if (preview != null && preview.MaskModel != null) {
				if (preview.MaskModel.IsSmartEdge) {
					if (preview.MaskModel.IsMaskObjectSetContent && preview.MaskModel.IsObjectPreviewEnable) { //show the object content
						isInsection = previewWnd.MouseInMaskObjectRect(p);
					} else {	// show the source image
						isInsection = previewWnd.MouseInMaskPreviewRect(p);
					}
					if (isInsection) {
						DrawCanvas.Cursor = GetBrushCursor();
					}
					else {
						DrawCanvas.Cursor = Cursors.Arrow;
					}
					return;
				}
				DrawCanvas.Cursor = GetBrushCursor();	
			}
		}
		
		Cursor GetBrushCursor()
		{
			if (_dic.ContainsKey(BrushRadius))
			{
				return _dic[BrushRadius];
			}
			// The circle is centred at radius+1 inside a square of side 2*radius+2, so the 2-pixel
			// stroke fits. The hotspot is that centre; radius 10 gives a 22 by 22 cursor with its
			// hotspot at (11, 11).
			EllipseGeometry ellipseGeometry =  new EllipseGeometry(
				new System.Windows.Point(BrushRadius + 1, BrushRadius + 1),BrushRadius,BrushRadius);
			
			Path path = new Path();
			path.Data = ellipseGeometry;
			path.Width = BrushRadius * 2 + 2;
			path.Height = BrushRadius * 2 + 2;
			path.Fill = new SolidColorBrush(Colors.Transparent);
			path.StrokeThickness = 2;
			path.Stroke = new SolidColorBrush(Colors.White);

			Cursor cursor = CursorHelper.CreateCursor(path, BrushRadius + 1, BrushRadius + 1, true);
			
			_dic.Add(BrushRadius, cursor);
			
			return cursor;
		}
	}
	
	// MaskDrawToolObjectMask
	internal class MaskDrawToolObjectMask : DrawToolBase
	{
		Point _lastPoint = new Point(0, 0);
		/// <summary>
		/// Press point, used as the fixed anchor when choosing which handle a drag moves.
		/// </summary>
		Point _mouseDownPt;

		ObjectMaskType _curObjectMaskType;

		public ObjectMaskType CurObjectMaskType
		{
			get {return _curObjectMaskType;}
			set
			{
				if (value != _curObjectMaskType)
				{
					_curObjectMaskType = value;
				}
			}
		}
		public override void OnMouseDown(DrawingCanvasBase DrawCanvas, MouseButtonEventArgs e)
		{
			if (DrawCanvas == null)
			{
				return;
			}
			if (e.ChangedButton != MouseButton.Left)
			{
				return;
			}

			MaskDrawingCanvas movieDrawCanvas = DrawCanvas as MaskDrawingCanvas;
			Point p = Mouse.GetPosition(movieDrawCanvas);
			_lastPoint = p;
			_mouseDownPt = p;
			
			IOperatorPropertyHelper op = PublicInterface.Get<IOperatorPropertyHelper>();
			IOperatorProperty prop = op.GetOperatorByID(MaskShapeGuid.MaskShapeOperatorID_ObjectMask);
			prop = movieDrawCanvas.AsyncSubPropName(prop, false);
			
			// The graph starts as a 2 by 2 box at the press point, so it has size before any drag.
			MaskGraphObjectMask graph = new MaskGraphObjectMask(movieDrawCanvas, p.X, p.Y, p.X + 2, p.Y + 2, prop, movieDrawCanvas.EffectPosition, movieDrawCanvas.EffectDuraiont, (int)CurObjectMaskType);
			(graph as MaskGraphObjectMask).MouseDownPoint = _mouseDownPt;
			movieDrawCanvas.AddGraph(graph);
			movieDrawCanvas.SelectGraph(movieDrawCanvas.GraphCount-1);
			movieDrawCanvas.CaptureMouse();
		}
		
		public override void OnMouseMove(DrawingCanvasBase DrawCanvas, MouseEventArgs e)
		{
			MaskDrawingCanvas movieDrawCanvas = DrawCanvas as MaskDrawingCanvas;
			Point ptOnCanvas = MaskDrawingCanvas.evaluatePostionByMouseEvent(e, DrawCanvas);
			// Move positions are converted into graph coordinates, while the press uses the raw
			// canvas position.
			Point ptOnGraph = movieDrawCanvas.EvaluatePositionOnGraph(ptOnCanvas);
			GraphBase graph = movieDrawCanvas.GetSelectGraph();
			
			if (e.LeftButton == MouseButtonState.Pressed)
			{
				_lastPoint = ptOnGraph;
				
				if (graph is MaskGraphObjectMask)
				{					
					// The handle number comes from the press point and the current point, so the
					// drag resizes from the anchor in whatever direction the mouse goes.
					int handle = GraphicsHelper.GetDrawingHandleNumber(_mouseDownPt, ptOnGraph);
					graph.MoveHandleTo(ptOnGraph, ref handle);
				}
			}
		}
		
		public override void OnMouseUp(DrawingCanvasBase DrawCanvas, MouseButtonEventArgs e)
		{
			// Capture is released before the graph check, so it ends even when the selected graph
			// is not an object mask.
			DrawCanvas.ReleaseMouseCapture();
			MaskDrawingCanvas movieDrawCanvas = DrawCanvas as MaskDrawingCanvas;

			GraphBase graph = movieDrawCanvas.GetSelectGraph();
			
			if (graph is MaskGraphObjectMask)
			{
				(graph as MaskGraphObjectMask).FinishCreate();
				movieDrawCanvas.SetUpdateCurGroupPositionIsExpended();
			}
		}

		public override void SetCursor(DrawingCanvasBase DrawCanvas)
		{
			if (DrawCanvas == null)
			{
				return;
			}

			// The object-mask tool uses a crosshair everywhere, with no preview-area check.
			DrawCanvas.Cursor = Cursors.Cross;
		}
	}
}
