using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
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
        /// The child views are made and initialized in the base; the library of the tab view then
        /// gets this control's bar tool panel, where its bar tools (smart movie) open.
        /// </summary>
        public override void Initialize(MVCInfo info)
        {
            base.Initialize(info);
            MovieEditorTabView tabView = NestedViews.OfType<MovieEditorTabView>().FirstOrDefault();
            if (tabView != null)
                tabView.LibView.SetBarToolPanel(_uiElement.barToolPanel);
            RefreshPreviewTabs();
        }

        public override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "IsDualMode":
                case "ViewerMode":
                    RefreshPreviewTabs();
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
