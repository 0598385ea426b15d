/*
 * Holds the state behind a WPF mask editor panel: shape-tool settings with their popup slider
 * widths, keyframe and grouping flags, the effect library, the panel-source library and the nested
 * effect and preview models. The constructor creates and wires the nested models, the library and
 * the commands, then builds the effect categories. The IsActive and CurMaskTab setters resync with
 * the current clip by calling RefreshCurSelectClip, RefreshMaskEnable or RefreshTime, then
 * RefreshEditor, in a fixed order. The two converters map brush, tolerance and smoothing values to
 * and from a 0–80 bar width.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public partial class MaskEditorModel : EditorModel, IMediaEditorKeyframeContentModel, IMediaEditorKeyframeMunipulatorContorl, IMediaEditorKeyframeGroupContentModel
    {
        #region variable

        private bool _currentAutoAdvance;
        private bool _enableKeyframeChange;
        /// <summary>
        /// Grouping and ungrouping both start allowed. Their setters raise PropertyChanged only
        /// when the value actually changes.
        /// </summary>
        private bool _canGroup = true;
        private bool _canUngroup = true;
        /// <summary>
        /// Created once with the model and never replaced, because the field is readonly.
        /// </summary>
        private readonly DelayLoadedMrThumbnail _ict = new DelayLoadedMrThumbnail();

        private ISource _source;
        private uint _trackIndex;
        private uint _clipIndex;
        private IDbObject _dbObj;
        private ID _curEditID;
        private TimelineModel _timelineModel;
        private DbFileRecord _maskRecord;
        private bool _isKeyframeExpand = true;
        private bool _isExpandEnable = true;
        private CurMaskTabType _curMaskTab;
        private bool _isEditImportObject;
        private bool _isShapeParameterVis;
        private bool _canShapeTrack;
        private bool _canShapeModify;
        private bool _canShapeReplace;
        private bool _canShapeRasterisaton;
        private string _shapeName = string.Empty;
        private bool _isTrackButtonEnable;
        private bool _isPlayerPlaying;
        private MaskShapeToolType _toolSelector;
        private ShapeAspect _aspect;
        private bool _isRadiusVis;
        private bool _isToleranceVis;
        /// <summary>
        /// Default brush radius 10 goes with _radiusRectWid 8 below: ValueToRectWidConvert(10,
        /// BrushRadius) gives 10/100*80 = 8.
        /// </summary>
        private double _brushRadius = 10d;
        /// <summary>
        /// Default drop tolerance 10 goes with _toleranceRectWid 4: 10/200*80 = 4.
        /// </summary>
        private double _dropTolerance = 10d;
        private bool _isContiguous;
        private bool _isAspectVis;
        private bool _isEraserVis;
        /// <summary>
        /// The eraser radius default of 20 differs from the brush default of 10.
        /// </summary>
        private double _eraserRadius = 20;
        /// <summary>
        /// The match-mode selector starts at index 1, not 0.
        /// </summary>
        private int _matchModeIndex = 1;
        private bool _isTolerancePopUpOpened;
        private int _toleranceRectWid = 4;
        private bool _isSmoothingVis;
        /// <summary>
        /// Smoothing defaults to 10, while _smoothingRectWid starts at 4. ValueToRectWidConvert
        /// would give 10/40*80 = 20 for this value.
        /// </summary>
        private double _freehandSmoothing = 10d;
        private bool _isSmoothingPopUpOpened;
        private int _smoothingRectWid = 4;
        private bool _isRadiusPopUpOpened;
        private int _radiusRectWid = 8;
        private bool _isSmartEdge;
        /// <summary>
        /// Default brush tolerance 20 goes with _brushToleranceRectWid 12: 20/128*80 = 12.5,
        /// truncated to 12.
        /// </summary>
        private double _brushTolerance = 20d;
        private bool _isBrushTolerancePopUpOpened;
        private int _brushToleranceRectWid = 12;
        private bool _isUpdate;
        private bool _isScrubbing;
        private double _recIn;
        private double _recOut;
        private double _duration;
        private double _position;
        private ValuePropertyBase _lastChangedValueProperty;
        /// <summary>
        /// Starts at -1, a value that a real timeline position does not start at.
        /// </summary>
        private double _lastChangedPosition = -1;
        private bool _needSelectChangedKeyframe;

        private IDocument _doc;
        private ISequence _seq;
        private ITrack _track;
        private bool _isEditClip;
        private bool _isUpdated;
        private MaskType _curMaskType;
        private bool _isEffectAssetEnable;
        private bool _isVideoAssetEnable;
        private bool _isEraserEnable = false;
        private bool _isDropperEnable = true;
        private bool _isFreehandEnable = true;
        private int _maskFunCurIndex;
        private int _matFunCurIndex;
        private bool _isDrawDoneEnable;
        private bool _isDiscardEnable;
        private bool _isShowMask;
        /// <summary>
        /// Public, mutable list of the keyframe controls that are currently selected;
        /// SelectKeyframeRect next to it holds their bounding rectangle.
        /// </summary>
        public IList<KeyframeControlUtil> SelectKeyframeControl = new List<KeyframeControlUtil>();
        public Rect SelectKeyframeRect;
        private bool _curEditIDChanged;
        private bool _isDraggingKeyframe;
        /// <summary>
        /// Selection index starts at -1, before any item is chosen.
        /// </summary>
        private int _selectIndex = -1;
        private bool _isNeedReSelect;
        /// <summary>
        /// Starts at DateTime.MinValue, earlier than any real time stamp.
        /// </summary>
        private DateTime _time = DateTime.MinValue;
        private IEffect _effect;
        private IOperatorProperty _maskIop;
        private IOperatorProperty _operator3DBagProperty;
        private OperatorPropertyBag _operatorProperty;
        private IOperatorProperty _property3d;
        private bool _isEnable3DPreview;
        private bool _createClipMaskButtonEnable;
        /// <summary>
        /// Observable collections are created up front, so bindings see an empty list rather than
        /// null.
        /// </summary>
        private ObservableCollection<IClipMaskItemModel> _clipMaskList = new ObservableCollection<IClipMaskItemModel>();
        /// <summary>
        /// The two public filter editors are created in the constructor and set up identically
        /// there.
        /// </summary>
        public EffectModel _toMaskFilterEditor;
        public EffectModel _bgMaskFilterEditor;
        private ObservableCollection<MaskEffectStruct> _MaskFunDetails = new ObservableCollection<MaskEffectStruct>();
        private ObservableCollection<MaskEffectStruct> _matFunDetails = new ObservableCollection<MaskEffectStruct>();
        /// <summary>
        /// Twelve operator IDs for mask functions. The first entry is the older MaskFuntion ID and
        /// the other eleven are the newer ones.
        /// </summary>
        private readonly List<OperatorId> _MaskNewFunctionIDArray = new List<OperatorId>
            {
                MaskNewFunctionGuid.MaskOldFunctionID_MaskFuntion,
                MaskNewFunctionGuid.MaskNewFunctionID_Turbulence,
                MaskNewFunctionGuid.MaskNewFunctionID_Cartoon,
                MaskNewFunctionGuid.MaskNewFunctionID_DetailEnhance,
                MaskNewFunctionGuid.MaskNewFunctionID_OilPainting,
                MaskNewFunctionGuid.MaskNewFunctionID_PencilSketch,
                MaskNewFunctionGuid.MaskNewFunctionID_Stylization,
                MaskNewFunctionGuid.MaskNewFunctionID_FractalCloudsCPU,
                MaskNewFunctionGuid.MaskNewFunctionID_RadialBlur,
                MaskNewFunctionGuid.MaskNewFunctionID_EarthQuake,
                MaskNewFunctionGuid.MaskNewFunctionID_Noise,
                MaskNewFunctionGuid.MaskNewFunctionID_NoiseReduction
            };

        private FxCategoriesCollection _Categories;
        private SelectionModel<uint> M_EffectLib_SelectionModel;

        public IMediaLibraryModel M_EffectLib;
        private string _CurrentCategory = string.Empty;
        private string _CurretEffectName;
        private string _CurretEffectDescription;

        public ArrayList FxCategoriesList;
        public ArrayList FxCategoriesAddon;
        public ArrayList FxCategoriesMyEffectCompositions;



        // Commands
        private StateModelCommand _SelectCategoryCommand;


        /// <summary>
        /// Holds effect operations for the effects list. Protected, so derived models can reach it.
        /// </summary>
        protected EffectsOperationsHandler _effects = new EffectsOperationsHandler();  //To tack new effects
        private StateModelCommand _DeleteEffectCommand;
        /// <summary>
        /// The shape id counter starts at 1.
        /// </summary>
        private int _maskShapeId = 1;
        private ExtendedParameterValueProperty _maskOpExtendProperty;
        private ValuePropertyInt _maskOpProperty;
        private ExtendedParameterValueProperty _maskEsExtendProperty;
        private ValuePropertyInt _maskEsProperty;

        // Panel asset source handling

        private ObservableCollection<MaskEffectStruct> _panelShapeNameList = new ObservableCollection<MaskEffectStruct>();
        public RefreshShapeHandler RefreshPanelSourceShapeEvent;
        private StateModelCommand _PanelSourceCommand;
        private StateModelCommand _DeletePanelSouceImplCommand;

        private string _curProjectBin = string.Empty;
        private bool _isMaskSetAsset;
        private bool _isMaskAssetVideo;
        private PanelSourceLibraryState _panelSourceLibraryState;

        private bool _isSetContent;
        private IGenericPreviewModel _sourcePreviewModel;
        ObservableCollection<MaskEffectStruct> _projectBins = new ObservableCollection<MaskEffectStruct>();
        private IOperatorProperty _panelContentOperatorBagProperty;
        private OperatorPropertyBag _panelContentOperatorProperty;
        private bool _panelContentKeyframesEnabled;
        private bool _bSuppressNotify;
        /// <summary>
        /// Combo box index starts at -1, before any entry is chosen.
        /// </summary>
        private int _linkAssetModeComboBoxIndex = -1;
        private List<string> _linkAssetModeList;
        private ExtendedParameterValueProperty _maskActiveExtendProperty;
        private ValuePropertyBool _maskActiveProperty;
        /// <summary>
        /// Effect duration starts at one time unit and effect position at zero.
        /// </summary>
        private MTime _effectDuration = new MTime(1d);
        private MTime _effectPosition = new MTime(0d);

        public EffectModel EffectEditor;
        public RefreshShapeHandler RefreshShapeEvent;
        public UndoRedoRefreshShapeHandler UndoRedoRefreshShapeEvent;
        /// <summary>
        /// Public flag, true from the start.
        /// </summary>
        public bool CanDrawEnd = true;
        private IGenericPreviewModel _maskObjectSourcePreviewModel;
        private StateModelCommand _setObjectPreviewEnableCommand;
        /// <summary>
        /// Seven rows of three numbers. Rows 2 to 6 pair a Mask3D parameter ID (size X/Y, position
        /// X/Y, rotate) with its default value: size 100, position 0, rotation 0. The first two
        /// rows and the whole third column are zeros.
        /// </summary>
        public double[,] MaskObjectParameter = new double[7, 3]
            {
                { 0d, 0d, 0d },
                { 0d, 0d, 0d },
                { OperatorIDs.Mask3DParameterID_ShapeSizeX, 100d, 0d },
                { OperatorIDs.Mask3DParameterID_ShapeSizeY, 100d, 0d },
                { OperatorIDs.Mask3DParameterID_ShapePositionX, 0d, 0d },
                { OperatorIDs.Mask3DParameterID_ShapePositionY, 0d, 0d },
                { OperatorIDs.Mask3DParameterID_ShapeRotate, 0d, 0d }
            };
        private IOperatorProperty _shapeObjectOperatorBagProperty;
        private OperatorPropertyBag _shapeObjectOperatorProperty;
        public IGenericPreviewModel MaskAssetPreviewModel;
        private MaskShapeProperty _previousMaskShapeProperty;
        private MaskShapeProperty _previousMaskGroupProperty;
        private MaskShapeProperty _previousMaskAssetProperty;
        private MaskShapeProperty _previousMaskObjectProperty;


        #endregion

        /// <summary>
        /// Bindable flag; OnPropertyChanged fires only on a real change, so setting the same value
        /// again is silent.
        /// </summary>
        public bool CanGroup
        {
            get
            {
                return _canGroup;
            }
            set
            {
                if (_canGroup != value)
                {
                    _canGroup = value;
                    this.OnPropertyChanged("CanGroup");
                }
            }
        }

        /// <summary>
        /// Bindable auto-advance flag; it notifies only when the value changes.
        /// </summary>
        public bool CurrentAutoAdvance
        {
            get
            {
                return _currentAutoAdvance;
            }
            set
            {
                if (_currentAutoAdvance != value)
                {
                    _currentAutoAdvance = value;
                    OnPropertyChanged("CurrentAutoAdvance");
                }
            }
        }

        /// <summary>
        /// Bindable flag for keyframe changes; it notifies only when the value changes.
        /// </summary>
        public bool EnableKeyframeChange
        {
            get
            {
                return _enableKeyframeChange;
            }
            set
            {
                if (_enableKeyframeChange != value)
                {
                    _enableKeyframeChange = value;
                    OnPropertyChanged("EnableKeyframeChange");
                }
            }
        }

        public bool CanUngroup
        {
            get
            {
                return _canUngroup;
            }
            set
            {
                if (_canUngroup != value)
                {
                    _canUngroup = value;
                    this.OnPropertyChanged("CanUngroup");
                }
            }
        }

        /// <summary>
        /// Read-only view of the clip source that the editor works on; the editor code tests this
        /// field for null to decide whether a clip is selected.
        /// </summary>
        public ISource Source => _source;

        #region FaceTrackingEffct

        /// <summary>
        /// Face-tool defaults mirror the brush ones: radius 10 with bar width 8 (10/100*80),
        /// tolerance 20 with bar width 12 (20/128*80 = 12.5, truncated). The face tool starts on
        /// Brush.
        /// </summary>
        private bool _isFaceToolVis;
        private double _faceRadius = 10d;
        private int _faceRadiusRectWid = 8;
        private double _faceTolerance = 20d;
        private int _faceToleranceRectWid = 12;
        private bool _isFaceEffectVis = true;
        private bool _isFaceSmartEdge;
        private MaskShapeToolType _faceToolType = MaskShapeToolType.Brush;

        /// <summary>
        /// Native face-tracking entry points. Init takes frame width, height and pitch and returns
        /// an IntPtr handle; Tracking and DestroyTrackingManager take such a handle.
        /// </summary>
        [DllImport("FaceTrack.dll", CharSet = CharSet.Unicode)]
        public static extern void GraphCalculate_FaceTrack_DestroyTrackingManager(IntPtr ptr);

        [DllImport("FaceTrack.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr GraphCalculate_FaceTrack_InitTrackingManager(int nWidth, int nHeight, int nPitch);

        /// <summary>
        /// Tracking passes a frame byte buffer and a time; length is passed by ref and pResult is a
        /// caller-supplied buffer.
        /// </summary>
        [DllImport("FaceTrack.dll", CharSet = CharSet.Unicode)]
        public static extern bool GraphCalculate_FaceTrack_Tracking(IntPtr ptr, Byte[] pBuffer, double curTime, ref int length, Byte[] pResult);

        #endregion FaceTrackingEffct

        #region Constructor
        /// <summary>
        /// The nested models are registered with AddNestedModel before their events are hooked.
        /// SyncKeyframes is turned off on all three effect editors.
        /// </summary>
        public MaskEditorModel()
        {
            EffectEditor = new MaskEffectModel(this);
            AddNestedModel(EffectEditor);
            EffectEditor.PropertyChanged += OnEffectEditorPropertyChanged;
            EffectEditor.SyncKeyframes = false;

            // The filter editor is built through the interface factory and cast with "as", so a
            // different implementing type would yield null and fail at AddNestedModel's next use.
            // Parameter times are set relative.
            _toMaskFilterEditor = ClassTypeImplementingInterface.CreateInstance<IEffectModel>() as EffectModel;
            AddNestedModel(_toMaskFilterEditor);
            _toMaskFilterEditor.PropertyChanged += OnEffectEditorPropertyChanged;
            _toMaskFilterEditor.SyncKeyframes = false;
            _toMaskFilterEditor.SetParameterPointTimeType(ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE);
            // Both filter editors call back into this model to clear the keyframe-control
            // selection and to flag a changed keyframe for reselection.
            _toMaskFilterEditor.UnselectAll = UnSelectAllKeyframeControl;
            _toMaskFilterEditor.SetNeedSelectChanged = SetNeedSelectChangedKeyframe;
            _toMaskFilterEditor.MaskColorSelectStraw += EffectEditor_MaskColorSelectStraw;

            _bgMaskFilterEditor = ClassTypeImplementingInterface.CreateInstance<IEffectModel>() as EffectModel;
            AddNestedModel(_bgMaskFilterEditor);
            _bgMaskFilterEditor.PropertyChanged += OnEffectEditorPropertyChanged;
            _bgMaskFilterEditor.SyncKeyframes = false;
            _bgMaskFilterEditor.SetParameterPointTimeType(ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE);
            _bgMaskFilterEditor.UnselectAll = UnSelectAllKeyframeControl;
            _bgMaskFilterEditor.SetNeedSelectChanged = SetNeedSelectChangedKeyframe;
            _bgMaskFilterEditor.MaskColorSelectStraw += EffectEditor_MaskColorSelectStraw;

            // The source preview allows double-click but not mark in/out, and reports its property
            // changes back here. The mask-object preview gets the same settings but no handler.
            _sourcePreviewModel = new GenericPreviewModel();
            AddNestedModel(_sourcePreviewModel);
            _sourcePreviewModel.EnableDoubleClick = true;
            _sourcePreviewModel.EnableMarkInOut = false;
            _sourcePreviewModel.PropertyChanged += OnSourcePreviewPropertyChanged;

            _maskObjectSourcePreviewModel = new GenericPreviewModel();
            AddNestedModel(_maskObjectSourcePreviewModel);
            _maskObjectSourcePreviewModel.EnableDoubleClick = true;
            _maskObjectSourcePreviewModel.EnableMarkInOut = false;





            // Populate effect categories

            M_EffectLib = ClassTypeImplementingInterface.CreateInstance<IMediaLibraryModel>();
            // The factory may return null. In that case the library setup and its event hooks are
            // skipped, and M_EffectLib stays null for the rest of the model's life.
            if (M_EffectLib != null)
            {
                M_EffectLib.UseStoredSettings = false;
                M_EffectLib.GroupKey = BrowserSortKey.Index;
                M_EffectLib.ItemDisplay = ItemDisplayStyle.Thumbnail;
                M_EffectLib.ItemDisplaySize = 64;
                M_EffectLib.IsItemPlayEnabled = false;
                // Only transitions and filters appear in the library.
                M_EffectLib.CurrentViewFilter.MediaTypeMask = new AssetTypeSet(new[]
                                                                {
                                                                    AssetDbHelper.GetTypeId("Transition"),
                                                                    AssetDbHelper.GetTypeId("Filter"),
                                                                });
                // Only records whose status is fully online are listed.
                M_EffectLib.CurrentViewFilter.RequiredStatusFlags = DbRecordStatusFlags.FullyOnline;

                AddNestedModel(M_EffectLib);

                M_EffectLib.BrowserItemTapped += EffectsLibrary_BrowserItemTapped;
                M_EffectLib.PropertyChanged += EffectsLibrary_PropertyChanged;
                M_EffectLib.BrowserItemExecute += EffectsLibrary_BrowserItemExecute;
                M_EffectLib_SelectionModel = M_EffectLib.SelectionModel;

                // The selection model is hooked only when the library exposes one.
                if (M_EffectLib_SelectionModel != null)
                {
                    M_EffectLib_SelectionModel.PropertyChanged += EffectLibrary_SelectionModel_PropertyChanged;
                }
            }


            // Every command is built with only an execute handler; the second argument is null.
            _SelectCategoryCommand = new StateModelCommand(SelectCategoryCommandExecute, null);
            _PanelSourceCommand = new StateModelCommand(PanelSourceCommandExecute, null);
            _DeleteEffectCommand = new StateModelCommand(DeleteEffectCommandExecute, null);
            _DeletePanelSouceImplCommand = new StateModelCommand(DeletePanelSouceImplCommandExecute, null);
            _setObjectPreviewEnableCommand = new StateModelCommand(SetObjectPreviewEnableCommandExecute, null);
            Memento = null;
            // Categories are rebuilt last, after the effect library has been created and
            // configured.
            RebuildFxCategories();
        }
        #endregion Constructor

        public MaskDrawingCanvas DrawingCanvas { get; set; }
        #region Public helpers
        /// <summary>
        /// Returns null unless the document exists and is valid, the source exists and is valid,
        /// and the source can be viewed as IEffectSource. Otherwise it returns that source's
        /// effect.
        /// </summary>
        private IEffect CurSourceEffect
        {
            get
            {
                IEffect curSourceEffect = null;
                IEffectSource effcSource = null;
                if ((null == _doc) || !(_doc.IsValid)) { return curSourceEffect; }
                if ((null == _source) || !(_source.Valid)) { return curSourceEffect; }
                if ((_source != null) && ((effcSource = _source.As<IEffectSource>()) != null))
                {
                    curSourceEffect = effcSource.GetSourceEffect();
                }
                return curSourceEffect;
            }
        }
        #region Members
        public ToolMemento Memento { get; set; }
        #endregion Members
        public ID CurEditID
        {
            get
            {
                return _curEditID;
            }
        }
        /// <summary>
        /// The priority is simply the track index of the edited clip.
        /// </summary>
        public uint Priority
        {
            get
            {
                return TrackIndex;
            }
        }

        /// <summary>
        /// The setter assigns only on change and raises no PropertyChanged, so bindings are not
        /// told about a new timeline.
        /// </summary>
        public TimelineModel TimelineModel
        {
            get
            {
                return _timelineModel;
            }
            set
            {
                if (_timelineModel != value)
                {
                    _timelineModel = value;
                }
            }
        }

        /// <summary>
        /// Loaded lazily on first read and cached. If the helper returns null, the next read tries
        /// again.
        /// </summary>
        public DbFileRecord MaskRecord
        {
            get
            {
                if (_maskRecord == null)
                {
                    _maskRecord = SequenceHelper.GetMaskRecordInfo();
                }
                return _maskRecord;
            }
        }
        public uint TrackIndex => _trackIndex;

        public uint ClipIndex => _clipIndex;

        public override bool IsActive
        {
            get { return base.IsActive; }
            // Work runs only on a real change, and only when activating. Deactivating just stores
            // the flag in the base class.
            set
            {
                if (IsActive != value)
                {
                    base.IsActive = value;
                    if (IsActive)
                    {
                        if (Document != null)
                        {
                            // The document is refreshed first, so the clip lookup after it sees
                            // current data.
                            Document.Refresh();
                        }
                        var result = false;
                        // The out value, whether the shape changed, is ignored here.
                        RefreshCurSelectClip(out result);
                        if (_source != null)
                        {
                            // TimelineModel is used without a null check, so it must be assigned
                            // before the model is activated.
                            Position = TimelineModel.ScrubberTime;
                            RefreshEditor();
                        }
                        else
                        {
                            // With no clip selected, the time values are refreshed before Position
                            // is taken from the scrubber. With a clip, Position is set first and
                            // then the editor is refreshed.
                            RefreshTime();
                            Position = TimelineModel.ScrubberTime;
                        }

                    }

                }
            }
        }
        #endregion

        /// <summary>
        /// Computed, not stored. The CurMaskTab and IsEditImportObject setters raise its change
        /// notice by hand, since it depends on them.
        /// </summary>
        public bool IsMaskToolsVis => HasArea && CurMaskTab == CurMaskTabType.Shape && !IsEnable3DPreview&& !IsEditImportObject;

        /// <summary>
        /// Keyframe area starts expanded; it notifies only on change.
        /// </summary>
        public bool IsKeyframeExpand
        {
            get { return _isKeyframeExpand; }
            set
            {
                if (_isKeyframeExpand != value)
                {
                    _isKeyframeExpand = value;
                    this.OnPropertyChanged("IsKeyframeExpand");
                }
            }
        }

        /// <summary>
        /// Expanding starts enabled; it notifies only on change.
        /// </summary>
        public bool IsExpandEnable
        {
            get { return _isExpandEnable; }
            set
            {
                if (_isExpandEnable != value)
                {
                    _isExpandEnable = value;
                    this.OnPropertyChanged("IsExpandEnable");
                }
            }
        }
        #region Panel properties

        /// <summary>
        /// Tab status
        /// </summary>
        public CurMaskTabType CurMaskTab
        {
            get { return _curMaskTab; }
            // A tab change resets the panel-source library to None and reapplies its filter. It
            // then resyncs the selected clip, the mask enable state and the editor, in that order.
            set
            {
                if (_curMaskTab != value)
                {
                    _curMaskTab = value;
                    var isShapeChanged = false;
                    CurPanelSourceType = PanelSourceLibraryState.None;
                    SetPanelSourceLibraryFilter(CurPanelSourceType);
                    RefreshCurSelectClip(out isShapeChanged);
                    RefreshMaskEnable();
                    RefreshEditor();
                    // Leaving the Shape tab hides radius, tolerance, aspect and eraser options,
                    // sets the aspect back to free and clears import-object editing. Entering it
                    // with a non-3D mask turns the 3D preview off.
                    if (_curMaskTab != CurMaskTabType.Shape)
                    {
                        IsRadiusVis = false;
                        IsToleranceVis = false;
                        IsAspectVis = false;
                        Aspect = ShapeAspect.Aspect_Free;
                        IsEraserVis = false;
                        IsEditImportObject = false;
                    }
                    else
                    {
                        if (_curMaskType != MaskType.Type3D)
                        {
                            IsEnable3DPreview = false;
                        }
                    }
                    // Editor position is refreshed after the visibility flags are set. The
                    // dependent properties are announced last.
                    RefreshEditorPosition();

                    OnPropertyChanged("CurMaskTab");
                    OnPropertyChanged("IsShowPage");
                    OnPropertyChanged("IsMaskToolsVis");
                    OnPropertyChanged("IsNoParameterVis");
                }
            }
        }

        public bool IsEditImportObject
        {
            get { return _isEditImportObject; }
            // Changes are ignored while the 3D preview is on, so the IsEditImportObject = false
            // reset in CurMaskTab does not apply then. On a real change, subscribers of
            // RefreshShapeEvent are told to redraw.
            set
            {
                if (value != _isEditImportObject && !_isEnable3DPreview)
                {
                    _isEditImportObject = value;
                    OnPropertyChanged("IsEditImportObject");
                    OnPropertyChanged("IsMaskToolsVis");
                    if (RefreshShapeEvent != null) RefreshShapeEvent.Invoke();
                }
            }
        }
        #endregion
        #region

        /// <summary>
        /// Does nothing without a PanelGroupBag. A 3D mask hides the group position and selects
        /// sub-property 0 of the "ctrl_1" bag if present. Any other type except None shows it. None
        /// leaves visibility as it was.
        /// </summary>
        public void RefreshPanelGroupPositionVisible()
        {
            if (PanelGroupBag != null)
            {
                if (CurMaskType == MaskType.Type3D)
                {
                    PanelGroupPositonIsVisible = false;
                    var ctrlPosition = MaskEffectEditor.TheBag.GetProperty("ctrl_1") as ValuePropertyBag;
                    if (ctrlPosition != null)
                    {
                        ctrlPosition.SubPropSelectIndex = 0;
                    }
                }
                else if (CurMaskType != MaskType.None)
                {
                    PanelGroupPositonIsVisible = true;
                }
            }
        }
        #endregion
        /// <summary>
        /// Turns a bar width on the 0–80 scale into a parameter value, truncating toward zero.
        /// Example: width 40 gives Smoothing 20, BrushRadius 50, BrushTolerance 64 or DropTolerance
        /// 100. Unknown parameters return -1.
        /// </summary>
        public int RectWidToValueConvert(int width, MaskParamter maskParam)
        {
            switch (maskParam)
            {
                case MaskParamter.Smoothing:
                    // Smoothing spans 0 to 40 across the 80-pixel bar, so each pixel is half a
                    // unit.
                    return (int)((width / 80.0) * 40);

                case MaskParamter.BrushRadius:
                    return (int)((width / 80.0) * 100); //The max of 'BrushRadius' is 100

                case MaskParamter.BrushTolerance:
                    return (int)((width / 80.0) * 128);//The max of 'BrushTolerance' is 128

                case MaskParamter.DropTolerance:
                    return (int)((width / 80.0) * 200);//The max of 'DropTolerance' is 200

                default:
                    return -1;
            }
        }

        /// <summary>
        /// convert values to be displayed in rectangle width like 0 to 80, making it usable with different range of values
        /// </summary>
        /// <param name="value">value of brush's attribute like Smoothing, Radius, Tolerance</param>
        /// <param name="maskParam">enumeration Data type corresponding to user interface</param>
        public int ValueToRectWidConvert(double value, MaskParamter maskParam)
        {
            // Example: BrushTolerance 20 gives 20/128*80 = 12.5, truncated to 12. Converting 12
            // back yields 19, so a round trip can lose precision. Unknown parameters return 0
            // here, while the reverse converter returns -1.
            switch (maskParam)
            {
                case MaskParamter.Smoothing:
                    return (int)((value / 40) * 80);

                case MaskParamter.BrushRadius:
                    return (int)((value / 100) * 80); //The max of 'BrushRadius' is 100

                case MaskParamter.BrushTolerance:
                    return (int)((value / 128) * 80); //The max of 'BrushTolerance' is 128

                case MaskParamter.DropTolerance:
                    return (int)((value / 200) * 80); //The max of 'DropTolerance' is 200

                default:
                    return 0;
            }
        }

    }
}
