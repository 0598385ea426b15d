/*
 * The template editor's view: it builds a TemplateEditorControl, makes itself the control's
 * DataContext and holds the timeline, source and timeline preview views that the XAML binds to. A
 * fixed list of two tabs, Source in the main area and Timeline outside it, feeds
 * MainTabControlSource. When the model's ViewerMode or refresh mode changes,
 * RefreshPreviewSelections picks the matching tab and tells the model which viewer is active.
 * Choosing a tab through MainTabSelectedView writes ViewerMode back to the model. The
 * _keepViewerMode flag stops that write-back while the view is choosing the tab itself. Shutdown
 * drops bindings and references in a fixed order.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Braveren.AppFramework;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Data;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using ICommand = System.Windows.Input.ICommand;
using Braveren.RenroTia.ElromexTools;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;
namespace TemplateEditor
{
    /// <summary>
    /// Exposes the list of tabs shown in the main preview tab area.
    /// </summary>
    public interface IPreviewEditorExtender
    {
        List<TabItemDataView> MainTabControlSource { get; }
    }

    public class TemplateEditorView : EditorView, IPreviewEditorExtender
    {
        private readonly ModelCommand _activateMainPreviewCommand;
        private ISettings _settings;
        TemplateEditorControl _uiElement;
        IView _timelineView;
        IView _selectView;
        IView _sourcePreviewView;
        IView _timelinePreviewView;
        TemplateEditorModel _model;
        IProjectSettingsInspectorControlPanelModel _projectsettings;
        /// <summary>
        /// True only while RefreshPreviewSelections runs. It tells the MainTabSelectedView setter
        /// not to push the selection back into the model's ViewerMode.
        /// </summary>
        bool _keepViewerMode = false;
        TabItemDataView _mainTabSelectedView;
        IMediaLibraryView _mediaLibraryView;
        /*  Array of Tab items to display depending on the DUAL or SINGLE mode  */
        protected List<TabItemDataView> _tabsList;

        #region Constructor

        public override string ViewName
        {
            get
            {
                return "TemplateEditor";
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
                base.Model = value;
            }
        }

        protected TemplateEditorModel TemplateEditorModel
        {
            get
            {
                // Null when no model is set or the model is of another type. Most members below
                // check for this or rely on it being set.
                return Model as TemplateEditorModel;
            }
        }

        #endregion

        #region IView

        public override FrameworkElement UIElement
        {
            get
            {
                return _uiElement;
            }
        }

        public Visibility TestVis
        {
            get { return Visibility.Visible; }
        }

        public IView TimelineView
        {
            get
            {    
                return _timelineView;
            }
            set
            {
                _timelineView = value;
                OnPropertyChanged("TimelineView");
            }
        }

        public IView PlaceHolderSelectView
        {
            get
            {
                return _selectView;
            }
        }

        /// <summary>
        /// Gets or sets the source preview view.
        /// </summary>
        /// <value>The source preview view.</value>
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

        private List<TabItemDataView> _mainTabControlSource = new List<TabItemDataView>();

        private readonly ModelCommand _previewPanelSizeChangedCommand;

        public TemplateEditorView()
        {
            _previewPanelSizeChangedCommand = new ModelCommand(PreviewPanelSizeChangedCommandExec, null);
            _activateMainPreviewCommand = new ModelCommand(ExecuteActivateMainPreview, null);
            // The control is created inside a GBMess scope tagged with
            // DebugUser.Perf.Misc.OpenEditor.
            using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "TemplateEditorView::TemplateEditorView()"))
            {
                _uiElement = new TemplateEditorControl();
                _uiElement.DataContext = this;

                _settings = PublicInterface.Get<ISettings>();

                // Source is flagged as a main-tab entry and Timeline is not; IsMainPreviewActive
                // reads this flag.
                _tabsList = new List<TabItemDataView>
                                   {
                                       new TabItemDataView(PlayerBarViewModes.Source, true),
                                       new TabItemDataView(PlayerBarViewModes.Timeline, false),
                                   };
                // If no TemplateEditorModel is attached yet, RefreshPreviewSelections returns at
                // once, so this call only fills MainTabControlSource and raises the layout
                // notifications.
                ResetTabControls(false);
            }
        }

        public IProjectSettingsInspectorControlPanelModel ProjectSettings { get { return _projectsettings; } }

        public List<TabItemDataView> MainTabControlSource
        {
            get { return _mainTabControlSource; }
            private set
            {
                _mainTabControlSource = value;
                OnPropertyChanged("MainTabControlSource");
            }
        }

        public TabItemDataView MainTabSelectedView
        {
            get { return _mainTabSelectedView; }
            set
            {
                // Skipping equal values avoids repeated notifications and repeated ViewerMode
                // writes when a binding reassigns the same item.
                if (_mainTabSelectedView != value)
                {
                    _mainTabSelectedView = value;
                    OnPropertyChanged("MainTabSelectedView");
                    // A tab chosen from the UI becomes the model's ViewerMode. The write is
                    // skipped while _keepViewerMode is set or when there is no model.
                    if (!_keepViewerMode && _mainTabSelectedView != null && TemplateEditorModel != null)
                    {
                        TemplateEditorModel.ViewerMode = _mainTabSelectedView.TabType;
                    }
                }
            }
        }

        /// <summary>
        /// Example: in dual mode with ViewerMode Timeline, the Timeline entry has IsInMainTab
        /// false, so this returns false. With ViewerMode Source, or SubclipMode (not in _tabsList),
        /// it returns true. In single mode it is always true.
        /// </summary>
        public bool IsMainPreviewActive
        {
            get
            {
                // Reads TemplateEditorModel without a null check, so a model must be attached
                // before this is read.
                if (!TemplateEditorModel.IsDualMode)
                    return true;

                var current = _tabsList.FirstOrDefault(p => p.TabType == TemplateEditorModel.ViewerMode);
                if (current == null)
                    return true;

                return current.IsInMainTab;
            }
        }

        public override void Initialize(MVCInfo info)
        {
            base.Initialize(info);
        }

        public override void Shutdown()
        {
            // Hands the view and its control to MemDebug.ShouldCollect before their references are
            // dropped below.
            MemDebug.ShouldCollect(this, typeof(TemplateEditorModel).Name, "TemplateEditorView");
            MemDebug.ShouldCollect(_uiElement, typeof(TemplateEditorModel).Name, "TemplateEditorControl");
            MainTabControlSource = null;
            _timelineView = null;
            base.Shutdown();
            if (_uiElement != null)
            {
                // Bindings are cleared and DataContext is nulled so the control stops pointing
                // back at this view before the reference to it is released.
                BindingOperations.ClearAllBindings(_uiElement);
                _uiElement.Shutdown();
                _uiElement.DataContext = null;
                _uiElement = null;
            }
        }

        private void ResetTabControls(bool isDualMode)
        {
            // In single mode the tab source is rebuilt. Assigning null first raises one change
            // with no source, then another with a fresh copy of _tabsList, so bound lists see a
            // different instance each time. In dual mode the current source is kept.
            if (!isDualMode)
            {
                MainTabControlSource = null;
                MainTabControlSource = _tabsList.ToList();
            }

            RefreshPreviewSelections();
            RefreshGridLayouts();
        }

        private void RefreshPreviewSelections()
        {
            if (TemplateEditorModel == null || MainTabControlSource == null)
                return;

            // From here on, assigning MainTabSelectedView will not write ViewerMode back to the
            // model, whose ViewerMode is the value being read here.
            _keepViewerMode = true;

            IList<PlayerBarViewModes> modes = new List<PlayerBarViewModes>();

            TabItemDataView mainTab = null;

            if (TemplateEditorModel.IsDualMode)
            {
                // In dual mode with Timeline as the viewer mode, the main area shows the
                // SubclipMode tab if there is one, otherwise Source, not the Timeline entry.
                if (TemplateEditorModel.ViewerMode == PlayerBarViewModes.Timeline)
                {
                    mainTab = MainTabControlSource.FirstOrDefault(x => x.TabType == PlayerBarViewModes.SubclipMode);
                    if (mainTab == null)
                    {
                        mainTab = MainTabControlSource.FirstOrDefault(x => x.TabType == PlayerBarViewModes.Source);
                    }
                }
                else
                {
                    mainTab = MainTabControlSource.FirstOrDefault(x => x.TabType == TemplateEditorModel.ViewerMode);
                }
            }
            else
            {
                mainTab = MainTabControlSource.FirstOrDefault(x => x.TabType == TemplateEditorModel.ViewerMode);
            }
            // With no match, the current selection is kept while it is still in the source list.
            // Only a selection that has dropped out of the list is replaced by the first entry. An
            // empty list leaves it unchanged.
            if (mainTab == null && !MainTabControlSource.Contains(_mainTabSelectedView))
            {
                if (MainTabControlSource.Count > 0)
                {
                    mainTab = MainTabControlSource[0];
                }
            }

            if (mainTab != null)
            {
                MainTabSelectedView = mainTab;
            }

            // Exactly one mode is reported as the active viewer: the type of the tab now selected.
            modes.Add(MainTabSelectedView.TabType);

            TemplateEditorModel.SetActiveViewers(modes);

            // Example: single mode with ViewerMode Timeline selects the Timeline entry, so the
            // timeline preview's picture-in-picture is hidden.
            if (mainTab != null && mainTab.TabType == PlayerBarViewModes.Timeline)
            {
                //If in timelineMode disable the pip
                (TimelinePreviewView as TimelineEditorPreviewView).PipVis = Visibility.Collapsed;
            }

            _keepViewerMode = false;
        }

        private void RefreshGridLayouts()
        {
            // These notifications make bindings re-read the column widths of the library, preview
            // and tab columns after the tab setup changes.
            OnPropertyChanged("LibraryColWidth");
            OnPropertyChanged("MinLibraryColWidth");

            OnPropertyChanged("PreviewColWidth");
            OnPropertyChanged("MinPreviewColWidth");

            OnPropertyChanged("MainTabColWidth");
            OnPropertyChanged("SecondTabColWidth");
            OnPropertyChanged("MinSecondTabColWidth");
        }

        private IView ActiveTimelinePreviewView
        {
            get { return TimelinePreviewView; }
        }

        public override void OnModelPropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "ActiveTimelinePreviewModel":
                    // The model is only handed to the preview view when both exist; otherwise the
                    // view keeps its previous model.
                    if (ActiveTimelinePreviewView != null && TemplateEditorModel.ActiveTimelinePreviewModel != null)
                    {
                        ActiveTimelinePreviewView.Model = TemplateEditorModel.ActiveTimelinePreviewModel;
                    }
                    break;
                // ViewerMode and IsRefreshMode are handled the same way. IsMainPreviewActive is
                // re-announced because it depends on ViewerMode.
                case "ViewerMode":
                    RefreshPreviewSelections();
                    OnPropertyChanged("IsMainPreviewActive");
                    break;
                case "IsRefreshMode":
                    RefreshPreviewSelections();
                    OnPropertyChanged("IsMainPreviewActive");
                    break;
                case "PipEditMode":
                    // The cast yields null for any other view type, and nothing is done then.
                    TimelineEditorPreviewView tlpv = TimelinePreviewView as TimelineEditorPreviewView;
                    if (tlpv != null)
                    {
                        tlpv.PipVis = Visibility.Collapsed;
                    }
                    break;
                case "Dirty":
                    // The save button is looked up by its XAML name in the control. It is enabled
                    // only while the command sequence has something to undo; for example, after
                    // every edit has been undone UndoCount is 0 and the button is disabled.
                    StateButton sb = _uiElement.FindName("SaveTemplateButton") as StateButton;
                    var cs = ((CommandEnabledModel)TemplateEditorModel).CommandSequence;
                    if (cs.UndoCount == 0)
                    {
                        sb.IsEnabled = false;
                    }
                    else
                    {
                        sb.IsEnabled = true;
                    }
                    break;
                default:
                    break;
            }
        }

        #endregion

        #region ICommands

        public ICommand PreviewPanelSizeChangedCommand { get { return _previewPanelSizeChangedCommand; } }
        private void PreviewPanelSizeChangedCommandExec(object parameter)
        {
        }

        public ICommand ActivateMainPreviewCommand { get { return _activateMainPreviewCommand; } }
        /// <summary>
        /// Does nothing in single mode or when no tab is selected. Otherwise it makes the selected
        /// main tab's type the model's ViewerMode, and a resulting ViewerMode notification from the
        /// model is handled in OnModelPropertyChanged.
        /// </summary>
        private void ExecuteActivateMainPreview(object parameter)
        {
            if (!TemplateEditorModel.IsDualMode)
                return;
            if (MainTabSelectedView == null)
            {
                return;
            }
            TemplateEditorModel.ViewerMode = MainTabSelectedView.TabType;
        }

        #endregion
    }
}
