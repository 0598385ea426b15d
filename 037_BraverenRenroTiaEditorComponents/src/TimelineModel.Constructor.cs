/*
 * Builds the timeline view model and keeps it in step with the editor runtime, the asset database
 * and the message service. The constructor sets up the sequence level control and every
 * ModelCommand the timeline exposes. It then subscribes to marker list, asset database, message
 * transceiver, audio ducking and clip insertion events, so all of these must exist before
 * Check3DTitleInstall runs last. Asset and message notifications are handled on the application
 * dispatcher before they touch the sequence. A track change records a pending scroll target that
 * the next view refresh uses once and then clears. The public properties clamp zoom and mark
 * values and push the playhead frame to the runtime when scrubbing is not in progress.
 */
using System.Diagnostics.Eventing.Reader;
using System.Windows.Threading;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    #region Using directives

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Text;
    using System.Timers;
    using System.Windows;
    using System.Windows.Forms;
    using System.Linq;
    using Braveren.TaltaNia;
    using Braveren.RenroTia.Api;
    using Braveren.AppFramework;
    using Braveren.AppFramework.WPF;
    using Braveren.TaltaNia.AssetDb;
    using Braveren.TaltaNia.AssetWatcherService;
    using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
    using Braveren.RenroTia.ElromexTools;
    using Braveren.TaltaNia.Commands.Sequence;

    #endregion Using directives

    public partial class TimelineModel : SequenceModel
                                , ITimelineModel
                                , AppFramework.WPF.IModel
                                , INotifyPropertyChanged
                                , IEditActions
                                , ICommandSequenceHolder
                                , INestedObjectEditorHost
                                , IStuffInsert
                                , IVolumeOperator
                                , IResolutionSettings
    {
        /// <summary>
        /// Flag that starts out true; nothing in this file reads or changes it.
        /// </summary>
        private bool isGainCurClip = true;
        #region Private Member Variables

        // Timeline related
        private int _scrollToTrackIndex = -1;
        /// <summary>
        /// Track index to scroll to on the next OnRefreshView; -1 means nothing is pending, and
        /// OnRefreshView resets it to -1 after using it.
        /// </summary>
        private int _scrollToTrackIndexOnRefresh = -1;
        /// <summary>
        /// Solo context starts at All; the SoloMode property raises a change notification only when
        /// a different value is assigned.
        /// </summary>
        private SoloContextMode _soloMode = SoloContextMode.All;
        /// <summary>
        /// Starts at -1; nothing in this file reads or changes it.
        /// </summary>
        private int _AudioDuckingLastMasterTrack = -1;

        // Zoom and selection related
        private bool _isLogarithmicalZoomStepEnabled = true;
        private bool _isRulerEnabled = true;
        /// <summary>
        /// Readonly, because the constructor hooks ModifyMarker, DeleteMarker and PropertyChanged
        /// on this one instance, and OnPropertyChanged keeps its FrameRate in sync.
        /// </summary>
        private readonly MarkerList _markers = new MarkerList();
        /// <summary>
        /// Magnetic editing and the magnetic and dynamic transition tool modes all start enabled.
        /// </summary>
        private bool _magneticMode = true;
        private bool _isMagneticToolMode = true;
        private bool _isDynamicTransitionToolMode = true;

        // Recording property
        private int _stopMotionImageDuration = 2;

        // Smart editing button mode
        private SmartButtonModes _smartEditingMode = SmartButtonModes.SmartEditing;

        // Audio meter
        private AudioMeterLevels _masterAudioLevels = new AudioMeterLevels(new double[1]);

        /// <summary>
        /// Starts true; nothing in this file reads or changes it.
        /// </summary>
        private bool _forceUpdateSourceVolume = true;

        #region New Sequence Level Control
        /// <summary>
        /// Backs the sequence level control; the constructor adds its converters, its default value
        /// and its change handler.
        /// </summary>
        ValuePropertyDouble _sequenceLevelProperty = new ValuePropertyDouble("SequenceLevelProperty", string.Empty, 0, 1, 1);
        #endregion New Sequence Level Control

        /// <summary>
        /// Smallest gap between keyframes, in the same time units as the timeline.
        /// </summary>
        private double MinKeyFrameSpan = 0.001;
        /// <summary>
        /// Starts true; nothing in this file reads or changes it.
        /// </summary>
        private bool _isTimelineEnabled = true;

        #endregion Private Member Variables

        #region Constructor

        /// <summary>
        /// Order matters here: fields and commands are created first, event handlers are attached
        /// next, and Check3DTitleInstall runs only after the model is fully wired.
        /// </summary>
        public TimelineModel()
        {
            // The mute text comes from the string table, so the volume label follows the UI
            // language.
            VolumeStringConverterParam param = new VolumeStringConverterParam();
            param.MuteStr = StringTranslator.GetString("MECNS.VolumeKnobControl.MuteValue");
            // The text converter and the string converter get separate parameter objects: a dB
            // parameter for text and the volume parameter carrying the mute text for strings.
            _sequenceLevelProperty.TextConverterParam = new dBVolumeValueConverterParam();
            _sequenceLevelProperty.StringConverterParam = param;
            // A dB converter built only for this step turns 0 back into the property's own scale,
            // and that result becomes the default level.
            ValuePropertyDoubleConverter converter = new ValuePropertyDoubleConverter();
            converter.Param = new dBVolumeValueConverterParam();
            _sequenceLevelProperty.Default = Convert.ToDouble(converter.ConvertBack(0d, null, null, null));
            // The change handler is attached after Default is set, so setting the default here
            // does not run it.
            _sequenceLevelProperty.ChangeEvent += SequenceLevelProperty_ChangeEvent;
            // This is a static event on AudioDuckingDialog, so each TimelineModel created adds its
            // own handler and stays reachable while that handler is attached.
            AudioDuckingDialog._OnAudioDuckingEvent += OnAudioDuckingEvent;

            // Set the default timeline size to 120 seconds
            _visibleTimespan = 120;
            // The visible end starts at the sequence's minimum timeline length, while the visible
            // span starts at 120 seconds.
            _timelineVisibleEnd = SequenceModel.MinTimelineLength;

            // Lock track passes a CanExecute predicate; most commands below pass null for the
            // second argument.
            _lockTrack = new ModelCommand(ExecuteLockTrack
                                          ,
                                          CanExecuteLockTrack);

            _toggleVideo = new ModelCommand(ExecuteToggleVideo,
                                          null);

            _toggleAudio = new ModelCommand(ExecuteToggleAudio,
                                          null);

            _scrubCompleteCommand = new ModelCommand(ExecuteScrubComplete,
                                          null);

            _selectAllCommand = new ModelCommand(ExecuteSelectAll,
                                         null);

            _clearSelectionCommand = new ModelCommand(ExecuteClearSelection,
                                          null);

            _rotateLeftCommand = new ModelCommand(ExecuteRotateLeft,
                                          null);

            _rotateRightCommand = new ModelCommand(ExecuteRotateRight,
                                          null);

            _sliceCommand = new ModelCommand(ExecuteSlice,
                                          null);

            _nudgeClipOneFrameLeftCommand = new ModelCommand(ExecuteNudgeClipOneFrameLeft,
                                          null);

            _nudgeClipOneFrameRightCommand = new ModelCommand(ExecuteNudgeClipOneFrameRight,
                                          null);

            _deleteSelectedClipsCommand = new ModelCommand(ExecuteDeleteSelectedClips,
                                          null);
            _resolutionCommand = new ModelCommand(ExecuteResolution,
                                          null);
            _toggleMarkerCommand = new ModelCommand(ExecuteToggleMarker,
                                          null);

            _prevMarkerCommand = new ModelCommand(ExecutePrevMarker,
                                          null);

            _nextMarkerCommand = new ModelCommand(ExecuteNextMarker,
                                          null);

            _toggleMarkerPanelCommand = new ModelCommand(ExecuteToggleMarkerPanel,
                                          null);

            // Trim mode toggling is gated by CanExecuteToggleTrimModeCommand.
            _toggleTrimModeCommand = new ModelCommand(ExecuteToggleTrimModeCommand
                                                      ,
                                                      CanExecuteToggleTrimModeCommand);

            // Volume keyframe mode toggling is gated by its own CanExecute predicate.
            _toggleVolumeKeyFrameModeCommand = new ModelCommand(ExecuteToggleVolumeKeyFrameMode
                                                      ,
                                                      CanExecuteToggleVolumeKeyFrameMode);

            _disbandCommand = new ModelCommand(ExecuteDisband
                                               ,
                                               null);

            _toggleMagneticCommand = new ModelCommand(ExecuteToggleMagnetic,
                                          null);
            _toggleAudioDuckingCommand = new ModelCommand(ExecuteToggleAudioDucking,
                                          null);
            _toggleMultiCamCommand = new ModelCommand(ExecuteToggleMultiCam,
                                          null);
            // The handler name is used as declared.
            _toggleParseXMLToMultiCamCommand = new ModelCommand(ExecuteToggleParseXMLToXultiCam,
                                          null);
            // The dynamic transition toggle has a CanExecute predicate, unlike the toggles around
            // it.
            _toggleDynamicTransitionCommand = new ModelCommand(ExecuteDynamicTransition,
                CanExecuteDynamicTransition);
            _toggleTrackExpanderCommand = new ModelCommand(ExecuteToggleTrackExpander,
                                          null);
            _audioScrubbingToggleCommand = new ModelCommand(ExecuteAudioScrubbingToggle,
                                          null);
            _toggleTransparencyCommand =
                new ModelCommand(ExecuteToggleTransparency, null);
            _toggleMotionTrackCommand =
                new ModelCommand(ExecuteToggleMotionTrack, null);
            _toggleMatchColorCommand = new ModelCommand(ExecuteToggleMatchColor,
                                          null);
            _toggleEditTool = new ModelCommand(ExecuteToggleEditTool, null);

            _zoomInCommand = new ModelCommand(ExecuteZoomIn,
                                          null);

            _zoomOutCommand = new ModelCommand(ExecuteZoomOut,
                                          null);

            _zoomSecondsCommand = new ModelCommand(ExecuteZoomSeconds,
                                          null);

            _fitSequencetoWindowCommand = new ModelCommand(ExecuteFitSequencetoWindow,
                                          null);

            _showEveryFrameCommand = new ModelCommand(ExecuteShowEveryFrame,
                                          null);

            _trim10LeftCommand = new ModelCommand(ExecuteTrim10Left,
                                          null);

            _trim10RightCommand = new ModelCommand(ExecuteTrim10Right,
                                          null);

            _trimLeftCommand = new ModelCommand(ExecuteTrimLeft,
                                          null);

            _trimRightCommand = new ModelCommand(ExecuteTrimRight,
                                          null);

            _forwardOneFrameCommand = new ModelCommand(ExecuteForwardOneFrame,
                                          null);

            _backwardOneFrameCommand = new ModelCommand(ExecuteBackwardOneFrame,
                                          null);

            _forward10FramesCommand = new ModelCommand(ExecuteForward10Frames,
                                          null);

            _backward10FramesCommand = new ModelCommand(ExecuteBackward10Frames,
                                          null);

            _playCommand = new ModelCommand(ExecutePlayCommand,
                                          null);

            _pauseCommand = new ModelCommand(ExecutePauseCommand,
                                          null);

            _playForwardCommand = new ModelCommand(ExecutePlayForwardCommand,
                                          null);

            _playReverseCommand = new ModelCommand(ExecutePlayReverseCommand,
                                          null);

            _gotoNextEditCommand = new ModelCommand(ExecuteGotoNextEdit,
                                          null);

            _gotoNextGapCommand = new ModelCommand(ExecuteGotoNextGap
                                                   ,
                                                   null);

            _gotoPreviousEditCommand = new ModelCommand(ExecuteGotoPreviousEdit,
                                          null);

            _gotoPreviousGapCommand = new ModelCommand(ExecuteGotoPreviousGap,
                                          null);

            _gotoHomeCommand = new ModelCommand(ExecuteGotoHome,
                                          null);

            _gotoEndCommand = new ModelCommand(ExecuteGotoEnd,
                                          null);

            _scrollLeftCommand = new ModelCommand(ExecuteScrollLeft,
                                          null);

            _scrollRightCommand = new ModelCommand(ExecuteScrollRight,
                                          null);

            _altModeToggleCommand = new ModelCommand(ExecuteAltModeToggle,
                                          null);

            _insModeToggleCommand = new ModelCommand(ExecuteInsModeToggle,
                                          null);

            _tabToNextTrimPointCommand = new ModelCommand(ExecuteTabToNextTrimPoint,
                                          null);

            _tabToPreviousTrimPointCommand = new ModelCommand(ExecuteTabToPreviousTrimPoint,
                                          null);

            _findSourceCommand = new ModelCommand(ExecuteFindSource,
                                          null);

            _resetVolumeCommand = new ModelCommand(ExecuteResetVolume, null);

            _setAllTracksSizeCommand = new ModelCommand(ExecuteSetAllTracksSize,
                                          null);

            // Inserting a first track is gated by CanExecuteInsertFirstTrack.
            _insertFirstTrackCommand = new ModelCommand(ExecuteInsertFirstTrack
                                                        ,
                                                        CanExecuteInsertFirstTrack);

            _resetMarkInOutCommand = new ModelCommand(ExecuteResetMarkInOutCommand
                                                      ,
                                                      null);

            _setMarkInCommand = new ModelCommand(ExecuteSetMarkInCommand,
                                          null);

            _setMarkOutCommand = new ModelCommand(ExecuteSetMarkOutCommand,
                                          null);
            _setMarkInByDialogCommand = new ModelCommand(ExecuteSetMarkInByDialogCommand,
                                          null);

            _setMarkOutByDialogCommand = new ModelCommand(ExecuteSetMarkOutByDialogCommand,
                                          null);
            _resetMarkInCommand = new ModelCommand(ExecuteResetMarkInCommand,
                                          null);

            _resetMarkOutCommand = new ModelCommand(ExecuteResetMarkOutCommand,
                                          null);

            _shiftLeftSelectCommand = new ModelCommand(ExecuteShiftLeftSelect,
                                          null);

            _shiftRightSelectCommand = new ModelCommand(ExecuteShiftRightSelect,
                                          null);

            // Marker edits and deletions raised by the marker list are routed to this model's
            // handlers, which receive the marker data shown in the delegate's type arguments.
            _markers.ModifyMarker += new MarkerList.ModifyMarkerDelegate<int, string, MTime, MTime, string, int, bool>(Marker_ModifyMarker);
            _markers.DeleteMarker += new System.Action<int>(Marker_DeleteMarker);
            _markers.PropertyChanged += new PropertyChangedEventHandler(OnMarkersPropertyChanged);

            // The service lookup can return null, so the handler is attached only when the asset
            // database query service is present.
            _assetDbQuery = PublicInterface.Get<IAssetDbQuery>();
            if (_assetDbQuery != null)
            {
                _assetDbQuery.AssetDbChanged += new EventHandler<AssetDbChangedEventArgs>(OnAssetDbChanged);
            }

            // The message transceiver is optional in the same way; without it, montage scaling
            // notifications are never received.
            _messageTransceiver = PublicInterface.Get<IAssetMessageTransceiver>();
            if (_messageTransceiver != null)
            {
                _messageTransceiver.MessageActivity += new EventHandler<AssetMessageActivityEventArgs>(OnMessageReceiveActivity);
            }

            // The zoom calculator is created with infinite bounds on both sides.
            _zoomCalculator = new ZoomCalculator(double.NegativeInfinity, double.PositiveInfinity, 0);
            // Clip insertions raised by the base sequence model are handled by OnClipInserted.
            ClipInserted += OnClipInserted;

            Check3DTitleInstall();
        }
        #endregion Constructor
        /// <summary>
        /// The base notification is raised first, then the marker list's frame rate is updated when
        /// FrameRate or VideoFormat changes, so marker times use the current rate.
        /// </summary>
        protected override void OnPropertyChanged(string PropName)
        {
            base.OnPropertyChanged(PropName);

            if (PropName == "FrameRate" || PropName == "VideoFormat")
            {
                // Assigning only when the rates differ avoids setting the marker list's frame rate
                // when nothing changed.
                if (_markers.FrameRate != FrameRate)
                    _markers.FrameRate = FrameRate;
            }
        }

        #region Private Methods

        /// <summary>
        /// Reacts only to system notifications whose description is exactly
        /// "MontageScalingChanged"; every other message is ignored.
        /// </summary>
        private void OnMessageReceiveActivity(object sender, AssetMessageActivityEventArgs e)
        {
            if (e.MessageType == AssetMessageType.SystemNotitfication &&
                e.Description == "MontageScalingChanged")
            {
                // Invoke runs the refresh on the application's UI thread and blocks the calling
                // thread until it finishes; the callback returns null because it has no result.
                System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                            new DispatcherOperationCallback(a =>
                            {
                                DirectRefreshTrackAll();
                                return null;
                            }),
                            null);
            }
        }

        /// <summary>
        /// Does nothing when no sequence is loaded.
        /// </summary>
        private void DirectRefreshTrackAll()
        {
            // Directly refresh the background and KF of timeline and all tracks in the sequence
            // This will be used in montage scale mode changed notification
            if (Sequence != null)
            {
                Sequence.DirectRefreshTrackAll();
            }
        }

        /// <summary>
        /// Only Change actions are handled, and a null RecordIds list returns at once.
        /// </summary>
        private void OnAssetDbChanged(object sender, AssetDbChangedEventArgs e)
        {
            if (e.Action == AssetDbChangedAction.Change)
            {
                if (e.RecordIds == null)
                    return;
                for (int i = 0; i < e.RecordIds.Count; i++)
                {
                    // Searches the changed records for the purchase record and stops at the first
                    // match, whether or not the item turns out to be purchased.
                    if (e.RecordIds[i] == PurchaseMusicManager.PurchaseRecordID)
                    {
                        IDbObject dbObj = _assetDbQuery.GetDbObject(e.RecordIds[i]);
                        // The record is wrapped as a purchase item; the refresh runs only when
                        // Create returns an item and that item reports a completed purchase.
                        PurchaseMusicItem PurchasedItem = PurchaseMusicItem.Create(dbObj);
                        if (PurchasedItem != null && PurchasedItem.IsPurchaseMusicPurchased())
                        {
                            // The refresh command is built and run on the UI thread with the
                            // current sequence and edit mode; false is passed as ExecuteCommand's
                            // second argument.
                            System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                            new DispatcherOperationCallback(a =>
                            {
                                ISequenceRefreshTripleScoopMusicCommand refreshTripleScoopMusicCmd = CreateCommand<ISequenceRefreshTripleScoopMusicCommand>();
                                refreshTripleScoopMusicCmd.SetSequence(base.GetSequence());
                                refreshTripleScoopMusicCmd.SetEditMode(EditMode);
                                ExecuteCommand(refreshTripleScoopMusicCmd, false);
                                return null;
                            }),
                            null);
                        }
                        break;
                    }
                }
            }
        }

        #region Overridden Methods

        /// <summary>
        /// The base class applies the change first, then RangeVisibleTimes runs, and only after
        /// that is the pending scroll target recorded for OnRefreshView.
        /// </summary>
        protected override bool OnTrackChange(ListElementChangeInfo changeInfo)
        {
            bool changed = base.OnTrackChange(changeInfo);

            RangeVisibleTimes();

            switch (changeInfo.ChangeType)
            {
                case ListElementChangeType.Added:
                    // After an add, the new track becomes the scroll target, so a track inserted
                    // at index 3 is scrolled into view on the next refresh.
                    _isTrackAdded = true;
                    _nTrackChangedIndex = (int)changeInfo.NewIndex;
                    _scrollToTrackIndexOnRefresh = (int)changeInfo.NewIndex;
                    break;

                case ListElementChangeType.Removed:
                    // After a removal, the old index is recorded but the main track becomes the
                    // scroll target, because the removed index may no longer exist.
                    _isTrackRemoved = true;
                    _nTrackChangedIndex = (int)changeInfo.OldIndex;
                    _scrollToTrackIndexOnRefresh = (int)Sequence.GetMainTrackIndex(); // Make the main track to be displayed
                    break;

                default:
                    break;
            }

            return changed;
        }

        /// <summary>
        /// The pending scroll target is applied only after the base refresh, then reset to -1, so
        /// one track change causes one scroll.
        /// </summary>
        public override void OnRefreshView(IList<ObjectChangedInfo> changeInfos, ViewChangeStates viewChangeState,
                                           bool bForceRefresh)
        {
            base.OnRefreshView(changeInfos, viewChangeState, bForceRefresh);

            if (_scrollToTrackIndexOnRefresh > -1)
            {
                ScrollToTrackIndex = _scrollToTrackIndexOnRefresh;
                _scrollToTrackIndexOnRefresh = -1;
            }
        }
        #endregion Overridden Methods


        #endregion Private Methods

        #region Public Properties

        #region TimelinePlayHead

        /// <summary>
        /// Override to play when dragging playHead.
        /// </summary>
        public override double ScrubberTime
        {
            // Reads straight through to the base class.
            get
            {
                return base.ScrubberTime;
            }
            // Stores the value in the base class, then sends the resulting frame to the runtime
            // unless scrubbing is in progress. For example, 2.5 s at 30 fps gives frame 75;
            // Convert.ToInt64 rounds fractional products to the nearest whole number.
            set
            {
                base.ScrubberTime = value;
                if (!IsScrubbing)
                {
                    IRuntime runtime = PublicInterface.Get<IRuntime>();
                    runtime.SetBRCurFrame(Convert.ToInt64(ScrubberTime * FrameRate));
                }
            }
        }

        #endregion TimelinePlayHead

        #region Audio Scrubbing

        /// <summary>
        /// Reads straight through to the base class.
        /// </summary>
        public override bool IsScrubbing
        {
            get
            {
                return base.IsScrubbing;
            }
            // When scrubbing ends (set to false), the runtime receives the frame at the final
            // scrubber time, matching what the ScrubberTime setter skips during a scrub.
            set
            {
                base.IsScrubbing = value;
                if (!IsScrubbing)
                {
                    IRuntime runtime = PublicInterface.Get<IRuntime>();
                    runtime.SetBRCurFrame(Convert.ToInt64(ScrubberTime * FrameRate));
                }
            }
        }

        #endregion Audio Scrubbing

        #region Timeline Player

        /// <summary>
        /// The solo context mode; PropertyChanged is raised only when the value actually changes.
        /// </summary>
        public SoloContextMode SoloMode
        {
            get { return _soloMode; }
            set
            {
                if (_soloMode != value)
                {
                    _soloMode = value;
                    OnPropertyChanged("SoloMode");
                }

            }
        }

        /// <summary>
        /// The backing field is shared with the class's other parts; notification is raised only on
        /// change.
        /// </summary>
        public bool SoloModeEnabled
        {
            get { return _soloModeEnabled; }
            set
            {
                if (_soloModeEnabled != value)
                {
                    _soloModeEnabled = value;
                    OnPropertyChanged("SoloModeEnabled");
                }
            }
        }
        /// <summary>
        /// Raises PropertyChanged on every assignment, even when the same player is assigned again.
        /// </summary>
        public IPlayer TimelinePlayer
        {
            get { return _timelinePlayer; }
            set
            {
                _timelinePlayer = value;
                OnPropertyChanged("TimelinePlayer");
            }
        }
        #endregion Timeline Player

        #region Zoom related
        /// <summary>
        /// Left edge of the visible timeline window, clamped by the setter.
        /// </summary>
        public double VisibleStartTime
        {
            get
            {
                return _visibleStartTime;
            }
            // The start is clamped so the window stays inside the timeline. With length 300, span
            // 120, start 0 and value 250, it becomes min(180, 250) = 180. When the length is not
            // greater than the span, only the lower bound applies, so -5 becomes 0.
            set
            {
                /** Timeline scrollbar thumb becomes tiny while moving for a long duration >1 hour for 15 tracks
                * Earlier the _timelineEnd value was greater then the VisibleTimeSpan which in some cases was giving negative values.
                * Hence checking if the timeline length is greater than the visible timespan, if so subtracting  
                **/
                double dValue = TimelineLength > VisibleTimespan ?
                    Math.Min((TimelineLength - VisibleTimespan), Math.Max(TimelineStart, value)) : Math.Max(TimelineStart, value);
                if (_visibleStartTime != dValue)
                {
                    _visibleStartTime = dValue;
                    OnPropertyChanged("VisibleStartTime");
                }
            }
        }

        /// <summary>
        /// Width of the visible window, in the same time units as VisibleStartTime.
        /// </summary>
        public double VisibleTimespan
        {
            get
            {
                return _visibleTimespan;
            }
            // The span is at least 1, and at most MAXTIMELINEZOOMOUT minus the current start when
            // that difference is positive.
            set
            {
                double dValue = (MAXTIMELINEZOOMOUT - VisibleStartTime) > 0 ?
                    Math.Min((MAXTIMELINEZOOMOUT - VisibleStartTime), Math.Max(1, value)) : Math.Max(1, value);
                if (_visibleTimespan != dValue)
                {
                    _visibleTimespan = dValue;

                    // The visible end is recalculated before the start is reclamped, since both
                    // depend on the new span.
                    UpdateTimelineVisibleEnd();

                    // Assigning the start to itself runs its clamp again with the new span. With
                    // length 300 and start 180, widening the span to 200 moves the start to
                    // min(100, 180) = 100.
                    VisibleStartTime = VisibleStartTime;
                    OnPropertyChanged("VisibleTimespan");
                }
            }
        }
        #endregion Zoom related

        #region MarkIn MarkOut related.
        /// <summary>
        /// Any change also raises notifications for the soft mark in and mark out visibility
        /// properties.
        /// </summary>
        public bool MarkInState
        {
            get
            {
                return _markInState;
            }
            set
            {
                if (_markInState != value)
                {
                    _markInState = value;
                    OnPropertyChanged("MarkInState");
                    OnPropertyChanged("SoftMarkInVis");
                    OnPropertyChanged("SoftMarkOutVis");
                }
            }
        }
        /// <summary>
        /// Mark in position on the timeline; the setter aligns it and notifies dependent
        /// properties.
        /// </summary>
        public double MarkIn
        {
            get
            {
                return _markIn;
            }
            // A numeric value is aligned with GetAlignTime first, and isMarkInMode is set only
            // when the aligned value differs from the stored one. A NaN value is stored as is.
            set
            {
                if (!double.IsNaN(value))
                {
                    value = GetAlignTime(value);
                    if (_markIn != value)
                    {
                        _markIn = value;
                        isMarkInMode = true;
                    }
                }
                else if (!double.IsNaN(_markOut) && value > _markOut)
                    _markIn = _markOut;
                else
                    _markIn = value;

                #region Timeline edit point disappears when single edit point is at 00:00:00:00 and you set a mark in or out.
                // Store the value when a mark in is set.
                curMarkIn = _markIn;
                #endregion

                // These notifications are raised on every assignment, including when the aligned
                // value is unchanged, so views bound to the soft mark properties refresh each
                // time.
                OnPropertyChanged("MarkIn");
                OnPropertyChanged("SoftMarkOut");
                OnPropertyChanged("SoftMarkInVis");
                OnPropertyChanged("SoftMarkOutVis");
            }
        }
        #endregion MarkIn MarkOut related.

        #endregion Public Properties
    }
}
