/*
 * Holds the state of the movie editor tab: the current pane, dual mode, which panes float, column
 * widths and button enablement. It also owns the library browser model and the media, mask and
 * title editor models as nested models. The mask and title editors are built in the constructor.
 * The media editor is built lazily, the first time the Editor tab is chosen or the editor is
 * floated. Document, sequence and command sequence are stored here and pushed down to whichever
 * child models exist, so a media editor created later picks them up. CurTab, the float flags and
 * IsActive together decide which child editors are active.
 */
using System.Windows;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.MediaBrowser;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;



namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class MovieEditorTabModel: EditorModel
    {
        /// <summary>
        /// Stays null when CreateInstance returns nothing, and BrowserModel then returns null.
        /// </summary>
        private IRichLibraryModel _browserModel;      
        
        #region Models
        /// <summary>
        /// Null until InitMediaEditorModel runs; every use in this class checks for null first.
        /// </summary>
        private TimelineMediaEditorModel _mediaEditorModel;

        private MaskEditorModel _maskEditorModel;

        private TitleEditorModel _titleEditorModel;
        #endregion

        #region IsDualModeEnable
        private bool _isDualModeEnable = true;
        #endregion

        #region IsDualMode
        private bool _isDualMode;
        #endregion

        #region IsShowDual
        private bool _isShowDual;
        #endregion
        #region IsLibFloat
        private bool _isLibFloat;
        #endregion
        #region IsEditorFloat
        /// <summary>
        /// Read by TryInitModel and RefreshModelActive. While true, the media editor is created and
        /// kept active regardless of CurTab.
        /// </summary>
        private bool _isEditorFloat;
        #endregion
        #region IsMaskFloat
        private bool _isMaskFloat;
        #endregion
        #region IsTitleFloat
        private bool _isTitleFloat;
        #endregion


        #region IsSingleContent
        private bool _isSingleContent;
        #endregion

        #region LibraryColWidth
        /// <summary>
        /// Star weight for the library column. The editor weight starts at 0, so the getters give
        /// 1* and 0* until they are set.
        /// </summary>
        private double _libraryColwidth = 1;
        /// <summary>
        /// Public field that the tab control reads as the editor column's pixel minimum in dual
        /// mode.
        /// </summary>
        public double MinEditorColWidth = 420;
        private double _editorColwidth;
        #endregion

        #region CurTab
        /// <summary>
        /// The tab starts on Library, so no media editor exists until CurTab or IsEditorFloat calls
        /// for one.
        /// </summary>
        private CurTabType _curTab = CurTabType.Library;
        #endregion

        #region IsActive
        /// <summary>
        /// Backing value for IsActive; RefreshModelActive reads it directly.
        /// </summary>
        private bool _isActive;
        #endregion

        public IRichLibraryModel BrowserModel { get { return _browserModel; } }
        /// <summary>
        /// Returns null until the media editor has been built.
        /// </summary>
        public TimelineMediaEditorModel MediaEditorModel { get { return _mediaEditorModel; } }
        public MaskEditorModel MaskEditorModel { get { return _maskEditorModel; } }
        public TitleEditorModel TitleEditorModel { get { return _titleEditorModel; } }
        public MovieEditorTabModel()
        {
            // The browser model is added as a nested model only when an instance came back.
            _browserModel = ClassTypeImplementingInterface.CreateInstance<IRichLibraryModel>();
            if (_browserModel != null)
            {
                AddNestedModel(_browserModel);
            }

            // The mask and title editors are assigned once here and never cleared, which is why
            // RefreshModelActive uses them without null checks.
            _maskEditorModel = new MaskEditorModel();
            AddNestedModel(_maskEditorModel);
            _titleEditorModel = new TitleEditorModel();
            AddNestedModel(_titleEditorModel);
        }

        public void InitMediaEditorModel() 
        {
            // This guard means repeated calls, from TryInitModel or from outside, build the media
            // editor only once.
            if (_mediaEditorModel != null)
                return;
            _mediaEditorModel = new TimelineMediaEditorModel();
            AddNestedModel(_mediaEditorModel);
            // The steps run in this order: attach as nested, initialize, take the current command
            // sequence, then set and refresh with the stored document and sequence. The stored
            // values are still null if SetDocumentAndSequence has not been called yet.
            _mediaEditorModel.Initialize(new MVCInfo());
            _mediaEditorModel.CommandSequence = this.CommandSequence;
            _mediaEditorModel.OnlySetDocumentAndSequence(_doc, _seq);
            _mediaEditorModel.RefreshAfterSetDocumentAndSequence();
            // Listeners get PreMediaEditorModelChanged before MediaEditorModel, and both arrive
            // after the editor is fully set up.
            OnPropertyChanged("PreMediaEditorModelChanged");
            OnPropertyChanged("MediaEditorModel");
        }
        /// <summary>
        /// Kept so that a media editor created later receives the same document and sequence as its
        /// siblings.
        /// </summary>
        private IDocument _doc;
        private ISequence _seq;
        /// <summary>
        /// Stores the pair and then sets and refreshes each existing child in turn, so each child
        /// refreshes right after its own set. OnlySetDocumentAndSequence followed by
        /// RefreshAfterSetDocumentAndSequence does the same work in two passes.
        /// </summary>
        public virtual void SetDocumentAndSequence(IDocument document, ISequence sequence)
        {
            _doc = document;
            _seq = sequence;
            if (_mediaEditorModel != null)
            {
                _mediaEditorModel.OnlySetDocumentAndSequence(document, sequence);
                _mediaEditorModel.RefreshAfterSetDocumentAndSequence();
            }
            if (_maskEditorModel != null)
            {
                _maskEditorModel.OnlySetDocumentAndSequence(document, sequence);
                _maskEditorModel.RefreshAfterSetDocumentAndSequence();
            }
            if (_titleEditorModel != null)
            {
                _titleEditorModel.SetDocumentAndSequence(document, sequence);
            }
        }

        /// <summary>
        /// The split form of SetDocumentAndSequence. It stores the pair and assigns it without
        /// refreshing the media and mask editors, leaving RefreshAfterSetDocumentAndSequence to be
        /// called afterwards.
        /// </summary>
        public void OnlySetDocumentAndSequence(IDocument document, ISequence sequence) 
        {
            _doc = document;
            _seq = sequence;

            if (_mediaEditorModel != null)
                _mediaEditorModel.OnlySetDocumentAndSequence(document, sequence);
            if (_maskEditorModel != null)
                _maskEditorModel.OnlySetDocumentAndSequence(document, sequence);
            // The title editor is set only through its full SetDocumentAndSequence, both here and
            // in the combined method.
            if (_titleEditorModel != null)
                _titleEditorModel.SetDocumentAndSequence(document, sequence);
        }

        /// <summary>
        /// Refreshes only the media and mask editors, the two children that
        /// OnlySetDocumentAndSequence sets without refreshing.
        /// </summary>
        public void RefreshAfterSetDocumentAndSequence() 
        {
            if (_mediaEditorModel != null)
                _mediaEditorModel.RefreshAfterSetDocumentAndSequence();
            if (_maskEditorModel != null)
                _maskEditorModel.RefreshAfterSetDocumentAndSequence();
        }

        #region CommandSequence
        public override ICommandSequence CommandSequence 
        {
            get
            {
                return base.CommandSequence;
            }
            set
            {
                // The base value is set first, then copied to the media and title editors that
                // exist. A media editor built later takes it in InitMediaEditorModel.
                base.CommandSequence = value;
                if (_mediaEditorModel != null)
                {
                    _mediaEditorModel.CommandSequence = value;
                }
                if (_titleEditorModel != null)
                {
                    _titleEditorModel.CommandSequence = value;
                }
            }
        }
        #endregion

        #region IsDualMode
        public bool IsDualMode
        {
            get 
            {
                return _isDualMode;
            }
            set
            {
                if (_isDualMode != value)
                {
                    _isDualMode = value;
                    OnPropertyChanged("IsDualMode");
                    // FisrtTabMargin is derived from IsDualMode, so its change is raised too.
                    OnPropertyChanged("FisrtTabMargin");
                }
            }
        }
        #endregion

        #region IsDualModeEnable
        public bool IsDualModeEnable
        {
            get
            {
                return _isDualModeEnable;
            }
            set
            {
                if (_isDualModeEnable != value)
                {
                    _isDualModeEnable = value;
                    OnPropertyChanged("IsDualModeEnable");
                }
            }
        }
        #endregion



        #region IsShowDual
        public bool IsShowDual
        {
            get
            {
                return _isShowDual;
            }
            set
            {
                if (_isShowDual != value)
                {
                    _isShowDual = value;
                    OnPropertyChanged("IsShowDual");
                }
            }
        }
        #endregion

        #region IsSingleContent
        public bool IsSingleContent
        {
            get
            {
                return _isSingleContent;
            }
            set
            {
                if (_isSingleContent != value)
                {
                    _isSingleContent = value;
                    OnPropertyChanged("IsSingleContent");
                }
            }
        }
        #endregion

        #region IsLibFloat
        public bool IsLibFloat
        {
            get
            {
                return _isLibFloat;
            }
            set
            {
                if (_isLibFloat != value)
                {
                    _isLibFloat = value;
                    OnPropertyChanged("IsLibFloat");
                }
            }
        }
        #endregion

        #region IsEditorFloat
        public bool IsEditorFloat
        {
            get
            {
                return _isEditorFloat;
            }
            set
            {
                if (_isEditorFloat != value)
                {
                    _isEditorFloat = value;
                    // Floating the editor creates the media editor if needed, even while another
                    // tab is current, before listeners are told of the change.
                    TryInitModel();
                    OnPropertyChanged("IsEditorFloat");
                    RefreshModelActive();
                    // Finds the first nested TimelineMediaEditorModel and copies the float flag to
                    // it; the loop stops after that one.
                    foreach (var nest in NestedModels)
                    {
                        var mediaEditor = nest as TimelineMediaEditorModel;
                        if (mediaEditor != null)
                        {
                            mediaEditor.IsEditorTabFloat = _isEditorFloat;
                            break;
                        }
                    }
                }
            }
        }
        #endregion

        #region IsMaskFloat
        public bool IsMaskFloat
        {
            get
            {
                return _isMaskFloat;
            }
            set
            {
                if (_isMaskFloat != value)
                {
                    _isMaskFloat = value;
                    OnPropertyChanged("IsMaskFloat");
                    // Re-evaluates activity so that a floating mask editor stays active whatever
                    // the current tab is.
                    RefreshModelActive();
                }
            }
        }
        #endregion

        #region IsTitleFloat
        public bool IsTitleFloat
        {
            get
            {
                return _isTitleFloat;
            }
            set
            {
                if (_isTitleFloat != value)
                {
                    _isTitleFloat = value;
                    OnPropertyChanged("IsTitleFloat");
                    RefreshModelActive();
                }
            }
        }
        #endregion
        #region FisrtTabMargin
        public Thickness FisrtTabMargin
        {
            get
            {
                if (IsDualMode)
                {
                    // In dual mode the first tab gets a right margin of 10; otherwise it gets no
                    // margin.
                    return new Thickness(0, 0, 10, 0);
                }
                else
                {
                    return new Thickness(0);
                }
            }
        }
        #endregion

        #region LibraryColWidth
        public GridLength LibraryColWidth
        {
            get
            {
                // Always reported as a star length, whatever unit was set.
                return new GridLength(_libraryColwidth, GridUnitType.Star);
            }
            set
            {
                // Only the number is compared and stored, so a value of 300 pixels is later read
                // back as 300*.
                if (_libraryColwidth == value.Value)
                    return;
                _libraryColwidth = value.Value;
                OnPropertyChanged("LibraryColWidth");
            }
        }
        public GridLength EditorColWidth
        {
            get
            {
                return new GridLength(_editorColwidth, GridUnitType.Star);
            }
            set
            {

                // Same rule as LibraryColWidth: the unit of the incoming value is dropped.
                if (_editorColwidth == value.Value)
                    return;
                _editorColwidth = value.Value;
                OnPropertyChanged("EditorColWidth");
            }
        }
        #endregion

        #region CurTabChanged
        public CurTabType CurTab
        {
            get
            {
                return _curTab;
            }
            set
            {
                if (_curTab != value)
                {
                    _curTab = value;
                    // Order matters here. The media editor is created before CurTab and the
                    // tooltip are announced and before activity is refreshed, so listeners and
                    // RefreshModelActive see it when Editor is chosen.
                    TryInitModel();
                    OnPropertyChanged("CurTab");
                    OnPropertyChanged("UndockButtonToolTip");
                    RefreshModelActive();
                    foreach (var nest in NestedModels)
                    {
                        var mediaEditor = nest as TimelineMediaEditorModel;
                        if (mediaEditor != null)
                        {
                            // The media editor is told whether Editor is the current tab, and
                            // selecting Editor resets its timeline tool to Normal.
                            mediaEditor.IsSelectedEditorTab = _curTab == CurTabType.Editor;
                            if (mediaEditor.IsSelectedEditorTab)
                            {
                                mediaEditor.TimelineModel.TimelineEditTool = Braveren.TaltaNia.TimelineEditTools.Normal;
                            }
                            break;
                        }
                    }
                }
            }
        }

        private void TryInitModel()
        {
            // The media editor is needed when it floats or when its tab is current; otherwise its
            // creation waits.
            if (IsEditorFloat || _curTab == CurTabType.Editor)
            {
                if (_mediaEditorModel == null)
                {
                    InitMediaEditorModel();
                }
            }
        }

        private void RefreshModelActive()
        {
            // Floating editors are always active. Docked ones are active only when this tab is
            // active and they are the current pane. Example: _isActive false with IsTitleFloat
            // true makes the title editor active and the mask editor inactive.
            if (_mediaEditorModel != null)
            {
                if (this.IsEditorFloat)
                {
                    _mediaEditorModel.IsActive = true;
                }
                else
                {
                    _mediaEditorModel.IsActive = _isActive && _curTab == CurTabType.Editor;
                }
            }
            if (this.IsMaskFloat)
            {
                _maskEditorModel.IsActive = true;
            }
            else
            {
                _maskEditorModel.IsActive = _isActive && _curTab == CurTabType.Mask;
            }

            if (this.IsTitleFloat)
            {
                _titleEditorModel.IsActive = true;
            }
            else
            {
                _titleEditorModel.IsActive = _isActive && _curTab == CurTabType.Title;
            }
        }
        #endregion

        #region IsActive
        /// <summary>
        /// Passes activity on to the nested models. Floating mask and title editors are kept
        /// active here, as in RefreshModelActive, and other editor models follow this tab
        /// unless they are shutting down.
        /// </summary>
        public override bool IsActive
        {
            get
            {
                return _isActive;
            }
            set
            {
                // Only a real change updates the children. After a CurTab or float-flag change, it
                // is RefreshModelActive that brings them in line.
                if (_isActive != value)
                {
                    _isActive = value;
                    OnPropertyChanged("IsActive");
                    // Because && binds tighter than ||, each rule reads float || (value && current
                    // tab), so a floating editor stays active even when value is false. The
                    // specific editor types are tested before the general IEditorModel case, so a
                    // match takes that branch's rule instead.
                    foreach (var nestedModel in NestedModels)
                    {
                        if (nestedModel is TimelineMediaEditorModel)
                        {
                            var model = nestedModel as TimelineMediaEditorModel;
                            model.IsActive = IsEditorFloat || value && CurTab == CurTabType.Editor;
                        }
                        else if (nestedModel is MaskEditorModel)
                        {
                            var model = nestedModel as MaskEditorModel;
                            model.IsActive = IsMaskFloat || value && CurTab == CurTabType.Mask;
                        }
                        else if (nestedModel is TitleEditorModel)
                        {
                            var model = nestedModel as TitleEditorModel;
                            model.IsActive = IsTitleFloat || value && CurTab == CurTabType.Title;
                        }
                        else if (nestedModel is IEditorModel)
                        {
                            var model = nestedModel as IEditorModel;
                            model.IsActive = value && !model.IsShuttingDown;
                        }
                    }
                }
            }
        }
        #endregion
        #region UndockButtonToolTip
        public string UndockButtonToolTip
        {
            get
            {
                string strTip = string.Empty;
                // Picks a translated tooltip for the current tab; any other enum value yields an
                // empty string.
                switch (_curTab)
                {
                    case CurTabType.Library:
                        strTip = StringTranslator.GetString("MovieEditorTab.MovieEditorTabControl.UndockTheLibrary");
                        break;
                    case CurTabType.Editor:
                        strTip = StringTranslator.GetString("MovieEditorTab.MovieEditorTabControl.UndockTheEditor");
                        break;
                    case CurTabType.Mask:
                        strTip = StringTranslator.GetString("MovieEditorTab.MovieEditorTabControl.UndockTheMask");
                        break;
                    case CurTabType.Title:
                        strTip = StringTranslator.GetString("MovieEditorTab.MovieEditorTabControl.UndockTheTitle");
                        break;
                }
                return strTip;
            }
        }
        #endregion
        #region IsEditorButtonEnable
        /// <summary>
        /// The button enable flags start true and raise change notifications only when their value
        /// actually changes.
        /// </summary>
        private bool _isEditorButtonEnable = true;

        public bool IsEditorButtonEnable
        {
            get { return _isEditorButtonEnable; }
            set
            {
                if (_isEditorButtonEnable != value)
                {
                    _isEditorButtonEnable = value;
                    OnPropertyChanged("IsEditorButtonEnable");
                }
            }
        }
        #endregion
        #region IsMaskButtonEnable
        private bool _isMaskButtonEnable = true;

        public bool IsMaskButtonEnable
        {
            get { return _isMaskButtonEnable; }
            set
            {
                if (_isMaskButtonEnable != value)
                {
                    _isMaskButtonEnable = value;
                    OnPropertyChanged("IsMaskButtonEnable");
                }
            }
        }
        #endregion
        #region IsTitleButtonEnable
        private bool _isTitleButtonEnable = true;

        public bool IsTitleButtonEnable
        {
            get { return _isTitleButtonEnable; }
            set
            {
                if (_isTitleButtonEnable != value)
                {
                    _isTitleButtonEnable = value;
                    OnPropertyChanged("IsTitleButtonEnable");
                }
            }
        }
        #endregion


    }
}
