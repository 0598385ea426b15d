/*
 * Hosts the mask-editing preview: a MaskPreviewControl whose DataContext is this view, so its
 * bindings read the properties below. CreateChildViews adds the nested inlay, ruler and transport
 * views and hooks size changes. Initialize subscribes to the base player model and the mask model.
 * Player events for position, playback and size then refresh the pip canvas, mask object
 * parameters and draw canvas. The zoom chosen in the transport view feeds the preview sizing
 * properties, which RefreshPreviewSize raises together. The view also handles undocking, deleting
 * a polygon handle from the context menu, and fetching a cached frame for the dropper.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.LocalizationTools;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.EditorComponents.Util.FloatWindow;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using ICommand = System.Windows.Input.ICommand;
using IWin32Window = System.Windows.Forms.IWin32Window;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class MaskPreviewView : GenericPreviewView
    {
        /// <summary>
        /// Created in the constructor and never replaced, so every member below can use it without
        /// a null check.
        /// </summary>
        protected MaskPreviewControl _myUserControl;
        /// <summary>
        /// Caches the "cannot preview" message per DBAssetTypeName, including fallbacks, so each
        /// type's localization lookup runs once.
        /// </summary>
        private Dictionary<string, string> _cannotPreviewStringsMap = new Dictionary<string, string>();

        private IBasePlayerModel _playerModel;
        private BasePlayerView _basePlayerView;
        /// <summary>
        /// Stays 32 until SetTabPanelHeightFromTabControl finds a real header panel to measure.
        /// </summary>
        private double _tabPanelHeight = 32;
        private double _fitZoom = 1.0;
        /// <summary>
        /// Receives the bitmap for GetMaskShapeObjetcDropperImage; the request fills it and the
        /// result is read back from it.
        /// </summary>
        private DelayLoadedMrThumbnail _ict = new DelayLoadedMrThumbnail();

        /// <summary>
        /// Index of the polygon handle under the last right-click, or -1 for none; the delete
        /// command reads it and resets it.
        /// </summary>
        public int _rightHitHandle = -1;

        public MaskPreviewView()
        {
            _myUserControl = new MaskPreviewControl();
            // Bindings in the control resolve against this view, which is why the view raises
            // OnPropertyChanged for computed properties such as PreviewGridWidth.
            _myUserControl.DataContext = this;
            _myUserControl.Loaded += new RoutedEventHandler(UserControl_Loaded);
            _myUserControl.Unloaded += new RoutedEventHandler(UserControl_UnLoaded);

            _cannotPreviewGenericString = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.MovieEditorComponents.SourcePreviewItemNotPreviewble");
            _myUserControl.DrawCanvasContextMenu.Closed += DrawCanvasContextMenuOnClosed;

            // The can-execute check depends on _rightHitHandle and the selected graph, both of
            // which change outside the command.
            _deleteMultiplygonHandleCommand = new ModelCommand(this.ExecuteDeleteMultiplygonHandleCommand, this.CanExecuteDeleteMultiplygonHandleCommand);
        }

        public override FrameworkElement UIElement
        {
            get { return _myUserControl; }
        }

        public IBasePlayerModel PlayerModel
        {
            get { return _playerModel; }
        }

        /// <summary>
        /// Loaded can fire more than once for the same control, and UserControl_UnLoaded removes
        /// the handler, so the two stay paired.
        /// </summary>
        void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (MaskModel != null)
            {
                MaskModel.PropertyChanged += new PropertyChangedEventHandler(OnMaskEditorModelPropertyChanged);
            }
        }

        void UserControl_UnLoaded(object sender, RoutedEventArgs e)
        {
            if (MaskModel != null)
            {
                MaskModel.PropertyChanged -= OnMaskEditorModelPropertyChanged;
            }
        }

        /// <summary>
        /// Handles mask model changes that affect the control's own layout and tooltips; the
        /// mask-graph handling is in OnMaskModelPropertyChanged.
        /// </summary>
        protected virtual void OnMaskEditorModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsMaskToolsVis")
            {
                SetTabPanelHeightFromTabControl();
            }
            if (e.PropertyName == "IsTrackButtonEnable")
            {
                // When tracking is enabled, each of the five track buttons gets its own tooltip
                // resource; when disabled, all five share one tooltip.
                if (MaskModel.IsTrackButtonEnable)
                {
                    var tip = Application.Current.FindResource("MaskEditor.Effect.MotionTrackBackward").ToString();
                    _myUserControl.MotionTrackBackwardButton.ToolTip = tip;

                    tip = Application.Current.FindResource("MaskEditor.Effect.MotionTrackBackwardStep").ToString();
                    _myUserControl.MotionTrackBackwardStepButton.ToolTip = tip;

                    tip = Application.Current.FindResource("MaskEditor.Effect.MotionTrackBoth").ToString();
                    _myUserControl.MotionTrackBothButton.ToolTip = tip;

                    tip = Application.Current.FindResource("MaskEditor.Effect.MotionTrackForwardStep").ToString();
                    _myUserControl.MotionTrackForwardStepButton.ToolTip = tip;

                    tip = Application.Current.FindResource("MaskEditor.Effect.MotionTrackForward").ToString();
                    _myUserControl.MotionTrackForwardButton.ToolTip = tip;
                }
                else
                {
                    var tip = Application.Current.FindResource("MaskEditor.Effect.MotionTrackDisable").ToString();

                    _myUserControl.MotionTrackBackwardButton.ToolTip = tip;
                    _myUserControl.MotionTrackBackwardStepButton.ToolTip = tip;
                    _myUserControl.MotionTrackBothButton.ToolTip = tip;
                    _myUserControl.MotionTrackForwardStepButton.ToolTip = tip;
                    _myUserControl.MotionTrackForwardButton.ToolTip = tip;
                }
            }
        }

        /// <summary>
        /// Finds the ancestor TabControl and measures the "HeaderPanel" part of its template; if
        /// either is missing, TabPanelHeight keeps its last value.
        /// </summary>
        public void SetTabPanelHeightFromTabControl()
        {
            var tabControl = VisualTree.FindParent<TabControl>(_myUserControl);
            if (tabControl != null)
            {
                var tabPanel = tabControl.Template.FindName("HeaderPanel", tabControl) as TabPanel;
                if (tabPanel != null)
                {
                    TabPanelHeight = tabPanel.ActualHeight;
                }
            }
        }
  
        /// <summary>
        /// Finds the player view again instead of using _playerModel, then detaches the same
        /// handler that Initialize attached before the base shutdown runs.
        /// </summary>
        public override void Shutdown()
        {
            IView childView = FindView("BasePlayer", true);
            IBasePlayerModel sourceModel = (childView == null ? null : childView.Model as IBasePlayerModel);
            if (sourceModel != null)
            {
                sourceModel.PropertyChanged -= OnPlayerModelPropertyChanged;
            }
            // Clearing the delegate and the command drops their references, so this view no longer
            // holds outside callbacks after shutdown.
            GetSourcePreviewData = null;
            _insertToTimelineCommand = null;

            base.Shutdown();
        }

        public override string ViewName
        {
            get { return "MaskPreviewView"; }
        }

        public override void CreateChildViews()
        {
            base.CreateChildViews();

            // Each nested view is optional: if ModelViewManager returns null for a hint, that slot
            // stays unset.
            IView view = ModelViewManager.GetView(GenericPreviewModel, new MvViewHint(MvExpertLevel.Normal, "Inlay"));
            if (view != null)
            {
                AddNestedView(view);
                InlayView = view;
                // Scrub zoom on the wave preview is turned off only when the inlay view exists.
                GenericPreviewModel.EnableWavePreviewScrubZoom = false;
            }

            view = ModelViewManager.GetView(GenericPreviewModel, new MvViewHint(MvExpertLevel.Normal, "Timeline"));

            if (view != null)
            {
                AddNestedView(view);
                TransportRulerView = view;
            }

            view = ModelViewManager.GetView(GenericPreviewModel, new MvViewHint(MvExpertLevel.Normal, "MaskTransportView"));

            if (view != null)
            {
                AddNestedView(view);
                // Zoom selection changes arrive through this subscription and drive FitZoom and
                // the preview size refresh.
                view.PropertyChanged += OnTransportPropertyChanged;
                TransportView = view;
            }

            // The transport parts stay hidden until an asset is loaded; OnModelPropertyChanged
            // turns them on later when IsAssetLoaded changes.
            IsTransportPartsVisible = IsTransportPartsVisible && IsSourceSelected;

            // Both the preview grid and the player's element feed the same handler, so the overlay
            // geometry is recomputed when either one resizes.
            _myUserControl.previewGrid.SizeChanged += BasePlayerViewUIElement_SizeChanged;
            IView childView = FindView("BasePlayer", true);
            BasePlayerView basePlayerView = childView as BasePlayerView;
            if (basePlayerView != null)
            {
                _basePlayerView = basePlayerView;
                if (basePlayerView.UIElement != null)
                {
                    basePlayerView.UIElement.SizeChanged += new SizeChangedEventHandler(BasePlayerViewUIElement_SizeChanged);
                }
            }
        }

        /// <summary>
        /// Raises the three overlay geometry properties so bindings re-read them from the inlay's
        /// current layout.
        /// </summary>
        private void BasePlayerViewUIElement_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            OnPropertyChanged("PreviewUIElementWidth");
            OnPropertyChanged("PreviewUIElementHeight");
            OnPropertyChanged("PreviewUIElementMargin");
        }

        /// <summary>
        /// Gives the offset of the inlay's first child (the displayed frame) inside previewGrid, so
        /// an overlay placed with this margin lines up with the video; with no player view, no
        /// BasePlayerControl or no child, it returns a zero margin.
        /// </summary>
        public Thickness PreviewUIElementMargin
        {
            get 
            {
                if (_basePlayerView != null)
                {
                    BasePlayerControl basePlayerControl = _basePlayerView.UIElement as BasePlayerControl;
                    if (basePlayerControl != null)
                    {
                        BraverenInlay inlay = basePlayerControl.GetInlay();
                        if (inlay.Children != null && inlay.Children.Count > 0)
                        {
                            // TranslatePoint maps the child's origin (0,0) into previewGrid
                            // coordinates; for example, a frame centred with 40 px of letterbox at
                            // the top gives Thickness(0, 40, 0, 0).
                            Point p = inlay.Children[0].TranslatePoint(new Point(), _myUserControl.previewGrid);
                            return new Thickness(p.X, p.Y, 0, 0);
                        }
                    }
                }

                return new Thickness();
            }
        }

        /// <summary>
        /// Actual rendered width of the inlay's first child, or 0 when there is no such child; the
        /// height property below works the same way.
        /// </summary>
        public double PreviewUIElementWidth
        {
            get 
            {
                if (_basePlayerView != null)
                {
                    BasePlayerControl basePlayerControl = _basePlayerView.UIElement as BasePlayerControl;
                    if (basePlayerControl != null)
                    {
                        BraverenInlay inlay = basePlayerControl.GetInlay();
                        if (inlay.Children != null && inlay.Children.Count > 0)
                        {
                            return (inlay.Children[0] as FrameworkElement).ActualWidth;
                        }
                    }
                }

                return 0.0;
            }
        }

        public double PreviewUIElementHeight
        {
            get
            {
                if (_basePlayerView != null)
                {
                    BasePlayerControl basePlayerControl = _basePlayerView.UIElement as BasePlayerControl;
                    if (basePlayerControl != null)
                    {
                        BraverenInlay inlay = basePlayerControl.GetInlay();
                        if (inlay.Children != null && inlay.Children.Count > 0)
                        {
                            return (inlay.Children[0] as FrameworkElement).ActualHeight;
                        }
                    }
                }

                return 0.0;
            }
        }

        /// <summary>
        /// Runs after base initialization so that FindView can see the nested BasePlayer view; the
        /// player model is cached in _playerModel for later sizing and position reads.
        /// </summary>
        public override void Initialize(MVCInfo info)
        {
            base.Initialize(info);
       
            IView childView = FindView("BasePlayer", true);
            IBasePlayerModel basePlayerModel = (childView == null ? null : childView.Model as IBasePlayerModel);
            if (basePlayerModel != null)
            {
                this._playerModel = basePlayerModel;
                basePlayerModel.PropertyChanged += OnPlayerModelPropertyChanged;
            }

            if (MaskModel != null)
            {
                // Removing before adding keeps a single subscription if Initialize runs more than
                // once on the same mask model.
                MaskModel.PropertyChanged -= OnMaskModelPropertyChanged;
                MaskModel.PropertyChanged += OnMaskModelPropertyChanged;
            }
        }

        /// <summary>
        /// Forces a player redraw only while paused, so the displayed frame picks up mask edits;
        /// during playback the next frame does this anyway.
        /// </summary>
        private void ForceRefreshPlayer()
        {
            if (!IsPlayerPlaying)
            {
                if (PlayerModel.Player != null && MaskModel != null)
                {
                    PlayerModel.Player.Refresh(true);
                }
            }                           
        }

        /// <summary>
        /// Ignores every player event while the mask model is inactive, so a hidden mask editor
        /// does no refresh work.
        /// </summary>
        public void OnPlayerModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (MaskModel.IsActive == false)
            {
                return;
            }
            switch (e.PropertyName)
            {              
                case "OriginalSize":
                case "VideoFormat":
                case "IsAssetLoaded":
                    RefreshPreviewSize();
                    break;
                // On each position change the pip canvas, the model's playing flag, the mask
                // object parameters at the new position and the draw canvas rectangle are updated
                // in that order, so the rectangle is drawn from the parameters just refreshed.
                case "Position":
                    RefreshPipCanvas();
                    MaskModel.IsPlayerPlaying = PlayerModel.IsPlaying;
                    MaskModel.RefreshMaskObjectParameter(PlayerModel.Position);
                    _myUserControl._drawCancas.RefreshMaskObjectRect();
                    break;
                case "IsPlaying":
                    {
                        ForceRefreshPlayer();

                        RefreshPipCanvas();
                        // When playback stops, the mask editor's position is resynced to the
                        // player, because RefreshPipCanvas skips its work while playing.
                        if (PlayerModel.IsPlaying == false)
                        {
                            MaskModel.RefreshMaskEditorModelPosition();
                        }
                        MaskModel.IsPlayerPlaying = PlayerModel.IsPlaying;
                        // Raised on the view because IsPlayerPlaying is computed from PlayerModel
                        // and has no change notification of its own.
                        OnPropertyChanged("IsPlayerPlaying");
                    }
                    break;
                default:
                    break;
            }         
        }

        public void OnMaskModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // Switching smart edge makes the selected brush rebuild its working image; other
                // graph types are not affected.
                case "IsSmartEdge":
                    {
                        var graph = _myUserControl._drawCancas.GetSelectGraph();
                        var brush = graph as MaskGraphBrush;
                        if (brush != null)
                        {
                            brush.IsNeedResetWorkImg = true;
                        }
                    }        
                    break;
                case "RefreshPipCanvas":
                    {
                        RefreshPipCanvas();
                    }
                    break;
                default: break;
            }
        }

        /// <summary>
        /// Passes the sequence, mask panel source, 3D property, left and right asset links and
        /// player position to the pip canvas; it returns early while playing or when the canvas or
        /// mask model is missing.
        /// </summary>
        private void RefreshPipCanvas()
        {
            if (_myUserControl._pipCancas == null || MaskModel == null)
            {
                return;
            }

            if (IsPlayerPlaying)
            {
                return;
            }
            IOperatorProperty leftAssetLink = null;
            IOperatorProperty rightAssetLink = null;
            // The two links start as null and are filled by reference; either one may stay null
            // and is passed on as it is.
            MaskModel.GetAssetLinkInfo(ref leftAssetLink, ref rightAssetLink);
            _myUserControl._pipCancas.RefreshPipInfo(MaskModel.Sequence, MaskModel.GetMaskPanelSource(MaskEditorModel.PanelAssetType), MaskModel.Get3DProeprty(), 
                                          leftAssetLink, rightAssetLink, PlayerModel.Position);
        }

        public bool IsPlayerPlaying
        {
            get
            {
                if (PlayerModel == null)
                {
                    return false;
                }
                return PlayerModel.IsPlaying;
            }
        }

        /// <summary>
        /// Turns the transport's selected zoom item into a factor through its Tag, stores it in
        /// FitZoom, and refreshes every sizing property.
        /// </summary>
        public void OnTransportPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "FitZoomSelectedIndex")
            {
                if (TransportView is MaskTransportView)
                {
                    MaskTransportView fitZoomTransport = TransportView as MaskTransportView;
                    var fitZoomEnum = fitZoomTransport.FitZoomComboList[fitZoomTransport.FitZoomSelectedIndex].Tag as FitZoomEnum?;

                    FitZoom = FitZoomEnum2Double(fitZoomEnum.Value);

                    OnPropertyChanged("FitZoomSelectedIndex");
                    RefreshPreviewSize();
                }
            }
        }
        /// <summary>
        /// Raises the sizing properties together, then lets the draw canvas re-layout against the
        /// new size; the properties are raised first so the canvas reads updated values.
        /// </summary>
        public void RefreshPreviewSize()
        {
            OnPropertyChanged("OriginalPreviewSize");

            OnPropertyChanged("PreviewGridWidth");
            OnPropertyChanged("PreviewGridHeight");

            OnPropertyChanged("PreviewScrollBarVis");
            OnPropertyChanged("PreviewContentWidth");
            OnPropertyChanged("PreviewContentHeight");

            _myUserControl._drawCancas.PreviewSizeChanged();
        }

        public override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnModelPropertyChanged(sender, e);

            switch (e.PropertyName)
            {
                case "IsDualMode":
                    OnPropertyChanged("IsDualModeButtonVisible");
                    break;
                case "IsAssetLoaded":
                    OnPropertyChanged("IsSourceSelected");
                    // Transport visibility follows asset loading, overriding the combined value
                    // set in CreateChildViews.
                    IsTransportPartsVisible = IsSourceSelected;
                    break;
                case "DBAssetTypeName":
                    if (Model is IPreviewModelAssetInfo)
                    {
                        var mediaType = (Model as IPreviewModelAssetInfo).DBAssetTypeName;
                        // A known media type gets a type-specific or generic "cannot preview"
                        // message; an empty type shows the nothing-selected message instead.
                        if (!string.IsNullOrEmpty(mediaType))
                        {
                            NoPreviewMessage = GetCannotPreviewMessageFromDB(mediaType);
                        }
                        else
                        {
                            NoPreviewMessage = NothingSelectedMessage;
                        }
                    }

                    break;
                case "IsScrubbing":
                    // Only the start of scrubbing moves focus to the timeline; the end of
                    // scrubbing does nothing here.
                    if (GenericPreviewModel.IsScrubbing)
                    {
                        if (this.MaskModel != null && this.MaskModel.TimelineModel != null)
                            this.MaskModel.TimelineModel.DoFocusOnTimeline = true;
                    }
                    break;
            }
    
        }
    
        public override bool IsFloat
        {
            get
            {
                return base.IsFloat;
            }
            // Before a mode change, the current tool and selected graph are saved to the model's
            // memento and CanDrawEnd is cleared, so drawing state survives the control moving to
            // another host. Only switching to float opens a window; switching back just raises the
            // changed events.
            set
            {
                if (_isFloatMode != value)
                {
                    SaveToolAndSelectGraphDataToModel();
                    SetCanDrawEnd(false);

                    OnPropertyChanging("IsFloat");
           
                    _isFloatMode = value;
                    if (_isFloatMode)
                    {
                        FloatWindow.OpenUndockWindow(this);
                    }

                    OnPropertyChanged("IsFloat");
                }
            }
        }

        public override string FloatTitle
        {
            get
            {
                var title = StringTranslator.GetString("MNS.MovieEditor.Preview.Source.MaskTabDisplayName");
                return title;
            }
            // The title is always the localized mask tab name, so assigned values are ignored.
            set
            {
            }
        }

        /// <summary>
        /// Writes to the MaskEditorModel bound to the tools panel, which may differ from MaskModel;
        /// it does nothing if that DataContext is not a MaskEditorModel.
        /// </summary>
        public void SetCanDrawEnd(bool v)
        {
            if (_myUserControl != null)
            {
                var content = _myUserControl.tools.DataContext as MaskEditorModel;
                if (content != null)
                {
                    content.CanDrawEnd = v;
                }
            }
        }
        //save ToolMemento and selectedGraphMemento data to model doing memento
        private void SaveToolAndSelectGraphDataToModel()
        {
            if (_myUserControl != null)
            {
                var content = _myUserControl.tools.DataContext as MaskEditorModel;
                if (content != null)
                {
                    content.Memento = new ToolMemento(content.ToolSelector, _myUserControl._drawCancas.GetSelectedGraph());
                }
            }
        }

        public ICommand DeleteMultiplygonHandleCommand
        {
            get
            {
                return _deleteMultiplygonHandleCommand;
            }
        }
        
        /// <summary>
        /// Removes the right-clicked handle from the selected multi-polygon, then clears the index
        /// so it cannot be reused, starts the model's asynchronous removal and resyncs the canvas's
        /// graph combination.
        /// </summary>
        protected void ExecuteDeleteMultiplygonHandleCommand(object parameter)
        {
            var graph = _myUserControl._drawCancas.GetSelectGraph();
            var multiplyon = graph as MaskGraphMultiPolygon;
            if (multiplyon == null)
                return;

            multiplyon.RemoveHandle(_rightHitHandle);
            _rightHitHandle = -1;

            MaskModel.DoAsynRemoveHandle();
            _myUserControl._drawCancas.SyncGraphCombination();
        }
        
        /// <summary>
        /// Disabled unless the selected graph is a multi-polygon and that polygon accepts
        /// _rightHitHandle, which is -1 when no handle was hit.
        /// </summary>
        bool CanExecuteDeleteMultiplygonHandleCommand(object parameter)
        {
            var graph = _myUserControl._drawCancas.GetSelectGraph();
            var multiplyon = graph as MaskGraphMultiPolygon;
            if (multiplyon == null)
                return false;

            return multiplyon.CanRemoveHandle(_rightHitHandle);
        }

        /// <summary>
        /// Closing the menu in any way, including without running the command, forgets the hit
        /// handle.
        /// </summary>
        private void DrawCanvasContextMenuOnClosed(object sender, RoutedEventArgs e)
        {
            _rightHitHandle = -1;
        }


        public override bool IsSourcePartsVisible
        {
            get
            {
                return true;
            }
        }
        
        /// <summary>
        /// Hidden unless the preview model provides IFeatureService and reports the DualModeSwitch
        /// feature as enabled.
        /// </summary>
        public override bool IsDualModeButtonVisible
        {
            get
            {
                var featureService = this.GenericPreviewModel as IFeatureService;
                if (featureService == null || featureService.IsFeatureEnabled[PixieFeatureenum.DualModeSwitch.ToString()] == false)
                {
                    return false;
                }

                return true;
            }
        }
        
        public override bool IsSourceSelected
        {
            get { return GenericPreviewModel.IsAssetLoaded; }
        }

        private string _nothingString = null;
        /// <summary>
        /// Loaded on first use and cached; an empty result is looked up again on the next read.
        /// </summary>
        public override string NothingSelectedMessage
        {
            get
            {
                if (string.IsNullOrEmpty(_nothingString))
                {
                    _nothingString = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.MovieEditorComponents.SourcePreviewNothingSelected");
                }

                return _nothingString;
            }
        }

        string _cannotPreviewGenericString;
        /// <summary>
        /// Uses the cached entry when there is one; otherwise it looks up a localization key that
        /// adds "_" plus the type name and falls back to the generic message. For example, a type
        /// with no key of its own gets the generic message, and that message is cached under its
        /// name.
        /// </summary>
        string GetCannotPreviewMessageFromDB(string DBAssetTypeName)
        {
            if (_cannotPreviewStringsMap.ContainsKey(DBAssetTypeName))
            {
                return _cannotPreviewStringsMap[DBAssetTypeName];
            }
            string message = this._cannotPreviewGenericString; //default
            if (LocalizationHelper.ContainsString("Braveren.RenroTia.EditorComponents.MovieEditorComponents.SourcePreviewItemNotPreviewble_" + DBAssetTypeName))
            {
                message = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.MovieEditorComponents.SourcePreviewItemNotPreviewble_" + DBAssetTypeName);
            }
            _cannotPreviewStringsMap[DBAssetTypeName] = message;
            return _cannotPreviewStringsMap[DBAssetTypeName];
        }

        ICommand _insertToTimelineCommand = null;

        ModelCommand _deleteMultiplygonHandleCommand = null;
        public ICommand InsertToTimelineCommand
        {
            get
            {
                return _insertToTimelineCommand;
            }
            // Passes the new command to the transport view before storing it, so the transport's
            // button and this property stay the same command.
            set
            {
                if (_insertToTimelineCommand != value)
                {
                    ISourceTransportView stModel = TransportView as ISourceTransportView;

                    stModel.InsertToTimelineCommand = value;

                    _insertToTimelineCommand = value;
                    OnPropertyChanged("InsertToTimelineCommand");
                }
            }
        }

        public Action<IDataObject> GetSourcePreviewData
        {
            get;
            set;
        }

        public double TabPanelHeight
        {
            get
            {
                return _tabPanelHeight;
            }
            set
            {
                if (_tabPanelHeight != value)
                {
                    _tabPanelHeight = value;

                    OnPropertyChanged("TabPanelHeight");
                }
            }
        }

        /// <summary>
        /// Null whenever Model is not a GenericPreviewModel; many handlers above check for this.
        /// </summary>
        public MaskEditorModel MaskModel
        {
            get
            {
                var model = Model as GenericPreviewModel;
                if (model != null)
                    return model.MaskModel;

                return null;
            }
        }

        /// <summary>
        /// Starts from the full content grid size, then, if the source has a known non-zero size
        /// and pixel aspect, fits the source inside it with its aspect ratio kept. Example: grid
        /// 1000x450 and source 1920x1080 give scaleX 0.521 and scaleY 0.417; the smaller one wins,
        /// giving 800x450.
        /// </summary>
        void GetFitPreviewSize(ref double width, ref double height)
        {
            width = _myUserControl.contentGrid.ActualWidth;
            height = _myUserControl.contentGrid.ActualHeight;

            if (_playerModel != null)
            {
                var originalSize = _playerModel.OriginalSize;
                if ((originalSize.Width == 0.0) || (originalSize.Height == 0.0) || (_playerModel.PixelAspect == 0))
                    return;

                var scaleX = _myUserControl.contentGrid.ActualWidth / (_playerModel.OriginalSize.Width);
                var scaleY = _myUserControl.contentGrid.ActualHeight / (_playerModel.OriginalSize.Height);
                var scale = Math.Min(scaleX, scaleY);

                width = _playerModel.OriginalSize.Width * scale;
                height = _playerModel.OriginalSize.Height * scale;
            }
        }

        /// <summary>
        /// At a fixed zoom the grid is the scaled source or the content area, whichever is larger,
        /// so scrolling has room; at fit (factor -1) it is just the content area. Example: 1920 at
        /// 200% in an 800 px area gives 3840.
        /// </summary>
        public double PreviewGridWidth
        {
            get
            {
                MaskTransportView fitZoomTransport = TransportView as MaskTransportView;
                var fitZoomEnum = fitZoomTransport.FitZoomComboList[fitZoomTransport.FitZoomSelectedIndex].Tag as FitZoomEnum?;
                double fitZoom = FitZoomEnum2Double(fitZoomEnum.Value);
                if (fitZoom > 0)
                {
                    return Math.Max(OriginalPreviewSize.Width * fitZoom, _myUserControl.contentGrid.ActualWidth);
                }
                return _myUserControl.contentGrid.ActualWidth;
            }
        }

        public double PreviewGridHeight
        {
            get
            {
                MaskTransportView fitZoomTransport = TransportView as MaskTransportView;
                var fitZoomEnum = fitZoomTransport.FitZoomComboList[fitZoomTransport.FitZoomSelectedIndex].Tag as FitZoomEnum?;
                double fitZoom = FitZoomEnum2Double(fitZoomEnum.Value);
                if (fitZoom > 0)
                {
                    return Math.Max(OriginalPreviewSize.Height * fitZoom, _myUserControl.contentGrid.ActualHeight);
                }
                return _myUserControl.contentGrid.ActualHeight;
            }
        }

        /// <summary>
        /// The image size itself: the fitted size when the factor is fit (-1), otherwise source
        /// size times the factor, for example 1920x1080 at 50% giving 960x540.
        /// </summary>
        public double PreviewContentWidth
        {
            get
            {
                MaskTransportView fitZoomTransport = TransportView as MaskTransportView;
                var fitZoomEnum = fitZoomTransport.FitZoomComboList[fitZoomTransport.FitZoomSelectedIndex].Tag as FitZoomEnum?;
                double fitZoom = FitZoomEnum2Double(fitZoomEnum.Value);
                if (fitZoom <= 0)
                {
                    double width = 0;
                    double height = 0;
                    GetFitPreviewSize(ref width, ref height);
                    return width;
                }
                return OriginalPreviewSize.Width * fitZoom;
            }
        }

        public double PreviewContentHeight
        {
            get
            {
                MaskTransportView fitZoomTransport = TransportView as MaskTransportView;
                var fitZoomEnum = fitZoomTransport.FitZoomComboList[fitZoomTransport.FitZoomSelectedIndex].Tag as FitZoomEnum?;
                double fitZoom = FitZoomEnum2Double(fitZoomEnum.Value);
                if (fitZoom <= 0)
                {
                    double width = 0;
                    double height = 0;
                    GetFitPreviewSize(ref width, ref height);
                    return height;
                }
                return OriginalPreviewSize.Height * fitZoom;
            }
        }

        /// <summary>
        /// Fit and any enum value ordered at or below it disable scrolling. Otherwise scrollbars
        /// show if the scaled source overflows the content area in either direction; for example,
        /// 1920x1080 at 50% is 960x540, which overflows an 800x450 area, so they are Visible.
        /// </summary>
        public ScrollBarVisibility PreviewScrollBarVis
        {
            get
            {
                MaskTransportView fitZoomTransport = TransportView as MaskTransportView;
                var fitZoomEnum = fitZoomTransport.FitZoomComboList[fitZoomTransport.FitZoomSelectedIndex].Tag as FitZoomEnum?;
                double fitZoom;
                if (fitZoomEnum <= FitZoomEnum.fit)
                {
                    return ScrollBarVisibility.Disabled;
                }
                else
                {
                    fitZoom = FitZoomEnum2Double(fitZoomEnum.Value);
                    if (OriginalPreviewSize.Height * fitZoom <= _myUserControl.contentGrid.ActualHeight &&
                        OriginalPreviewSize.Width * fitZoom <= _myUserControl.contentGrid.ActualWidth)
                    {
                        return ScrollBarVisibility.Disabled;
                    }
                    else
                    {
                        return ScrollBarVisibility.Visible;
                    }
                }
            }
        }

        /// <summary>
        /// The source size as reported by the preview model, or an empty size when the model is of
        /// another type.
        /// </summary>
        public Size OriginalPreviewSize
        {
            get
            {
                var model = Model as GenericPreviewModel;
                if (model != null)
                    return model.OriginalSize;

                return new Size();
            }
        }

        /// <summary>
        /// Fit maps to -1, and the sizing properties treat any factor of zero or less as "fit to
        /// area"; values not listed map to 100%.
        /// </summary>
        double FitZoomEnum2Double(FitZoomEnum value)
        {
            switch (value)
            {
                case FitZoomEnum.fit: return -1;
                case FitZoomEnum.persent_10: return 0.1;
                case FitZoomEnum.persent_25: return 0.25;
                case FitZoomEnum.persent_50: return 0.5;
                case FitZoomEnum.persent_75: return 0.75;
                case FitZoomEnum.persent_100: return 1.0;
                case FitZoomEnum.persent_200: return 2.0;
                case FitZoomEnum.persent_400: return 4.0;
                default: return 1.0;
            }
        }

        /// <summary>
        /// Stored only for binding; the sizing properties read the transport's current selection
        /// directly rather than this value.
        /// </summary>
        public double FitZoom
        {
            get
            {
                return _fitZoom;
            }
            set
            {
                if (_fitZoom != value)
                {
                    _fitZoom = value;

                    OnPropertyChanged("FitZoom");
                }
            }
        }

        /// <summary>
        /// Returns the player's display sequence as an image source only when the mask object has
        /// content, object preview is enabled, and the player's playee is a sequence playee with a
        /// display sequence; otherwise it returns null.
        /// </summary>
        public IImageSource GetMaskShapeObjetcDropperImageSource()
        {
            if (MaskModel == null || MaskModel.IsMaskObjectSetContent == false || MaskModel.IsObjectPreviewEnable == false)
            {
                return null;
            }
            if (PlayerModel == null || PlayerModel.Player == null)
            {
                return null;
            }
     
            var seqPlayee = PlayerModel.Player.Playee as ISequencePlayee;
            if (seqPlayee == null || seqPlayee.DisplaySequence == null)
            {
                return null;
            }
            IImageSource mediaSource = seqPlayee.DisplaySequence.As<IImageSource>();

            return mediaSource;
        }

        /// <summary>
        /// Asks for the frame at the current player position on track 0, with background removal,
        /// using the cached-only request option. Any request that does not complete returns null;
        /// on success the bitmap is read from _ict, which the request filled.
        /// </summary>
        public BitmapSource GetMaskShapeObjetcDropperImage(IImageSource imageSource)
        {
            if (imageSource == null || _ict == null)
            {
                return null;
            }
            ImageParameters ip = new ImageParameters();
            ip.TrackIndex = 0;
            ip.RemoveBackground = true;
            ip.Position = PlayerModel.Position;
            var req = imageSource.GetImage(_ict, ip, ThumbnailRequestOptions.None | ThumbnailRequestOptions.GetCachedOnly, null);
            if (req.State != CacheRequestState.Complete)
            {
                return null;
            }
            return (_ict.BitmapSource);
        }
    }
}
