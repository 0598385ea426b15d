/*
 * Runs the mask drawing toolbar of a mask editor, keeping the chosen drawing tool, the shape
 * graphs on a MaskDrawingCanvas and the shape list stored in the effect in step. Toolbar clicks
 * and keyboard or mouse input choose an entry of the _tools list by its MaskShapeToolType number.
 * The canvas edits graphs, and most edit paths end in AsynGraphToEffect, which gathers each
 * graph's operator property and writes the whole list to the effect through an interpolation
 * command. Going the other way, model events and property changes rebuild graphs from the stored
 * list in OnRefreshShapes and recompute which buttons are enabled. The shared state is the
 * MaskEditorModel taken from DataContext, the canvas's selected graph, and flags such as
 * ModifyDone and _isNeedDoAutoAdvance that one step sets and a later refresh consumes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Media;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;
using Braveren.RenroTia.ElromexTools;
using System.ComponentModel;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Windows.Markup;
    using System.Windows.Media.Media3D;
    using System.Windows.Threading;

    public partial class MaskDrawTools : DrawingToolsBase, INotifyPropertyChanged
    {

        /// <summary>
        /// Set by RefreshGraphState to whether the selected graph is being switched into replace
        /// mode on this pass. OnRefreshShapes reads it so that a brush or freehand refresh does not
        /// switch off the model's auto-advance mode while a replace is just starting.
        /// </summary>
        private bool _isSelectReplace;
        /// <summary>
        /// Set to true when DropDrawEnd or MultiPolygonDrawEnd finishes a graph. The next
        /// OnRefreshShapes then treats a dropper or multipolygon as having nothing left to commit,
        /// disables the discard and done buttons, and clears the flag again, so it works as a
        /// one-shot signal.
        /// </summary>
        private bool ModifyDone;
        /// <summary>
        /// Set by DropDrawEnd or MultiPolygonDrawEnd when the graph they finish was in modify or
        /// replace mode with auto-advance on. OnRefreshShapes checks it at its end and calls
        /// DoAutoAdvance, which moves the scrubber forward one frame and clears the flag.
        /// </summary>
        private bool _isNeedDoAutoAdvance;
        /// <summary>
        /// Raises PropertyChanged for the computed tooltip properties (VectorShapeButtonTooltips,
        /// RasterShapeButtonTooltips) after a group button's icon and tool change. When no listener
        /// is attached, nothing is raised.
        /// </summary>
        private void OnPropertyChanged(string PropertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
            }

        }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Starts as true. OnUndoRedoRefreshShapes overwrites it with the modify mode of the
        /// multipolygon graphs before an undo or redo rebuild, and MultiPolygonDrawEnd sets it back
        /// to true. When IsModifyProperty changes, GetOriMask runs only if the model's modify flag
        /// equals this value.
        /// </summary>
        private bool UndoredoModifyMode = true;
        /// <summary>
        /// True from a canvas mouse-down until the next mouse-up. Without it, OnTargetMouseUp does
        /// nothing, and OnTargetMouseMove ignores moves made with the left button held down.
        /// </summary>
        private bool _mouseDownOnCanvas = false;

        /// <summary>
        /// Time in milliseconds that a vector or raster group button must be held before its shape
        /// menu opens instead of a plain click.
        /// </summary>
        private const int _longPressTime = 500;
        /// <summary>
        /// Created on the first press of the vector group button and then reused. Its Tick opens
        /// VectorShapeMenu, and the button's Click stops it.
        /// </summary>
        private DispatcherTimer _vectorShapeButtonLongPressTimer;
        private bool _isLongPressVectorShapeButton;
        /// <summary>
        /// Raster counterpart of the vector long-press timer. Its Tick opens RasterShapeMenu, and
        /// MaskShape_RasterShape_Click stops it.
        /// </summary>
        private DispatcherTimer _rasterShpeButtonLongPressTimer;
        private bool _isLongPressRasterShapeButton;

        /// <summary>
        /// InitTools fills _tools here, before any event can call InitToolSelector. _tools is
        /// indexed by the numeric tool type, so it must be filled before anything looks a tool up.
        /// </summary>
        public MaskDrawTools()
            : base()
        {
            InitializeComponent();
            InitTools();
            IsVisibleChanged += OnIsVisibleChanged;
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Runs when the control loads. It attaches the model events, restores visibility, sets the
        /// default tool for the mask type, and then applies any saved memento. The memento runs
        /// last, so its tool type overrides the default. Each model event is removed before it is
        /// added, so a second Loaded does not leave the same handler subscribed twice.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // IsLoaded is true at this point, so AttachOrDeattachEvent takes its attach branch and
            // also pulls the current effect time into the canvas.
            AttachOrDeattachEvent();
            MaskEditorModel Model = this.DataContext as MaskEditorModel;
            if (Model != null)
            {
                // OnDrawEnd returns at once while CanDrawEnd is false, so this turns commit-on-end
                // back on for this view.
                Model.CanDrawEnd = true;

                Model.ShowMask -= OnShowMask;
                Model.ShowMask += OnShowMask;

                Model.DrawEnd -= OnDrawEnd;
                Model.DrawEnd += OnDrawEnd;

                Model.DiscardEnd -= OnDiscardEnd;
                Model.DiscardEnd += OnDiscardEnd;

                Model.CancelEnd -= OnCancelEnd;
                Model.CancelEnd += OnCancelEnd;

                Model.InitTool -= OnInitTool;
                Model.InitTool += OnInitTool;

                Model.AsynRemoveHandle -= AsynGraphToEffect;
                Model.AsynRemoveHandle += AsynGraphToEffect;

                Model.ChangedFacePathGuidEvent -= OnChangedFacePathGuid;
                Model.ChangedFacePathGuidEvent += OnChangedFacePathGuid;

                Model.DoRasterisation -= OnRaterisation;
                Model.DoRasterisation += OnRaterisation;

                ISettings setting = PublicInterface.Get<ISettings>();
                if (null != setting)
                {
                    // When the setting is missing, false is used, which leaves the face effect
                    // visible. It is hidden only when the stored value is true.
                    bool isShowFaceTrackDlg = setting.ReadSettingBool("FaceTrackEnable", "MessageBoxAlert", false);
                    Model.IsFaceEffectVis = !isShowFaceTrackDlg;
                }
            }

            // Applying the current mask visibility also commits any drawing in progress when the
            // mask is hidden or the Shape tab is not active (see OnShowMask).
            OnShowMask(Model.IsShowMask);
            // The handlers sit on the main window's tunnelling key events, so Escape, Ctrl and
            // Shift pressed anywhere in that window reach the active tool.
            Application.Current.MainWindow.PreviewKeyDown += OnPreviewKeyDown;
            Application.Current.MainWindow.PreviewKeyUp += OnPreviewKeyUp;

            InitToolSelectorFromMaskType();
            LoadGraphSelectionAndToolFromMemento();
        }

        /// <summary>
        /// Runs when the control unloads. IsLoaded is false by now, so AttachOrDeattachEvent
        /// detaches the refresh and property handlers. OnDrawEnd then commits pending drawing while
        /// the model is still reachable, and only after that are the remaining model and window
        /// handlers removed.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            AttachOrDeattachEvent();
            this.InitToolSelectorFromMaskType();

            this.OnDrawEnd();

            MaskEditorModel Model = this.DataContext as MaskEditorModel;
            if (Model != null)
            {
                Model.ShowMask -= OnShowMask;
                Model.DrawEnd -= OnDrawEnd;
                Model.AsynRemoveHandle -= AsynGraphToEffect;
                Model.ChangedFacePathGuidEvent -= OnChangedFacePathGuid;
            }
            if (Application.Current.MainWindow != null)
            {
                Application.Current.MainWindow.PreviewKeyDown -= OnPreviewKeyDown;
                Application.Current.MainWindow.PreviewKeyUp -= OnPreviewKeyUp;
            }
        }

        /// <summary>
        /// Restores the graph selection and the tool saved in the model's memento, for example when
        /// the editor is reopened. The memento is set to null afterwards, so it is applied only
        /// once.
        /// </summary>
        private void LoadGraphSelectionAndToolFromMemento()
        {
            MaskEditorModel Model = this.DataContext as MaskEditorModel;
            if (Model != null && Model.Memento != null)
            {
                ToolMemento memento = Model.Memento;
                foreach (int i in memento.getSelectedGraph())
                {
                    this.DrawingCanvas.SelectGraph(i);
                }
                InitToolSelector(memento.getType());
                Model.Memento = null;
            }
        }

        /// <summary>
        /// Adds or removes the model's refresh and PropertyChanged handlers, choosing by IsLoaded:
        /// Loaded calls it while loaded (attach) and Unloaded calls it after unloading (detach). It
        /// does nothing when there is no model. Either way it ends by reapplying the mask
        /// visibility.
        /// </summary>
        private void AttachOrDeattachEvent()
        {
            bool IsloadAttach = IsLoaded;
            MaskEditorModel Model = this.DataContext as MaskEditorModel;
            if (null == Model)
            {
                return;
            }

            if (IsloadAttach)
            {
                // Remove-then-add keeps a single subscription even if this branch runs more than
                // once.
                Model.RefreshShapeEvent -= OnRefreshShapes;
                Model.RefreshShapeEvent += OnRefreshShapes;

                Model.UndoRedoRefreshShapeEvent -= OnUndoRedoRefreshShapes;
                Model.UndoRedoRefreshShapeEvent += OnUndoRedoRefreshShapes;
                Model.PropertyChanged -= OnMaskModelPropertyChanged;
                Model.PropertyChanged += OnMaskModelPropertyChanged;
                // After attaching, the canvas is brought up to the model's current effect time, so
                // the first refresh draws at the right position.
                SyncTime();
            }
            else
            {
                Model.UndoRedoRefreshShapeEvent -= OnUndoRedoRefreshShapes;
                Model.RefreshShapeEvent -= OnRefreshShapes;
                Model.PropertyChanged -= OnMaskModelPropertyChanged;
            }
            OnShowMask(Model.IsShowMask);
        }

        /// <summary>
        /// Copies the model's effect duration and position into the canvas and then reads the
        /// canvas offset from the current area property at that time. It does nothing without a
        /// model or a MaskDrawingCanvas, and it skips the offset when there is no area property.
        /// </summary>
        private void SyncTime()
        {
            MaskEditorModel Model = this.DataContext as MaskEditorModel;
            if (null == Model)
            {
                return;
            }
            MaskDrawingCanvas maskCanvas = this.DrawCanvas as MaskDrawingCanvas;
            if (null == maskCanvas)
            {
                return;
            }
            MaskGraphFace face = maskCanvas.GetSelectGraph() as MaskGraphFace;

            // The time is about to change while a completed face is being modified, so the default
            // tool is restored and the face edit is committed first. This happens before
            // SetEffectTime moves the canvas to the new position.
            if (Model.EffectPosition != maskCanvas.EffectPosition && face != null && face.IsCompleteGraph && Model.GetIsModifyProperty())
            {
                InitToolSelectorFromMaskType();
                FaceModifyEnd();
            }

            // This must come before GetCanvasParamValue, which reads the canvas's EffectPosition
            // and EffectDuraiont to interpolate the offset. A missing parameter gives an offset of
            // 0.
            maskCanvas.SetEffectTime(Model.EffectDuration, Model.EffectPosition);
            IOperatorProperty prop = Model.GetCurAreaProperty();
            if (null == prop)
            {
                return;
            }

            this.DrawingCanvas.CanvasPositionX = GetCanvasParamValue(prop, ElromexTools.EffectGuidParameterIDs.MaskParameterID_PositionXID, 0);
            this.DrawingCanvas.CanvasPositionY = GetCanvasParamValue(prop, ElromexTools.EffectGuidParameterIDs.MaskParameterID_PositionYID, 0);
        }

        /// <summary>
        /// Handles model property changes by name. Each recognised name leads to the matching tool
        /// or graph update, and names that are not listed are ignored. Some branches use Model
        /// directly, so they depend on DataContext being a MaskEditorModel.
        /// </summary>
        public void OnMaskModelPropertyChanged(object sender,PropertyChangedEventArgs e)
        {
            MaskEditorModel Model = this.DataContext as MaskEditorModel;

            if ("EffectTime" == e.PropertyName)
            {
                SyncTime();
            }
            else if ("CurMaskTab" == e.PropertyName)
            {
                // Leaving the Shape tab clears the tool to None. Returning picks the default tool
                // for the mask type. Either way the graphs are rebuilt, because OnRefreshShapes
                // draws result-only graphs outside the Shape tab.
                if (Model.CurMaskTab != CurMaskTabType.Shape)
                {
                    this.InitToolSelector(MaskShapeToolType.None);
                }
                else
                {
                    this.InitToolSelectorFromMaskType();
                }
                this.OnRefreshShapes();
            }
            else if ("CurMaskType" == e.PropertyName)
            {
                InitToolSelectorFromMaskType();
            }
            else if ("CurEditID" == e.PropertyName)
            {
                // A change of the edited item clears the canvas's combination graphs, so they are
                // not carried over to the new item.
                if (null != DrawingCanvas)
                {
                    DrawingCanvas.ClearCombinationGraphs();
                }
            }
            else if ("BrushRadius" == e.PropertyName)
            {
                SetBrushToolRadius();
            }
            else if ("DropTolerance" == e.PropertyName)
            {
                SetDropToolTolerance();
            }
            else if ("IsInvertMask" == e.PropertyName)
            {
                InvertMask();
            }
            else if ("Aspect" == e.PropertyName)
            {
                SetToolAspect();
            }
            else if ("EraserRadius" == e.PropertyName)
            {
                SetEraserToolRadius();
            }
            else if ("IsModifyProperty" == e.PropertyName)
            {
                // The tool matching the selected graph is chosen first. RefreshGraphState(true)
                // then runs, and it is the only call that may switch a graph into modify mode. The
                // original mask is captured only when the model's modify flag matches
                // UndoredoModifyMode.
                SetToolSelector();
                RefreshGraphState(true);
                if (Model.GetIsModifyProperty() == UndoredoModifyMode)
                {
                    GetOriMask();
                }
            }
            else if ("IsInAutoAdvanceMode" == e.PropertyName)
            {
                RefreshGraphState();
            }
            else if ("IsReplaceProperty" == e.PropertyName)
            {
                // Same order as for modify, but RefreshGraphState runs with isModify false, so
                // only replace or auto-advance changes apply, and the original mask is always
                // captured.
                SetToolSelector();
                RefreshGraphState();
                GetOriMask();
            }
            else if ("IsScrubbing" == e.PropertyName)
            {
                // Redrawing is skipped while scrubbing. The full redraw happens once, when
                // IsScrubbing turns false.
                if (null == Model || null == DrawingCanvas || Model.IsScrubbing)
                {
                    return;
                }
                DrawingCanvas.RefreshDrawingAll();
                DrawingCanvas.OnRefreshDrawing();
            }
        }

        /// <summary>
        /// Brings the selected graph's modify, replace and auto-advance flags into line with the
        /// model. Only multipolygon, dropper and face graphs count. For each kind at most one
        /// change is made per call, checked in this order: modify (only when isModify), replace,
        /// set auto-advance, reset auto-advance. Face has no auto-advance step. For example, if the
        /// model has replace and auto-advance on and the graph has neither, replace is applied now
        /// and auto-advance is applied on a later call.
        /// </summary>
        private void RefreshGraphState(bool isModify = false)
        {
            MaskEditorModel Model = this.DataContext as MaskEditorModel;
            MaskDrawingCanvas canvas = this.DrawCanvas as MaskDrawingCanvas;
            if (null == canvas)
            {
                return;
            }
            GraphBase curSelGraph = canvas.GetSelectGraph();
            MaskGraphMultiPolygon multiPolygon = curSelGraph as MaskGraphMultiPolygon;
            MaskGraphDropper dropper = curSelGraph as MaskGraphDropper;
            MaskGraphFace face = curSelGraph as MaskGraphFace;
            if (null == multiPolygon && null == dropper && null == face)
            {
                return;
            }
            MaskGraphBase graph = curSelGraph as MaskGraphBase;
            // Each flag is true only where the model wants a state the graph lacks, so once graph
            // and model agree, further calls change nothing.
            bool setModify = !graph.IsInModifyMode && Model.GetIsModifyProperty();
            bool setReplace = !graph.IsInReplaceMode && Model.GetIsReplaceProperty();               
            bool setAutoAdvance = !graph.IsInAutoAdvanceMode && Model.GetIsAutoAdvanceProperty();
            bool resetAutoAdvance = graph.IsInAutoAdvanceMode && !Model.GetIsAutoAdvanceProperty();
            // Kept for the next OnRefreshShapes, which skips clearing auto-advance while a replace
            // is being set up.
            _isSelectReplace = setReplace;

            //Multipolygon
            if (null != multiPolygon && isModify && setModify)
            {
                SetModifyAndReplaceValue(multiPolygon, true);
            }
            else if (null != multiPolygon && setReplace)
            {
                SetModifyAndReplaceValue(multiPolygon, false);
            }
            else if (null != multiPolygon && setAutoAdvance)
            {
                SetAutoAdvanceValue(multiPolygon, true);
            }
            else if (null != multiPolygon && resetAutoAdvance)
            {
                SetAutoAdvanceValue(multiPolygon, false);
            }

            //Dropper
            if (null != dropper && isModify && setModify)
            {
                SetModifyAndReplaceValue(dropper, true);
            }
            else if (null != dropper && setReplace)
            {
                SetModifyAndReplaceValue(dropper, false);
            }
            else if (null != dropper && setAutoAdvance)
            {
                SetAutoAdvanceValue(dropper, true);
            }
            else if (null != dropper && resetAutoAdvance)
            {
                SetAutoAdvanceValue(dropper, false);
            }

            //face
            if (null != face && isModify && setModify)
            {
                SetModifyAndReplaceValue(face, true);
            }
            else if(  null != face && setReplace)
            {
                SetModifyAndReplaceValue(face, false);
            }          
        }
        
        /// <summary>
        /// Puts the graph into exactly one of modify or replace mode. It then writes the graph into
        /// its own operator property and pushes the full graph list to the effect, so the mode is
        /// stored with the shape.
        /// </summary>
        private void SetModifyAndReplaceValue(MaskGraphBase graph, bool isModify)
        {
            if (isModify)
            {
                graph.IsInModifyMode = true;
                graph.IsInReplaceMode = false;
            }
            else
            {             
                graph.IsInModifyMode = false;
                graph.IsInReplaceMode = true;
            }

            graph.AsynToProperty();
            AsynGraphToEffect();
        }

        /// <summary>
        /// Sets or clears auto-advance on the graph and stores it the same way, through the graph's
        /// property and then the effect.
        /// </summary>
        private void SetAutoAdvanceValue(MaskGraphBase graph, bool isAutoAdvance)
        {
      
            graph.IsInAutoAdvanceMode = isAutoAdvance;
            graph.AsynToProperty();
            AsynGraphToEffect();
        }

        /// <summary>
        /// When modify or replace is turned on, switches to the tool that edits the selected
        /// graph's kind. If a raster tool is already active it is kept. It does nothing when
        /// neither flag is set. For a face in replace mode it also creates a new face graph that
        /// records the index of the face it replaces.
        /// </summary>
        private void SetToolSelector()
        {
            
            MaskEditorModel Model = this.DataContext as MaskEditorModel;
            if (null == Model || null == DrawingCanvas)
            {
                return;
            }

            MaskDrawingCanvas canvas = this.DrawCanvas as MaskDrawingCanvas;
            GraphBase curSelGraph = canvas.GetSelectGraph();
            MaskGraphDropper dropper = curSelGraph as MaskGraphDropper;
            MaskGraphMultiPolygon multiPolygon = curSelGraph as MaskGraphMultiPolygon;
            MaskGraphFace face = curSelGraph as MaskGraphFace;
            bool Modify = Model.GetIsModifyProperty();
            bool Replace = Model.GetIsReplaceProperty();
            if (!Modify && !Replace)
            {
                return;
            }

            if (null != dropper) 
            {
                if (!IsRasterTool(Model.ToolSelector))
                {
                    InitToolSelector(MaskShapeToolType.Dropper);
                }                    
            }
            else if (null != multiPolygon)
            {
                // A multipolygon remembers which tool drew it. Brush-drawn shapes go back to the
                // brush and freehand-drawn ones to freehand. Other origins change no tool here.
                if ((int)MultiPolygonGraphType.Brush == multiPolygon.OrignalGraphType)
                {
                    if (!IsRasterTool(Model.ToolSelector))
                    {
                       ChangeRasterShapeButtonIcon(MaskShapeToolType.Brush);
                       InitToolSelector(MaskShapeToolType.Brush);
                    }
                }
                else if ((int)MultiPolygonGraphType.Freehand == multiPolygon.OrignalGraphType)
                {
                    if (!IsRasterTool(Model.ToolSelector))
                    {
                        // Same icon, command and tooltip update that ChangeRasterShapeButtonIcon
                        // performs, written out for the freehand tool.
                        Geometry freehandGeometry = GetMaskToolIconGeometry(MaskShapeToolType.Freehand);
                        if (null != freehandGeometry)
                        {
                            this.RasterShapeButton.CommandParameter = MaskShapeToolType.Freehand;
                            this.RasterShapeButton.StateDefaultIcon = freehandGeometry;
                            this.RasterShapeButton.StateChangeIcon = freehandGeometry;
                            OnPropertyChanged("RasterShapeButtonTooltips");
                        }
                       
                        InitToolSelector(MaskShapeToolType.Freehand);
                    }
                }
            }
            else if (null != face)
            {
                if (Replace)
                {
                    if (MaskShapeToolType.Face != Model.ToolSelector)
                    {
                        InitToolSelector(MaskShapeToolType.Face);
                    }

                    // The tool is looked up by the current ToolSelector, which the line above has
                    // set to Face, so the cast succeeds unless _tools holds something else at that
                    // index.
                    MaskDrawToolFace tool = this._tools[(int)Model.ToolSelector] as MaskDrawToolFace;
                    if (null != tool)
                    {
                        // An unfinished face is removed without syncing, because a successful
                        // CreateFace is followed by its own AsynGraphToEffect.
                        this.RemoveNotCompleteFace(false);
                        // Taken before CreateFace, so it is the index of the face being replaced.
                        // The new face, read back from the selection afterwards, stores it in
                        // OriFaceIndex.
                        int oriIndex = canvas.GetSelectGraphIndex();
                        if (tool.CreateFace(canvas, Model))
                        {
                            this.AsynGraphToEffect();
                            MaskGraphFace newFace = canvas.GetSelectGraph() as MaskGraphFace;
                            newFace.OriFaceIndex = oriIndex;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the canvas graphs from the stored shape list after an undo or redo. Before the
        /// rebuild, when the selected graph is a multipolygon, it records the modify mode of the
        /// multipolygons into UndoredoModifyMode. After the rebuild it calls UndoRedoReset on each
        /// multipolygon. It does nothing without a model or a canvas.
        /// </summary>
        private void OnUndoRedoRefreshShapes()
        {
            MaskEditorModel Model = this.DataContext as MaskEditorModel;
            if (null == Model || null == DrawingCanvas)
            {
                return;
            }
            IOperatorProperty multiOp = Model.Get3DProeprty();
            IOperatorProperty prop = Model.GetCurAreaProperty();
            IOperatorProperty[] shapes = null;

            if (null != prop)
            {
                DrawingCanvas.CanvasPositionX = GetCanvasParamValue(prop, ElromexTools.EffectGuidParameterIDs.MaskParameterID_PositionXID, 0);
                DrawingCanvas.CanvasPositionY = GetCanvasParamValue(prop, ElromexTools.EffectGuidParameterIDs.MaskParameterID_PositionYID, 0);

                IParameter paramShapes = prop.GetParameter(OperatorIDs.MaskShapeGroupID_Shapes);
                // The shape list is read at time 0, which is the time AsynGraphToEffect writes it
                // at. A missing or empty array leaves shapes null for RefreshGraphs.
                TypedParameterValue<IOperatorProperty[]> shapesPropertiesArray = paramShapes.InterpolatedValue(0) as TypedParameterValue<IOperatorProperty[]>;
                if (null != shapesPropertiesArray && null != shapesPropertiesArray.Value && shapesPropertiesArray.Value.Length > 0)
                {
                    shapes = shapesPropertiesArray.Value;
                }
            }
            // The model's current shape is selected first, so the type check below looks at the
            // right graph.
            DrawingCanvas.SelectGraph(Model.GetCurShapeIndex());
            GraphBase graph = this.DrawingCanvas.GetSelectGraph();
            int index = this.DrawCanvas.GraphCount - 1;
            if (graph is MaskGraphMultiPolygon)
            {
                // The loop walks from the last graph down to index 0, so when several
                // multipolygons exist the lowest-index one decides. For example, multipolygons at
                // 0 (modify on) and 2 (modify off) give true.
                while (index >= 0)
                {
                    MaskGraphMultiPolygon multi = this.DrawingCanvas.GetGraph(index) as MaskGraphMultiPolygon;
                    if (null != multi)
                    {
                        UndoredoModifyMode = multi.IsInModifyMode;
                    }
                    index--;
                }
            }

            // The object rectangle is refreshed before the graphs are rebuilt from the list, and
            // the model's shape is selected again because the rebuild replaces the graph objects.
            DrawingCanvas.RefreshMaskObjectRect();
            DrawingCanvas.RefreshGraphs(shapes);
            DrawingCanvas.SelectGraph(Model.GetCurShapeIndex());

            graph = this.DrawingCanvas.GetSelectGraph();
            index = this.DrawCanvas.GraphCount - 1;
            if (graph is MaskGraphMultiPolygon)
            {
                while (index >= 0)
                {
                    MaskGraphMultiPolygon multi = this.DrawingCanvas.GetGraph(index) as MaskGraphMultiPolygon;
                    if (null != multi)
                    {
                        multi.UndoRedoReset();
                    }
                    index--;
                }
            }
        }

        /// <summary>
        /// Main refresh after the stored shapes change. On the Shape tab, with no 3D preview, no
        /// imported-object editing and a valid shape index, it rebuilds the editable graphs and
        /// works out the eraser, freehand, dropper, discard, done and cancel states from the
        /// selected graph's kind. Otherwise it draws result-only graphs. It then selects any
        /// unfinished vector or face and its tool, updates the group enable state, and runs a
        /// pending auto-advance.
        /// </summary>
        private void OnRefreshShapes()
        {
            MaskEditorModel Model = this.DataContext as MaskEditorModel;
            if (null == Model || null == DrawingCanvas)
            {
                return;
            }

            ResDebug.wPrintf(DebugUser.Af.MaskEditor.Message, "OnRefreshShapes begin\r\n");

            IOperatorProperty multiOp = Model.Get3DProeprty();
            IOperatorProperty prop = Model.GetCurAreaProperty();
            IOperatorProperty[] shapes = null;
            if (null != prop)
            {
                DrawingCanvas.CanvasPositionX = GetCanvasParamValue(prop, ElromexTools.EffectGuidParameterIDs.MaskParameterID_PositionXID, 0);
                DrawingCanvas.CanvasPositionY = GetCanvasParamValue(prop, ElromexTools.EffectGuidParameterIDs.MaskParameterID_PositionYID, 0);

                IParameter paramShapes = prop.GetParameter(OperatorIDs.MaskShapeGroupID_Shapes);
                TypedParameterValue<IOperatorProperty[]> shapesPropertiesArray = paramShapes.InterpolatedValue(0) as TypedParameterValue<IOperatorProperty[]>;
                if (null != shapesPropertiesArray && null != shapesPropertiesArray.Value && shapesPropertiesArray.Value.Length > 0)
                {
                    shapes = shapesPropertiesArray.Value;
                }
            }

            DrawingCanvas.RefreshMaskObjectRect();
            // All four conditions must hold for editable graphs. A negative shape index means no
            // shape is being edited, which sends the refresh to the result-only path.
            if (Model.CurMaskTab == CurMaskTabType.Shape &&
                !Model.IsEnable3DPreview &&
                !Model.IsEditImportObject
                && Model.GetCurShapeIndex() >= 0)
            {
                DrawingCanvas.RefreshGraphs(shapes);
                DrawingCanvas.SelectGraph(Model.GetCurShapeIndex());
                GraphBase curSelGraph = this.DrawingCanvas.GetSelectGraph();

                // The cancel button starts hidden, and only the branches below for an edited graph
                // show it again.
                Model.IsShowCancelButton = false;

                // With nothing selected there is nothing to advance through, so auto-advance is
                // switched off.
                if (null == curSelGraph)
                {
                    Model.IsInAutoAdvanceMode = false;
                }

                // The eraser is offered only for raster-like graphs: dropper, freehand, brush,
                // face, and multipolygons that came from brush or freehand.
                if (curSelGraph is MaskGraphDropper ||
                    curSelGraph is MaskGraphFreehand ||
                    curSelGraph is MaskGraphBrush ||
                    curSelGraph is MaskGraphFace ||
                    (curSelGraph is MaskGraphMultiPolygon &&
                    ((MaskGraphMultiPolygon)curSelGraph).OrignalGraphType == (int)MultiPolygonGraphType.Brush) ||
                    (curSelGraph is MaskGraphMultiPolygon &&
                    ((MaskGraphMultiPolygon)curSelGraph).OrignalGraphType == (int)MultiPolygonGraphType.Freehand))
                {
                    Model.IsEraserEnable = true;
                    // The face tool in modify mode on a raster-like graph is replaced by the
                    // brush, which is the tool that edits that mask.
                    if (Model.ToolSelector == MaskShapeToolType.Face && Model.GetIsModifyProperty())
                    {
                        ChangeRasterShapeButtonIcon(MaskShapeToolType.Brush);
                        InitToolSelector(MaskShapeToolType.Brush);
                    }
                }
                else
                {
                    Model.IsEraserEnable = false;
                    bool isM = Model.GetIsModifyProperty();
                    // When the eraser is not allowed, an eraser icon on the raster button goes
                    // back to the brush. The tool itself is reset to the default when the eraser
                    // is active, when the face tool is active in modify mode, or when nothing is
                    // selected.
                    if (MaskShapeToolType.Eraser == (MaskShapeToolType)this.RasterShapeButton.CommandParameter)
                    {
                        ChangeRasterShapeButtonIcon(MaskShapeToolType.Brush);
                    }
                    if (MaskShapeToolType.Eraser == Model.ToolSelector || (MaskShapeToolType.Face == Model.ToolSelector && isM) || null == curSelGraph)
                    {
                        this.InitToolSelectorFromMaskType(true);
                    }
                }

                // Freehand and dropper are turned off while a face is selected and turned back on
                // for any other selection.
                if (curSelGraph is MaskGraphFace)
                {
                    Model.IsFreehandEnable = false;
                    Model.IsDropperEnable = false;
                }
                else
                {
                    Model.IsFreehandEnable = true;
                    Model.IsDropperEnable = true;
                }

                // A brush or freehand graph always allows discard and done. The cancel button
                // depends on whether the graph reported by GetCurEditGraph is in replace or modify
                // mode.
                if (curSelGraph is MaskGraphBrush ||
                    curSelGraph is MaskGraphFreehand)
                {
                    int index = 0 ;
                    MaskGraphMultiPolygon brushOrFreehand = DrawingCanvas.GetCurEditGraph(ref index) as MaskGraphMultiPolygon;
                    Model.IsShowCancelButton = brushOrFreehand != null && (brushOrFreehand.IsInReplaceMode || brushOrFreehand.IsInModifyMode);
                    Model.IsDiscardEnable = true;
                    Model.IsDrawDoneEnable = true;
                    // Unless RefreshGraphState has just started a replace, auto-advance is
                    // switched off for brush and freehand.
                    if (!_isSelectReplace)
                    {                   
                        Model.IsInAutoAdvanceMode = false;
                        _isSelectReplace = false;
                    }
                }
                else if (curSelGraph is MaskGraphFace)
                {
                    MaskGraphFace face = curSelGraph as MaskGraphFace;
                    // A face offers discard and done only while in modify mode and while its mask
                    // differs from the original. Otherwise both are disabled and ModifyDone is
                    // used up.
                    if (Model.GetIsModifyProperty() && !face.MaskEqual())
                    {
                        Model.IsDiscardEnable = true;
                        Model.IsDrawDoneEnable = true;
                    }
                    else
                    {
                        Model.IsDiscardEnable = false;
                        Model.IsDrawDoneEnable = false;
                        ModifyDone = false;
                    }
                    Model.IsShowCancelButton = (face.IsInReplaceMode || face.IsInModifyMode);
                }
                else if (curSelGraph is MaskGraphDropper)
                {
                    // The dropper is fetched again by the model's shape index, the same index that
                    // was selected above.
                    int index =  Model.GetCurShapeIndex();
                    
                    MaskGraphDropper dropper = DrawingCanvas.GetGraph(index) as MaskGraphDropper;
                    // A completed dropper whose mask equals the original, or one that has just
                    // been finished (ModifyDone), has nothing to commit, so discard and done are
                    // disabled and the flag is cleared. In replace mode the eraser is also
                    // withdrawn, and an active eraser falls back to the brush.
                    if (( dropper.IsCompleteGraph && dropper.MaskEqual() )  || ModifyDone)
                    {
                        Model.IsDiscardEnable = false;
                        Model.IsDrawDoneEnable = false;
                        ModifyDone = false;
                        if (dropper.IsInReplaceMode)
                        {
                            Model.IsEraserEnable = false;
                            if (Model.ToolSelector == MaskShapeToolType.Eraser)
                            {
                                InitToolSelector(MaskShapeToolType.Brush);
                                ChangeRasterShapeButtonIcon(MaskShapeToolType.Brush);
                            }
                        }
                    }
                    else
                    {
                        Model.IsDiscardEnable = true;
                        Model.IsDrawDoneEnable = true;
                    }
                    // EnableKeyframeChange is a one-shot request. The model's current auto-advance
                    // value is written back to the model property and to the dropper, and the
                    // request is then cleared.
                    if (Model.EnableKeyframeChange)
                    {
                        Model.EnableKeyframeChange = false;
                        Model.ResetAutoAdvanceProperty(Model.CurrentAutoAdvance);
                        dropper.IsInAutoAdvanceMode = Model.CurrentAutoAdvance;
                    }

                    //canact modify replace button
                    int subIndex = 0;
                    MaskGraphDropper selDropper
                        = DrawingCanvas.GetCurEditGraphEx(ref subIndex) as MaskGraphDropper;
                    MaskGraphMultiPolygon selMulti
                        = DrawingCanvas.GetCurEditGraphEx(ref subIndex) as MaskGraphMultiPolygon;
                    if (index > subIndex)
                    {
                        if (null != selDropper)
                        {
                            Model.IsShowCancelButton = selDropper.IsInReplaceMode || selDropper.IsInModifyMode;
                        }
                        if (null != selMulti)
                        {
                            Model.IsShowCancelButton = selMulti.IsInReplaceMode || selMulti.IsInModifyMode;
                        }
                    }
                    else
                    {
                        Model.IsShowCancelButton = dropper.IsInReplaceMode || dropper.IsInModifyMode;
                    }
                }
                else if (curSelGraph is MaskGraphMultiPolygon)
                {
                    MaskGraphMultiPolygon multiPolyGraph 
                        = DrawingCanvas.GetGraph(Model.GetCurShapeIndex()) as MaskGraphMultiPolygon;
                    if (null != multiPolyGraph)
                    {
                        // For a multipolygon, replace mode also counts as having nothing to
                        // commit, in addition to an unchanged mask or a just-finished edit.
                        if (multiPolyGraph.MaskEqual() || ModifyDone || multiPolyGraph.IsInReplaceMode)
                        {
                            Model.IsDiscardEnable = false;
                            Model.IsDrawDoneEnable = false;
                            ModifyDone = false;
                            if (multiPolyGraph.IsInReplaceMode)
                            {
                                Model.IsEraserEnable = false;
                                if (Model.ToolSelector == MaskShapeToolType.Eraser)
                                {
                                    InitToolSelector(MaskShapeToolType.Brush);
                                    ChangeRasterShapeButtonIcon(MaskShapeToolType.Brush);
                                }
                            }
                        }
                        else
                        {
                            Model.IsDiscardEnable = true;
                            Model.IsDrawDoneEnable = true;
                        }

                        // Same one-shot keyframe handling as for the dropper, applied to the
                        // multipolygon.
                        if (Model.EnableKeyframeChange)
                        {
                            Model.EnableKeyframeChange = false;
                            Model.ResetAutoAdvanceProperty(Model.CurrentAutoAdvance);
                            multiPolyGraph.IsInAutoAdvanceMode = Model.CurrentAutoAdvance;

                            Model.IsShowCancelButton = Model.CurrentAutoAdvance && (Model.GetIsModifyProperty() ||
                                                                                    Model.GetIsReplaceProperty());
                        }
                        Model.IsShowCancelButton = multiPolyGraph.IsInReplaceMode || multiPolyGraph.IsInModifyMode;
                    }
                    else
                    {
                        // The shape index did not resolve to a multipolygon, so discard and done
                        // stay available.
                        Model.IsDiscardEnable = true;
                        Model.IsDrawDoneEnable = true;
                    }
                }
                else
                {
                    Model.IsDiscardEnable = false;
                    Model.IsDrawDoneEnable = false;
                }

                //make sure correct tool is selected at end of drawing
                RefreshGraphState(false);
            }
            else
            {
                //basic result in masking mode
                DrawingCanvas.RefreshGraphs_ResultOnly( shapes
                                                      , multiOp
                                                      , Model.IsEnable3DPreview && (Model.CurMaskTab == CurMaskTabType.Shape)
                                                      , Model.IsEditImportObject && (Model.CurMaskTab == CurMaskTabType.Shape));
            }
            
            // Scans from the highest index down for an unfinished vector or face. The loop exits
            // with i at -1 only when none is found. Otherwise that graph is selected and its tool
            // is made active.
            int i = this.DrawCanvas.GraphCount - 1;
            MaskShapeToolType type = MaskShapeToolType.None;
            while (i >= 0)
            {
                MaskGraphVector vector = this.DrawingCanvas.GetGraph(i) as MaskGraphVector;
                MaskGraphFace face = this.DrawingCanvas.GetGraph(i) as MaskGraphFace;
                if (null != vector && !vector.IsCompleteGraph)
                {
                    type = MaskShapeToolType.Vector;
                    break;
                }
                else if (null != face && !face.IsCompleteGraph)
                {
                    type = MaskShapeToolType.Face;
                    break;
                }
                i--;
            }
            if (i >= 0)
            {
                this.DrawingCanvas.SelectGraph(i);
                this.InitToolSelector(type);
            }

            // Runs after the tool may have changed above, so the group enable state matches the
            // final tool and selection.
            RefreshGroupState();

            // A graph finished in auto-advance mode asked for a one-frame step, which happens only
            // after this refresh has settled the graph state.
            if (_isNeedDoAutoAdvance)
            {
                DoAutoAdvance();
            }

            ResDebug.wPrintf(DebugUser.Af.MaskEditor.Message, "OnRefreshShapes end\r\n");
        }

        /// <summary>
        /// Enables or disables drawing on the canvas and gives the canvas to the model. Hiding the
        /// mask, or being off the Shape tab, first commits any drawing in progress. It does nothing
        /// without a MaskDrawingCanvas or a model.
        /// </summary>
        public void OnShowMask(bool isShow)
        {
            MaskDrawingCanvas canvas = this.DrawCanvas as MaskDrawingCanvas;
            if (null == canvas)
            {
                return;
            }
            MaskEditorModel Model = this.DataContext as MaskEditorModel;
            if (null == Model)
            {
                return;
            }

            if (isShow == false || Model.CurMaskTab != CurMaskTabType.Shape)
            {
                OnDrawEnd();
            }

            canvas.Enabled = isShow;
            // The model keeps this canvas as its DrawingCanvas, so model-side code can reach the
            // live graphs.
            Model.DrawingCanvas = canvas;
        }

        /// <summary>
        /// Commits whatever is being drawn. It records the edited graph's index so the model can
        /// select it again, then runs each kind's end step. Each step acts only if the selected
        /// graph is of its kind. The order matters: VectorDrawEnd may replace a vector with a new
        /// selected multipolygon, which MultiPolygonDrawEnd then finishes in the same call. It does
        /// nothing while the model's CanDrawEnd is false.
        /// </summary>
        public void OnDrawEnd()
        {
            MaskEditorModel Model = this.DataContext as MaskEditorModel;
            if (null == Model || !Model.CanDrawEnd)
            {
                return;
            }

            // GetCurEditGraph fills index by reference. -1 remains if it reports none.
            int index = -1;
            this.DrawingCanvas.GetCurEditGraph(ref index);
            Model.IsNeedReSelect = true;
            Model.SelectIndex = index;

            ResDebug.wPrintf(DebugUser.Af.MaskEditor.Message, "OnDrawEnd begin\r\n");
            this.VectorDrawEnd();
            this.BrushDrawEnd();
            FreehandDrawEnd();
            this.DropDrawEnd();
            this.MultiPolygonDrawEnd();
            this.RemoveNotCompleteFace();
            this.FaceModifyEnd();

            // After a commit, the dropper at the current shape index has its saved discard data
            // reset, so a later discard cannot bring back the state from before this commit.
            MaskGraphDropper dropper = DrawingCanvas.GetGraph(Model.GetCurShapeIndex()) as MaskGraphDropper;
            if (null != dropper)
            {
                dropper.RestDiscardData();
            }
            // The done button is disabled because everything has just been committed.
            Model.IsDrawDoneEnable = false;

            ResDebug.wPrintf(DebugUser.Af.MaskEditor.Message, "OnDrawEnd end\r\n");
        }

        /// <summary>
        /// Entry point for the model's DiscardEnd event. It passes false, so the model's modify and
        /// replace flags stay set and the user keeps editing.
        /// </summary>
        public void OnDiscardEnd()
        {
            OnDiscardEnd(false);
        }

        /// <summary>
        /// Throws away uncommitted edits on the selected graph. New brush, freehand and dropper
        /// graphs are removed, modify edits are reverted, and replace is either cancelled or
        /// discarded. The resulting list is then pushed to the effect. resetModifyReplace also
        /// leaves modify and replace mode. isCancel chooses ReplaceCancelEnd instead of
        /// ReplaceDiscardEnd.
        /// </summary>
        private void OnDiscardEnd(bool resetModifyReplace, bool isCancel = false)
        {
            MaskEditorModel Model = this.DataContext as MaskEditorModel;
            if (null == Model)
            {
                return;
            }

            int index = -1;
            this.DrawingCanvas.GetCurEditGraph(ref index);
            Model.IsNeedReSelect = true;
            Model.SelectIndex = index;

            this.BrushDiscardEnd();
            this.DropDiscardEnd();
            FreehandDiscardEnd();
            this.ModifyDiscardEnd(resetModifyReplace);
            if (isCancel)
            {
                ReplaceCancelEnd();
            }
            else
            {
                ReplaceDiscardEnd(resetModifyReplace);
            }
            this.FaceDiscardEnd();
            this.AsynGraphToEffect();
        }

        /// <summary>
        /// Handles the cancel button. When done is disabled there is nothing uncommitted, so cancel
        /// only leaves auto-advance, modify and replace. Otherwise the edits are discarded and
        /// modify and replace are reset.
        /// </summary>
        private void OnCancelEnd()
        {
            MaskEditorModel Model = this.DataContext as MaskEditorModel;
            if (null == Model)
            {
                return;
            }

            if (!Model.IsDrawDoneEnable)
            {
                AutoAdvanceEnd();
            }
            else
            {
                OnDiscardEnd(true, true);
            }
        }

        /// <summary>
        /// Positions in _tools must equal the numeric values of MaskShapeToolType, because tools
        /// are looked up with (int)type and _curToolIndex. RefreshGroupState also uses the raw
        /// positions 3, 4, 6, 8, 10, 11 and 13. Adding or reordering entries changes those lookups.
        /// </summary>
        private void InitTools()
        {
            _tools.Add(new MaskDrawToolPointer()); //0
            _tools.Add(new MaskDrawToolRectangle()); //1
            _tools.Add(new MaskDrawToolCircle()); //2
            _tools.Add(new MaskDrawToolVector()); //3

            _tools.Add(new MaskDrawToolBrush()); //4
            _tools.Add(new MaskDrawToolGradient()); //5
            _tools.Add(new MaskDrawToolDropper()); //6

            _tools.Add(new MaskDrawToolText()); //7
            _tools.Add(new MaskDrawToolMagic()); //8
            _tools.Add(new MaskDrawToolImport()); //9
            _tools.Add(new MaskDrawToolEraser()); //10

            _tools.Add(new MaskDrawToolFreehand()); //11

            _tools.Add(new MaskDrawToolObjectMask());   // 12

            _tools.Add(new MaskDrawToolFace()); //13
        }
        
        /// <summary>
        /// Raterisation selected multipolygon to be raster,if selectedgraph is not multipolygon or already raster or freehand,invalid 
        /// </summary>
        public void OnRaterisation()
        {
            GraphBase curSelGraph = this.DrawingCanvas.GetSelectGraph();
            MaskGraphMultiPolygon multiPolygon = curSelGraph as MaskGraphMultiPolygon;
            if (null != multiPolygon)
            {
                MultiPolygonGraphType type = (MultiPolygonGraphType)multiPolygon.OrignalGraphType;
                // Only multipolygons whose origin type is between 0 and Vector are turned into
                // brush (raster) shapes. Shapes that already have a Brush or higher origin are
                // left as they are.
                if (type >= 0 && type <= MultiPolygonGraphType.Vector)
                {
                    multiPolygon.OrignalGraphType = (int)MultiPolygonGraphType.Brush;
   
                    multiPolygon.IsDrawRectOnPoint = false;
                    multiPolygon.AsynToProperty(false, true, true, false, true);
                    AsynGraphToEffect();
                }
            }
        }

        /// <summary>
        /// Marking the right-button release handled stops it from travelling further up the element
        /// tree.
        /// </summary>
        private void OnObjectToolsMouseRightButtonUp(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Commits current drawing, makes the object-mask tool active, and opens the button's
        /// context menu below it, so the object type can be picked.
        /// </summary>
        private void Popup_ObjectType(object sender, RoutedEventArgs e)
        {
            StateButton btn = sender as StateButton;
            if (null == btn)
            {
                return;
            }

            this.OnDrawEnd();
            this.InitToolSelector(MaskShapeToolType.ObjectMask);

            btn.ContextMenu.PlacementTarget = btn;
            btn.ContextMenu.Placement = PlacementMode.Bottom;
            btn.ContextMenu.IsOpen = true;
        }

        /// <summary>
        /// Stores the picked object-mask type on the object-mask tool and checks only the menu item
        /// whose CommandParameter equals the clicked one. It does nothing unless the sender is a
        /// MenuItem and the tool at that index is an object-mask tool.
        /// </summary>
        private void ObjectMaskContextMenu_Click(object sender, RoutedEventArgs e)
        {
            MenuItem item = sender as MenuItem;
            int objectTools = (int)MaskShapeToolType.ObjectMask;

            MaskDrawToolObjectMask tool = this._tools[objectTools] as MaskDrawToolObjectMask;
            if (null == item || null == tool)
            {
                return;
            }
            tool.CurObjectMaskType = (ObjectMaskType)item.CommandParameter;
            foreach (MenuItem men in ObjectMaskContextMenu.Items)
            {
                men.IsChecked = (men.CommandParameter == item.CommandParameter);
            }
        }

        /// <summary>
        /// Central handler for tool buttons, which acts only when the button's State is 0. Before
        /// switching, it ends a vector graph, and when leaving raster editing with uncommitted
        /// changes it asks whether to save, discard or cancel. Cancel aborts the whole click. Text
        /// and Import are handled at once and return. Face creates a face and aborts if that fails.
        /// All other tools end with InitToolSelector.
        /// </summary>
        private void MaskShape_Click(object sender, RoutedEventArgs e)
        {
            MaskEditorModel Model = this.DataContext as MaskEditorModel;
            StateButton btn = sender as StateButton;
            MaskDrawingCanvas canvas = this.DrawCanvas as MaskDrawingCanvas;
           
            if (null == btn || null == Model || null == canvas)
            {
                return;
            }
            if (0 == btn.State)
            {
                bool isAsking = false;
                GraphBase curGraph = canvas.GetSelectGraph();
                MaskShapeToolType type = (MaskShapeToolType)(sender as Button).CommandParameter;

                // A vector graph is finished as soon as any other tool is chosen, which turns it
                // into a multipolygon or removes it.
                if(type != MaskShapeToolType.Vector && curGraph is MaskGraphVector )
                {
                    VectorDrawEnd();
                }

                // IsDiscardEnable marks uncommitted raster changes. Save commits the brush and
                // then the multipolygon, NotSave discards and leaves modify and replace, and
                // Cancel leaves the current tool unchanged.
                if (!IsRasterTool(type) && curGraph is MaskGraphBrush && Model.IsDiscardEnable)
                {
                    isAsking = true;
                    MaskEditor_AskSaveRasterShapeChangesDlg dlg = new MaskEditor_AskSaveRasterShapeChangesDlg();
                    dlg.ShowDialog();
                    if (dlg.RasterShapeSaveMode == RasterShapeSaveEnum.Save)
                    {
                        this.BrushDrawEnd();
                        this.MultiPolygonDrawEnd();
                    }
                    else if (dlg.RasterShapeSaveMode == RasterShapeSaveEnum.NotSave)
                    {
                        this.OnDiscardEnd(true);
                    }  
                    else if(dlg.RasterShapeSaveMode == RasterShapeSaveEnum.Cancel)
                    {
                        return;
                    }                                    
   
                }
                // Same save, discard or cancel prompt for a freehand graph, with Save finishing
                // the freehand before the multipolygon.
                if (!IsRasterTool(type) && curGraph is MaskGraphFreehand && Model.IsDiscardEnable)
                {
                    isAsking = true;
                    MaskEditor_AskSaveRasterShapeChangesDlg dlg = new MaskEditor_AskSaveRasterShapeChangesDlg();
                    dlg.ShowDialog();
                    if (dlg.RasterShapeSaveMode == RasterShapeSaveEnum.Save)
                    {
                        this.FreehandDrawEnd();
                        this.MultiPolygonDrawEnd();                 
                    }
                    else if (dlg.RasterShapeSaveMode == RasterShapeSaveEnum.NotSave)
                    {
                        this.OnDiscardEnd(true);
                    }
                    else if (dlg.RasterShapeSaveMode == RasterShapeSaveEnum.Cancel)
                    {
                        return;
                    }    
                }
                // Same prompt for a dropper graph. Save runs DropDrawEnd and then
                // MultiPolygonDrawEnd.
                if (!IsRasterTool(type) && curGraph is MaskGraphDropper && Model.IsDiscardEnable)
                {
                    isAsking = true;
                    MaskEditor_AskSaveRasterShapeChangesDlg dlg = new MaskEditor_AskSaveRasterShapeChangesDlg();
                    dlg.ShowDialog();
                    if (dlg.RasterShapeSaveMode == RasterShapeSaveEnum.Save)
                    {
                        this.DropDrawEnd();
                        this.MultiPolygonDrawEnd();                   
                    }
                    else if (dlg.RasterShapeSaveMode == RasterShapeSaveEnum.NotSave)
                    {
                        this.OnDiscardEnd(true);
                    }
                    else if (dlg.RasterShapeSaveMode == RasterShapeSaveEnum.Cancel)
                    {
                        return;
                    }    
                }
                // Same prompt for a multipolygon. Save finishes only the multipolygon.
                if (!IsRasterTool(type) && curGraph is MaskGraphMultiPolygon && Model.IsDiscardEnable)
                {
                    isAsking = true;
                    MaskEditor_AskSaveRasterShapeChangesDlg dlg = new MaskEditor_AskSaveRasterShapeChangesDlg();
                    dlg.ShowDialog();
                    if (dlg.RasterShapeSaveMode == RasterShapeSaveEnum.Save)
                    {
                        this.MultiPolygonDrawEnd();
                    }
                    else if (dlg.RasterShapeSaveMode == RasterShapeSaveEnum.NotSave)
                    {
                        this.OnDiscardEnd(true);
                    }
                    else if (dlg.RasterShapeSaveMode == RasterShapeSaveEnum.Cancel)
                    {
                        return;
                    }   
                }

                // Moving to a non-face tool ends face editing. The exception is a face in modify
                // mode while the brush or eraser is picked, since those edit the face's mask.
                if (MaskShapeToolType.Face != type)
                {
                    MaskGraphFace face = curGraph as MaskGraphFace;
                    if (null != face && (!face.IsInModifyMode || (face.IsInModifyMode && 
                        MaskShapeToolType.Brush != type && MaskShapeToolType.Eraser != type)))
                    {
                        this.FaceModifyEnd();
                    }
                }         

                // Any real tool choice while a face is selected removes an unfinished face, which
                // is synced to the effect.
                if (MaskShapeToolType.None != type && curGraph is MaskGraphFace)
                {
                    this.RemoveNotCompleteFace();
                }

                // Text is created straight away on the canvas, the default tool is restored, and
                // the result is stored. The click ends here without selecting a text tool.
                if (MaskShapeToolType.Text == type)
                {
                    MaskDrawToolText tool = this._tools[(int)type] as MaskDrawToolText;
                    if (null != tool)
                    {
                        tool.CreateText(canvas);
                        this.InitToolSelectorFromMaskType();
                        this.AsynGraphToEffect();
                    }
                    return;
                }
                else if (MaskShapeToolType.Import == type)
                {                                                       
                    // The import button works as a toggle. With the import panel hidden it opens
                    // the import menu below the button. Otherwise it clears the import type and
                    // hides the panel.
                    if (!Model.IsMaskImportMediaControlVisible)
                    {
                        this.ImportMenu.PlacementTarget = btn;
                        this.ImportMenu.Placement = PlacementMode.Bottom;
                        this.ImportMenu.IsOpen = true;
                    }
                    else
                    {
                        Model.CurImportType = null;
                        Model.IsMaskImportMediaControlVisible = false;
                    }
                    return;
                }
                else if (MaskShapeToolType.Face == type)
                {
                    MaskDrawToolFace tool = this._tools[(int)type] as MaskDrawToolFace;
                    if (null != tool)
                    {
                        this.RemoveNotCompleteFace(false);

                        // When CreateFace fails, the click ends with the previous tool still
                        // active.
                        if (tool.CreateFace(canvas, Model))
                        {
                            this.AsynGraphToEffect();
                        }
                        else
                        {
                            return;
                        }
                    }
                    //face tool stays open until complete
                }
         
                // Raster and magic tools keep the canvas edit state. The other tools clear it and,
                // if ClearEditState reports a change, sync the graphs. The ClearEditState call
                // runs only after the checks before it pass, and it is skipped when a save prompt
                // has already been handled.
                if (MaskShapeToolType.Brush != type && 
                    MaskShapeToolType.Dropper != type &&
                    MaskShapeToolType.Magic != type &&
                    MaskShapeToolType.Eraser != type && 
                    MaskShapeToolType.Freehand != type &&
                    !isAsking &&
                    canvas.ClearEditState())
                {
                    this.AsynGraphToEffect();
                }
                this.InitToolSelector(type);
            }
        }

        /// <summary>
        /// Brush, freehand, eraser and dropper count as raster tools. Other code uses this to
        /// decide whether the current raster edit can continue without a prompt or a tool switch.
        /// </summary>
        private bool IsRasterTool(MaskShapeToolType tool)
        {
            if (MaskShapeToolType.Brush == tool ||
               MaskShapeToolType.Freehand == tool ||
                MaskShapeToolType.Eraser == tool ||
                MaskShapeToolType.Dropper == tool)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Escape with any tool active restores the default tool and commits drawing. With the
        /// dropper or pointer active, Ctrl or Shift refreshes that tool's cursor, and Shift with
        /// the dropper also highlights the drop under the mouse.
        /// </summary>
        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            MaskEditorModel Model = DataContext as MaskEditorModel;
            MaskDrawingCanvas canvas = this.DrawCanvas as MaskDrawingCanvas;
            if (Model != null
              &&  MaskShapeToolType.None != Model.ToolSelector
                && e.Key == Key.Escape)
            {
                InitToolSelectorFromMaskType(true);
                OnDrawEnd();
            }

            // The tool at the dropper's index is assumed to be a MaskDrawToolDropper, as InitTools
            // places it.
            if (null != Model && MaskShapeToolType.Dropper == Model.ToolSelector)
            {
                MaskDrawToolDropper tool = this._tools[(int)Model.ToolSelector] as MaskDrawToolDropper;
                if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl)
                {
                    tool.SetCursor(this.DrawCanvas);
                }
                else if (e.Key == Key.LeftShift || e.Key == Key.RightShift)
                {
                    tool.SetCursor(this.DrawCanvas);
                    DropHighLight(true);
                }
            }
            if (null != Model && MaskShapeToolType.Pointer == Model.ToolSelector)
            {
                MaskDrawToolPointer tool = this._tools[(int)Model.ToolSelector] as MaskDrawToolPointer;
                if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl)
                {
                    tool.SetCursor(this.DrawCanvas);
                }
                else if (e.Key == Key.LeftShift || e.Key == Key.RightShift)
                {
                    tool.SetCursor(this.DrawCanvas);
                }
            }
        }

        /// <summary>
        /// Releasing Ctrl or Shift with the dropper active refreshes the cursor, and releasing
        /// Shift also removes the drop highlight.
        /// </summary>
        private void OnPreviewKeyUp(object sender, KeyEventArgs e)
        {
            MaskEditorModel Model = DataContext as MaskEditorModel;
            if (null != Model && MaskShapeToolType.Dropper == Model.ToolSelector)
            {
                MaskDrawToolDropper tool = this._tools[(int)Model.ToolSelector] as MaskDrawToolDropper;
                if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl)
                {
                    tool.SetCursor(this.DrawCanvas);
                }
                else if (e.Key == Key.LeftShift || e.Key == Key.RightShift)
                {
                    tool.SetCursor(this.DrawCanvas);
                    DropHighLight(false);
                }

            }
        }

        /// <summary>
        /// Ignores moves while the control is hidden. The active tool sets its cursor, and the
        /// pointer and face tools get the model's current shape index before the base class handles
        /// the move.
        /// </summary>
        public override void OnTargetMouseMove(object sender, MouseEventArgs e)
        {
            if (Visibility != Visibility.Visible)
            {
                return;
            }
            // If the mouse has left the canvas (unless the mouse is still pressed - 
            // as this is a valid scenario for some tools - e.g. dragging of points)
            // and we previously didn't have mouse down over the canvas
            // return (don't move the cursor or track new mouse positions - 
            // as we want to continue using the mouse position when it left the canvas).
            if (Mouse.LeftButton == MouseButtonState.Pressed && !_mouseDownOnCanvas)
            {
                return;
            }
            if (null != this.CurTool)
            {
                this.CurTool.SetCursor(this.DrawCanvas);
            }

            MaskEditorModel Model = DataContext as MaskEditorModel;
            MaskDrawingCanvas canvas = this.DrawCanvas as MaskDrawingCanvas;
            if (Model.ToolSelector == MaskShapeToolType.Pointer
                || Model.ToolSelector == MaskShapeToolType.Face)
            {
                canvas.CurShapeIndex = Model.GetCurShapeIndex();
            }

            base.OnTargetMouseMove(sender, e);
        }

        /// <summary>
        /// Ignores presses while hidden and marks the press as inside the canvas. A right-button
        /// press with a tool active restores the default tool and commits drawing after the base
        /// class has handled the press.
        /// </summary>
        public override void OnTargetMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (Visibility != Visibility.Visible)
            {
                return;
            }

            _mouseDownOnCanvas = true;

            MaskEditorModel Model = DataContext as MaskEditorModel;
            MaskDrawingCanvas canvas = this.DrawCanvas as MaskDrawingCanvas;
            if (Model.ToolSelector == MaskShapeToolType.Pointer)
            {
                canvas.CurShapeIndex = Model.GetCurShapeIndex();
            }

            base.OnTargetMouseDown(sender, e);
            if (null != Model && MaskShapeToolType.None != Model.ToolSelector
                && e.ChangedButton == MouseButton.Right)
            {
                InitToolSelectorFromMaskType();
                OnDrawEnd();
            }
            // Snapshots the selected graph's shape, group, asset and object properties into the
            // model as the state before the edit. OnTargetMouseUp clears these snapshots again.
            GraphBase graph = canvas.GetSelectGraph();
            if (null != graph)
            {
                Model.PreviousMaskShapeProperty = canvas.GetMaskGraphProperty(graph);
                Model.PreviousMaskGroupProperty = canvas.GetMaskGraphProperty_Group();
                Model.PreviousMaskAssetProperty = Model.GetMaskAssetProperty();
                Model.PreviousMaskObjectProperty = Model.GetMaskObjectProperty();
            }
        }

        /// <summary>
        /// Finishes a press that started on the canvas. After the base class handles it, a dropper
        /// edited by the dropper, eraser, brush, freehand or pointer tool has its source data
        /// registered again. Any selected graph is then synced to the effect, and the model's
        /// before-edit snapshots are cleared.
        /// </summary>
        public override void OnTargetMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (Visibility != Visibility.Visible)
            {
                return;
            }

            // If the mouse has left the canvas (unless the mouse is still pressed - as this is a valid scenario for some tools - e.g. dragging of points)
            // and we previously didn't have mouse down over the canvas
            // return (don't move the cursor or track new mouse positions - as we want to continue using the mouse position when it left the canvas).
            if (!_mouseDownOnCanvas)
            {
                return;
            }

            _mouseDownOnCanvas = false;
            base.OnTargetMouseUp(sender, e);

            MaskDrawingCanvas canvas = this.DrawCanvas as MaskDrawingCanvas;
            GraphBase curGraph = canvas.GetSelectGraph();
            MaskGraphDropper dropper = curGraph as MaskGraphDropper;
            MaskDrawToolDropper dtool = this.CurTool as MaskDrawToolDropper;
            MaskDrawToolBrush brush = this.CurTool as MaskDrawToolBrush;
            MaskDrawToolFreehand freehand = this.CurTool as MaskDrawToolFreehand;
            MaskDrawToolEraser eraser = this.CurTool as MaskDrawToolEraser;
            MaskDrawToolPointer pointer = this.CurTool as MaskDrawToolPointer;
            
            bool refresh = false;

            // The dropper and pointer tools count only when IsEffectivePoint is set. The eraser,
            // brush and freehand count whenever active. In every case the selected graph must be a
            // dropper.
            if (((null != dtool && dtool.IsEffectivePoint) || (null != eraser) || (null != brush) || (null != freehand) || (null != pointer && pointer.IsEffectivePoint))
                && null != dropper)
            {
                Guid id = Guid.Empty;
                byte[] data = null;
                dropper.GetStaticSource(ref id, ref data);
                this.SetStaticSource(dropper, id, data);
                refresh = true;
            }
            else if (curGraph != null)
            {
                refresh = true;
            }

            if (refresh)
            {
                this.AsynGraphToEffect();
            }

            MaskEditorModel Model = DataContext as MaskEditorModel;
            MaskPreviewView view = canvas.DataContext as MaskPreviewView;
            if (null != Model)
            {
                Model.PreviousMaskShapeProperty = null;
                Model.PreviousMaskGroupProperty = null;
                Model.PreviousMaskAssetProperty = null;
                Model.PreviousMaskObjectProperty = null;
            }
        }

        /// <summary>
        /// Registers the dropper's raw data with the sequence as a static source. The bytes become
        /// uppercase hex with two characters per byte, so { 0x0A, 0xFF } becomes "0AFF". The id
        /// read from the dropper is replaced by a new Guid, which the dropper also takes, so each
        /// call registers a separate source. It does nothing when data is null.
        /// </summary>
        private void SetStaticSource(MaskGraphDropper dropper, Guid id, byte[] data)
        {
            if (null == data)
            {
                return;
            }
            MaskEditorModel Model = DataContext as MaskEditorModel;
            int length = data.Length;
            StringBuilder sb = new StringBuilder(length * 2);
            for (int i = 0; i < length; i++)
            {
                string hexString = string.Format("{0:X2}", data[i]); //"{0:X2}" means convert ff -> FF; or define {0:x2} convert ff -> ff.
                sb.Append(hexString);
            }
            string hexData = sb.ToString();

            ICommandRegistry cmdRegistry = PublicInterface.Get<ICommandRegistry>();
            id = Guid.NewGuid();
            dropper.SetGuid(id);
            var command = cmdRegistry.CreateCommand<Braveren.TaltaNia.Commands.Sequence.ISequenceAddStaticSource>();
            command.ID = id;
            command.Data = hexData;
            command.TrackIndex = Model.TrackIndex;
            command.ClipIndex = Model.ClipIndex;
            // Runs as a sub-command in SyncClips edit mode, on the model's track and clip. The
            // document is refreshed after the command executes.
            command.SubCommand = true;
            command.SetSequence(Model.Sequence.ObjectId);
            command.SetEditMode(SequenceEditMode.SyncClips);
            Model.TimelineModel.CommandSequence.Execute(command);
            Model.Document.Refresh();
        }

        /// <summary>
        /// Pushes the canvas graphs into the effect. It sets the area's shape list at time 0 to the
        /// properties of all non-null graphs, and also sets IsDisplayEffect when the OR over the
        /// graphs differs from the stored value. The edited area is then turned by the model into
        /// one select-area action, plus a size link action when one applies, and executed as a
        /// single effect interpolation command. It stops early when there is no area property or
        /// when the model provides no action.
        /// </summary>
        private void AsynGraphToEffect()
        {
            MaskEditorModel Model = this.DataContext as MaskEditorModel;
            IOperatorManager iOM = PublicInterface.Get<IOperatorManager>();

            IOperatorProperty curArea = Model.GetCurAreaProperty();
            if (null == curArea)
            {
                return;
            }
            List<IOperatorProperty> operatPropList = new List<IOperatorProperty>();
            bool isDisplayEffect = false;

            for (int ij = 0;
                 ij < DrawCanvas.GraphCount;
                 ij++)
            {
                GraphBase graph = DrawCanvas.GetGraph(ij);
                if (null != graph)
                {
                    // One graph with IsDisplayEffect set is enough to make the area's flag true.
                    isDisplayEffect |= (graph as MaskGraphBase).IsDisplayEffect;

                    IOperatorProperty property = this.GraphToProperty(graph as MaskGraphBase, iOM);
                    if (null != property)
                    {
                        operatPropList.Add(property);
                    }
                }
            }

            OperatorInterpolationAction graphArray = new OperatorInterpolationAction();
            graphArray.type = OperatorInterpolationActionType.Set;
            graphArray.ParameterID = OperatorIDs.MaskShapeGroupID_Shapes;
            graphArray.key =
                new Keyframe(new ParameterPoint(new TypedParameterValue<IOperatorProperty[]>(ParameterType.SubProp,
                                                                                            operatPropList.ToArray()),
                                                new MTime(0.0)));

            List<OperatorInterpolationAction> actionList = new List<OperatorInterpolationAction>() { graphArray };

            IParameter param = curArea.GetParameter(OperatorIDs.MaskGraphCommonID_IsDisplayEffect);
            if (null != param)
            {
                ParameterValue value = param.InterpolatedValue(0);
                if (null != value)
                {
                    // The flag is stored as an int, and any non-zero value reads as true. The
                    // action is added only when the computed value differs, so an unchanged flag
                    // produces no extra keyframe.
                    bool something = System.Convert.ToBoolean((value as TypedParameterValue<int>).Value);
                    if (something != isDisplayEffect)
                    {
                        OperatorInterpolationAction displayAction;
                        displayAction = new OperatorInterpolationAction();
                        displayAction.type = OperatorInterpolationActionType.Set;
                        displayAction.ParameterID = OperatorIDs.MaskGraphCommonID_IsDisplayEffect;
                        displayAction.key =
                            new Keyframe(new ParameterPoint(new TypedParameterValue<int>(ParameterType.Boolean,
                                                                                        System.Convert.ToInt32(isDisplayEffect)),
                                                            new MTime(0.0)));
                        actionList.Add(displayAction);
                    }
                }
            }
            
            IOperatorPropertyHelper propHelper = PublicInterface.Get<IOperatorPropertyHelper>();
            // ModifyOperator applies the actions to the area property and returns the result.
            // GetModifySelectAreaAction then turns that area back into the action actually sent,
            // and it reuses graphArray by reference.
            curArea = propHelper.ModifyOperator(curArea, actionList.ToArray(), 0, true);

            if (!Model.GetModifySelectAreaAction(curArea, ref graphArray))
            {
                return;
            }
            actionList = new List<OperatorInterpolationAction>() { graphArray };

            //Because face tool change the bounding rectangle when scale and rotate the face,so face tool scale and rotate
            //should link the mask size.
            MaskDrawingCanvas canvas = this.DrawCanvas as MaskDrawingCanvas;

            // Only SizeX and SizeY are offered for linking the shape's size to the asset.
            List<int> listIds = new List<int>();
            listIds.Add(OperatorIDs.MaskGraphCommonID_SizeX);
            listIds.Add(OperatorIDs.MaskGraphCommonID_SizeY);
            OperatorInterpolationAction linkAssetAction = new OperatorInterpolationAction();
            if (Model.GetModifyLinkAssetAction_Shape(canvas.CurrentGraphProeprty, ref linkAssetAction, listIds))
            {
                actionList.Add(linkAssetAction);
            }

            ICommandRegistry cmdRegistry = PublicInterface.Get<ICommandRegistry>();
            var command = cmdRegistry.CreateCommand<IEffectInterpolationCommand>();
            command.EffectId = Model.EffectEditor.TheEffect.ObjectId;
            command.SetActions(actionList.ToArray());
            command.Simulate = false;
            command.EffectDuration = Model.EffectEditor.Duration;
            // Keys within one frame length snap together, so small timing differences do not
            // create separate keyframes.
            command.KeySnapTolerance = Model.TimelineModel.VideoFormat.FrameLength;

            Model.TimelineModel.CommandSequence.Execute(command);
        }

        /// <summary>
        /// Gives the selected face the new face-path Guid and stores it in the effect. It does
        /// nothing when the selection is not a face.
        /// </summary>
        private void OnChangedFacePathGuid(Guid guid)
        {
            MaskGraphFace face = DrawingCanvas.GetSelectGraph() as MaskGraphFace;
            if (null == face)
            {
                return;
            }

            face.SetGuid(guid);
            this.AsynGraphToEffect();
        }

        /// <summary>
        /// Returns the graph's own IOP. It returns null when the graph or the operator manager is
        /// null, and that manager is only null-checked.
        /// </summary>
        private IOperatorProperty GraphToProperty(MaskGraphBase g, IOperatorManager iOM)
        {
            if (null == g || null == iOM)
            {
                return null;
            }

            IOperatorProperty property = g.IOP;

            return property;
        }

        /// <summary>
        /// Chooses the default tool for the mask type: Rectangle for panel masks and Brush
        /// otherwise, with the matching group button icon changed. It acts only when a mask type is
        /// set and either isReset is true or no tool is active. For example, with Brush active and
        /// isReset false, nothing changes.
        /// </summary>
        private void InitToolSelectorFromMaskType(bool isReset = false)
        {
            MaskEditorModel Model = DataContext as MaskEditorModel;
            if (null == Model)
            {
                return;
            }

            if (Model.CurMaskType != MaskType.None)
            {
                if (isReset || Model.ToolSelector == MaskShapeToolType.None)
                {
                    MaskShapeToolType type = MaskShapeToolType.None;
                    if (Model.IsPanelMask)
                    {
                        type = MaskShapeToolType.Rectangle;
                        ChangeVectorShapeButtonIcon(MaskShapeToolType.Rectangle);
                    }
                    else
                    {
                        type = MaskShapeToolType.Brush;
                        ChangeRasterShapeButtonIcon(MaskShapeToolType.Brush);
                    }
                    InitToolSelector(type);
                }
            }
        }
        /// <summary>
        /// Makes type the active tool in the model and in _curToolIndex. The pointer gets the brush
        /// radius and half the eraser radius, the active tool's cursor is set, and the options
        /// shown in the panel follow the tool. Aspect goes back to free on every call.
        /// </summary>
        private void InitToolSelector(MaskShapeToolType type = MaskShapeToolType.None)
        {
            MaskEditorModel Model = DataContext as MaskEditorModel;
            if (null == Model)
            {
                return;
            }
            Model.ToolSelector = type;
            _curToolIndex = (int)Model.ToolSelector;

            if (_curToolIndex == (int)MaskShapeToolType.Pointer)
            {
                MaskDrawToolPointer tool = this._tools[_curToolIndex] as MaskDrawToolPointer;
                if (null != tool)
                {
                    tool.BrushRadius = (int)Model.BrushRadius;
                    tool.EraserRadius = (int)Model.EraserRadius / 2;
                }
            }
            
         
            // _tools is indexed by the numeric tool type, so type must lie within the list
            // InitTools built.
            this._tools[_curToolIndex].SetCursor(this.DrawCanvas);
            Model.IsRadiusVis = (type == MaskShapeToolType.Brush);
            Model.IsToleranceVis = (type == MaskShapeToolType.Dropper);

            Model.IsSmoothingVis = (type == MaskShapeToolType.Freehand);

            Model.IsAspectVis = (type == MaskShapeToolType.Rectangle || type == MaskShapeToolType.Circle);

            Model.Aspect = ShapeAspect.Aspect_Free;

            Model.IsEraserVis = (type == MaskShapeToolType.Eraser);

            Model.IsFaceToolVis = (type == MaskShapeToolType.Face);
        }

        /// <summary>
        /// Handler for the model's InitTool event. It sets the default tool only when none is
        /// active.
        /// </summary>
        public void OnInitTool()
        {
            this.InitToolSelectorFromMaskType();
        }

        /// <summary>
        /// Finishes a selected vector path. With more than two points it is replaced by a new
        /// vector-origin multipolygon, which becomes the last and selected graph. With two or fewer
        /// points it is removed. For example, a two-point path is deleted. Either way the graph
        /// list is synced to the effect.
        /// </summary>
        private void VectorDrawEnd()
        {
            if (null == this.DrawingCanvas)
            {
                return;
            }

            GraphBase curGraph = this.DrawingCanvas.GetSelectGraph();
            MaskDrawingCanvas canvas = this.DrawingCanvas;
            if (null == canvas)
            {
                return;
            }

            MaskGraphVector vectorGraph = curGraph as MaskGraphVector;
            if (null != vectorGraph)
            {
                if (vectorGraph.ActualVectorPointList.Count > 2)
                {
                    IOperatorPropertyHelper helper = PublicInterface.Get<IOperatorPropertyHelper>();
                    IOperatorProperty prop = helper.GetOperatorByID(MaskShapeGuid.MaskShapeOperatorID_MultiPolygon);
                    // The new multipolygon's property gets sub-property names from the canvas and
                    // motion tracking enabled before the graph is built from it.
                    prop = canvas.AsyncSubPropName(prop, true);
                    prop = canvas.SetIsMotionTrackEnable(prop, true);                  
                    MaskGraphMultiPolygon multi = new MaskGraphMultiPolygon(canvas, prop, canvas.EffectPosition, canvas.EffectDuraiont, true);
                    multi.OrignalGraphType = (int)MultiPolygonGraphType.Vector;
                    multi.IsDrawRectOnPoint = true;
                    multi.AddGraphics(vectorGraph.ActualVectorPointList);

                    canvas.RemoveGraphics(vectorGraph);
                    canvas.AddGraph(multi);
                    canvas.SelectGraph(canvas.GraphCount - 1);
                    canvas.SetUpdateCurGroupPositionIsExpended();
                }
                else
                {
                    canvas.RemoveGraphics(vectorGraph);
                }
                this.AsynGraphToEffect();
            }
        }

        /// <summary>
        /// A multipolygon being edited in replace mode has its rotation reset. Brush and freehand
        /// end steps call this before finishing.
        /// </summary>
        private void ResetCurEditGraphRotate()
        {
            if (null == this.DrawingCanvas)
            {
                return;
            }

            int index = -1;
            this.DrawingCanvas.GetCurEditGraph(ref index);

            MaskGraphMultiPolygon multi = this.DrawingCanvas.GetGraph(index) as MaskGraphMultiPolygon;
            if(null != multi && multi.IsInReplaceMode)
            {
                multi.ResetRotate();              
            }
        }

        /// <summary>
        /// Resets any replace rotation, finishes the brush stroke and syncs to the effect. A smart
        /// brush is finished without that sync.
        /// </summary>
        private void BrushDrawEnd()
        {
            if (null == this.DrawingCanvas)
            {
                return;
            }

            MaskEditorModel Model = this.DataContext as MaskEditorModel;
            GraphBase curGraph = this.DrawingCanvas.GetSelectGraph();
            MaskGraphBrush brushGraph = curGraph as MaskGraphBrush;
            if (null != brushGraph && null != Model)
            {
   
                ResetCurEditGraphRotate();
                
                brushGraph.DrawEnd();                                   
                if (!brushGraph.IsSmartBrush)
                {
                    this.AsynGraphToEffect();
                }
            }
        }

        /// <summary>
        /// Resets any replace rotation and finishes the freehand graph. No sync happens here.
        /// Callers such as MaskShape_Click follow with MultiPolygonDrawEnd.
        /// </summary>
        private void FreehandDrawEnd()
        {
            if (null == this.DrawingCanvas)
            {
                return;
            }
                   
            MaskEditorModel Model = this.DataContext as MaskEditorModel;
            GraphBase curGraph = this.DrawingCanvas.GetSelectGraph();
            MaskGraphFreehand freehandGraph = curGraph as MaskGraphFreehand;
            if (null != freehandGraph)
            {

                ResetCurEditGraphRotate();

                freehandGraph.DrawEnd();
            }
        }

        /// <summary>
        /// Finishes a selected dropper. It leaves modify and replace mode and marks ModifyDone. A
        /// completed dropper is written to its property, while an unfinished one whose DrawEnd
        /// fails is removed and stops rendering. A pending auto-advance is requested when the graph
        /// being edited was a dropper in modify or replace mode with auto-advance on.
        /// </summary>
        private void DropDrawEnd()
        {
            if (null == this.DrawingCanvas)
            {
                return;
            }
        
            GraphBase curGraph = this.DrawingCanvas.GetSelectGraph();
            MaskGraphDropper dropper = curGraph as MaskGraphDropper;
            MaskEditorModel Model = this.DataContext as MaskEditorModel;
            if (null != dropper && null != Model)
            {
                int index = 0;
                // Both GetCurEditGraphEx calls share index. The first is read as a dropper, the
                // second as a multipolygon.
                MaskGraphDropper selDropper
                    = DrawingCanvas.GetCurEditGraphEx(ref index) as MaskGraphDropper;
                MaskGraphMultiPolygon selMulti
                    = DrawingCanvas.GetCurEditGraphEx(ref index) as MaskGraphMultiPolygon;
                if (null != selDropper)
                {
                    if (selDropper.IsInModifyMode || selDropper.IsInReplaceMode)
                    {
                        if (selDropper.IsInAutoAdvanceMode)
                        {
                            _isNeedDoAutoAdvance = true;
                        }
                    }
                }

                Model.ResetModifyProperty();
                Model.ResetReplaceProperty();
                dropper.IsInReplaceMode = false;
                dropper.IsInModifyMode = false;
                ModifyDone = true;
              
                if (dropper.IsCompleteGraph)
                {
                    dropper.AsynToProperty();
                }
                else if (!dropper.DrawEnd())
                {
                    MaskDrawingCanvas canvas = this.DrawingCanvas as MaskDrawingCanvas;
                    canvas.RemoveGraphics(dropper);
                    dropper.StopRendering();
                }


                // The sync is skipped when the graph being edited is a multipolygon.
                if (null == selMulti)
                {
                    this.AsynGraphToEffect();
                }          
            }
        }
     
        /// <summary>
        /// Finishes a selected multipolygon. Its handles are destroyed first. A complete graph that
        /// is neither being modified nor replaced stops there. Otherwise it is marked complete, a
        /// pending auto-advance is requested if it was editing in auto-advance mode, modify and
        /// replace are cleared, ModifyDone is set, and the result is stored and synced.
        /// </summary>
        private void MultiPolygonDrawEnd()
        {
            if (null == this.DrawingCanvas)
            {
                return;
            }

            GraphBase curGraph = this.DrawingCanvas.GetSelectGraph();
            MaskGraphMultiPolygon multi = curGraph as MaskGraphMultiPolygon;
            MaskEditorModel Model = this.DataContext as MaskEditorModel;
            if (null != multi && null != Model)
            {
                multi.DestoryGraphHandle();
                if (multi.IsCompleteGraph && !Model.GetIsModifyProperty() && !multi.IsInReplaceMode)
                {
                    return;
                }

                UndoredoModifyMode = true;
                multi.IsCompleteGraph = true;
                if (multi.IsInReplaceMode || multi.IsInModifyMode)
                {
                    if (multi.IsInAutoAdvanceMode)
                    {
                        _isNeedDoAutoAdvance = true;
                    }
                }

                Model.ResetModifyProperty();
                Model.ResetReplaceProperty();
                multi.IsInReplaceMode = false;
                multi.IsInModifyMode = false;
                ModifyDone = true;
                multi.AsynToProperty(false, true, true, false, true);
                this.AsynGraphToEffect();
            }
        }

        /// <summary>
        /// Moves the timeline scrubber forward by one frame, 1.0 / FrameRate. A FrameRate of 25
        /// adds 0.04. It then clears the pending request.
        /// </summary>
        private void DoAutoAdvance()
        {
            if (null == this.DrawingCanvas)
            {
                return;
            }

            MaskEditorModel Model = this.DataContext as MaskEditorModel;
            if (null == Model)
            {
                return;
            }

            Model.TimelineModel.ScrubberTime += 1.0 / Model.FrameRate;
            _isNeedDoAutoAdvance = false;
        }

        /// <summary>
        /// Leaves auto-advance, modify and replace in the model and hides cancel. When a dropper,
        /// multipolygon or face is selected, its mode flags are cleared and it is stored and
        /// synced. Any other selection stops after the model reset.
        /// </summary>
        private void AutoAdvanceEnd()
        {
            if (null == this.DrawingCanvas)
            {
                return;
            }

            MaskEditorModel Model = this.DataContext as MaskEditorModel;
            if (null == Model)
            {
                return;
            }

            Model.ResetAutoAdvanceProperty();
            Model.ResetModifyProperty();
            Model.ResetReplaceProperty();
            Model.IsShowCancelButton = false;

            GraphBase curGraph = this.DrawingCanvas.GetSelectGraph();
            MaskGraphMultiPolygon multi = curGraph as MaskGraphMultiPolygon;
            MaskGraphDropper dropper = curGraph as MaskGraphDropper;
            MaskGraphFace face = curGraph as MaskGraphFace;
          
            if (null == dropper && null == multi && null == face)
            {
                return;
            }

            if (null != dropper)
            {
                dropper.IsInAutoAdvanceMode = false;
                dropper.IsInModifyMode = false;
                dropper.IsInReplaceMode = false;
                dropper.AsynToProperty();
            }
            else if (null != multi)
            {
                multi.IsInAutoAdvanceMode = false;
                multi.IsInModifyMode = false;
                multi.IsInReplaceMode = false;
                multi.AsynToProperty(false, true, true, false, false);
            }
            else if (null != face)
            {
                face.IsInModifyMode = false;
                face.IsInReplaceMode = false;
                face.AsynToProperty();
            }
            this.AsynGraphToEffect();
        }

        /// <summary>
        /// Removes a selected face that is not yet complete. isNeedSync false skips the effect sync
        /// for callers that create a face, and sync, right after.
        /// </summary>
        private void RemoveNotCompleteFace(bool isNeedSync = true)
        {
            if (null == this.DrawingCanvas)
            {
                return;
            }
            MaskEditorModel Model = this.DataContext as MaskEditorModel;

            GraphBase curGraph = this.DrawingCanvas.GetSelectGraph();
            MaskGraphFace face = curGraph as MaskGraphFace;
            if (null != face && null != Model && !face.IsCompleteGraph)
            {
                this.DrawingCanvas.RemoveGraphics(face);
                if (isNeedSync)
                {
                    this.AsynGraphToEffect();                   
                }
            }
        }

        /// <summary>
        /// Commits modify mode on a selected, complete face. Face drawing is turned back on, the
        /// model's modify flag is reset, the handles are destroyed, and the face is stored and
        /// synced.
        /// </summary>
        private void FaceModifyEnd()
        {
            if (null == this.DrawingCanvas)
            {
                return;
            }
            GraphBase curGraph = this.DrawingCanvas.GetSelectGraph();
            MaskGraphFace face = curGraph as MaskGraphFace;
            MaskEditorModel Model = this.DataContext as MaskEditorModel;
            if (null != face && null != Model && face.IsCompleteGraph)
            {
                this.DrawingCanvas.SetFaceIgnoreDraw(false);
                Model.ResetModifyProperty();
                face.IsInModifyMode = false;
                face.DestoryHandle();
                face.AsynToProperty();              
                this.AsynGraphToEffect();
            }
        }

        /// <summary>
        /// Captures the original mask of the selected graph, so later changes can be compared or
        /// discarded. A multipolygon always captures. A dropper captures only while modify or
        /// replace is on.
        /// </summary>
        private void GetOriMask()
        {
            if (null == this.DrawingCanvas)
            {
                return;
            }

            GraphBase curGraph = this.DrawingCanvas.GetSelectGraph();
            MaskGraphMultiPolygon multi = curGraph as MaskGraphMultiPolygon;
            MaskGraphDropper dropper = curGraph as MaskGraphDropper;
            MaskEditorModel Model = this.DataContext as MaskEditorModel;
            if (null != multi)
            {
                multi.GetOriMask();
            }
            else if (null != dropper && null != Model)
            {
                if (Model.GetIsReplaceProperty() || Model.GetIsModifyProperty())
                {
                    dropper.GetOriMask();
                }
            }
        }

        /// <summary>
        /// Discards face edits by clearing the model's face contours, destroying the face handles
        /// and refreshing the face tool. The face graph itself stays.
        /// </summary>
        private void FaceDiscardEnd()
        {
            if (null == this.DrawingCanvas)
            {
                return;
            }

            MaskEditorModel Model = this.DataContext as MaskEditorModel;
            GraphBase curGraph = this.DrawingCanvas.GetSelectGraph();
            MaskGraphFace face = curGraph as MaskGraphFace;
            if (null != face && null != Model)
            {
                Model.ClearFaceContours();
                face.DestoryHandle();
                Model.RefreshFaceTool(true);
            }
        }

        /// <summary>
        /// A brush graph being discarded is removed entirely from the canvas.
        /// </summary>
        private void BrushDiscardEnd()
        {
            if (null == this.DrawingCanvas)
            {
                return;
            }
            MaskEditorModel Model = this.DataContext as MaskEditorModel;
            GraphBase curGraph = this.DrawingCanvas.GetSelectGraph();
            MaskGraphBrush brushGraph = curGraph as MaskGraphBrush;

            if (null != brushGraph && null != Model)
            {
                this.DrawingCanvas.RemoveGraphics(brushGraph);
            }
        }

        /// <summary>
        /// Destroys the freehand graph's handles before removing the graph from the canvas.
        /// </summary>
        private void FreehandDiscardEnd()
        {
            if (null == this.DrawingCanvas)
            {
                return;
            }

            GraphBase curGraph = this.DrawingCanvas.GetSelectGraph();
            MaskGraphFreehand freehand = curGraph as MaskGraphFreehand;

            if (null != freehand)
            {
                freehand.DestoryHandle();
                this.DrawingCanvas.RemoveGraphics(freehand);
            }
        }

        /// <summary>
        /// Reverts modify edits on the selected graph. A multipolygon is always reverted and leaves
        /// modify mode only when resetModifyReplace is true. A dropper receives the flag for both
        /// ModifyDiscard arguments. A face is handled only when the flag is true, and that also
        /// requires a model.
        /// </summary>
        private void ModifyDiscardEnd(bool resetModifyReplace)
        {
            if (null == this.DrawingCanvas)
            {
                return;
            }
            GraphBase curGraph = this.DrawingCanvas.GetSelectGraph();
            MaskGraphMultiPolygon multi = curGraph as MaskGraphMultiPolygon;
            MaskGraphDropper dropper = curGraph as MaskGraphDropper;
            MaskGraphFace face = curGraph as MaskGraphFace;
            MaskEditorModel Model = this.DataContext as MaskEditorModel;
            if (null != multi && multi.IsInModifyMode)
            {
                if (resetModifyReplace && null != Model)
                {
                    Model.ResetModifyProperty();
                    multi.IsInModifyMode = false;
                }
                multi.ModifyDiscard();
            }
            else if (null != dropper && dropper.IsInModifyMode)
            {
                dropper.ModifyDiscard(resetModifyReplace, resetModifyReplace);
            }
            else if (null != face && face.IsInModifyMode && resetModifyReplace)
            {
                Model.ResetModifyProperty();
                face.IsInModifyMode = false;
                face.AsynToProperty();
            }
        }

        /// <summary>
        /// Cancels a replace on the graph being edited. Replace and auto-advance are reset in the
        /// model with false, and the graph's flags are cleared. A multipolygon is stored again,
        /// while a dropper is reverted through ModifyDiscard.
        /// </summary>
        private void ReplaceCancelEnd()
        {
            if (null == this.DrawingCanvas)
            {
                return;
            }
            MaskEditorModel Model = this.DataContext as MaskEditorModel;

            int index = -1;
            MaskGraphMultiPolygon multi = this.DrawingCanvas.GetCurEditGraph(ref index) as MaskGraphMultiPolygon;
            MaskGraphDropper dropper = this.DrawingCanvas.GetCurEditGraph(ref index) as MaskGraphDropper;
           
            if (null != multi && multi.IsInReplaceMode && null != Model && -1 != index)
            {
                Model.ResetAutoAdvanceProperty(false);
                Model.ResetReplaceProperty(false);
                multi.IsInAutoAdvanceMode = false;
                multi.IsInReplaceMode = false;
                multi.AsynToProperty(false, true, true, false, false);             
            }
            else if (null != dropper && dropper.IsInReplaceMode && null != Model)
            {
                Model.ResetAutoAdvanceProperty(false);
                dropper.IsInAutoAdvanceMode = false;
                Model.ResetReplaceProperty(false);
                dropper.ModifyDiscard(false, true); 
            }
        }

        /// <summary>
        /// Discards a replace. The edited graph is selected first, so the discard acts on it. With
        /// resetModifyReplace, replace mode is left. Otherwise the model's replace flag is reset
        /// with true so the replace continues. The graph is then stored or reverted.
        /// </summary>
        private void ReplaceDiscardEnd(bool resetModifyReplace)
        {
            if (null == this.DrawingCanvas)
            {
                return;
            }
            MaskEditorModel Model = this.DataContext as MaskEditorModel;

            int index = -1;
            this.DrawingCanvas.GetCurEditGraph(ref index);
            this.DrawingCanvas.SelectGraph(index);
            GraphBase curGraph = this.DrawingCanvas.GetSelectGraph();
            MaskGraphMultiPolygon multi = curGraph as MaskGraphMultiPolygon;
            MaskGraphDropper dropper = curGraph as MaskGraphDropper;
            if (null != multi && multi.IsInReplaceMode && null != Model)
            {
                if (resetModifyReplace)
                {
                    Model.ResetReplaceProperty();
                    multi.IsInReplaceMode = false;
                }
                else
                {
                    Model.ResetReplaceProperty(true);
                }
                multi.AsynToProperty(false, true, true, false, false);
            }
            else if (null != dropper && dropper.IsInReplaceMode && null != Model)
            {
                if (!resetModifyReplace)
                {
                    Model.ResetReplaceProperty(true);
                }
                else
                {
                    Model.ResetReplaceProperty();
                }
                
                dropper.ModifyDiscard(false, resetModifyReplace);
               
            }
        }

        /// <summary>
        /// Removes only a new dropper. A dropper in modify or replace mode is kept for
        /// ModifyDiscardEnd or ReplaceDiscardEnd to revert.
        /// </summary>
        private void DropDiscardEnd()
        {
            if (null == this.DrawingCanvas)
            {
                return;
            }

            MaskEditorModel Model = this.DataContext as MaskEditorModel;
            GraphBase curGraph = this.DrawingCanvas.GetSelectGraph();
            MaskGraphDropper dropper = curGraph as MaskGraphDropper;

            if (null != dropper && null != Model && !dropper.IsInModifyMode 
                && !dropper.IsInReplaceMode)
            {
                this.DrawingCanvas.RemoveGraphics(dropper);
            }
        }

        /// <summary>
        /// Highlights, or clears the highlight of, the dropper region under the mouse position on
        /// the canvas.
        /// </summary>
        private void DropHighLight( bool isShiftDown)
        {
            MaskDrawingCanvas canvas = this.DrawCanvas as MaskDrawingCanvas;
            GraphBase curGraph = canvas.GetSelectGraph();
            MaskGraphDropper dropper = curGraph as MaskGraphDropper;
            if (null != dropper)
            {
                Point cursor = System.Windows.Input.Mouse.GetPosition(canvas);
                dropper.HighLightDrop(cursor, isShiftDown);
            }
        }

        /// <summary>
        /// Disables all groups while the active tool is still drawing an unfinished graph of its
        /// own kind. The raw indices follow InitTools: 3 vector, 4 brush, 6 dropper, 11 freehand,
        /// 13 face. With brush, dropper, magic (8), eraser (10) or freehand active on a
        /// multipolygon or dropper in modify or replace, groups are disabled with the second
        /// argument true. Every other case enables them.
        /// </summary>
        private void RefreshGroupState()
        {
            MaskGraphDropper dropper = this.DrawingCanvas.GetSelectGraph() as MaskGraphDropper;
            MaskGraphBrush brush = this.DrawingCanvas.GetSelectGraph() as MaskGraphBrush;
            MaskGraphVector vector = this.DrawingCanvas.GetSelectGraph() as MaskGraphVector;
            MaskGraphFace face = this.DrawingCanvas.GetSelectGraph() as MaskGraphFace;
            MaskGraphFreehand freehand = this.DrawingCanvas.GetSelectGraph() as MaskGraphFreehand;
            MaskGraphMultiPolygon multi = this.DrawingCanvas.GetSelectGraph() as MaskGraphMultiPolygon;
            MaskEditorModel Model = this.DataContext as MaskEditorModel;
            if (null == Model)
            {
                return;
            }


            if (4 == this.CurToolIndex && null != brush && !brush.IsCompleteGraph )
            {               
                Model.EnableAllGroup(false);
            }
            else if (6 == this.CurToolIndex && null != dropper && !dropper.IsCompleteGraph)
            {               
                Model.EnableAllGroup(false);
            }
            else if (3 == this.CurToolIndex && null != vector && !vector.IsCompleteGraph)
            {               
                Model.EnableAllGroup(false);
            }
            else if (13 == this.CurToolIndex && null != face && !face.IsCompleteGraph)
            {              
                Model.EnableAllGroup(false);
            }
            else if (11 == this.CurToolIndex && null != freehand && !freehand.IsCompleteGraph)
            {                
                Model.EnableAllGroup(false);
            }
            else if (4 == this.CurToolIndex || 6 == this.CurToolIndex || 10 == this.CurToolIndex || 8 == this.CurToolIndex || 11 == this.CurToolIndex)
            {
                if ((null != multi && (multi.IsInModifyMode || multi.IsInReplaceMode)) || (null != dropper && (dropper.IsInModifyMode || dropper.IsInReplaceMode)))
                {                    
                    Model.EnableAllGroup(false, true);
                }
                else
                {                  
                    Model.EnableAllGroup(true);               
                }
            }
            else
            {
                Model.EnableAllGroup(true);
            }
        }

        private void DisableGroup()
        {

        }

        /// <summary>
        /// The tool index is the position in _tools, kept in step by InitToolSelector.
        /// </summary>
        public int CurToolIndex
        {
            get
            {
                return _curToolIndex;
            }
            set
            {
                if (_curToolIndex != value)
                {
                    _curToolIndex = value;
                    
                }
            }
        }

        /// <summary>
        /// Passes the model's brush radius to the brush and refreshes its cursor. This only takes
        /// effect when the brush is the active tool.
        /// </summary>
        private void SetBrushToolRadius()
        {
            MaskEditorModel Model = this.DataContext as MaskEditorModel;
            if (null == Model)
            {
                return;
            }
            MaskDrawToolBrush tool = this._tools[_curToolIndex] as MaskDrawToolBrush;
            if (null != tool)
            {
                tool.BrushRadius = (int)Model.BrushRadius;
                tool.SetCursor(this.DrawCanvas);
            }
        }

        /// <summary>
        /// The eraser gets half of the model's EraserRadius, cut to an int, and its cursor is
        /// refreshed. This only happens when the eraser is active.
        /// </summary>
        private void SetEraserToolRadius()
        {
            MaskEditorModel Model = this.DataContext as MaskEditorModel;
            if (null == Model)
            {
                return;
            }
            MaskDrawToolEraser tool = this._tools[_curToolIndex] as MaskDrawToolEraser;
            if (null != tool)
            {
                tool.EraserRadius =(int)(Model.EraserRadius/2);            
                tool.SetCursor(this.DrawCanvas);
            }
        }

        /// <summary>
        /// The dropper tolerance is set only when the dropper is the active tool.
        /// </summary>
        private void SetDropToolTolerance()
        {
            MaskEditorModel Model = this.DataContext as MaskEditorModel;
            if (null == Model)
            {
                return;
            }

            MaskDrawToolDropper tool = this._tools[_curToolIndex] as MaskDrawToolDropper;
            if (null != tool)
            {
                tool.DropTolerance = (int)Model.DropTolerance;
            }
        }

        /// <summary>
        /// Inverts the selected mask. A freehand graph must be committed first. Save commits it,
        /// and any other answer leaves the mask as it was. Then a brush, multipolygon or dropper is
        /// inverted and synced. For a dropper, the inverted data is registered as a new static
        /// source.
        /// </summary>
        private void InvertMask()
        {
            MaskDrawingCanvas canvas = this.DrawCanvas as MaskDrawingCanvas;
            if (null == canvas)
            {
                return;
            }
            GraphBase curGraph = canvas.GetSelectGraph();
            if (curGraph is MaskGraphFreehand)
            {
                MaskEditor_AskSaveRasterShapeChangesDlg dlg = new MaskEditor_AskSaveRasterShapeChangesDlg();
                dlg.ShowDialog();
                if (dlg.RasterShapeSaveMode == RasterShapeSaveEnum.Save)
                {
                    this.FreehandDrawEnd();
                    this.MultiPolygonDrawEnd();
                }
                else
                {
                    return;
                }
            }
            // Read again because committing the freehand may have changed which graph is selected.
            curGraph = canvas.GetSelectGraph();
            MaskGraphBrush brushGraph = curGraph as MaskGraphBrush;
            if (null != brushGraph)
            {
                brushGraph.InvertBrushMask();
                this.AsynGraphToEffect();
                return;
            }
            MaskGraphMultiPolygon multiGraph = curGraph as MaskGraphMultiPolygon;
            if (null != multiGraph)
            {             
                multiGraph.Invert();
                this.AsynGraphToEffect();
                return;
            }
            MaskGraphDropper dropper = curGraph as MaskGraphDropper;
            if (null != dropper)
            {
                dropper.InvertDropperMask();

                Guid id = Guid.Empty;
                byte[] data = null;
                dropper.GetStaticSource(ref id, ref data);
                this.SetStaticSource(dropper, id, data);

                this.AsynGraphToEffect();
            }         
        }

        /// <summary>
        /// The model's aspect goes to both the rectangle and circle tools, whichever tool is
        /// active.
        /// </summary>
        private void SetToolAspect()
        {
            MaskEditorModel Model = this.DataContext as MaskEditorModel;
            if (null == Model)
            {
                return;
            }

            int rectT =  (int)MaskShapeToolType.Rectangle;
            int circleT = (int)MaskShapeToolType.Circle;
            MaskDrawToolRectangle rTool 
                = this._tools[rectT] as MaskDrawToolRectangle;
            if (null != rTool)
            {
                rTool.RectangleAspect = Model.Aspect;
            }

            MaskDrawToolCircle cTool 
                = this._tools[circleT] as MaskDrawToolCircle;
            if (null != cTool)
            {
                cTool.CircleAspect = Model.Aspect ;
            }
        }

        /// <summary>
        /// Reads a Double parameter from iop at the canvas position. iop's Duration is set to the
        /// canvas duration first, so interpolation uses the same time range. A null property, a
        /// missing parameter, a null value or a non-Double type all return defaultV.
        /// </summary>
        private double GetCanvasParamValue( IOperatorProperty iop, int id, double defaultV)
        {
            if (null == iop)
            {
                return defaultV;
            }
            iop.Duration = this.DrawingCanvas.EffectDuraiont;
            IParameter param = iop.GetParameter(id);
            if (null == param)
            {
                return defaultV;
            }

            ParameterValue value = param.InterpolatedValue(this.DrawingCanvas.EffectPosition);
            if (null == value)
            {
                return defaultV;
            }

            if (value.ValueType == ParameterType.Double)
            {
                return (value as TypedParameterValue<Double>).Value;
            }

            return defaultV;
        }

        /// <summary>
        /// A new draw target resyncs the effect time, reapplies the mask visibility and rebuilds
        /// the graphs, so the canvas matches the model straight away.
        /// </summary>
        public override IDrawSource DrawTarget
        {
            get
            {
                return base.DrawTarget;
            }

            set
            {
                base.DrawTarget = value;
                MaskEditorModel Model = this.DataContext as MaskEditorModel;
                SyncTime();
                if (null != Model)
                {
                    OnShowMask(Model.IsShowMask);
                }
                OnRefreshShapes();
            }
        }

        protected MaskDrawingCanvas DrawingCanvas
        {
            get
            {
                return this.DrawCanvas as MaskDrawingCanvas;
            }
        }

        public bool MouseDownOnCanvas
        {
            get
            {
                return _mouseDownOnCanvas;
            }
        }

        /// <summary>
        /// Drops the import button's context menu. MaskShape_Click opens ImportMenu itself instead.
        /// </summary>
        private void ImportBtn_Initialized(object sender, EventArgs e)
        {
            StateButton importButton = sender as StateButton;
            importButton.ContextMenu = null;            
        }

        /// <summary>
        /// Choosing to import an object or a shape sets the import type and shows the import media
        /// panel. Each handler uses the model without a null check.
        /// </summary>
        private void ImportObject_Click(object sender, RoutedEventArgs e)
        {
            MaskEditorModel Model = DataContext as MaskEditorModel;
            Model.CurImportType = MaskEditorModel.MaskImportType.Object;
            Model.IsMaskImportMediaControlVisible = true;            
        }
        private void ImportShape_Click(object sender, RoutedEventArgs e)
        {
            MaskEditorModel Model = DataContext as MaskEditorModel;
            Model.CurImportType = MaskEditorModel.MaskImportType.Shape;
            Model.IsMaskImportMediaControlVisible = true;   
        }


        /// <summary>
        /// Opens the context menu of the button's parent Grid to the right of it. It does nothing
        /// when the sender is not a StateButton or its parent is not a Grid.
        /// </summary>
        private void MaskShape_GroupExtendClick(object sender, RoutedEventArgs e)
        {

            StateButton btn = sender as StateButton;
            if (null == btn)
            {
                return;
            }


            Grid grid = btn.Parent as Grid;
            if (null == grid)
            {
                return;
            }

            grid.ContextMenu.PlacementTarget = grid;
            grid.ContextMenu.Placement = PlacementMode.Right;
            grid.ContextMenu.IsOpen = true;

   
        }

        /// <summary>
        /// The tooltip comes from whichever tool the vector group button currently carries.
        /// ChangeVectorShapeButtonIcon raises PropertyChanged after it changes that tool.
        /// </summary>
        public string VectorShapeButtonTooltips
        {
            get
            {
                MaskShapeToolType tool = (MaskShapeToolType)VectorShapeButton.CommandParameter;              
                return GetMaskToolTooltips(tool);
            }
        }

        public string RasterShapeButtonTooltips
        {
            get
            {
                MaskShapeToolType tool = (MaskShapeToolType)RasterShapeButton.CommandParameter;
                return GetMaskToolTooltips(tool);
            }
        }

        /// <summary>
        /// Returns the localized tooltip resource for a tool, or an empty string for tools not
        /// listed here, such as Magic or None.
        /// </summary>
        private string GetMaskToolTooltips(MaskShapeToolType tool)
        {
            string icon = "";
            switch (tool)
            {
                case MaskShapeToolType.Pointer:          
                    icon = (string)FindResource("MaskDrawTools.Tooltips.Selection");
                    break;
                case MaskShapeToolType.Rectangle:
                    icon = (string)FindResource("MaskDrawTools.Tooltips.Rectangle");
                    break;
                case MaskShapeToolType.Circle:
                    icon = (string)FindResource("MaskDrawTools.Tooltips.Circle");
                    break;
                case MaskShapeToolType.Vector:
                    icon = (string)FindResource("MaskDrawTools.Tooltips.Pen");
                    break;
                case MaskShapeToolType.Brush:
                    icon = (string)FindResource("MaskDrawTools.Tooltips.Brush");
                    break;
                case MaskShapeToolType.Gradient:
                    icon = (string)FindResource("MaskDrawTools.Tooltips.Gradient");
                    break;
                case MaskShapeToolType.Dropper:
                    icon = (string)FindResource("MaskDrawTools.Tooltips.MagicWand");
                    break;
                case MaskShapeToolType.Text:
                    icon = (string)FindResource("MaskDrawTools.Tooltips.Text");
                    break;
                case MaskShapeToolType.Import:
                    icon = (string)FindResource("MaskDrawTools.Tooltips.Import");
                    break;
                case MaskShapeToolType.Eraser:
                     icon = (string)FindResource("MaskDrawTools.Tooltips.Eraser");
                    break;
                case MaskShapeToolType.Freehand:
                    icon = (string)FindResource("MaskDrawTools.Tooltips.Freehand");
                    break;
                case MaskShapeToolType.ObjectMask:
                    icon = (string)FindResource("MaskDrawTools.Tooltips.Object");
                    break;
                case MaskShapeToolType.Face:
                    icon = (string)FindResource("MaskDrawTools.Tooltips.Face");
                    break;                
            }
            return icon;
        }
        /// <summary>
        /// Handles a vector menu entry: closes the menu, moves the picked tool and its icon onto
        /// the main vector button, and then passes the click on with the entry as sender, so its
        /// CommandParameter chooses the tool. It acts only when State is 0.
        /// </summary>
        private void MaskShape_VectorGroupButtonClick(object sender, RoutedEventArgs e)
        {
            StateButton sBtn = sender as StateButton;
            if (null == sBtn)
            {
                return;
            }

            

            if (0 == sBtn.State)
            {            
                MaskShapeToolType tool = (MaskShapeToolType)sBtn.CommandParameter;               
                VectorShapeMenu.IsOpen = false;
  

                Geometry geometry = GetMaskToolIconGeometry(tool);
                if (null != geometry)
                {
                    this.VectorShapeButton.CommandParameter = sBtn.CommandParameter;
                    this.VectorShapeButton.StateDefaultIcon = geometry;
                    this.VectorShapeButton.StateChangeIcon = geometry;
                    OnPropertyChanged("VectorShapeButtonTooltips");
                }

                MaskShape_Click(sender, e);
            }        
        }

        /// <summary>
        /// Raster counterpart: closes the menu, moves the tool and icon onto the raster button, and
        /// forwards the click when State is 0.
        /// </summary>
        private void MaskShape_RasterGroupButtonClick(object sender, RoutedEventArgs e)
        {                    
            StateButton sBtn = sender as StateButton;
            if (null == sBtn)
            {
                return;
            }
            if (0 == sBtn.State)
            {
              
                MaskShapeToolType tool = (MaskShapeToolType)sBtn.CommandParameter;
                RasterShapeMenu.IsOpen = false;
                ChangeRasterShapeButtonIcon(tool);
                
                MaskShape_Click(sender, e);
            }
        }
        /// <summary>
        /// Maps a tool to its icon geometry resource. Tools not listed return null, and the callers
        /// then leave the button unchanged.
        /// </summary>
        private Geometry GetMaskToolIconGeometry(MaskShapeToolType tool)
        {
            Geometry geometry = null;
            switch (tool)
            {
                case MaskShapeToolType.Pointer:
                    geometry = (Geometry)FindResource("Skin_Select_Geometry");
                    break;
                case MaskShapeToolType.Rectangle:
                    geometry = (Geometry)FindResource("Skin_Rect_Geometry");
                    break;
                case MaskShapeToolType.Circle:
                    geometry = (Geometry)FindResource("Skin_Ellip_Geometry");
                    break;
                case MaskShapeToolType.Vector:
                    geometry = (Geometry)FindResource("Skin_MaskVectorTool_Geometry");
                    break;
                case MaskShapeToolType.Brush:
                    geometry = (Geometry)FindResource("Skin_MaskBrushTool_Geometry");
                    break;
                case MaskShapeToolType.Gradient:
                    geometry = (Geometry)FindResource("Skin_MaskGradidentTool_Geometry");
                    break;
                case MaskShapeToolType.Dropper:
                    geometry = (Geometry)FindResource("Skin_MaskDropTool_Geometry");
                    break;
                case MaskShapeToolType.Text:
                    geometry = (Geometry)FindResource("Skin_Text_Geometry");
                    break;
                case MaskShapeToolType.Import:
                    geometry = (Geometry)FindResource("Skin_ImportMaskFile_Geometry");
                    break;
                case MaskShapeToolType.Eraser:
                    geometry = (Geometry)FindResource("Skin_MaskEraserTool_Geometry");
                    break;
                case MaskShapeToolType.Freehand:
                    geometry = (Geometry)FindResource("Skin_MaskFreehandTool_Geometry");
                    break;
                case MaskShapeToolType.ObjectMask:
                    geometry = (Geometry)FindResource("Skin_Shape_Geometry");
                    break;
                case MaskShapeToolType.Face:
                    geometry = (Geometry)FindResource("Skin_MaskFaceTool_Geometry");
                    break;
            }
            return geometry;
        }

        /// <summary>
        /// Each press restarts the long-press timer with the 500 ms interval. If the button is
        /// still held when it ticks, the vector shape menu opens.
        /// </summary>
        private void OnVectorShapeButtonPreviewLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_vectorShapeButtonLongPressTimer == null)
            {
                _vectorShapeButtonLongPressTimer = new DispatcherTimer();
            }

            _vectorShapeButtonLongPressTimer.Stop();
            _isLongPressVectorShapeButton = false;
            _vectorShapeButtonLongPressTimer.Interval = TimeSpan.FromMilliseconds(_longPressTime);
            _vectorShapeButtonLongPressTimer.Tick += Tick_VectorGroupButtonLongPress;
            _vectorShapeButtonLongPressTimer.Start();
        }

        /// <summary>
        /// Stops the timer so the menu opens once per press, to the right of the extend grid.
        /// </summary>
        private void Tick_VectorGroupButtonLongPress(Object sender, EventArgs e)
        {
            _isLongPressVectorShapeButton = true;
            _vectorShapeButtonLongPressTimer.Stop();

            _isLongPressVectorShapeButton = false;

            this.VectorShapeMenu.PlacementTarget = this.VectorShapeExtendGrid;
            this.VectorShapeMenu.Placement = PlacementMode.Right;
            this.VectorShapeMenu.IsOpen = true;
        }
        /// <summary>
        /// Stopping the timer on Click stops a short press, released before the delay, from also
        /// opening the menu.
        /// </summary>
        private void MaskShape_VectorShapeButton_Click(object sender, RoutedEventArgs e)
        {
            if (null != _vectorShapeButtonLongPressTimer)
            {
                _vectorShapeButtonLongPressTimer.Stop();
            }
            MaskShape_Click(sender, e);

        }

        /// <summary>
        /// Raster counterpart of the vector long-press start. It restarts the timer on every press.
        /// </summary>
        private void OnRasterShapeButtonPreviewLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_rasterShpeButtonLongPressTimer == null)
            {
                _rasterShpeButtonLongPressTimer = new DispatcherTimer();
            }

            _rasterShpeButtonLongPressTimer.Stop();
            _isLongPressRasterShapeButton = false;
            _rasterShpeButtonLongPressTimer.Interval = TimeSpan.FromMilliseconds(_longPressTime);
            _rasterShpeButtonLongPressTimer.Tick += Tick_RasterGroupButtonLongPress;
            _rasterShpeButtonLongPressTimer.Start();
        }

        /// <summary>
        /// Opens the raster shape menu once per long press, to the right of the raster extend grid.
        /// </summary>
        private void Tick_RasterGroupButtonLongPress(Object sender, EventArgs e)
        {
            _isLongPressRasterShapeButton = true;
            _rasterShpeButtonLongPressTimer.Stop();

            _isLongPressRasterShapeButton = false;

            this.RasterShapeMenu.PlacementTarget = this.RasterShapeExtendGrid;
            this.RasterShapeMenu.Placement = PlacementMode.Right;
            this.RasterShapeMenu.IsOpen = true;
        }

        /// <summary>
        /// Stops the raster timer so a quick click only chooses the tool.
        /// </summary>
        private void MaskShape_RasterShape_Click(object sender, RoutedEventArgs e)
        {
            if (null != _rasterShpeButtonLongPressTimer)
            {
                _rasterShpeButtonLongPressTimer.Stop();
            }
            MaskShape_Click(sender, e);
        }

        /// <summary>
        /// Puts the tool, its icon and its tooltip onto the raster group button. When the tool has
        /// no icon, nothing changes.
        /// </summary>
        private void ChangeRasterShapeButtonIcon(MaskShapeToolType type)
        {
            Geometry geometry = GetMaskToolIconGeometry(type);
            if (null != geometry)
            {
                this.RasterShapeButton.CommandParameter = type;
                this.RasterShapeButton.StateDefaultIcon = geometry;
                this.RasterShapeButton.StateChangeIcon = geometry;
                OnPropertyChanged("RasterShapeButtonTooltips");
            }
        }

        /// <summary>
        /// Puts the tool, its icon and its tooltip onto the vector group button. When the tool has
        /// no icon, nothing changes.
        /// </summary>
        private void ChangeVectorShapeButtonIcon(MaskShapeToolType type)
        {
            
            Geometry geometry = GetMaskToolIconGeometry(type);
            if (null != geometry)
            {
                this.VectorShapeButton.CommandParameter = type;
                this.VectorShapeButton.StateDefaultIcon = geometry;
                this.VectorShapeButton.StateChangeIcon = geometry;
                OnPropertyChanged("VectorShapeButtonTooltips");
            }
        }
    }
}
