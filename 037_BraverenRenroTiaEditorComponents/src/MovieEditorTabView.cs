/*
 * Builds a tabbed movie editor panel that embeds four floatable child views (library browser,
 * timeline media editor, mask editor, title editor), each of which can be detached into its own
 * window. Initialize creates the library, mask and title views, places them in content slots of
 * the user control, hooks their IsFloat change notifications and restores saved float flags and
 * dual mode. The media editor view is created later, once the model exposes a MediaEditorModel.
 * Each IsFloat change empties all slots, then RefreshView re-places the docked views in a single,
 * dual or tabbed layout and RefreshCurTab selects a tab. Shutdown unhooks the handlers and writes
 * the same settings keys back.
 */
namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using Braveren.AppFramework;
    using Braveren.AppFramework.WPF;
    using Braveren.RenroTia.Api;
    using Braveren.RenroTia.EditorComponents;
    using Braveren.RenroTia.ElromexTools;

    /// <summary>
    /// Coordinates layout and tab selection through the MovieEditorTabModel, which it also uses as
    /// the user control's DataContext.
    /// </summary>
    public class MovieEditorTabView : View, INotifyPropertyChanged
    {
        /// <summary>
        /// WPF control that owns every content slot (lib, editor, mask, title, their dual variants
        /// and singleContent) that child UIElements are moved between.
        /// </summary>
        protected MovieEditorTabControl userControl;
        /// <summary>
        /// Raised from the swap button's Click, passing the button's sender and event args on
        /// unchanged.
        /// </summary>
        public EventHandler SwapEvent;
        private IRichLibraryView _libView;
        private IView _timelineMediaEditorView;
        private IView _titleEditorView;
        private IView _maskEditorView;
        /// <summary>
        /// Prefix for every settings section and key written by this view; filled in by Initialize
        /// from the parent model chain.
        /// </summary>
        private string FullViewName = "";
        public MovieEditorTabView()
        {
            this.userControl = new MovieEditorTabControl();
        }

        public override string ViewName
        {
            get
            {
                return GetType().ToString();
            }
        }

        public override void CreateChildViews()
        {
            // Models whose views are built explicitly in Initialize or InitMediaEditorView are
            // skipped here, so those views are not created and nested a second time.
            foreach (Model model in Model.NestedModels)
            {
                if ((model is IRichLibraryModel) || (model is TimelineMediaEditorModel) || (model is MaskEditorModel) || (model is TitleEditorModel))
                {
                    continue;
                }

                // A model for which GetView yields no view is skipped rather than nested.
                IView view = ModelViewManager.GetView(model, MvViewHint);

                if (view != null)
                {
                    this.AddNestedView(view);
                }
            }
        }

        public override void Initialize(MVCInfo info)
        {
            base.Initialize(info);
            var mpar = Model.ParentModel;
            FullViewName = ViewName;
            // Example: a parent that is an IDVDEditorModel with no parent of its own gives
            // "DVDEditorTabview"; a movie parent nested under another model gives
            // "SubMovieEditorTabview". Different hosts therefore keep separate float settings.
            if (mpar.ParentModel != null)
            {
                FullViewName = (mpar is IDVDEditorModel) ? "SubDVDEditorTabview" : "SubMovieEditorTabview";
            }
            else
            {
                FullViewName = (mpar is IDVDEditorModel) ? "DVDEditorTabview" : "MovieEditorTabview";
            }
            
            // The library view is requested with a "compact" hint, unlike the other children,
            // which use only the expert level.
            var tmplibViw = ModelViewManager.GetView((Model as MovieEditorTabModel).BrowserModel, new MvViewHint(MvExpertLevel.Regular, "compact"));
            _libView = tmplibViw as IRichLibraryView;
            // Each child is initialized before its UIElement is placed into a slot; RefreshView
            // may later move that element to a dual or single slot.
            tmplibViw.Initialize(default(MVCInfo));
            // Both PropertyChanging and PropertyChanged are hooked below: the first empties every
            // slot before IsFloat changes, and the second re-lays out afterwards. A WPF element
            // can be the content of only one control at a time, so it has to be detached before it
            // is re-placed.
            userControl.libContent.Content = tmplibViw.UIElement;
            AddNestedView(tmplibViw);
            (_libView as IFloatView).PropertyChanging += OnViewPropertyChanging;
            (_libView as IView).PropertyChanged += OnViewPropertyChanged;
            // MaskEditor
            var tmpMaskView = ModelViewManager.GetView((Model as MovieEditorTabModel).MaskEditorModel, new MvViewHint(MvExpertLevel.Regular));
            _maskEditorView = tmpMaskView;
            tmpMaskView.Initialize(default(MVCInfo));
            userControl.maskContent.Content = tmpMaskView.UIElement;
            AddNestedView(tmpMaskView);
            (_maskEditorView as IFloatView).PropertyChanging += OnViewPropertyChanging;
            _maskEditorView.PropertyChanged += OnViewPropertyChanged;
            // Title Editor
            var tmpTitlView = ModelViewManager.GetView((Model as MovieEditorTabModel).TitleEditorModel, new MvViewHint(MvExpertLevel.Regular));
            _titleEditorView = tmpTitlView;
            tmpTitlView.Initialize(default(MVCInfo));
            userControl.titleContent.Content = tmpTitlView.UIElement;
            AddNestedView(tmpTitlView);
            (_titleEditorView as IFloatView).PropertyChanging += OnViewPropertyChanging;
            _titleEditorView.PropertyChanged += OnViewPropertyChanged;
            // Editor
            InitMediaEditorView();

            // Floated windows of these views get this view's FloatWindowOwner; InitMediaEditorView
            // does the same for the media editor when it creates it.
            UpdateFloatWindowOwner(_maskEditorView, FloatWindowOwner);
            UpdateFloatWindowOwner(_libView as IView, FloatWindowOwner);
            UpdateFloatWindowOwner(_titleEditorView, FloatWindowOwner);
            userControl.UnDockClick += OnUndockClick;
            userControl.swapButton.Click += OnSwapButton_Click;

            // Float flags are read with section FullViewName + child ViewName and key section +
            // "IsFloat", defaulting to false (docked). The change handlers were attached above, so
            // notifications raised by these assignments reach the layout code.
            var settings = Braveren.AppFramework.PublicInterface.Get<Braveren.AppFramework.ISettings>();
            if (settings != null)
            {
                if (_libView != null)
                {
                    var floatlibView = _libView as IFloatView;
                    floatlibView.IsFloat  = settings.ReadSettingBool(FullViewName + (_libView as IView).ViewName, FullViewName + (_libView as IView).ViewName + "IsFloat", false);
                }
                if (_maskEditorView != null)
                {
                    var floatMaskView = _maskEditorView as IFloatView;
                    floatMaskView.IsFloat = settings.ReadSettingBool(FullViewName + _maskEditorView.ViewName, FullViewName + _maskEditorView.ViewName + "IsFloat", false);
                }

                if (_titleEditorView != null)
                {
                    var floatTilView = _titleEditorView as IFloatView;
                    floatTilView.IsFloat = settings.ReadSettingBool(FullViewName + _titleEditorView.ViewName, FullViewName + _titleEditorView.ViewName + "IsFloat", false);

                }

                var tmViw = Model as MovieEditorTabModel;
                if (tmViw != null)
                {
                    // Dual mode is stored per model type, under a section named by the model's
                    // runtime type name, not under FullViewName.
                    tmViw.IsDualMode = settings.ReadSettingBool(tmViw.GetType().Name, "IsDualMode", false);
                }
            }
        }

        public override void Shutdown()
        {
            // Detaches the handlers attached in Initialize and InitMediaEditorView, then saves
            // state under the same keys Initialize reads, so the next session restores float and
            // dual mode.
            userControl.UnDockClick -= OnUndockClick;
            userControl.swapButton.Click -= OnSwapButton_Click;
            (_maskEditorView as IFloatView).PropertyChanging -= OnViewPropertyChanging;
            (_titleEditorView as IFloatView).PropertyChanging -= OnViewPropertyChanging;

            if (_timelineMediaEditorView != null)
            {
                (_timelineMediaEditorView as IFloatView).PropertyChanging -= OnViewPropertyChanging;
                _timelineMediaEditorView.PropertyChanged -= OnViewPropertyChanged;
            }

            (_libView as IFloatView).PropertyChanging -= OnViewPropertyChanging;
            _maskEditorView.PropertyChanged -= OnViewPropertyChanged;
            _titleEditorView.PropertyChanged -= OnViewPropertyChanged;
            (_libView as IView).PropertyChanged -= OnViewPropertyChanged;
            var settings = Braveren.AppFramework.PublicInterface.Get<Braveren.AppFramework.ISettings>();
            if (settings != null)
            {
                if (_libView != null)
                {
                    settings.WriteSettingBool(FullViewName + (_libView as IView).ViewName, FullViewName + (_libView as IView).ViewName + "IsFloat", (_libView as IFloatView).IsFloat);
                }

                // The media editor view may never have been created; its flag is saved only when
                // it exists.
                if (_timelineMediaEditorView != null)
                {
                    settings.WriteSettingBool(FullViewName + _timelineMediaEditorView.ViewName, FullViewName + _timelineMediaEditorView.ViewName + "IsFloat", (_timelineMediaEditorView as IFloatView).IsFloat);
                }

                if (_maskEditorView != null)
                {
                    settings.WriteSettingBool(FullViewName + _maskEditorView.ViewName, FullViewName + _maskEditorView.ViewName + "IsFloat", (_maskEditorView as IFloatView).IsFloat);
                }

                if (_titleEditorView != null)
                {
                    settings.WriteSettingBool(FullViewName + _titleEditorView.ViewName, FullViewName + _titleEditorView.ViewName + "IsFloat", (_titleEditorView as IFloatView).IsFloat);
                }

                MovieEditorTabModel model = Model as MovieEditorTabModel;
                if (model != null)
                {
                    settings.WriteSettingBool(model.GetType().Name, "IsDualMode", model.IsDualMode);
                }
            }
            // Base shutdown runs last, after the child views' float states have been read.
            base.Shutdown();
        }

        public override FrameworkElement UIElement
        {
            get
            {
                return this.userControl;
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
                // The DataContext is set before the base stores the model, so the control's
                // bindings resolve against the new model.
                this.userControl.DataContext = value;
                base.Model = value;
            }
        }

        /// <summary>
        /// Looks up the alpha matte feature by name through the IPixieHelper indexer. When false,
        /// the mask editor is left out of tab selection and is treated as floated in RefreshView's
        /// count.
        /// </summary>
        public bool MaskFeatureEnable
        {
            get
            {
                IPixieHelper helper = PublicInterface.Get<IPixieHelper>();
                if (!helper[PixieFeatureenum.VAFT_EF_ALPHA_MATTE_CONTROLS.ToString()])
                {
                    return false;
                }
                return true;
            }
        }
        public IRichLibraryView LibView
        {
            get
            {
                return this._libView;
            }
        }

        public IView TimelineMediaEditorView
        {
            get
            {
                return this._timelineMediaEditorView;
            }
        }
        public IView TitleEditorView
        {
            get
            {
                return this._titleEditorView;
            }
        }
        public IView MaskEditorView
        {
            get
            {
                return this._maskEditorView;
            }
        }

        /// <summary>
        /// Raises SwapEvent only when a subscriber is attached.
        /// </summary>
        private void OnSwapButton_Click(object sender, RoutedEventArgs e)
        {
            if (SwapEvent != null)
            {
                SwapEvent.Invoke(sender, e);
            }
        }

        /// <summary>
        /// Returns the first docked view in the order Library, Editor, Mask, Title, or None when
        /// all are floated. A media editor view that does not exist yet counts as a docked Editor.
        /// Mask is considered only when the feature is enabled. OnUndockClick calls this before
        /// toggling IsFloat, so the view being floated still counts as docked, and RefreshCurTab
        /// then chooses again after the toggle.
        /// </summary>
        private CurTabType GetUnFloatTab()
        {
            if (_libView != null && !((IFloatView) _libView).IsFloat)
            {
                return CurTabType.Library;
            }

            if (_timelineMediaEditorView == null || !((IFloatView) _timelineMediaEditorView).IsFloat)
            {
                return CurTabType.Editor;
            }

            if (MaskFeatureEnable && _maskEditorView != null && !((IFloatView) _maskEditorView).IsFloat)
            {
                return CurTabType.Mask;
            }

            if (_titleEditorView != null && !((IFloatView) _titleEditorView).IsFloat)
            {
                return CurTabType.Title;
            }

            return CurTabType.None;
        }

        /// <summary>
        /// Same search as GetUnFloatTab without the library, for the right-hand pane whose tabs are
        /// Editor, Mask and Title.
        /// </summary>
        private CurTabType GetRightUnFloatTab()
        {
            if (_timelineMediaEditorView == null || !((IFloatView) _timelineMediaEditorView).IsFloat)
            {
                return CurTabType.Editor;
            }

            if (MaskFeatureEnable && _maskEditorView != null && !((IFloatView) _maskEditorView).IsFloat)
            {
                return CurTabType.Mask;
            }

            if (_titleEditorView != null && !((IFloatView) _titleEditorView).IsFloat)
            {
                return CurTabType.Title;
            }

            return CurTabType.None;
        }

        /// <summary>
        /// Maps the clicked float button to one floatable view and flips its IsFloat; the view's
        /// change notifications then drive relayout and tab selection.
        /// </summary>
        public void OnUndockClick(object sender, EventArgs e)
        {
            FloatEventArgs floatEventArgs = e as FloatEventArgs;

            MovieEditorTabModel model = Model as MovieEditorTabModel;
            IFloatView floatWindow = null;
            // Does nothing when the model is not a MovieEditorTabModel.
            if (model == null)
            {
                return;
            }

            // The main float button acts on whichever view the current tab shows.
            if (floatEventArgs.FloatButtonName == "floatModeButton")
            {
                if (model.CurTab == CurTabType.Library)
                {
                    floatWindow = _libView as IFloatView;
                    model.CurTab = GetUnFloatTab();
                }
                else if (model.CurTab == CurTabType.Editor)
                {
                    floatWindow = _timelineMediaEditorView as IFloatView;
                    model.CurTab = GetUnFloatTab();
                }
                else if (model.CurTab == CurTabType.Mask)
                {
                    floatWindow = _maskEditorView as IFloatView;
                    model.CurTab = GetUnFloatTab();
                }
                else if (model.CurTab == CurTabType.Title)
                {
                    floatWindow = _titleEditorView as IFloatView;
                    model.CurTab = GetUnFloatTab();
                }
            }
            else if (floatEventArgs.FloatButtonName == "leftFloatModeButton")
            {
                // The left button always targets the library view.
                floatWindow = _libView as IFloatView;
            }
            else if (floatEventArgs.FloatButtonName == "rightFloatModeButton")
            {
                // The right button targets the current right-pane tab; a current tab of Library or
                // None selects nothing to toggle.
                if (model.CurTab == CurTabType.Editor)
                {
                    floatWindow = _timelineMediaEditorView as IFloatView;
                }
                else if (model.CurTab == CurTabType.Mask)
                {
                    floatWindow = _maskEditorView as IFloatView;
                }
                else if (model.CurTab == CurTabType.Title)
                {
                    floatWindow = _titleEditorView as IFloatView;
                }

                model.CurTab = GetRightUnFloatTab();
            }
            else if (floatEventArgs.FloatButtonName == "singleFloatModeButton")
            {
                // Single-content mode: the checks run in order and later matches overwrite earlier
                // ones, so the last docked view in the order library, editor, mask, title is
                // chosen. Example: library and editor docked, mask and title floated → editor.
                if (!((IFloatView) _libView).IsFloat)
                {
                    floatWindow = _libView as IFloatView;
                }

                if (_timelineMediaEditorView != null && !((IFloatView) _timelineMediaEditorView).IsFloat)
                {
                    floatWindow = _timelineMediaEditorView as IFloatView;
                }

                if (MaskFeatureEnable && _maskEditorView != null && !((IFloatView) _maskEditorView).IsFloat)
                {
                    floatWindow = _maskEditorView as IFloatView;
                }

                if (!((IFloatView)_titleEditorView).IsFloat)
                {
                    floatWindow = _titleEditorView as IFloatView;
                }
            }

            if (floatWindow != null)
            {
                // A toggle, not a set, so the same path docks a view that is already floated.
                floatWindow.IsFloat = !floatWindow.IsFloat;
            }
        }

        /// <summary>
        /// Reacts to model changes: dual mode re-lays out, a tab change recomputes whether the
        /// media editor is active, and PreMediaEditorModelChanged creates the media editor view if
        /// it is now available.
        /// </summary>
        public override void OnModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            MovieEditorTabModel karoObject = Model as MovieEditorTabModel;

            if (e.PropertyName == "IsDualMode")
            {
                RefreshView();
                // In dual mode the library has its own column, so a selected Library tab is moved
                // to Editor.
                if (karoObject.IsDualMode && karoObject.CurTab == CurTabType.Library)
                {
                    karoObject.CurTab = CurTabType.Editor;
                }
            }
            else if (e.PropertyName == "CurTab")
            {
                RefreshTimelineMediaEditorActive();
            }
            else if (e.PropertyName == "PreMediaEditorModelChanged")
            {
                InitMediaEditorView();
            }
        }
        /// <summary>
        /// Runs at most once per view: it returns while the model has no MediaEditorModel or once
        /// the view exists. It then creates and nests the view, hooks its float handlers, sets its
        /// window owner, updates the active state and finally restores its saved float flag.
        /// </summary>
        private void InitMediaEditorView()
        {
            var movieModel = Model as MovieEditorTabModel;
            if (movieModel == null || movieModel.MediaEditorModel == null || _timelineMediaEditorView!=null)
            {
                return;
            }
            var tmpMediaEditorView = ModelViewManager.GetView(movieModel.MediaEditorModel, new MvViewHint(MvExpertLevel.Regular));
            tmpMediaEditorView.Initialize(default(MVCInfo));
            _timelineMediaEditorView = tmpMediaEditorView;
            userControl.editorContent.Content = _timelineMediaEditorView.UIElement;
            AddNestedView(_timelineMediaEditorView);
            (_timelineMediaEditorView as IFloatView).PropertyChanging += OnViewPropertyChanging;
            _timelineMediaEditorView.PropertyChanged += OnViewPropertyChanged;


            UpdateFloatWindowOwner(_timelineMediaEditorView, FloatWindowOwner);
            RefreshTimelineMediaEditorActive();
            var settings = Braveren.AppFramework.PublicInterface.Get<Braveren.AppFramework.ISettings>();
            (_timelineMediaEditorView as IFloatView).IsFloat =  settings.ReadSettingBool (FullViewName + _timelineMediaEditorView.ViewName, FullViewName + _timelineMediaEditorView.ViewName + "IsFloat", false);
        }
        
        /// <summary>
        /// Empties the eight tabbed and dual slots before any child's IsFloat changes, so no
        /// UIElement stays parented to an old slot; singleContent is not cleared here and is
        /// handled in RefreshView.
        /// </summary>
        private void OnViewPropertyChanging(object sender, System.ComponentModel.PropertyChangingEventArgs e)
        {
            if (e.PropertyName == "IsFloat")
            {
                userControl.libContent.Content = null;
                userControl.editorContent.Content = null;
                userControl.maskContent.Content = null;
                userControl.titleContent.Content = null;
                userControl.dualEditorContent.Content = null;
                userControl.dualMaskContent.Content = null;
                userControl.dualLibContent.Content = null;
                userControl.dualTitleContent.Content = null;
            }
        }

        /// <summary>
        /// After a float change: re-place views, pick a tab, and raise IsTitleFloat on this view
        /// when the sender is the title editor.
        /// </summary>
        private void OnViewPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsFloat")
            {
                RefreshView();
                RefreshCurTab(sender);
                var tmView= sender as TitleEditorView;
                if (tmView != null)
                {
                    base.OnPropertyChanged("IsTitleFloat");
                }
            }
        }

        /// <summary>
        /// The media editor model is made inactive only when it is hidden behind another tab in the
        /// docked tabbed layout. That means library and editor docked, not dual mode, current tab
        /// not Editor, and the tab model active; otherwise it is active. Example: both docked,
        /// single mode, CurTab Title, IsActive true → active true → MediaEditorModel.IsActive
        /// false.
        /// </summary>
        private void RefreshTimelineMediaEditorActive()
        {
            var movieModel = Model as MovieEditorTabModel;
            if (movieModel == null || movieModel.MediaEditorModel == null || _timelineMediaEditorView == null)
            {
                return;
            }

            bool libFloat = ((IFloatView) _libView).IsFloat;
            bool editorFloat = ((IFloatView) _timelineMediaEditorView).IsFloat;
            bool active = (!libFloat) && (!editorFloat) && (!movieModel.IsDualMode) && movieModel.CurTab != CurTabType.Editor && movieModel.IsActive;
            movieModel.MediaEditorModel.IsActive = !active;
    }

        /// <summary>
        /// A child that became docked selects its own tab (Library only outside dual mode). A child
        /// that floated hands the selection to the next enabled, docked tab, or to None.
        /// </summary>
        private void RefreshCurTab(object sender)
        {
            MovieEditorTabModel model = Model as MovieEditorTabModel;
            if (model == null)
            {
                return;
            }
            IFloatView senderFloat = sender as IFloatView;
            IFloatView libFloat = _libView as IFloatView;
            IFloatView editorFloat = _timelineMediaEditorView as IFloatView;
            IFloatView maskFloat = _maskEditorView as IFloatView;
            IFloatView titleFloat = _titleEditorView as IFloatView;

            // Requires the library, mask and title views to be floatable; the editor may still be
            // null, in which case it is treated as docked below.
            if (senderFloat == null || libFloat==null || maskFloat == null || titleFloat==null)
            {
                return;
            }
            if (sender == _libView && !senderFloat.IsFloat && !model.IsDualMode)
            {
                model.CurTab = CurTabType.Library;
                return;
            }

            if (sender == _timelineMediaEditorView && senderFloat !=null && !senderFloat.IsFloat)
            {
                model.CurTab = CurTabType.Editor;
                return;
            }

            if (sender == _maskEditorView && !senderFloat.IsFloat)
            {
                model.CurTab = CurTabType.Mask;
                return;
            }

            if (sender ==_titleEditorView && !senderFloat.IsFloat)
            {
                model.CurTab = CurTabType.Title;
                return;
            }


            // Each candidate needs its button enabled on the model and its view docked. Mask also
            // needs the mask timeline's feature flag. Example: editor button enabled and no editor
            // view yet → isNextButtonEnable is true.
            bool isNextButtonEnable = model.IsEditorButtonEnable && (editorFloat == null || (!editorFloat.IsFloat));
            bool isMaskButtonEnable = model.IsMaskButtonEnable && !maskFloat.IsFloat && model.MaskEditorModel.TimelineModel.IsMaskFeatureEnable;
            bool isTitlButtonEnable = model.IsTitleButtonEnable && (!titleFloat.IsFloat);
            // When the library floats, the fallback order is Editor, Mask, Title, then None.
            if (sender == _libView && libFloat.IsFloat)
            {
                if (isNextButtonEnable)
                {
                    model.CurTab = CurTabType.Editor;
                }
                else if (isMaskButtonEnable)
                {
                    model.CurTab = CurTabType.Mask;
                }
                else if (isTitlButtonEnable)
                {
                    model.CurTab = CurTabType.Title;
                }
                else
                {
                    model.CurTab = CurTabType.None;
                }
                return;
            }

            if (sender == _timelineMediaEditorView && editorFloat != null && editorFloat.IsFloat)
            {
                // Other right-pane tabs are preferred only when the library is not in the tab
                // strip (dual mode or library floated); otherwise Library is chosen. The single &
                // evaluates both operands but gives the same result as &&.
                if ((model.IsDualMode || libFloat.IsFloat) & isMaskButtonEnable)
                {
                    model.CurTab = CurTabType.Mask;
                }
                else if ((model.IsDualMode || libFloat.IsFloat) & isTitlButtonEnable)
                {
                    model.CurTab = CurTabType.Title;
                }
                else if (!model.IsDualMode && !libFloat.IsFloat)
                {
                    model.CurTab = CurTabType.Library;
                }
                else
                {
                    model.CurTab = CurTabType.None;
                }
                return;
            }

            if (sender == _maskEditorView && maskFloat.IsFloat)
            {
                if ((model.IsDualMode || libFloat.IsFloat) & isNextButtonEnable)
                {
                    model.CurTab = CurTabType.Editor;
                }
                else if ((model.IsDualMode || libFloat.IsFloat) & isTitlButtonEnable)
                {
                    model.CurTab = CurTabType.Title;
                }
                else if (!model.IsDualMode && !libFloat.IsFloat)
                {
                    model.CurTab = CurTabType.Library;
                }
                else
                {
                    model.CurTab = CurTabType.None;
                }
                return;
            }

            if (sender == _titleEditorView && titleFloat.IsFloat)
            {
                if ((model.IsDualMode || libFloat.IsFloat) & isNextButtonEnable)
                {
                    model.CurTab = CurTabType.Editor;
                }
                else if ((model.IsDualMode || libFloat.IsFloat) & isMaskButtonEnable)
                {
                    model.CurTab = CurTabType.Mask;
                }
                else if (!model.IsDualMode && !libFloat.IsFloat)
                {
                    model.CurTab = CurTabType.Library;
                }
                else
                {
                    model.CurTab = CurTabType.None;
                }
            }
        }

        /// <summary>
        /// Copies each child's float flag to the model, counts floated views and picks a layout:
        /// all four floated clears every slot; three floated shows the remaining view in
        /// singleContent; otherwise a dual layout when the library is docked and dual mode is on,
        /// else tabbed slots.
        /// </summary>
        private void RefreshView()
        {
            MovieEditorTabModel model = Model as MovieEditorTabModel;
            if (model == null)
            {
                return;
            }

            bool libFloat = ((IFloatView) _libView).IsFloat;
            // A media editor view that does not exist yet counts as docked.
            bool editorFloat = _timelineMediaEditorView != null && ((IFloatView) _timelineMediaEditorView).IsFloat;
            bool maskFloat = ((IFloatView)_maskEditorView).IsFloat;
            bool titleFloat = ((IFloatView)_titleEditorView).IsFloat;
            model.IsLibFloat = libFloat;
            model.IsEditorFloat = editorFloat;
            model.IsMaskFloat = maskFloat;
            model.IsTitleFloat = titleFloat;
            // Done after the flags are copied to the model, so the model keeps the real mask state
            // while layout treats a disabled mask as hidden. Example: mask disabled, library and
            // title floated → count 3 → singleContent shows the editor.
            if (!MaskFeatureEnable)
            {
                maskFloat = true;
            }
            int count = 0;

            if (libFloat)
            {
                count++;
            }

            if (editorFloat)
            {
                count++;
            }

            if (maskFloat)
            {
                count++;
            }
            if (titleFloat)
            {
                count++;
            }
            // Matches the four floatable child views counted above.
            int wndnum = 4;
            if (count == wndnum)
            {
                userControl.libContent.Content = null;
                userControl.editorContent.Content = null;
                userControl.maskContent.Content = null;
                userControl.titleContent.Content = null;

                userControl.dualEditorContent.Content = null;
                userControl.dualMaskContent.Content = null;
                userControl.dualLibContent.Content = null;
                userControl.dualTitleContent.Content = null;
                userControl.singleContent.Content = null;
            }
            else if (count == wndnum-1)
            {
                userControl.libContent.Content = null;
                userControl.editorContent.Content = null;
                userControl.maskContent.Content = null;
                userControl.titleContent.Content = null;
                userControl.dualEditorContent.Content = null;
                userControl.dualMaskContent.Content = null;
                userControl.dualLibContent.Content = null;
                userControl.dualTitleContent.Content = null;
                userControl.singleContent.Content = null;
                model.IsSingleContent = true;
                model.IsShowDual = false;
                if (!libFloat)
                {
                    userControl.singleContent.Content = (_libView as IView).UIElement;
                }
                else if (!editorFloat)
                {
                    // The remaining docked view is the editor but it has not been created: the
                    // model is asked to init its media editor model and the slot stays empty until
                    // InitMediaEditorView creates the view.
                    if (_timelineMediaEditorView == null)
                    {
                        model.InitMediaEditorModel();
                        return;
                    }
                    userControl.singleContent.Content = _timelineMediaEditorView.UIElement;
                }
                else if (!maskFloat)
                {
                    userControl.singleContent.Content = _maskEditorView.UIElement;
                }
                else if (!titleFloat)
                {
                    userControl.singleContent.Content = _titleEditorView.UIElement;
                }
            }
            else
            {
                userControl.singleContent.Content = null;
                // Dual layout: the library goes in its own column and the docked right-pane
                // editors go in the dual slots.
                if (!libFloat && model.IsDualMode)
                {
                    userControl.libContent.Content = null;
                    userControl.editorContent.Content = null;
                    userControl.maskContent.Content = null;
                    userControl.titleContent.Content = null;
                    if (!editorFloat)
                    {
                        if (_timelineMediaEditorView == null)
                        {
                            model.InitMediaEditorModel();
                        }
                        else
                        {
                            userControl.dualEditorContent.Content = _timelineMediaEditorView.UIElement;
                        }
                    }

                    if (!maskFloat)
                    {
                        userControl.dualMaskContent.Content = _maskEditorView.UIElement;

                    }
                    if (!titleFloat)
                    {
                        userControl.dualTitleContent.Content = _titleEditorView.UIElement;

                    }

                    userControl.dualLibContent.Content = (_libView as IView).UIElement;
                    // The editor column gets the model's minimum width and takes the library
                    // column's width.
                    userControl.mainGrid.ColumnDefinitions[1].MinWidth = model.MinEditorColWidth;
                    model.EditorColWidth = model.LibraryColWidth;
                    model.IsShowDual = true;
                }
                else
                {
                    // The right-pane grids get a left inset of 43 only while the library is docked
                    // in the tabbed layout.
                    if (libFloat)
                    {
                        userControl.MediaEditorGrid.Margin = new Thickness(0, 0, 0, 0);
                        userControl.MaskGrid.Margin = new Thickness(0, 0, 0, 0);
                        userControl.TitleGrid.Margin = new Thickness(0, 0, 0, 0);
                    }
                    else
                    {
                        userControl.MediaEditorGrid.Margin = new Thickness(43, 0, 0, 0);
                        userControl.MaskGrid.Margin = new Thickness(43, 0, 0, 0);
                        userControl.TitleGrid.Margin = new Thickness(43, 0, 0, 0);
                    }
                    
                    userControl.dualEditorContent.Content = null;
                    userControl.dualMaskContent.Content = null;
                    userControl.dualLibContent.Content = null;
                    userControl.dualTitleContent.Content = null;
                    // Each tabbed slot gets its view's UIElement only when that view is docked
                    // and, for the editor, exists.
                    userControl.editorContent.Content = editorFloat ? null : _timelineMediaEditorView == null ? null : _timelineMediaEditorView.UIElement;
                    userControl.libContent.Content = libFloat ? null : (_libView as IView).UIElement;
                    userControl.maskContent.Content = maskFloat ? null : _maskEditorView.UIElement;
                    userControl.titleContent.Content = titleFloat ? null : _titleEditorView.UIElement;
                    // Leaving dual layout drops the editor column's minimum and sets its width to
                    // 0 star.
                    userControl.mainGrid.ColumnDefinitions[1].MinWidth = 0;
                    model.EditorColWidth = new GridLength(0, GridUnitType.Star);

                    model.IsShowDual = false;
                }
                model.IsSingleContent = false;

                // Editor activity depends on library, editor and dual state, so it is recomputed
                // after every layout except the single and all-floated cases.
                RefreshTimelineMediaEditorActive();
            }
        }

        /// <summary>
        /// Sets the owner only on views that implement IFloatView; a null view or a plain view is
        /// left unchanged.
        /// </summary>
        private void UpdateFloatWindowOwner(IView view, Window currentOwner)
        {
            if (view is IFloatView)
            { 
               (view as IFloatView).FloatWindowOwner = currentOwner;
            }
        }
    }
}
