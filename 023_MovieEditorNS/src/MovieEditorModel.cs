/*
 * Coordinates the movie editor by holding its sub-models (previews, timeline, navigator,
 * storyline, mask, trim and others), exposing them through read-only properties and keeping viewer
 * and navigation modes consistent across them. Loading goes through the objData setter, which
 * takes a document id, an object bundle from another document, a list of database objects, or a
 * file path. Depending on which it gets, it saves and binds a document, embeds an external
 * sequence, opens a project file via OpenDocFile, inserts media, or creates an empty movie.
 * OpenDocFile clears the current binding, opens the file through the document manager, resets
 * cached subproject data and binds the new sequence. The ActiveTimelinePreviewModel setter
 * detaches the old preview model before attaching the new one, so only one preview model is wired
 * to the timeline at a time.
 */
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.Api.MovieEditor;
using Braveren.RenroTia.EditorComponents;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using AssetDbHelper = Braveren.RenroTia.ElromexTools.AssetDbHelper;
using IQueryInterface = Braveren.TaltaNia.IQueryInterface;
using ISequence = Braveren.TaltaNia.ISequence;
using IObjectSnapshot = Braveren.TaltaNia.IObjectSnapshot;
using MTime = Braveren.TaltaNia.MTime;
using IBaseClip = Braveren.TaltaNia.IBaseClip;

namespace MovieEditorNS
{
    public partial class MovieEditorModel : EditorModel, IMovieEditorModel, IPublicInterface, INestedObjectEditorHost, IFeatureService, IExporting, IStuffInsert, ITitleInsert
    {
        /// <summary>
        /// Written through UIDispatcher, whose setter first pushes the same dispatcher into the
        /// fish-eye edit model.
        /// </summary>
        private Dispatcher _uiDispatcher;
        private IDocument _document;

        //Cached the sequence information used by movie's media container.
        private IMediaContainer _usedMediaContainer;
        private ISequence _sequence;
        /// <summary>
        /// Set by the objData setter only when the embedded object is a montage template bundle
        /// with more than two object ids; it takes the sequence at the second id.
        /// </summary>
        private ISequence _parentSequence;         //used in recursive editing

        private IRichLibraryModel _browserModel;
        private TimelineMediaEditorModel _timelineMediaEditorModel;
        private MaskEditorModel _maskEditorModel;
        private MovieEditorTabModel _movieEditorTabModel;

        private SelectionModel<uint> _browserSelectionModel;
        private IGenericPreviewModel _sourcePreviewModel;
        private IGenericPreviewModel _activeTimelinePreviewModel;
        private ITimelineEditorPreviewModel _timelinePreviewModel;

        private IGenericPreviewModel _maskPreviewModel;
        private IGenericPreviewModel _maskAssetPreviewModel;
        private IGenericPreviewModel _colorGradeModel;
        private IGenericPreviewModel _pathPreviewModel;
        private SeamlessTransitionModel _seamlessTransitionModel;
        private FishEyeEditModel _fishEyeEditModel;
        private ITrimEditorModel _trimEditorModel;
        private ITFPEditorModel _tfpEditorModel;
        private ITimelineModel _timelineModel;
        private INavigatorModel _navigatorModel;
        private IStorylineModel _storylineModel;
        private IStorylineConnectorModel _storylineConnectorModel;
        private IVoiceOverModel _voiceOverModel;
        private ISurroundPanelModel _surroundPanelModel;
        private IEditorBottomBarModel _editorBBModel;

        private PlayerBarViewModes _viewerMode;

        private bool _suspendClosed;

        private bool _isInsertedNewObject;      //used in storyline clip playback
        private MTime _scrubberPosBeforeInsert;      //memorize the scrubber pos before insert ,we don't want to jump to the start of inserted asset.

        private IChapterMarkerModel _chapterListModel;

        private PAZPlayer _pazPlayer;
        private IBasePlayerModel _noVideoSourcePlayerModel;

        private IPAZPreviewModel _pazPreviewModel;
        private IPAZPreviewModel _pazSubModel;

        private PanoramaPlayer _player;

        // Panorama Play Logic
        private IPanoramaPreviewModel _panoramaPreviewModel;
        private IPanoramaPreviewModel _panoramaSubModel;
        private IPanoPreviewModel _panoPreviewModel;
        private bool _isMaskPreviewEnable;
        private bool _isMaskAssetPreviewEnable;
        private bool _isAuthoringActive;
        private bool _isUndockTimeline;
        private bool _keepLatestImportCollection;
        /// <summary>
        /// Compared against the strings None, Storyline and Navigator; the NavigationMode setter
        /// stores it only after NavigationModeCoerceValue has run.
        /// </summary>
        private string _navigationMode;
        private bool _isEmbaddedMode;

        public PipEditEvent PipEdit;

        private bool _isSetDocumentAndSequence;

        private bool _forceRefreshMaskOnce;

        // PivotPointEditEvent is declared in MovieEditorModel.LibraryEditors.cs, without arguments, as PivotPointEdit is raised.
        public PivotPointEditEvent PivotPointEdit;

        private int _usedMediaTimestamp;    //used media file's last timestamp

        //Used for external sequence which comes from Attach/InteropComponents/X_InteropComponents/Interop/InteropRichLibraryModel.cs
        //, of which case the sequence is not owned by any HistoryContainer 
        //and DocumentVersionChanged is useless and NewSourceOnTimelineMessage and OpenInSourceViewerMessage will not be sent by RichLibrary
        private ID _customSequenceId;

        private bool _IsSeek;

        //For source viewer only
        private DateTime _sourceViewerClipModificationTime;

        private System.Nullable<PlaybackDisplayMode> _oldPreviewMode;
        private bool _isPanoramaAdded;

        private bool _isPAZAdded;
        private bool _isColorGradeAdded;

        private bool _isDualMode;
        private PlayerBarViewModes _previousViewerMode;

        private GBMess _gbm;

        private IList<uint> _recentTransitionCollection;
        private bool _isInitializingMetadata;

        private ModelCommand _toggleSmartModeCommand;
        private ModelCommand _toggleInsertModeCommand;
        private ModelCommand _toggleOverwriteModeCommand;
        private ModelCommand _toggleThreeOrFourPointsModeCommand;
        private ModelCommand _toggleReplaceModeCommand;
        private ModelCommand _saveCommand;
        private ModelCommand _saveAsTemplateCommand;
        private ModelCommand _openProjectNoteCommand;
        private ModelCommand _saveAsCommand;
        private ModelCommand _closeCommand;
        private ModelCommand _createDiscFromMovieCommand;
        private ModelCommand _exportCommand;
        private ModelCommand _toggleTrimCommand;

        private ModelCommand _insertToTimelineCommand;
        private ModelCommand _sendToTimelineCommand;
        private ModelCommand _toggleDualModeCommand;

        private ModelCommand _createSnapshotCommand;

        private ModelCommand _colorGradingSeekCmd;
        private ModelCommand _ColorGradingPlayCmd;
        private ModelCommand _ViewerModeToggleCommand;

        private bool _isRefreshMode;
        private bool _dualModeBeforeTrimModeOn;
        private bool _isTrimMode;

        private bool _dualModeBeforeTFPMode;
        private bool _isTFPMode;

        /// <summary>
        /// Prevents event recursion
        /// </summary>
        private bool _isActiveChanging;

        /// <summary>
        /// The need adjust title scrubber time.
        /// </summary>
        private bool _needAdjustTitleScrubberTime;

        /// <summary>
        /// Specifies the tag to be used when storing metadata on the movie project.
        /// </summary>
        protected const string MOVIEEDITORMETADATATAG = "MovieEditorMetadata";

        /// <summary>
        /// Named visibility flags for toolbar items; IsAuthoringActive switches the chapter-related
        /// entries on and off through ToolBarVisibleItems.
        /// </summary>
        protected ToolBarVisibleItemsCollection _toolBarVisibleItems;
        /// <summary>
        /// Cached subproject data: OpenDocFile clears all three when a new project file loads,
        /// while loading by document id clears only _currentData.
        /// </summary>
        private SubProjectData _rootData;
        private SubProjectData _defaultDocData;
        private SubProjectData _currentData;
        private SubProjectStruct _selectedProject;
        private string _textBlockDefaultColor;

        /// <summary>
        /// Fixed settings key for this model; virtual so a derived editor can store its settings
        /// under another key.
        /// </summary>
        protected virtual string GetSettingsPath()
        {
            return @"MovieEditorModel";
        }

        /// <summary>
        /// Writes the folder into the folder-settings panel model and saves it right away; if that
        /// service is not registered, nothing is stored.
        /// </summary>
        public override void SaveDefaultOpenFolder(string newFolder)
        {
            //-OM-SDKM-- Temporary Solution
            IFolderSettingsInspectorControlPanelModel model = PublicInterface.Get<IFolderSettingsInspectorControlPanelModel>();
            if (null != model)
            {
                model.MovieDocumentsFolder = newFolder;
                model.SaveChanges();
            }
        }

        #region implement IMovieEditorModel
        public IList<PlayerBarViewModes> ActiveViewers
        {
            get
            {
                return _activeViewers;
            }
        }

        public TimelineMediaEditorModel TimelineMediaEditorModel
        {
            get { return _timelineMediaEditorModel; }
        }

        public IEditorModel MovieTabModel
        {
            get
            {
                return _movieEditorTabModel;
            }
        }

        public IChapterMarkerModel ChapterListModel
        {
            get { return _chapterListModel; }
        }

        public Dispatcher UIDispatcher
        {
            get { return _uiDispatcher; }
            // The fish-eye model must exist before the dispatcher is assigned: the cast value is
            // dereferenced without a null check, and a throw there leaves _uiDispatcher unchanged.
            set
            {
                (this.FishEyeEditModel as FishEyeEditModel).UIDispatcher = value;
                _uiDispatcher = value;
            }
        }

        public IRichLibraryModel BrowserModel
        {
            get { return _browserModel; }
        }


        public MovieEditorTabModel MovieEditorTabModel
        {
            get { return _movieEditorTabModel; }
        }

        public MaskEditorModel MaskEditorModel
        {
            get { return _maskEditorModel; }
        }

        public IPAZPreviewModel PAZPreviewModel
        {
            get { return _pazPreviewModel; }
        }

        public IPAZPreviewModel PAZSubModel
        {
            get { return _pazSubModel; }
        }

        public IPanoramaPreviewModel PanoramaPreviewModel
        {
            get { return _panoramaPreviewModel; }
        }

        public IPanoramaPreviewModel PanoramaSubModel
        {
            get { return _panoramaSubModel; }
        }

        public IPanoPreviewModel PanoPreviewModel
        {
            get { return _panoPreviewModel; }
        }


        public IGenericPreviewModel SourcePreviewModel
        {
            get { return _sourcePreviewModel; }
        }

        public IGenericPreviewModel PathPreviewModel
        {
            get { return _pathPreviewModel; }
        }

        public IGenericPreviewModel MaskPreviewModel
        {
            get { return _maskPreviewModel; }
        }

        public IGenericPreviewModel MaskAssetPreviewModel
        {
            get { return _maskAssetPreviewModel; }
        }

        public IGenericPreviewModel ColorGradeModel
        {
            get { return _colorGradeModel; }
        }

        public bool IsMaskPreviewEnable
        {
            get
            {
                return _isMaskPreviewEnable;
            }
            set
            {
                // Acts only on a real change, so setting the same value neither raises
                // PropertyChanged nor re-evaluates the viewer mode.
                if (_isMaskPreviewEnable != value)
                {
                    _isMaskPreviewEnable = value;
                    OnPropertyChanged(@"IsMaskPreviewEnable");

                    // Runs after the change notification so the viewer mode follows the new flag,
                    // entering or leaving MaskPreview.
                    RefreshMaskViewMode();
                }
            }
        }

        public bool IsMaskAssetPreviewEnable
        {
            get
            {
                return _isMaskAssetPreviewEnable;
            }
            set
            {
                if (_isMaskAssetPreviewEnable != value)
                {
                    _isMaskAssetPreviewEnable = value; //enable the maessage from submodel respond to docment or sequence updata in player
                    OnPropertyChanged(@"IsMaskAssetPreviewEnable");
                }
            }
        }

        /// <summary>
        /// Chooses the viewer mode from the mask flags. The test below reduces to "Mask tab is
        /// current, or the mask editor floats". Example: preview enabled and Mask tab current gives
        /// MaskPreview; preview enabled, Title tab, not floating falls through, and a viewer still
        /// in MaskPreview drops back to Source. Any other viewer mode is left as it is, so a mode
        /// the user picked is not overridden.
        /// </summary>
        private void RefreshMaskViewMode()
        {
            //mask preview mode (include both Mask and Mask Path tabs)
            if (IsMaskPreviewEnable)
            {
                if ((_movieEditorTabModel.CurTab == CurTabType.Mask && !IsMaskFloat) || IsMaskFloat)
                {
                    // Only scroll bar is shown in the bottom view besides MaskPreview viewer
                    ViewerMode = PlayerBarViewModes.MaskPreview;
                    return;
                }
            }

            // Switch to Source Only viewer mode when exiting MaskPreview mode,
            // if the viewer mode was not switched by UI operation.
            if (ViewerMode == PlayerBarViewModes.MaskPreview)
            {
                ViewerMode = PlayerBarViewModes.Source;
            }
        }

        public bool IsTitleFloat
        {
            get
            {
                // The float flags are read live from the tab model, so the tab model must exist
                // before these getters are used.
                return _movieEditorTabModel.IsTitleFloat;
            }
        }

        public bool IsEditorFloat
        {
            get
            {
                return _movieEditorTabModel.IsEditorFloat;
            }
        }

        public bool IsMaskFloat
        {
            get
            {
                return _movieEditorTabModel.IsMaskFloat;
            }
            set
            {
                // The assigned value is not stored; the setter only re-runs RefreshMaskViewMode,
                // which reads the float state from the tab model again.
                RefreshMaskViewMode();
            }
        }

        //Is it Mask
        public virtual bool IsMaskEnable
        {
            get
            {
                // The feature table is indexed by the enum member's name string; the mask editor
                // counts as enabled only when that flag is set.
                if (!IsFeatureEnabled[PixieFeatureenum.MovieEditorMask.ToString()])
                {
                    return false;
                }

                return true;
            }
        }

        private void InitActiveTimelinePreviewModel()
        {
            // Quality is set before the player is opened with the document, so the first render
            // already uses render quality; InitPlayer then runs on the opened player.
            ActiveTimelinePreviewModel.PlaybackQualityMode = PlaybackQuality.PQ_Render;
            OpenPlayerWithDocument(ActiveTimelinePreviewModel, Document);

            InitPlayer(ActiveTimelinePreviewModel);

            // Copies the editor's current name, trim, dual and dirty state into the new preview
            // model so it starts in step with the editor.
            ActiveTimelinePreviewModel.Name = Name;
            ActiveTimelinePreviewModel.IsTrimMode = IsTrimMode;
            ActiveTimelinePreviewModel.IsDualMode = IsDualMode;
            ActiveTimelinePreviewModel.IsClipDirty = Dirty;
            // Audio scrubbing is copied only when a timeline model exists; otherwise the preview
            // model keeps its own default.
            if (TimelineModel != null)
            {
                ActiveTimelinePreviewModel.IsAudioScrubbing = TimelineModel.IsAudioScrubbing;
            }
        }

        /// <summary>
        /// Initializes first so the preview model has an opened player before its events are wired
        /// and before the timeline is given that player.
        /// </summary>
        private void AttachActiveTimelinePreviewModel()
        {
            InitActiveTimelinePreviewModel();

            ActiveTimelinePreviewModel.GetStartEnd += OnTransportGetStartEnd;
            // A plain assignment rather than +=: OnExecuteJump holds a single delegate, and
            // attaching replaces whatever was there.
            ActiveTimelinePreviewModel.OnExecuteJump = OnExecuteJump;

            ActiveTimelinePreviewModel.PropertyChanged += OnActiveTimelinePreviewPropertyChanged;

            ActiveTimelinePreviewModel.ClipPropertyChanged += OnClipPropertyChanged;
            if ((_timelineModel != null) && (ActiveTimelinePreviewModel != null))
            {
                _timelineModel.TimelinePlayer = ActiveTimelinePreviewModel.Player;
            }
        }

        /// <summary>
        /// Mirrors the attach step handler for handler and then unloads the player. The setter
        /// calls it while the field still references the old model; calling it after the swap would
        /// unhook the new model instead.
        /// </summary>
        private void DetachActiveTimelinePreviewModel()
        {
            this.ActiveTimelinePreviewModel.GetStartEnd -= OnTransportGetStartEnd;
            // Resets the jump delegate to its default (null) so the outgoing model no longer calls
            // back into this editor.
            this.ActiveTimelinePreviewModel.OnExecuteJump = default(ExecuteJumpDelegate);
            //notify the Timeline in setter

            this.ActiveTimelinePreviewModel.PropertyChanged -= OnActiveTimelinePreviewPropertyChanged;

            this.ActiveTimelinePreviewModel.ClipPropertyChanged -= OnClipPropertyChanged;

            this.ActiveTimelinePreviewModel.Unload();
        }

        public IGenericPreviewModel ActiveTimelinePreviewModel
        {
            get { return _activeTimelinePreviewModel; }
            // Assigning the same instance does nothing. Example A to B: A is unhooked and
            // unloaded, B is stored, then B is opened with the document, wired up and its player
            // handed to the timeline, and only then is the change raised. Assigning null unloads
            // the old model and attaches nothing.
            private set
            {
                if (_activeTimelinePreviewModel != value)
                {
                    if (_activeTimelinePreviewModel != null)
                    {
                        DetachActiveTimelinePreviewModel();
                    }
                    _activeTimelinePreviewModel = value;
                    if (_activeTimelinePreviewModel != null)
                    {
                        AttachActiveTimelinePreviewModel();
                    }

                    OnPropertyChanged("ActiveTimelinePreviewModel");
                }
            }
        }

        public ITimelineEditorPreviewModel TimelinePreviewModel
        {
            get { return _timelinePreviewModel; }
        }

        public IGenericPreviewModel SeamlessTransitionModel
        {
            get { return _seamlessTransitionModel; }
        }

        public IGenericPreviewModel FishEyeEditModel
        {
            get { return _fishEyeEditModel; }
        }

        public ITrimEditorModel TrimEditorModel
        {
            get { return _trimEditorModel; }
        }

        public ITFPEditorModel TFPEditorModel
        {
            get { return _tfpEditorModel; }
        }

        public ITimelineModel TimelineModel
        {
            get { return _timelineModel; }
        }

        public INavigatorModel NavigatorModel
        {
            get { return _navigatorModel; }
        }

        public IStorylineModel StorylineModel
        {
            get { return _storylineModel; }
        }

        public IStorylineConnectorModel StorylineConnectorModel
        {
            get { return _storylineConnectorModel; }
        }

        public IVoiceOverModel VoiceOverModel
        {
            get { return _voiceOverModel; }
        }

        public ISurroundPanelModel SurroundPanelModel
        {
            get { return _surroundPanelModel; }
        }

        public IEditorBottomBarModel EditorBottomBarModel
        {
            get { return _editorBBModel; }
        }

        public VideoFormat VideoFormat
        {
            // Delegates to the timeline model, so it throws if no timeline model has been created.
            get { return TimelineModel.VideoFormat; }
        }

        public bool IsAuthoringActive
        {
            get { return _isAuthoringActive; }
            set
            {
                if (_isAuthoringActive != value)
                {
                    _isAuthoringActive = value;
                    // Both chapter toolbar items become visible or hidden together with authoring
                    // mode.
                    this.ToolBarVisibleItems[@"ChapterName"] = value;
                    this.ToolBarVisibleItems[@"CreateChapterMarker"] = value;
                    OnPropertyChanged(@"IsAuthoringActive");
                }
            }
        }

        public bool IsUndockTimeline
        {
            get { return _isUndockTimeline; }
            set
            {
                if (_isUndockTimeline != value)
                {
                    _isUndockTimeline = value;
                    OnPropertyChanged(@"IsUndockTimeline");
                }
            }
        }

        public string NavigationMode
        {
            get { return _navigationMode; }
            set
            {
                if (_navigationMode != value)
                {
                    // Checks the old mode and the raw requested value before coercion, so the
                    // timeline shortcut switch is flagged even if the request is later coerced
                    // back to Storyline.
                    if (_navigationMode == @"None" || _navigationMode == @"Storyline")
                    {
                        if (value == @"Navigator")
                        {
                            //it is for change shortcut in timeline when change between navigator and storyline.
                            TimelineModel.IsNavigatorModelChange = true;
                        }
                    }

                    // Example: from None to Navigator with the multi-level navigator feature off
                    // and a storyline model present. The timeline is flagged, the stored mode
                    // becomes Storyline, the storyline is activated and synced, and the metadata
                    // is stored.
                    _navigationMode = NavigationModeCoerceValue(value);
                    OnPropertyChanged(@"NavigationMode");
                    OnPropertyChanged(@"IsStorylineActive");

                    if (StorylineModel != null)
                    {
                        StorylineModel.IsActive = IsStorylineActive;
                        if (IsStorylineActive)
                        {
                            OnStorylineActivated();
                        }
                    }
                    // Unlike StorylineModel, the timeline model is used here without a null check,
                    // so it must exist whenever the mode changes.
                    TimelineModel.IsStorylineActive = IsStorylineActive;

                    // Saves the new mode into the project metadata on every effective change.
                    StoreMetadata();
                }
            }
        }

        public bool IsStorylineActive
        {
            // True only when a storyline model exists and the stored mode is exactly Storyline.
            get { return StorylineModel != null && NavigationMode == @"Storyline"; }
        }

        /// <summary>
        /// Gives the storyline the timeline's current scrubber time so that switching views keeps
        /// the same position.
        /// </summary>
        private void OnStorylineActivated()
        {
            if (TimelineModel != null)
            {
                StorylineModel.ScrubberTime = TimelineModel.ScrubberTime;
            }
        }

        public bool IsEmbaddedMode
        {
            get { return _isEmbaddedMode; }
            set
            {
                if (_isEmbaddedMode != value)
                {
                    _isEmbaddedMode = value;
                    OnPropertyChanged(@"IsEmbaddedMode");
                }
            }
        }

        public double NavigationHeight
        {
            get { return _navigationHeight; }
            set
            {
                // Infinite heights, such as an unconstrained layout measurement, are ignored and
                // the previous height is kept.
                if (_navigationHeight != value && !double.IsInfinity(value))
                {
                    _navigationHeight = value;
                    OnPropertyChanged(@"NavigationHeight");
                }
            }
        }

        /// <summary>
        /// Only Navigator is ever rewritten: it becomes Storyline when the multi-level navigator
        /// feature is off and a storyline model exists. Every other string, Navigator included when
        /// either condition fails, is returned unchanged.
        /// </summary>
        protected virtual string NavigationModeCoerceValue(string newMode)
        {
            if (newMode == @"Navigator")
            {
                if (!IsFeatureEnabled[PixieFeatureenum.MultiLevelNavigator.ToString()] && StorylineModel != null)
                {
                    return @"Storyline";
                }
            }
            return newMode;
        }

        public SmartButtonModes SmartButtonMode
        {
            get
            {
                return _smartButtonMode;
            }
            set
            {
                // With the smart-mode feature off, every assignment is ignored and the mode stays
                // as it is.
                if (!IsFeatureEnabled[PixieFeatureenum.NavigatorSmartMode.ToString()])
                {
                    return;
                }

                // Disabled is never stored through this setter, and re-setting the current mode is
                // a no-op. A new mode is pushed to whichever of the timeline and storyline models
                // exist, then announced.
                if (value != SmartButtonModes.Disabled && _smartButtonMode != value)
                {
                    _smartButtonMode = value;

                    if (TimelineModel != null)
                    {
                        TimelineModel.SmartEditingMode = _smartButtonMode;
                    }
                    if (StorylineModel != null)
                    {
                        StorylineModel.SmartEditingMode = _smartButtonMode;
                    }

                    OnPropertyChanged("SmartButtonMode");
                }
            }
        }

        public virtual string Description
        {
            get
            {
                return @"Movie Editor Model";
            }
        }
        #endregion

        public override void Initialize(MVCInfo info)
        {
            // Base initialization runs inside a GBMess scope that the using block disposes as soon
            // as it returns.
            using (new GBMess(DebugUser.Perf.Misc.OpenEditor, @"Initialize MovieEditor model tree"))
            {
                base.Initialize(info);
            }
        }

        /// <summary>
        /// The movie's sequence id, always valid if the document/object is successfully loaded.
        /// </summary>
        public ID SequenceId
        {
            // Null until a timeline model with a sequence exists, for example while a document is
            // still loading.
            get
            {
                //Always valid if the document/object successfully loaded
                if (TimelineModel != null && TimelineModel.Sequence != null)
                {
                    return TimelineModel.Sequence.ObjectId;
                }
                return null;
            }
        }

        /// <summary>
        /// Close MovieProject document (if any) by the given documentId.
        /// </summary>
        /// <param name="documentId">MovieProject document id</param>
        protected void CloseDocument(uint documentId)
        {
            // Does nothing when no document manager service is registered.
            IDocumentManager documentManager = PublicInterface.Get<IDocumentManager>();

            if (documentManager != null)
            {
                documentManager.CloseDocument(documentId);
            }
        }

        /// <summary>
        /// Returns true only when the file opens and yields a sequence. With a document manager
        /// present, every failure shows the loading-failed message and returns false. Without one,
        /// it returns false silently.
        /// </summary>
        protected bool OpenDocFile(string fileName)
        {
            IExportEditorModelFactory factory = PublicInterface.Get<IExportEditorModelFactory>();

            var documentManager = PublicInterface.Get<IDocumentManager>();
            if (null != documentManager)
            {
                //If the document is from a version of ESD that has a rotation bug, we'll convert
                //it to fix the rotation. This may take a while so we warn the user before we
                //do this. They'll have to confirm and wait.
                if (documentManager.NeedConvertRotateDirection(fileName))
                {
                    string msg = StringTranslator.GetString(@"ConvertPreESDProjectForRotation_MSG");
                    string caption = StringTranslator.GetString(@"ConvertPreESDProjectForRotation_Caption");
                    MessageBoxResult rc = BraverenMessageBox.Show(Application.Current.MainWindow, msg, caption, MessageBoxButton.OKCancel, MessageBoxImage.Question, Application.Current.FindResource(@"MovieEditorMessageBoxStyle") as Style);
                    string newFilename;
                    // On Cancel, or when the conversion fails, the original file name is kept and
                    // the unconverted file is opened.
                    if (rc == MessageBoxResult.OK && documentManager.ConvertRotateDirection(fileName, out newFilename))
                    {
                        fileName = newFilename;
                    }
                }

                //Add comments to 'Open Title'. Jammer will crash if we open two tiles in different timelines, need to close it in advance 
                CloseTitlePlayer();

                // The editor is unbound from this point on, so if the open fails below it stays
                // without a document; the objData callers then fall back to CreateEmptyMovie.
                SetDocumentAndSequence(null, null);    //Don't do this on open new movie. It will reset the value to be set seconds.

                // Defaults to true when no editor model manager is registered; otherwise it
                // follows that manager's recovery mode.
                bool applyRecoveryFix = true;
                IEditorModelManager modelManager = PublicInterface.Get<IEditorModelManager>();
                if (modelManager != null)
                {
                    applyRecoveryFix = modelManager.IsRecoveryMode;
                }

                uint documentId = documentManager.OpenDocument(fileName, applyRecoveryFix);
                IDocument movieDocument = documentManager.GetDocument(documentId);

                // A null document skips the whole success path and goes straight to the failure
                // message.
                if (movieDocument != null)
                {
                    // Reset the cached subproject data, for loading a different movie project.
                    _rootData = null;
                    _defaultDocData = null;
                    _currentData = null;
                    SetTimelineEnableState();

                    Braveren.TaltaNia.ISequence sequence = GetSequence(movieDocument);

                    if (sequence != null)
                    {
                        // FilePath is set from the disk name before binding, so code reacting to
                        // the new document already sees the right path.
                        FilePath = GetFilenamefromDisk(movieDocument.FileName);

                        SetDocumentAndSequence(movieDocument, sequence);

                        //There is a bug with workflow about the sequence and MediaContainer's time duration varying when tff change to pff.
                        //Refresh the "Part of End, Length, Beyond end" in timeline while switch between them.
                        //There is no other good method to fix this issue, this is a temp way covering it now.
                        if (_timelineModel != null)
                        {
                            _timelineModel.GetCurrentSequenceEnd();
                        }

                        if (_navigatorModel != null)
                        {
                            // After binding, the navigator zooms to show the whole movie and the
                            // preview is refreshed so the first frame reflects the new project.
                            _navigatorModel.ZoomEntireMovie(true);
                        }
                        RefreshPreviewContent(true);

                        return true;
                    }
                    else
                    {
                        // The document opened but has no sequence: render files are cleaned up and
                        // the document is closed again so it is not left open unused, then the
                        // failure message follows.
                        CleanupRenderFiles();
                        CloseDocument(movieDocument.DocumentId);
                        RefreshEditorHintText();
                    }
                }

                string msgTitle = StringTranslator.GetString(@"MNS.Documentloadingfailed");
                // The message is the first translated text, the file name, a blank line, then the
                // second translated text.
                string msgString = StringTranslator.GetString(@"MNS.Documentloading1") + @" " + fileName + "\n\n" + StringTranslator.GetString(@"MNS.Documentloading2");

                BraverenMessageBox.Show(Application.Current.MainWindow, msgString, msgTitle, MessageBoxButton.OK);
            }

            return false;
        }

        private void OnMultiCamStartWindowButtonClick()
        {
            // Sends the library's sorted selection to its multicam handler; nothing happens
            // without a browser model.
            if (_browserModel != null)
            {
                _browserModel.LibraryModel.OnMultiCam(_browserModel.LibraryModel.SelectedDbObjectsSorted);
            }
        }

        public override object objData
        {
            // Dispatches on the value's runtime type: a uint document id, an ObjectsInDocument
            // bundle, a list of database objects (directly or wrapped), an existing file path, or
            // anything else, which yields an empty movie. Early returns skip the dirty-state and
            // IsReadOnly notifications at the end.
            set
            {
                using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "MovieEditor.objData.set"))
                {
                    base.objData = value;

                    //This is for normal case, and is overridden in the object data case.
                    DefineCustomSequenceId(null);

                    if (value is uint)
                    {
                        IDocumentManager docManager = PublicInterface.Get<IDocumentManager>();
                        IDocument document = docManager.GetDocument((uint)value);

                        // An unknown id or a document without a sequence ends the setter silently,
                        // leaving the current binding untouched.
                        if (document == null)
                            return;

                        // Reset the cached subproject data, for loading a movie project to another movie editor tab.
                        _currentData = null;

                        Braveren.TaltaNia.ISequence sequence = GetSequence(document);

                        if (sequence == null)
                            return;

                        string path = document.FileName;
                        if (string.IsNullOrEmpty(path))
                        {
                            // A document with no file name yet gets an automatically named path
                            // before being saved to disk.
                            path = GetAutoNamedFilePath();
                        }

                        string newFilename = GetFilenamefromDisk(path);

                        // The document is saved under its disk name before being bound; if the
                        // save fails the setter returns and nothing is rebound.
                        if (!docManager.SaveDocument((uint)value, newFilename, false, true, true))
                        {
                            return;
                        }

                        //Assemble can start with an existing document with the same name as when editing ,then jump to normal status and launche Q1
                        //when save the project ,it will pop up a window ask for create or overwrite
                        //Change the Document when save work ok.
                        if (Document != null)
                        {
                            Document = null;
                        }

                        FilePath = newFilename;

                        SetDocumentAndSequence(document, sequence);
                        // Baseline version is zero for this branch, whereas the embedded branch
                        // records the document's current version.
                        _initialDocumentVersion = 0;
                    }
                    else if (objData is ObjectsInDocument)
                    {
                        ObjectsInDocument odata = objData as ObjectsInDocument;
                        // The bundle must list at least one object id; the first is treated as the
                        // sequence, and As returns null when it is not one.
                        IObjectSnapshot seqObj = odata.Document.GetObject(odata.AllObjects[0]);
                        ISequence sequence = seqObj.As<ISequence>();

                        //Skip projects and templates
                        IBaseClip clip = sequence == null ? null : sequence.As<IBaseClip>();

                        IDbObject dbObject = clip == null ? null : SequenceHelper.GetClipDbObject(clip);

                        IAssetTypeRegistry registry = PublicInterface.Get<IAssetTypeRegistry>();
                        // Example: a montage template clip with three object ids stores the object
                        // at index 1 as the parent sequence; with two ids, or any other asset
                        // type, _parentSequence is left as it was.
                        if (dbObject != null && dbObject.Record.AssetType == registry.GetTypeIdByName(ProjectFileTypes.ProjectMontageTemplateAssetName) && odata.AllObjects.Count() > 2)
                        {
                            _parentSequence = odata.Document.GetObject(odata.AllObjects[1]).As<ISequence>();
                        }

                        // When the first object is not a sequence nothing is bound, but the final
                        // notifications still run.
                        if (sequence != null)
                        {
                            DefineCustomSequenceId(sequence.ObjectId);
                            // The current player is closed before the document, current object and
                            // sequence are swapped, so it is not left playing the previous
                            // sequence.
                            ClosePlayer();

                            Document = odata.Document;
                            CurrentObject = Document;
                            Sequence = sequence;

                            CreateRootData(sequence.ObjectId);

                            FilePath = "";
                            // Only a clip object whose name ends in .mcam, in any letter case,
                            // keeps its name as FilePath and flags the timeline as the multicam
                            // edit window; every other embedded sequence has an empty FilePath.
                            if ((seqObj.ObjectType == ObjectType.Clip) && (seqObj.Name != null) && seqObj.Name.ToLower().EndsWith(@".mcam")) // Multicam Clip Editor 
                            {
                                FilePath = seqObj.Name;
                                _timelineModel.IsMultiCamEditWindow = true;
                            }

                            // Marks the editor as not saving and embedded, because it edits an
                            // object inside odata.Document rather than a file it opened itself.
                            DoNotSave = true;
                            IsEmbaddedMode = true;
                            SetName();
                            SetDocumentToPlayer();
                            if (_movieEditorTabModel != null)
                            {
                                _movieEditorTabModel.SetDocumentAndSequence(Document, Sequence);
                            }

                            // Records the sequence's starting duration and the document version as
                            // the baseline for later comparison.
                            _origionSequenceDuration = sequence.ClipDuration;
                            _initialDocumentVersion = odata.Document.DocumentVersion;
                        }
                    }
                    else
                    {
                        IList<IDbObject> dbObjectList = null;
                        if (value is IList<IDbObject>)
                        {
                            dbObjectList = value as IList<IDbObject>;
                        }
                        else if (value is IList<object>)
                        {
                            IList<object> valueList = value as IList<object>;
                            // A wrapped list is unpacked only when the outer list has more than
                            // one element; a one-element wrapper falls through to the path check
                            // and then to an empty movie.
                            if (valueList.Count > 1 && valueList[0] is IList<IDbObject>)
                            {
                                dbObjectList = valueList[0] as IList<IDbObject>;
                            }
                        }

                        if (dbObjectList != null && dbObjectList.Count > 0)
                        {
                            foreach (IDbObject dbObject in dbObjectList)
                            {
                                DbFileRecord record = dbObject.Record as DbFileRecord;
                                if (record != null)
                                {
                                    // Movie projects, stop-motion projects and project templates
                                    // are opened as files rather than inserted as media.
                                    if (record.AssetType == AssetDbHelper.GetTypeId("MovieProject")
                                        || record.AssetType == AssetDbHelper.GetTypeId("StopMotionProject")
                                        || record.AssetType == AssetDbHelper.GetTypeId(ProjectFileTypes.ProjectTemplateAssetName))
                                    {
                                        // The first matching record wins. If it fails to open,
                                        // objData is cleared and an empty movie is created; either
                                        // way the setter returns, so the remaining items are
                                        // ignored.
                                        if (!OpenDocFile(record.FullPath))
                                        {
                                            //Create default one.
                                            base.objData = null;
                                            CreateEmptyMovie();
                                        }

                                        return;
                                    }
                                }
                            }

                            // With no project among the items, the media go into the current
                            // timeline; if no document is loaded yet, an empty movie is created
                            // and the media are not inserted.
                            if (Document == null)
                            {
                                CreateEmptyMovie();
                            }
                            else
                            {
                                InsertMediaToTimeline(dbObjectList);
                            }
                        }
                        else
                        {
                            // A string is opened only if the file exists; a missing path, null or
                            // any other type falls through to an empty movie.
                            if ((value is string) && File.Exists(value as string))
                            {
                                if (!OpenDocFile(value as string))
                                {
                                    //Create default one.
                                    base.objData = null;
                                    CreateEmptyMovie();
                                }

                                return;
                            }

                            CreateEmptyMovie();
                        }
                    }
                    // Reached only when the branch did not return early, so the dirty state and
                    // read-only flag are announced once the new content is bound.
                    NotifyDirtyStateChanged();

                    OnPropertyChanged("IsReadOnly");
                }
            }
        }
    }
}
