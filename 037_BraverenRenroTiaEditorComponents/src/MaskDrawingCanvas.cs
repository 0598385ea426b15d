/*
 * Keeps a set of mask shapes in step with a list of operator properties, places them on a WPF
 * canvas over a preview, and draws them. Two collections hold graphs. The inherited editable list
 * is filled by RefreshGraphs and RefreshBy3DProperty and is then copied into a
 * MaskGraphCombination by SyncGraphCombination. RefreshGraphs_ResultOnly fills only the
 * combination. OnRender draws the combination after the base rendering. The effect duration and
 * position are shared by every graph and control the canvas visibility. Canvas offsets are
 * percentages of the preview size that become a TranslateTransform. RefreshMaskObjectRect turns
 * the preview's mask object parameters into corner lists that are used for hit tests and
 * normalized coordinates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

using Braveren.AppFramework;

using Braveren.TaltaNia;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.RenroTia.ElromexTools;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// This class provide the common method various types Mask graph shape and draws operations on the canvas.
    /// </summary>
    public class MaskDrawingCanvas : DrawingCanvasBase, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for the given name. Enabled and SetEffectTime use it to announce
        /// "CanvasVis", which has no backing field and is computed on each read, so bindings must
        /// be told to read it again.
        /// </summary>
        protected void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }

        /// <summary>
        /// Red with alpha 100 of 255, so the mask area stays partly see-through. The border brush
        /// below is opaque red.
        /// </summary>
        private SolidColorBrush _maskAreaBrush = new SolidColorBrush(Color.FromArgb(100, 255, 0, 0));
        private SolidColorBrush _featherAreaBorderBrush = new SolidColorBrush(Color.FromRgb(255, 0, 0));

        /// <summary>
        /// Horizontal offset as a percentage of the preview width. ResetRenderTransform turns it
        /// into pixels: 10 with a preview width of 800 gives a translate X of 80.
        /// </summary>
        private double _canvasPositionX; //Store the CanvasPositionX
        /// <summary>
        /// Vertical offset as a percentage of the preview height. Its sign is flipped in pixels, so
        /// positive values move the canvas up: 10 with a height of 600 gives a translate Y of -60.
        /// </summary>
        private double _canvasPositionY; //Store the CanvasPositionY

        /// Store the toggle of display mask canvas 
        private bool _enabled = true;

        /// Store the mask operator DurationO 
        private MTime _effectDuration = new MTime(1.0);
        /// Store the current position.
        private MTime _effectPosition = new MTime(0.0);

        /// <summary>
        /// Index into the editable graph list that MakeCurShapeHitTest tests against. -1, or any
        /// value outside the list, makes that test report no hit.
        /// </summary>
        public int CurShapeIndex = -1;

        /// <summary>
        /// Rotated corners of the mask object in canvas coordinates, in the order top-left,
        /// top-right, bottom-right, bottom-left before rotation. These are filled only when the
        /// mask object has content and are read by MouseInMaskObjectRect and GetObjectRect.
        /// </summary>
        public List<Point> _maskObjectPointList = new List<Point>();//Store the current display point list  of Mask Object.
        /// <summary>
        /// Four corners of the preview rectangle. GetRectBoundaryPts reads entries 0 and 2 as
        /// opposite corners, so RefreshMaskObjectRect must have filled this list before any of the
        /// rect getters run.
        /// </summary>
        public List<Point> _maskPreviewPointList = new List<Point>();//Store the current display point list of Preview.
        /// <summary>
        /// Corners of the full preview area at preview size, centered like the preview rectangle.
        /// These are filled only when the mask object has content.
        /// </summary>
        public List<Point> _maskCanvasPointList = new List<Point>();//Store the all range  display point list of Preview.

        /// <summary>
        /// The set OnRender actually draws. Built with this canvas as its owner, and holds either
        /// copies of the editable graphs' references or graphs created only for result-only
        /// display.
        /// </summary>
        private MaskGraphCombination _graphCombination; // Combination graph list, including fill color

        /// <summary>
        /// Constructor of the class.
        /// </summary>
        public MaskDrawingCanvas()
        {
            // The pixel offset depends on the canvas and preview sizes, so a resize recomputes the
            // transform and the corner lists.
            this.SizeChanged += OnSizeChanged;

            _graphCombination = new MaskGraphCombination(this);
        }

        /// <summary>
        /// Customize the handling logic when size has changed in the WPF element.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event data.Contain the old size and the new size of the changed WPF element.</param>
        public void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            ResetRenderTransform();
        }

        /// <summary>
        /// Resize the Graph.
        /// </summary>
        /// <param name="sizeInfo">Event data.Contain the old size and the new size of the changed WPF element.</param>
        protected override void ResizeGraphClipOnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            // Forwards the new render size to each graph in the editable list only. Graphs created
            // by RefreshGraphs_ResultOnly live only in the combination and are not told.
            foreach (GraphBase g in this._graphicsList)
            {
                g.OnDrawCanvasSizeChanged(sizeInfo);
            }
        }

        /// <summary>
        /// Set the  brush of Mask Area.
        /// </summary>
        public SolidColorBrush MaskAreaBrush
        {
            get
            {
                return this._maskAreaBrush;
            }
            set
            {
                // Only stores the brush. No change notice is raised and no redraw is requested.
                if (this._maskAreaBrush != value)
                {
                    this._maskAreaBrush = value;
                }
            }
        }

        /// <summary>
        /// Set the brush of Feather Area Border.
        /// </summary>
        public SolidColorBrush FeatherAreaBorderBrush
        {
            get
            {
                return this._featherAreaBorderBrush;
            }
            set
            {
                if (this._featherAreaBorderBrush != value)
                {
                    this._featherAreaBorderBrush = value;
                }
            }
        }

        /// <summary>
        /// This will return the selected graph in the graph list.
        /// </summary>
        /// <returns>Return the graph, that selected status is true.</returns>
        public GraphBase GetSelectGraph()
        {
            // Returns the first selected graph in list order, or null when none is selected.
            foreach (GraphBase g in _graphicsList)
            {
                if (g.IsSelected)
                    return g;
            }
            return null;
        }

        /// <summary>
        /// The indexes of the selected graphs in the graph list, for a tool memento to select
        /// them again.
        /// </summary>
        public List<int> GetSelectedGraph()
        {
            // Collects every selected index in ascending order. The result is an empty list when
            // nothing is selected.
            List<int> selected = new List<int>();
            for (int i = 0; i < _graphicsList.Count; i++)
            {
                if (((GraphBase)_graphicsList[i]).IsSelected)
                    selected.Add(i);
            }
            return selected;
        }

        /// <summary>
        /// Puts the graph in place of the one at the index.
        /// </summary>
        public void ReplaceGraph(GraphBase graph, int index)
        {
            // Deleting before inserting at the same index puts the new graph in the old one's
            // place, so the graphs after it keep their indexes once both steps finish.
            DeleteGraph(index);
            InsertGraph(graph, index);
        }

        /// <summary>
        /// Return the selected graph in the Graph list
        /// </summary>
        /// <returns>Return -1,Hint no selected graph</returns>
        public int GetSelectGraphIndex()
        {
            // Uses an 'as' cast, so items that are not GraphBase are skipped. Returns the first
            // selected index.
            for (int i = 0; i < this._graphicsList.Count; i++)
            {
                GraphBase graph = _graphicsList[i] as GraphBase;
                if (graph != null && graph.IsSelected)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Get the current edit graph
        /// </summary>
        /// <param name="graphIndex">Index of the current edit graph in the Graph list</param>
        /// <returns> Current edit graph</returns>
        public GraphBase GetCurEditGraph(ref int graphIndex)
        {
            // graphIndex counts the graphs passed over, so on a hit it holds that graph's index.
            // For example, a third graph in replace mode gives 2. With no hit it is set to -1 and
            // null is returned.
            graphIndex = 0;

            foreach (MaskGraphBase g in _graphicsList)
            {
                if (g.IsInReplaceMode)
                    return g;
                graphIndex++;
            }

            graphIndex = -1;
            return null;
        }

        /// <summary>
        /// Same search as GetCurEditGraph, but a graph in modify mode also counts as the current
        /// edit graph.
        /// </summary>
        public GraphBase GetCurEditGraphEx(ref int graphIndex)
        {
            graphIndex = 0;

            foreach (MaskGraphBase g in _graphicsList)
            {
                if (g.IsInReplaceMode || g.IsInModifyMode)
                    return g;
                graphIndex++;
            }

            graphIndex = -1;
            return null;
        }



        /// <summary>
        /// Clear the current edit state;
        /// </summary>
        /// <returns>Whether clear edit state successfully,true means successfully</returns>
        public bool ClearEditState()
        {
            // Looks only at the first selected graph. When it is in replace or modify mode, both
            // flags are cleared and AsynToProperty is called on it. Returns false when nothing is
            // selected, the selection is not a MaskGraphBase, or neither mode is set.
            MaskGraphBase graph = GetSelectGraph() as MaskGraphBase;
            if (graph != null)
            {
                if (graph.IsInReplaceMode || graph.IsInModifyMode)
                {
                    graph.IsInReplaceMode = false;
                    graph.IsInModifyMode = false;
                    graph.AsynToProperty();
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Refresh the graph list using Operator Properties under 3D Track mode.
        /// </summary>
        /// <param name="iop">The list of Operator Properties</param>
        public void RefreshBy3DProperty(IOperatorProperty iop)
        {
            // A null property empties the editable list and mirrors that empty list into the
            // combination, which also requests a redraw.
            if (iop == null)
            {
                this._graphicsList.Clear();
                SyncGraphCombination();
                return;
            }

            // Always uses a quadrilateral at index 0, whatever the property's ID. The loop below
            // then trims the list so at most that one graph remains.
            Type targetGraphType = typeof(MaskGraphQuadrilateral);
            RefreshGraph(iop, 0, targetGraphType);
            while (this._graphicsList.Count > 1)
            {
                this._graphicsList.RemoveAt(1);
            }

            SyncGraphCombination();
        }

        /// <summary>
        /// This will refresh the graph list using Operator Properties under Result only mode, only fill Objects using
        /// texture as brush and for preview, don't need to display border.
        /// </summary>
        /// <param name="list">The list of Operator Properties.</param>
        public void RefreshGraphs_ResultOnly(IOperatorProperty[] list, IOperatorProperty tdProp, bool apply3d, bool isEditImportObject)
        {
            // The combination keeps graphs per display mode. Fill colour off, plus the given 3D
            // and import flags, make up this mode. A change of mode clears the combination so
            // graphs built for the other mode are not reused.
            if (_graphCombination.IsFillColor || _graphCombination.Apply3DProperty != apply3d || _graphCombination.IsEditImportObject != isEditImportObject)
            {
                _graphCombination.IsFillColor = false;
                _graphCombination.Apply3DProperty = apply3d;
                _graphCombination.IsEditImportObject = isEditImportObject;
                _graphCombination.GraphList.Clear();
            }

            // The 3D property is handed to the combination on every call, whether or not the mode
            // changed.
            _graphCombination.TdProp = tdProp;

            // In this mode only the combination holds graphs. The editable list is emptied, so
            // selection, hit tests and the per-graph loops over the editable list find nothing.
            _graphicsList.Clear();
            // A null or empty list leaves nothing to draw; both collections end up empty and a
            // redraw is requested.
            if ((null == list) || (0 == list.Length))
            {
                _graphCombination.GraphList.Clear();
                OnRefreshDrawing();

                return;
            }

            // i is declared outside the loop so that afterwards it equals list.Length, the bound
            // the trim below uses.
            int i = 0;
            for (i = 0; i < list.Length; i++)
            {
                IOperatorProperty iop = list[i];

                // The canvas duration is written into each caller's property object before the
                // graph is built from it.
                iop.Duration = _effectDuration;

                // IDs with no matching graph type are skipped and create no graph.
                Type targetGraphType = GetGraphTypeByID(iop.ID);

                if (targetGraphType != null)
                {
                    RefreshGraph_GraphCombination(iop, i, targetGraphType);
                }
            }

            // Drops entries left over from a longer earlier list. Example: with 5 graphs before
            // and 3 properties now, the entries at indexes 4 and 3 are removed.
            while (_graphCombination.GraphList.Count > i)
            {
                _graphCombination.GraphList.RemoveAt(i);
            }

            OnRefreshDrawing();
        }

        /// <summary>
        /// Makes slot nIndex of the combination hold a graph of the target type. Entries of another
        /// type at that slot are removed until a match moves in or the list ends. A match is
        /// updated in place with SetEffect; otherwise a new graph is appended. Example: for
        /// [Rectangle, Circle] and a Circle wanted at 0, the Rectangle is removed and the Circle,
        /// now at 0, is updated.
        /// </summary>
        private void RefreshGraph_GraphCombination(IOperatorProperty iop, int nIndex, Type targetGraphType)
        {
            while (_graphCombination.GraphList.Count > nIndex && _graphCombination.GraphList[nIndex].GetType() != targetGraphType)
            {
                _graphCombination.GraphList.RemoveAt(nIndex);
            }

            if (_graphCombination.GraphList.Count <= nIndex)
            {
                MaskGraphBase graph = CreateGraph(iop, targetGraphType);
                if (graph != null)
                {
                    _graphCombination.GraphList.Add(graph);
                }
            }
            else
            {
                // SyncGraphCombination can store null for items that are not MaskGraphBase, so a
                // null entry is skipped here rather than updated.
                var maskGraph = _graphCombination.GraphList[nIndex];
                if (maskGraph != null)
                {
                    maskGraph.SetEffect(iop, _effectPosition, _effectDuration);
                }
            }
        }

        /// <summary>
        /// Empties only the drawn set. The editable list is left as it is and no redraw is
        /// requested.
        /// </summary>
        public void ClearCombinationGraphs()
        {
            _graphCombination.GraphList.Clear();
        }

        /// <summary>
        /// This will refresh the graph list using Operator Properties.
        /// </summary>
        /// <param name="list">The list of Operator Properties.</param>
        public void RefreshGraphs(IOperatorProperty[] list)
        {
            ResDebug.wPrintf(DebugUser.Af.MaskEditor.Message, "RefreshGraphs begin\r\n");

            // This mode uses fill colour on and the 3D and import flags off. Switching into it
            // from the result-only mode clears the combination.
            if (!_graphCombination.IsFillColor || _graphCombination.Apply3DProperty || _graphCombination.IsEditImportObject)
            {
                _graphCombination.IsFillColor = true;
                _graphCombination.Apply3DProperty = false;
                _graphCombination.IsEditImportObject = false;
                _graphCombination.GraphList.Clear();
            }


            // An empty or null list empties both collections and requests a redraw.
            if ((null == list) || (0 == list.Length))
            {
                _graphCombination.GraphList.Clear();
                _graphicsList.Clear();
                OnRefreshDrawing();

                ResDebug.wPrintf(DebugUser.Af.MaskEditor.Message, "RefreshGraphs end list not valid\r\n");
                return;
            }

            int i = 0;
            for (i = 0; i < list.Length; i++)
            {
                IOperatorProperty iop = list[i];

                iop.Duration = _effectDuration;

                Type targetGraphType = GetGraphTypeByID(iop.ID);

                if (targetGraphType != null)
                {
                    // RefreshGraph reports whether anything changed, but that result is not used
                    // here. The combination is rebuilt below in any case.
                    RefreshGraph(iop, i, targetGraphType);
                }
            }

            // Trims editable graphs beyond the new list length, as in the result-only refresh.
            while (this._graphicsList.Count > i)
            {
                this._graphicsList.RemoveAt(i);
            }

            // Rebuilds the combination from the editable list, so both collections then hold the
            // same graph objects, and requests a redraw.
            SyncGraphCombination();

            ResDebug.wPrintf(DebugUser.Af.MaskEditor.Message, "RefreshGraphs end\r\n");
        }

        /// <summary>
        /// Maps each of the twelve mask shape operator IDs to its graph type. Any other ID gives
        /// null. The quadrilateral type is not reached from here; only RefreshBy3DProperty uses it.
        /// </summary>
        private Type GetGraphTypeByID(OperatorId ID)
        {
            if (ID == MaskShapeGuid.MaskShapeOperatorID_Rectangle)
            {
                return typeof(MaskGraphRectangle);
            }
            else if (ID == MaskShapeGuid.MaskShapeOperatorID_Circle)
            {
                return typeof(MaskGraphCircle);
            }
            else if (ID == MaskShapeGuid.MaskShapeOperatorID_Vector)
            {
                return typeof(MaskGraphVector);
            }
            else if (ID == MaskShapeGuid.MaskShapeOperatorID_Gradient)
            {
                return typeof(MaskGraphGradient);
            }
            else if(ID==MaskShapeGuid.MaskShapeOperatorID_Brush)
            {
                return typeof(MaskGraphBrush);
            }
            else if (ID == MaskShapeGuid.MaskShapeOperatorID_Dropper)
            {
                return typeof(MaskGraphDropper);
            }
            else if (ID == MaskShapeGuid.MaskShapeOperatorID_MultiPolygon)
            {
                return typeof(MaskGraphMultiPolygon);
            }
            else if (ID == MaskShapeGuid.MaskShapeOperatorID_Text)
            {
                return typeof(MaskGraphText);
            }
            else if (ID == MaskShapeGuid.MaskShapeOperatorID_Import)
            {
                return typeof(MaskGraphImport);
            }
            else if (ID == MaskShapeGuid.MaskShapeOperatorID_ObjectMask)
            {
                return typeof(MaskGraphObjectMask);
            }
            else if (ID == MaskShapeGuid.MaskShapeOperatorID_Face)
            {
                return typeof(MaskGraphFace);
            }
            else if (ID == MaskShapeGuid.MaskShapeOperatorID_Freehand)
            {
                return typeof(MaskGraphFreehand);
            }

            return null;
        }

        /// <summary>
        /// Same slot reconciliation as RefreshGraph_GraphCombination, but on the editable list, and
        /// it reports change. Change means an entry was removed, a graph was created, or the
        /// existing graph's property, position or duration differs from the incoming ones.
        /// </summary>
        private bool RefreshGraph(IOperatorProperty iop, int nIndex, Type targetGraphType)
        {
            bool hasChange = false;

            while (this._graphicsList.Count > nIndex && this._graphicsList[nIndex].GetType() != targetGraphType)
            {
                this._graphicsList.RemoveAt(nIndex);
                hasChange = true;
            }

            if (this._graphicsList.Count <= nIndex)
            {
                MaskGraphBase graph = CreateGraph(iop, targetGraphType);
                if (graph != null)
                {
                    this._graphicsList.Add(graph);
                    hasChange = true; 
                }
            }
            else
            {
                if (this._graphicsList[nIndex] is MaskGraphBase)
                {
                    MaskGraphBase maskGraph = this._graphicsList[nIndex] as MaskGraphBase;
                    // The comparison runs before SetEffect, so it reflects the state the graph had
                    // on entry. SetEffect is called even when nothing differs.
                    bool diff = maskGraph.IOP != iop || maskGraph.Position != _effectPosition || maskGraph.EffectDuration != _effectDuration;
                    if (!hasChange)
                    {
                        hasChange = diff;
                    }

                    maskGraph.SetEffect(iop, _effectPosition, _effectDuration);
                }
            }

            return hasChange;
        }

        /// <summary>
        /// Builds a graph of the requested type with zero geometry and the canvas's current effect
        /// time. Each type passes its own extra constructor arguments. An unmatched type yields
        /// null, and the callers then add nothing.
        /// </summary>
        private MaskGraphBase CreateGraph(IOperatorProperty iop, Type targetGraphType)
        {
            bool isPolygon = false;

            MaskGraphBase graph = null;

            if (targetGraphType == typeof(MaskGraphRectangle))
            {
                graph = new MaskGraphRectangle(this, 0, 0, 0, 0, iop, _effectPosition, _effectDuration);
            }
            else if (targetGraphType == typeof(MaskGraphCircle))
            {
                graph = new MaskGraphCircle(this, 0, 0, 0, 0, iop, _effectPosition, _effectDuration);
            }
            else if (targetGraphType == typeof(MaskGraphVector))
            {
                graph = new MaskGraphVector(this, 0, 0, iop, _effectPosition, _effectDuration);
            }
            else if (targetGraphType == typeof(MaskGraphGradient))
            {
                graph = new MaskGraphGradient(this, iop, _effectPosition, _effectDuration);
            }
            else if (targetGraphType == typeof(MaskGraphBrush))
            {
                graph = new MaskGraphBrush(this, iop, _effectPosition, _effectDuration);
            }
            else if (targetGraphType == typeof(MaskGraphDropper))
            {
                // The dropper starts with zero values and an empty byte array.
                graph = new MaskGraphDropper(this, iop, _effectPosition, _effectDuration, 0, 0, new byte[] { }, 0);
            }
            else if (targetGraphType == typeof(MaskGraphMultiPolygon))
            {
                // Only the multi-polygon is flagged, and the flag is passed to SetEffect below.
                isPolygon = true;
                graph = new MaskGraphMultiPolygon(this, iop, _effectPosition, _effectDuration, false);
            }
            else if (targetGraphType == typeof(MaskGraphText))
            {
                graph = new MaskGraphText(this, iop, this._effectPosition, this._effectDuration, true);
            }
            else if (targetGraphType == typeof(MaskGraphQuadrilateral))
            {
                graph = new MaskGraphQuadrilateral(this, iop, this._effectPosition, this._effectDuration);
            }
            else if (targetGraphType == typeof(MaskGraphImport))
            {
                graph = new MaskGraphImport(this, iop, this._effectPosition, this._effectDuration, Guid.Empty, 0);
            }
            else if (targetGraphType == typeof(MaskGraphObjectMask))
            {
                graph = new MaskGraphObjectMask(this, 0, 0, 0, 0, iop, _effectPosition, _effectDuration, 0);
            }
            else if (targetGraphType == typeof(MaskGraphFace))
            {
                // Reads the model through PreviewView, so the DataContext must be a
                // MaskPreviewView when a face graph is created.
                graph = new MaskGraphFace(this, iop, PreviewView.MaskModel, _effectPosition, _effectDuration);
            }
            else if (targetGraphType == typeof(MaskGraphFreehand))
            {
                graph = new MaskGraphFreehand(this, 0, 0, iop, this._effectPosition, this._effectDuration);
            }

            if (graph != null)
            {
                // Applies the property and effect time, then requests a redraw of the canvas.
                graph.SetEffect(iop, _effectPosition, _effectDuration, isPolygon);
                OnRefreshDrawing();
            }

            return graph;
        }

        /// <summary>
        /// This will remove the selected graph in Graph list.
        /// </summary>
        public void RemoveGraphics(GraphBase g)
        {
            // A null argument is ignored. The graph leaves only the editable list, and stays in
            // the combination until the next SyncGraphCombination or refresh.
            if (g != null)
            {
                _graphicsList.Remove(g);
            }
        }

        /// <summary>
        /// The mouse position of an event in the canvas's own coordinates (its render transform
        /// taken into account), as the tools read it with Mouse.GetPosition(canvas).
        /// </summary>
        public static Point evaluatePostionByMouseEvent(System.Windows.Input.MouseEventArgs e, IInputElement canvas)
        {
            // Static, so the tools can call it without a canvas instance.
            // MouseEventArgs.GetPosition applies the element's transforms.
            return e.GetPosition(canvas);
        }

        /// <summary>
        /// A canvas point in the coordinates the graphs are drawn in. The graphs are drawn on the
        /// canvas itself, so the point is the same.
        /// </summary>
        public Point EvaluatePositionOnGraph(Point ptOnCanvas)
        {
            // Identity mapping. Callers can use it and stay unchanged if the drawing coordinates
            // ever differ from the canvas's.
            return ptOnCanvas;
        }

        /// <summary>
        /// The method will reset the render transform.
        /// </summary>
        private void ResetRenderTransform()
        {
            // Acts only when the render transform is a TranslateTransform; otherwise nothing
            // changes and the corner lists are not refreshed. Pixel offset is preview size times
            // percentage over 100, with Y negated. The corner lists are rebuilt after the move
            // because they subtract the new offset.
            if (this.RenderTransform is TranslateTransform)
            {
                ((this.RenderTransform as TranslateTransform).X) = PreviewView.PreviewUIElementWidth * _canvasPositionX / 100;
                ((this.RenderTransform as TranslateTransform).Y) = -PreviewView.PreviewUIElementHeight * _canvasPositionY / 100;

                RefreshMaskObjectRect();
            }
        }

        /// <summary>
        /// Set the display of Mask Canvas
        /// </summary>
        public bool Enabled
        {
            get
            {
                return this._enabled;
            }
            set
            {
                // On a change both notices are raised, and Visibility is set directly from
                // CanvasVis so the canvas reacts even without a binding.
                if (this._enabled != value)
                {
                    this._enabled = value;

                    OnPropertyChanged("Enabled");
                    OnPropertyChanged("CanvasVis");

                    this.Visibility = this.CanvasVis;
                }
            }
        }

        /// <summary>
        /// Set the Property of CanvasPositionX.
        /// </summary>
        public double CanvasPositionX
        {
            get
            {
                return this._canvasPositionX;
            }
            set
            {
                // Only a changed value moves the canvas and rebuilds the corner lists.
                if (this._canvasPositionX != value)
                {
                    this._canvasPositionX = value;
                    ResetRenderTransform();
                }
            }
        }

        /// <summary>
        /// Set the Property of CanvasPositionY.
        /// </summary>
        public double CanvasPositionY
        {
            get
            {
                return this._canvasPositionY;
            }
            set
            {
                // Same as the X setter: only a changed value recomputes the offset.
                if (this._canvasPositionY != value)
                {
                    this._canvasPositionY = value;
                    ResetRenderTransform();
                }
            }
        }

        /// <summary>
        /// Refresh the coordinates of the current display point.
        /// </summary>
        public void RefreshMaskObjectRect()
        {
            // All three lists are cleared first. When the mask object has no content, only the
            // preview list is refilled and the other two stay empty. The method needs PreviewView
            // to be set and the render transform to be a TranslateTransform, because both are
            // dereferenced without a check.
            this._maskObjectPointList.Clear();
            this._maskPreviewPointList.Clear();
            this._maskCanvasPointList.Clear();
            // Update the preview rect for  this.PreviewView.MaskModel.MaskObjectParameter;
            double[,] maskObjectPara = PreviewView.MaskModel.MaskObjectParameter;
            Size previewSize = new Size(PreviewView.PreviewUIElementWidth, PreviewView.PreviewUIElementHeight);
            // Rows 0 and 1 of column 2 are used as plain fractions of the preview size. Example: a
            // width of 800 and a value of 0.5 give 400.
            var objScaleX = previewSize.Width * maskObjectPara[0, 2];
            var objScaleY = previewSize.Height * maskObjectPara[1, 2];
            //  compute the canvas point ,to support for preview zoom in and out
            Point viewCenterPoint = new Point(this.ActualWidth / 2, this.ActualHeight / 2);
            // Subtracting the translate offset keeps the computed center on the preview's center
            // in the canvas's own coordinates. Example: ActualWidth 1000 and X offset 80 give a
            // center X of 420.
            viewCenterPoint.X -= (this.RenderTransform as TranslateTransform).X;
            viewCenterPoint.Y -= (this.RenderTransform as TranslateTransform).Y;

            // Corners are added top-left, top-right, bottom-right, bottom-left around the view
            // center.
            Point listPoint = new Point(viewCenterPoint.X - objScaleX / 2, viewCenterPoint.Y - objScaleY / 2);
            this._maskPreviewPointList.Add(listPoint);
            listPoint = new Point(viewCenterPoint.X + objScaleX / 2, viewCenterPoint.Y - objScaleY / 2);
            this._maskPreviewPointList.Add(listPoint);
            listPoint = new Point(viewCenterPoint.X + objScaleX / 2, viewCenterPoint.Y + objScaleY / 2);
            this._maskPreviewPointList.Add(listPoint);
            listPoint = new Point(viewCenterPoint.X - objScaleX / 2, viewCenterPoint.Y + objScaleY / 2);
            this._maskPreviewPointList.Add(listPoint);

            // Without content there is no mask object rectangle, so the object and full-preview
            // lists are left empty.
            if (!PreviewView.MaskModel.IsMaskObjectSetContent)
            {
                return;
            }

            // Rows 2 and 3 are percentages of the preview size: 50 with a width of 800 gives 400.
            var maskObjScaleX = previewSize.Width * maskObjectPara[2, 2] / 100;
            var maskObjScaleY = previewSize.Height * maskObjectPara[3, 2] / 100;

            var maskObjOffsetX = previewSize.Width * maskObjectPara[4, 2] / 100;
            // The Y offset is negated so a positive value moves the object up on screen.
            var maskObjOffsetY = -previewSize.Height * maskObjectPara[5, 2] / 100;
            // Row 6 is in degrees, converted to radians and negated: 90 gives -π/2.
            var maskObjOffsetZRotate = -(maskObjectPara[6, 2] / 180) * Math.PI;
            // compute the mask object point ,to support for preview zoom in and out
            Point maskObjCenterPoint = new Point(this.ActualWidth / 2, this.ActualHeight / 2);
            // The object center is the canvas center plus the object offset, less the canvas
            // translate, matching how the view center was found.
            maskObjCenterPoint.X += maskObjOffsetX - (this.RenderTransform as TranslateTransform).X;
            maskObjCenterPoint.Y += maskObjOffsetY - (this.RenderTransform as TranslateTransform).Y;

            Point point = new Point(maskObjCenterPoint.X - (maskObjScaleX / 2), maskObjCenterPoint.Y - (maskObjScaleY / 2));
            // Each unrotated corner is turned about the object center by the row 6 angle.
            point = GraphicsHelper.RotatePoint(point, maskObjOffsetZRotate, maskObjCenterPoint);
            this._maskObjectPointList.Add(point);
            point = new Point(maskObjCenterPoint.X - (maskObjScaleX / 2) + maskObjScaleX, maskObjCenterPoint.Y - (maskObjScaleY / 2));
            point = GraphicsHelper.RotatePoint(point, maskObjOffsetZRotate, maskObjCenterPoint);
            this._maskObjectPointList.Add(point);
            point = new Point(maskObjCenterPoint.X - (maskObjScaleX / 2) + maskObjScaleX, maskObjCenterPoint.Y - (maskObjScaleY / 2) + maskObjScaleY);
            point = GraphicsHelper.RotatePoint(point, maskObjOffsetZRotate, maskObjCenterPoint);
            this._maskObjectPointList.Add(point);
            point = new Point(maskObjCenterPoint.X - (maskObjScaleX / 2), maskObjCenterPoint.Y - (maskObjScaleY / 2) + maskObjScaleY);
            point = GraphicsHelper.RotatePoint(point, maskObjOffsetZRotate, maskObjCenterPoint);
            this._maskObjectPointList.Add(point);

            // The full-preview corners use the preview size itself, centered on the same view
            // center.
            listPoint = new Point(viewCenterPoint.X - previewSize.Width / 2, viewCenterPoint.Y - previewSize.Height / 2);
            this._maskCanvasPointList.Add(listPoint);
            listPoint = new Point(viewCenterPoint.X + previewSize.Width / 2, viewCenterPoint.Y - previewSize.Height / 2);
            this._maskCanvasPointList.Add(listPoint);
            listPoint = new Point(viewCenterPoint.X + previewSize.Width / 2, viewCenterPoint.Y + previewSize.Height / 2);
            this._maskCanvasPointList.Add(listPoint);
            listPoint = new Point(viewCenterPoint.X - previewSize.Width / 2, viewCenterPoint.Y + previewSize.Height / 2);
            this._maskCanvasPointList.Add(listPoint);

            if (null != _graphCombination)
            {
                // Passes the raw row 3 and row 2 percentages, in that order.
                _graphCombination.SetOriginShapeSize(maskObjectPara[3, 2], maskObjectPara[2, 2]);
            }
        }

        public bool MouseInMaskObjectRect(Point point)
        {
            // The point must lie in both the rotated object and the preview area. A part of the
            // object lying outside the preview does not count.
            return GraphicsHelper.Containsfunc(_maskObjectPointList, point) && GraphicsHelper.Containsfunc(_maskCanvasPointList, point);
        }

        /// <summary>
        /// This will check whether the point is in PreviewArea
        /// </summary>
        /// <param name="point">The point need to check</param>
        /// <returns>Return ture, if the point is in Preview area, otherwise will return false</returns>
        public bool MouseInMaskPreviewRect(Point point)
        {
            return GraphicsHelper.Containsfunc(_maskPreviewPointList, point);
        }

        /// <summary>
        /// This will get the coordinates of the points.
        /// </summary>
        /// <param name="pointList">The point list that will need to get the coordinates of the points.</param>
        /// <returns>Return the X and Y coordinates of the points, relative to the preview area.</returns>
        public List<float> GetRectBoundaryPts(List<Point> pointList)
        {
            // Maps each point into the preview's unit space. The center comes from preview corners
            // 0 and 2, and the scale comes from the full preview size. Example: width 800, a point
            // 200 left of center gives -0.25 + 0.5 = 0.25. The output is flat: x0, y0, x1, y1 and
            // so on.
            Size previewSize = new Size(PreviewView.PreviewUIElementWidth, PreviewView.PreviewUIElementHeight);
            Point pointC = new Point((this._maskPreviewPointList[0].X + this._maskPreviewPointList[2].X) / 2, (this._maskPreviewPointList[0].Y + this._maskPreviewPointList[2].Y) / 2);
            List<float> pointsList = new List<float>();

            foreach (Point point in pointList)
            {
                pointsList.Add((float)((point.X - pointC.X) / previewSize.Width) + 0.5f);
                pointsList.Add((float)((point.Y - pointC.Y) / previewSize.Height) + 0.5f);
            }
            return pointsList;
        }

        public List<float> GetObjectRect()
        {
            // Object corners in preview unit space. The result is empty when the mask object has
            // no content.
            return GetRectBoundaryPts(_maskObjectPointList);
        }


        public List<float> GetCanvasRect()
        {
            // Preview rectangle corners in the same unit space.
            return GetRectBoundaryPts(_maskPreviewPointList);
        }

        public MaskPreviewView PreviewView
        {
            get
            {
                // Null whenever the DataContext is not a MaskPreviewView.
                return this.DataContext as MaskPreviewView;
            }
        }

        public void PreviewSizeChanged()
        {
            // Recomputes the offset first so graphs update against the new layout. Then every
            // editable graph is updated and one redraw is requested.
            ResetRenderTransform();

            foreach (MaskGraphBase graph in this._graphicsList)
            {
                graph.UpdateGraph();
            }
            OnRefreshDrawing();

            return;
        }

        public Visibility CanvasVis
        {
            get
            {
                // The canvas is shown only while the position lies from zero to the duration, both
                // ends included. Example: duration 1.0 with position 1.0 is visible, with 1.2 it
                // is collapsed.
                if (this._effectPosition < MTime.Zero || this._effectPosition > this._effectDuration)
                {
                    return Visibility.Collapsed;
                }

                if (!this.Enabled)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        public void SetEffectTime(MTime d, MTime p)
        {
            // The new values are stored before CanvasVis is read so visibility reflects them.
            this._effectDuration = d;
            this._effectPosition = p;

            bool change = false;

            OnPropertyChanged("CanvasVis");
            this.Visibility = this.CanvasVis;

            foreach (GraphBase g in this._graphicsList)
            {
                if (g is MaskGraphBase)
                {
                    var maskGraph = g as MaskGraphBase;

                    // Editable graphs whose time differs are marked to reset their work image.
                    // Every graph is then given the new time with its own property.
                    if (p != maskGraph.Position || d != maskGraph.EffectDuration)
                    {
                        change = true;
                        maskGraph.IsNeedResetWorkImg = true;
                    }

                    maskGraph.SetEffect(maskGraph.IOP, p, d, false);
                }
            }

            // Graphs in the combination get the same time. The work image flag is not set in this
            // loop.
            foreach (GraphBase g in this._graphCombination.GraphList)
            {
                if (g is MaskGraphBase)
                {
                    var maskGraph = g as MaskGraphBase;

                    if (p != maskGraph.Position || d != maskGraph.EffectDuration)
                    {
                        change = true;
                    }

                    maskGraph.SetEffect(maskGraph.IOP, p, d, false);
                }
            }

            // A redraw is requested only when at least one graph's time differed.
            if (change)
            {
                OnRefreshDrawing();
            }
        }

        public void SyncGraphCombination()
        {
            _graphCombination.GraphList.Clear();
            for (int i = 0; i < _graphicsList.Count; i++)
            {
                // The 'as' cast stores null for any item that is not a MaskGraphBase.
                _graphCombination.GraphList.Add(_graphicsList[i] as MaskGraphBase);
            }
            OnRefreshDrawing();
        }

        public void RefreshDrawingAll()
        {
            // Asks each editable graph to refresh its own drawing. The canvas itself is not
            // invalidated here.
            if (this._graphicsList == null)
            {
                return;
            }

            foreach (GraphBase g in this._graphicsList)
            {
                g.RefreshDrawing();
            }
        }

        public void OnRefreshDrawing()
        {
            // InvalidateVisual schedules a new OnRender pass, which draws the combination.
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);

            if (_graphCombination != null)
            {
                _graphCombination.Draw(dc);
            }
        }

        /// <summary>
        /// This will make a hit test if the point hit this graph.
        /// </summary>
        /// <param name="point">The position of mouse.</param>
        public BraverenDrawHitResultStruct MakeCurShapeHitTest(Point point)
        {
            // Only hit by external Mask Canvas to cur GraphicsCollection
            if (CurShapeIndex >= 0 && CurShapeIndex < _graphicsList.Count && _graphicsList[CurShapeIndex] is GraphBase)
            {
                // Only the graph at CurShapeIndex is tested; all the others are ignored. On a hit
                // the struct is given that graph's index in the list.
                GraphBase graph = _graphicsList[CurShapeIndex] as GraphBase;
                BraverenDrawHitResultStruct aHitResultStruct = graph.MakeHitTest(point);
                if (aHitResultStruct.Result != HitResult.None)
                {
                    //Set GraphicsCollection index to aHitResultStruct
                    aHitResultStruct.GraphIndex = _graphicsList.IndexOf(graph);
                    return aHitResultStruct;
                }
            }

            // A miss, or an invalid CurShapeIndex, returns a fresh struct marked None.
            BraverenDrawHitResultStruct aHitResultStruct1 = new BraverenDrawHitResultStruct();
            aHitResultStruct1.Result = HitResult.None;
            return aHitResultStruct1;
        }

        public IOperatorProperty AsyncSubPropName(IOperatorProperty iop, bool isMultiPolygon = false)
        {
            // Generate the default name string
            var nameValue = iop.GetParameter(EffectGuidParameterIDs.MaskParameterID_NameID).InterpolatedValue(new MTime(0));
            string strName = (nameValue as TypedParameterValue<string>).Value;
            int nCount = this.GraphCount;
            if (!isMultiPolygon)
            {
                nCount++;
            }
            strName += " " + nCount.ToString();
            // Set Operator property Name
            IOperatorPropertyHelper opHelper = PublicInterface.Get<IOperatorPropertyHelper>();
            OperatorInterpolationAction oia = new OperatorInterpolationAction();
            List<OperatorInterpolationAction> oiaList = new List<OperatorInterpolationAction>();
            ParameterPoint v = new ParameterPoint(new TypedParameterValue<string>(ParameterType.StrokeWord, strName), new MTime(0));
            oia.type = OperatorInterpolationActionType.SetValue;
            oia.ParameterID = EffectGuidParameterIDs.MaskParameterID_NameID;
            oia.key = new Keyframe(v, null, InterpolationTypes.Linear, TimeInterpolation.linear);
            oiaList.Add(oia);
            // ModifyOperator returns a property, and that property is what this method returns, so
            // callers must use the return value.
            iop = opHelper.ModifyOperator(iop, oiaList.ToArray(), MTime.Zero);

            return iop;
        }

        public IOperatorProperty SetIsMotionTrackEnable(IOperatorProperty iop, bool isMotionTrackEnable = true)
        {
            // Set Operator property Name
            IOperatorPropertyHelper opHelper = PublicInterface.Get<IOperatorPropertyHelper>();
            OperatorInterpolationAction oia = new OperatorInterpolationAction();
            List<OperatorInterpolationAction> oiaList = new List<OperatorInterpolationAction>();
            // The flag is written as an int, 1 or 0, keyed at time zero.
            ParameterPoint v = new ParameterPoint(new TypedParameterValue<int>(ParameterType.Int, isMotionTrackEnable ? 1 : 0), new MTime(0));
            oia.type = OperatorInterpolationActionType.SetValue;
            oia.ParameterID = EffectGuidParameterIDs.MaskParameterID_IsMotionTrackEnableID;
            oia.key = new Keyframe(v, null, InterpolationTypes.Linear, TimeInterpolation.linear);
            oiaList.Add(oia);
            iop = opHelper.ModifyOperator(iop, oiaList.ToArray(), MTime.Zero);

            return iop;
        }

        public IOperatorProperty SetIsSegmentationTrackEnable(IOperatorProperty iop, bool isMotionTrackEnable = true)
        {
            // Set Operator property Name
            IOperatorPropertyHelper opHelper = PublicInterface.Get<IOperatorPropertyHelper>();
            OperatorInterpolationAction oia = new OperatorInterpolationAction();
            List<OperatorInterpolationAction> oiaList = new List<OperatorInterpolationAction>();
            // Builds both actions from the same flag as 1 or 0 and applies the list in one
            // ModifyOperator call at time zero.
            ParameterPoint v = new ParameterPoint(new TypedParameterValue<int>(ParameterType.Int, isMotionTrackEnable ? 1 : 0), new MTime(0));
            oia.type = OperatorInterpolationActionType.SetValue;
            oia.ParameterID = EffectGuidParameterIDs.MaskParameterID_IsMotionTrackEnableID;
            oia.key = new Keyframe(v, null, InterpolationTypes.Linear, TimeInterpolation.linear);
            oiaList.Add(oia);

            v = new ParameterPoint(new TypedParameterValue<int>(ParameterType.Int, isMotionTrackEnable ? 1 : 0), new MTime(0));
            oia.type = OperatorInterpolationActionType.SetValue;
            oia.ParameterID = EffectGuidParameterIDs.MaskParameterID_IsSegmentationTrackEnableID;
            oia.key = new Keyframe(v, null, InterpolationTypes.Linear, TimeInterpolation.linear);
            oiaList.Add(oia);
            iop = opHelper.ModifyOperator(iop, oiaList.ToArray(), MTime.Zero);

            return iop;
        }

        public void SetUpdateCurGroupPositionIsExpended()
        {
            var previewView = this.DataContext as MaskPreviewView;
            // Sets the flag only when both the view and its model exist; this method never clears
            // it.
            if (previewView != null && previewView.MaskModel != null)
            {
                previewView.MaskModel.UpdateCurGroupPositionIsExpended = true;
            }
        }

        public void SetFaceIgnoreDraw(bool ignore)
        {
            // Applies the flag to every face graph in the editable list; other graph types are
            // skipped.
            foreach (Visual g in this._graphicsList)
            {
                MaskGraphFace face = g as MaskGraphFace;
                if (face != null)
                {
                    face.IgnoreDraw = ignore;
                }
            }
        }

        public void SetFaceIgnoreDrawByIndex(bool ignore, int index)
        {
            // An index out of range, or a graph that is not a face, is ignored.
            if (index >= 0 && index < this._graphicsList.Count)
            {
                MaskGraphFace face = this._graphicsList[index] as MaskGraphFace;
                if (face != null)
                {
                    face.IgnoreDraw = ignore;
                }
            }
        }
        #region Get Mask Display Property
        /// <summary>
        /// Get the mask property of current target.
        /// </summary>
        public MaskShapeProperty CurrentGraphProeprty
        {
            get
            {
                // Property of the first selected graph, or null when nothing is selected.
                GraphBase graph = GetSelectGraph();
                return GetMaskGraphProperty(graph);
            }
        }

        public MaskShapeProperty GetMaskGraphProperty(GraphBase g)
        {
            MaskShapeProperty mssProperty = null;

            // Only multi-polygon, brush, text and object-mask graphs produce a value; every other
            // type, and null, gives null. Each type supplies its own values starting from zero
            // offset, unit scale and no rotation, and the Y offset is negated on the way out.
            if (g == null)
            {
                return null;
            }

            if (g is MaskGraphMultiPolygon)
            {
                var multiPolygon = (MaskGraphMultiPolygon)g;
                double offsetX = 0;
                double offsetY = 0;
                double scaleX = 1;
                double scaleY = 1;
                double rotate = 0;
                multiPolygon.GetGraphProperty(ref offsetX, ref offsetY, ref scaleX, ref scaleY, ref rotate);
                mssProperty = new MaskShapeProperty(offsetX, -offsetY, scaleX, scaleY, rotate);
            }
            else if (g is MaskGraphBrush)
            {
                var brush = (MaskGraphBrush)g;
                double offsetX = 0;
                double offsetY = 0;
                double scaleX = 1;
                double scaleY = 1;
                double rotate = 0;
                brush.GetGraphProperty(ref offsetX, ref offsetY, ref scaleX, ref scaleY, ref rotate);
                mssProperty = new MaskShapeProperty(offsetX, -offsetY, scaleX, scaleY, rotate);
            }
            else if (g is MaskGraphText)
            {
                var multiPolygon = (MaskGraphText)g;
                double offsetX = 0;
                double offsetY = 0;
                double scaleX = 1;
                double scaleY = 1;
                double rotate = 0;
                multiPolygon.GetGraphProperty(out offsetX, out offsetY, out scaleX, out scaleY, out rotate);
                mssProperty = new MaskShapeProperty(offsetX, -offsetY, scaleX, scaleY, rotate);
            }
            else if (g is MaskGraphObjectMask)
            {
                var graph = (MaskGraphObjectMask)g;
                double offsetX = 0;
                double offsetY = 0;
                double scaleX = 1;
                double scaleY = 1;
                double rotate = 0;
                graph.GetGraphProperty(ref offsetX, ref offsetY, ref scaleX, ref scaleY, ref rotate);
                mssProperty = new MaskShapeProperty(offsetX, -offsetY, scaleX, scaleY, rotate);
            }

            return mssProperty;
        }
        /// <summary>
        /// Get Offset, Scale and Rotate Z.
        /// </summary>
        public MaskShapeProperty GetMaskGraphProperty_Group()
        {
            // Turns the canvas percentages into fractions with unit scale and no rotation: 25
            // gives 0.25. Unlike the graph properties, Y is not negated here.
            return new MaskShapeProperty(CanvasPositionX / 100, CanvasPositionY / 100, 1, 1, 0);
        }

        public MTime EffectDuraiont
        {
            get
            {
                // The duration last set by SetEffectTime, or 1.0 before any call.
                return _effectDuration;
            }
        }

        public MTime EffectPosition
        {
            get
            {
                // The position last set by SetEffectTime, or 0.0 before any call.
                return _effectPosition;
            }
        }
        #endregion
    }
}
