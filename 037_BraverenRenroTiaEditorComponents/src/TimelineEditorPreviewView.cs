/*
 * Drives the timeline editor's preview pane. It wraps a TimelineEditorPreviewControl, builds child
 * views (player inlay, title player, image crop, transport ruler, transport bar) from the model in
 * CreateChildViews, and swaps which one fills the preview area when the model's
 * TimelinePreviewType changes. The view is the control's DataContext: it exposes bindable
 * properties, with change notifications, for zoom, the pivot marker, the snipping canvas, the PiP
 * mode switch and several visibility flags. Changes from the model, the player model, the
 * transport view and control resizes turn into those notifications and into RefreshPivotPoint,
 * which places the marker from the selected clip's properties effect. In the other direction,
 * GetPivotPointActions turns a point into keyframe actions, and SetPropertyByAction runs them as
 * an interpolation command.
 */
namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using Braveren.AppFramework;
    using Braveren.AppFramework.WPF;
    using Braveren.RenroTia.Api;
    using Braveren.RenroTia.EditorComponents.Util.FloatWindow;
    using Braveren.RenroTia.ElromexTools;
    using System.Windows.Data;
    using Braveren.TaltaNia;
    using System.Diagnostics.CodeAnalysis;
    using Braveren.RenroTia.EditorComponents.ClipEditorComponents.Helper;

    public class TimelineEditorPreviewView : View, IGenericPreviewView, INotifyPropertyChanged
    {
        private TimelineEditorPreviewControl _userControl;
        /// <summary>
        /// Zoom factor taken from the transport's zoom combo. It is -1 when the selection is fit
        /// (see FitZoomEnum2Double). CalcContentRect treats any value of 0 or below as
        /// fit-to-canvas.
        /// </summary>
        private double _fitZoom=1.0;
        /// <summary>
        /// The pivot marker may only show while this is Collapsed. The PipVis setter and
        /// TimelineMediaModel_PropertyChanged both test it.
        /// </summary>
        private Visibility _pipVis = Visibility.Collapsed;
        private PipEditMode _curEditMode;
        /// <summary>
        /// Bound one-way to the PiP mode switch's enabled state. It is turned off for as long as
        /// the snipping canvas is visible.
        /// </summary>
        private bool _enableToSwicth = true;
        private bool _pivotVis;
        private double _pivotTop;
        private double _pivotLeft;
        private bool _isShowPivotPoint;
        /// <summary>
        /// The starting marker radius matches the base of 9 that RefreshPivotPoint uses when it
        /// computes the radius from pivot Z.
        /// </summary>
        private double _pivotRadius = 9.0;
        private bool _snippingVis;
        private bool _isPlayerBarVisible;
        private bool _isTransportPartsVisible;
        private bool _showTrimModeButton = true;
        private bool _hideFullScreenButton = false; 
        private bool _isDualModeButtonVisible;
        private bool _isSourceSelected;
        private string _noPreviewString;
        /// <summary>
        /// The two tooltip strings are fetched from StringTranslator on first use and cached here
        /// by DualModeToolTipText.
        /// </summary>
        private string _dualModeToolTipText;
        private string _notDualModeToolTipText;
        /// <summary>
        /// The inlay, title and crop views are kept so the TimelinePreviewType switch can put any
        /// of their UI elements into the preview content control.
        /// </summary>
        private IView _inlayView;
        private IView _titleView;
        private IView _imgCropView;
        private IView _transportRulerView;
        private IView _transportView;
        /// <summary>
        /// Set only at the end of CreateChildViews. Before that, the Model setter skips the
        /// full-screen overlay and source-selected refresh, because the child views do not exist
        /// yet.
        /// </summary>
        private bool _isInitialized = false;
        /// <summary>
        /// Placeholder height until SetTabPanelHeightFromTabControl measures the real tab header
        /// panel.
        /// </summary>
        private double _tabPanelHeight = 32.0;

        public delegate void PreviewDoubleClickEventHandler(Point pt, Rect contentRect);

        public delegate void PreviewLeftMouseUpHandler(Point pt, double width, double height);

        public delegate void PipTurnOnEventHandler();

        /// <summary>
        /// These public delegate fields are raised by OnPreviewDoubleClick, OnPreviewLeftMouseUp
        /// and NotifyTurnOnPip, which do nothing while a field is null.
        /// </summary>
        public PreviewDoubleClickEventHandler PreveiwDoubleClickEvent;

        public PreviewLeftMouseUpHandler PreviewLeftMouseUp;

        public PipTurnOnEventHandler PipTurnOnEvent;

        public TimelineEditorPreviewView()
        {
            // SizeChanged is hooked right away so every resize recomputes the grid size, scroll
            // bars and pivot marker position.
            _userControl = new TimelineEditorPreviewControl();
            _userControl.SizeChanged += userControl_SizeChanged;
            // NothingSelectedMessage returns an empty string, so the no-preview message starts
            // empty.
            _noPreviewString = NothingSelectedMessage;
            _isPlayerBarVisible = true;
            _isTransportPartsVisible = true;
        }

        /// <summary>
        /// Subscribed in OnModelPropertyChanged when the model reports a new TimelineMediaModel. It
        /// routes each edit-model property name to the matching view update and ignores names it
        /// does not list.
        /// </summary>
        private void TimelineMediaModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CurEditEffect" ||
                e.PropertyName == "IsSelectedEditorTab" ||
                e.PropertyName == "IsEditorTabFloat")
            {
                if (TimelineMediaModel != null)
                {
                    // Same rule as in the PipVis setter: the marker shows only with PiP hidden,
                    // the editor tab selected or floating, the Property effect being edited, and
                    // IsShowPivotPoint on.
                    PivotVis = _pipVis == Visibility.Collapsed &&
                        (TimelineMediaModel.IsSelectedEditorTab || TimelineMediaModel.IsEditorTabFloat) &&
                        TimelineMediaModel.CurEditEffect == TimelineMediaEditorModel.CurEditEffectType.Property &&
                         IsShowPivotPoint;
                    return;
                }
            }
            else if (e.PropertyName == "IsSnippingVis")
            {
                if (TimelineMediaModel != null)
                {
                    SnippingVis = TimelineMediaModel.IsSnippingVis;
                    return;
                }
            }
            else if (e.PropertyName == "SnippingAspectRatioComboBoxIndex" ||
                    e.PropertyName == "CustomXValue" ||
                    e.PropertyName == "CustomYValue" ||
                    e.PropertyName == "InitCustomXYValue")
            {
                // Any change to the aspect choice or the custom X/Y values reapplies the ratio to
                // the snipping canvas.
                RefreshSnippingAspect();
                return;
            }
            else if (e.PropertyName == "IsStraightenCanvasVis")
            {
                // These three properties read straight through to TimelineMediaModel, so this view
                // re-raises the name so bindings on it read the value again.
                OnPropertyChanged("IsStraightenCanvasVis");
                return;
            }
            else if (e.PropertyName == "IsRedEyeCanvasVis")
            {
                OnPropertyChanged("IsRedEyeCanvasVis");
                return;
            }
            else if (e.PropertyName == "IsRedEyeCanvasToolTipEnable")
            {
                OnPropertyChanged("IsRedEyeCanvasToolTipEnable");
                return;
            }
        }

        /// <summary>
        /// Builds every child view and wires its events. It must run before TimelinePreviewType
        /// switching, full-screen handling or zoom reads, because those use the views stored here.
        /// </summary>
        public override void CreateChildViews()
        {
            var transport = GenericPreviewModel.M_Transport;
            var player = GenericPreviewModel.M_Player;
            var titlePlayer = TimelineEditorPreviewModel.TitlePlayerModel;

            foreach (Model nestedModel in Model.NestedModels)
            {
                // Player, transport, image player and crop models are skipped here because they
                // get dedicated view hints below or are not viewed directly. Every other nested
                // model gets its default view.
                if (!(nestedModel is IBasePlayerModel) &&
                    !(nestedModel is ITransportModel) &&
                    !(nestedModel is IIMGPlayerModel) &&
                    !(nestedModel is ImgCropPreviewModel))
                {
                    IView view = ModelViewManager.GetView(nestedModel, MvViewHint);
                    if (view != null)
                        AddNestedView(view);
                }
            }

            // The crop view is requested with the Novice "ImgCropView" hint and stored so the
            // ImgCrop preview type can show it.
            IView imgMonitorView = ModelViewManager.GetView(TimelineEditorPreviewModel.ImgCropModel, new MvViewHint(MvExpertLevel.Novice, "ImgCropView"));
            if (imgMonitorView != null)
            {
                AddNestedView(imgMonitorView);
                _imgCropView = imgMonitorView;
            }

            IView titlePlayerView = ModelViewManager.GetView(titlePlayer, MvViewHint);
            if (titlePlayerView != null)
            {
                AddNestedView(titlePlayerView);
                _titleView = titlePlayerView;
            }

            IView sourcePlayerView = ModelViewManager.GetView(player, MvViewHint);
            if (sourcePlayerView != null)
            {
                // The player model is watched for IsFullScreen and IsAssetLoaded. Shutdown removes
                // this handler through InlayView's model.
                sourcePlayerView.Model.PropertyChanged += new PropertyChangedEventHandler(this.OnBasePlayerModelPropertyChanged);
                AddNestedView(sourcePlayerView);
                // The player view becomes InlayView. It is the content for the Timeline preview
                // type and the host for the full-screen overlay.
                InlayView = sourcePlayerView;
            }

            IView rulerView = ModelViewManager.GetView(transport, new MvViewHint(MvExpertLevel.Advanced, "TransportRuler"));
            if (rulerView != null)
            {
                AddNestedView(rulerView);
                TransportRulerView = rulerView;
            }

            // The transport bar is built from the preview model itself with the
            // "TimelineTransport" hint. Its PropertyChanged event drives the zoom level through
            // OnTransportPropertyChanged.
            IView transportView = ModelViewManager.GetView(GenericPreviewModel, new MvViewHint(MvExpertLevel.Advanced, "TimelineTransport"));
            if (transportView != null)
            {
                AddNestedView(transportView);
                transportView.PropertyChanged += new PropertyChangedEventHandler(OnTransportPropertyChanged);
                TransportView = transportView;
            }

            // PipModeSwitchControl can only be found once TransportView is set, so these bindings
            // must come after the transport view is created.
            var pipModeSwitch = PipModeSwitchControl;
            if (pipModeSwitch != null)
            {
                // Two-way, so toggling the switch writes CurEditMode. Leaving None there raises
                // PipTurnOnEvent.
                var bindCurEditMode = new Binding();
                bindCurEditMode.Source = this;
                bindCurEditMode.Mode = BindingMode.TwoWay;
                bindCurEditMode.Path = new PropertyPath("CurEditMode");
                pipModeSwitch.SetBinding(PipModeSwitch.CurEditModeProperty, bindCurEditMode);

                var bindEnableToSwicth = new Binding();
                bindEnableToSwicth.Source = this;
                bindEnableToSwicth.Mode = BindingMode.OneWay;
                bindEnableToSwicth.Path = new PropertyPath("EnableToSwicth");
                pipModeSwitch.SetBinding(PipModeSwitch.EnableToSwicthProperty, bindEnableToSwicth);
            }

            _isInitialized = true;
        }

        /// <summary>
        /// Answers the edit model's request for the current snipping rectangle by reading it from
        /// the control's snipping canvas.
        /// </summary>
        private Rect TimelineMediaModel_GetSnippingRectEvent()
        {
            return _userControl.snippingCanvas.GetRect();
        }

        private void TimelineMediaModel_InitSnippingRectEvent()
        {
            _userControl.snippingCanvas.Init();
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        public override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The base handler runs first, and then the view reacts to the names it recognises.
            base.OnModelPropertyChanged(sender, e);
            string propertyName = e.PropertyName;
            switch (propertyName)
            {
                // Any change to content size, format or load state can change the scaled grid size
                // and whether scrolling is needed, so all four derived properties are
                // re-announced.
                case "OriginalSize":
                case "VideoFormat":
                case "IsAssetLoaded":

                    OnPropertyChanged("PreviewContentSize");
                    OnPropertyChanged("PreviewGridWidth");
                    OnPropertyChanged("PreviewGridHeight");
                    OnPropertyChanged("PreviewScrollBarVis");

                    return;
                case "IsDualMode":
                    {
                        OnPropertyChanged("DualModeToolTipText");
                        return;
                    }
                case "ResetTitleInlay":
                    // The title player view is told to reset its inlay against the player view's
                    // element. Nothing happens unless the title view implements ITitlePlayerView.
                    var titlePlayerView = _titleView as ITitlePlayerView;
                    if (titlePlayerView != null)
                        titlePlayerView.ResetInlay(InlayView.UIElement as UIElement);
                    return;

                case "TimelinePreviewType":
                    // Only the Timeline type also focuses the control. A preview type not listed
                    // leaves the current content in place.
                    switch (TimelineEditorPreviewModel.TimelinePreviewType)
                    {
                        case TimelinePreviewType.Timeline:
                            _userControl.previewContentControl.Content = (InlayView.UIElement);
                            _userControl.Focus();
                            break;
                        case TimelinePreviewType.Title:
                            _userControl.previewContentControl.Content = _titleView.UIElement;
                            break;
                        case TimelinePreviewType.ImgCrop:
                            _userControl.previewContentControl.Content = _imgCropView.UIElement;
                            break;
                    }
                    break;
                case "TimelineMediaModel":
                    // Subscriptions to the edit model are made here, not in CreateChildViews,
                    // because TimelineMediaModel becomes available through this notification.
                    // Shutdown removes them.
                    if (TimelineMediaModel != null)
                    {
                        TimelineMediaModel.PropertyChanged += new PropertyChangedEventHandler(TimelineMediaModel_PropertyChanged);
                        TimelineMediaModel.GetSnippingRectEvent += new TimelineMediaEditorModel.GetSnippingRectHandler(TimelineMediaModel_GetSnippingRectEvent);
                        TimelineMediaModel.InitSnippingRectEvent += new TimelineMediaEditorModel.InitSnippingRectHandler(TimelineMediaModel_InitSnippingRectEvent);
                    }
                    break;
            }
        }

        public override IModel Model
        {
            get
            {
                return base.Model;
            }
            set
            {
                // DataContext is set to this view on every assignment. The refreshes below run
                // only after CreateChildViews and only for a non-null model.
                base.Model = value;
                _userControl.DataContext = this;
                if (_isInitialized && value != null)
                {
                    this.UpdateOnFullScreenChanged();
                    OnPropertyChanged("IsSourceSelected");
                }
            }
        }

        public override void Shutdown()
        {
            // The player model is taken first: base shutdown shuts the player view down, which
            // drops its model.
            var inlayModel = InlayView != null ? InlayView.Model : null;
            base.Shutdown();
            if (inlayModel != null)
            {
                inlayModel.PropertyChanged -= new PropertyChangedEventHandler(this.OnBasePlayerModelPropertyChanged);
            }

            // Detaches from whichever edit model the current model exposes at shutdown time.
            if (TimelineMediaModel != null)
            {
                TimelineMediaModel.PropertyChanged -= new PropertyChangedEventHandler(TimelineMediaModel_PropertyChanged);
                TimelineMediaModel.GetSnippingRectEvent -= new TimelineMediaEditorModel.GetSnippingRectHandler(TimelineMediaModel_GetSnippingRectEvent);
                TimelineMediaModel.InitSnippingRectEvent -= new TimelineMediaEditorModel.InitSnippingRectHandler(TimelineMediaModel_InitSnippingRectEvent);
            }
            return;
        }

        /// <summary>
        /// In full screen, builds the transport's "Inlay" view and attaches it as the player view's
        /// overlay controls. Otherwise it clears the overlay. It returns without change if either
        /// model is missing or InlayView is not an IBasePlayerView.
        /// </summary>
        private void UpdateOnFullScreenChanged()
        {
            IBasePlayerModel player = this.GenericPreviewModel.M_Player;
            ITransportModel transport = this.GenericPreviewModel.M_Transport;
            if (transport == null || player == null)
            {
                return;
            }
            bool isFullScreen = player.IsFullScreen;
            IBasePlayerView previewView = this.InlayView as IBasePlayerView;
            if (previewView == null)
            {
                return;
            }
            if (isFullScreen)
            {
                IView inlay = ModelViewManager.GetView(transport, new MvViewHint(MvExpertLevel.Advanced, "Inlay"));
                // The new inlay view is initialised with a default MVCInfo before it is attached.
                inlay.Initialize(default(MVCInfo));
                previewView.OverlayControlView = inlay;
                return;
            }
            previewView.OverlayControlView = null;
        }

        private void OnBasePlayerModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // IsFullScreen switches the overlay and IsAssetLoaded re-announces IsSourceSelected.
            // Other player properties are ignored.
            string propertyName = e.PropertyName;
            if (propertyName == "IsFullScreen")
            {
                UpdateOnFullScreenChanged();
                return;
            }
            if (propertyName != "IsAssetLoaded")
            {
                return;
            }
            OnPropertyChanged("IsSourceSelected");
        }

        protected IGenericPreviewModel GenericPreviewModel
        {
            get
            {
                // Returns null when the model does not implement IGenericPreviewModel. Several
                // members below depend on that.
                return Model as IGenericPreviewModel;
            }
        }

        protected ITimelineEditorPreviewModel TimelineEditorPreviewModel
        {
            get
            {
                return Model as ITimelineEditorPreviewModel;
            }
        }

        public override string ViewName
        {
            get
            {
                return "TimelineEditorPreviewView";
            }
        }

        public override FrameworkElement UIElement
        {
            get
            {
                return _userControl;
            }
        }

        /// <summary>
        /// The width of the scrollable preview grid. In fit mode (ratio -1) it equals the canvas
        /// width. Otherwise it is the scaled content width, but never narrower than the canvas. For
        /// example, 1920 wide at 50% gives 960, which is below a 1200 canvas, so 1200 is returned.
        /// </summary>
        public double PreviewGridWidth
        {
            get
            {
                TimelineTransportView transportView = TransportView as TimelineTransportView;
                // The zoom level is the FitZoomEnum stored in the Tag of the currently selected
                // combo item.
                var zoomType = transportView.FitZoomComboList[transportView.FitZoomSelectedIndex].Tag as FitZoomEnum?;
                var ratio = FitZoomEnum2Double(zoomType.Value);
                if (ratio <= 0)
                    return _userControl.canvasRect.ActualWidth;
                return Math.Max(this.PreviewContentSize.Width * ratio,_userControl.canvasRect.ActualWidth);
            }
        }

        /// <summary>
        /// Same rule as PreviewGridWidth applied to height. For example, 1080 high at 200% gives
        /// 2160 on a 700-high canvas, so 2160 is returned.
        /// </summary>
        public double PreviewGridHeight
        {
            get
            {
                TimelineTransportView transportView = TransportView as TimelineTransportView;
                var zoomType = transportView.FitZoomComboList[transportView.FitZoomSelectedIndex].Tag as FitZoomEnum?;
                var ratio = FitZoomEnum2Double(zoomType.Value);
                if (ratio <= 0)
                    return _userControl.canvasRect.ActualHeight;
                return Math.Max(this.PreviewContentSize.Height * ratio,_userControl.canvasRect.ActualHeight);
            }
        }

        public ScrollBarVisibility PreviewScrollBarVis
        {
            get
            {
                TimelineTransportView transportView = TransportView as TimelineTransportView;
                var zoomType = transportView.FitZoomComboList[transportView.FitZoomSelectedIndex].Tag as FitZoomEnum?;
                // Fit, and any enum value ordered at or below it, never scrolls.
                if ( zoomType <= FitZoomEnum.fit)
                    return ScrollBarVisibility.Disabled;
                var ratio = FitZoomEnum2Double(zoomType.Value);

                // 如果panel宽高比图片大，不需要滚动
                if (this.PreviewContentSize.Height * ratio <= _userControl.canvasRect.ActualHeight
                    && this.PreviewContentSize.Width * ratio <= _userControl.canvasRect.ActualWidth)
                    return ScrollBarVisibility.Disabled;
                else
                    return ScrollBarVisibility.Visible;
            }
        }
        /// <summary>
        /// Written by OnTransportPropertyChanged. It notifies only on a real change.
        /// </summary>
        public double FitZoom
        {
            get { return _fitZoom; }
            set
            {
                if (_fitZoom != value)
                {
                    _fitZoom = value;
                    OnPropertyChanged("FitZoom");
                }
            }
        }

        public Size PreviewContentSize
        {
            get
            {
                // The size comes from the concrete GenericPreviewModel's OriginalSize. Otherwise a
                // 0×0 size is returned, which makes CalcContentRect produce an empty rectangle.
                GenericPreviewModel model = Model as GenericPreviewModel;
                if (model != null)
                    return model.OriginalSize;
                else
                    return new Size();
            }
        }

        PipModeSwitch PipModeSwitchControl
        {
            get
            {
                // Resolves to the switch only when the transport view is a TimelineTransportView
                // whose UI is a SourceTLTransportControl. Otherwise it is null and callers skip
                // their switch updates.
                TimelineTransportView transportView = TransportView as TimelineTransportView;
                if(transportView != null)
                {
                    Braveren.RenroTia.EditorComponents.MovieEditorComponents.SourceTLTransportControl transportControl=
                            transportView.UIElement as Braveren.RenroTia.EditorComponents.MovieEditorComponents.SourceTLTransportControl;
                    if(transportControl!=null)
                        return transportControl.PipEditModeSwitch;
                }
                return null;
            }
        }
        /// <summary>
        /// Changing PiP visibility recomputes whether the pivot marker may show, with a null guard
        /// on the edit model.
        /// </summary>
        public Visibility PipVis
        {
            get { return _pipVis; }
            set
            {
                if (_pipVis != value)
                {
                    _pipVis = value;
                    OnPropertyChanged("PipVis");

                    // 设置 海豚球 的可视性
                    PivotVis = _pipVis == Visibility.Collapsed && TimelineMediaModel != null &&
                        (TimelineMediaModel.IsSelectedEditorTab || TimelineMediaModel.IsEditorTabFloat) &&
                        TimelineMediaModel.CurEditEffect == TimelineMediaEditorModel.CurEditEffectType.Property &&
                        IsShowPivotPoint;
                }
            }
        }

        public PipEditMode CurEditMode
        {
            get { return _curEditMode; }
            set
            {
                if (_curEditMode != value)
                {
                    // PipTurnOnEvent fires when leaving None, before the new mode is stored.
                    // Switching into None, or between other modes, raises nothing.
                    if (_curEditMode == PipEditMode.None)
                        NotifyTurnOnPip();
                    _curEditMode = value;
                    OnPropertyChanged("CurEditMode");
                }
            }
        }

        /// <summary>
        /// Bound one-way into the PiP switch. SnippingVis is the only writer shown.
        /// </summary>
        public bool EnableToSwicth
        {
            get { return _enableToSwicth; }
            set
            {
                if (_enableToSwicth != value)
                {
                    _enableToSwicth = value;
                    OnPropertyChanged("EnableToSwicth");
                }
            }
        }

        public bool PivotVis
        {
            get { return _pivotVis; }
            set
            {
                if (_pivotVis != value)
                {
                    _pivotVis = value;
                    OnPropertyChanged("PivotVis");
                    // When the marker turns visible, its position is recalculated first so it does
                    // not appear at a stale spot.
                    if (_pivotVis)
                        RefreshPivotPoint();
                }
            }
        }

        /// <summary>
        /// The radius shrinks as the pivot's Z value grows. RefreshPivotPoint sets it, and
        /// PivotLeft and PivotTop are offset by it so the marker's centre lands on the pivot.
        /// </summary>
        public double PivotRadius
        {
            get { return _pivotRadius; }
            set
            {
                if (_pivotRadius != value)
                {
                    _pivotRadius = value;
                    OnPropertyChanged("PivotRadius");
                }
            }
        }

        public double PivotTop
        {
            get { return _pivotTop; }
            set
            {
                if (_pivotTop != value)
                {
                    _pivotTop = value;
                    OnPropertyChanged("PivotTop");
                }
            }
        }

        public double PivotLeft
        {
            get { return _pivotLeft; }
            set
            {
                if (_pivotLeft != value)
                {
                    _pivotLeft = value;
                    OnPropertyChanged("PivotLeft");
                }
            }
        }

        public bool IsShowPivotPoint
        {
            get { return _isShowPivotPoint; }
            // This setter has no equality check, so every assignment recomputes PivotVis. It reads
            // TimelineMediaModel without a null check. RefreshPivotPoint assigns it only after
            // confirming the edit model exists. Setting PivotVis to true calls RefreshPivotPoint
            // again, and that nesting stops because PivotVis ignores an unchanged value.
            set
            {
                _isShowPivotPoint = value;

                PivotVis = _pipVis == Visibility.Collapsed && (TimelineMediaModel.IsSelectedEditorTab || TimelineMediaModel.IsEditorTabFloat) && TimelineMediaModel.CurEditEffect == TimelineMediaEditorModel.CurEditEffectType.Property && IsShowPivotPoint;
            }
        }

        public bool SnippingVis
        {
            get { return _snippingVis; }
            // Showing the snipping canvas locks the PiP switch, forces the mode to None, resets
            // the custom X/Y values on the edit model and re-initialises the canvas. Hiding it
            // only unlocks the switch and does not restore the earlier mode.
            set
            {
                if (_snippingVis != value)
                {
                    _snippingVis = value;
                    OnPropertyChanged("SnippingVis");

                    if (_snippingVis)
                    {
                        EnableToSwicth = false;
                        // Moving to None never raises PipTurnOnEvent; only leaving None does.
                        CurEditMode = PipEditMode.None;
                        InitCustomXYValue();
                        _userControl.snippingCanvas.Init();
                    }
                    else
                    {
                        EnableToSwicth = true;
                    }
                }
            }
        }

        public bool IsStraightenCanvasVis
        {
            get
            {
                return TimelineMediaModel != null && TimelineMediaModel.IsStraightenCanvasVis;
            }
        }

        public bool IsRedEyeCanvasVis
        {
            get
            {
                return TimelineMediaModel != null && TimelineMediaModel.IsRedEyeCanvasVis;
            }
        }

        public bool IsRedEyeCanvasToolTipEnable
        {
            get
            {
                // With no edit model the red-eye tooltip defaults to enabled, while the two canvas
                // flags above default to hidden.
                return TimelineMediaModel == null || TimelineMediaModel.IsRedEyeCanvasToolTipEnable;
            }
        }

        public TimelineMediaEditorModel TimelineMediaModel
        {
            get
            {
                // Null unless the model is the concrete TimelineEditorPreviewModel. Most pivot,
                // snipping and straighten members return early in that case.
                TimelineEditorPreviewModel tlModel = Model as TimelineEditorPreviewModel;
                if (tlModel != null)
                {
                    return tlModel.TimelineMediaModel;
                }
                return null;
            }
        }

        /// <summary>
        /// Fixed layout flags for the timeline preview: source and DVD menu parts hidden, timeline
        /// parts and time control shown, menu button hidden.
        /// </summary>
        public bool IsSourcePartsVisible
        {
            get
            {
                return false;
            }
        }

        public bool IsTimelinePartsVisible
        {
            get
            {
                return true;
            }
        }

        public bool IsDvdMenuPartsVisible
        {
            get
            {
                return false;
            }
        }

        public bool IsPlayerBarVisible
        {
            get { return _isPlayerBarVisible; }
            set { if (_isPlayerBarVisible != value) { _isPlayerBarVisible = value; OnPropertyChanged("IsPlayerBarVisible"); } }
        }

        public bool IsTransportPartsVisible
        {
            get { return _isTransportPartsVisible; }
            set { if (_isTransportPartsVisible != value) { _isTransportPartsVisible = value; OnPropertyChanged("IsTransportPartsVisible"); } }
        }

        public bool HideFullScreenButton
        {
            get { return _hideFullScreenButton; }
            set { if (_hideFullScreenButton != value) { _hideFullScreenButton = value; OnPropertyChanged("HideFullScreenButton"); } }
        }

        public bool ShowTrimModeButton
        {
            get { return _showTrimModeButton; }
            set { if (_showTrimModeButton != value) { _showTrimModeButton = value; OnPropertyChanged("ShowTrimModeButton"); } }
        }

        public bool IsTimeControlVisible
        {
            get
            {
                return true;
            }
        }

        public bool IsMenuButtonVisible
        {
            get
            {
                return false;
            }
        }

        public bool IsDualModeButtonVisible
        {
            // False unless the model implements IFeatureService and the DualMode feature is
            // enabled. Only then does the stored flag from the setter decide.
            get
            {
                IFeatureService featureService = this.GenericPreviewModel as IFeatureService;
                if(featureService == null || !featureService.IsFeatureEnabled[PixieFeatureenum.DualMode.ToString()])
                    return false;
                return _isDualModeButtonVisible;
            }
            set
            {
                if (_isDualModeButtonVisible != value)
                {
                    _isDualModeButtonVisible = value;
                    OnPropertyChanged("IsDualModeButtonVisible");
                }
            }
        }

        public bool IsSourceSelected
        {
            // The getter always reads the model's IsAssetLoaded. Notifications come from the
            // player model handler and the Model setter.
            get
            {
                return (GenericPreviewModel != null && GenericPreviewModel.IsAssetLoaded);
            }
            set
            {
                if (_isSourceSelected != value)
                {
                    _isSourceSelected = value;
                    OnPropertyChanged("IsSourceSelected");
                }
            }
        }

        public string NothingSelectedMessage
        {
            get
            {
                return string.Empty;
            }
        }

        public string NoPreviewMessage
        {
            get
            {
                return _noPreviewString;
            }

            private set
            {
                if (_noPreviewString != value)
                {
                    _noPreviewString = value;
                    OnPropertyChanged("NoPreviewMessage");
                }
            }
        }

        public string DualModeToolTipText
        {
            // Picks the cached dual or non-dual string according to the model's IsDualMode,
            // loading it on first need. With no model it returns an empty string. The IsDualMode
            // case in OnModelPropertyChanged re-announces it.
            get
            {
                if (GenericPreviewModel != null)
                {
                    if (GenericPreviewModel.IsDualMode)
                    {
                        if (String.IsNullOrEmpty(_dualModeToolTipText))
                        {
                            _dualModeToolTipText = StringTranslator.GetString("MECNS.DualMode_Dual_ToolTipButtonText");
                        }

                        return _dualModeToolTipText;
                    }
                    else
                    {
                        if (String.IsNullOrEmpty(_notDualModeToolTipText))
                        {
                            _notDualModeToolTipText = StringTranslator.GetString("MECNS.DualMode_NotDual_ToolTipButtonText");
                        }

                        return _notDualModeToolTipText;
                    }
                }
                return string.Empty;
            }
        }

        public override bool IsFloat
        {
            get { return base.IsFloat; }
            set
            {
                // Only a real change does anything. Becoming float opens the undock window, and
                // both directions copy the flag to the concrete GenericPreviewModel. The PiP
                // switch then gets a 15-pixel right margin while floating and none when docked.
                if (_isFloatMode != value)
                {
                    OnPropertyChanging("IsFloat");
                    this._isFloatMode = value;
                    if (_isFloatMode)
                    {
                        FloatWindow.OpenUndockWindow(this);
                    }
                    (this.GenericPreviewModel as GenericPreviewModel).IsFloat = value;
                    OnPropertyChanged("IsFloat");
                    if (PipModeSwitchControl != null)
                    {
                        PipModeSwitchControl.SetValue(PipModeSwitch.MarginProperty, _isFloatMode ? new Thickness(0d, 0d, 15d, 0d) : new Thickness(0d));
                    }
                }
            }
        }

        public override string FloatTitle
        {
            // A localized fixed title. The setter discards any value.
            get
            {
                return StringTranslator.GetString("MNS.MovieEditor.Preview.Timeline.TabDisplayName");
            }
            set { }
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
        /// Finds the enclosing TabControl and reads the actual height of its template's
        /// "HeaderPanel" tab panel. If either cannot be found, TabPanelHeight keeps its previous
        /// value.
        /// </summary>
        public void SetTabPanelHeightFromTabControl()
        {
            TabControl tc = VisualTree.FindParent<TabControl>(_userControl);
            if (tc != null)
            {
                var tabPanel = tc.Template.FindName("HeaderPanel", tc) as System.Windows.Controls.Primitives.TabPanel;
                if (tabPanel != null)
                {
                    TabPanelHeight = tabPanel.ActualHeight;
                }
            }
        }

        public IView InlayView
        {
            get
            {
                return _inlayView;
            }
            set
            {
                // These three setters notify even when the same view is assigned again.
                _inlayView = value;
                OnPropertyChanged("InlayView");
            }
        }
        public IView TransportRulerView
        {
            get
            {
                return _transportRulerView;
            }
            set
            {
                _transportRulerView = value;
                OnPropertyChanged("TransportRulerView");
            }
        }

        public IView TransportView
        {
            get
            {
                return _transportView;
            }
            set
            {
                _transportView = value;
                OnPropertyChanged("TransportView");
            }
        }

        public void ResetPipItem(IList<PipInfo> list, ISequence sequence)
        {
            // Passes the PiP list and sequence straight to the control's PiP canvas.
            _userControl.pipCanvas.ResetPipItem(list, sequence);
        }

        /// <summary>
        /// Finds the sequence through the IMovieEditorModel above the timeline model, then does the
        /// real work in the overload. Without an edit model or movie editor ancestor, nothing
        /// changes.
        /// </summary>
        public void RefreshPivotPoint()
        {
            if (TimelineMediaModel != null)
            {
                IMovieEditorModel mem = TimelineMediaModel.TimelineModel.FindParentModel(typeof(IMovieEditorModel)) as IMovieEditorModel;
                if (mem != null)
                {
                    RefreshPivotPoint(mem.Sequence);
                }
            }
        }

        /// <summary>
        /// Maps the model's aspect combo index to a width/height ratio for the snipping canvas.
        /// Free passes -1. Custom divides X by Y, and a NaN result, as from 0/0, leaves the canvas
        /// ratio unchanged.
        /// </summary>
        void RefreshSnippingAspect()
        {
            if (TimelineMediaModel == null)
            {
                return;
            }

            // The combo index is cast straight to SnippingAspect. An index matching none of the
            // cases changes nothing.
            SnippingAspect snippingAspectComboBoxIndex = (SnippingAspect)TimelineMediaModel.SnippingAspectRatioComboBoxIndex;
            switch (snippingAspectComboBoxIndex)
            {
                case SnippingAspect.SnippingAspect_Custom:
                    {
                        double customAspectValue = TimelineMediaModel.CustomXValue / TimelineMediaModel.CustomYValue;

                        if (!double.IsNaN(customAspectValue))
                        {
                            _userControl.snippingCanvas.SetcAspect(customAspectValue);
                        }
                        break;
                    }
                case SnippingAspect.SnippingAspect_Free:
                    _userControl.snippingCanvas.SetcAspect(-1);
                    break;
                case SnippingAspect.SnippingAspect_16_9:
                    _userControl.snippingCanvas.SetcAspect(((double)16 / (double)9));
                    break;
                case SnippingAspect.SnippingAspect_4_3:
                    _userControl.snippingCanvas.SetcAspect(((double)4 / (double)3));
                    break;
                case SnippingAspect.SnippingAspect_1_1:
                    _userControl.snippingCanvas.SetcAspect(((double)1 / (double)1));
                    break;
                case SnippingAspect.SnippingAspect_2_1:
                    _userControl.snippingCanvas.SetcAspect(((double)2 / (double)1));
                    break;
                case SnippingAspect.SnippingAspect_9_16:
                    _userControl.snippingCanvas.SetcAspect(((double)9 / (double)16));
                    break;
            }
        }

        void InitCustomXYValue()
        {
            if (TimelineMediaModel == null)
            {
                return;
            }
            TimelineMediaModel.InitCustomXYValue();
        }

        /// <summary>
        /// Places the pivot marker for the first selected clip at the playhead. It reads position
        /// and pivot values from the clip's properties effect, decides visibility, and converts
        /// percentages to canvas pixels. If the effect has no parameters it returns before touching
        /// position or visibility.
        /// </summary>
        public void RefreshPivotPoint(ISequence sequence)
        {
            if (TimelineMediaModel == null || sequence == null)
                return;

            int trackIndex = -1, clipIndex = -1;
            GetIndex(sequence, ref trackIndex, ref clipIndex);

            IEffect iEffect = GetPropertiesEffect(sequence, trackIndex, clipIndex);
            double px = 0, py = 0, pivotX = 0, pivotY = 0, pivotZ = 0;

            if (iEffect != null)
            {
                IOperatorProperty iop = iEffect.GetProperty(iEffect.Categories);
                if (iop == null || iop.Parameters == null)
                    return;

                // The operator's duration is set to the clip's Out minus In before any values are
                // interpolated.
                iop.Duration = GetDuration(sequence, trackIndex, clipIndex);

                // Playhead time minus RecIn gives the clip-relative time used for every lookup.
                MTime pos = new MTime(TimelineMediaModel.Position - TimelineMediaModel.RecIn);

                GetParameterValueByID(iop, OperatorIDs.PropertyID_PositionX, pos, ref px);
                GetParameterValueByID(iop, OperatorIDs.PropertyID_PositionY, pos, ref py);
                GetParameterValueByID(iop, OperatorIDs.PropertyID_PivotX, pos, ref pivotX);
                GetParameterValueByID(iop, OperatorIDs.PropertyID_PivotY, pos, ref pivotY);
                GetParameterValueByID(iop, OperatorIDs.PropertyID_PivotZ, pos, ref pivotZ);

                // When the interpolated pivot track flag is false, the position offset is zeroed,
                // so the marker uses only the pivot values.
                bool isPivotActivated = iop.InterpolatePositions<bool>(OperatorIDs.PropertyID_PivotTrackLayer, pos, true);
                if (!isPivotActivated)
                {
                    px = 0;
                    py = 0;
                }

                // The user's show-pivot setting is read on every refresh, with true as the
                // fallback. A default pivot or an unchecked setting hides the marker.
                ISettings settings = PublicInterface.Get<ISettings>();
                var isCheckShowPivotPoint = settings.ReadSettingBool("MovieEditorTimelineEditorPreviewView", "IsCheckShowPivotPoint", true);
                if (IsDefaultPivot(iop) || !isCheckShowPivotPoint)
                {
                    IsShowPivotPoint = false;
                }
                else
                {
                    IsShowPivotPoint = true;
                }
            }
            else
            {
                IsShowPivotPoint = false;
            }

            // With no effect, all values stay 0 and the marker sits at the centre of the content
            // rectangle.
            Rect contentRect = new Rect();
            CalcContentRect(out contentRect);
            double left = contentRect.Width * px / 100;
            // Y values are negated, so a positive model Y moves the marker up on screen. Example:
            // rectangle (100,50,800,450), px 10, everything else 0. left = 80 and the centre is
            // (480,225), so PivotLeft = 480+100-9 = 571 and PivotTop = 225+50-9 = 266.
            double top = contentRect.Height * -py / 100;
            Point ptCenter = new Point((pivotX * 0.01 + 0.5) * contentRect.Width + left,
                                        (-pivotY * 0.01 + 0.5) * contentRect.Height + top);
            // For example, pivot Z 100 gives a radius of 8 and pivot Z -100 gives 10.
            PivotRadius = -pivotZ * 0.01 + 9;

            PivotLeft = ptCenter.X + contentRect.X - PivotRadius;
            PivotTop = ptCenter.Y + contentRect.Y - PivotRadius;
        }

        /// <summary>
        /// True only when the operator ID equals the hard-coded three-GUID ID and each of the five
        /// position and pivot parameters is activated, has no keyframes, and at time 0 either
        /// equals its numeric default or is not a double value. Any other operator counts as
        /// non-default.
        /// </summary>
        bool IsDefaultPivot(IOperatorProperty iop)
        {
            OperatorId pivot = new OperatorId(new Guid("DE43A45F-212E-41fe-8FFB-0F0203D79579"), new Guid("1AA2AED0-17F4-460C-B1B8-E71DC489EC7D"), new Guid("EF33C5A0-EA2E-4D29-8243-63B1EFB4DA8C"));
            if (iop.ID != pivot)
                return false;

            foreach (IParameter param in iop.Parameters)
            {
                if (param.ID == OperatorIDs.PropertyID_PivotX || param.ID == OperatorIDs.PropertyID_PivotY || param.ID == OperatorIDs.PropertyID_PivotZ ||
                    param.ID==OperatorIDs.PropertyID_PositionX ||param.ID==OperatorIDs.PropertyID_PositionY)
                {
                    double max, min, def, step;
                    iop.GetNumericParameterInfo(param.ID, out max, out min, out def, out step);
                    TypedParameterValue<double> orgPara = null;
                    if (param.KeyframesEnabled || !param.IsActivated)
                        return false;
                    orgPara = param.InterpolatedValue(0) as TypedParameterValue<double>;
                    if (orgPara != null && orgPara.Value != def)
                        return false;
                }
            }

            return true;
        }
        /// <summary>
        /// Computes where the scaled content sits inside the pivot canvas: centred, and truncated
        /// to whole pixels. It uses the canvas's Width and Height properties. An empty rectangle
        /// results when there is no canvas or no content width.
        /// </summary>
        internal void CalcContentRect(out Rect contentRect)
        {
            contentRect = new Rect();
            if (_userControl.pivotCanvas == null || PreviewContentSize.Width <= 0)
                return;
            Size space = new Size(_userControl.pivotCanvas.Width, _userControl.pivotCanvas.Height);
            if (space.IsEmpty)
                return;

            double xRatio = 0.0;
            double yRatio = 0.0;
            if (PreviewContentSize.Width > 0)
                xRatio = space.Width / PreviewContentSize.Width;

            if (PreviewContentSize.Height > 0)
                yRatio = space.Height / PreviewContentSize.Height;

            double zoomRatio = 0.0;
            // In fit mode (FitZoom at or below 0) the smaller ratio fits the whole frame. Example:
            // a 1000×600 canvas with 1920×1080 content gives min(0.5208, 0.5556), so 1000×562.5.
            // Centred, that is Y = 18.75, truncated to (0,18,1000,562).
            if (FitZoom <= 0)
                zoomRatio = Math.Min(xRatio, yRatio);
            else
                zoomRatio = FitZoom;

            Size scaledSize = new Size(PreviewContentSize.Width * zoomRatio, PreviewContentSize.Height * zoomRatio);
            Rect frameRect = new Rect(scaledSize);
            frameRect.X = (space.Width - frameRect.Width) / 2;
            frameRect.Y = (space.Height - frameRect.Height) / 2;

            // Truncation keeps the rectangle on whole pixels, so the marker and hit maths match
            // what is drawn.
            frameRect.X = (int)frameRect.X;
            frameRect.Y = (int)frameRect.Y;
            frameRect.Width = (int)frameRect.Width;
            frameRect.Height = (int)frameRect.Height;

            contentRect = frameRect;
        }

        /// <summary>
        /// Returns the first effect on the clip whose property operator GUID equals the hard-coded
        /// one, which is also the middle GUID of the ID checked in IsDefaultPivot. Out-of-range
        /// indexes, including -1 from GetIndex, return null.
        /// </summary>
        IEffect GetPropertiesEffect(ISequence sequence, int trackIndex, int clipIndex)
        {
            if (sequence == null)
                return null;
            if (trackIndex < 0 || trackIndex >= sequence.GetTrackCount())
                return null;

            ITrack track = sequence.GetTrack((uint)trackIndex);
            if (clipIndex < 0 || clipIndex >= track.GetClipCount())
                return null;

            IEffectCollection clipEffects = track.GetClipEffects((uint)clipIndex);
            IEffect iEffect = null;
            if (clipEffects != null)
            {
                foreach (IEffect effect in clipEffects)
                {
                    IOperatorProperty propEff = effect.GetProperty(effect.Categories);
                    if (propEff.ID.Operator.Equals(new Guid("1AA2AED0-17F4-460C-B1B8-E71DC489EC7D")))
                    {
                        iEffect = effect;
                        break;
                    }
                }
            }
            return iEffect;
        }

        /// <summary>
        /// The clip length is its Out time minus its In time. Invalid indexes give 0.
        /// </summary>
        double GetDuration(ISequence sequence, int trackIndex, int clipIndex)
        {
            if (sequence == null)
                return 0;
            if (trackIndex < 0 || trackIndex >= sequence.GetTrackCount())
                return 0;
            ITrack track = sequence.GetTrack((uint)trackIndex);
            if (clipIndex < 0 || clipIndex >= track.GetClipCount())
                return 0;
            return track.GetClipTime((uint)clipIndex, (int)TimePropertyType.Out) - track.GetClipTime((uint)clipIndex, (int)TimePropertyType.In);
        }

        /// <summary>
        /// Scans tracks in order, then clips within each track, and stops at the first selected
        /// clip. If none is selected, both indexes keep their -1 starting values.
        /// </summary>
        void GetIndex(ISequence sequence, ref int trackIndex, ref int clipIndex)
        {
            if (sequence == null)
                return;
            bool isFind = false;
            for (uint i = 0; i < sequence.GetTrackCount(); ++i)
            {
                ITrack track = sequence.GetTrack(i);
                for (uint j = 0; j < track.GetClipCount(); ++j)
                {
                    if (track.IsSelected(j))
                    {
                        isFind = true;
                        trackIndex = (int)i;
                        clipIndex = (int)j;
                        break;
                    }
                }
                if (isFind)
                    break;
            }
        }

        /// <summary>
        /// Copies the value of the first parameter with the given ID at time pos. If no parameter
        /// matches, the caller's value is left as it was, so the callers' zero initialisers act as
        /// the fallback.
        /// </summary>
        void GetParameterValueByID(IOperatorProperty iop, int id, MTime pos, ref double parameterValue)
        {
            foreach (IParameter param in iop.Parameters)
            {
                if (param.ID == id)
                {
                    SequenceHelper.GetPropertyValue(param, pos, param.ID, ref parameterValue);
                    break;
                }
            }
        }


        /// <summary>
        /// Turns a canvas point into pivot X/Y keyframes, reversing the mapping in
        /// RefreshPivotPoint. Example: rectangle (100,50,800,450) with zero position gives centre
        /// (500,275). Point (580,230) then gives pivot X = 80/800×100 = 10 and pivot Y =
        /// -(-45/450)×100 = 10. Returns null when there is no edit model, no selection or no usable
        /// effect.
        /// </summary>
        public List<OperatorInterpolationAction> GetPivotPointActions(Point p)
        {
            if (TimelineMediaModel == null)
                return null;
            IMovieEditorModel mem = TimelineMediaModel.TimelineModel.FindParentModel(typeof(IMovieEditorModel)) as IMovieEditorModel;
            if (mem == null)
                return null;
            int trackIndex = -1, clipIndex = -1;
            GetIndex(mem.Sequence, ref trackIndex, ref clipIndex);

            IEffect iEffect = GetPropertiesEffect(mem.Sequence, trackIndex, clipIndex);
            if (iEffect == null)
                return null;
            IOperatorProperty iop = iEffect.GetProperty(iEffect.Categories);
            if (iop == null || iop.Parameters == null)
                return null;

            iop.Duration = GetDuration(mem.Sequence, trackIndex, clipIndex);

            Rect contentRect = new Rect();
            CalcContentRect(out contentRect);
            double posX = 0, posY = 0;
            MTime pos = new MTime(TimelineMediaModel.Position - TimelineMediaModel.RecIn);
            GetParameterValueByID(iop, OperatorIDs.PropertyID_PositionX, pos, ref posX);
            GetParameterValueByID(iop, OperatorIDs.PropertyID_PositionY, pos, ref posY);

            double left = contentRect.Width * posX / 100;
            double top = contentRect.Height * -posY / 100;
            Point ptCenter = new Point(contentRect.X + contentRect.Width / 2 + left,
                                       contentRect.Y + contentRect.Height / 2 + top);
            double px = (p.X - ptCenter.X) / contentRect.Width * 100;
            double py = -((p.Y - ptCenter.Y) / contentRect.Height) * 100;
            List<OperatorInterpolationAction> actions = new List<OperatorInterpolationAction>();
            OperatorInterpolationAction action = new OperatorInterpolationAction();
            // Each action adds a constant-interpolation keyframe at the clip-relative playhead
            // time.
            action.type = OperatorInterpolationActionType.AddKeyframe;
            action.ParameterID = OperatorIDs.PropertyID_PivotX;
            action.key = new Braveren.TaltaNia.Keyframe(new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, px), pos), null, InterpolationTypes.Constant, TimeInterpolation.linear);
            actions.Add(action);
            action.ParameterID = OperatorIDs.PropertyID_PivotY;
            action.key = new Braveren.TaltaNia.Keyframe(new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, py), pos), null, InterpolationTypes.Constant, TimeInterpolation.linear);
            actions.Add(action);
            return actions;
        }

        /// <summary>
        /// Runs the given interpolation actions against the selected clip's properties effect. With
        /// commit false, the command is simulated and run asynchronously. With commit true, it runs
        /// synchronously. If the command sequence's context lock fails, the actions are dropped
        /// without notice.
        /// </summary>
        public void SetPropertyByAction(List<OperatorInterpolationAction> actions, bool commit)
        {
            if (actions == null || actions.Count == 0 || TimelineMediaModel == null)
                return;
            IMovieEditorModel mem = TimelineMediaModel.TimelineModel.FindParentModel(typeof(IMovieEditorModel)) as IMovieEditorModel;
            if (mem == null)
                return;
            int trackIndex = -1, clipIndex = -1;
            GetIndex(mem.Sequence, ref trackIndex, ref clipIndex);

            IEffect iEffect = GetPropertiesEffect(mem.Sequence, trackIndex, clipIndex);
            if (iEffect == null)
                return;

            ICommandRegistry commandService = PublicInterface.Get<ICommandRegistry>();
            IEffectInterpolationCommand eic = commandService.CreateCommand<IEffectInterpolationCommand>();
            eic.EffectId = iEffect.ObjectId;
            eic.SetActions(actions.ToArray());
            // Keyframes snap within one frame length.
            eic.KeySnapTolerance = TimelineMediaModel.TimelineModel.FrameLength;
            eic.Simulate = !commit;
            eic.SyncKeyframes = false;
            eic.EffectDuration = GetDuration(mem.Sequence, trackIndex, clipIndex);
            if (TimelineMediaModel.TimelineModel.CommandSequence.TryLockContext(eic, 0))
            {
                if (commit)
                    TimelineMediaModel.TimelineModel.CommandSequence.Execute(eic);
                else
                    TimelineMediaModel.TimelineModel.CommandSequence.ExecuteAsync(eic);
            }
        }

        public void OnPreviewDoubleClick(Point pt, Rect contentRect)
        {
            if (PreveiwDoubleClickEvent != null)
                PreveiwDoubleClickEvent(pt, contentRect);
        }

        public void OnPreviewLeftMouseUp(Point pt, double width, double height)
        {
            if (PreviewLeftMouseUp != null)
                PreviewLeftMouseUp(pt, width, height);
        }

        public void NotifyTurnOnPip()
        {
            if (PipTurnOnEvent != null)
                PipTurnOnEvent();
        }

        /// <summary>
        /// Fit maps to the -1 sentinel that the grid size, scroll and content rectangle code treat
        /// as "fit to canvas". Unlisted values fall back to 100%.
        /// </summary>
        double FitZoomEnum2Double(FitZoomEnum value)
        {
            switch (value)
            {
                case FitZoomEnum.fit:
                    return -1.0;
                case FitZoomEnum.persent_10:
                    return 0.1;
                case FitZoomEnum.persent_25:
                    return 0.25;
                case FitZoomEnum.persent_50:
                    return 0.5;
                case FitZoomEnum.persent_75:
                    return 0.75;
                case FitZoomEnum.persent_100:
                    return 1.0;
                case FitZoomEnum.persent_200:
                    return 2.0;
                case FitZoomEnum.persent_400:
                    return 4.0;
                default:
                    return 1.0;
            }
        }

        public void OnTransportPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a zoom selection change is handled. It updates FitZoom, the grid size and
            // scroll notifications, and the marker position.
            if (e.PropertyName == "FitZoomSelectedIndex" && TransportView is TimelineTransportView)
            {
                TimelineTransportView transportView = TransportView as TimelineTransportView;
                var zoomType = transportView.FitZoomComboList[transportView.FitZoomSelectedIndex].Tag as FitZoomEnum?;
                FitZoom = FitZoomEnum2Double(zoomType.Value);
                OnPropertyChanged("PreviewGridWidth");
                OnPropertyChanged("PreviewGridHeight");
                OnPropertyChanged("PreviewScrollBarVis");
                RefreshPivotPoint();
            }

        }

        public void userControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // A resize changes the canvas size that the grid, scroll bars and content rectangle
            // depend on, so all of them are refreshed.
            OnPropertyChanged("PreviewGridWidth");
            OnPropertyChanged("PreviewGridHeight");
            OnPropertyChanged("PreviewScrollBarVis");
            RefreshPivotPoint();
        }

        public delegate bool GetRGBFromSourceImgHandler(double x, double y, ref int rgb);
        public GetRGBFromSourceImgHandler GetRGBFromSourceImg;

        /// <summary>
        /// Expresses the straighten crop as percentages of the rotated result image for each edge.
        /// Example: result 1000×800 with crop region (50,40,900,720) gives top 5, bottom
        /// (800-40-720)/800×100 = 5, left 5 and right 5. All four stay 0 without an edit model or
        /// with a degenerate result.
        /// </summary>
        private void GetCropValue(out double top, out double bottom, out double left, out double right)
        {
            top = 0;
            bottom = 0;
            left = 0;
            right = 0;


            if (TimelineMediaModel == null || _userControl == null)
                return;

            // The straighten canvas's rendered size stands in for the source frame size.
            Size originSize = new Size(_userControl.StraightenCanvas.ActualWidth, _userControl.StraightenCanvas.ActualHeight);

            Rect toMapRectOri = new Rect(originSize);

            System.Windows.Size resultImgSize = StraightenHelper.ResultDimensions(originSize, TimelineMediaModel.StraightenAngle);
            System.Windows.Rect resultCroppingRegion = StraightenHelper.ResultCropping(originSize, toMapRectOri, TimelineMediaModel.StraightenAngle);

            if (!resultImgSize.IsEmpty && !resultCroppingRegion.IsEmpty && resultImgSize.Width > 0 && resultImgSize.Height > 0)
            {
                top = resultCroppingRegion.Y / resultImgSize.Height * 100;
                bottom = (resultImgSize.Height - resultCroppingRegion.Y - resultCroppingRegion.Height) / resultImgSize.Height * 100;

                left = resultCroppingRegion.X / resultImgSize.Width * 100;
                right = (resultImgSize.Width - resultCroppingRegion.X - resultCroppingRegion.Width) / resultImgSize.Width * 100;
            }

        }

        /// <summary>
        /// Sends the crop percentages in the order top, bottom, left, right, together with a
        /// rotation recomputed by CalcRotateValue from the current rotation plus StraightenAngle.
        /// The simulate flag is passed through unchanged.
        /// </summary>
        public void ApplyStraightenEffect(bool simulate)
        {
            if (TimelineMediaModel == null)
                return;

            double top, bottom, left, right;
            GetCropValue(out top, out bottom, out left, out right);

            double[] cropArray = { top, bottom, left, right };

            // Rotate + Straighten需要一次应用
            double rotatevalue, straightenvalue;
            TimelineMediaModel.GetRotateAndStraightenValue(out rotatevalue, out straightenvalue);
            double to_ApplyValue = TimelineMediaModel.CalcRotateValue(rotatevalue + TimelineMediaModel.StraightenAngle);
            TimelineMediaModel.ApplyStraightenEffect(cropArray, to_ApplyValue, simulate);
        }
    }
}
