/*
 * Implements timeline keyboard selection, zooming of the visible time range, jumping to a selected
 * clip's source, reactions to finished sequence commands, and a group of edit-action handlers for
 * splitting clips, disbanding, deleting effects, resetting corrections, adding rotation effects,
 * applying presets, ducking and effect keyframes. Zoom requests flow from
 * ZoomInCommand/ZoomOutCommand through ExecuteZoomStep, Zoom(fact), Zoom(fact, anchor) and the
 * zoom calculator into SetViewRange, which alone writes the visible start and span. Most edit
 * handlers follow one order: create a command, give it the sequence and edit mode, fill its
 * targets, then call ExecuteCommand with an apply flag and testOnly, copying the result into
 * CanDo. Several handlers return SuccessResult at once for a Release action.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Input;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;
using ICommand = System.Windows.Input.ICommand;
using SourceCategories = Braveren.TaltaNia.SourceCategories;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public partial class TimelineModel : SequenceModel, IVolumeOperator, IResolutionSettings
    {
        /// <summary>
        /// Handles the shift-plus-right-arrow gesture: in TFP mode it nudges the current clip or
        /// rolling edit 10 frames later, otherwise it grows or shrinks the clip selection range by
        /// one clip.
        /// </summary>
        private void ExecuteShiftRightSelect(object parameter)
        {
            if (IsTFPMode)
            {
                uint videoIndex = 0;
                // videoIndex is passed by reference for the call to fill in; a track index of
                // UInt32.MaxValue means no selected clip was found.
                uint trackIndex = GetCurSelecteClipTrackIndex(ref videoIndex);
                IMovieEditorModel movieEditorModel = FindParentModel(typeof(IMovieEditorModel)) as IMovieEditorModel;
                // Normal and Trim tools move the clip, Rolling moves a rolling edit point, and any
                // other tool does nothing.
                if (TimelineEditTool == TimelineEditTools.Normal || TimelineEditTool == TimelineEditTools.Trim)
                {
                    if (trackIndex != UInt32.MaxValue)
                    {
                        // Commits a move that keeps the clip on its own track and shifts it by 10
                        // frame lengths. With a 40 ms frame, for example, that is a 400 ms shift.
                        DoEditAction(
                        EditActions.Move,
                        EditActionType.Commit,
                        new EditActionParameterClipMove(
                                                          fromTrackIndex: trackIndex,
                                                          toTrackIndex: trackIndex,
                                                          fromTime: 0,
                                                          toTime: (MTime)10 * this.VideoFormat.FrameLength,
                        noMove: false));
                    }

                }
                else if (TimelineEditTool == TimelineEditTools.Rolling)
                {
                    // The rolling target (track, clip and rolling type) comes from the TFP editor,
                    // not from the selected clip, so the parent movie editor and its TFP editor
                    // must both be present.
                    if (movieEditorModel != null && movieEditorModel.TFPEditorModel != null)
                    {
                        TFPEditorModel tFPEditorModel = movieEditorModel.TFPEditorModel as TFPEditorModel;
                        // Commits a rolling trim to the right of 10 frame lengths, the same
                        // distance used for the move above.
                        DoEditAction(
                       EditActions.RollingTrimRight,
                       EditActionType.Commit,
                       new EditActionParameterRolling(trackIndex: tFPEditorModel.CurRollingTrackIndex, clipIndex: tFPEditorModel.CurRollingClipIndex, rollingType: tFPEditorModel.CurRollingType,
                       tShift: (MTime)10 * this.VideoFormat.FrameLength));
                    }
                }
                
            }
            else
            {
                string info = "ExecuteShiftRightSelect: " + this.isGainCurClip.ToString() + "\n";
                ResDebug.wPrintf(804, 30, info);
                // GetCurClip refreshes _curClip before the range is read; without a current clip
                // or a range the method returns with no change.
                GetCurClip();
                EditActionParameterSlectClipRange selectRange = GetShiftArrowSelectRange();
                if (selectRange == null || _curClip == null)
                {
                    return;
                }

                ITrack track = Sequence.GetTrack(_curClip.TrackIndex);

                if (track != null)
                {
                    int clipNum = (int)track.GetTrackLength();
                    // When the range starts before the current clip, the selection is first shrunk
                    // from the left, and only once the start reaches the current clip is the end
                    // extended. For example, with the current clip at index 3 and range 1..3 the
                    // start becomes 2; with range 3..4 on a track of 6 clips the end becomes 5.
                    if (selectRange.StartClipIndex < _curClip.ClipIndex)
                    {
                        selectRange.StartClipIndex = selectRange.StartClipIndex + 1;
                    }
                    else if (selectRange.EndClipIndex < clipNum - 1)
                    {
                        // The end stops at the last clip (clipNum - 1); at that point the range
                        // stays as it was but the select command still runs.
                        selectRange.EndClipIndex = selectRange.EndClipIndex + 1;
                    }
                    this.ExecuteSelectCommand(selectRange);
                    // Cleared after each successful shift so the next gesture is handled against
                    // the updated range.
                    this.isGainCurClip = false;
                }

                info = "ExecuteShiftRightSelect: " + this.isGainCurClip.ToString() + "\n";
                ResDebug.wPrintf(804, 30, info);

            }

        }

        /// <summary>
        /// Anchors the zoom at the scrubber when it lies inside the visible range, otherwise at the
        /// middle of it. For example, with start 1000, span 400 and scrubber 1600, the anchor is
        /// 1000 + 400 / 2 = 1200.
        /// </summary>
        public void Zoom(double fact)
        {
            bool scrubberInTimeline = ScrubberTime >= VisibleStartTime && ScrubberTime <= VisibleStartTime + VisibleTimespan;
            this.Zoom(fact, (MTime)(scrubberInTimeline ? ScrubberTime : VisibleStartTime + VisibleTimespan / 2));
        }

        /// <summary>
        /// Zooms by a factor around an anchor time; factors below 1 shorten the visible span and
        /// factors above 1 lengthen it.
        /// </summary>
        public void Zoom(double fact, MTime anchorPosition, bool bForceKeepAnchor = false)
        {
            // The view-state flags are set before the calculation and stay set even when the
            // calculator rejects the zoom.
            ScrollState = ViewChangeStates.Zoom | ViewChangeStates.KeepAnchor;

            // Clamps the anchor into the current visible range, so an anchor of 1700 with start
            // 1000 and span 400 becomes 1400.
            anchorPosition =
                (MTime)Math.Max(VisibleStartTime, Math.Min(VisibleStartTime + VisibleTimespan, anchorPosition));
            // Boundaries are set again on each zoom so the calculator always works from the
            // current TimelineStart.
            _zoomCalculator.SetBoundaries(TimelineStart, MAXTIMELINEZOOMOUT, 1);
            _zoomCalculator.PrepareZoom(VisibleStartTime, VisibleTimespan, anchorPosition, bForceKeepAnchor);
            double newVisibleStartTime, newVisibleTimespan;
            // The view changes only when the calculator reports success, and then only if
            // SetViewRange accepts the new values.
            if (_zoomCalculator.ZoomByFactor(fact, out newVisibleStartTime, out newVisibleTimespan))
            {
                SetViewRange(newVisibleStartTime, newVisibleTimespan);
            }
        }

        /// <summary>
        /// Sets the visible start and span together and reports whether they were accepted. The
        /// span must be at least 1, the start at least TimelineStart, and start plus span no more
        /// than MAXTIMELINEZOOMOUT; otherwise nothing changes and false is returned.
        /// </summary>
        public bool SetViewRange(double visibleStartTime, double visibleTimespan)
        {
            if (visibleTimespan < 1 || visibleTimespan > MAXTIMELINEZOOMOUT - visibleStartTime ||
                visibleStartTime < TimelineStart || visibleStartTime > MAXTIMELINEZOOMOUT - visibleTimespan)
            {
                return false;
            }

            // Change checks are made before the backing fields are written, since both properties
            // read those fields.
            bool isStartTimeChanging = VisibleStartTime != visibleStartTime;
            bool isTimespanChanging = VisibleTimespan != visibleTimespan;
            // Both fields are written before any notification so that handlers of either event see
            // a consistent range.
            _visibleStartTime = visibleStartTime;
            _visibleTimespan = visibleTimespan;
            // A property changed event is raised only for a value that actually changed, so an
            // unchanged range raises none and still returns true.
            if (isStartTimeChanging) OnPropertyChanged("VisibleStartTime");
            if (isTimespanChanging) OnPropertyChanged("VisibleTimespan");

            return true;
        }

        /// <summary>
        /// Chooses whether ExecuteZoomStep reshapes each step through
        /// ZoomCalculator.CalcLogViewportSizeDiff instead of using its fixed factor as is.
        /// </summary>
        public bool IsLogarithmicalZoomStepEnabled
        {
            get { return _isLogarithmicalZoomStepEnabled; }
            set
            {
                _isLogarithmicalZoomStepEnabled = value;
                this.OnPropertyChanged("IsLogarithmicalZoomStepEnabled");
            }
        }

        public ICommand ZoomInCommand { get { return _zoomInCommand; } }

        private void ExecuteZoomIn(object parameter)
        {
            // A factor of 0.5 halves the visible span, so 400 becomes 200.
            this.ExecuteZoomStep(1 / 2.0);
        }

        public ICommand ZoomOutCommand { get { return _zoomOutCommand; } }

        private void ExecuteZoomOut(object parameter)
        {
            // A factor of 2 doubles the visible span, so 400 becomes 800.
            this.ExecuteZoomStep(2);
        }

        /// <summary>
        /// Turns a fixed zoom step into a factor for Zoom, optionally reshaped by the logarithmic
        /// step calculation.
        /// </summary>
        private void ExecuteZoomStep(double factor)
        {
            if (IsLogarithmicalZoomStepEnabled)
            {
                // The linear change the step would make: with span 400 and factor 2 the change is
                // 400 * (2 - 1) = 400.
                double visibleTimespanDiff = (VisibleTimespan * (factor - 1));
                double actualVisibleTimespanDiff = ZoomCalculator.CalcLogViewportSizeDiff(VisibleTimespan,
                                                                                          visibleTimespanDiff,
                                                                                          TimelineLength,
                                                                                          timelineZoomInMax: 1,
                                                                                          timelineZoomOutMax: TimelineModel.MAXTIMELINEZOOMOUT);
                // Turns the reshaped change back into a factor; if the calculation returns 200 for
                // span 400, the factor becomes (400 + 200) / 400 = 1.5.
                factor = (VisibleTimespan + actualVisibleTimespanDiff) / VisibleTimespan;
            }
            Zoom(factor);
        }

        public ICommand FindSourceCommand { get { return _findSourceCommand; } }

        /// <summary>
        /// Navigates to the source of the first selected clip, searching tracks in index order and
        /// clips in index order within each track; only that one clip is used.
        /// </summary>
        private void ExecuteFindSource(object parameter)
        {
            if (Sequence != null)
            {
                // find first selected clip
                uint trackCount = Sequence.GetTrackCount();
                for (uint trackIndex = 0; trackIndex < trackCount; trackIndex++)
                {
                    ITrack track = Sequence.GetTrack(trackIndex);
                    uint clipCount = track.GetClipCount();
                    for (uint clipIndex = 0; clipIndex < clipCount; clipIndex++)
                    {
                        // The clip's media GUID and scene offset are passed so navigation can find
                        // both the source item and the position within it.
                        if (track.IsSelected(clipIndex))
                        {
                            // navigate to this clip
                            OnNavigateToDbGuid(SequenceHelper.GetClipMediaGuid(track, clipIndex),
                                               SequenceHelper.GetSceneOffset(track, clipIndex));
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reacts to finished sequence commands; the branches form an else-if chain, so each
        /// command is handled by at most one of them.
        /// </summary>
        protected override void OnCommandExecuted(object sender, CommandExecutedEventArgs e)
        {
            ICommandInfo commandInfo = e.CustomCommandInfo;
            // Only successful insert commands count, and only while executing or redoing; undo of
            // an insert is ignored here.
            if ((commandInfo.CommandType == typeof(ISequenceStuffInsertCommand) || commandInfo.CommandType == typeof(ISequenceInsertCommand)) && commandInfo.Success)
            {
                if (commandInfo.ExecutionMode == CommandExecutionMode.Executing || commandInfo.ExecutionMode == CommandExecutionMode.ReDo)
                {
                    OnSequenceSourceInserted(commandInfo as ISequenceInsertCommandInfo);
                }
            }
            else if (commandInfo.CommandType == typeof(Braveren.TaltaNia.Commands.Sequence.ISequenceMoveSelectedCommand) && commandInfo.Success)
            {
                // Raised for every successful move-selected command regardless of its execution
                // mode.
                if (OnSelectedClipMove != null)
                    OnSelectedClipMove();
            }
            else if (commandInfo.UserData is CommandNofifyParameter)
            {
                // Reached only by commands that did not match the branches above, such as a failed
                // insert, whose UserData carries a CommandNofifyParameter.
                if (IgnoreTextTabChange != null)
                {
                    IgnoreTextTabChange(commandInfo.UserData as CommandNofifyParameter);
                }
            }
        }

        /// <summary>
        /// Keeps the clip list from the latest insert, replacing the one from any earlier insert.
        /// </summary>
        private void OnSequenceSourceInserted(ISequenceInsertCommandInfo info)
        {
            _insertedClips = info.InsertedClips;
        }

        /// <summary>
        /// Splits clips at the scrubber position through a slice command; on Commit it first checks
        /// the clips under that position and may ask the user or refuse.
        /// </summary>
        private IEditActionResult DoEditAction_slice(EditActionType actionType, bool testOnly)
        {
            if (actionType == EditActionType.Release)
            {
                return EditActionResultBase.SuccessResult;
            }
            IEditActionResult retVal = EditActionResultBase.ErrorResult;

            ISequenceSliceCommand command = CreateCommand<ISequenceSliceCommand>();

            // The scrubber time is aligned to the video frame length so the cut falls on a frame.
            MTime timePosition = new MTime(ScrubberTime).Align(VideoFormat.FrameLength);
            if (actionType == EditActionType.Commit)
            {
                bool isExistPAZKeyframe = false;
                bool isSoundStageExtEffectClip = false;
                uint trackCount = Sequence.GetTrackCount();
                // Both loops stop early once both flags are set, since a further match would
                // change neither.
                for (uint trackIndex = 0; trackIndex < trackCount && (!isExistPAZKeyframe || !isSoundStageExtEffectClip); ++trackIndex)
                {
                    var track = Sequence.GetTrack(trackIndex);
                    if (track != null)
                    {
                        uint clipCount = track.GetClipCount();
                        for (uint clipIndex = 0; clipIndex < clipCount && (!isExistPAZKeyframe || !isSoundStageExtEffectClip); ++clipIndex)
                        {
                            double clipStart = track.GetClipTime(clipIndex, 0);
                            double clipEnd = track.GetClipTime(clipIndex, (uint)1);
                            // Both clip ends are inclusive, so at a boundary both the clip ending
                            // and the clip starting there are checked.
                            if (timePosition >= clipStart && timePosition <= clipEnd)
                            {

                                // A pan-and-zoom formatter counts only when at least one of its
                                // parameters has keyframes enabled.
                                if (SequenceHelper.IsClipPanAndZoomAssignedAssigned(track, clipIndex))
                                {
                                    IOperatorProperty op = track.GetFormatterCustomProperty(clipIndex);

                                    if (op != null)
                                    {
                                        for (int pIndex = 0; pIndex < op.Parameters.Count; pIndex++)
                                        {
                                            if (op.Parameters[pIndex].KeyframesEnabled)
                                            {
                                                isExistPAZKeyframe = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                                // Once set by a matching clip, this flag stays set for the rest
                                // of the scan.
                                isSoundStageExtEffectClip |= SequenceHelper.IsSoundStageExtClip(Sequence, trackIndex, clipIndex);
                            }
                        }
                    }
                }
                // The dialog blocks until closed and only appears when a clip under the cut has
                // pan-and-zoom keyframes.
                if(isExistPAZKeyframe)
                {
                    var panAndZoomAskRemoveKeyframeDialog = new PanAndZoomAskRemoveKeyframeDialog();
                    panAndZoomAskRemoveKeyframeDialog.ShowDialog();
                    // Remove asks the command to drop the pan-and-zoom keyframes. Cancel cancels
                    // the split. Any other dialog result goes on with the split and keeps the
                    // keyframes.
                    if(panAndZoomAskRemoveKeyframeDialog.PanAndZoomAskRemoveKeyframeMode == PanAndZoomAskRemoveKeyframeEnum.Remove)
                    {
                        command.NeedRemovePAZKeyframe = true;
                    }
                    else if(panAndZoomAskRemoveKeyframeDialog.PanAndZoomAskRemoveKeyframeMode == PanAndZoomAskRemoveKeyframeEnum.Cancel)
                    {
                        return EditActionResultBase.ErrorResult;
                    }
                }
                // A clip matched by IsSoundStageExtClip under the cut stops the split with a modal
                // error and an error result, before the command is set up or run.
                if (isSoundStageExtEffectClip)
                {
                    IErrorHandler errorHandler = PublicInterface.Get<IErrorHandler>();
                    if (errorHandler != null)
                        errorHandler.ReportModalError(null, "SmartSound", StringTranslator.GetString("Desktop.MusicGenerator.RenderNeedsUI"), "SmartSound");

                    return retVal;
                }
            }
            // Apply, test and any remaining action types reach here; only Commit runs the checks
            // above.
            command.SetSequence(GetSequence());
            
            command.SetEditMode(EditMode);
            command.SetPosition(timePosition);
            // When a template document is being edited, the command is asked to filter keyframe
            // time offsets.
            command.IsNeedFilterkeyFrameTimeOffset = IsEditingTemplateDocument();
            // The second argument is true only for ApplyChange, so Commit and other types pass
            // false and differ only through testOnly.
            retVal.CanDo = ExecuteCommand(command, actionType == EditActionType.ApplyChange, testOnly);

            return retVal;
        }

        /// <summary>
        /// Disbands the selected items through a disband command, gated on the Nest feature of
        /// _pixie; with the feature off it returns an error result without creating a command.
        /// </summary>
        private IEditActionResult DoEditAction_disband(EditActionType actionType, bool testOnly)
        {
            IEditActionResult retVal = EditActionResultBase.ErrorResult;
            if (_pixie.IsFeatureEnabled(PixieFeatureenum.Nest) == false)
            {
                return retVal;
            }

            ISequenceDisbandSelectedCommand command = CreateCommand<ISequenceDisbandSelectedCommand>();
            command.SetSequence(GetSequence());
            command.SetEditMode(EditMode);
            retVal.CanDo = ExecuteCommand(command, actionType == EditActionType.ApplyChange, testOnly);

            return retVal;
        }

        /// <summary>
        /// Returns false when there is no sequence, so callers need no separate null check.
        /// </summary>
        private bool IsTrackSourceCategoriesVirtual(uint trackIndex)
        {
            return Sequence != null &&
                   Sequence.GetTrackSourceCategories(trackIndex) == SourceCategories.Virtual;
        }

        /// <summary>
        /// Deletes an effect, routing panorama deletions and virtual-track deletions to their own
        /// handlers and handling the rest with a track effect delete command.
        /// </summary>
        private IEditActionResult DoEditAction_effectDelete(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
        {
            if (actionType == EditActionType.Release)
            {
                return EditActionResultBase.SuccessResult;
            }
            IEditActionResult retVal = EditActionResultBase.ErrorResult;
            EditActionParameterEffectDelete deleteParameter = parameter as EditActionParameterEffectDelete;
            EditActionParameterPanoramaEffectDelete panoramaEffectDelete = parameter as EditActionParameterPanoramaEffectDelete;
            ResDebug.wPrintf(RD.User, RD.EditAction, "DoEditAction_effectDelete: actionType: " + actionType.ToString() + "\n");
            if (panoramaEffectDelete != null)
            {
                // The panorama check comes first, so a panorama parameter never reaches the
                // virtual-track check.
                return DoEditAction_panoramaEffectDelect(actionType, parameter, testOnly);
            }
            else
            {
                // Effects on tracks whose source category is Virtual are deleted through the
                // extern effect path instead of the track effect command.
                if (IsTrackSourceCategoriesVirtual(deleteParameter.TrackIndex))
                {
                    return DoEditAction_externEffectDeleteVirtualTrack(actionType, parameter, testOnly);
                }
            }

            var command = CreateCommand<IDeleteTrackEffectCommand>();
            command.SetSequence(GetSequence());
            command.SetEditMode(EditMode);
            command.TrackIndex = deleteParameter.TrackIndex;
            command.Position = deleteParameter.Pos;
            // Without a clip index the command gets only the track and position.
            if (deleteParameter.ClipIndex != null)
            {
                command.ClipIndex = deleteParameter.ClipIndex.Value;
            }
            retVal.CanDo = ExecuteCommand(command, actionType == EditActionType.ApplyChange, testOnly);

            return retVal;
        }

        /// <summary>
        /// Resets all corrections of one clip, addressing the command by the clip's source ID
        /// instead of by track and clip index.
        /// </summary>
        private IEditActionResult DoEditAction_deleteAllCorrections(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
        {
            if (actionType == EditActionType.Release)
            {
                return EditActionResultBase.SuccessResult;
            }
            IResetSourceCorrectionsCommand command;
            IEditActionResult retVal = EditActionResultBase.ErrorResult;
            EditActionParameterTrackClipIndex edit = parameter as EditActionParameterTrackClipIndex;
            ITrack track = Sequence.GetTrack(edit.TrackIndex);
            command = CreateCommand<IResetSourceCorrectionsCommand>();
            // The source ID is read from the track at the time of the call, so the indices must
            // refer to the current sequence layout.
            command.SourceId = track.GetClipId((uint)edit.ClipIndex);
            retVal.CanDo = ExecuteCommand(command, actionType == EditActionType.ApplyChange, testOnly);

            return retVal;
        }

        /// <summary>
        /// Adds a rotation effect to each listed clip that does not already have one, in a single
        /// add-effect command.
        /// </summary>
        private IEditActionResult DoEditAction_AddRotationEffect(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
        {
            var command = CreateCommand<IAddTrackEffectCommand>();
            EditActionParameterTrackClipIndexList addEffect = parameter as EditActionParameterTrackClipIndexList;
            // TrackIndices and ClipIndices are read as parallel lists, entry i of each naming one
            // clip.
            for (int i = 0; i < addEffect.TrackIndices.Count; ++i)
            {
                var track = Sequence.GetTrack(addEffect.TrackIndices[i]);
                if (track != null)
                {
                    var effectCollection = track.GetClipEffects(addEffect.ClipIndices[i]);
                    bool isExist = false;
                    if (effectCollection != null)
                    {
                        for (int j = 0; j < effectCollection.Count; ++j)
                        {
                            // A clip is skipped when any of its effects has this operator GUID,
                            // the same one later inserted.
                            if (effectCollection[j].GetProperty(effectCollection[j].Categories).ID.Operator.Equals(new Guid("{8a8c3277-8305-464c-8ef8-579fbd725580}")))   // RotatePlaneEffectID
                            {
                                isExist = true;
                                break;
                            }
                        }
                    }
                    if (!isExist)
                    {
                        command.AddClipIndex(addEffect.ClipIndices[i]);
                        command.AddTrackIndex(addEffect.TrackIndices[i]);
                    }
                }
            }
            command.SetSequence(GetSequence());
            command.SetEditMode(EditMode);

            var movieEffectsCategory = new Guid("{de43a45f-212e-41fe-8ffb-0f0203d79579}");
            var rotatePlaneEffectID = new Guid("{8a8c3277-8305-464c-8ef8-579fbd725580}");
            var avERotatePlaneOpVersion = new Guid("{77a462ea-5ec3-43e2-b92b-acfcb8e411e4}");
            // The operator is inserted at position 0 of each queued clip's effect list.
            command.AddInsertInfo(new OperatorId(movieEffectsCategory, rotatePlaneEffectID, avERotatePlaneOpVersion), 0);
            // Runs at once with false for both flags, whatever actionType and testOnly are, and
            // the result is SuccessResult whether or not any clip was queued.
            ExecuteCommand(command, false, false);

            return EditActionResultBase.SuccessResult;
        }

        /// <summary>
        /// Applies a preset to each effect on the clip whose operator ID equals EffectGuid, one
        /// preset command per matching effect.
        /// </summary>
        private IEditActionResult DoEditAction_EffectApplyPreset(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
        {
            EditActionParameterEffectApplyPreset edit = parameter as EditActionParameterEffectApplyPreset;
            if (edit == null)
            {
                return EditActionResultBase.ErrorResult;
            }
            ITrack track = Sequence.GetTrack(edit.TrackIndex);
            if (track == null)
            {
                return EditActionResultBase.ErrorResult;
            }
            var e = track.GetClipEffects(edit.ClipIndex);
            string presetFileName = edit.Preset;
            // No match means no command is run and the result is still SuccessResult.
            foreach (IEffect effect in e)
            {
                if (effect.GetProperty(effect.Categories).ID.Operator.Equals(edit.EffectGuid))
                {
                    IEffectPropertyPresetCommand command = CreateCommand<IEffectPropertyPresetCommand>();
                    command.EffectId = effect.ObjectId;
                    command.EffectDuration = track.GetDuration(edit.ClipIndex);
                    string presetName = null;
                    string defaultName = null;
                    // The preset is compared with translated labels, so the parameter must hold
                    // the same localized text; both the no-preset and the default label leave
                    // presetName null, and any other text is passed on as the preset name.
                    if (presetFileName != StringTranslator.GetString("Effect_NoPreset"))
                    {
                        if (presetFileName != StringTranslator.GetString("Effect_Default"))
                        {
                            presetName = presetFileName;
                        }
                        else
                        {
                            presetName = defaultName;
                        }
                    }
                    command.SetPresetName(presetName);
                    // Runs through CommandSequence directly, so ExecuteCommand and testOnly are
                    // not involved.
                    CommandSequence.Execute(command);
                }
            }
            return EditActionResultBase.SuccessResult;
        }

        /// <summary>
        /// Asks the user to confirm removing ducking, then runs a volume-key check command on the
        /// clip.
        /// </summary>
        private IEditActionResult DoEditAction_RemoveVolume(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
        {
            IEditActionResult retVal = EditActionResultBase.SuccessResult;
            EditActionParameterSelectIndex edit = parameter as EditActionParameterSelectIndex;
            if (edit == null)
            {
                return retVal;
            }

            string waringTitle = StringTranslator.GetString("warningCaption");
            string waringMessage = StringTranslator.GetString("Timeline.WarnRemoveDucking");
            // The warning is skipped in test mode so that test queries never open a dialog.
            if (!testOnly)
            {
                string dontAskAgainID = "RemoveDuckingWarning";
                MessageBoxResult dontAskResult = BraverenMessageBox.GetDontAskAgain(dontAskAgainID);
                // A stored don't-ask-again answer other than None skips the dialog; only None
                // shows it.
                if (dontAskResult == MessageBoxResult.None)
                {
                    MessageBoxResult userAnswer = BraverenMessageBox.Show(dontAskAgainID, MessageBoxResult.OK, waringMessage, waringTitle);
                    // Declining returns SuccessResult without running the command.
                    if (userAnswer != MessageBoxResult.OK)
                    {
                        return retVal;
                    }
                }
            }

            ISequenceCheckClipVolumeKeyExistCommand command = CreateCommand<ISequenceCheckClipVolumeKeyExistCommand>();
            command.SetSequence(GetSequence());
            command.SetEditMode(EditMode);
            command.TrackIndex = edit.TrackIndex;
            command.ClipIndex = (uint)edit.ClipIndex;
            // The apply flag is always false here, so only testOnly distinguishes test from real
            // runs.
            retVal.CanDo = ExecuteCommand(command, false, testOnly);

            return retVal;
        }

        /// <summary>
        /// Deletes keyframes of one effect either on every clip of a track or on a single clip,
        /// always returning SuccessResult once the parameter is valid.
        /// </summary>
        private IEditActionResult DoEditAction_DeleteEffectKeyframes(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
        {
            EditActionParameterDeleteKeyframe edit = parameter as EditActionParameterDeleteKeyframe;
            if (edit == null)
            {
                return EditActionResultBase.ErrorResult;
            }

            if (edit.IsActionToEntireTrack)
            {
                ITrack track = Sequence.GetTrack(edit.TrackIndex);
                if (track == null)
                {
                    return EditActionResultBase.ErrorResult;
                }
                var clipCount = track.GetClipCount();
                for (uint clipIndex = 0; clipIndex < clipCount; clipIndex++)
                {
                    // Each clip is handled on its own; a clip without the effect simply adds no
                    // actions.
                    DoEditAction_DeleteClipEffectKeyframes(edit.EffectID, actionType, edit.Position, edit.IsDeleteAllKeyframes, edit.TrackIndex, clipIndex, testOnly);
                }
            }
            else
            {
                DoEditAction_DeleteClipEffectKeyframes(edit.EffectID, actionType, edit.Position, edit.IsDeleteAllKeyframes, edit.TrackIndex, edit.ClipIndex, testOnly);
            }
            

            return EditActionResultBase.SuccessResult;
        }

        /// <summary>
        /// Builds delete-keyframe actions for each effect on the clip whose operator ID matches
        /// effectId and applies them through ExecutePropertyChange.
        /// </summary>
        private void DoEditAction_DeleteClipEffectKeyframes(Guid effectId, EditActionType actionType, MTime position, bool isToAll, uint TrackIndex, uint ClipIndex, bool testOnly)
        {
            ITrack track = Sequence.GetTrack(TrackIndex);
            if (track == null)
            {
                return;
            }
            var effectCollection = track.GetClipEffects(ClipIndex);
            ArrayList interpolationActions = new ArrayList();
            foreach (IEffect effect in effectCollection)
            {
                IOperatorProperty op = effect.GetProperty(effect.Categories);
                if (op != null)
                {
                    if (op.ID.Operator == effectId)
                    {
                        // The operator duration is set to the clip's duration before its keyframes
                        // are read.
                        op.Duration = track.GetDuration(ClipIndex);
                        foreach (var parameter in op.Parameters)
                        {
                            foreach (Keyframe keyFrame in parameter.Keyframes)
                            {
                                // Without isToAll, only keyframes whose time exactly equals
                                // position are deleted; a keyframe at 1000 is kept when position
                                // is 1001.
                                if (!isToAll)
                                {
                                    ParameterPoint key = keyFrame.key;
                                    if (key.Time != position)
                                        continue;
                                }
                                OperatorInterpolationAction interpolation;
                                interpolation = new OperatorInterpolationAction();
                                interpolation.type = OperatorInterpolationActionType.DeleteKeyframe;
                                interpolation.ParameterID = parameter.ID;
                                interpolation.key = keyFrame;
                                interpolationActions.Add(interpolation);
                            }
                        }
                        if (interpolationActions.Count != 0)
                        {
                            // The untyped list is converted to the typed array
                            // ExecutePropertyChange expects.
                            OperatorInterpolationAction[] interpolationActionList = (OperatorInterpolationAction[])interpolationActions.ToArray(typeof(OperatorInterpolationAction));
                            // The last argument is !testOnly, so in test mode the change is
                            // requested but not applied.
                            ExecutePropertyChange(interpolationActionList, effect, track.GetDuration(ClipIndex), !testOnly);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Switches keyframes on or off for every parameter of the given effect through one
        /// parameter command.
        /// </summary>
        private IEditActionResult DoEditAction_EnableEffectKeyframes(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
        {
            IEditActionResult retVal = EditActionResultBase.SuccessResult;
            EditActionParameterEnableKeyFrame edit = parameter as EditActionParameterEnableKeyFrame;
            if (edit == null)
            {
                return retVal;
            }
            // This command comes from the public command registry, and a missing command or track
            // returns SuccessResult with no change.
            ICommandRegistry r = PublicInterface.Get<ICommandRegistry>();
            var command = r.CreateCommand<IEffectPropertyParameterCommand>();
            ITrack track = Sequence.GetTrack(edit.TrackIndex);
            if (command != null && track != null)
            {
                var effect = edit.Effect;
                IOperatorProperty op = effect.GetProperty(effect.Categories); //Get Property
                OperatorParameterAction action = edit.EnableKeyframe ? OperatorParameterAction.EnableKeyframes : OperatorParameterAction.DisableKeyframes;
                // Every parameter ID is collected so that the action covers the whole effect, not
                // a single parameter.
                int[] parameterids = new int[op.Parameters.Count];
                for (int i = 0; i < op.Parameters.Count; ++i)
                {
                    parameterids[i] = op.Parameters[i].ID;
                }
                command.EffectId = effect.ObjectId;
                command.SetAction(action);
                command.SetParameterIDs(parameterids);
                command.EffectDuration = track.GetDuration(edit.ClipIndex);
                // Only enabling sets a position, placing it at time 0 of the effect.
                if (edit.EnableKeyframe)
                    command.SetPosition(0);
                CommandSequence.Execute(command);
            }

            return retVal;
        }
        /// <summary>
        /// Adds a rotation extern effect when the primary clip has none, optionally extending the
        /// command to more clips.
        /// </summary>
        private IEditActionResult DoEditAction_AddRotationExternEffect(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
        {
            if (actionType == EditActionType.Release)
            {
                return EditActionResultBase.SuccessResult;
            }
            IEditActionResult retVal = EditActionResultBase.SuccessResult;
            EditActionParameterExternEffectClipList command = parameter as EditActionParameterExternEffectClipList;
            if (command == null)
            {
                return retVal;
            }

            ITrack track = Sequence.GetTrack(command.TrackIndex);
            if (track == null)
            {
                return retVal;
            }
            var effectCollection = track.GetClipEffects(command.ClipIndex);
            bool isExist = false;
            if (effectCollection != null)
            {
                for (int j = 0; j < effectCollection.Count; ++j)
                {
                    // Only the primary clip is checked for an existing effect with this operator
                    // GUID; the extra clips are not.
                    if (effectCollection[j].GetProperty(effectCollection[j].Categories).ID.Operator.Equals(new Guid("{8a8c3277-8305-464c-8ef8-579fbd725580}")))   // RotatePlaneEffectID
                    {
                        isExist = true;
                        break;
                    }
                }
            }
            if (!isExist)
            {
                var c = CreateCommand<IAddTrackExternEffectCommand>();
                c.SetSequence(GetSequence());
                c.SetEditMode(EditMode);
                c.TrackIndex = command.TrackIndex;
                c.ClipIndex = command.ClipIndex;
                // Extra clips are added only when both lists exist and have the same length;
                // otherwise the command covers the primary clip alone.
                if (command.TrackIndices != null && command.ClipIndices != null && command.ClipIndices.Count == command.TrackIndices.Count)
                {
                    for (int i = 0; i < command.TrackIndices.Count; ++i)
                    {
                        c.AddTrackIndex(command.TrackIndices[i]);
                        c.AddClipIndex(command.ClipIndices[i]);
                    }
                }

                var movieEffectsCategory = new Guid("{de43a45f-212e-41fe-8ffb-0f0203d79579}");
                var rotatePlaneEffectID = new Guid("{8a8c3277-8305-464c-8ef8-579fbd725580}");
                var avERotatePlaneOpVersion = new Guid("{77a462ea-5ec3-43e2-b92b-acfcb8e411e4}");
                c.AddInsertInfo(new OperatorId(movieEffectsCategory, rotatePlaneEffectID, avERotatePlaneOpVersion), 0);
                // Runs at once with both flags false, so testOnly does not prevent the insert, and
                // CanDo reflects whether the command ran.
                retVal.CanDo = ExecuteCommand(c, false, false);
            }
            return retVal;
        }
    }
}
