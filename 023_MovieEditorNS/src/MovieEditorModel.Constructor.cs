/*
 * Builds the movie editor's model graph. Field defaults are set first. Then, inside a timed scope,
 * it creates the editor commands and the nested sub-models that the MEDebug switches and feature
 * flags allow, wiring each sub-model's events to handlers on this class and registering several
 * with TAUManager by name. Order matters: the timeline model is created first because the
 * storyline, connector, mask editor, title editor, PAZ and panorama players and chapter list are
 * handed a reference to it, and the timeline preview model must exist before the player block
 * configures it. After the scope closes, it hooks media relinking, loads navigation settings,
 * restores the smart button mode from settings and adds the surround panel last.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.Api.MovieEditor;
using Braveren.RenroTia.ElromexTools;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;
using Braveren.TaltaNia.AssetDb;

#pragma warning disable 1591

namespace MovieEditorNS
{
    public partial class MovieEditorModel : EditorModel, IMovieEditorModel, IPublicInterface, INestedObjectEditorHost, IFeatureService, IExporting, IStuffInsert, ITitleInsert
    {
        /// <summary>
        /// Later blocks read _timelineModel as it stands, so when MEDebug.TimelineOn is off every
        /// consumer below receives null or a failed cast instead of a timeline.
        /// </summary>
        public MovieEditorModel()
        {
            // A new object per instance, so editor models never share it.
            _documentCS = new object();
            _activeViewers = new List<PlayerBarViewModes>();
            _snapshotDetailsList = new List<SnapshotDetails>();
            // NaN is the starting height; any comparison with NaN is false, so code testing this
            // field needs Double.IsNaN rather than == or <.
            _navigationHeight = Double.NaN;

            // The timeline and storyline models below copy SmartButtonMode while this Insert
            // default is in place; the stored setting is applied only at the end of the
            // constructor.
            _smartButtonMode = SmartButtonModes.Insert;
            _sourceViewerClipGuid = Guid.Empty;
            _prePreviewItem = 4294967294u;
            _origionSequenceDuration = MTime.PInfinity;
            // These version fields start at UInt32.MaxValue rather than zero, so a genuine version
            // 0 can be told apart from an unset one.
            _initialDocumentVersion = UInt32.MaxValue;
            _trimReferenceDocVersion = UInt32.MaxValue;
            _hint = string.Empty;
            _projects = new ObservableCollection<SubProjectStruct>();
            _initialSubDocumentVersion = UInt32.MaxValue;
            // The disposable scope is tagged with the OpenEditor performance category and spans
            // only the command and nested-model setup; the relink hook and settings steps after it
            // run outside it.
            using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "MovieEditorModel.ctor"))
            {
                IDesktop desktop = PublicInterface.Get<IDesktop>();
                    
                // The desktop service may be absent; its property and feature events are then
                // simply not observed by this model.
                if(desktop != null)
                {
                    desktop.PropertyChanged += OnDesktopPropertyChanged;
                    desktop.FeatureActivated += OnDesktopFeatureActivated;
                }

                // The mode toggle commands get no can-execute predicate, so they are always
                // executable.
                _toggleSmartModeCommand = new ModelCommand(ExecuteToggleSmartModeCommand);
                _toggleInsertModeCommand = new ModelCommand(ExecuteToggleInsertModeCommand);
                _toggleOverwriteModeCommand = new ModelCommand(ExecuteToggleOverwriteModeCommand);
                _toggleThreeOrFourPointsModeCommand = new ModelCommand(ExecuteToggleThreeOrFourPointsModeCommand);
                _toggleReplaceModeCommand = new ModelCommand(ExecuteToggleReplaceModeCommand);

                // Save, save-as-template, save-as, export and close share CaxExecuteShowMainMenu
                // as their predicate, so they enable and disable together; the disc command below
                // shares it too.
                _saveCommand = new ModelCommand(ExecuteSave, CaxExecuteShowMainMenu);
                _saveAsTemplateCommand = new ModelCommand(ExecuteSaveAsTemplate, CaxExecuteShowMainMenu);
                _saveAsCommand = new ModelCommand(ExecuteSaveAs, CaxExecuteShowMainMenu);
                _exportCommand = new ModelCommand(ExecuteExport, CaxExecuteShowMainMenu);
                _closeCommand = new ModelCommand(ExecuteClose, CaxExecuteShowMainMenu);
                _toggleTrimCommand = new ModelCommand(ToggleTrimCommandExecute);

                _createDiscFromMovieCommand = new ModelCommand(ExecuteCreateDiscFromMovieCommand, CaxExecuteShowMainMenu);
                // Insert-to-timeline is the only command here with its own predicate,
                // CanExecuteInsertToTimeline.
                _insertToTimelineCommand = new ModelCommand(ExecuteInsertToTimeline, CanExecuteInsertToTimeline);
                _ViewerModeToggleCommand = new ModelCommand(ExecuteViewerModeToggle);
                _sendToTimelineCommand = new ModelCommand(ExecuteSendToTimeline);
                _createSnapshotCommand = new ModelCommand(ExecuteCreateSnapshotCommand);

                _toggleDualModeCommand = new ModelCommand(ExecuteToggleDualModeCommand);
                _colorGradingSeekCmd = new ModelCommand(ExecuteColorGradingSeek);
                _ColorGradingPlayCmd = new ModelCommand(ExecuteToggleColorGradingPlay);
                _openProjectNoteCommand = new ModelCommand(ExecuteOpenProjectNote);

                this.StoreMetadataCommand = new ModelCommand(StoreMetadataExec);

                #region The goodies

                // The timeline is added as a nested child, registered under "TimelineModel" and
                // then has its events wired; a handler subscribed here only fires for events
                // raised after this point.
                if (MEDebug.TimelineOn)
                {
                    _timelineModel = CreateTimelineModel();
                    this.AddNestedModel(_timelineModel as Model);
                    TAUManager.RegisterObject("TimelineModel", _timelineModel);

                    _timelineModel.OnTimeFreeze += OnTimeFreeze;
                    // A one-time copy of the mode; later changes to SmartButtonMode reach the
                    // timeline only if the property setter forwards them.
                    _timelineModel.SmartEditingMode = SmartButtonMode;
                    _timelineModel.PropertyChanged += OnTimelineModelPropertyChanged;
                    _timelineModel.SelectionChanged += OnTimelineModelSelectionChanged;
                    _timelineModel.ClipInserted += OnTimelineClipInserted;
                    // The same OnGetMarkInMarkOut handler is also attached to the storyline model
                    // below, so both answer mark in/out queries through one method.
                    _timelineModel.GetMarkInMarkOut += OnGetMarkInMarkOut;
                    _timelineModel.NestedEditorOpened += OnNestedEditorOpened;
                    _timelineModel.NestedEditorClosed += OnNestedEditorClosed;
                    _timelineModel.NavigateToDbGuid += OnNavigateToDbItem;
                    _timelineModel.NavigateShowDbGuidInfo += OnNavigateShowDbGuidInfo;
                    _timelineModel.InsertMenu += OnInsertMenuToTimeline;
                    _timelineModel.TransitionEdit += OnTransitionEdit;
                    _timelineModel.GetRecentTransitionCollection += OnGetRecentTransitionCollection;
                    _timelineModel.TransitionInserted += OnTransitionInserted;
                    _timelineModel.CurrentSelectedClipEffectEdit += OnCurrentSelectedClipEffectEdit;
                    _timelineModel.PostDoEditAction += OnTimelinePostDoEditAction;
                    _timelineModel.onMultiCamStartWindowButtonClick += OnMultiCamStartWindowButtonClick;
                    _timelineModel.CurrentSelectedMaskClipEdit += OnCurrentSelectedMaskClipEdit;
                    _timelineModel.OpenSubProject += OnOpenSubProject;
                    _timelineModel.QuerySaveProjectPath += OnQuerySaveProjectPath;
                    _timelineModel.SetCurrentTab += OnSetCurrentTabType;
                    _timelineModel.OnSelectedClipMove += OnSelectedClipMove;
                    _timelineModel.IgnoreTextTabChange += OnTimelineModel_IgnoreTextTabChange;
                    _timelineModel.GetFirstProjectBinEvent += GetFirstProjectBin;
                    (_timelineModel as TimelineModel).IsMaskFeatureEnable = IsMaskEnable;                 
                }
                // The navigator needs both the debug switch and the Navigator feature flag;
                // failing either leaves _navigatorModel unassigned.
                if (MEDebug.NavigatorOn)
                {
                    if (IsFeatureEnabled[PixieFeatureenum.Navigator.ToString()])
                    {
                        _navigatorModel = CreateNavigatorModel();
                        this.AddNestedModel(_navigatorModel as Model);
                    }
                }
                if (MEDebug.StorylineOn)
                {
                    // The storyline reuses several timeline handlers (nested editor, navigation,
                    // transitions) but has its own property, selection and post-edit handlers.
                    _storylineModel = ClassTypeImplementingInterface.CreateInstance<IStorylineModel>();

                    _storylineModel.SmartEditingMode = SmartButtonMode;
                    _storylineModel.PropertyChanged += OnStorylineModelPropertyChanged;
                    _storylineModel.SelectionChanged += OnStorylineModelSelectionChanged;
                    _storylineModel.GetMarkInMarkOut += OnGetMarkInMarkOut;
                    _storylineModel.NestedEditorOpened += OnNestedEditorOpened;
                    _storylineModel.NestedEditorClosed += OnNestedEditorClosed;
                    _storylineModel.NavigateToDbGuid += OnNavigateToDbItem;
                    _storylineModel.NavigateShowDbGuidInfo += OnNavigateShowDbGuidInfo;
                    _storylineModel.TransitionEdit += OnTransitionEdit;
                    _storylineModel.GetRecentTransitionCollection += OnGetRecentTransitionCollection;
                    _storylineModel.PostDoEditAction += OnStorylinePostDoEditAction;

                    // Edits from the storyline are routed to the timeline only when a timeline
                    // exists; otherwise EditingHandler keeps its default.
                    if(_timelineModel != null)
                        _storylineModel.EditingHandler = _timelineModel;

                    this.AddNestedModel(_storylineModel as Model);
                    TAUManager.RegisterObject("StorylineModel", _storylineModel);
                }

            // The connector links the two models and is created only when both exist.
            if ((_timelineModel != null) && (_storylineModel != null))
                {
                    _storylineConnectorModel = new StorylineConnectorModel(_timelineModel, _storylineModel);
                    this.AddNestedModel(_storylineConnectorModel);
                }

                // Unlike the surrounding blocks, voice-over and timeline preview models are
                // created regardless of any MEDebug switch.
                _voiceOverModel = ClassTypeImplementingInterface.CreateInstance<IVoiceOverModel>();
                this.AddNestedModel(_voiceOverModel as Model);
                TAUManager.RegisterObject("VoiceOverModel", _voiceOverModel);

                _timelinePreviewModel = new TimelineEditorPreviewModel();
                this.AddNestedModel(_timelinePreviewModel);

                // The tab model supplies the browser, mask editor and title editor, so those
                // fields are only set when this switch is on.
                if (MEDebug.BrowserOn)
                {
                    using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "Browser"))
                    {
                        _movieEditorTabModel = new MovieEditorTabModel();
                        _movieEditorTabModel.PropertyChanged += OnMovieEditorTabPropertyChanged2;
                        _movieEditorTabModel.IsFullsized = false;

                        // The mask editor's property handler is attached through the tab model
                        // before the same instance is stored in _maskEditorModel.
                        _movieEditorTabModel.MaskEditorModel.PropertyChanged += OnMaskEditorPropertyChanged;

                        _browserModel = _movieEditorTabModel.BrowserModel;
                        _maskEditorModel = _movieEditorTabModel.MaskEditorModel;
                        // With no timeline, the as-cast yields null, so both editors receive a
                        // null TimelineModel.
                        _maskEditorModel.TimelineModel = _timelineModel as TimelineModel;
                        _movieEditorTabModel.TitleEditorModel.TimelineModel = _timelineModel as TimelineModel;
                        _movieEditorTabModel.TitleEditorModel.PropertyChanged += OnTitleEditorModelPropertyChanged;

                        if (_browserModel != null)
                        {
                            // The tab model becomes a nested child only when it exposes a browser
                            // model; otherwise it is kept in the field but not nested.
                            this.AddNestedModel(_movieEditorTabModel);

                            _browserModel.IsFullsized = false;
                            _browserModel.OpenEditorOnExecute = false;

                            _browserModel.LibraryModel.BrowserItemExecute += OnBrowserItemExecute;
                            _browserModel.LibraryModel.MultiCamSDKOpened += OnMultiCamSDKOpened;
                            _browserModel.LibraryModel.RecordChanged += OnBrowserItemChanged;
                            _browserModel.LibraryModel.LibraryItemUnlocked += OnRefreshItems;
                            _browserModel.LibraryModel.DragStarted += OnBrowserDragStarted;
                            _browserModel.LibraryModel.OpenLibraryEditorHandlerEvent += OnTryOpenLibraryEditor;

                            TAUManager.RegisterObject("TimelineBrowserModel", _browserModel);

                            _browserModel.LibraryModel.SelectionChangeEnded += OnBrowserSelectionChangeEnded;
                            _browserModel.LibraryModel.PrePreviewItem += OnBrowserPrePreviewItem;
                            _browserModel.LibraryModel.EndPreviewItem += OnBrowserEndPreviewItem;

                            // The cast result is null-checked; when no SelectionModel<uint> is
                            // found, none of the item actions below are registered, Find in
                            // Timeline included.
                            _browserSelectionModel = (SelectionModel<uint>)_browserModel.FindModel(typeof(SelectionModel<uint>), true);
                            if (_browserSelectionModel != null)
                            {
                                _browserSelectionModel.SingleItemReselected += OnSingleItemReselected;

                                // The send-to-timeline actions exist only with the
                                // InsertToTimeline feature; a separator is registered first, then
                                // three item actions sharing one label.
                                if (IsFeatureEnabled[PixieFeatureenum.InsertToTimeline.ToString()])
                                {

                                    // FindResource throws when the key is not in the application
                                    // resources, so "SendToTimeline_String" must be defined before
                                    // this constructor runs.
                                    string sendToTimelineString = (string)System.Windows.Application.Current.FindResource("SendToTimeline_String");
                                    _browserModel.LibraryModel.RegisterSeparatorAction(_browserModel.LibraryModel.AllMediaAssetTypes, 199);

                                    _browserModel.LibraryModel.RegisterItemAction(_browserModel.LibraryModel.AllMediaAssetTypes, null, sendToTimelineString,
                                        OnBrowserItemAction, 200);

                                    IAssetTypeRegistry assetTypeRegistry = PublicInterface.Get<IAssetTypeRegistry>();

                                // Multicam and template project assets get the same label and
                                // handler as ordinary media, via an asset-type set built from
                                // their registered type ids.
                                _browserModel.LibraryModel.RegisterItemAction(new AssetTypeSet(new uint[]
                                {assetTypeRegistry.GetTypeIdByName(ProjectFileTypes.ProjectMulticamAssetName),
                                 assetTypeRegistry.GetTypeIdByName(ProjectFileTypes.ProjectTemplateAssetName) }), null, sendToTimelineString,
                                    OnBrowserItemAction, 200);

                                    // Transition assets share the label but use
                                    // OnBrowserTransitionItemAction, so sending a transition takes
                                    // a separate path from media.
                                    _browserModel.LibraryModel.RegisterItemAction(new AssetTypeSet(new uint[]
                                    { AssetDbHelper.GetTypeId("Transition")}), null, sendToTimelineString,
                                    OnBrowserTransitionItemAction, 200);

                                }

                                // Find in Timeline is registered whether or not InsertToTimeline
                                // is enabled, and the returned item is marked so the action also
                                // shows in the scenes view.
                                var item = _browserModel.LibraryModel.RegisterDynamicItemAction(_browserModel.LibraryModel.AllMediaAssetTypes, "find media", "Find in Timeline",
                                    OnFindMediaAction, 13);
                                item.IsAvailableInScenesView = true;                      
                            }
                        }
                    }
                }

                // This block reads _movieEditorTabModel and _maskEditorModel, so it depends on the
                // browser block having assigned them.
                if (MEDebug.PlayerOn)
                {
                    using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "Player"))
                    {
                        // The timeline preview model is registered under the name
                        // "MovieEditorPlayer", not under a preview-model name.
                        TAUManager.RegisterObject("MovieEditorPlayer", _timelinePreviewModel);

                        _timelinePreviewModel.EnableDoubleClick = true;
                        _timelinePreviewModel.IsJumpToStartAllowed = false;
                        _timelinePreviewModel.EnableMarkInOut = true;
                        _timelinePreviewModel.PropertyChanged += OnTimelinePreviewModelPropertyChanged;
                        _timelinePreviewModel.PropertyChanging += OnTimelinePreviewModel_PropertyChanging;

                        // The title editor reuses the timeline preview's title player instead of
                        // owning one, so both drive the same player.
                        _movieEditorTabModel.TitleEditorModel.TitlePlayerModel =
                            (_timelinePreviewModel as TimelineEditorPreviewModel).TitlePlayerModel;

                        // One PAZ player and one no-video source player are shared by the two PAZ
                        // preview models below, which differ only in their boolean argument; both
                        // report through OnPAZPreviewPropertyChanged.
                        _pazPlayer = new PAZPlayer();
                        _pazPlayer.TimelineModel = _timelineModel;
                        _pazPlayer.PropertyChanged += OnPAZPlayerPropertyChanged;
                        _pazPlayer.SynchronizeLastkeyframe += TimelineMediaEditorModel_SynchronizeLastkeyframe;
                        
                        // The source player ignores clip in/out points, plays at best quality and
                        // forces DX mode; the PAZ previews built next inherit these settings
                        // through the shared instance.
                        _noVideoSourcePlayerModel = ClassTypeImplementingInterface.CreateInstance<IBasePlayerModel>();
                        _noVideoSourcePlayerModel.IgnoreClipInOut = true;
                        _noVideoSourcePlayerModel.PlaybackQualityMode = PlaybackQuality.Best;
                        _noVideoSourcePlayerModel.ForceDXMode = true;
                        _pazPreviewModel = new PAZPreviewModel(_pazPlayer, _noVideoSourcePlayerModel, false);
                        this.AddNestedModel(_pazPreviewModel);
                        _pazPreviewModel.PropertyChanged += OnPAZPreviewPropertyChanged;

                        _pazSubModel = new PAZPreviewModel(_pazPlayer, _noVideoSourcePlayerModel, true);
                        this.AddNestedModel(_pazSubModel);
                        _pazSubModel.PropertyChanged += OnPAZPreviewPropertyChanged;
                        _pazSubModel.PAZEffectChanged += OnPAZEffectChange;

                        // One panorama player is likewise shared by the main and sub panorama
                        // previews, which take opposite values for both booleans.
                        _player = new PanoramaPlayer();
                        _player.TimelineModel = _timelineModel;
                        _panoramaPreviewModel = new PanoramaPreviewModel(_player, false, true);
                        this.AddNestedModel(_panoramaPreviewModel);
                        _panoramaPreviewModel.PropertyChanged += OnPanoramaPreviewPropertyChanged;
                       
                        _panoramaSubModel = new PanoramaPreviewModel(_player, true, false);
                        this.AddNestedModel(_panoramaSubModel);
                        _panoramaSubModel.PropertyChanged += OnPanoramaPreviewPropertyChanged;
                        _panoramaSubModel.PanoramaEffectChanged += OnPanoramaEffectChange;

                        // The pano preview wraps the timeline preview's own player rather than a
                        // new one.
                        _panoPreviewModel = new PanoPreviewModel(_timelinePreviewModel.M_Player);
                        this.AddNestedModel(_panoPreviewModel);
                        _panoPreviewModel.PropertyChanged += OnPanoPreviewPropertyChanged;

                        _sourcePreviewModel = new GenericPreviewModel();
                        this.AddNestedModel(_sourcePreviewModel);
                        _sourcePreviewModel.EnableDoubleClick = true;
                        // Mark in/out on the source preview is turned off only when
                        // ToggleInOutMode is disabled; otherwise the preview's default is kept.
                        if (!IsFeatureEnabled[PixieFeatureenum.ToggleInOutMode.ToString()])
                        {
                            _sourcePreviewModel.EnableMarkInOut = false;
                        }
                        if (IsFeatureEnabled[PixieFeatureenum.SourceFrameRate.ToString()])
                        {
                            _sourcePreviewModel.SettingsSection = "MediaEditor";
                        }
                        _sourcePreviewModel.PropertyChanged += OnSourcePreviewPropertyChanged;
                        // OnExecuteJump is assigned, not subscribed, so it replaces any earlier
                        // delegate.
                        _sourcePreviewModel.OnExecuteJump = ExecuteSourceJump;

                        _pathPreviewModel = new GenericPreviewModel();
                        this.AddNestedModel(_pathPreviewModel);
                        _pathPreviewModel.PropertyChanged += OnPathPreviewPropertyChanged;

                        _maskPreviewModel = new GenericPreviewModel();
                        this.AddNestedModel(_maskPreviewModel);
                        _maskPreviewModel.EnableMarkInOut = false;
                        _maskPreviewModel.PropertyChanged += OnMaskPreviewPropertyChanged;

                        _colorGradeModel = new ColorGradeModel();
                        this.AddNestedModel(_colorGradeModel);
                        _colorGradeModel.PropertyChanged += OnColorGradePreviewPropertyChanged;

                        // The mask asset preview is built around the mask editor and then handed
                        // back to it, giving each a reference to the other.
                        _maskAssetPreviewModel = new MaskAssetPreviewModel(_maskEditorModel);
                        this.AddNestedModel(_maskAssetPreviewModel);
                        _maskEditorModel.MaskAssetPreviewModel = _maskAssetPreviewModel;

                        _seamlessTransitionModel = new SeamlessTransitionModel();
                        _seamlessTransitionModel.PropertyChanged += OnSeamlessTransitionPropertyChanged;
                        // The seamless transition model is given this model's CommandSequence.
                        _seamlessTransitionModel.CommandSequence = CommandSequence;
                        this.AddNestedModel(_seamlessTransitionModel);

                        _fishEyeEditModel = new FishEyeEditModel();
                        _fishEyeEditModel.PropertyChanged += OnFishEyeEditPropertyChanged;
                        this.AddNestedModel(_fishEyeEditModel);

                        // The trim editor depends on the TrimEditor feature, while the TFP editor
                        // is created whenever the player block runs.
                        if (IsFeatureEnabled[PixieFeatureenum.TrimEditor.ToString()])
                        {
                            _trimEditorModel = ClassTypeImplementingInterface.CreateInstance<ITrimEditorModel>();
                            this.AddNestedModel(_trimEditorModel);
                        }

                        _tfpEditorModel = ClassTypeImplementingInterface.CreateInstance<ITFPEditorModel>();
                        this.AddNestedModel(_tfpEditorModel);
                    }
                }

                // The bottom bar shows only the Cancel and OK elements, each bound to a
                // StateModelCommand on this class.
                using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "BottomBar"))
                {
                    _editorBBModel = ClassTypeImplementingInterface.CreateInstance<IEditorBottomBarModel>();
                    _editorBBModel.Elements = EditorBottomBarElements.Cancel | EditorBottomBarElements.OK;
                    _editorBBModel.CancelCommand = new StateModelCommand(CancelCommandExecute);
                    _editorBBModel.OkCommand = new StateModelCommand(OkCommandExecute);
                    _editorBBModel.AdvanceCommand = new StateModelCommand(AdvanceExecute);
                    this.AddNestedModel(_editorBBModel);
                }

                _chapterListModel = ClassTypeImplementingInterface.CreateInstance<IChapterMarkerModel>();
                // TimelineModel and TimelinePreviewModel are read here through properties rather
                // than fields; the player comes from the preview model created above.
                _chapterListModel.TimelineModel = TimelineModel;
                _chapterListModel.TimelinePlayerModel = TimelinePreviewModel.M_Player;

                this.AddNestedModel(_chapterListModel);
                #endregion
            }

            // Relinked missing media triggers OnRefreshItems, the same handler used when a library
            // item is unlocked, so both refresh items the same way.
            IMissingMediaModel missingMediaModel = PublicInterface.Get<IMissingMediaModel>();
            if(missingMediaModel != null)
            {
                missingMediaModel.RelinkMissingMedia += OnRefreshItems;
            }


            // Runs after every nested model exists, outside the timed scope.
            LoadNavigationSettings();
            
            ISettings settings = PublicInterface.Get<ISettings>();
            // 1 is used when no settings service is available and is also passed as the read's
            // fallback; the int is cast to the enum without range checking, so a stored 2 becomes
            // (SmartButtonModes)2 whatever that value means.
            int smartButtonMode = settings != null ? settings.ReadSettingInt(GetSettingsPath(), "SmartButtonMode", 1) : 1;
            SmartButtonMode = (SmartButtonModes)smartButtonMode;

            // Created last, after the smart mode is restored, and given the TimelineModel
            // property, which is null when the timeline block did not run.
            _surroundPanelModel = new SurroundPanelModel(TimelineModel);
            this.AddNestedModel(_surroundPanelModel);
        }
    }
}
