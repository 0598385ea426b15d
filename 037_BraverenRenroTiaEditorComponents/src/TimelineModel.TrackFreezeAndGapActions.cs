/*
 * Adds TimelineModel's edit-action handlers for track settings (source categories, volume,
 * protection, metadata), time freezes, the video format, clip moves, gap closing and replacing a
 * clip from a multi-camera track. Most handlers return success straight away for DO_NOT_USE and
 * cast the untyped parameter to their own parameter type. They then build a command with
 * CreateCommand, bind it to GetSequence() and an edit mode, and hand it to ExecuteCommand with
 * whether the action is DO and the testOnly flag, storing the outcome in CanDo. Time freezes and
 * gap closing depart from this: they run commands directly, call the OnTimeFreeze callback, or
 * pick between closing one gap and closing every gap in a track.
 */
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands;
using Braveren.TaltaNia.Commands.Sequence;
using System;
using System.Collections.Generic;
using static Braveren.TaltaNia.AssetDb.DbRecord;
using static Braveren.TaltaNia.AssetDb.IAssetTypeRegistry;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public partial class TimelineModel : SequenceModel, ITimelineModel
    {
        #region Private Function
        #region VendorKey
        /// <summary>
        /// Copies the track index, the source categories and the toggle flag into a modify-track
        /// command. The category cast converts between two enum types by numeric value, so the
        /// members of both enums must line up value for value.
        /// </summary>
        IEditActionResult DoEditAction_trackSourceSet(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
        {
            // A DO_NOT_USE call is answered with success before the parameter is read, so no
            // command is built or run.
            if (actionType == EditActionType.DO_NOT_USE)
                return EditActionResultBase.SuccessResult;

            IEditActionResult result = EditActionResultBase.ErrorResult;
            var param = parameter as EditActionParameterTrackSourceSet;

            var command = CreateCommand<ISequenceModifyTrackCommand>();
            command.TrackIndex = param.TrackIndex;
            command.Categories = (Braveren.TaltaNia.Commands.Sequence.SourceCategories)param.Categories;
            command.Toggle = param.Toggle;
            command.SetSequence(GetSequence());
            command.SetEditMode(EditMode);

            // ExecuteCommand gets whether this is a DO and whether only a test is asked for; its
            // bool return becomes CanDo.
            result.CanDo = ExecuteCommand(command, actionType == EditActionType.DO, testOnly);
            return result;
        }
        #endregion

        #region LazyUI
        /// <summary>
        /// Sets one track's volume from the parameter's Level through a volume command, using the
        /// model's current edit mode.
        /// </summary>
        IEditActionResult DoEditAction_trackLevel(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
        {
            if (actionType == EditActionType.DO_NOT_USE)
                return EditActionResultBase.SuccessResult;

            IEditActionResult result = EditActionResultBase.ErrorResult;
            var param = parameter as EditActionParameterTrackLevel;

            var command = CreateCommand<ISequenceSetTrackVolumeCommand>();
            command.TrackIndex = param.TrackIndex;
            command.Volume = param.Level;
            command.SetSequence(GetSequence());
            command.SetEditMode(EditMode);

            result.CanDo = ExecuteCommand(command, actionType == EditActionType.DO, testOnly);
            return result;
        }

        /// <summary>
        /// Flips a track's protection: the new Protect value is the opposite of what the sequence
        /// reports now, so a protected track becomes unprotected and an unprotected one becomes
        /// protected.
        /// </summary>
        IEditActionResult DoEditAction_trackIsProtectedToggle(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
        {
            if (actionType == EditActionType.DO_NOT_USE)
                return EditActionResultBase.SuccessResult;

            IEditActionResult result = EditActionResultBase.ErrorResult;
            var command = CreateCommand<ISequenceModifyTrackCommand>();

            var param = parameter as EditActionParameterTrackIndex;
            command.TrackIndex = param.TrackIndex;
            command.Protect = !Sequence.IsTrackProtected(param.TrackIndex);
            command.SetSequence(GetSequence());
            command.SetEditMode(EditMode);
            // The parameter's SubCommand is passed through to the modify-track command unchanged.
            command.SubCommand = param.SubCommand;

            result.CanDo = ExecuteCommand(command, actionType == EditActionType.DO, testOnly);
            return result;
        }

        /// <summary>
        /// Applies one protection value, taken from the bool parameter, through a modify-track
        /// command.
        /// </summary>
        IEditActionResult DoEditAction_trackProtectedAll(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
        {
            if (actionType == EditActionType.DO_NOT_USE)
                return EditActionResultBase.SuccessResult;

            IEditActionResult result = EditActionResultBase.ErrorResult;
            var command = CreateCommand<ISequenceModifyTrackCommand>();

            var param = parameter as EditActionParameterBool;
            // TrackIndex is set to the track count, which is one past the last real index (with 4
            // tracks it is 4), rather than to any single track.
            command.TrackIndex = Sequence.GetTrackCount();
            command.Protect = param.Value;
            command.SetSequence(GetSequence());
            command.SetEditMode(EditMode);

            result.CanDo = ExecuteCommand(command, actionType == EditActionType.DO, testOnly);
            return result;
        }
        #endregion

        #region Metadata
        /// <summary>
        /// Stores the parameter's metadata on one track through a modify-track command; unlike the
        /// track handlers above, the result starts from SuccessResult before CanDo is set.
        /// </summary>
        IEditActionResult DoEditAction_trackMetadataStore(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
        {
            if (actionType == EditActionType.DO_NOT_USE)
                return EditActionResultBase.SuccessResult;

            IEditActionResult result = EditActionResultBase.SuccessResult;
            var param = parameter as EditActionParameterTrackMetadataStore;
            var command = CreateCommand<ISequenceModifyTrackCommand>();
            command.Metadata = param.Metadata;
            command.TrackIndex = param.TrackIndex;
            command.SetSequence(GetSequence());
            command.SetEditMode(EditMode);
            result.CanDo = ExecuteCommand(command, actionType == EditActionType.DO, testOnly);

            return result;
        }
        #endregion

        #region Video and Audio
        /// <summary>
        /// Inserts a freeze frame into a clip at a position kept inside that clip; nothing is done,
        /// and success is returned, when there is no track structure.
        /// </summary>
        IEditActionResult DoEditAction_insertTimeFreezeFrame(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
        {
            if (actionType == EditActionType.DO_NOT_USE || TrackStructure == null)
                return EditActionResultBase.SuccessResult;

            IEditActionResult result = EditActionResultBase.SuccessResult;

            var param = parameter as EditActionParameterTimeFreeze;
            ITrack track = Sequence.GetTrack(param.TrackIndex);
            MTime clipIn = track.GetClipIn(param.ClipIndex);
            MTime clipOut = track.GetClipOut(param.ClipIndex);
            // Clamps the requested position into the clip's in and out times: with clipIn 10 and
            // clipOut 20, a position of 25 becomes 20, a position of 5 becomes 10, and 15 stays
            // 15.
            MTime position = (MTime)Math.Min(Math.Max((double)param.Position, (double)clipIn), (double)clipOut);

            var command = CreateCommand<ISequenceTimeFreezeCommand>();
            command.SetSequence(GetSequence());
            command.Position = position;
            // The command gets the model's frame length as well as the requested duration and the
            // clip indices.
            command.FrameLength = (MTime)FrameLength;
            command.Duration = param.Duration;
            command.TrackIndex = param.TrackIndex;
            command.ClipIndex = param.ClipIndex;
            // The freeze is always inserted in overwrite mode and runs straight through
            // CommandSequence, so it happens whatever the actionType; testOnly only asks CanDo.
            command.SetEditMode(SequenceEditMode.OVERWRITE);
            command.Simulate = false;

            // In test mode only the command's CanDo is asked; otherwise CommandSequence.Execute
            // runs it and its result becomes CanDo.
            result.CanDo = testOnly ? command.CanDo() : CommandSequence.Execute(command);
            return result;
        }

        /// <summary>
        /// Deletes a clip's time freeze; a parameter of the wrong type yields an error result
        /// before any command is made.
        /// </summary>
        IEditActionResult DoEditAction_DeleteTimeFreeze(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
        {
            if (actionType == EditActionType.DO_NOT_USE)
                return EditActionResultBase.SuccessResult;

            IEditActionResult result = EditActionResultBase.SuccessResult;

            var param = parameter as EditActionParameterTrackClipIndex;
            if (param == null)
                return EditActionResultBase.ErrorResult;

            var command = CreateCommand<ISequenceDeleteTimeFreezeCommand>();
            command.SetSequence(GetSequence());
            // Like the insert, the delete uses overwrite mode with simulation off, but it goes
            // through ExecuteCommand and so honours actionType and testOnly.
            command.SetEditMode(SequenceEditMode.OVERWRITE);
            command.Simulate = false;
            command.TrackIndex = param.TrackIndex;
            command.ClipIndex = param.ClipIndex;

            result.CanDo = ExecuteCommand(command, actionType == EditActionType.DO, testOnly);
            return result;
        }

        /// <summary>
        /// Stretches a clip by a time freeze: it resolves a track and clip, works out the freeze
        /// length, lets the OnTimeFreeze callback insert the freeze, and then shifts later material
        /// with an adjust command.
        /// </summary>
        IEditActionResult DoEditAction_TimeFreeze(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
        {
            if (actionType == EditActionType.DO_NOT_USE || TrackStructure == null)
                return EditActionResultBase.SuccessResult;

            IEditActionResult result = EditActionResultBase.SuccessResult;
            // Without an OnTimeFreeze handler the freeze cannot be inserted, so the action fails
            // here.
            if (OnTimeFreeze == null)
                return EditActionResultBase.ErrorResult;

            var param = parameter as EditActionParameterTimeFreezeTime;
            if (param == null)
                return EditActionResultBase.ErrorResult;

            uint trackIndex = param.TrackIndex;
            uint clipIndex = param.ClipIndex;

            bool initialized = true;
            // The given indices are used only if the track index is below the track-structure
            // count and the clip index is below that track's clip count.
            if (trackIndex < TrackStructure.Count)
            {
                var track = Sequence.GetTrack(trackIndex);
                if (track == null || clipIndex >= track.GetClipCount())
                    initialized = false;
            }
            else
            {
                initialized = false;
            }

            // When the given indices are unusable, the first selected clip is searched track by
            // track; for example, with nothing selected on track 0 and clip 2 selected on track 1,
            // the search ends at track 1, clip 2.
            if (!initialized)
            {
                for (trackIndex = 0; trackIndex < TrackStructure.Count; trackIndex++)
                {
                    var track = Sequence.GetTrack(trackIndex);
                    if (track != null)
                    {
                        var trackLength = track.GetClipCount();

                        for (clipIndex = 0; clipIndex < trackLength; clipIndex++)
                        {
                            if (track.IsSelected(clipIndex))
                                break;
                        }                          

                        // The inner loop leaves clipIndex equal to the clip count when no clip was
                        // selected, so a smaller value means a selected clip was found and the
                        // outer search stops.
                        if (clipIndex < trackLength)
                            break;
                    }
                }

                // The outer loop only reaches the track count when no track had a selected clip,
                // which is reported as an error.
                if (trackIndex == TrackStructure.Count)
                    return EditActionResultBase.ErrorResult;
            }

            ITrack track1 = Sequence.GetTrack(trackIndex);
            // The clip's existing freeze items are read so that, in ripple mode, a new freeze at
            // the start of one of them can be shortened.
            TimeFreezeItem[] timeFreezes = SequenceHelper.GetTimeFreeze(track1, clipIndex);
            // The requested duration is aligned to the video frame length before use and becomes
            // the freeze length.
            double pos = new MTime(param.Duration).Align(VideoFormat.FrameLength);

            if (EditMode == SequenceEditMode.Ripple)/*当回溯到freeze段中间继续插入时候，6s*/
            {
                for(int m = 0; m < timeFreezes.Length; m++ )
                {
                    if (Math.Abs((double)param.Time - timeFreezes[m].Start) < 0.01)/*与该freeze帧起点足够接近则使用此段freeze帧*/
                    {
                        pos -= timeFreezes[m].Start + timeFreezes[m].Duration - ScrubberTime;/*回溯freeze帧中间插入时候，比如Start 14，duration6，此时进度线11,，则长度应该只插入9s*/
                        break;
                    }
                }
            }

            // A length that is zero or negative, for example after the ripple shortening above,
            // leaves nothing to insert and is an error.
            if (pos <= 0)
                return EditActionResultBase.ErrorResult;

            // The current document version is protected before the callback and the adjust command
            // run, and the protection is lifted only after the versions between it and the new
            // current version are purged.
            uint oldDocVersion = Document.DocumentVersion;
            Document.SetVersionProtection(oldDocVersion, true);
            // The callback receives the resolved track and clip indices, the freeze length and the
            // requested time.
            OnTimeFreeze(new EditActionParameterTimeFreeze(null, trackIndex, clipIndex, (MTime)pos, (MTime)param.Time));
            var command = CreateCommand<ISequenceAdjustCommand>();

            // Aims at the clip's last frame: its record-in plus its duration minus one frame, e.g.
            // record-in 4 s, duration 2 s and frame length 0.04 s give 5.96 s.
            command.Position = track1.GetRecIn(clipIndex) + track1.GetDuration(clipIndex) - VideoFormat.FrameLength;
            command.Shift = (MTime)pos;
            command.TrackIndex = trackIndex;
            command.SetEditMode(EditMode);
            command.SetSequence(GetSequence());
            // No snapping and no trim on both sides, so the shift is exactly the freeze length.
            command.SnapFrames = 0;
            command.TrimBoth = false;

            ExecuteCommand(command, actionType == EditActionType.DO, testOnly);

            Document.PurgeBetween(oldDocVersion, Document.DocumentVersion);
            Document.SetVersionProtection(oldDocVersion, false);

            // Once the freeze has been handed to the callback, success is returned whatever the
            // adjust command did.
            return EditActionResultBase.SuccessResult;
        }

        /// <summary>
        /// Sets the sequence's video format; the command is aimed at the sequence by its ObjectId
        /// through SetObject, not through SetSequence, and IsSetApply is passed on as given.
        /// </summary>
        IEditActionResult DoEditAction_SetVideoFormat(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
        {
            if (actionType == EditActionType.DO_NOT_USE)
                return EditActionResultBase.SuccessResult;

            IEditActionResult result = EditActionResultBase.SuccessResult;

            var param = parameter as EditActionParameterVideoFormat;

            var command = CreateCommand<ISetVideoFormatCommand>();
            command.VideoFormat = param.VideoFormat;
            command.SetObject(Sequence.ObjectId);
            command.IsSetApply = param.IsSetApply;

            result.CanDo = ExecuteCommand(command, actionType == EditActionType.DO, testOnly);
            return result;
        }
        #endregion

        #region PipHelper

        /// <summary>
        /// Moves or copies the selected clips by the time and track distance between the mouse-down
        /// and mouse-to points, setting the timeline into the clip-moving state during a DO.
        /// </summary>
        IEditActionResult DoEditAction_clipMove(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
        {
            if (actionType == EditActionType.DO_NOT_USE)
            {
                // DO_NOT_USE also clears the timeline edit mode, so a drag that ends this way
                // leaves the clip-moving state.
                TimelineEditModes = TimelineEditModes.none;
                return EditActionResultBase.SuccessResult;
            }

            IEditActionResult result = EditActionResultBase.SuccessResult;

            var param = parameter as EditActionParameterClipMove;

            // The time shift is snapped to the frame grid with Align before any early return, so a
            // move is always a whole number of frames.
            MTime timeShift = new MTime(param.ToTime - param.FromTime).Align(VideoFormat.FrameLength);
            // A move flagged NoMove, or one made in the multi-camera edit window, returns success
            // without building a command.
            if (param.NoMove)
                return result;

            if (IsMultiCamEditWindow)
                return result;

            var command = CreateCommand<ISequenceMoveSelectedCommand>();
            command.MouseDownYPos = param.MouseDownYPos;
            command.MouseToYPos = param.MouseToYPos;
            command.MouseDownTime = (MTime)param.FromTime;
            command.MouseDownClipMaskIndex = param.FromClipMaskIndex;
            command.MouseDownTrackIndex = param.FromTrackIndex;
            command.TimeShift = timeShift;
            // The uint difference wraps and the int cast turns it back into a signed step: from
            // track 3 to track 1, 1 - 3 wraps to 4294967294, which casts to -2.
            command.TrackShift = (int)(param.ToTrackIndex - param.FromTrackIndex);
            // ControlMode decides whether the selection is copied instead of moved.
            command.Copy = ControlMode;
            // With the magnetic option the snap amount is taken from the whole seconds of the
            // sequence's ClipDuration, otherwise from MagneticFrames; ForceZeroMagneticFrame then
            // overrides either with 0.
            command.SnapFrames = param.UseMagnetic ? (int)Sequence.ClipDuration.Seconds : MagneticFrames;
            if (param.ForceZeroMagneticFrame)
            {
                command.SnapFrames = 0;
            }
            if (TimelineEditTool == TimelineEditTools.TransitionInsert || TimelineEditTool == TimelineEditTools.TransitionOverWrite)//转场需求老版本为过程
                command.SetEditMode(SequenceEditMode.Ripple);
            else
                command.SetEditMode(EditMode);
            command.SetSequence(GetSequence());
            command.EditTool = TimelineEditTool;
            // With a transition tool and exactly one selected clip whose asset type is Video or
            // Picture, IsSimulate is set to whether this is a DO; in every other case it is left
            // as created.
            if (TimelineEditTool == TimelineEditTools.TransitionOverWrite || TimelineEditTool == TimelineEditTools.TransitionInsert)
            {
                List<PipInfo> pipInfoList = SelectedClipList;
                if (pipInfoList.Count == 1)//单段clip
                {
                    ITrack track = Sequence.GetTrack(pipInfoList[0].TrackIndex);
                    IBaseClip clip = track.GetClip(pipInfoList[0].ClipIndex);
                    Braveren.TaltaNia.AssetDb.IDbObject dbClip = SequenceHelper.GetClipDbObject(clip);
                    var assetTypeRegistry = Braveren.AppFramework.PublicInterface.Get<Braveren.TaltaNia.AssetDb.IAssetTypeRegistry>();

                    bool isSimulate = actionType == EditActionType.DO;
                    if (assetTypeRegistry != null && dbClip != null && dbClip.Record != null)
                    {
                        if (dbClip.Record.AssetType == assetTypeRegistry.GetTypeIdByName("Video")
                            || dbClip.Record.AssetType == assetTypeRegistry.GetTypeIdByName("Picture"))
                            command.IsSimulate = isSimulate;
                    }
                }
            }

            // The clip-moving state is held only while a DO is in progress; any other action type
            // resets it to none.
            TimelineEditModes = actionType == EditActionType.DO ? TimelineEditModes.clipMoving : TimelineEditModes.none;

            result.CanDo = ExecuteCommand(command, actionType == EditActionType.DO, testOnly);
            return result;
        }

        /// <summary>
        /// Closes every gap in one track through a close-all-gaps command; an index at or past the
        /// track count returns false with no command made.
        /// </summary>
        bool CloseTrackAllGap(uint trackIndex)
        {
            if (trackIndex >= Sequence.GetTrackCount())
                return false;

            ISequenceCloseAllGapsCommand closeCommand = CreateCommand<ISequenceCloseAllGapsCommand>();
            closeCommand.uTrack = trackIndex;
            closeCommand.SetEditMode(EditMode);
            closeCommand.SetSequence(GetSequence());
            // Both flags passed to ExecuteCommand are false: the one that other handlers set from
            // actionType == DO, and testOnly.
            return ExecuteCommand(closeCommand, false, false);
        }

        /// <summary>
        /// Closes the gap at a clicked time on one track: the gap before the first clip, the gap
        /// between two neighbouring clips, or, if the time falls in neither, every gap in the
        /// track.
        /// </summary>
        IEditActionResult DoEditAction_gapClose(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
        {
            if (actionType == EditActionType.DO_NOT_USE)
                return EditActionResultBase.SuccessResult;

            IEditActionResult result = EditActionResultBase.SuccessResult;
            var param = parameter as EditActionParameterSelect;

            // A test call returns success without checking anything, so the checks below apply
            // only to real runs.
            if (testOnly)
                return result;

            if (param.StartTrack >= Sequence.GetTrackCount())
                return result;

            uint trackIndex = param.StartTrack;
            ITrack track = Sequence.GetTrack(trackIndex);
            double posTime = param.StartTime;
            if (track == null)
                return result;
            uint trackLength = track.GetTrackLength();
            // An empty track returns early; this also keeps trackLength - 1 below from wrapping
            // around as a uint.
            if (trackLength == default(uint))
                return result;
            uint i = 0;
            // GetClipTime with 0 and 1 gives a clip's start and end time here; a time before the
            // first clip's start closes the gap in front of clip 0.
            if (posTime < track.GetClipTime(0, 0))
            {
                CloseGapClipListInTrack closeGapClipListInTrack = new CloseGapClipListInTrack();
                closeGapClipListInTrack.uTrackIndex = trackIndex;
                closeGapClipListInTrack.ClipIndexList = new List<uint>();
                closeGapClipListInTrack.ClipIndexList.Add(i);
                List<CloseGapClipListInTrack> trackList = new List<CloseGapClipListInTrack>();
                trackList.Add(closeGapClipListInTrack);
                ISequenceCloseGapsCommand closeCommand = CreateCommand<ISequenceCloseGapsCommand>();
                closeCommand.SetSequence(GetSequence());
                closeCommand.SetEditMode(SequenceEditMode.Ripple);
                closeCommand.TrackList = trackList;
                result.CanDo = ExecuteCommand(closeCommand, false, testOnly);
                return result;
            }           
            // For clips at 0–5 s and 8–12 s, a time of 6 s lies strictly between the end of clip 0
            // and the start of clip 1, so the gap before clip 1 is closed.
            for (i = 0; i < trackLength - 1; i++)
            {
                double currEndTime = track.GetClipTime(i, 1);
                double nextStartTime = track.GetClipTime(i + 1, 0);
                // Both comparisons are strict, so a time exactly on a clip edge, inside a clip or
                // after the last clip matches no pair.
                if (posTime > currEndTime && posTime < nextStartTime)
                { 
                    CloseGapClipListInTrack closeGapClipListInTrack = new CloseGapClipListInTrack();
                    closeGapClipListInTrack.uTrackIndex = trackIndex;
                    closeGapClipListInTrack.ClipIndexList = new List<uint>();
                    closeGapClipListInTrack.ClipIndexList.Add(i + 1);
                    List<CloseGapClipListInTrack> trackList = new List<CloseGapClipListInTrack>();
                    trackList.Add(closeGapClipListInTrack);
                    ISequenceCloseGapsCommand closeCommand = CreateCommand<ISequenceCloseGapsCommand>();
                    closeCommand.SetSequence(GetSequence());
                    closeCommand.SetEditMode(SequenceEditMode.Ripple);
                    closeCommand.TrackList = trackList;
                    result.CanDo = ExecuteCommand(closeCommand, false, testOnly);
                    break;
                }
            }
            // The loop reaches trackLength - 1 only when no gap matched, and then the whole
            // track's gaps are closed; a single-clip track skips the loop and always lands here.
            if (i >= trackLength - 1)
                result.CanDo = CloseTrackAllGap(trackIndex);

            return result;
        }

        /// <summary>
        /// Builds one close-gaps command covering every group-selected clip on every track, listing
        /// clip indices per track in ascending order.
        /// </summary>
        private void CloseMutilGaps()
        {
            List<CloseGapClipListInTrack> trackList = new List<CloseGapClipListInTrack>();

            for (uint i = 0; i < Sequence.GetTrackCount(); i++)
            {
                CloseGapClipListInTrack closeGapClipListInTrack = new CloseGapClipListInTrack();
                closeGapClipListInTrack.ClipIndexList = new List<uint>();
                closeGapClipListInTrack.uTrackIndex = i;
                ITrack track = Sequence.GetTrack(i);
                if (track != null)
                {
                    for (uint j = 0; j < track.GetClipCount(); j++)
                    {
                        if (track.IsGroupSelected(j))
                            closeGapClipListInTrack.ClipIndexList.Add(j);
                    }
                    // Tracks without group-selected clips are left out of the list rather than
                    // added with an empty index list.
                    if (closeGapClipListInTrack.ClipIndexList.Count > 0)
                        trackList.Add(closeGapClipListInTrack);
                }
            }

            // With nothing group-selected no command is created.
            if (trackList.Count == 0)
                return;

            ISequenceCloseGapsCommand closeCommand = CreateCommand<ISequenceCloseGapsCommand>();
            closeCommand.TrackList = trackList;
            closeCommand.SetSequence(GetSequence());
            closeCommand.SetEditMode(SequenceEditMode.Ripple);
            ExecuteCommand(closeCommand, false, false);
        }

        /// <summary>
        /// Checks the track and clip index carried by the parameter and, if both are in range,
        /// closes gaps for all group-selected clips across the sequence, not only for that clip.
        /// </summary>
        IEditActionResult DoEditAction_selectionCloseGaps(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
        {
            IEditActionResult result = EditActionResultBase.ErrorResult;
            var param = parameter as EditActionParameterCopyTransition;
            if (param.TrackIndex >= Sequence.GetTrackCount())
                return result;
            ITrack track = Sequence.GetTrack(param.TrackIndex);
            if (track != null && param.ClipIndex < track.GetTrackLength())
                CloseMutilGaps();
            return result;
        }

        /// <summary>
        /// Replaces a clip on one track with the part of a multi-camera clip that overlaps it in
        /// time, using a ripple replace centred on the target clip.
        /// </summary>
        IEditActionResult DoEditAction_clipReplace(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
        {
            if (actionType == EditActionType.DO_NOT_USE)
                return EditActionResultBase.SuccessResult;

            // The result starts as an error, so every early return below reports failure.
            IEditActionResult result = EditActionResultBase.ErrorResult;
            var param = parameter as EditActionParameterClipReplace;

            RecordInsertInfo recordInsertInfo = null;
            var frameLength = VideoFormat.FrameLength;
            MTime mediaBeginTime = MTime.Unassigned;
            MTime mediaEndTime = MTime.Unassigned;
            MTime timeShift = new MTime(0).Align(frameLength);

            if (param == null)
                return result;

            var command = CreateCommand<ISequenceReplaceClipCommand>();

            ITrack currTrack = Sequence.GetTrack(param.TrackIndex);
            if (currTrack == null)
                return result;
            double clipStartTime = currTrack.GetClipTime(param.ClipIndex, 0);
            double clipEndTime = currTrack.GetClipTime(param.ClipIndex, 1);
            // The target clip's midpoint is later used as the command position.
            double clipCenterTime = (clipStartTime + clipEndTime) / 2;

            currTrack = Sequence.GetTrack(param.MultiCameraTrackIndex);
            if (currTrack == null)
                return result;
            double multiCameraStartTime = currTrack.GetClipTime(param.MultiCameraClipIndex, 0);
            double multiCameraEndTime = currTrack.GetClipTime(param.MultiCameraClipIndex, 1);
            double multiCameraMarkeInTime = currTrack.GetMarkIn(param.MultiCameraClipIndex);
            // The multi-camera clip's timeline start is kept as the virtual media begin time and
            // its track name as the virtual track name.
            double virtualMediaBeginTime = multiCameraStartTime;              
            string virtualTrackName = Sequence.GetTrackName(param.MultiCameraTrackIndex);
            IBaseClip clip = currTrack.GetClip(param.MultiCameraClipIndex);
            if (clip == null)
                return result;

            // Each case sets mediaBeginTime to a source time (the multi-camera mark-in plus the
            // offset into that clip), mediaEndTime to the length of the overlap, and timeShift to
            // how far the overlap starts after the target clip's start; if no case matches, the
            // media times stay Unassigned and the shift stays zero.
            if (clipStartTime < multiCameraStartTime && clipEndTime > multiCameraStartTime && multiCameraEndTime > clipEndTime)          
            {
                // Multi-camera clip starts inside the target and runs past its end: target 10–20,
                // multi-camera 14–30, mark-in 2 gives begin 2, length 6 and shift 4.
                mediaBeginTime = new MTime(multiCameraMarkeInTime).Align(frameLength);
                mediaEndTime = new MTime(clipEndTime - multiCameraStartTime).Align(frameLength);
                timeShift = new MTime(multiCameraStartTime - clipStartTime).Align(frameLength);
            }
            else if (multiCameraStartTime < clipStartTime && clipStartTime < multiCameraEndTime && multiCameraEndTime < clipEndTime)
            {
                // Multi-camera clip starts before the target and ends inside it: target 10–20,
                // multi-camera 5–15, mark-in 1 gives begin 6, length 5 and shift 0.
                mediaBeginTime = new MTime(clipStartTime - multiCameraStartTime + multiCameraMarkeInTime).Align(frameLength);
                mediaEndTime = new MTime(multiCameraEndTime - clipStartTime).Align(frameLength);
                timeShift = new MTime(0).Align(frameLength);
            }
            else if (clipStartTime >= multiCameraStartTime && clipEndTime <= multiCameraEndTime)
            {
                // Target lies within the multi-camera clip: target 10–20, multi-camera 5–30,
                // mark-in 1 gives begin 6, length 10 and shift 0.
                mediaBeginTime = new MTime(clipStartTime - multiCameraStartTime + multiCameraMarkeInTime).Align(frameLength);
                mediaEndTime = new MTime(clipEndTime - clipStartTime).Align(frameLength);
                timeShift = new MTime(0).Align(frameLength);
            }
            else if (clipStartTime <= multiCameraStartTime && clipEndTime >= multiCameraEndTime)
            {
                // Target covers the whole multi-camera clip: target 10–20, multi-camera 12–18,
                // mark-in 1 gives begin 1, length 6 and shift 2.
                mediaBeginTime = new MTime(multiCameraMarkeInTime).Align(frameLength);
                mediaEndTime = new MTime(multiCameraEndTime - multiCameraStartTime).Align(frameLength);
                timeShift = new MTime(multiCameraStartTime - clipStartTime).Align(frameLength);
            }

            Braveren.TaltaNia.AssetDb.IDbObject dbClip = SequenceHelper.GetClipDbObject(clip);
            // Insert info is made only when the multi-camera clip's asset record is a
            // DbFileRecord; any other record, or none, leads to the error return below.
            if (dbClip != null && dbClip.Record != null && dbClip.Record is Braveren.TaltaNia.AssetDb.DbFileRecord)
            {
                recordInsertInfo = new RecordInsertInfo(dbClip.Record.Guid, mediaBeginTime, mediaEndTime);
            }

            if (recordInsertInfo == null)
                return result;

            command.TrackIndex = param.TrackIndex;
            command.ClipIndex = param.ClipIndex;
            command.Position = new MTime(clipCenterTime).Align(frameLength);
            command.InsertInfo = recordInsertInfo;
            command.TimeShift = timeShift;
            command.SnapFrames = MagneticFrames;
            command.SourceEffectTrackIndex = param.MultiCameraTrackIndex;
            command.SourceEffectClipIndex = param.MultiCameraClipIndex;
            command.Categories = (Braveren.TaltaNia.Commands.Sequence.SourceCategories)param.Categories;
            command.VirtualTrackIndex = param.VirtualTrackIndex;
            command.VirtualMediaBeginTime = (MTime)virtualMediaBeginTime;
            command.VirtualTrackName = virtualTrackName;
            command.SetSequence(GetSequence());
            // The replace always runs in ripple mode, whatever the model's current edit mode is.
            command.SetEditMode(SequenceEditMode.Ripple);    

            result.CanDo = ExecuteCommand(command, actionType == EditActionType.DO, testOnly);
            return result;
        }
        #endregion
        #endregion
    }
}
