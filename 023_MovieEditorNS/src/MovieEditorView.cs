using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.MediaBrowser;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;
using Braveren.RenroTia.ElromexTools;

namespace MovieEditorNS
{
    /// <summary>
    /// The movie editor's view: its control, and the preview tabs of the player bar. In dual mode
    /// the main tab shows the source and the second tab the timeline, both playing; otherwise one
    /// tab row shows them and only the viewer in use plays.
    /// </summary>
    public class MovieEditorView : EditorView, IPreviewEditorExtender
    {
        private MovieEditorControl _uiElement;
        private readonly List<TabItemDataView> _tabsList;
        private List<TabItemDataView> _mainTabControlSource = new List<TabItemDataView>();
        private List<TabItemDataView> _secondTabControlSource = new List<TabItemDataView>();
        private IView _timelineView;
        private IView _sourcePreviewView;
        private IView _timelinePreviewView;

        public MovieEditorView()
        {
            _uiElement = new MovieEditorControl();
            _uiElement.DataContext = this;

            _tabsList = new List<TabItemDataView>
            {
                new TabItemDataView(PlayerBarViewModes.Source, true),
                new TabItemDataView(PlayerBarViewModes.Timeline, false),
            };
            MainTabControlSource = _tabsList.ToList();
        }

        public override string ViewName
        {
            get { return "MovieEditor"; }
        }

        public override FrameworkElement UIElement
        {
            get { return _uiElement; }
        }

        protected MovieEditorModel MovieEditorModel
        {
            get { return Model as MovieEditorModel; }
        }

        public List<TabItemDataView> MainTabControlSource
        {
            get { return _mainTabControlSource; }
            private set
            {
                _mainTabControlSource = value;
                OnPropertyChanged("MainTabControlSource");
            }
        }

        public List<TabItemDataView> SecondTabControlSource
        {
            get { return _secondTabControlSource; }
            private set
            {
                _secondTabControlSource = value;
                OnPropertyChanged("SecondTabControlSource");
            }
        }

        /// <summary>
        /// The base makes the views that the nested models' own factories give (the timeline, the
        /// tab view with the library, the bottom bar); the two players are asked for by their
        /// hints, as the disc editor does, and the source player inserts and drags through the
        /// model.
        /// </summary>
        public override void CreateChildViews()
        {
            base.CreateChildViews();
            MovieEditorModel model = MovieEditorModel;
            if (model == null)
                return;
            ISourcePreviewView sourcePreview = ModelViewManager.GetView(model.SourcePreviewModel, new MvViewHint(MvExpertLevel.DCES, "SourcePreview")) as ISourcePreviewView;
            if (sourcePreview != null)
            {
                sourcePreview.InsertToTimelineCommand = model.InsertToTimelineCommand;
                sourcePreview.GetSourcePreviewData = model.GetSourcePlayerData;
            }
            _sourcePreviewView = sourcePreview;
            _timelinePreviewView = ModelViewManager.GetView(model.TimelinePreviewModel, new MvViewHint(MvExpertLevel.DCES, "TimelineEditorPreview"));
            AddNestedView(_sourcePreviewView);
            AddNestedView(_timelinePreviewView);
        }

        /// <summary>
        /// Places the child views, made and initialized in the base, in the control: the tab view
        /// (library and clip editors) in the first grid, with this control's bar tool panel handed
        /// to its library; the timeline player in the second grid, the first grid's right column
        /// (the tab view has the left); the bottom bar under the bar tool panel. The viewer tabs
        /// of the timeline area list MainTabControlSource and
        /// SecondTabControlSource: a Source tab shows the source player and a Timeline tab the
        /// timeline (whose track keeps the focus there, as the control's key handler says). The
        /// project tabs list the model's projects, and the action list the open bar tool's actions.
        /// </summary>
        public override void Initialize(MVCInfo info)
        {
            base.Initialize(info);
            MovieEditorTabView tabView = NestedViews.OfType<MovieEditorTabView>().FirstOrDefault();
            if (tabView != null)
            {
                tabView.LibView.SetBarToolPanel(_uiElement.barToolPanel);
                _uiElement.firstGrid.Children.Add(tabView.UIElement);
            }
            Grid.SetColumn(_uiElement.secondGrid, 1);
            if (_timelinePreviewView != null)
                _uiElement.secondGrid.Children.Add(_timelinePreviewView.UIElement);
            IEditorBottomBarView bottomBar = NestedViews.OfType<IEditorBottomBarView>().FirstOrDefault();
            if (bottomBar != null)
                _uiElement.MainCanvas.MainCanvas = bottomBar.UIElement;
            _timelineView = MovieEditorModel == null ? null : NestedViews.FirstOrDefault(v => v.Model != null && v.Model == MovieEditorModel.TimelineModel);
            Grid viewerTabs = (Grid)_uiElement.TimelineContent;
            ShowPreviewTabs((TabControl)viewerTabs.Children[0], "MainTabControlSource");
            ShowPreviewTabs((TabControl)viewerTabs.Children[1], "SecondTabControlSource");
            _uiElement.tabControl.DisplayMemberPath = "Name";
            _uiElement.tabControl.ContentTemplate = new DataTemplate();
            _uiElement.tabControl.SetBinding(ItemsControl.ItemsSourceProperty, "Model.Projects");
            _uiElement.tabControl.SetBinding(Selector.SelectedItemProperty, "Model.SelectedProject");
            ShowBarToolActions(_uiElement.barToolPanel, _uiElement.actions);
            RefreshPreviewTabs();
        }

        private void ShowPreviewTabs(TabControl tabs, string source)
        {
            FrameworkElementFactory content = new FrameworkElementFactory(typeof(ContentPresenter));
            content.SetBinding(ContentPresenter.ContentProperty, new Binding { Converter = new PreviewTabContentConverter(PreviewTabContent) });
            tabs.ContentTemplate = new DataTemplate { VisualTree = content };
            tabs.DisplayMemberPath = "TabType";
            tabs.SetBinding(ItemsControl.ItemsSourceProperty, source);
        }

        private UIElement PreviewTabContent(PlayerBarViewModes mode)
        {
            IView view = mode == PlayerBarViewModes.Source ? _sourcePreviewView : mode == PlayerBarViewModes.Timeline ? _timelineView : null;
            return view != null ? view.UIElement : null;
        }

        /// <summary>
        /// While a bar tool is open in the panel, the action list shows its actions as buttons,
        /// as the library's bar tool box lists them; the control hands their clicks to the tool.
        /// </summary>
        private static void ShowBarToolActions(BarToolPanel panel, ListBox actions)
        {
            FrameworkElementFactory button = new FrameworkElementFactory(typeof(Button));
            button.SetBinding(ContentControl.ContentProperty, new Binding());
            actions.ItemTemplate = new DataTemplate { VisualTree = button };
            panel.ToolOpened += delegate { actions.ItemsSource = panel.CurrentTool.ToolActions; };
            panel.ToolClosed += delegate { actions.ItemsSource = null; };
        }

        public override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "IsDualMode":
                case "ViewerMode":
                    RefreshPreviewTabs();
                    break;
                case "SelectedProject":
                    _uiElement.ScrollToCurProjectTab();
                    break;
            }
        }

        /// <summary>
        /// Lays the tabs out for the mode and tells the model which viewers are on screen.
        /// </summary>
        private void RefreshPreviewTabs()
        {
            MovieEditorModel model = MovieEditorModel;
            if (model == null || _uiElement == null)
                return;

            List<PlayerBarViewModes> activeViewers = new List<PlayerBarViewModes>();
            if (model.IsDualMode)
            {
                MainTabControlSource = _tabsList.Where(p => p.IsInMainTab).ToList();
                SecondTabControlSource = _tabsList.Where(p => !p.IsInMainTab).ToList();
                activeViewers.AddRange(_tabsList.Select(p => p.TabType));
                if (!activeViewers.Contains(model.ViewerMode) && model.ViewerMode != PlayerBarViewModes.None)
                {
                    activeViewers.Add(model.ViewerMode);
                }
            }
            else
            {
                MainTabControlSource = _tabsList.ToList();
                SecondTabControlSource = new List<TabItemDataView>();
                activeViewers.Add(model.ViewerMode == PlayerBarViewModes.None ? PlayerBarViewModes.Timeline : model.ViewerMode);
            }
            model.SetActiveViewers(activeViewers);
        }

        public override void Shutdown()
        {
            MainTabControlSource = null;
            SecondTabControlSource = null;
            base.Shutdown();
            if (_uiElement != null)
            {
                BindingOperations.ClearAllBindings(_uiElement);
                _uiElement.Shutdown();
                _uiElement.DataContext = null;
                _uiElement = null;
            }
        }
    }
}
