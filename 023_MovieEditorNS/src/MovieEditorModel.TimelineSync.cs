/*
 * Keeps the movie editor's players, sub-editors and navigator in step with the timeline model by
 * acting on the property name carried in each change notification it raises. The central handler
 * switches on that name and pushes the timeline's new value (scrubber time, video format, edit
 * mode, time range) into whichever dependent models exist, skipping those that are null. Helpers
 * choose the player's seek-monitor and simulate flags from the current edit mode, apply solo
 * settings, move the scrubber along with its dependents, and rebind timeline, storyline and
 * chapter list when the document or sequence changes. The _isInitializingMetadata flag, raised for
 * the duration of SwitchSequence, keeps the VideoFormat and VisibleTimespan cases from writing
 * back while metadata is being restored.
 */
using Braveren.AppFramework;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using System.ComponentModel;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MovieEditorNS {
    public partial class MovieEditorModel : EditorModel, IMovieEditorModel, IPublicInterface, INestedObjectEditorHost, IFeatureService, IExporting, IStuffInsert, ITitleInsert {

        /// <summary>
        /// React to the changes in the timeline model properties and sync the changes 
        /// into the other parts of the system (e.g. media editor, player)
        /// </summary>
        private void OnTimelineModelPropertyChanged(object sender, PropertyChangedEventArgs e) {
            // Names that match no case are ignored. Several cases (RotateLeft, EditColor,
            // StopPlayer, SwitchToEditor) are command names rather than stored values, so the
            // timeline model also uses this event to ask the editor to act.
            switch (e.PropertyName) {
                
                // The timeline's EditMode is copied into the media editor's sequence edit mode.
                // Nothing happens if the media editor model has not been created yet.
                case "SmartEditingMode":
                    if (_timelineMediaEditorModel != null) {
                        _timelineMediaEditorModel.SequenceEditMode = _timelineModel.EditMode;
                    }
                    break;

                // Only the player is repositioned here, to the current scrubber time. No other
                // model is touched.
                case "RequireSeek":
                    SetPlayerPos(TimelineModel.ScrubberTime);
                    break;

                // One scrubber move fans out in a fixed order: storyline, viewer mode, main
                // player, media/title/mask editors, fish eye, panorama, color grade and PAZ
                // players, then pip items and pivot point, which are refreshed after every
                // position has been set.
                case "ScrubberTime":
                    if (IsStorylineActive) {
                        StorylineModel.ScrubberTime = TimelineModel.ScrubberTime;
                    }
                    // Scrubbing forces the timeline view, but the ColorGrade and
                    // PixieReceivingScrubbingMode views are kept, because those modes show their
                    // own scrubbed content.
                    if (TimelineModel.IsScrubbing && ViewerMode != PlayerBarViewModes.ColorGrade && 
                        ViewerMode != PlayerBarViewModes.PixieReceivingScrubbingMode) {
                        ViewerMode = PlayerBarViewModes.Timeline;
                    }
                    // in insert mode we need to update the player even if we are currently playing, as the
                    // player may play a different clip (left of right) depending on the insert position
                    if (TimelineModel.IsScrubbing || TimelineModel.IsInsertMode) {
                        // When neither scrubbing nor in insert mode, the main player is not
                        // repositioned from here, so ordinary playback is left undisturbed.
                        SetPlayerPos(TimelineModel.ScrubberTime);
                    }
                    if (_timelineMediaEditorModel != null) {
                        // The media editor follows the scrubber on every change, whether or not
                        // anything is playing.
                        _timelineMediaEditorModel.Position = TimelineModel.ScrubberTime;
                    }
                    // TitleEditorModel is used without a null check, so the tab model must already
                    // hold a title editor before scrubber notifications arrive.
                    _movieEditorTabModel.TitleEditorModel.Position = TimelineModel.ScrubberTime;

                    // if Mask Editor playing, let Mask Editor play
                    if (!MaskPreviewModel.IsPlaying) {
                        MaskPreviewModel.Position = TimelineModel.ScrubberTime;
                        _movieEditorTabModel.MaskEditorModel.Position = TimelineModel.ScrubberTime;
                    } else {
                        // While the mask editor plays, MaskPreviewModel.Position is left alone.
                        // Only the mask editor is informed, through SetPositionWhilePlaying with
                        // false, instead of having its Position assigned.
                        _movieEditorTabModel.MaskEditorModel.SetPositionWhilePlaying(TimelineModel.ScrubberTime, false);
                    }

                    // Fish eye follows only when both its player and the timeline player exist.
                    // Each of them must also either not be playing or the media editor must be
                    // scrubbing, so playback of either player keeps its position unless the user
                    // scrubs.
                    if (_fishEyeEditModel.M_Player.Player != null && TimelineModel.TimelinePlayer != null
                        && (_fishEyeEditModel.M_Player.Player.State != PlayerStates.Playing || TimelineMediaEditorModel.IsScrubbing)
                        && (TimelineModel.TimelinePlayer.State != PlayerStates.Playing || TimelineMediaEditorModel.IsScrubbing)) {
                        _fishEyeEditModel.CurPosition = TimelineModel.ScrubberTime;
                    }

                    //When change scrubber position, we need make sure the scrubber on the right clip on Panorama player.
                    if (_player != null) {
                        if ((ViewerMode == PlayerBarViewModes.PanoramaView || ViewerMode == PlayerBarViewModes.Panorama) &&
                            (_player.State != PanoramaStates.Playing || TimelineMediaEditorModel.IsScrubbing)) {
                            // The cast result is not null-checked, so TimelineModel must be the
                            // concrete TimelineModel type here.
                            var timelineModel = TimelineModel as TimelineModel;
                            if (timelineModel.SelectedClipList.Count > 0) {
                                ITrack track = timelineModel.Sequence.GetTrack(timelineModel.SelectedClipList[0].TrackIndex);
                                // Converts timeline time to source time of the first selected
                                // clip: subtract where the clip sits on the track, add its
                                // mark-in. Example: scrubber 12 s, rec-in 10 s, mark-in 3 s gives
                                // a seek to 5 s. Nothing is seeked when no clip is selected.
                                var position = TimelineModel.ScrubberTime - track.GetRecIn(timelineModel.SelectedClipList[0].ClipIndex)
                                               + track.GetMarkIn(timelineModel.SelectedClipList[0].ClipIndex);
                                _player.Seek(position);
                            }
                        }
                    }
                    //Same, we need make sure the scrubber on the right clip on ColorGradeModel.
                    if (_colorGradeModel != null && _isColorGradeAdded && ViewerMode == PlayerBarViewModes.ColorGrade) {
                        // Color grade follows only when the model exists, it has been added, and
                        // the viewer is in ColorGrade mode.
                        _colorGradeModel.Position = _timelineModel.ScrubberTime;
                    }
                    if (_pazPlayer != null) {
                        if ((ViewerMode == PlayerBarViewModes.PAZ || ViewerMode == PlayerBarViewModes.PAZView) &&
                            (_pazPlayer.State != PAZStates.Playing || TimelineMediaEditorModel.IsScrubbing)) {
                            var timelineModel = TimelineModel as TimelineModel;
                            if (timelineModel.SelectedClipList.Count > 0) {
                                ITrack track = timelineModel.Sequence.GetTrack(timelineModel.SelectedClipList[0].TrackIndex);
                                var position = TimelineModel.ScrubberTime - track.GetRecIn(timelineModel.SelectedClipList[0].ClipIndex)
                                               + track.GetMarkIn(timelineModel.SelectedClipList[0].ClipIndex);
                                // Uses the same rec-in/mark-in conversion as the panorama branch.
                                // Video sources seek the PAZ player directly. Without video, the
                                // no-video-source player is seeked only while scrubbing and only
                                // if it is already playing.
                                PAZPreviewModel pazPreviewModel = PAZPreviewModel as PAZPreviewModel;
                                if (pazPreviewModel.IsVideo) {
                                    _pazPlayer.Seek(position);
                                } else {
                                    if (TimelineMediaEditorModel.IsScrubbing && pazPreviewModel.NoVideoSourcePlayerModel.IsPlaying) {
                                        // The double position is converted to MTime for this
                                        // player's Seek, with false as its second argument.
                                        pazPreviewModel.NoVideoSourcePlayerModel.Player.Seek((MTime)position, false);
                                    }
                                }
                            }
                        }
                    }
                    //Same, we need make sure the scrubber on the right clip on Pip demo.
                    RefreshPipItems();
                    // Runs on every scrubber change, even when no panorama, PAZ or color grade
                    // player was updated above.
                    RefreshPivotPoint();
                    break;
                
                case "IsInsertMode":
                    if (TimelineModel.IsInsertMode) {
                        // Entering insert mode forces the timeline view. Leaving insert mode does
                        // not change the viewer mode.
                        ViewerMode = PlayerBarViewModes.Timeline;
                    }
                    break;

                case "IsScrubbing":
                    // update the state of the active player when the scrubbing state toggles
                    if (ActiveTimelinePreviewModel != null) {
                        // The active preview and the mask preview both receive the scrubbing
                        // state, in either direction.
                        ActiveTimelinePreviewModel.IsScrubbing = TimelineModel.IsScrubbing;
                    }
                    if (TimelineModel != null && MaskPreviewModel != null) {
                        MaskPreviewModel.IsScrubbing = TimelineModel.IsScrubbing;
                    }
                    if (TimelineModel.IsScrubbing) {
                        // The seek monitor is recomputed only when scrubbing starts. When it ends,
                        // the last settings stay on the player until the next AdjustPlayerTrimMode
                        // call.
                        AdjustPlayerTrimMode();
                    }
                    break;
                
                case "IsAudioScrubbing":
                    // The seek monitor is recomputed first so that its SM_SeekAudio flag matches
                    // the new audio-scrubbing state. Then the preview model is told, on both
                    // turning on and turning off.
                    AdjustPlayerTrimMode();
                    if (ActiveTimelinePreviewModel != null) {
                        ActiveTimelinePreviewModel.IsAudioScrubbing = TimelineModel.IsAudioScrubbing;
                    }
                    break;
                
                case "VideoFormat":
                    if (ActiveTimelinePreviewModel != null) {
                        // The new format is pushed into every format-dependent model that exists.
                        ActiveTimelinePreviewModel.VideoFormat = TimelineModel.VideoFormat;
                    }
                    if (PanoramaSubModel != null) {
                        PanoramaSubModel.VideoFormat = TimelineModel.VideoFormat;
                    }
                    if (_seamlessTransitionModel != null) {
                        _seamlessTransitionModel.VideoFormat = TimelineModel.VideoFormat;
                    }
                    // make sure we don't interfere with the metadata initialization
                    if (_timelineMediaEditorModel != null && !_isInitializingMetadata) {
                        // Media and title editors are skipped while metadata is being restored.
                        // The preset size list is refreshed after the format is assigned, so it
                        // reflects the new format.
                        _timelineMediaEditorModel.VideoFormat = TimelineModel.VideoFormat;
                        _timelineMediaEditorModel.SetPresetSizeCombobox();
                    }
                    if (_movieEditorTabModel.TitleEditorModel != null && !_isInitializingMetadata) {
                        _movieEditorTabModel.TitleEditorModel.VideoFormat = TimelineModel.VideoFormat;
                    }
                    // The notification is re-raised on this model so its own listeners see the
                    // change after all sub-models are updated.
                    OnPropertyChanged("VideoFormat");
                    break;

                case "IsTrimMode":
                    IsTrimMode = TimelineModel.IsTrimMode;
                    break;

                case "IsTFPMode":
                    // only relevant for a timeline
                    if (TimelineModel != null) {
                        // The null check guards only the property. The cast still assumes the
                        // concrete TimelineModel type.
                        IsTFPMode = ((TimelineModel as TimelineModel).IsTFPMode);
                    }
                    break;

                case "IsRefreshMode":
                    // The value is inverted rather than copied, so each notification flips this
                    // model's IsRefreshMode whatever the timeline's own value is.
                    IsRefreshMode = !IsRefreshMode;
                    break;

                case "TimelineEditModes":
                    {
                        // The seek monitor is computed from the new mode before any reset. For
                        // DualRollingEditWithCursor this applies SM_RightTrim, and then the
                        // timeline's mode is set back to none.
                        AdjustPlayerTrimMode();
                        if (TimelineModel.TimelineEditModes == TimelineEditModes.DualRollingEditWithCursor) {
                            TimelineModel.TimelineEditModes = TimelineEditModes.none;
                        }
                        break;
                    }
                    
                case "TimelineStart":
                case "SequenceEnd":
                    // only needed in MovieEditorModel as that one holds a timeline instance and a preview model instance
                    if (ActiveTimelinePreviewModel != null) {
                        // Start and end are copied together, so the preview range stays consistent
                        // whichever of the two names triggered the update.
                        ActiveTimelinePreviewModel.StartPos = TimelineModel.TimelineStart;
                        ActiveTimelinePreviewModel.EndPos = TimelineModel.SequenceEnd;
                    }
                    break;

                case "Sequence":
                    // the sequence of the timeline model has changed, sync navigator with current time range
                    if (NavigatorModel != null) {
                        // The navigator takes the timeline's start and total length, not its
                        // visible span.
                        NavigatorModel.NavigatorStartTime = TimelineModel.TimelineStart;
                        NavigatorModel.NavigatorTimespan = TimelineModel.TimelineLength;
                    }
                    break;
                
                case "PipEditMode":
                    // Panorama view updating is switched off before the pip items are refreshed
                    // for the new edit mode.
                    UpdatePanoramaView = false;
                    RefreshPipItems();
                    OnPropertyChanged("PipEditMode");
                    break;
                
                case "Add360":
                    // Adding a 360 clip turns on dual mode and opens the Editor tab. The Panorama
                    // effect page is selected only if the media editor exists.
                    IsDualMode = true;
                    UpdatePanoramaView = true;
                    _movieEditorTabModel.CurTab = CurTabType.Editor;
                    if (_timelineMediaEditorModel != null) {
                        _timelineMediaEditorModel.CurEditEffect = TimelineMediaEditorModel.CurEditEffectType.Panorama;
                    }
                    OnPropertyChanged("Add360");
                    break;
                
                case "Remove360":
                    // Removing a 360 clip requests a panorama view update and turns dual mode off.
                    UpdatePanoramaView = true;
                    IsDualMode = false;
                    break;
                
                case "UpdatePanoramaView":
                    UpdatePanoramaView = true;
                    break;
                
                case "CheckPanoramaView":
                    if (CheckPanoramaView) {
                        // The request flag is cleared first, so each request is handled once.
                        // Unless exactly one panorama clip exists (a null list counts as none), a
                        // panorama viewer falls back to the timeline view.
                        CheckPanoramaView = false;
                        var panoramaInfos = GetPanoramaClips();
                        if (panoramaInfos == null || panoramaInfos.Count != 1) {
                            if (ViewerMode == PlayerBarViewModes.Panorama || ViewerMode == PlayerBarViewModes.PanoramaView) {
                                ViewerMode = PlayerBarViewModes.Timeline;
                            }
                        }
                    }
                    break;
                
                case "StopPlayer":
                    if (PanoramaSubModel != null) {
                        // The sub-model checks decide whether the matching preview model is
                        // stopped.
                        PanoramaPreviewModel.Stop();
                    }
                    if (PAZSubModel != null) {
                        PAZPreviewModel.Stop();
                    }
                    break;
                
                case "SoloMode":
                case "SoloModeEnabled":
                    // Both names lead to the same solo recomputation from the timeline's current
                    // settings.
                    UpdateSolo();
                    break;
                
                case "TimelineEditTool":
                    (_tfpEditorModel as TFPEditorModel).TimelineEditTool = (_timelineModel as TimelineModel).TimelineEditTool;
                    (_tfpEditorModel as TFPEditorModel).Update();
                    break;
                
                case "EditColor":
                    // Each Edit* case opens the Editor tab even without a media editor, and
                    // selects the matching effect page only when the media editor exists.
                    _movieEditorTabModel.CurTab = CurTabType.Editor;
                    if (_timelineMediaEditorModel != null) {
                        _timelineMediaEditorModel.CurEditEffect = TimelineMediaEditorModel.CurEditEffectType.Color;
                    }
                    break;
                
                case "EditSpeed":
                    _movieEditorTabModel.CurTab = CurTabType.Editor;
                    if (_timelineMediaEditorModel != null) {
                        _timelineMediaEditorModel.CurEditEffect = TimelineMediaEditorModel.CurEditEffectType.TimeRemapping;
                    }
                    break;
                
                case "EditCorrections":
                    _movieEditorTabModel.CurTab = CurTabType.Editor;
                    if (_timelineMediaEditorModel != null) {
                        _timelineMediaEditorModel.CurEditEffect = TimelineMediaEditorModel.CurEditEffectType.Corrections;
                    }
                    break;
                
                case "EditProperty":
                    _movieEditorTabModel.CurTab = CurTabType.Editor;
                    if (_timelineMediaEditorModel != null) {
                        _timelineMediaEditorModel.CurEditEffect = TimelineMediaEditorModel.CurEditEffectType.Property;
                    }
                    break;
                
                case "SwitchToEditor":
                    _movieEditorTabModel.CurTab = CurTabType.Editor;
                    break;
                
                case "FrameLength":
                    // The cast assumes the concrete TimelineModel, and _fishEyeEditModel must
                    // exist.
                    _fishEyeEditModel.Keyframes.FrameLength = (TimelineModel as TimelineModel).FrameLength;
                    break;
                
                case "SelectedEffectTrack":
                    // The desktop service is not null-checked. The Editor tab is opened unless the
                    // current desktop editor is an IDVDEditorModel.
                    var desktop = PublicInterface.Get<IDesktop>();
                    if ((desktop.CurrentEditor as IDVDEditorModel) == null) {
                        _movieEditorTabModel.CurTab = CurTabType.Editor;
                    }
                    break;
                
                case "VisibleTimespan":
                    // save visible timespan for next time
                    if (_currentData != null && !_isInitializingMetadata) {
                        // Skipped while metadata is restored, so the saved value is not
                        // overwritten by intermediate changes during sequence switching.
                        _currentData.VisibleTimespan = _timelineModel.VisibleTimespan;
                    }
                    break;
                
                case "TryOpenTitler":
                    MovieEditorTabModel.CurTab = CurTabType.Title;
                    break;
                
                case "RotateLeft":
                    // Left and right rotation differ only in the sign of the 90-degree step passed
                    // to Rotate.
                    Rotate(-90.0);
                    break;
                
                case "RotateRight":
                    Rotate(90.0);
                    break;
                
                case "PanAndZoom":
                    _movieEditorTabModel.CurTab = CurTabType.Editor;
                    if (_timelineMediaEditorModel != null) {
                        _timelineMediaEditorModel.CurEditEffect = TimelineMediaEditorModel.CurEditEffectType.PanAndZoom;
                    }
                    break;
                case "RefreshViewerMode":
                    // Only an unset viewer mode is replaced. Any mode already chosen is kept.
                    if (ViewerMode == PlayerBarViewModes.None) {
                        ViewerMode = PlayerBarViewModes.Timeline;
                    }
                    break;
            }

        }
        /// <summary>
        /// Update Solo by setting solo context on Player.
        /// </summary>
        private void UpdateSolo() {
            // Returns without changes when there is no preview player or no sequence, so solo is
            // applied later only through another SoloMode notification.
            if (_timelinePreviewModel?.M_Player == null || _timelinePreviewModel.M_Player.Player == null || Sequence == null) {
                return;
            }
            if ((_timelineModel as TimelineModel).SoloModeEnabled) {
                // When solo is enabled, the context is built on the main track's object id with
                // the second id left invalid, using the timeline's SoloMode.
                uint mainTrackIndex = Sequence.GetMainTrackIndex();
                ITrack mainTrack = Sequence.GetTrack(mainTrackIndex);
                _timelinePreviewModel.M_Player.Player.SetSolo(mainTrack.ObjectId, ID.InvalidId,
                    (_timelineModel as TimelineModel).SoloMode, true);
            } else {
                // When solo is disabled, both ids are invalid and the mode is None, which clears
                // any solo context.
                _timelinePreviewModel.M_Player.Player.SetSolo(ID.InvalidId, ID.InvalidId, SoloContextMode.None, true);
            }    
        }

        /// <summary>
        /// Adjust Player Trim Model to player once scrubber change.
        /// </summary>
        private void AdjustPlayerTrimMode() {
            // Starts from SM_Default and SM_ReSeekOnly. Each trim-like mode picks a base monitor
            // and ORs in SM_SeekAudio while audio scrubbing. Example: trimMove while audio
            // scrubbing yields SM_TrimAdjust | SM_SeekAudio.
            if (TimelineModel == null) return;

            eSeekMonitor seekMonitor = eSeekMonitor.SM_Default;
            eSimulateMode simulateMode = eSimulateMode.SM_ReSeekOnly;

            // Every path, including clipMoving, DualRollingEditWithCursor and default, leaves
            // simulateMode at SM_ReSeekOnly. Only the seek monitor differs between modes.
            switch (TimelineModel.TimelineEditModes) {
                case TimelineEditModes.trimRoll:
                    seekMonitor = eSeekMonitor.SM_Trim;
                    if (TimelineModel.IsAudioScrubbing) {
                        seekMonitor = eSeekMonitor.SM_Trim | eSeekMonitor.SM_SeekAudio;
                    }
                    simulateMode = eSimulateMode.SM_ReSeekOnly;
                    break;

                case TimelineEditModes.trimMove:
                    seekMonitor = eSeekMonitor.SM_TrimAdjust;
                    if (TimelineModel.IsAudioScrubbing) {
                        seekMonitor = eSeekMonitor.SM_TrimAdjust | eSeekMonitor.SM_SeekAudio;
                    }
                    simulateMode = eSimulateMode.SM_ReSeekOnly;
                    break;

                case TimelineEditModes.clipMoving:
                    seekMonitor = eSeekMonitor.SM_Trim;
                    if (TimelineModel.IsAudioScrubbing) {
                        seekMonitor = eSeekMonitor.SM_Trim | eSeekMonitor.SM_SeekAudio;
                    }
                    break;

                case TimelineEditModes.clipTrimming:
                    seekMonitor = eSeekMonitor.SM_RightTrim;
                    if (TimelineModel.IsAudioScrubbing) {
                        seekMonitor = eSeekMonitor.SM_RightTrim | eSeekMonitor.SM_SeekAudio;
                    }
                    simulateMode = eSimulateMode.SM_ReSeekOnly;
                    break;

                case TimelineEditModes.DualRollingEditWithCursor:
                    seekMonitor = eSeekMonitor.SM_RightTrim;
                    if (TimelineModel.IsAudioScrubbing) {
                        seekMonitor = eSeekMonitor.SM_RightTrim | eSeekMonitor.SM_SeekAudio;
                    }
                    break;

                default:
                    break;

            }


            // Without an active preview model the computed flags are dropped. They are recomputed
            // on the next scrubbing, audio-scrubbing or edit-mode change, or in InitPlayer.
            if (ActiveTimelinePreviewModel != null) {
                ActiveTimelinePreviewModel.SetSeekMonitor(seekMonitor);
                ActiveTimelinePreviewModel.SetSimulateMode(simulateMode);
            }
        }

        /// <summary>
        /// Reads through _timelineModel, so it requires a timeline model with a video format.
        /// </summary>
        public MTime FrameLength => _timelineModel.VideoFormat.FrameLength;

        public MTime OrigionSequenceDuration => _origionSequenceDuration;

        /// <summary>
        /// Unloads the player and then clears the reference, so later null checks on
        /// ActiveTimelinePreviewModel skip it.
        /// </summary>
        private void ClosePlayer() {
            if (ActiveTimelinePreviewModel != null) {
                ActiveTimelinePreviewModel.Unload();
                ActiveTimelinePreviewModel = null;
            }
        }

        /// <summary>
        /// Does nothing without a document. Otherwise viewers are stopped before the active preview
        /// model is switched.
        /// </summary>
        private void SetDocumentToPlayer() {
            if (Document != null) {
                StopActiveViewers(); // otherwise we crash when creating the player for a rendered clip
                SwitchActiveTimelinePreviewModel();
            }
        }

        /// <summary>
        /// Does nothing when the document yields no sequence. Derived editors can override how a
        /// document is loaded into a preview.
        /// </summary>
        protected virtual void OpenPlayerWithDocument(IPreviewMediaPlayerModel preview, IDocument document) {
            ISequence sequence = GetSequence(document);
            if (sequence != null) {
                // call SetClip here to make the player's IsEmpty flag work. Seek to the scrubber position, if
                // we have a timeline (may be null for the title editor)
                preview.SetClip(sequence, TimelineModel != null ? TimelineModel.ScrubberTime : 0.0);
            }
        }

        /// <summary>
        /// TimelineModel must be non-null. The scrubber time is read first, start and end bounds
        /// are opened to infinity, then the position is set, and trim settings are applied last.
        /// </summary>
        private void InitPlayer(IGenericPreviewModel previewModel) {
            double position = TimelineModel.ScrubberTime;
            previewModel.SetPlayerStart(MTime.MInfinity);
            previewModel.SetPlayerEnd(MTime.PInfinity);
            previewModel.Position = position;
            AdjustPlayerTrimMode();
        }

        /// <summary>
        /// move the scrubber, optionally adjust view and update player position to scrubber position
        /// </summary>
        private void MoveScrubber(MTime position, bool bMoveView) {
            // Unassigned, infinite or unchanged positions are ignored. This also keeps the
            // dependents below from being reset to the same time.
            if (!position.IsAssigned || position >= MTime.PInfinity || position <= MTime.MInfinity || position == TimelineModel.ScrubberTime) {
                return;
            }

            TimelineModel.ScrubberTime = position;
            // The panorama player is positioned right after the scrubber. Media and title editors
            // follow only when the timeline is not playing.
            SetPanoramaPlayerPos(position, true);
            if (!_timelinePreviewModel.IsPlaying && _timelineMediaEditorModel != null) {
                _timelineMediaEditorModel.Position = position;
            }
            // The mask preview moves only when neither the timeline nor the mask preview is
            // playing, and only if its position differs.
            if (MaskPreviewModel.Position != position && !_timelinePreviewModel.IsPlaying && !MaskPreviewModel.IsPlaying) {
                MaskPreviewModel.Position = position;
            }
            if (_movieEditorTabModel.TitleEditorModel.Position != position && !_timelinePreviewModel.IsPlaying) {
                _movieEditorTabModel.TitleEditorModel.Position = position;
            }
            
            // The view is scrolled only on request, and the storyline view is scrolled as well
            // when it is active.
            if (bMoveView) {
                TimelineModel.MoveView(position);
                if (IsStorylineActive) {
                    StorylineModel.MoveView(position);
                }
            }
        }

        /// <summary>
        /// sync the models when the document has been switched
        /// </summary>
        private void SwitchDocument() {
            // Without a document manager no model is rebound and used media is not refreshed.
            IDocumentManager documentManager = PublicInterface.Get<IDocumentManager>();
            if (documentManager == null) {
                return;
            }
            if (TimelineModel != null) {
                // Each model gets the manager's document for the current id, or null when there is
                // no current document.
                TimelineModel.Document = (Document != null) ? documentManager.GetDocument(Document.DocumentId) : null;
            }
            if (StorylineModel != null) {
                StorylineModel.Document = (Document != null) ? documentManager.GetDocument(Document.DocumentId) : null;
            }
            if (ChapterListModel != null) {
                ChapterListModel.Document = (Document != null) ? documentManager.GetDocument(Document.DocumentId) : null;
            }
            // The recorded document version is set to uint.MaxValue before used media is
            // refreshed.
            _initialDocumentVersion = uint.MaxValue;
            RefreshUsedMedia();
        }


        /// <summary>
        /// sync models when the edited sequence has changed
        /// </summary>
        private void SwitchSequence() {
            // Order matters: old navigation is saved before the new metadata is restored, and the
            // models are rebound only after that, so the restored metadata is in place when their
            // sequence properties are set.
            _isInitializingMetadata = true; // make sure that errors during initialization are not saved again (overwriting good data)

            if (Sequence == null) {
                DefineCustomSequenceId(null); // otherwise we cannot open a timeline or a storyline even if the document is valid
            }

            SaveNavigationSettings(); // save old navigation settings of last sequence that is being edited

            RestoreMetadata(); // restore metadata of the new sequence

            if (TimelineModel != null) {
                // The timeline sequence comes from its own document. The smart button mode follows
                // the timeline, and pip editing is reset to None for the new sequence.
                TimelineModel.Sequence = (TimelineModel.Document != null) ? GetSequence(TimelineModel.Document) : null;
                SmartButtonMode = TimelineModel.SmartEditingMode;
                TimelineModel.PipEditMode = PipEditMode.None;
            }
            if (StorylineModel != null) {
                if (StorylineModel.Document != null) {
                    // The storyline document is refreshed before its sequence is read, so the
                    // sequence comes from the current document state.
                    StorylineModel.Document.Refresh();
                }
                StorylineModel.Sequence = (StorylineModel.Document != null) ? GetSequence(StorylineModel.Document) : null;
            }

            if (PAZPreviewModel != null) {
                // The PAZ models take this model's Sequence directly rather than reading it from a
                // document.
                PAZPreviewModel.Sequence = Sequence;
            }
            if (PAZSubModel != null) {
                PAZSubModel.Sequence = Sequence;
            }

            // Cleared only after all rebinding, so the VideoFormat and VisibleTimespan cases
            // triggered during rebinding are suppressed.
            _isInitializingMetadata = false;
        }

        /// <summary>
        /// if true, do not save document changes or metadata; this happens after main window is closed, as some submodels might still need the document
        /// </summary>
        public bool DoNotSave { get; set; }

        /// <summary>
        /// returns true when no media has been added to the timeline
        /// </summary>
        private bool IsEmptyDocument => TimelineModel.SequenceEnd == 0.0;

    }
}
