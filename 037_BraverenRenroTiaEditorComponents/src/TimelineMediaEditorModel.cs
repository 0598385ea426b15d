using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents.EnhanceEffects;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Model for the NG Timeline Media Editor control.
    /// </summary>
    public partial class TimelineMediaEditorModel : EditorModel, IMediaEditorKeyframeContentModel, IMediaEditorKeyframeMunipulatorContorl, IMediaEditorKeyframeGroupContentModel
    {
        /// <summary>
        /// Grouping starts enabled and ungrouping starts disabled, until a selection says
        /// otherwise.
        /// </summary>
        private bool _canGroup = true;

        public bool CanGroup
        {
            get { return _canGroup; }
            set
            {
                // The event is raised only on an actual change, which keeps bindings from
                // refreshing in a loop when the same value is set again.
                if (_canGroup != value)
                {
                    _canGroup = value;
                    OnPropertyChanged("CanGroup");
                }
            }
        }

        private bool isFromAlignment;
        private ICommandRegistry _cmdRegistry;

        private bool _canUngroup;

        public bool CanUngroup
        {
            get { return _canUngroup; }
            set
            {
                // As with CanGroup, notification is raised only when the value really changes.
                if (_canUngroup != value)
                {
                    _canUngroup = value;
                    OnPropertyChanged("CanUngroup");
                }
            }
        }


        public RoutedEventHandler GetSelectKeyframeControls;
        public Rect SelectKeyframeRect;


        public bool FirstSwitchTime = true;
        private IList<TimelineKeyframeControl> _SelectKeyframeControl = new List<TimelineKeyframeControl>();



        /// <summary>
        /// Each clip's last category and effect type is stored under its ID, so switching back to a
        /// clip can restore its tab. A clip edited twice overwrites its entry rather than adding
        /// another.
        /// </summary>
        private Dictionary<ID, Tuple<SourceCategories, CurEditEffectType>> _clipEditStateDictonary = new Dictionary<ID, Tuple<SourceCategories, CurEditEffectType>>();



        /// <summary>
        /// enhanceID and lensCorrectionID appear in both the picture and video lists, so a lookup
        /// by operator may match both categories.
        /// </summary>
        private List<OperatorId> _pictureCorrectionsOperatorIdList = new List<OperatorId>() { redEyeID, image2DID, enhanceID, lensCorrectionID };
        private List<OperatorId> _audioCorrectionsOperatorIdList = new List<OperatorId>() { channelMixerID, equalizerID, compressorID, expanderID, deEsserID, denoiseID, pitchScalingID };
        private List<OperatorId> _videoCorrectionsOperatorIdList = new List<OperatorId>() { stabilizeID, enhanceID, lensCorrectionID };


        private CurEditEffectType _curEditEffect;
        private IPixieHelper _isFeatureEnabled;

        private bool _panoramaVisible;
        private bool _panAndZoomVisible;
        private bool _isCorrectionsVis;
        private bool _isPropertyVis;
        private bool _isChannelMixerVis;
        private bool _IsEffectVis;
        private bool _IsTransitionVis;
        private bool _isColorVis;
        private bool _videoVisible;
        private bool _audioVisible;
        private bool _isEditClip;
        private bool _isEditTransIn;
        private bool _isSelectedEditorTab;
        private bool _isEditorTabFloat;
        private double _clipPhysDuration;
        private string _CurretEffectName;
        private string _CurretEffectDescription;

        /// <summary>
        /// Indicates the editing clips/track type.
        /// </summary>
        private SequenceEditMode _SequenceEditMode = SequenceEditMode.Timeline;

        /// <summary>
        /// The text lable of current clip type.
        /// </summary>
        private string _CurrentCategory = string.Empty;

        protected EffectsOperationsHandler _effects = new EffectsOperationsHandler();

        private PathEditorModel _pathEditorModel;

        #region Controls Expanded Property Members

        /// <summary>
        /// This member is true if this editor model contains keyframe data.
        /// </summary>
        private bool _isKeyframeExpand = true;
        private bool _isExpandEnable = true;

        /// <summary>
        /// This member is to indicate whether curves is currently displayed.
        /// </summary>
        private bool _ShowingQuickEffects;

        /// <summary>
        /// This member is an IEffectProperty container that is used to store the property effects.
        /// </summary>
        private TimelineFxCollection _fxProperty = new TimelineFxCollection();

        private TimelineFxCollection _fxCorrections = new TimelineFxCollection();
        private TimelineFxCollection _fxColor = new TimelineFxCollection();
        private TimelineFxCollection _fxPanorama = new TimelineFxCollection();
        private TimelineFxCollection _fxChannelMixer = new TimelineFxCollection();
        private TimelineFxCollection _fxEffect = new TimelineFxCollection();

        /// <summary>
        /// -1 means no effect is selected. Any code that indexes a collection with this value must
        /// check it first.
        /// </summary>
        private int _selectedEffectIdx = -1;

        private SourceCategories _effectCategories = SourceCategories.Effect;

        /// <summary>
        /// -1 means no property override is selected.
        /// </summary>
        private int _SelectedPropertyOverridesIdx = -1;

        #endregion

        #region Transition Member Variables

        /// <summary>
        /// the length of the first clip in transition
        /// </summary>
        private double _TransitionPreClipDuration = 12.5;

        /// <summary>
        /// this member is used to select item from the comboBox of alignments
        /// </summary>
        private int _CurrentTransitionAlignmentIndex = -1;

        #endregion

        #region Effect Member Variables

        public ArrayList FxTransitionsList;
        public ArrayList FxTransitionsAddon;
        public ArrayList FxCategoriesList;
        public ArrayList FxCategoriesAddon;
        public ArrayList FxCategoriesMyEffectCompositions;

        private FxCategoriesCollection _Categories;

        #endregion

        #region Other Member Variables

        /// <summary>
        /// Most recently used position, as determined by Player Timecode Field input
        /// </summary>
        private double _lastChangedPosition = -1;

        /// <summary>
        /// There are two meter levels, one per stereo channel.
        /// </summary>
        private AudioMeterLevels _AudioLevels = new AudioMeterLevels(new double[2]);
        /// <summary>
        /// The spectrum display uses 32 bands.
        /// </summary>
        private AudioMeterLevels _Spectrum = new AudioMeterLevels(new double[32]);

        private readonly MarkerList _markers = new MarkerList();

        #endregion

        #region Commands

        private ModelCommand _seekCmd;
        private ModelCommand _markSeekCmd;

        #endregion

        #region Member Variables


        private Dispatcher _uiDispatcher;

        private int _selectedColorsIdx;

        private int _selectedCorrectionsIdx;

        private IDocument _doc;
        private ISequence _seq;
        private ITrack _track;
        private ISource _source;
        private ISpeed _speed;
        private ID _curEditID;

        private uint _trackIndex;
        private uint _clipIndex;

        private IDbObject _dbObj;

        /// <summary>
        /// the design library
        /// </summary>
        public IMediaLibraryModel M_EffectLib;
        /// <summary>
        /// the design library SelectionModel;
        /// </summary>
        private SelectionModel<uint> M_EffectLib_SelectionModel;

        private DispatcherTimer _hoverTimer;


        private IMediaLibraryModel _hoverLibrary;

        public EffectModel EffectEditor;
        public EffectModel PropertyEffectEditor;
        public EffectModel CorrectionEffectEditor;
        public EffectModel ColorEffectEditor;

        #endregion

        #region Instancing Member Variables

        private TimelineModel _timelineModel;

        #endregion


        /// <summary>
        /// This member is an IEffectProperty container that is used to store the transition data in transition mode.
        /// </summary>
        protected TransitionModel M_TransitionEditor;

        private bool _isShowVideoScope;

        private int _currentVideoScope;


        #region Transition Member Variables

        /// <summary>
        /// flag to indicate that it is editing the transition or not
        /// </summary>
        private bool _isEditSeamlessTransition;

        #endregion

        #region Effect Member Variables

        /// <summary>
        /// When the property in fish eye bag is selected,this variable is true,otherwise,it is false;
        /// </summary>
        private bool _isEditFishEye;

        /// <summary>
        /// For timeline mode speed setup which can enable remapping or not
        /// Now for burn track and burn track asset mode, value is always false
        /// </summary>
        private bool _timeRemappingEnable;

        #endregion

        #region Member Variables

        private double _recIn;
        private double _recOut;
        private double _markIn;
        private double _markOut;
        private double _position;
        private double _fadeIn;
        private double _fadeOut;

        private bool _isScrubbing;

        private bool _isUpdate;

        private double _visibleStartTime;

        private double _VisibleTimespan;

        private bool _pauseRefreshTime = false;

        private double _transitionWaveStartTime;


        #region Transition Member Variables

        private double _TransitionPreClipRecIn;
        private double _TransitionPreClipRecOut;
        private double _TransitionPreClipTransitionStartTime;
        private double _TransitionPreClipStillStartOrEndMoment;

        private double _TransitionThumbDuration;
        private double _TransitionIn;
        private double _TransitionOut;

        private double _TransitionNextClipDuration;
        private double _TransitionNextClipRecIn;
        private double _TransitionNextClipRecOut;
        private double _TransitionNextClipTransitionEndTime;
        private double _TransitionNextClipStillStartOrEndMoment;

        private double _TransitionCTDuration;
        private double _TransitionCTIn;

        #endregion

        #region Transport Member Variables

        private ITransportModel M_Transport;

        #endregion

        private IWaveData _WavData;

        #endregion


        /// <summary>
        /// Mode control is base DualMode of DuzzySetup
        /// True : DualMode
        /// False: SingleMode
        /// </summary>
        private bool _isDualMode;

        /// <summary>
        /// ValueProperty edited by the user.
        /// </summary>

        private Braveren.AppFramework.ValuePropertyBase _lastChangedValueProperty;

        /// <summary>
        /// true if we need to select a changed keyframe 
        /// </summary>
        private bool _needSelectChangedKeyframe;

        #region Commands

        private StateModelCommand _SelectCategoryCommand;

        private ModelCommand _toggleMarkerCommand;
        private ModelCommand _toggleMarkerPanelCommand;
        private ModelCommand _prevMarkerCommand;
        private ModelCommand _nextMarkerCommand;

        /// <summary>
        /// Command to export the current effect as an effect composition.
        /// </summary>
        private ModelCommand _SaveEffectCompositionCommand;

        #endregion

        #region Effect Member Variables

        protected bool _SimulatingAddEffect = false;

        /// <summary>
        /// Indicates that the AddEffect method was called indirectly, typically from the effect-library browser.
        /// </summary>
        protected bool _UserInvokedAddEffect = false;

        private bool _isUpdated;
        private bool _isUndoRedo;
        private double _leftLackofTime;

        public DelegateEvent delegateEvent;

        #endregion

        private bool _ChannelMixerInitialized = false;

        /// <summary>
        /// Tthis member is used to set the gain volume of audio stream
        /// </summary>
        protected EffectModel M_ChannelMixer;

        private ModelCommand _NormalizeCommand;

        #region ColorGradingProperty

        /// <summary>
        /// AddResetCommand Version when first color time
        /// </summary>
        private uint _colorBeginDocumentVersion;

        /// <summary>
        /// AddResetCommand Version when add another color and delete operation
        /// </summary>
        private uint _addAnotherColorAndDeleteBeginDocumentVersion;

        private ModelCommand _colorCommand;

        private bool _isShowColorGradingPreview;

        private VectorColorToolType _toolSelector;
        private bool _isVectorColorCanvas;

        public RefreshVectorColorHandler RefreshVectorColorEvent;

        public InitVectorColorHandler InitVectorColorEvent;

        public ExitDrawingModeHandler ExitDrawingModeEvent;

        /// <summary>
        /// this member is used to indicate the mode of splitter.
        /// </summary>
        private bool _isDrawing;

        /// <summary>
        /// this member is used to indicate the vector is change or not.
        /// </summary>
        private bool _hasArea;
        

        /// <summary>
        /// The mask starts empty rather than null, so its Length can be read before any brush is
        /// drawn.
        /// </summary>
        public byte[] TempVectorColorBrushMask = new byte[0];

        private int _curImageWidth;
        private int _curImageHeight;


        #endregion

        #region DynamicProperty

        /// <summary>
        /// the color editor mode
        /// </summary>
        private ColorType _curEditColor;

        /// <summary>
        /// This keeps the last color mode per clip ID, on the same per-clip pattern as the
        /// correction dictionary below.
        /// </summary>
        private Dictionary<ID, ColorType> _clipEditColorDictionary = new Dictionary<ID, ColorType>();
        /// <summary>
        /// The buffer starts with one byte and stays a placeholder until image data is loaded.
        /// </summary>
        private byte[] pImageData = new byte[1];
        private BitmapSource oldBmpResult;
        #endregion

        #region Corrections Property

        /// <summary>
        /// uint.MaxValue marks that no sample has been displayed yet, so the first real display
        /// time always differs from it.
        /// </summary>
        private uint mLastSampleDisplayTime = uint.MaxValue;

        private TimeSpan mLastWPFRender;
        private bool ForceUpdateOneFrame;

        private bool _notChangeColor;

        /// <summary>
        /// the correction editor mode
        /// </summary>
        private CorrectionsType LastEditCorrections;

        private CorrectionsType _curEditCorrections;

        private Dictionary<ID, CorrectionsType> _clipEditCorrectionsDictionary = new Dictionary<ID, CorrectionsType>();

        private string _correctionsText = StringTranslator.GetString("TimelineMediaEditorControl.CorrectionString");

        /// <summary>
        /// NaN marks an unset custom point. Test it with double.IsNaN, because NaN never compares
        /// equal, even to itself.
        /// </summary>
        private double _customXValue = double.NaN;
        private double _customYValue = double.NaN;

        private ModelCommand _correctionCommand;

        private bool _isRedEyeCanvasToolTipEnable = true;
        #endregion


        #region Snipping Property
        private int _snippingAspectRatioComboBoxIndex;
        public GetSnippingRectHandler GetSnippingRectEvent;

        public InitSnippingRectHandler InitSnippingRectEvent;

        public ImportSnippingImageHandler ImportSnippingImageHandlerEvent;
        #endregion

        #region Straighten Property

        private double _straightenAngle;

        private bool _isStraightenAngleChanging;

        private StraightenFrameGridMode _gridMode;

        private bool _isCanRotate = true;

        #endregion

        #region Stabilize Property
        private Rect[] _rects;

        private int _CurrentIndex;

        /// <summary>
        /// At most 10 stabilize rectangles are kept in _rects.
        /// </summary>
        private int MaxRect = 10;
        #endregion


        #region Member Variables

        /// <summary>
        /// New Bag for Master FXBin generic UI.
        /// </summary>
        private ValuePropertyBag _ValuePropertyBagParameter;

        private ICustomFormatterSupport iCFS;

        /// <summary>
        /// Data bound to the Motion select
        /// </summary>
        private string[] _motionSource = new string[] { StringTranslator.GetString("TimelineMediaEditorModel_PanAndZoom_Motion_EaseIn"),
                                                        StringTranslator.GetString("TimelineMediaEditorModel_PanAndZoom_Motion_EaseOut"),
                                                        StringTranslator.GetString("TimelineMediaEditorModel_PanAndZoom_Motion_Smooth"),
                                                        StringTranslator.GetString("TimelineMediaEditorModel_PanAndZoom_Motion_Linear")};

        private int _motionSelectIndex;
        private bool IgnorePAZPresetUpdate = false;

        private IOperatorPreset _currentStaticPreset;
        private IOperatorPreset _currentAnimationPreset;

        /// <summary>
        /// Member is used to set the visibility of Preset ComboBox
        /// </summary>
        private Visibility _presetVis;

        /// <summary>
        /// Member is used to set the visibility of Preset stack panel
        /// </summary>
        private Visibility _presetSizeVis = Visibility.Collapsed;

        /// <summary>
        /// Member to hold the list of preset sizes to bind to the ArtifactDetailsSetup
        /// control data
        /// </summary>
        private ObservableCollection<string> _presetSizeList = new ObservableCollection<string>();

        private string _currentPresetSize;

        /// <summary>
        /// Edit mode controls PanAndZoom ops so we suppress changes to Source and Dest Rect
        /// if we get them from the clip though user changes control handles etc. when 
        /// operator is in StaticPreset or NextUI
        /// </summary>
        private PanAndZoomEditMode _editMode;

        /// <summary>
        /// This member is to control countdown functionality
        /// </summary>
        private bool _isPAZCountDownOn = true;

        #endregion


        #region Instancing Member Variables

        /// <summary>
        /// Bag of OperatorsProperty for the Formatter Operators
        /// </summary>
        private OperatorPropertyBag _formatOpBag = new OperatorPropertyBag();

        /// <summary>
        /// flag to indicate whether or not we should update the formatter bag on the model
        /// </summary>
        private bool _isInitFormatOpBag;

        /// <summary>
        /// The Formatter Operator Properties
        /// </summary>
        private IOperatorProperty _staticFormat;
        private IOperatorProperty _animatedFormat;
        private IOperatorProperty _onTheFlyFormat;

        /// <summary>
        /// The Formatter's FormatterProperty property
        /// </summary>
        private IOperatorProperty _FormatterProperty;

        /// <summary>
        /// This is true while a pan and zoom handle is being dragged.
        /// </summary>
        private bool Dragging;

        /// <summary>
        /// FormatterProperty member
        /// </summary>
        private PZParameter _FormatterParameter;
        /// <summary>
        /// a CreateAction to create a FK at the current time
        /// </summary>
        public static CreateAction PAZCreateActionEvent;

        /// <summary>
        /// These are the four sync IDs, 0 through 3.
        /// </summary>
        private List<int> _syncIDs = new List<int> { 0, 1, 2, 3 };

        #endregion

        /// <summary>
        /// This member is to switch Initial Capture Dialog Display mode
        /// </summary>
        private bool _IsShowCapture;

        #region DynamicProperty
        /// <summary>
        /// This member is to Record the Selected Equirectangular Idx

        private int _selectedPanoramaIdx;
        /// This member is to Record the Selected Panoramic Type
        private PanoramaType _curPanorama;
        #endregion

        private bool _isPresetVisible;

        /// <summary>
        /// Responds to Panoramic Selection
        /// </summary> 
        private ModelCommand _panoramaCommand;

        private uint _equirectangularToSphericalPanoramaBeginDocumentVersion;

        #region

        /// <summary>
        /// This member is to Indicate whether to enable Panoramic BTN for all clips
        /// </summary>
        private bool _isInsertAs360ButtonEnable = true;
        private bool _is360ToStandardButtonEnable = true;
        private bool _isSingleFisheyeToStandardButtonEnable = true;
        private bool _isDoubleFisheyeToStandardButtonEnable = true;
        private bool _isSingleFisheyeToEquirectangularButtonEnable = true;
        private bool _isDoubleFisheyeToEquirectangularButtonEnable = true;
        private bool _isEquirectangularToSphericalPanoramaButtonEnable = true;
        private bool _isPanoramaCountDownOn = true;


        #endregion

        private bool _speedKeyframesEnabled;

        #region DynamicProperty
        /// <summary>
        /// This member is to indicate whether and Reverse OP in speedop.
        /// </summary>
        private bool _isReverse;
        /// <summary>
        /// This member is to indicate whether and smooth OP in speedop.
        /// </summary>
        private bool _isSmooth;
        /// <summary>
        /// This member is to indicate whether and hold pitch OP in speedop.
        /// </summary>
        private bool _isHoldPitch;
        /// <summary>
        /// This member is to indicate whether and stretch OP in Speedop.
        /// </summary>
        private bool _isStretch;

        private bool _isStayIn = true;

        /// <summary>
        /// This member is to hold the currently selected keyframe control on the speed panel
        /// </summary>
        private ViewKeyFrame _selectedSpeedKeyframe;

        /// <summary>
        /// add SpeedKeyframe and add new speed ranges
        /// </summary>
        public ModelCommand _toggleSpeedKeyframeCommand;

        /// <summary>
        /// Go to next speed keyframe command
        /// </summary>
        public ModelCommand _nextSpeedKeyframeCommand;

        /// <summary>
        /// Go to pre speed keyframe command
        /// </summary>
        public ModelCommand _preSpeedKeyframeCommand;

        /// <summary>
        /// Guid.Empty means no panorama operator is tracked yet.
        /// </summary>
        private Guid _panoramaID = Guid.Empty;
        #endregion

        /// <summary>
        /// this member is used for the visibleStartTime binding for the WaveControl.
        /// </summary>
        private double _speedVisibleStartTime = 0;

        #region DynamicProperty
        /// <summary>
        /// this member is used for the current timeline time binding for the WaveControl.
        /// </summary>
        private double _speedRangeStart;
        /// <summary>
        /// this member is used for CurAccSpeedPosition
        /// </summary>
        private double _speedPosition;
        #endregion

        private bool _isAnchorDragging;

        private double _anchorPosition;

        /// <summary>
        /// The range is 0.1 to 5 with a default of 1 and a step of 0.01. It matches the Hermite
        /// minimum, centre and maximum key values, so a speed of 1 sits on the centre key.
        /// </summary>
        private ValuePropertyDouble _curSpeedProperty = new ValuePropertyDouble("CurSpeedProperty", string.Empty, 0.1, 5, 1, 0.01, true, true, false, null, null);

        private SpeedDataCollection _speedData;

        private TimeFreezeCollection _timeFreezeData;

        /// <summary>
        /// The command to reset all speed keyframes to default value.
        /// </summary>
        public ModelCommand _resetSpeedCommand;

        /// <summary>
        /// add command for speed control FirstFrame, CurrentFrame, LastFrame
        /// </summary>
        public ModelCommand _firstFrameCommand;
        public ModelCommand _curFrameCommand;
        public ModelCommand _lastFrameCommand;

        #region Speed Member Variables

        /// <summary>
        /// Whether need update speed map or not.
        /// </summary>
        private int _updateSpeedCount;

        private ViewKeyFrameList _speedKeyframeList = new ViewKeyFrameList();

        /// <summary>
        /// The value of speed frames
        /// </summary>
        private double _speedFrameLength = 1.0 / 25.0;

        /// <summary>
        /// The visible span of 20 is half of the initial range end of 40, so the speed view first
        /// shows half of the range.
        /// </summary>
        private double _speedVisibleTimespan = 20;
        private double _speedRangeEnd = 40;

        #region Hermite parameters

        /// <summary>
        /// These three values must stay equal to the minimum, default and maximum of
        /// _curSpeedProperty, or curve keys and the edited speed value will disagree.
        /// </summary>
        private double _minKeyValue = 0.10;
        private double _cenetrKeyValue = 1.00;
        private double _maxKeyValue = 5.00;

        #endregion

        #endregion

        #region SpeedControl keyframe drag member
        /// <summary>
        /// Internal member to the SpeedControl that we are currently dragging
        /// </summary>
        private ISpeedKeyframe _moveKeyframe;

        /// <summary>
        /// The index of the keyframe dragging
        /// </summary>
        private int _moveKeyframeIndex = -1;

        #endregion

        #region  GraphCalculate external interface
        /// <summary>
        /// The output is passed as a reference to its first byte, so the caller passes the first
        /// element of a buffer it has already sized. The native code writes from there onward, and
        /// only nOutSize bears a size. The same applies to the three imports below.
        /// </summary>
        [DllImport("GraphCalculate.dll")]
        public static extern int GraphCalculate_RGBWaveform_Transform(byte[] pInData,
                                                                     Int32 nRows,
                                                                     Int32 nCols,
                                                                     Int32 type,
                                                                     Int64 intensity,
                                                                     ref byte pOutData,
                                                                     int nOutSize,
                                                                     int[] pSize);
        [DllImport("GraphCalculate.dll")]
        public static extern int GraphCalculate_RGBParade_Transform(byte[] pInData,
                                                                    Int32 nRows,
                                                                    Int32 nCols,
                                                                    Int32 type,
                                                                    Int64 intensity,
                                                                    ref byte pOutData);
        [DllImport("GraphCalculate.dll")]
        public static extern int GraphCalculate_Histogram_Transform(byte[] pInData,
                                                                     Int32 nRows,
                                                                     Int32 nCols,
                                                                     Int32 type,
                                                                     Int64 intensity,
                                                                     ref byte pOutData);
        [DllImport("GraphCalculate.dll")]
        public static extern int GraphCalculate_VectorColor_Transform(byte[] pInData,
                                        Int32 nRows,
                                        Int32 nCols,
                                        Int32 type,
                                        Int64 intensity,
                                        ref byte pOutData);

        #endregion

        private Braveren.AppFramework.ValuePropertyDouble _audioLevelValueProperty = new Braveren.AppFramework.ValuePropertyDouble("AudioLevelValueProperty", string.Empty,
            0, 1, 0, true, true, false, null, null);

        #region Ctor
        /// <summary>
        /// Instantiates a new instance of TimelineMediaEditorModel. 
        /// </summary>
        public TimelineMediaEditorModel()
        {
            // Set up the clip effect editor model
            EffectEditor = ClassTypeImplementingInterface.CreateInstance<IEffectModel>() as EffectModel;
            // Each editor model is created through the interface factory and then passes through
            // the same InitEffectModel setup, so all four editors start configured alike.
            InitEffectModel(EffectEditor);

            // Set up the property effect editor model
            PropertyEffectEditor = ClassTypeImplementingInterface.CreateInstance<IEffectModel>() as EffectModel;
            InitEffectModel(PropertyEffectEditor);

            CorrectionEffectEditor = ClassTypeImplementingInterface.CreateInstance<IEffectModel>() as EffectModel;
            InitEffectModel(CorrectionEffectEditor);

            ColorEffectEditor = ClassTypeImplementingInterface.CreateInstance<IEffectModel>() as EffectModel;
            InitEffectModel(ColorEffectEditor);

            // create the timeline transition editor model. 
            M_TransitionEditor = ClassTypeImplementingInterface.CreateInstance<ITransitionModel>() as TransitionModel;
            // The transition editor is added as a nested model before its events are hooked, so it
            // takes part in the parent model's lifetime.
            AddNestedModel(M_TransitionEditor);
            M_TransitionEditor.ChangingProperties += M_TransitionEditor_ChangingProperties;
            // Preset application on transitions goes to the same handler used for effect presets.
            M_TransitionEditor.EffectPresetApplying += M_EffectEditor_EffectPresetApplying;


            // create the effect library model
            M_EffectLib = ClassTypeImplementingInterface.CreateInstance<IMediaLibraryModel>();
            // The factory may yield null, so all library setup, including the event hookups, is
            // skipped in that case.
            if (M_EffectLib != null)
            {
                // Stored browser settings are ignored, so the grouping, icon style and size set
                // below take effect every time.
                M_EffectLib.UseStoredSettings = false;
                M_EffectLib.GroupKey = BrowserSortKey.Category;
                M_EffectLib.ItemDisplay = ItemDisplayStyle.IconView;
                M_EffectLib.ItemDisplaySize = 64;
                M_EffectLib.IsItemPlayEnabled = false;

                // The browser lists only stock Transition and Filter assets.
                M_EffectLib.CurrentViewFilter.MediaTypeMask = new AssetTypeSet(AssetDbHelper.GetTypeId("Transition"), AssetDbHelper.GetTypeId("Filter"));
                M_EffectLib.CurrentViewFilter.RequiredStatusFlags = DbRecordStatusFlags.FactoryProvided;

                AddNestedModel(M_EffectLib);
                M_EffectLib.BrowserItemTapped += EffectsLibrary_BrowserItemTapped;
                M_EffectLib.PropertyChanged += EffectsLibrary_PropertyChanged;
                M_EffectLib.BrowserItemExecute += EffectsLibrary_BrowserItemExecute;

                M_EffectLib_SelectionModel = M_EffectLib.SelectionModel;

                // The selection model is optional, and its events are subscribed only when it
                // exists.
                if (M_EffectLib_SelectionModel != null)
                {
                    M_EffectLib_SelectionModel.PropertyChanged += EffectLibrary_SelectionModel_PropertyChanged;
                }
            }

            #region Initialize commands

            _correctionCommand = new ModelCommand(ExecuteCorrection);

            _colorCommand = new ModelCommand(ExecuteColor);

            _SelectCategoryCommand = new StateModelCommand(SelectCategoryCommandExecute);

            _seekCmd = new ModelCommand(ExecuteSeek);

            _markSeekCmd = new ModelCommand(ExecuteMarkSeek);

            _SaveEffectCompositionCommand = new ModelCommand(SaveEffectCompositionCommandExecute, SaveEffectCompositionCommandCanExecute);

            _panoramaCommand = new ModelCommand(ExecutePanorama);

            // The channel mixer collection reports activation changes here. It is hooked before
            // any clip is loaded, so the first change is not missed.
            _fxChannelMixer.IsActiveChangedEvent += OnChannelMixerIsActiveChanged;

            _cmdRegistry = PublicInterface.Get<ICommandRegistry>();

            _toggleMarkerCommand = new ModelCommand(ExecuteToggleMarker);

            _toggleMarkerPanelCommand = new ModelCommand(ExecuteToggleMarkerPanel);

            _prevMarkerCommand = new ModelCommand(ExecutePrevMarker);

            _nextMarkerCommand = new ModelCommand(ExecuteNextMarker);
            #endregion

            // Seeks from the marker list use the mark-seek command, not the general seek command.
            _markers.SeekCommand = _markSeekCmd;
            _markers.ModifyMarker += Marker_ModifyMarker;
            _markers.DeleteMarker += Marker_DeleteMarker;

            // Register the default property created callback
            if (TransitionEditor != null)
            {
                TransitionEditor.DefaultPropertyCreated += OnEffectEditorDefaultPropCreated;
                TransitionEditor.PropertyQueried += OnEffectEditorPropertyQueried;
                TransitionEditor.PropertySetted += OnEffectEditorPropertySetted;
                TransitionEditor.QueryCustomUI += OnEffectEditorQueryCustomUI;
                TransitionEditor.MorphingTransitionEdit += OnMorphingTransitionEdit;
            }

            _NormalizeCommand = new ModelCommand(NormalizeCommandExecute, NormalizeCommandCanExecute);

            M_ChannelMixer = ClassTypeImplementingInterface.CreateInstance<IEffectModel>() as EffectModel;
            M_ChannelMixer.IgnoreParameterIDs = new Int32[] { 12 };
            // Changing a mixer parameter does not reset the selected preset.
            M_ChannelMixer.DisableResetPresetOnParamChange = true;

            // The channel mixer copies its frame length from the clip effect editor only when that
            // editor was created. Otherwise it keeps its own default.
            if (EffectEditor != null)
                M_ChannelMixer.FrameLength = EffectEditor.FrameLength;

            AddNestedModel(M_ChannelMixer);
            M_ChannelMixer.ChangingProperties += M_ChannelMixer_ChangingProperties;
            M_ChannelMixer.VirtualPropertyChanged += M_ChannelMixer_ChangingVirtualProperties;

            // The mute label and dB unit are set on the audio level property, so its text shows
            // decibels and a mute string at the low end.
            VolumeStringConverterParam Param = new VolumeStringConverterParam();
            Param.MuteStr = StringTranslator.GetString("MECNS.VolumeKnobControl.MuteValue");

            _audioLevelValueProperty.TextConverterParam = new dBVolumeValueConverterParam();
            _audioLevelValueProperty.StringConverterParam = Param;
            _audioLevelValueProperty.Unit = StringTranslator.GetString("MECNS.VolumeKnobControl.DBValue");

            // Remapping is set up after the channel mixer and the commands exist, so any setup it
            // does can rely on them.
            InitRemapping();

            // The path editor is created last and joins the nested models like the others.
            _pathEditorModel = new PathEditorModel();
            AddNestedModel(_pathEditorModel);
        }

        #endregion
    }
}
