/*
 * Declares the timeline model's events, constants and backing state. The model derives from
 * SequenceModel and implements editing, insertion, volume, resolution and change-notification
 * interfaces. No logic appears here. The events tell listeners about selection, focus, clip and
 * transition insertion, sub-project opening and similar changes. The private fields hold the
 * visible time window, the navigator range, mark-in/out points, modifier-key modes, track header
 * collections and command objects. As field-like C# events, every event is null until a handler
 * subscribes, so any code that raises one has to allow for no subscribers.
 */
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using Braveren.TaltaNia.AssetWatcherService;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public partial class TimelineModel : SequenceModel, ITimelineModel, IModel, INotifyPropertyChanged, IEditActions, ICommandSequenceHolder, INestedObjectEditorHost, IStuffInsert, IVolumeOperator, IResolutionSettings
    {
        #region Public Event

        public event SelectionChangedHandler SelectionChanged;
        public event Action<uint, uint> FocusChanged;
        public event EventHandler<ClipInsertedEventArgs> ClipInserted;
        public event Action<uint> TransitionInserted;
        public event OnTimeFreezeHandler OnTimeFreeze;
        public event Action<int> CurrentSelectedClipEffectEdit;
        public event Action<uint> SetCurrentTab;
        /// <summary>
        /// A public const is copied into every assembly that reads it at compile time, so changing
        /// the value means rebuilding those callers too.
        /// </summary>
        public const double MINTIME = 1; //Limit to 1 second
        public event OpenSubProjectHandler OpenSubProject;
        public event QuerySaveProjectPathHandler QuerySaveProjectPath;
        public event OnSelectedClipMoveHandler OnSelectedClipMove;
        public event NormalEventHandler IgnoreTextTabChange;
        public event MaskClipSelectedHandler CurrentSelectedMaskClipEdit;
        public event TranslateValueHandler TranslateValueEvent;

        public event CanRefreshMarkHandler CanRefreshMarkEvent;
        #endregion

        #region Members

        /// <summary>
        /// Evaluates to 86400, the number of seconds in 24 hours. Like MINTIME, its value is baked
        /// into callers at compile time.
        /// </summary>
        public const double MAXTIMELINEZOOMOUT = 24 * 3600; //Limit to 24h

        private const string TIMELINEMETADATATAG = "TimelineMetadata";

        private const double CLICKFRAMELENGTH = 0.0005;
        private const uint UNGROUPCLIP = 0;
        /// <summary>
        /// The verbatim @ string keeps the registry path's backslashes literal, so no escaping is
        /// needed.
        /// </summary>
        private const string New3DTitleKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Cyrofen\Pinnacle\3DTitleEditor";

        /// <summary>
        /// The visible window is stored as a start plus a span, not a start and an end. The visible
        /// end is therefore _visibleStartTime + _visibleTimespan, e.g. a start of 10 and a span of
        /// 30 shows up to 40.
        /// </summary>
        private double _visibleStartTime;
        private double _visibleTimespan;
        /// <summary>
        /// The navigator range uses the same start-plus-span form as the visible window, but in
        /// separate fields, so the two ranges can differ.
        /// </summary>
        private double _navigatorStartTime;
        private double _navigatorTimeSpan;
        #region MarkInOut

        /// <summary>
        /// Stored apart from the start-plus-span pair above, so it only matches _visibleStartTime +
        /// _visibleTimespan when both are updated together.
        /// </summary>
        private double _timelineVisibleEnd;
        private double _markIn;
        private double _markOut;
        /// <summary>
        /// These two flags are independent booleans, so nothing in the type stops both from being
        /// true at once.
        /// </summary>
        private bool isMarkInMode;
        private bool isMarkOutMode;
        #endregion

        #region Command direct access
        /// <summary>
        /// With no access modifier, this field defaults to private, like the others in the class.
        /// </summary>
        EditActionParameterCurClipIndex _curClip;

        /// <summary>
        /// Fields without readonly may be reassigned at any time after construction.
        /// </summary>
        private ModelCommand _scrubCompleteCommand;
        private ModelCommand _lockTrack;
        private ModelCommand _toggleVideo;
        private ModelCommand _toggleAudio;
        private ModelCommand _selectAllCommand;
        private ModelCommand _clearSelectionCommand;
        private ModelCommand _rotateLeftCommand;
        private ModelCommand _rotateRightCommand;
        private ModelCommand _sliceCommand;
        private ModelCommand _nudgeClipOneFrameLeftCommand;
        private ModelCommand _nudgeClipOneFrameRightCommand;
        private ModelCommand _deleteSelectedClipsCommand;
        private ModelCommand _resolutionCommand;
        private ModelCommand _toggleMarkerCommand;
        private ModelCommand _prevMarkerCommand;
        private ModelCommand _nextMarkerCommand;
        private ModelCommand _toggleMarkerPanelCommand;
        private ModelCommand _toggleTrimModeCommand;
        private ModelCommand _toggleVolumeKeyFrameModeCommand;
        private ModelCommand _disbandCommand;
        private ModelCommand _toggleMagneticCommand;
        private ModelCommand _toggleAudioDuckingCommand;
        private ModelCommand _toggleDynamicTransitionCommand;
        private ModelCommand _toggleTrackExpanderCommand;
        private ModelCommand _toggleMultiCamCommand;
        private ModelCommand _toggleParseXMLToMultiCamCommand;
        private ModelCommand _toggleTransparencyCommand;
        private ModelCommand _toggleMotionTrackCommand;
        private ModelCommand _toggleMatchColorCommand;
        private ModelCommand _toggleEditTool;
        private ModelCommand _zoomInCommand;
        private ModelCommand _zoomOutCommand;
        private ModelCommand _fitSequencetoWindowCommand;
        private ModelCommand _showEveryFrameCommand;
        private ModelCommand _zoomSecondsCommand;
        private ModelCommand _trim10LeftCommand;
        private ModelCommand _trim10RightCommand;
        private ModelCommand _trimLeftCommand;
        private ModelCommand _trimRightCommand;
        private ModelCommand _forwardOneFrameCommand;
        private ModelCommand _backwardOneFrameCommand;
        private ModelCommand _forward10FramesCommand;
        private ModelCommand _backward10FramesCommand;
        private ModelCommand _playCommand;
        private ModelCommand _pauseCommand;
        private ModelCommand _playForwardCommand;
        private ModelCommand _playReverseCommand;
        private ModelCommand _gotoNextEditCommand;
        private ModelCommand _gotoNextGapCommand;
        private ModelCommand _gotoPreviousEditCommand;
        private ModelCommand _gotoPreviousGapCommand;
        private ModelCommand _gotoHomeCommand;
        private ModelCommand _gotoEndCommand;
        private ModelCommand _scrollLeftCommand;
        private ModelCommand _scrollRightCommand;
        private ModelCommand _altModeToggleCommand;
        private ModelCommand _insModeToggleCommand;
        private ModelCommand _tabToNextTrimPointCommand;
        private ModelCommand _tabToPreviousTrimPointCommand;
        private ModelCommand _findSourceCommand;
        private ModelCommand _resetVolumeCommand;
        private ModelCommand _shiftLeftSelectCommand;
        private ModelCommand _shiftRightSelectCommand;
        /// <summary>
        /// Readonly command fields can only be assigned in a field initializer or a constructor, so
        /// they are set once per model instance.
        /// </summary>
        private readonly ModelCommand _setAllTracksSizeCommand;
        private readonly ModelCommand _insertFirstTrackCommand;
        private readonly ModelCommand _resetMarkInOutCommand;
        private readonly ModelCommand _resetMarkInCommand;
        private readonly ModelCommand _resetMarkOutCommand;
        private readonly ModelCommand _setMarkOutCommand;
        private readonly ModelCommand _setMarkInCommand;
        private readonly ModelCommand _setMarkOutByDialogCommand;
        private readonly ModelCommand _setMarkInByDialogCommand;


        #endregion

        #region Inserting Stuff
        private double _insertScrubberTime;
        private bool _isInsertMode;
        private bool _isInsertAllowed;
        private bool _isTransitionInsertMode;
        private bool _altMode;
        private bool _insMode;
        private bool _controlMode;
        private bool _shiftMode;
        /// <summary>
        /// An array field stays null until it is assigned, so readers must tell null apart from an
        /// empty array.
        /// </summary>
        private ID[] _insertedClips;
        #endregion

        #region resolution
        private bool _resolutionEditMode;
        #endregion

        private ZoomCalculator _zoomCalculator;
        /// <summary>
        /// ObservableCollection raises CollectionChanged on add, remove and replace, so WPF
        /// controls bound to these headers update when tracks change. Replacing the whole
        /// collection object does not raise that event.
        /// </summary>
        private ObservableCollection<TrackHeaderModel> _trackHeaderModels;
        private ObservableCollection<MaskTrackHeader> _maskTrackHeaderModels;
        private IAssetDbQuery _assetDbQuery;
        private IAssetMessageTransceiver _messageTransceiver;
        private bool _isShow3DTitleButton;
        private bool _isTrackAdded;
        private bool _isTrackRemoved;
        /// <summary>
        /// Signed, unlike the uint track indexes used elsewhere in this class, so a negative value
        /// can be stored here.
        /// </summary>
        private int _nTrackChangedIndex;
        private bool _soloModeEnabled;
        private IPlayer _timelinePlayer;
        private bool _markInState;
        private bool _markOutState;
        private MarkInsertOptionsEnum _insertAlignOption;
        /// <summary>
        /// The explicit false is the same as the default for bool. The same holds for the other
        /// initializers of false and null below.
        /// </summary>
        private bool _isMaskFeatureEnable = false;
        private string _toolTipTrackInfo;
        private bool _isEditMask;
        private bool _prevIsVolumeKeyFrameMode;
        private bool _isNewMarkClipInsert = false;
        private bool _isNewMarkClipInsertAlignOut = false;
        /// <summary>
        /// An unsigned counter, so its values cannot be negative.
        /// </summary>
        private uint _newMarkClipInsertBeginDocumentVersion;
        private KeyframedParametersList tmp_dragkvpList = null;
        private DbFileRecord _placeHolderRecord = null;//cache the placeholder information for tooltip display to avoid query all the time
        #endregion

        #region MarkInOut
        private bool _isMarkInOutMode;
        private bool _isMarkInOutEdit;
        private bool _isTrimModeAllowed;

        /// <summary>
        /// A public field, not a property, so setting it raises no PropertyChanged notification.
        /// </summary>
        public bool SkipRefreshMarkInOut;
        #endregion
        private bool _isLeavingTrimMode;

        private PipEditMode _pipEditMode;
        private bool _isAudioDuckingMode;

        private bool _isVolumeKeyFrameMode;

        /// <summary>
        /// No modifier, so private. _isAudioScrubbing starts as false explicitly, which is also the
        /// bool default.
        /// </summary>
        ModelCommand _audioScrubbingToggleCommand;
        bool _isAudioScrubbing = false;

        /// <summary>
        /// Horizontal bounds are stored as timeline times and vertical bounds as percentages, not
        /// pixels. _selectionRectVisible tracks separately whether the rectangle is shown.
        /// </summary>
        private double _selectionRectStartTime;
        private double _selectionRectEndTime;
        private double _selectionRectTopPercent;
        private double _selectionRectBottomPercent;
        private bool _selectionRectVisible;
        /// <summary>
        /// Dictionary Key indicate TrackNumber parameter, value indicate PeakList parameter.
        /// </summary>
        private Dictionary<int, float[]> _peakList = null;

        bool _isSurroundPanelActivated = false;
        /// <summary>
        /// Starts at 0 while _isSurroundPanelActivated is false, so the index alone cannot tell
        /// whether the panel is active.
        /// </summary>
        uint _surroundPanelTrackIndex     = 0;
        ISurroundTrackData _surroundTrackData;

        private bool _isStorylineActive = false;
        private bool _isNavigatorModelChange = false;

        private TimelineFeatures _features;
        private TimelineEditModes _timelineEditModes;
        private bool _isAutoScrolling;
        /// <summary>
        /// _preSimulateVolume is a second field beside _volume, so a volume value can be held there
        /// while _isSimulateVolumeMode is set. _isMuted is a separate flag and does not change
        /// _volume.
        /// </summary>
        private double _volume;
        private double _preSimulateVolume;
        private bool _isSimulateVolumeMode;
        private bool _isMuted;
        private bool _isMultiCamEditWindow;
        private IEditorCanvasContentControlModel _previewContentControlModel;
        private MTime _curClipDuration;
    }
}
