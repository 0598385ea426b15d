/*
 * Holds the view state of a title editor's attributes panel: which sections are expanded, which
 * are visible, and the child models for font, look, background, stereoscopic, menu button, motion,
 * 3D motion and legacy presets. The constructor creates the children and registers them as nested
 * models. OnDocumentSet, OnAdapterSet, ResetModel and menu-mode changes are then passed down to
 * each child that exists. Every expander setter calls CacheState, which stores a snapshot of all
 * five expand flags under the current source ID, and SetCurrentSourceID restores that snapshot, or
 * a default, when the edited source changes. CurrentType picks which motion child is active and
 * controls whether the title-only sections are visible.
 */
using System.Collections.Generic;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using ICommand = System.Windows.Input.ICommand;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    public class AttributesPanelModel : BaseTitleEditorModel, IAttributesPanelModel
    {
        /// <summary>
        /// Created in the constructor with ExecuteAutoScrollsDownCommand as its action.
        /// </summary>
        private readonly ModelCommand _autoScrollsDownCommand;

        public ICommand AutoScrollsDownCommand { get { return _autoScrollsDownCommand; } }

        /// <summary>
        /// Opens the look section and its first detail entry, then raises the pseudo-property
        /// AutoScrollsDown. No property of that name exists here; the notification is only a
        /// signal, and AttributesPanelView answers it by scrolling the editor. Setting
        /// IsLookExpanded also records the new expand state for the current source ID.
        /// </summary>
        private void ExecuteAutoScrollsDownCommand(object Parameter)
        {
            //auto expand look feature
            IsLookExpanded = true;
            // The cast to the concrete class is needed because Details is read from it. With any
            // other ILookAttributesModel, or none, the detail step is skipped.
            LookAttributesModel look = LookAttributesModel as LookAttributesModel;
            if (look != null && look.Details != null && look.Details.Count > 0)
            {
                look.Details[0].IsExpanded = true;
            }

            OnPropertyChanged("AutoScrollsDown");
        }
        private bool _isFontExpanded;
        /// <summary>
        /// Every expander setter follows the same pattern: store the value, notify, then call
        /// CacheState so the change is remembered for the current source ID. A notification is
        /// raised even when the value is unchanged.
        /// </summary>
        public bool IsFontExpanded
        {
            get { return _isFontExpanded; }
            set
            {
                _isFontExpanded = value;
                OnPropertyChanged("IsFontExpanded");
                CacheState();
            }
        }

        private bool _isMenuButtonExpanded;
        /// <summary>
        /// Also notifies MenuButtonVisibility. OnMenuModeChanged relies on this, because the
        /// MenuButtonModel setter alone does not refresh that visibility.
        /// </summary>
        public bool IsMenuButtonExpanded 
        {
            get { return _isMenuButtonExpanded; }
            set
            {
                _isMenuButtonExpanded = value;
                OnPropertyChanged("IsMenuButtonExpanded");
                OnPropertyChanged("MenuButtonVisibility");
                CacheState();
            }
        }

        private bool _isLookExpanded;
        public bool IsLookExpanded 
        {
            get { return _isLookExpanded; }
            set
            {
                _isLookExpanded = value;
                // Mirrors the flag into the concrete look model. This step is skipped when the
                // look model is null or is another implementation.
                LookAttributesModel look = LookAttributesModel as LookAttributesModel;
                if (look != null)
                {
                    look.IsLookExpanded = _isLookExpanded;
                }

                OnPropertyChanged("IsLookExpanded");
                CacheState();
            }
        }

        private bool _isBackgroundExpanded;
        public bool IsBackgroundExpanded 
        {
            get { return _isBackgroundExpanded; }
            set
            {
                _isBackgroundExpanded = value;
                OnPropertyChanged("IsBackgroundExpanded");
                CacheState();
            }
        }

        private bool _isStereoscopicExpanded;
        public bool IsStereoscopicExpanded 
        {
            get { return _isStereoscopicExpanded; }
            set 
            {
                _isStereoscopicExpanded = value;
                OnPropertyChanged("IsStereoscopicExpanded");
                CacheState();
            }
        }

        private Visibility _stereoscopicExpanderVisibility;
        /// <summary>
        /// The stored value is fixed once in the constructor from the stereoscopic feature flag,
        /// and the getter also hides the section for every type but TITLE. Example: feature on and
        /// CurrentType MOTION gives Collapsed.
        /// </summary>
        public Visibility StereoscopicExpanderVisibility
        {
            get
            {
                if (CurrentType != AttributeEditType.TITLE)
                {
                    return Visibility.Collapsed;
                }

                return _stereoscopicExpanderVisibility;
            }
        }

        private IStereoscopicAttributesModel _stereoscopicModel;
        public IStereoscopicAttributesModel StereoscopicAttributesModel
        {
            get
            {
                return _stereoscopicModel;
            }
            set
            {
                _stereoscopicModel = value;
                OnPropertyChanged("StereoscopicAttributesModel");
            }
        }

        private bool _isKeyframeFeatureEnable;
        /// <summary>
        /// Forwarded to the look model, but no change notification is raised here. The constructor
        /// passes the field's initial false to the look model.
        /// </summary>
        public bool IsKeyframeFeatureEnable 
        {
            get
            {
                return _isKeyframeFeatureEnable;
            }
            set
            {
                _isKeyframeFeatureEnable = value;

                if (null != LookAttributesModel)
                {
                    LookAttributesModel.IsKeyframeFeatureEnable = value;
                }
            }
        }

        private IMenuButtonAttributesModel _menuButtonModel;
        /// <summary>
        /// Visible only when editing a title and a menu button model exists, which happens only in
        /// menu mode. Its notification is raised by the CurrentType and IsMenuButtonExpanded
        /// setters.
        /// </summary>
        public Visibility MenuButtonVisibility 
        { 
            get
            {
                if (CurrentType != AttributeEditType.TITLE)
                {
                    return Visibility.Collapsed;
                }

                if (MenuButtonModel == null)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }
        public IMenuButtonAttributesModel MenuButtonModel
        {
            get { return _menuButtonModel; }
            private set
            {
                _menuButtonModel = value;
                OnPropertyChanged("MenuButtonModel");
            }
        }

        private IFontAttributesModel _fontModel;
        public IFontAttributesModel FontModel 
        {
            get { return _fontModel; }
            private set
            {
                _fontModel = value;
                OnPropertyChanged("FontModel");
            }
        }

        private IBaseTitleEditorModel _motionModel;
        /// <summary>
        /// The motion, 3D motion and legacy preset setters notify only on an actual change, unlike
        /// the expander setters.
        /// </summary>
        public IBaseTitleEditorModel MotionModel 
        { 
            get { return _motionModel; } 
            set
            {
                if (_motionModel != value)
                {
                    _motionModel = value;
                    OnPropertyChanged("MotionModel");
                } 
            } 
        }

        private IBaseTitleEditorModel _motion3DModel;
        public IBaseTitleEditorModel Motion3DModel
        {
            get { return _motion3DModel; }
            set
            {
                if (_motion3DModel != value)
                {
                    _motion3DModel = value;
                    OnPropertyChanged("Motion3DModel");
                }
            }
        }

        private IBaseTitleEditorModel _legacyPresetsModel;
        public IBaseTitleEditorModel LegacyPresetsModel
        {
            get { return _legacyPresetsModel; }
            set
            {
                if (_legacyPresetsModel != value)
                {
                    _legacyPresetsModel = value;
                    OnPropertyChanged("LegacyPresetsModel");
                }
            }
        }

        private ILookAttributesModel _lookModel;
        public ILookAttributesModel LookAttributesModel 
        { 
            get { return _lookModel; }
            private set
            {
                _lookModel = value;
                OnPropertyChanged("LookAttributesModel");
            }
        }

        private IBackgroundAttributesModel _backgroundModel;
        public IBackgroundAttributesModel BackgroundAttributesModel 
        { 
            get { return _backgroundModel; } 
            set
            {
                _backgroundModel = value;
                OnPropertyChanged("BackgroundAttributesModel");
            }
        }

        /// <summary>
        /// Last value passed to OnMenuModeChanged. It is read only in the constructor, where it
        /// still holds its default false.
        /// </summary>
        private bool _isMenuMode;

        /// <summary>
        /// Entering menu mode collapses font and look, opens background, and creates the menu
        /// button model on the first entry. Adapter and Document are wired by hand here because
        /// OnAdapterSet and OnDocumentSet only reach children that exist when they run. Leaving
        /// menu mode removes and drops that model. The expand changes pass through CacheState, so
        /// they overwrite the stored state of the current source ID. Finally the mode is pushed to
        /// the nested models, including a newly added menu button model.
        /// </summary>
        protected override void OnMenuModeChanged(bool isMenuMode)
        {
            base.OnMenuModeChanged(isMenuMode);

            _isMenuMode = isMenuMode;
            if (isMenuMode)
            {
                IsFontExpanded = false;
                IsLookExpanded = false;
                IsBackgroundExpanded = true;

                if (MenuButtonModel == null)
                {
                    MenuButtonModel =
                        new MenuButtonAttributesModel();

                    // Registering it as a nested model is what AttributesPanelView handles in
                    // OnModelNestedModelAdded to fill the menu button expander.
                    AddNestedModel(MenuButtonModel);
                    MenuButtonModel.Adapter = Adapter;
                    MenuButtonModel.Document = Document;

                    // Set after MenuButtonModel is assigned, so the MenuButtonVisibility
                    // notification raised here already sees the new model and yields Visible when
                    // editing a title.
                    IsMenuButtonExpanded = true;
                }
            }
            else if (MenuButtonModel != null)
            {
                RemoveNestedModel(MenuButtonModel);
                // Cleared before IsMenuButtonExpanded is set, so the visibility notification
                // raised there reports Collapsed.
                MenuButtonModel = null;

                IsMenuButtonExpanded = false;
            }

            UpdateModeOnNestedModels(isMenuMode);
        }

        /// <summary>
        /// Only children implementing IBaseTitleEditorModel receive the flag. Nothing happens when
        /// there are no nested models.
        /// </summary>
        private void UpdateModeOnNestedModels(bool isMenuMode)
        {
            if (HasNestedModels)
            {
                foreach (IModel model in NestedModels)
                {
                    if (model is IBaseTitleEditorModel)
                    {
                        (model as IBaseTitleEditorModel).IsMenuMode = isMenuMode;
                    }
                }
            }
        }

        private AttributeEditType _currentType;
        public AttributeEditType CurrentType 
        {
            get
            {
                return _currentType;
            }
            set
            {
                // For the four handled types, a change activates one of the motion, 3D motion and
                // legacy preset children, or none of them for TITLE. It then notifies every
                // property whose getter depends on the type. Example: TITLE to MOTION makes the
                // motion child active and the other two inactive, and the stereoscopic, title
                // setting and menu button sections collapse. Setting the same value again does
                // nothing.
                if (_currentType != value)
                {
                    _currentType = value;
                    switch (_currentType)
                    {
                        case AttributeEditType.TITLE:
                            (_motionModel as MotionAttributesModel).IsActive = false;
                            (_motion3DModel as Motion3DAttributesModel).IsActive = false;
                            (_legacyPresetsModel as LegacyPresetsModel).IsActive = false;

                            break;
                        case AttributeEditType.MOTION:
                            (_motionModel as MotionAttributesModel).IsActive = true;
                            (_motion3DModel as Motion3DAttributesModel).IsActive = false;
                            (_legacyPresetsModel as LegacyPresetsModel).IsActive = false;

                            break;
                        case AttributeEditType.MOTION3D:
                            (_motionModel as MotionAttributesModel).IsActive = false;
                            (_motion3DModel as Motion3DAttributesModel).IsActive = true;
                            (_legacyPresetsModel as LegacyPresetsModel).IsActive = false;

                            break;
                        case AttributeEditType.LEGACY_PRESET:
                            (_motionModel as MotionAttributesModel).IsActive = false;
                            (_motion3DModel as Motion3DAttributesModel).IsActive = false;
                            (_legacyPresetsModel as LegacyPresetsModel).IsActive = true;

                            break;
                    }
                    
                    OnPropertyChanged("CurrentType");
                    OnPropertyChanged("StereoscopicExpanderVisibility");
                    OnPropertyChanged("TitleSettingVis");
                    OnPropertyChanged("MenuButtonVisibility");
                }                
            }
        }

        /// <summary>
        /// True only while SwitchToState applies a stored state, so that CacheState does not record
        /// the intermediate values.
        /// </summary>
        private bool _isSwitchCache;
        /// <summary>
        /// Visible only for TITLE and only when the IPixieHandler service reports the background UI
        /// feature enabled. The feature is checked on every read, so the result reflects the
        /// current feature state whenever CurrentType triggers a notification.
        /// </summary>
        public Visibility TitleSettingVis
        {
            get
            {
                if (CurrentType != AttributeEditType.TITLE)
                {
                    return Visibility.Collapsed;
                }

                if (!PublicInterface.Get<IPixieHandler>().IsFeatureEnabled(PixieFeatureenum.PIXIE_UI_BACKGROUND))
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        /// <summary>
        /// The source whose expand state is tracked. While it is null, nothing is cached until
        /// SetCurrentSourceID is called.
        /// </summary>
        private Braveren.TaltaNia.ID _id;
        /// <summary>
        /// One ExpandState per source ID, so each source reopens with the sections that were last
        /// left expanded for it.
        /// </summary>
        private Dictionary<Braveren.TaltaNia.ID, ExpandState> _clipEditStateDictonary;
        /// <summary>
        /// CacheState does nothing during construction because _id is still null. The background
        /// child exists only when the background feature is enabled at construction, which is why
        /// later uses check it for null. The look child receives Document and Adapter here, and
        /// they are assigned again by OnDocumentSet and OnAdapterSet.
        /// </summary>
        public AttributesPanelModel()
        {
            _clipEditStateDictonary = new Dictionary<ID, ExpandState>();
            IsFontExpanded = true;
            FontModel = new FontAttributesModel();
            AddNestedModel(FontModel);

            MotionModel = new MotionAttributesModel();
            AddNestedModel(MotionModel as IModel);

            Motion3DModel = new Motion3DAttributesModel();
            AddNestedModel(Motion3DModel as IModel);

            LegacyPresetsModel = new LegacyPresetsModel();
            AddNestedModel(LegacyPresetsModel as IModel);

            LookAttributesModel = new LookAttributesModel();
            AddNestedModel(LookAttributesModel);
            LookAttributesModel.IsMenuMode = _isMenuMode;
            LookAttributesModel.Document = Document;
            LookAttributesModel.Adapter = Adapter;

            LookAttributesModel.IsKeyframeFeatureEnable = IsKeyframeFeatureEnable;

            // Set after the look model exists, so the setter can forward the flag to it.
            IsLookExpanded = true;
            IsBackgroundExpanded = false;

            if (IsFeatureEnabled[PixieFeatureenum.PIXIE_UI_BACKGROUND.ToString()])
            {
                BackgroundAttributesModel = new BackgroundAttributesModel();
                AddNestedModel(BackgroundAttributesModel);
            }

            IsStereoscopicExpanded = false;
            StereoscopicAttributesModel = new StereoscopicAttributesModel();
            AddNestedModel(StereoscopicAttributesModel);

            _autoScrollsDownCommand = new ModelCommand(ExecuteAutoScrollsDownCommand, null);

            // Example: with the stereoscopic feature disabled, this stays Collapsed whatever
            // CurrentType is.
            _stereoscopicExpanderVisibility = 
                !IsFeatureEnabled[PixieFeatureenum.PIXIE_UI_STEREOSCOPIC.ToString()] 
                ? Visibility.Collapsed 
                : Visibility.Visible;
            OnPropertyChanged("StereoscopicExpanderVisibility");
        }

        #region IModel Members

        public override string Description
        {
            get { return "Attributes Panel Model"; }
        }

        /// <summary>
        /// Runs the base shutdown, then reports this instance to MemDebug under the
        /// TitleEditorModel category. Always returns true.
        /// </summary>
        public override bool Shutdown()
        {
            base.Shutdown();
            MemDebug.ShouldCollect(this, "TitleEditorModel", typeof(AttributesPanelModel).Name + " Model");
            return true;
        }

        /// <summary>
        /// Resets each existing child. The menu button and background children may be null,
        /// depending on menu mode and the feature flag. Expand flags and the per-source cache are
        /// left unchanged.
        /// </summary>
        public override void ResetModel()
        {
            if (FontModel != null)
            {
                FontModel.ResetModel();
            }
            if (LookAttributesModel != null)
            {
                LookAttributesModel.ResetModel();
            }
            if (MenuButtonModel != null)
            {
                MenuButtonModel.ResetModel();
            }
            if (BackgroundAttributesModel != null)
            {
                BackgroundAttributesModel.ResetModel();
            }
            if (StereoscopicAttributesModel != null)
            {
                StereoscopicAttributesModel.ResetModel();
            }
            if (MotionModel != null)
            {
                MotionModel.ResetModel();
            }
            if (Motion3DModel != null)
            {
                Motion3DModel.ResetModel();
            }
            if(LegacyPresetsModel != null)
            {
                LegacyPresetsModel.ResetModel();
            }
        }

        public override void InitializeModel()
        {
        }

        /// <summary>
        /// Gives each existing child the document that the IDocumentManager service returns for
        /// this model's DocumentId. With no document set, the children keep whatever document they
        /// had.
        /// </summary>
        public override void OnDocumentSet()
        {
            IDocumentManager docMgr = PublicInterface.Get<IDocumentManager>();
            if (Document == null)
            {
                return;
            }

            if (LookAttributesModel != null)
            {
                LookAttributesModel.Document = docMgr.GetDocument(Document.DocumentId);
            }
            if (FontModel != null)
            {
                FontModel.Document = docMgr.GetDocument(Document.DocumentId);
            }
            if (BackgroundAttributesModel != null)
            {
                BackgroundAttributesModel.Document = docMgr.GetDocument(Document.DocumentId);
            }
            if (StereoscopicAttributesModel != null)
            {
                StereoscopicAttributesModel.Document = docMgr.GetDocument(Document.DocumentId);
            }
            if (MenuButtonModel != null)
            {
                MenuButtonModel.Document = docMgr.GetDocument(Document.DocumentId);
            }

            if (MotionModel != null)
            {
                MotionModel.Document = docMgr.GetDocument(Document.DocumentId);
            }

            if(Motion3DModel != null)
            {
                Motion3DModel.Document = docMgr.GetDocument(Document.DocumentId);
            }

            if(LegacyPresetsModel != null)
            {
                LegacyPresetsModel.Document = docMgr.GetDocument(Document.DocumentId);
            }
        }

        protected override void ForceDocumentUpdate()
        {
        }

        /// <summary>
        /// Pushes the adapter to each existing child. A menu button model created later receives
        /// the adapter in OnMenuModeChanged instead.
        /// </summary>
        public override void OnAdapterSet()
        {
            base.OnAdapterSet();

            if (FontModel != null)
            {
                FontModel.Adapter = Adapter;
            }
            if (LookAttributesModel != null)
            {
                LookAttributesModel.Adapter = Adapter;
            }
            if (BackgroundAttributesModel != null)
            {
                BackgroundAttributesModel.Adapter = Adapter;
            }
            if (MenuButtonModel != null)
            {
                MenuButtonModel.Adapter = Adapter;
            }
            if (StereoscopicAttributesModel != null)
            {
                StereoscopicAttributesModel.Adapter = Adapter;
            }
            if (MotionModel != null)
            {
                MotionModel.Adapter = Adapter;
            }

            if(Motion3DModel != null)
            {
                Motion3DModel.Adapter = Adapter;
            }

            if(LegacyPresetsModel != null)
            {
                LegacyPresetsModel.Adapter = Adapter;
            }
        }
	
        /// <summary>
        /// Switches the panel to the remembered expand state of the given source. The first time an
        /// ID is seen, a default is stored: font and look open, the others closed. Null and
        /// InvalidId are ignored and leave the current ID unchanged.
        /// </summary>
        public void SetCurrentSourceID(Braveren.TaltaNia.ID id)
        {
            if (id == null || id == Braveren.TaltaNia.ID.InvalidId)
            {
                return;
            }

            _id = id;
            if (!_clipEditStateDictonary.ContainsKey(id))
            {
                _clipEditStateDictonary[id] = GetDefaultExpandState();
            }
            // Restoring goes through the setters, so their notifications update the bound
            // expanders.
            SwitchToState(_clipEditStateDictonary[id]);
        }

        /// <summary>
        /// After this call, expander changes go unrecorded until the next SetCurrentSourceID.
        /// </summary>
        public void ClearExpandCache()
        {
            _id = null;
            _clipEditStateDictonary.Clear();
        }

        /// <summary>
        /// Replaces the current source's entry with a fresh snapshot. It is skipped while a restore
        /// is running or when no valid source is set.
        /// </summary>
        private void CacheState()
        {
            if (_isSwitchCache || _id == null || _id == Braveren.TaltaNia.ID.InvalidId)
            {
                return;
            }

            _clipEditStateDictonary[_id] = GetCurrentExpandState();
        }

        private void SwitchToState(ExpandState state)
        {
            // Without this flag, each of the five setters below would rewrite the dictionary entry
            // with a partly restored snapshot.
            _isSwitchCache = true;
            IsFontExpanded = state.IsFontExpand;
            IsMenuButtonExpanded = state.IsMenuButtonExpand;
            IsLookExpanded = state.IsLookExpand;
            IsBackgroundExpanded = state.IsBackgroundExpanded;
            IsStereoscopicExpanded = state.IsStereoscopicExpanded;
            _isSwitchCache = false;
        }

        private ExpandState GetDefaultExpandState()
        {
            return new ExpandState()
            {
                IsFontExpand = true,
                IsMenuButtonExpand = false,
                IsLookExpand = true,
                IsBackgroundExpanded = false,
                IsStereoscopicExpanded = false
            };
        }

        private ExpandState GetCurrentExpandState()
        {
            return new ExpandState()
            {
                IsFontExpand = IsFontExpanded,
                IsMenuButtonExpand = IsMenuButtonExpanded,
                IsLookExpand = IsLookExpanded,
                IsBackgroundExpanded = IsBackgroundExpanded,
                IsStereoscopicExpanded = IsStereoscopicExpanded
            };
        }

        #endregion
    }

    /// <summary>
    /// Mutable snapshot of the five expand flags, one per source ID in the cache.
    /// GetCurrentExpandState always builds a new instance, so stored snapshots are replaced rather
    /// than changed in place.
    /// </summary>
    class ExpandState
    {
        public bool IsFontExpand;
        public bool IsMenuButtonExpand;
        public bool IsLookExpand;
        public bool IsBackgroundExpanded;
        public bool IsStereoscopicExpanded;
    }
}
