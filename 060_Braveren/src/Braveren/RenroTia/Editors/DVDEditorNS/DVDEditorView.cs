/*
 * Hosts the DVD editor window as a WPF view. It builds child views for the previews, timeline,
 * navigator, storyline, menu and chapter lists and the library tabs from the nested models of a
 * DVDEditorModel, and places them in a DVDEditorControl whose DataContext is this view. Preview
 * panes appear as tabs: _tabsList holds the docked tabs, ResetTabControls splits them into
 * MainTabControlSource and SecondTabControlSource, and RefreshPreviewSelections selects tabs from
 * the model's ViewerMode and reports the active viewers back. Column widths come from a
 * GridLayoutProfile chosen by whether a second tab control is shown, and splitter drags and
 * size-changed commands update them. Floating, undocking or swapping panes collapses or restores
 * grid rows and columns. The constructor creates the control and default profiles, Initialize
 * reads dual mode, profiles and float states from settings, and Shutdown writes them back before
 * tearing the control down.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using ICommand = System.Windows.Input.ICommand;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.ElromexTools;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;
using Braveren.RenroTia.EditorComponents.DVDEditorComponents;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.EditorComponents.Util.FloatWindow;
using System.Collections;
using MovieEditorNS;
using System.ComponentModel;
using System.Linq;

// Resharper disable CheckNamespace
namespace Braveren.RenroTia.Editors.DVDEditorNS
// Resharper restore CheckNamespace
{
    /// <summary>
    /// Properties here notify by string name, and bindings built in code, such as in
    /// RebindColumnDefinition and InitTimelineMediaEditorView, refer to property names as strings.
    /// A renamed property therefore needs every matching string changed with it.
    /// </summary>
    public class DVDEditorView : EditorView, MovieEditorNS.IPreviewEditorExtender
    {
        #region Variables/Properties
        /// <summary>
        /// Settings section for the dual-mode flag and the layout profiles. Per-preview float
        /// states and the timeline undock state use section names built from ViewName instead.
        /// </summary>
        private const string SettingsPath = "DVDEditorPreview";
        // state
        private DVDEditorControl _userControl;
        /// <summary>
        /// Obtained in the constructor from PublicInterface. Initialize reads from it and Shutdown
        /// writes to it, so it must be set before either runs.
        /// </summary>
        ISettings _settings;
        private readonly ModelCommand _activateMainPreviewCommand;
        private readonly ModelCommand _activateSecondPreviewCommand;
        private readonly ModelCommand _closeTopNestedPanelCommand;   // Close the top nested panel view.
        /// <summary>
        /// One of the two profiles held in _gridLayoutProfiles. GridLayoutProfile is a class, so
        /// the width properties and drag handlers write straight into the dictionary entry that
        /// Shutdown later saves.
        /// </summary>
        private GridLayoutProfile _currLayoutProfile;
        /// <summary>
        /// Keyed by whether two preview tab controls are in use. The true entry is the dual layout
        /// and the false entry the single layout; the constructor fills both with defaults, and
        /// Initialize replaces them with saved values.
        /// </summary>
        private Dictionary<bool, GridLayoutProfile> _gridLayoutProfiles;
        /// <summary>
        /// Docked preview tabs in display order. The constructor seeds it with source, timeline and
        /// menu. PAZ, PAZ view, seamless and colour grade tabs are added and removed by model
        /// notifications, and a preview's tab is taken out while that preview floats.
        /// </summary>
        protected List<TabItemDataView> _tabsList;
        private TabItemDataView _menuItem;
        private TabItemDataView _sourceItem;
        private TabItemDataView _timelineItem;
        private TabItemDataView _pazItem;
        private TabItemDataView _pazViewItem;
        private TabItemDataView _seamlessViewItem;
        private TabItemDataView _colorGradeItem;
        /// <summary>
        /// Holds the undocked timeline window while IsUndockTimeline is true. It is null while the
        /// timeline is docked.
        /// </summary>
        private FloatWindow _floatWindow;
        /// <summary>
        /// Lazily filled by IsTabSourceTimelineEnabled. It stays null until the first read asks the
        /// pixie handler.
        /// </summary>
        private bool? _isTabSourceTimelineEnabled;
        /// <summary>
        /// True only while RefreshPreviewSelections runs. The tab selection setters check it so
        /// that selecting tabs from the model's ViewerMode does not write ViewerMode straight back
        /// to the model.
        /// </summary>
        private bool _keepViewerMode;
        public override string EstoreLink{get{return "DVDMenus";}}
        public override string ViewName{get{return "DVDEditor";}}

        #region MVC MODEL
        /// <summary>
        /// In MVC, the model is the brain behind this editor window. You must specify the type
        /// of the model you are using here. That will cause the returned value here to be auto-cast
        /// into the DVDEditorModel for you.
        ///
        /// You can also set the value here. That will cause this view to add itself as a listener
        /// to the base model AND it will also BREAK any messaging that this view has with
        /// its previous model (which most likely isn't anything, so don't worry about it).
        /// </summary>
        public override IModel Model
        {
            get { return base.Model; }
            set
            {
                // Detaches from the old model before base.Model replaces it. Without this, the old
                // model would keep calling OnPipEdit and OnPivotPointEdit on this view.
                if (DVDEditorModel != null)
                {
                    this.DVDEditorModel.PipEdit -= OnPipEdit;
                    this.DVDEditorModel.PivotPointEdit -= OnPivotPointEdit;
                }
                base.Model = value;
                // The model receives the control's dispatcher. This needs both the new model and
                // the control to exist; if the control is null, the dispatcher is not set here.
                if( DVDEditorModel != null && _userControl != null)
                {
                    DVDEditorModel.UIDispatcher = _userControl.Dispatcher;
                }
                if (DVDEditorModel != null)
                {
                    // Subscribes to the new model's PiP and pivot-point edits, which are forwarded
                    // to the timeline preview.
                    this.DVDEditorModel.PipEdit += OnPipEdit;
                    this.DVDEditorModel.PivotPointEdit += OnPivotPointEdit;
                }
            }
        }

        // Resharper disable InconsistentNaming
        protected DVDEditorModel DVDEditorModel { get { return Model as DVDEditorModel; } }
        // Resharper restore InconsistentNaming

        # region IView
        private IView _pazPreviewView;
        private IView _pazSubView;
        private IView _sourcePreviewView;
        private IView _timelinePreviewView;
        private IView _dvdMenuPreviewView;
        private IView _trimEditorView;
        private IView _tfpEditorView;
        private IView _dummyDVDToolbarView;
        private IView _timelineToolbarView;
        private IView _timelineView;
        private IView _navigatorView;
        private IView _storylineView;
        private IView _seamlessView;
        private IView _colorGradeView;
        private IStorylineConnectorView _storylineConnectorView;
        private IView _dvdMenuListView;
        private IView _dvdChapterListView;
        private IView _surroundPanelView;
        public virtual IView PAZPreviewView
        {
            get
            {
                return _pazPreviewView;
            }
            set
            {
                _pazPreviewView = value;
                OnPropertyChanged("PAZPreviewView");
            }
        }
        public virtual IView PAZSubView
        {
            get
            {
                return _pazSubView;
            }
            set
            {
                _pazSubView = value;
                OnPropertyChanged("PAZSubView");
            }
        }
        public virtual IView SourcePreviewView
        {
            get
            {
                return _sourcePreviewView;
            }
            set
            {
                _sourcePreviewView = value;
                OnPropertyChanged("SourcePreviewView");
            }
        }
        public virtual IView TimelinePreviewView
        {
            get
            {
                return _timelinePreviewView;
            }
            set
            {
                _timelinePreviewView = value;
                OnPropertyChanged("TimelinePreviewView");
            }
        }

        public virtual IView DVDMenuPreviewView
        {
            get
            {
                return _dvdMenuPreviewView;
            }
            set
            {
                _dvdMenuPreviewView = value;
                OnPropertyChanged("DVDMenuPreviewView");
            }
        }

        public virtual IView TrimEditorView
        {
            get
            {
                return _trimEditorView;
            }
            set
            {
                _trimEditorView = value;
                OnPropertyChanged("TrimEditorView");
            }
        }

        public virtual IView TFPEditorView
        {
            get
            {
                return _tfpEditorView;
            }
            set
            {
                _tfpEditorView = value;
                OnPropertyChanged("TFPEditorView");
            }
        }

        public IView DummyDVDToolbarView
        {
            get
            {
                return _dummyDVDToolbarView;
            }
            set
            {
                _dummyDVDToolbarView = value;
                OnPropertyChanged("DummyDVDToolbarView");
            }
        }

        public IView TimelineToolbarView
        {
            get
            {
                return _timelineToolbarView;
            }
            set
            {
                _timelineToolbarView = value;
                OnPropertyChanged("TimelineToolbarView");
            }
        }

        public IView TimelineView
        {
            get
            {
                return _timelineView;
            }
            set
            {
                // Unhooks the width events of the outgoing timeline view before the field is
                // replaced, so that an old view can no longer change the track widths.
                if (_timelineView is ITimelineView)
                {
                    ITimelineView view = _timelineView as ITimelineView;
                    view.TrackHeaderWidthChanged -=
                        OnTimelineTrackHeaderWidthChanged;
                    view.TrackWidthChanged -=
                        OnTimelineTrackWidthChanged;
                }
                _timelineView = value;
                OnPropertyChanged("TimelineView");
                
                // Get the initial values after view initialized
                if (_timelineView is ITimelineView)
                {
                    // These handlers copy the timeline's track header width and track width into
                    // TimelineTrackHeaderWidth and TimelineTrackWidth, which raise their own
                    // change notifications.
                    ITimelineView view = _timelineView as ITimelineView;
                    view.TrackHeaderWidthChanged += 
                        OnTimelineTrackHeaderWidthChanged;
                    view.TrackWidthChanged += 
                        OnTimelineTrackWidthChanged;
                }
            }
        }

        public IView NavigatorView
        {
            get
            {
                return _navigatorView;
            }
            set
            {
                _navigatorView = value;
                OnPropertyChanged("NavigatorView");
            }
        }

        public IView StorylineView
        {
            get
            {
                return _storylineView;
            }
            set
            {
                _storylineView = value;
                OnPropertyChanged("StorylineView");
            }
        }

        public IView SeamlessView
        {
            get
            {
                return _seamlessView;
            }
            set
            {
                // Raises the change only when a different view is assigned. Most other view
                // setters here notify on every assignment.
                if (_seamlessView != value)
                {
                    _seamlessView = value;
                    OnPropertyChanged("SeamlessView");
                }
            }
        }

		public virtual IView ColorGradeView
        {
            get
            {
				return _colorGradeView;
            }
            set
            {
				_colorGradeView = value;
				OnPropertyChanged("ColorGradeView");
            }
        }

        public IStorylineConnectorView StorylineConnectorView
        {
            get
            {
                return _storylineConnectorView;
            }
            set
            {
                _storylineConnectorView = value;
                OnPropertyChanged("TimelineStorylineSyncView");
            }
        }

        public IView DVDMenuListView
        {
            get
            {
                return _dvdMenuListView;
            }
            set
            {
                _dvdMenuListView = value;
                OnPropertyChanged("DVDMenuListView");
            }
        }

        public IView DVDChapterListView
        {
            get
            {
                return _dvdChapterListView;
            }
            set
            {
                _dvdChapterListView = value;
                OnPropertyChanged("DVDChapterListView");
            }
        }

        public IView SurroundPanelView
        {
            get { return _surroundPanelView; }
            set
            {
                _surroundPanelView = value;
                OnPropertyChanged("SurroundPanelView");
            }
        }
        #endregion
        #endregion

        #region MVC VIEW
        /// <summary>
        ///  For this MVC View, the WPF UI object is of FrameworkElement type. This is a pure MVC View.
        /// </summary>
        public override FrameworkElement UIElement { get { return _userControl; } }
        private IView _movieEditorTabView;
        private IView _timelineMediaEditorView;            
        private IView _maskEditView;
        private IView _titleEditView;
        private IRichLibraryView _libView;
        private bool _isSwapLibraryAndPreview;

        public bool IsSwapLibraryAndPreview
        {
            get { return _isSwapLibraryAndPreview; }
            set
            {
                // On a real change, the grids are refilled before the notification is raised.
                // RefreshLibraryAndPreview uses _movieEditorTabView, so the library tab view must
                // already exist.
                if (_isSwapLibraryAndPreview != value)
                {
                    _isSwapLibraryAndPreview = value;
                    RefreshLibraryAndPreview();
                    OnPropertyChanged("IsSwapLibraryAndPreview");
                }
            }
        }
        #endregion

        #endregion

        #region Child Views
        public override void CreateChildViews()
        {
            // First pass: creates generic views for nested models that get no dedicated handling.
            foreach (Model nestedModel in Model.NestedModels)
            {
                // These model types get their views either below, with specific hints and wiring,
                // or in Initialize for MovieEditorTabModel. They are skipped here so that no
                // second view is created for the same model.
                if (nestedModel is ITimelineModel || nestedModel is ISurroundPanelModel || nestedModel is INavigatorModel
                    || nestedModel is IStorylineModel || nestedModel is IPreviewMediaPlayerModel || nestedModel is IRichLibraryModel
                    || nestedModel is DVDMenuPreviewModel || nestedModel is IGenericPreviewModel || nestedModel is ITrimEditorModel
                    || nestedModel is IStorylineConnectorModel || nestedModel is IDVDMenuListModel || nestedModel is IDVDChapterListModel
                    || nestedModel is MovieEditorTabModel || nestedModel is SeamlessTransitionModel)
                {
                    continue;
                }
                // Views use this view's own hint. A model for which ModelViewManager returns null
                // simply gets no view.
                IView nestedView = ModelViewManager.GetView(nestedModel, MvViewHint);
                if (nestedView != null)
                {
                    this.AddNestedView(nestedView);
                }
            }

            using (new GBMess(RD.User, RD.DVDEditorPerformance, "MovieEditorView.Initialize.Player"))
            {
                // The player section runs only when MEDebug.PlayerOn is set. If the model is not a
                // DVDEditorModel, the return leaves the whole method, so the timeline section
                // below is skipped as well.
                if (MEDebug.PlayerOn)
                {
                    DVDEditorModel editorModel = Model as DVDEditorModel;
                    if (editorModel == null)
                        return;

                    // The source preview gets the model's insert-to-timeline command and its data
                    // callback. Hooking PropertyChanging lets OnPreviewPropertyChanging move this
                    // preview's tab when it floats or docks.
                    ISourcePreviewView sourcePreview = ModelViewManager.GetView(editorModel.SourcePreviewModel, new MvViewHint(MvExpertLevel.DCES, "SourcePreview")) as ISourcePreviewView;
                    if (sourcePreview != null)
                    {
                        sourcePreview.InsertToTimelineCommand = editorModel.InsertToTimelineCommand;
                        sourcePreview.GetSourcePreviewData = DVDEditorModel.GetSourcePlayerData;
                        this.AddNestedView(sourcePreview);
                        SourcePreviewView = sourcePreview;
                        ((INotifyPropertyChanging)(SourcePreviewView as IFloatView)).PropertyChanging += OnPreviewPropertyChanging;
                    }

                    IPAZPreviewView pazPreview = ModelViewManager.GetView(DVDEditorModel.PAZPreviewModel, new MvViewHint(MvExpertLevel.DCES, "PAZPreview")) as IPAZPreviewView;
                    if (pazPreview != null)
                    {
                        this.AddNestedView(pazPreview);
                        PAZPreviewView = pazPreview;
                    }

                    // The PAZ sub view uses the same "PAZPreview" hint as the PAZ preview, but it
                    // is built from PAZSubModel.
                    IPAZPreviewView pazSub = ModelViewManager.GetView(DVDEditorModel.PAZSubModel, new MvViewHint(MvExpertLevel.DCES, "PAZPreview")) as IPAZPreviewView;
                    if (pazSub != null)
                    {
                        this.AddNestedView(pazSub);
                        PAZSubView = pazSub;
                    }

                    // Unlike the other views here, the surround panel is assigned and added
                    // without a null check.
                    IView surroundPanel = ModelViewManager.GetView(DVDEditorModel.SurroundPanelModel, MvViewHint);
                    SurroundPanelView = surroundPanel;
                    this.AddNestedView(surroundPanel);

                    IGenericPreviewView timelinePreview = ModelViewManager.GetView(editorModel.TimelinePreviewModel, new MvViewHint(MvExpertLevel.DCES, "TimelineEditorPreview")) as IGenericPreviewView;
                    if (timelinePreview != null)
                    {
                        this.AddNestedView(timelinePreview);
                        ((INotifyPropertyChanging)(timelinePreview as IFloatView)).PropertyChanging += OnPreviewPropertyChanging;
                        // Timeline and menu previews show the dual-mode button; the source preview
                        // does not set it.
                        timelinePreview.IsDualModeButtonVisible = true;
                        TimelinePreviewView = timelinePreview;
                        TimelineEditorPreviewView timelineEditorPreview = timelinePreview as TimelineEditorPreviewView;
                        // These four hooks exist only for the concrete TimelineEditorPreviewView.
                        // Shutdown removes the same four.
                        if (timelineEditorPreview != null)
                        {
                            timelineEditorPreview.PreveiwDoubleClickEvent += OnPreviewDoubleClick;
                            timelineEditorPreview.PreviewLeftMouseUp += OnPreviewLeftButtonUp;
                            timelineEditorPreview.PipTurnOnEvent += OnPipTurnOn;
                            ((View)timelineEditorPreview).PropertyChanged += timelinePreviewView_PropertyChanged;
                        }
                    }

                    IGenericPreviewView seamlessPreview = ModelViewManager.GetView(editorModel.SeamlessTransitionModel, new MvViewHint(MvExpertLevel.DCES, "SeamlessTransitionView")) as IGenericPreviewView;
                    if (seamlessPreview != null)
                    {
                        this.AddNestedView(seamlessPreview);
                        ((INotifyPropertyChanging)(seamlessPreview as IFloatView)).PropertyChanging += OnPreviewPropertyChanging;
                        SeamlessView = seamlessPreview;
                    }

                    IGenericPreviewView menuPreview = ModelViewManager.GetView(editorModel.DVDMenuPreviewModel, new MvViewHint(MvExpertLevel.DCES, "DVDMenuPreview")) as IGenericPreviewView;
                    if (menuPreview != null)
                    {
                        this.AddNestedView(menuPreview);
                        ((INotifyPropertyChanging)(menuPreview as IFloatView)).PropertyChanging += OnPreviewPropertyChanging;
                        menuPreview.IsDualModeButtonVisible = true;
                        DVDMenuPreviewView = menuPreview;
                    }

                    // The trim editor exists only when the MediaTrimType feature is on. Otherwise
                    // TrimEditorView stays null, and IsTrimModeExtended checks the same feature,
                    // so ActiveTimelinePreviewView does not pick a missing trim editor.
                    if (editorModel.IsFeatureEnabled[PixieFeatureenum.MediaTrimType.ToString()])
                    {
                        IView trimEditor = ModelViewManager.GetView(editorModel.TrimEditorModel, new MvViewHint(MvExpertLevel.DCES, "TrimEditor"));
                        if (trimEditor != null)
                        {
                            this.AddNestedView(trimEditor);
                            TrimEditorView = trimEditor;
                        }
                    }

                    // Menu and chapter lists are created with a default hint.
                    IView menuList = ModelViewManager.GetView(editorModel.DVDMenuListModel, new MvViewHint());
                    if (menuList != null)
                    {
                        this.AddNestedView(menuList);
                        DVDMenuListView = menuList;
                    }

                    IView tfpEditor = ModelViewManager.GetView(editorModel.TFPEditorModel, new MvViewHint(MvExpertLevel.DCES, "TFPEditor"));
                    if (tfpEditor != null)
                    {
                        this.AddNestedView(tfpEditor);
                        TFPEditorView = tfpEditor;
                    }

                    IView chapterList = ModelViewManager.GetView(editorModel.DVDChapterListModel, new MvViewHint());
                    if (chapterList != null)
                    {
                        this.AddNestedView(chapterList);
                        DVDChapterListView = chapterList;
                    }
                }
            }

            using (new GBMess(RD.User, RD.DVDEditorPerformance, "MovieEditorView.Initialize.Timeline"))
            {
                // The timeline section runs only under MEDebug.TimelineOn. Navigator and storyline
                // are further gated by their own flags.
                if (MEDebug.TimelineOn)
                {
                    // Assigning TimelineView also subscribes to its track width events through the
                    // setter.
                    TimelineView = ModelViewManager.GetView(DVDEditorModel.TimelineModel, new MvViewHint(MvExpertLevel.Expert, "TimelineView"));
                    this.AddNestedView(TimelineView);
                    if (MEDebug.NavigatorOn)
                    {
                        if (DVDEditorModel.IsFeatureEnabled[PixieFeatureenum.Navigator.ToString()])
                        {
                            // One NavigatorModel backs three views: the navigator, a scrubber and
                            // a time range view. The latter two are nested inside the navigator
                            // rather than added to this view directly.
                            NavigatorView = ModelViewManager.GetView(DVDEditorModel.NavigatorModel, new MvViewHint(MvExpertLevel.Expert, "NavigatorView NoSelection"));
                            IView scrubberView = ModelViewManager.GetView(DVDEditorModel.NavigatorModel, new MvViewHint(MvExpertLevel.Expert, "ScrubberViewNoBubble"));
                            NavigatorView.AddNestedView(scrubberView);
                            IView timeRangeView = ModelViewManager.GetView(DVDEditorModel.NavigatorModel, new MvViewHint(MvExpertLevel.Expert, "NavigatorTimeRangeView"));
                            NavigatorView.AddNestedView(timeRangeView);
                            this.AddNestedView(NavigatorView);
                        }
                    }
                    if (MEDebug.StorylineOn)
                    {
                        StorylineView = ModelViewManager.GetView(DVDEditorModel.StorylineModel, new MvViewHint());
                        this.AddNestedView(StorylineView);
                    }
                    // The connector links storyline and timeline ranges. It is created only when
                    // both views expose IViewRangeConnectionPin<MTime>; with the storyline flag
                    // off, StorylineView is null and the connector is skipped.
                    if (DVDEditorModel.StorylineConnectorModel != null)
                    {
                        IViewRangeConnectionPin<MTime> storylinePin = StorylineView as IViewRangeConnectionPin<MTime>;
                        IViewRangeConnectionPin<MTime> timelinePin = TimelineView as IViewRangeConnectionPin<MTime>;
                        if (timelinePin != null && storylinePin != null)
                        {
                            StorylineConnectorView = ModelViewManager.GetView(DVDEditorModel.StorylineConnectorModel, new MvViewHint()) as IStorylineConnectorView;
                            if (StorylineConnectorView != null)
                            {
                                StorylineConnectorView.SetConnectionPins(storylinePin, timelinePin);
                                this.AddNestedView(StorylineConnectorView as IView);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Used when IsSwapLibraryAndPreview changes. Both grids are emptied and refilled so that
        /// the library tab view and the shared "previewContent" resource change places: unswapped
        /// puts the library in firstGrid, swapped puts it in secondGrid.
        /// </summary>
        private void RefreshLibraryAndPreview()
        {
            _userControl.firstGrid.Children.Clear();
            _userControl.secondGrid.Children.Clear();
            if (_isSwapLibraryAndPreview)
            {
                _userControl.secondGrid.Children.Add(_movieEditorTabView.UIElement);
                _userControl.firstGrid.Children.Add(_userControl.FindResource("previewContent") as UIElement);
                return;
            }
            _userControl.firstGrid.Children.Add(_movieEditorTabView.UIElement);
            _userControl.secondGrid.Children.Add(_userControl.FindResource("previewContent") as UIElement);
        }

        /// <summary>
        /// Handles nested models added after creation. After the base call, a view is built only
        /// for a model that is actually in NestedModels.
        /// </summary>
        public override void OnModelNestedModelAdded(IModel m)
        {
            base.OnModelNestedModelAdded(m);
            if (Model.NestedModels.Contains(m))
            {
                // Full-sized editor models get no view here.
                if (m is IEditorModel && (m as IEditorModel).IsFullsized)
                    return;
                IView view = ModelViewManager.GetView(m, MvViewHint);
                if (view != null)
                {
                    this.AddNestedView(view);
                    if (m is IEditorModel)
                    {
                        // Only editor models have their UI placed into firstGrid. RemoveNestedView
                        // takes such elements out again.
                        _userControl.firstGrid.Children.Add(view.UIElement);
                    }
                    // The view is initialized after it is added and placed.
                    view.Initialize(new MVCInfo());
                }
            }
        }

        public override void RemoveNestedView(IView view)
        {
            base.RemoveNestedView(view);
            // Only elements that were placed in firstGrid are removed. Controls hosted elsewhere
            // are left to the base removal.
            if (_userControl != null && _userControl.firstGrid.Children.Contains(view.UIElement))
            {
                _userControl.firstGrid.Children.Remove(view.UIElement);
            }
        }

        public override void Initialize(MVCInfo info)
        {
            using (new GBMess(RD.User, RD.DVDEditorPerformance, "DVDEditorView.Initialize"))
            {
                base.Initialize(info);
                using (new GBMess(RD.User, RD.DVDEditorPerformance, "DVDEditorView.Initialize.Toolbar"))
                {
                    if (MEDebug.ToolBarOn)
                    {
                        // The toolbar view is built from this editor's own model with the
                        // "ToolbarView" hint. Buttons are injected from two resource dictionaries,
                        // timeline commands first and DVD commands second, looked up by these
                        // exact keys.
                        TimelineToolBarView toolBarView = ModelViewManager.GetView(Model, new MvViewHint(MvExpertLevel.Expert, "ToolbarView")) as TimelineToolBarView;
                        if (toolBarView != null)
                        {
                            this.AddNestedView(toolBarView);
                            TimelineToolbarView = toolBarView;
                            ResourceDictionary timelineCommands = new ResourceDictionary();
                            timelineCommands.Source = new Uri("pack://application:,,,/X_MovieEditorComponents;component/TimelineView/TimelineToolBarInjectedCommands.xaml", UriKind.Absolute);
                            toolBarView.AddToolBarButtonsCollection(timelineCommands["TimelineToolbarItemsCollection"] as IEnumerable);
                            ResourceDictionary dvdCommands = new ResourceDictionary();
                            dvdCommands.Source = new Uri("pack://application:,,,/X_DVDEditor;component/DVDEditorToolBarInjectedCommands.xaml", UriKind.Absolute);
                            toolBarView.AddToolBarButtonsCollection(dvdCommands["DVDEditorToolbarItemsCollection"] as IEnumerable);
                        }
                    }
                }
                using (new GBMess(RD.User, RD.DVDEditorPerformance, "DVDEditorView.Initialize.Browser"))
                {
                    if (MEDebug.BrowserOn)
                    {
                        // If a library view is already set, for example on a repeated Initialize,
                        // its play handler is detached before a new one is attached to the freshly
                        // fetched view.
                        if (_libView != null)
                        {
                            ((IMediaLibraryView)_libView).ItemPlayStarting -= OnLibraryItemPlayStarting;
                        }
                        IView tabView = ModelViewManager.GetView(DVDEditorModel.MovieEditorTabModel, MvViewHint);
                        // The float owner is given to the tab view before it is initialized.
                        UpdateFloatWindowOwner(tabView, FloatWindowOwner);
                        tabView.Initialize(new MVCInfo());
                        _libView = (tabView as MovieEditorTabView).LibView;
                        if (_libView != null)
                        {
                            _libView.SetNewProjectButtonVis(true);
                        }
                        // The library shows only its toolbar, items and status bar parts.
                        _libView.VisibleParts = BrowserLayoutParts.Toolbar | BrowserLayoutParts.Items | BrowserLayoutParts.StatusBar;
                        ((IMediaLibraryView)_libView).ItemPlayStarting += OnLibraryItemPlayStarting;
                        ((INotifyPropertyChanged)(_libView as IView)).PropertyChanged += OnLibPropertyChanged;
                        // The mask and title editors share OnTimPropertyChanged with the timeline
                        // media editor. A float change in any of them recomputes columns and rows.
                        _maskEditView = (tabView as MovieEditorTabView).MaskEditorView;
                        ((INotifyPropertyChanged)_maskEditView).PropertyChanged += OnTimPropertyChanged;
                        _titleEditView = (tabView as MovieEditorTabView).TitleEditorView;
                        ((INotifyPropertyChanged)_titleEditView).PropertyChanged += OnTimPropertyChanged;
                        // In the unswapped layout, the tab view goes into firstGrid.
                        // _movieEditorTabView is needed later by RefreshLibAndPreview,
                        // RefreshLibraryAndPreview and InitTimelineMediaEditorView.
                        _userControl.firstGrid.Children.Add(tabView.UIElement);
                        _movieEditorTabView = tabView;
                    }
                }
            }

            // The shared "previewContent" resource is placed in secondGrid; this is also the
            // unswapped layout.
            _userControl.secondGrid.Children.Add(_userControl.FindResource("previewContent") as UIElement);
            // The chapter list accepts drops over the timeline's UI element when both views exist.
            if (DVDChapterListView is IDVDChapterListView && TimelineView != null)
            {
                (DVDChapterListView as IDVDChapterListView).OverlayDropControl = TimelineView.UIElement;
            }
            DummyDVDToolbarView = FindView("DVDToolbar", true);
            // When the saved flag equals the current one, the tabs are rebuilt directly. Otherwise
            // the value is passed to the model, and the IsDualMode case in OnModelPropertyChanged
            // rebuilds the tabs when that notification arrives.
            bool isDualMode = _settings.ReadSettingBool(SettingsPath, "IsDualMode", false);
            if (IsDualMode == isDualMode)
            {
                ResetTabControls(IsDualMode);
            }
            else
            {
                IsDualMode = isDualMode;
            }
            // The current dictionary is passed as the default, so the constructor's profiles
            // remain when nothing is saved. Saved widths are fractions, which serve the same way
            // as star sizes.
            _gridLayoutProfiles = _settings.ReadObjectBin<Dictionary<bool, GridLayoutProfile>>(SettingsPath, "LayoutGridProfiles", _gridLayoutProfiles);
            _currLayoutProfile = _gridLayoutProfiles[IsDualMode];
            // Float states are stored under keys built from both view names. For a child named X,
            // the section is "DVDEditorX" and the key "DVDEditorXIsFloat".
            if (SourcePreviewView != null)
            {
                (SourcePreviewView as IFloatView).IsFloat = _settings.ReadSettingBool(ViewName + SourcePreviewView.ViewName, ViewName + SourcePreviewView.ViewName + "IsFloat", false);
            }
            if (TimelinePreviewView != null)
            {
                (TimelinePreviewView as IFloatView).IsFloat = _settings.ReadSettingBool(ViewName + TimelinePreviewView.ViewName, ViewName + TimelinePreviewView.ViewName + "IsFloat", false);
            }
            if (SeamlessView != null)
            {
                (SeamlessView as IFloatView).IsFloat = _settings.ReadSettingBool(ViewName + SeamlessView.ViewName, ViewName + SeamlessView.ViewName + "IsFloat", false);
            }
            if (DVDMenuPreviewView != null)
            {
                (DVDMenuPreviewView as IFloatView).IsFloat = _settings.ReadSettingBool(ViewName + DVDMenuPreviewView.ViewName, ViewName + DVDMenuPreviewView.ViewName + "IsFloat", false);
            }
            if (DVDEditorModel != null)
            {
                // Restores whether the timeline was undocked. The model's IsUndockTimeline
                // notification opens the float window.
                DVDEditorModel.IsUndockTimeline = _settings.ReadSettingBool(ViewName + "Timeline_", ViewName + "Timeline_IsFloat", false);
            }
            // Runs last because it needs _movieEditorTabView, which the browser section sets.
            InitTimelineMediaEditorView();
        }

        public override void Shutdown()
        {
            MemDebug.ShouldCollect(this, typeof(DVDEditorModel).Name, "View");
            MemDebug.ShouldCollect(_userControl, typeof(DVDEditorModel).Name, "Control");
            // Removes the four hooks added in CreateChildViews for the concrete timeline preview.
            TimelineEditorPreviewView previewView = TimelinePreviewView as TimelineEditorPreviewView;
            if (previewView != null)
            {
                ((View)previewView).PropertyChanged -= timelinePreviewView_PropertyChanged;
                previewView.PreveiwDoubleClickEvent -= OnPreviewDoubleClick;
                previewView.PreviewLeftMouseUp -= OnPreviewLeftButtonUp;
                previewView.PipTurnOnEvent -= OnPipTurnOn;
            }
            // Settings are written before base.Shutdown and before the control is torn down, while
            // the model and child views can still be read.
            _settings.WriteSettingBool(SettingsPath, "IsDualMode", IsDualMode);
            foreach (KeyValuePair<bool, GridLayoutProfile> pair in _gridLayoutProfiles)
            {
                // Saved widths are normalised to fractions of their pair, rounded to two places,
                // before being written out. Example: library 300 and preview 700 are stored as 0.3
                // and 0.7. A pair whose sum is zero, as the single-mode profile's tab pair can be
                // (0 + 0), is written as it is, since the division would give NaN.
                double total = pair.Value.libraryColWidth + pair.Value.previewColWidth;
                pair.Value.libraryColWidth = Math.Round(pair.Value.libraryColWidth / total, 2);
                pair.Value.previewColWidth = Math.Round(pair.Value.previewColWidth / total, 2);
                total = pair.Value.mainTabColWidth + pair.Value.secondTabColWidth;
                if (total > 0)
                {
                    pair.Value.mainTabColWidth = Math.Round(pair.Value.mainTabColWidth / total, 2);
                    pair.Value.secondTabColWidth = Math.Round(pair.Value.secondTabColWidth / total, 2);
                }
            }
            // Since _currLayoutProfile shares objects with this dictionary, its widths are
            // fractions from this point on.
            _settings.WriteObjectBin(SettingsPath, "LayoutGridProfiles", _gridLayoutProfiles);
            if (SourcePreviewView != null)
            {
                _settings.WriteSettingBool(ViewName + SourcePreviewView.ViewName, ViewName + SourcePreviewView.ViewName + "IsFloat", (SourcePreviewView as IFloatView).IsFloat);
            }
            if (TimelinePreviewView != null)
            {
                _settings.WriteSettingBool(ViewName + TimelinePreviewView.ViewName, ViewName + TimelinePreviewView.ViewName + "IsFloat", (TimelinePreviewView as IFloatView).IsFloat);
            }
            if (SeamlessView != null)
            {
                _settings.WriteSettingBool(ViewName + SeamlessView.ViewName, ViewName + SeamlessView.ViewName + "IsFloat", (SeamlessView as IFloatView).IsFloat);
            }
            if (DVDMenuPreviewView != null)
            {
                _settings.WriteSettingBool(ViewName + DVDMenuPreviewView.ViewName, ViewName + DVDMenuPreviewView.ViewName + "IsFloat", (DVDMenuPreviewView as IFloatView).IsFloat);
            }
            if (DVDEditorModel != null)
            {
                _settings.WriteSettingBool(ViewName + "Timeline_", ViewName + "Timeline_IsFloat", DVDEditorModel.IsUndockTimeline);
            }
            // Both tab sources are cleared before the base shutdown.
            MainTabControlSource = SecondTabControlSource = null;
            base.Shutdown();
            if (_userControl != null)
            {
                // Bindings are cleared first, then the first grid and the canvas are shut down,
                // and the control is released.
                BindingOperations.ClearAllBindings(_userControl);
                _userControl.firstGrid.Children.Clear();
                _userControl.MainCanvas.Shutdown();
                _userControl.DataContext = null;
                _userControl.Shutdown();
                _userControl = null;
            }
            // Detaches from the library and from the editors that share OnTimPropertyChanged.
            if (_libView != null)
            {
                ((IMediaLibraryView)_libView).ItemPlayStarting -= OnLibraryItemPlayStarting;
                ((INotifyPropertyChanged)(_libView as IView)).PropertyChanged -= OnLibPropertyChanged;
                _libView = null;
            }
            if (_timelineMediaEditorView != null)
            {
                ((INotifyPropertyChanged)_timelineMediaEditorView).PropertyChanged -= OnTimPropertyChanged;
                _timelineMediaEditorView = null;
            }
            if (_titleEditView != null)
            {
                ((INotifyPropertyChanged)_titleEditView).PropertyChanged -= OnTimPropertyChanged;
                _titleEditView = null;
            }
        }

        private void OnPreviewPropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            // Only IFloatView senders are handled, and only their IsFloat changes.
            IFloatView floatView = sender as IFloatView;
            if (floatView == null)
                return;
            // Each preview has a fixed home slot in _tabsList: source 0, timeline 1, menu 2.
            int tabIndex = 0;
            if (e.PropertyName == "IsFloat")
            {
                TabItemDataView tabItem = null;
                if (floatView == _sourcePreviewView)
                {
                    tabItem = _sourceItem;
                }
                else if (floatView == _timelinePreviewView)
                {
                    tabItem = _timelineItem;
                    tabIndex = 1;
                }
                else if (floatView == _dvdMenuPreviewView)
                {
                    tabItem = _menuItem;
                    tabIndex = 2;
                }
                if (tabItem == null)
                    return;
                // This runs on PropertyChanging, so IsFloat still holds the old value. A preview
                // that floats now is about to dock and its tab goes back into its slot; a docked
                // preview is about to float and its tab is removed.
                if (floatView.IsFloat)
                {
                    // A slot past the end is appended instead. For example, menu with index 2 and
                    // a list of one item gets added as the second item.
                    if (tabIndex > _tabsList.Count)
                    {
                        _tabsList.Add(tabItem);
                    }
                    else
                    {
                        _tabsList.Insert(tabIndex, tabItem);
                    }
                }
                else
                {
                    _tabsList.Remove(tabItem);
                }
                // Tab controls are rebuilt before the rows, because RefreshRowDefinitions reads
                // the tab sources.
                ResetTabControls(DVDEditorModel.IsDualMode);
                RefreshRowDefinitions();
            }
        }

        private void OnLibPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Library floating or docking changes which columns and rows hold content.
            if (e.PropertyName == "IsFloat")
            {
                RefreshLibAndPreview();
                RefreshRowDefinitions();
            }
        }

        private void OnTimPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Shared by the mask, title and timeline media editors.
            if (e.PropertyName == "IsFloat")
            {
                RefreshLibAndPreview();
                RefreshRowDefinitions();
            }
        }

        private void RefreshRowDefinitions()
        {
            // Top is "all floating" when the library, timeline media editor, mask and title
            // editors all float and both tab sources are empty. A missing timeline media editor
            // counts as not floating.
            bool isAllTopFloating = true;
            isAllTopFloating &= (_libView as IFloatView).IsFloat;
            isAllTopFloating &= _timelineMediaEditorView != null && (_timelineMediaEditorView as IFloatView).IsFloat;
            isAllTopFloating &= (_maskEditView as IFloatView).IsFloat;
            isAllTopFloating &= (_titleEditView as IFloatView).IsFloat;
            isAllTopFloating &= MainTabControlSource == null || MainTabControlSource.Count == 0;
            isAllTopFloating &= SecondTabControlSource == null || SecondTabControlSource.Count == 0;
            bool isTimelineUndocked = DVDEditorModel.IsUndockTimeline;
            // Normal layout: the rows are reloaded with minimum heights of 200 and 250 and the
            // splitter is shown.
            if (!isAllTopFloating && !isTimelineUndocked)
            {
                _userControl.LoadRowDefinitions();
                _userControl.MainGrid.RowDefinitions[0].MinHeight = 200;
                _userControl.MainGrid.RowDefinitions[1].MinHeight = 250;
                _userControl.horzGridSplitter.Visibility = Visibility.Visible;
                return;
            }
            // Collapses the top row to zero and gives the bottom row all the space. When the top
            // floats and the timeline is also undocked, this case takes precedence.
            if (isAllTopFloating)
            {
                _userControl.MainGrid.RowDefinitions[0].MinHeight = 0;
                _userControl.MainGrid.RowDefinitions[0].Height = new GridLength(0);
                _userControl.MainGrid.RowDefinitions[1].Height = new GridLength(1, GridUnitType.Star);
                _userControl.horzGridSplitter.Visibility = Visibility.Hidden;
                return;
            }
            // Undocked timeline: the bottom row collapses and the top row takes all the space.
            if (isTimelineUndocked)
            {
                _userControl.MainGrid.RowDefinitions[0].Height = new GridLength(1, GridUnitType.Star);
                _userControl.MainGrid.RowDefinitions[1].MinHeight = 0;
                _userControl.MainGrid.RowDefinitions[1].Height = new GridLength(0);
                _userControl.horzGridSplitter.Visibility = Visibility.Hidden;
            }
        }

        private void OnLibraryItemPlayStarting(object sender, BrowserItemPlayEventArgs e)
        {
            // Preview and full-screen plays from the library are cancelled by setting the mode to
            // None and are replaced by playing the selected source clip through the model.
            if (e.Mode == BrowserItemPlayMode.Preview || e.Mode == BrowserItemPlayMode.FullScreen)
            {
                e.Mode = BrowserItemPlayMode.None;
                if (DVDEditorModel != null)
                {
                    DVDEditorModel.PlayPauseSelectedSourceClip();
                }
            }
        }

        private void OnTimelineTrackHeaderWidthChanged(object sender, TrackWidthChangedEventArgs e)
        {
            TimelineTrackHeaderWidth = e.NewWidth;
        }

        private void OnTimelineTrackWidthChanged(object sender, TrackWidthChangedEventArgs e)
        {
            TimelineTrackWidth = e.NewWidth;
        }
        #endregion

        // Resharper disable InconsistentNaming
		#region Constructor
        public DVDEditorView()
        {
            // Creates every command, the control and the tabs. The control's DataContext is this
            // view, so its bindings read the properties below.
            _closeTopNestedPanelCommand = new ModelCommand(ExecuteCloseTopNestedPanel, null);
            _setTimelinePreviewModeCommand = new ModelCommand(ExecuteSetTimelinePreviewMode, null);
            _activateMainPreviewCommand = new ModelCommand(ExecuteActivateMainPreview, null);
            _activateSecondPreviewCommand = new ModelCommand(ExecuteActivateSecondPreview, null);
            _mainGridSizeChangedCommand = new ModelCommand(MainGridSizeChangedCommandExec, null);
            _previewPanelSizeChangedCommand = new ModelCommand(PreviewPanelSizeChangedCommandExec, null);
            _thumbDragDeltaCommand = new ModelCommand(ThumbDragDeltaCommandExec, null);
            _userControl = new DVDEditorControl()
            {
                DataContext = this,
            };
            // Settings are read in Initialize and written in Shutdown.
            _settings = PublicInterface.Get<ISettings>();

            _tabsList = new List<TabItemDataView>();
            // Source, PAZ and seamless items are created with true as the second argument;
            // timeline, menu, PAZ view and colour grade with false. ResetTabControls splits tabs
            // by IsInMainTab.
            _sourceItem = new TabItemDataView(PlayerBarViewModes.Source, true);
            _timelineItem = new TabItemDataView(PlayerBarViewModes.Timeline, false);
            _menuItem = new TabItemDataView(PlayerBarViewModes.Menu, false);
            _tabsList.Add(_sourceItem);
            _tabsList.Add(_timelineItem);
            _tabsList.Add(_menuItem);
            // These items are not in _tabsList yet. The AddPAZViewer, AddSeamlessViewer and
            // AddColorGrade notifications add them.
            _pazItem = new TabItemDataView(PlayerBarViewModes.PAZ, true);
            _pazViewItem = new TabItemDataView(PlayerBarViewModes.PAZView, false);
            _seamlessViewItem = new TabItemDataView(PlayerBarViewModes.SeamlessView, true);
            _colorGradeItem = new TabItemDataView(PlayerBarViewModes.ColorGrade, false);
            // Defaults: the dual layout splits library and preview 0.3 to 0.7 with minimum widths
            // 400 and 194; the single layout has no second column width or minimum.
            _gridLayoutProfiles = new Dictionary<bool, GridLayoutProfile>()
            {
                {
                    true,
                    new GridLayoutProfile()
                    {
                        libraryColWidth = .3,
                        previewColWidth = .7,
                        minPreviewColWidth = 400,
                        minSecondTabColWidth = 194
                    }
                },
                {
                    false,
                    new GridLayoutProfile()
                    {
                        minSecondTabColWidth = 0,
                        secondTabColWidth = 0
                    }
                }
            };
            // The view starts in single layout with all three tabs in the main control. Since no
            // model is set yet, RefreshPreviewSelections returns early.
            _currLayoutProfile = _gridLayoutProfiles[false];

            ResetTabControls(false);
        }
        private IView ActiveTimelinePreviewView
        {
            // Picks the preview that receives the active timeline preview model: trim editor
            // first, then TFP editor, then the timeline preview.
            get
            {
                if (IsTrimModeExtended)
                    return TrimEditorView;
                if (IsTFPModeExtended)
                    return TFPEditorView;
                return TimelinePreviewView;
            }
        }
		
		#endregion
        #region IView metods
        public override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // Points whichever timeline preview is active at the model's new active preview
                // model.
                case "ActiveTimelinePreviewModel":
                    if (ActiveTimelinePreviewView != null)
                        ActiveTimelinePreviewView.Model = DVDEditorModel.ActiveTimelinePreviewModel;
                    break;
                case "IsTrimMode":
                    // Trim mode changes which extended mode applies, so all three derived flags
                    // are re-announced.
                    OnPropertyChanged("IsTrimModeExtended");
                    OnPropertyChanged("IsTFPModeExtended");
                    OnPropertyChanged("IsNormalExtended");
                    break;
                case "ViewerMode":
                    // Selects tabs for the new viewer mode; _keepViewerMode keeps this from
                    // writing the mode back.
                    RefreshPreviewSelections();
                    OnPropertyChanged("IsMainPreviewActive");
                    break;
                case "PipEditMode":
                    // Pushes the model's PiP edit mode to the preview: None hides the PiP overlay
                    // and any other mode shows it. timelinePreviewView_PropertyChanged carries
                    // changes the other way.
                    TimelineEditorPreviewView previewView = TimelinePreviewView as TimelineEditorPreviewView;
                    if (previewView != null)
                    {
                        previewView.PipVis = DVDEditorModel.TimelineModel.PipEditMode == PipEditMode.None ? 
                            Visibility.Collapsed : Visibility.Visible;
                        previewView.CurEditMode = DVDEditorModel.TimelineModel.PipEditMode;
                    }
                    break;
                case "AddPAZViewer":
                    // Adding the PAZ viewer adds both PAZ tabs at most once each and forces dual
                    // mode.
                    if( !_tabsList.Contains(_pazItem))
                    {
                        _tabsList.Add(_pazItem);
                    }
                    if( !_tabsList.Contains(_pazViewItem))
                    {
                        _tabsList.Add(_pazViewItem);
                    }
                    DVDEditorModel.IsDualMode = true;
                    ResetTabControls(DVDEditorModel.IsDualMode);
                    break;
                case "RemovePAZViewer":
                    if (_tabsList.Contains(_pazItem))
                    {
                        _tabsList.Remove(_pazItem);
                    }
                    if (_tabsList.Contains(_pazViewItem))
                    {
                        _tabsList.Remove(_pazViewItem);
                    }
                    // Dual mode is turned off only if no seamless tab still needs it.
                    if(!_tabsList.Contains(_seamlessViewItem))
                    {
                        DVDEditorModel.IsDualMode = false;
                    }
                    ResetTabControls(DVDEditorModel.IsDualMode);
                    break;
                case "AddSeamlessViewer":
                    // Adding the seamless viewer also forces dual mode.
                    if (!_tabsList.Contains(_seamlessViewItem))
                    {
                        _tabsList.Add(_seamlessViewItem);
                    }
                    DVDEditorModel.IsDualMode = true;
                    ResetTabControls(DVDEditorModel.IsDualMode);
                    break;
                case "RemoveSeamlessViewer":
                    // Removing the seamless viewer leaves dual mode even if PAZ tabs remain.
                    if (_tabsList.Contains(_seamlessViewItem))
                    {
                        _tabsList.Remove(_seamlessViewItem);
                        DVDEditorModel.IsDualMode = false;
                        ResetTabControls(DVDEditorModel.IsDualMode);
                    }
                    break;
                case "AddColorGrade":
                    // The colour grade tab is added or removed without changing dual mode.
                    if (!_tabsList.Contains(_colorGradeItem))
                    {
                        _tabsList.Add(_colorGradeItem);
                        ResetTabControls(DVDEditorModel.IsDualMode);
                    }
                    break;
                case "RemoveColorGrade":
                    if (_tabsList.Contains(_colorGradeItem))
                    {
                        _tabsList.Remove(_colorGradeItem);
                        ResetTabControls(DVDEditorModel.IsDualMode);
                    }
                    break;
                case "IsDualMode":
                    // Falls back to the plain timeline preview model when the model has no active
                    // preview model.
                    if (ActiveTimelinePreviewView != null)
                    {
                        if (DVDEditorModel.ActiveTimelinePreviewModel != null)
                            ActiveTimelinePreviewView.Model = DVDEditorModel.ActiveTimelinePreviewModel;
                        else
                            ActiveTimelinePreviewView.Model = DVDEditorModel.TimelinePreviewModel;
                    }
                    // Switches profiles on IsDualMode here, but ResetTabControls then picks again
                    // by IsShowDualPreview, which can differ when one side would be empty.
                    _currLayoutProfile = _gridLayoutProfiles[IsDualMode];
                    ResetTabControls(IsDualMode);
                    OnPropertyChanged("IsTrimModeExtended");
                    OnPropertyChanged("IsTFPModeExtended");
                    OnPropertyChanged("IsNormalExtended");
                    OnPropertyChanged("IsMainPreviewActive");
                    break;
                case "IsUndockTimeline":
                    // Undocking moves the timeline content out of its host into a float window.
                    // Docking closes that window unless it is already closing, then puts the
                    // content back.
                    if (DVDEditorModel.IsUndockTimeline)
                    {
                        _userControl.timelineContent.Content = null;
                        _floatWindow = FloatWindow.OpenUndockWindow(this, _userControl.TimelineContent);
                    }
                    else
                    {
                        if (!_floatWindow.IsClosing)
                            _floatWindow.Close();
                        _floatWindow = null;
                        _userControl.timelineContent.Content = _userControl.TimelineContent;
                    }
                    // Rows are recomputed so that an undocked timeline leaves no empty bottom row.
                    RefreshRowDefinitions();
                    break;
                case "SelectedProject":
                    // Scrolls the project tabs to the selected project.
                    _userControl.ScrollToCurProjectTab();
                    break;
                case "TimelineMediaEditorModel":
                    // Covers a timeline media editor model that arrives after Initialize.
                    InitTimelineMediaEditorView();
                    break;
            }

        }	

        /// <summary>
        /// Initializes the timeline media editor view if the editor tab model is already initialized
        /// ( initialization to take care of both NDE initialization case and logging in NGS scenario where timeline is already
        /// initialized and tab model initialization is detected later ).
        /// </summary>
        private void InitTimelineMediaEditorView()
        {
            if (DVDEditorModel.TimelineMediaEditorModel != null)
            {
                // Without the library tab view from Initialize, this returns and is retried when
                // the TimelineMediaEditorModel notification arrives.
                if (_movieEditorTabView == null)
                {
                    return;
                }
                // Without a colour grade view, the timeline media editor is not wired either.
                IView colorGradeView = ModelViewManager.GetView(DVDEditorModel.ColorGradeModel, new MvViewHint(MvExpertLevel.DCES, "ColorGradeView"));
                if (colorGradeView == null)
                {
                    return;
                }

                if (colorGradeView != null)
                {
                    colorGradeView.Initialize(new MVCInfo());
                    this.AddNestedView(colorGradeView);
                    ColorGradeView = colorGradeView;
                }
                // The timeline media editor view comes from the tab view, and its float changes
                // reach OnTimPropertyChanged.
                _timelineMediaEditorView = ((MovieEditorTabView)_movieEditorTabView).TimelineMediaEditorView;
                ((INotifyPropertyChanged)_timelineMediaEditorView).PropertyChanged += OnTimPropertyChanged;

                // Binds the visibility of the second canvas item to the marker list panel flag,
                // two-way through BooleanToVisibilityConverter: true maps to Visible and false to
                // Collapsed.
                Binding canvasBinding = new Binding();
                canvasBinding.Source = DVDEditorModel.TimelineMediaEditorModel;
                canvasBinding.Path = new PropertyPath("Markers.Properties.IsListPanelActivated");
                canvasBinding.Converter = new BooleanToVisibilityConverter();
                canvasBinding.Mode = BindingMode.TwoWay;

                // The binding is applied only when the canvas holds at least three items and item
                // 1 is an EditorCanvasItem.
                if (_userControl.MainCanvas.CanvasItems != null && _userControl.MainCanvas.CanvasItems.Count > 2)
                {
                    EditorCanvasItem item = _userControl.MainCanvas.CanvasItems[1] as EditorCanvasItem;
                    if (item != null)
                    {
                        item.SetBinding(FrameworkElement.VisibilityProperty, canvasBinding);
                    }
                }
            }
        }

        public override bool IsFloat
        {
            get { return base.IsFloat; }
            set
            {
                // Floating this view also undocks the timeline through the model.
                base.IsFloat = value;
                DVDEditorModel.IsUndockTimeline = value;
            }
        }

        public override string FloatTitle
        {
            get
            { 
                // The title is always the translated timeline tab name, whatever is assigned.
                return StringTranslator.GetString("MNS.MovieEditor.Preview.Timeline.TabDisplayName");
            }
            set
            {
                // ignored
            }
        }

        public bool IsTabSourceTimelineEnabled
        {
            get
            {
                // Asks the pixie handler once; later reads return the cached value.
                if (!_isTabSourceTimelineEnabled.HasValue)
                {
                    IPixieHandler pixieHandler = PublicInterface.Get<IPixieHandler>();
                    _isTabSourceTimelineEnabled = pixieHandler.IsFeatureEnabled(PixieFeatureenum.TabSourceTimeline);
                }
                return _isTabSourceTimelineEnabled.Value;
            }
        }

        public bool IsDualMode
        {
            // Reads and writes go straight to the model, so this throws if the model is not a
            // DVDEditorModel.
            get { return DVDEditorModel.IsDualMode; }
            set { DVDEditorModel.IsDualMode = value; }
        }

        public bool IsTrimModeExtended
        {
            // True only in dual mode, in trim mode, and with the MediaTrimType feature enabled.
            get { return DVDEditorModel.IsDualMode && DVDEditorModel.IsTrimMode && 
                DVDEditorModel.IsFeatureEnabled[PixieFeatureenum.MediaTrimType.ToString()]; }
        }
        public bool IsTFPModeExtended
        {
            // True in dual mode with TFP mode on. IsTrimModeExtended can be true at the same
            // moment, in which case ActiveTimelinePreviewView prefers the trim editor.
            get { return DVDEditorModel.IsDualMode && DVDEditorModel.IsTFPMode; }
        }
        public bool IsNormalExtended
        {
            // True when neither extended mode applies.
            get { return !IsTFPModeExtended && !IsTrimModeExtended; }
        }

        private void ResetTabControls(bool isDualMode)
        {
            if (isDualMode)
            {
                // Dual mode splits tabs by IsInMainTab. With the constructor tabs, main gets
                // source and second gets timeline and menu.
                MainTabControlSource = _tabsList.Where(p => p.IsInMainTab).ToList();
                SecondTabControlSource = _tabsList.Where(p => !p.IsInMainTab).ToList();
                // If either side would be empty, for example while the source preview floats, all
                // tabs go to the main control and the second control is left null.
                if (MainTabControlSource == null || MainTabControlSource.Count == 0
                    || SecondTabControlSource == null || SecondTabControlSource.Count == 0)
                {
                    // Setting both to null first raises notifications that empty the bound tab
                    // controls before the new list is assigned.
                    MainTabControlSource = null;
                    SecondTabControlSource = null;
                    MainTabControlSource = _tabsList.ToList();
                }
            }
            else
            {
                MainTabControlSource = null;
                SecondTabControlSource = null;
                MainTabControlSource = _tabsList.ToList();
            }
            // The profile follows whether a second control is actually shown, not the dual-mode
            // flag alone.
            _currLayoutProfile = _gridLayoutProfiles[IsShowDualPreview];
            // Columns are refreshed first, then tab selection, then the width notifications from
            // RefreshGridLayouts.
            RefreshLibAndPreview();
            RefreshPreviewSelections();
            RefreshGridLayouts();
        }

        private void RefreshGridLayouts()
        {
            // Re-announces every width and minimum from the profile that was just selected.
            OnPropertyChanged("LibraryColWidth");
            OnPropertyChanged("MinLibraryColWidth");
            OnPropertyChanged("PreviewColWidth");
            OnPropertyChanged("MinPreviewColWidth");
            OnPropertyChanged("MainTabColWidth");
            OnPropertyChanged("SecondTabColWidth");
            OnPropertyChanged("MinSecondTabColWidth");
            OnPropertyChanged("IsShowDualPreview");
        }

        private void RefreshPreviewSelections()
        {
            if (DVDEditorModel == null)
                return;
            // Set for the whole method and cleared at the end, so the selection setters below
            // leave ViewerMode alone.
            _keepViewerMode = true;

            IList<PlayerBarViewModes> activeViewers = new List<PlayerBarViewModes>();
            TabItemDataView primary = null;
            if (DVDEditorModel.IsDualMode)
            {
                // PAZView mode selects the PAZ tab in the main control.
                if (DVDEditorModel.ViewerMode == PlayerBarViewModes.PAZView)
                {
                    primary = MainTabControlSource.FirstOrDefault(x => x.TabType == PlayerBarViewModes.PAZ);
                }
                else if (DVDEditorModel.ViewerMode == PlayerBarViewModes.Timeline)
                {
                    // In dual mode, timeline viewing puts the timeline in the second control. The
                    // main control prefers a Trim tab and falls back to the source preview.
                    // Likewise, PAZView selects PAZ in the main tab.
                    primary = MainTabControlSource.FirstOrDefault(x => x.TabType == PlayerBarViewModes.Trim);
                    if (primary == null)
                    {
                        primary = MainTabControlSource.FirstOrDefault(x => x.TabType == PlayerBarViewModes.Source);
                    }
                }
                else
                {
                    // Any other mode selects its own tab in the main control if it is there.
                    primary = MainTabControlSource.FirstOrDefault(x => x.TabType == DVDEditorModel.ViewerMode);
                }
            }
            else
            {
                primary = MainTabControlSource.FirstOrDefault(x => x.TabType == DVDEditorModel.ViewerMode);
            }
            // With no match, the first main tab is chosen only when the current selection is no
            // longer in the source. A still-present selection is kept.
            if (primary == null && !MainTabControlSource.Contains(_mainTabSelectedView) && MainTabControlSource.Count > 0)
            {
                primary = MainTabControlSource[0];
            }
            if (primary != null)
            {
                MainTabSelectedView = primary;
            }
            if (MainTabSelectedView != null)
            {
                activeViewers.Add(MainTabSelectedView.TabType);
            }

            // The second control is filled only in dual mode with a second source; in single mode,
            // at most the main tab's type is reported.
            if (DVDEditorModel.IsDualMode && SecondTabControlSource != null)
            {
                TabItemDataView second = null;
                // The second control mirrors the main one: source preview pairs with timeline, and
                // PAZ pairs with PAZView.
                if (DVDEditorModel.ViewerMode == PlayerBarViewModes.PAZ)
                {
                    second = SecondTabControlSource.FirstOrDefault(x => x.TabType == PlayerBarViewModes.PAZView);
                }
                else if (DVDEditorModel.ViewerMode == PlayerBarViewModes.Source)
                {
                    second = SecondTabControlSource.FirstOrDefault(x => x.TabType == PlayerBarViewModes.Timeline);
                }
                else
                {
                    second = SecondTabControlSource.FirstOrDefault(x => x.TabType == DVDEditorModel.ViewerMode);
                }
                // The same fallback as for the main control: keep a still-present selection,
                // otherwise take the first tab.
                if (second == null && !SecondTabControlSource.Contains(_secondTabSelectedView) && SecondTabControlSource.Count > 0)
                {
                    second = SecondTabControlSource[0];
                }
                if (second != null)
                {
                    SecondTabSelectedView = second;
                }
                if (SecondTabSelectedView != null)
                {
                    activeViewers.Add(SecondTabSelectedView.TabType);
                }
            }

            // Reports the selected tab types, main first, so the model knows which viewers are on
            // screen.
            DVDEditorModel.SetActiveViewers(activeViewers);
            _keepViewerMode = false;
        }

        #endregion

        #region Tab Control Properties
        double _timelineTrackHeaderWidth;
        double _timelineTrackWidth;
        public double TimelineTrackHeaderWidth
        {
            get
            {
                return _timelineTrackHeaderWidth;
            }
            set
            {
                // Notifies only on a real change, which stops repeated identical widths from the
                // timeline raising notifications.
                if (_timelineTrackHeaderWidth != value)
                {
                    _timelineTrackHeaderWidth = value;
                    OnPropertyChanged("TimelineTrackHeaderWidth");
                }
            }
        }
        
        public double TimelineTrackWidth
        {
            get
            {
                return _timelineTrackWidth;
            }
            set
            {
                if (_timelineTrackWidth != value)
                {
                    _timelineTrackWidth = value;
                    OnPropertyChanged("TimelineTrackWidth");
                }
            }
        }
        
        public GridLength LibraryColWidth
        {
            // Stored widths serve as star weights, so only their ratio counts. Fractions such as
            // 0.3 and 0.7 lay out the same as pixel values such as 300 and 700.
            get { return new GridLength(_currLayoutProfile.libraryColWidth, GridUnitType.Star); }
            set
            {
                // An equal value is ignored so that a two-way binding writing back the same width
                // raises no notification.
                if (_currLayoutProfile.libraryColWidth == value.Value)
                {
                    return;
                }
                _currLayoutProfile.libraryColWidth = value.Value;
                OnPropertyChanged("LibraryColWidth");
            }
        }
        public double MinLibraryColWidth
        {
            // The defaults never set this minimum, so it is 0 unless a saved profile holds another
            // value.
            get { return _currLayoutProfile.minLibraryColWidth; }
        }
        public GridLength PreviewColWidth
        {
            get { return new GridLength(_currLayoutProfile.previewColWidth, GridUnitType.Star); }
            set
            {
                if (_currLayoutProfile.previewColWidth == value.Value)
                {
                    return;
                }
                _currLayoutProfile.previewColWidth = value.Value;
                OnPropertyChanged("PreviewColWidth");
            }
        }
        public double MinPreviewColWidth
        {
            get { return _currLayoutProfile.minPreviewColWidth; }
        }
        public GridLength MainTabColWidth
        {
            get { return new GridLength(_currLayoutProfile.mainTabColWidth, GridUnitType.Star); }
            set
            {
                if (_currLayoutProfile.mainTabColWidth == value.Value)
                {
                    return;
                }
                _currLayoutProfile.mainTabColWidth = value.Value;
                OnPropertyChanged("MainTabColWidth");
            }
        }
        /// <summary>
        /// Used as the lower bound for both tab columns in PreviewPanelSizeChangedCommandExec. It
        /// is 194 by default in dual layout and 0 in single layout.
        /// </summary>
        public double MinSecondTabColWidth
        {
            get { return _currLayoutProfile.minSecondTabColWidth; }
        }
        public GridLength SecondTabColWidth
        {
            get { return new GridLength(_currLayoutProfile.secondTabColWidth, GridUnitType.Star); }
            set
            {
                if (_currLayoutProfile.secondTabColWidth == value.Value)
                {
                    return;
                }
                _currLayoutProfile.secondTabColWidth = value.Value;
                OnPropertyChanged("SecondTabColWidth");
            }
        }

        /// <summary>
        /// Only ResetTabControls and Shutdown replace these lists; each assignment raises a change,
        /// even for the same or a null list.
        /// </summary>
        List<TabItemDataView> _mainTabControlSource = new List<TabItemDataView>();
        public List<TabItemDataView> MainTabControlSource
        {
            get { return _mainTabControlSource; }
            private set
            {
                _mainTabControlSource = value;
                OnPropertyChanged("MainTabControlSource");
            }
        }

        List<TabItemDataView> _secondTabControlSource = new List<TabItemDataView>();
        public List<TabItemDataView> SecondTabControlSource
        {
            get { return _secondTabControlSource; }
            private set
            {
                _secondTabControlSource = value;
                OnPropertyChanged("SecondTabControlSource");
            }
        }

        TabItemDataView _mainTabSelectedView;
        public TabItemDataView MainTabSelectedView
        {
            get
            {
                return _mainTabSelectedView;
            }
            set
            {
                if (_mainTabSelectedView != value)
                {
                    _mainTabSelectedView = value;
                    OnPropertyChanged("MainTabSelectedView");
                    // A user's tab pick sets the model's viewer mode, unless
                    // RefreshPreviewSelections is the one selecting.
                    if (!_keepViewerMode && _mainTabSelectedView != null && DVDEditorModel != null)
                    {
                        DVDEditorModel.ViewerMode = _mainTabSelectedView.TabType;
                    }
                }
            }
        }

        TabItemDataView _secondTabSelectedView;

        public TabItemDataView SecondTabSelectedView
        {
            get
            {
                return _secondTabSelectedView;
            }
            set
            {
                if (_secondTabSelectedView != value)
                {
                    _secondTabSelectedView = value;
                    OnPropertyChanged("SecondTabSelectedView");
                    if (!_keepViewerMode && _secondTabSelectedView != null && DVDEditorModel != null)
                    {
                        DVDEditorModel.ViewerMode = _secondTabSelectedView.TabType;
                    }
                }
            }
        }

        public bool IsMainPreviewActive
        {
            // In single mode, or when no docked tab has the current viewer mode, the main preview
            // counts as active. Otherwise the answer is whether that tab sits in the main control.
            get
            {
                if (!DVDEditorModel.IsDualMode)
                {
                    return true;
                }
                TabItemDataView tabitem = _tabsList.FirstOrDefault(p => p.TabType == DVDEditorModel.ViewerMode);
                if (tabitem == null)
                {
                    return true;
                }
                return tabitem.IsInMainTab;
            }
        }

        private readonly ModelCommand _setTimelinePreviewModeCommand;
        public ICommand SetTimelinePreviewModeCommand { get { return _setTimelinePreviewModeCommand; } }

        private void ExecuteSetTimelinePreviewMode(object parameter)
        {
            // Switches the model to the timeline viewer; the ViewerMode notification then
            // reselects the tabs.
            DVDEditorModel.ViewerMode = PlayerBarViewModes.Timeline;
        }
        #endregion

        #region Tab Activation Commands
        public ICommand ActivateMainPreviewCommand
        {
            get { return _activateMainPreviewCommand; }
        }
        /// <summary>
        /// Clicking a preview area makes its selected tab the active viewer. This happens only in
        /// dual mode and only when the click did not come from an element marked to be ignored.
        /// </summary>
        void ExecuteActivateMainPreview(object param)
        {
            if (!IsDualMode)
                return;
            if (!CanDoTabActivation(param))
                return;
            if (MainTabSelectedView == null)
                return;
            DVDEditorModel.ViewerMode = MainTabSelectedView.TabType;
        }
        public ICommand ActivateSecondPreviewCommand
        {
            get { return _activateSecondPreviewCommand; }
        }
        void ExecuteActivateSecondPreview(object param)
        {
            if (!IsDualMode)
                return;
            if (!CanDoTabActivation(param))
                return;
            DVDEditorModel.ViewerMode = SecondTabSelectedView.TabType;
        }
        private bool CanDoTabActivation(object parameter)
        {
            // The parameter must carry RoutedEventArgs. The click's original source and its parent
            // chain are searched for an element that MoveEditorHelper marks as ignored for tab
            // activation; finding one blocks activation.
            var originalSource = EventCommandParameter<object, RoutedEventArgs>.Cast(parameter).EventArgs.OriginalSource as UIElement;
            if (VisualTree.FindParentElementByCriteria(originalSource,
                p => MoveEditorHelper.GetIsElementIgnoredDueTabActivation((UIElement)p)) != null)
            {
                return false;
            }
            return true;
        }
        #endregion
        #region Close Nested Panel Command
        public ICommand CloseTopNestedPanelCommand { get { return _closeTopNestedPanelCommand; } }

        void ExecuteCloseTopNestedPanel(object parameter)
        {
            // Closes the topmost nested item on the control's main canvas.
            _userControl.MainCanvas.CloseTopNestedItem();
        }
        #endregion
        #region Main Grid Size Changed
        private readonly ModelCommand _mainGridSizeChangedCommand;
        public ICommand MainGridSizeChangedCommand { get { return _mainGridSizeChangedCommand; } }

        private void MainGridSizeChangedCommandExec(object parameter)
        {
            // The grid that raised SizeChanged is adjusted for each dimension that changed.
            EventCommandParameter<object, SizeChangedEventArgs> temp = EventCommandParameter<object, SizeChangedEventArgs>.Cast(parameter);
            Grid mainGrid = temp.EventArgs.OriginalSource as Grid;
            if (temp.EventArgs.WidthChanged)
            {
                AdjustWidthChanges(mainGrid);
            }
            if (temp.EventArgs.HeightChanged)
            {
                AdjustHeightChanges(mainGrid);
            }
        }

        private void AdjustWidthChanges(Grid mainGrid)
        {
            // Needs library and preview columns; grids with fewer columns are left alone.
            if (mainGrid.ColumnDefinitions.Count() < 2)
                return;
            ColumnDefinition libDefn = mainGrid.ColumnDefinitions[0];
            ColumnDefinition previewDefn = mainGrid.ColumnDefinitions[1];
            // If transition to single tab mode, reset the width to keep bottom tab is min width.
            if (previewDefn.ActualWidth <= previewDefn.MinWidth && libDefn.ActualWidth > libDefn.MinWidth)
            {
                // Example: control width 1200 and preview minimum 400 give star weights 800 for
                // the library and 400 for the preview, so the preview sits at its minimum and the
                // library takes the rest.
                double newPreviewWidth = previewDefn.MinWidth;
                libDefn.Width = new GridLength(_userControl.ActualWidth - newPreviewWidth, GridUnitType.Star);
                previewDefn.Width = new GridLength(newPreviewWidth, GridUnitType.Star);
            }
            else if (libDefn.ActualWidth <= libDefn.MinWidth && previewDefn.ActualWidth > previewDefn.MinWidth)
            {
                // The mirror case: the library is pinned to its minimum and the preview gets the
                // remaining width.
                double newLibWidth = libDefn.MinWidth;
                libDefn.Width = new GridLength(newLibWidth, GridUnitType.Star);
                previewDefn.Width = new GridLength(_userControl.ActualWidth - newLibWidth, GridUnitType.Star);
            }
        }

        private void AdjustHeightChanges(Grid mainGrid)
        {
            // Same clamping as AdjustWidthChanges, applied to the top and bottom rows. These
            // heights are set on the rows and are not stored in the profile.
            if (mainGrid.RowDefinitions.Count() < 2)
                return;
            RowDefinition mainDefn = mainGrid.RowDefinitions[0];
            RowDefinition bottomDefn = mainGrid.RowDefinitions[1];
            // If transition to single tab mode, reset the height to keep bottom tab is min height.
            if (bottomDefn.ActualHeight <= bottomDefn.MinHeight && mainDefn.ActualHeight > mainDefn.MinHeight)
            {
                double newPreviewHeight = bottomDefn.MinHeight;
                mainDefn.Height = new GridLength(mainGrid.ActualHeight - newPreviewHeight, GridUnitType.Star);
                bottomDefn.Height = new GridLength(newPreviewHeight, GridUnitType.Star);
            }
            else if (mainDefn.ActualHeight <= mainDefn.MinHeight && bottomDefn.ActualHeight > bottomDefn.MinHeight)
            {
                double newMainHeight = mainDefn.MinHeight;
                mainDefn.Height = new GridLength(newMainHeight, GridUnitType.Star);
                bottomDefn.Height = new GridLength(mainGrid.ActualHeight - newMainHeight, GridUnitType.Star);
            }
        }
        #endregion
        #region PreviewPanel Size Changed
        private readonly ModelCommand _previewPanelSizeChangedCommand;
        public ICommand PreviewPanelSizeChangedCommand { get { return _previewPanelSizeChangedCommand; } }

        private void PreviewPanelSizeChangedCommandExec(object parameter)
        {
            string mainColName = "Main";
            string secondColName = "Second";
            EventCommandParameter<object, SizeChangedEventArgs> temp = EventCommandParameter<object, SizeChangedEventArgs>.Cast(parameter);
            Grid previewGrid = temp.EventArgs.OriginalSource as Grid;
            // Only shrinking is handled: growth, or a sender that is not a Grid, returns at once.
            if (previewGrid == null || temp.EventArgs.PreviousSize.Width < temp.EventArgs.NewSize.Width)
            {
                return;
            }
            ColumnDefinition mainDefn = previewGrid.ColumnDefinitions.FirstOrDefault(p => p.Tag.Equals(mainColName));
            ColumnDefinition secondDefn = previewGrid.ColumnDefinitions.FirstOrDefault(p => p.Tag.Equals(secondColName));
            // Both tab columns are clamped to at least minSecondTabColWidth. Example with grid 600
            // and minimum 194: main 150 and second 450 become 194 and 450, and then second becomes
            // 600 - 194 = 406.
            _currLayoutProfile.mainTabColWidth = Math.Max(_currLayoutProfile.minSecondTabColWidth, mainDefn.ActualWidth);
            _currLayoutProfile.secondTabColWidth = Math.Max(_currLayoutProfile.minSecondTabColWidth, secondDefn.ActualWidth);
            if (_currLayoutProfile.mainTabColWidth == _currLayoutProfile.minSecondTabColWidth)
            {
                _currLayoutProfile.secondTabColWidth = previewGrid.ActualWidth - _currLayoutProfile.mainTabColWidth;
            }
            else if (_currLayoutProfile.secondTabColWidth == _currLayoutProfile.minSecondTabColWidth)
            {
                _currLayoutProfile.mainTabColWidth = previewGrid.ActualWidth - _currLayoutProfile.secondTabColWidth;
            }
            else if (previewGrid.ActualWidth < _currLayoutProfile.mainTabColWidth + _currLayoutProfile.secondTabColWidth)
            {
                _currLayoutProfile.secondTabColWidth = previewGrid.ActualWidth - _currLayoutProfile.mainTabColWidth;
            }
            OnPropertyChanged("MainTabColWidth");
            OnPropertyChanged("SecondTabColWidth");
        }

        #endregion
        #region Thumb Shift Width/Height
        private readonly ModelCommand _thumbDragDeltaCommand;
        public ICommand ThumbDragDeltaCommand { get { return _thumbDragDeltaCommand; } }

        private void ThumbDragDeltaCommandExec(object parameter)
        {
            EventCommandParameter<object, DragDeltaEventArgs> temp = EventCommandParameter<object, DragDeltaEventArgs>.Cast(parameter);
            // The grid arrives as the command's custom parameter and must have at least two
            // columns and two rows.
            Grid mainGrid = ((CommandParameter<object>)temp).CustomParameter as Grid;
            ColumnDefinition libDefn = mainGrid.ColumnDefinitions[0];
            ColumnDefinition previewDefn = mainGrid.ColumnDefinitions[1];
            RowDefinition mainDefn = mainGrid.RowDefinitions[0];
            RowDefinition bottomDefn = mainGrid.RowDefinitions[1];
            double horChange = temp.EventArgs.HorizontalChange;
            double verChange = temp.EventArgs.VerticalChange;

            // Swapped the order of resize as to prevent unexpected situation
            if (previewDefn.ActualWidth - horChange > previewDefn.MinWidth
                && libDefn.ActualWidth + horChange > libDefn.MinWidth)
            {
                // Example: library 300, preview 900, control 1200, drag +50 gives library 350 and
                // preview 850, stored as star weights in the current profile.
                double newLibWidth = libDefn.ActualWidth + horChange;
                _currLayoutProfile.libraryColWidth = newLibWidth;
                _currLayoutProfile.previewColWidth = _userControl.ActualWidth - newLibWidth;
                OnPropertyChanged("LibraryColWidth");
                OnPropertyChanged("PreviewColWidth");
            }

            // A vertical move applies only if both rows stay above their minimums. The new heights
            // go onto the rows and are not stored in the profile.
            if (bottomDefn.ActualHeight - verChange > bottomDefn.MinHeight
                && mainDefn.ActualHeight + verChange > mainDefn.MinHeight)
            {
                double newMainHeight = mainDefn.ActualHeight + verChange;
                mainDefn.Height = new GridLength(newMainHeight, GridUnitType.Star);
                bottomDefn.Height = new GridLength(mainGrid.ActualHeight - newMainHeight, GridUnitType.Star);
            }
        }
        #endregion
        private void timelinePreviewView_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Copies the preview's edit mode back to the timeline model; the PipEditMode case in
            // OnModelPropertyChanged pushes the model's mode to the preview.
            if (e.PropertyName == "CurEditMode")
            {
                TimelineEditorPreviewView view = TimelinePreviewView as TimelineEditorPreviewView;
                if (view != null)
                {
                    DVDEditorModel.TimelineModel.PipEditMode = view.CurEditMode;
                }
            }
        }

        private void OnPipEdit(IList<PipInfo> list)
        {
            // PiP edits are shown only by the concrete TimelineEditorPreviewView, which rebuilds
            // its PiP items from the list and the model's sequence.
            if (!(_timelinePreviewView is TimelineEditorPreviewView))
            {
                return;
            }
            (_timelinePreviewView as TimelineEditorPreviewView).ResetPipItem(list, DVDEditorModel.Sequence);
        }

        private void OnPivotPointEdit()
        {
            TimelineEditorPreviewView view = _timelinePreviewView as TimelineEditorPreviewView;
            if (view != null)
            {
                // Redraws the pivot point from the model's current sequence.
                view.RefreshPivotPoint(DVDEditorModel.Sequence);
            }
        }

        private void OnPreviewLeftButtonUp(Point pt, double width, double height)
        {
            PipEditMode mode = DVDEditorModel.TimelineModel.PipEditMode;
        }

        private void OnPreviewDoubleClick(Point pt, Rect contentRect)
        {
            // Passes the click point and the content rectangle on to the model.
            DVDEditorModel.OnTimeLinePreviewDoubleClick(pt, contentRect);
        }

        /// <summary>
        /// Turns the pip on.
        ///Set the PiP FX correctly in the UI.
        /// </summary>
        private void OnPipTurnOn()
        {
            // The model handles turning PiP on.
            DVDEditorModel.OnTurnOnPip();
        }

        private void ClearColumnDefinition(int nIndex)
        {            
            // Removes the width bindings, then sets zero width and zero minimum so the column
            // collapses. A missing width binding is what RefreshLibAndPreview later checks before
            // restoring a column.
            _userControl.MainGrid.ColumnDefinitions[nIndex].ClearValue(ColumnDefinition.WidthProperty);
            _userControl.MainGrid.ColumnDefinitions[nIndex].ClearValue(ColumnDefinition.MinWidthProperty);
            _userControl.MainGrid.ColumnDefinitions[nIndex].Width = new GridLength(0);
            _userControl.MainGrid.ColumnDefinitions[nIndex].MinWidth = 0;
        }

        private void RebindColumnDefinition(int nIndex)
        {
            Binding binding = new Binding();
            // Column 0 binds to the library widths and any other index to the preview widths. The
            // bindings have no source, so they resolve against the inherited DataContext, which
            // the constructor sets to this view.
            binding.Path = new PropertyPath(nIndex == 0 ? "LibraryColWidth" : "PreviewColWidth");
            binding.Mode = BindingMode.TwoWay;
            _userControl.MainGrid.ColumnDefinitions[nIndex].SetBinding(ColumnDefinition.WidthProperty, binding);
            Binding minBinding = new Binding();
            minBinding.Path = new PropertyPath(nIndex == 0 ? "MinLibraryColWidth" : "MinPreviewColWidth");
            minBinding.Mode = BindingMode.OneWay;
            _userControl.MainGrid.ColumnDefinitions[nIndex].SetBinding(ColumnDefinition.MinWidthProperty, minBinding);
        }

        private void RefreshLibAndPreview()
        {
            // The library half sits in column 0 and firstGrid unless swapped, in which case it
            // uses column 1 and secondGrid.
            int columnIndex = _isSwapLibraryAndPreview ? 1 : 0;
            Grid targetGrid = _isSwapLibraryAndPreview ? _userControl.secondGrid : _userControl.firstGrid;
            // Stays true only when neither half is kept visible below; in that case column 0 is
            // given 1* so the grid is not left without a sized column.
            bool isOneTabFloating = true;
            if (_libView != null && _titleEditView != null)
            {
                // The library half collapses when the library, the timeline media editor and the
                // title editor all float. A missing timeline media editor keeps the half shown.
                if ((_libView as IFloatView).IsFloat && _timelineMediaEditorView != null &&
                    (_timelineMediaEditorView as IFloatView).IsFloat &&
                    (_titleEditView as IFloatView).IsFloat)
                {
                    targetGrid.Children.Clear();
                    ClearColumnDefinition(columnIndex);
                }
                else
                {
                    isOneTabFloating = false;
                    // A column that still has its binding was never collapsed, so only a collapsed
                    // column is rebound and refilled with the tab view.
                    if (_userControl.MainGrid.ColumnDefinitions[columnIndex].GetBindingExpression(ColumnDefinition.WidthProperty) == null)
                    {
                        RebindColumnDefinition(columnIndex);
                        UIElement targetControl = _movieEditorTabView.UIElement;
                        if (!targetGrid.Children.Contains(targetControl))
                        {
                            targetGrid.Children.Add(targetControl);
                        }
                    }
                }
            }
            columnIndex = _isSwapLibraryAndPreview ? 0 : 1;
            targetGrid = _isSwapLibraryAndPreview ? _userControl.firstGrid : _userControl.secondGrid;
            // The preview half collapses when the main tab control has no tabs, for example when
            // every preview floats.
            if (_mainTabControlSource == null || _mainTabControlSource.Count == 0)
            {
                targetGrid.Children.Clear();
                ClearColumnDefinition(columnIndex);
            }
            else
            {
                isOneTabFloating = false;
                if (_userControl.MainGrid.ColumnDefinitions[columnIndex].GetBindingExpression(ColumnDefinition.WidthProperty) == null)
                {
                    RebindColumnDefinition(columnIndex);
                    // The shared "previewContent" resource is added back only if the target grid
                    // does not already hold it.
                    UIElement targetControl = _userControl.FindResource("previewContent") as UIElement;
                    if (!targetGrid.Children.Contains(targetControl))
                    {
                        targetGrid.Children.Add(targetControl);
                    }
                }
            }
            if (isOneTabFloating)
            {
                _userControl.MainGrid.ColumnDefinitions[0].Width = new GridLength(1, GridUnitType.Star);
            }
        }

        public bool IsShowDualPreview
        {
            get
            {
                // True when a second tab control has tabs. ResetTabControls uses this as the
                // profile key.
                return (SecondTabControlSource != null && SecondTabControlSource.Count > 0);
            }
        }

        public override Window FloatWindowOwner
        {
            get
            {
                return _floatWindowOwner;
            }
            set
            {
                // A new owner is passed on to each of the four float-capable preview views; the
                // library tab view gets its owner in Initialize.
                if (_floatWindowOwner != value)
                {
                    _floatWindowOwner = value;
                    UpdateFloatWindowOwner(SourcePreviewView, value);
                    UpdateFloatWindowOwner(TimelinePreviewView, value);
                    UpdateFloatWindowOwner(SeamlessView, value);
                    UpdateFloatWindowOwner(DVDMenuPreviewView, value);
                }
            }
        }

        private void UpdateFloatWindowOwner(IView view, Window currentOwner)
        {
            // Views that are null or not IFloatView are skipped.
            IFloatView iFloatView = view as IFloatView;
            if (iFloatView != null)
            {
                iFloatView.FloatWindowOwner = currentOwner;
            }
        }
        // Resharper restore InconsistentNaming
    }
}
