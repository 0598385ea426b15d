/*
 * Handles the timeline's edit actions for grouping and ungrouping selected clips, selecting and
 * deleting clips, trim points and ranges, choosing the main and story track, and transparency
 * keyframes and track transparency. Most handlers follow one pattern: answer success at once for
 * CheckEnabled, create a sequence command, bind it to GetSequence() and the current EditMode, and
 * put the ExecuteCommand outcome into CanDo. The group and ungroup handlers skip commands and
 * change each track's group IDs in place. The visibility checks read two shared lists, _arrayGroup
 * and _selectAllClip. GetMultipleGroup rebuilds those lists, and IsClipSelect calls it only when
 * the clip it is given is group-selected, so otherwise the checks see whatever the last rebuild
 * left.
 */
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands;
using Braveren.TaltaNia.Commands.Sequence;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Threading;
using Clipboard = System.Windows.Clipboard;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public partial class TimelineModel : SequenceModel, ITimelineModel, IModel, INotifyPropertyChanged, IEditActions, ICommandSequenceHolder, INestedObjectEditorHost, IStuffInsert, IVolumeOperator, IResolutionSettings
    {
		/// <summary>
		/// Merges every group-selected clip, and every clip whose existing group ID is in the list
		/// from FindGroup, into one group that spans all tracks. The first clip that joins is
		/// passed to ModifyGroup with ID 0, and the ID the track then reports for it becomes the
		/// target for every later clip. For example, if that first clip reads back as group 9,
		/// clips found later on any track are set to group 9. The tracks are changed directly
		/// rather than through a command, and the result is always SuccessResult.
		/// </summary>
		private IEditActionResult DoEditAction_selectionGroup(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
        {
            // CheckEnabled reports success without scanning any track, so grouping is always
            // offered.
            if (actionType == EditActionType.CheckEnabled)
            {
                return EditActionResultBase.SuccessResult;
            }
            IEditActionResult result = EditActionResultBase.SuccessResult;
            ArrayList arrayList = FindGroup();
            // 0 means no target group has been chosen yet. If the track still reports 0 after the
            // first ModifyGroup, the next joining clip takes the first branch again.
            uint groupId = 0u;
            // The loop bound comes from TrackStructure.Count while tracks are fetched from
            // Sequence, and any index that yields a null track is skipped.
            for (uint trackIndex = 0u; trackIndex < TrackStructure.Count; trackIndex++)
            {
                Braveren.TaltaNia.ITrack track = Sequence.GetTrack(trackIndex);
                if (track != null)
                {
                    uint trackLength = track.GetTrackLength();
                    for (uint clipIndex = 0u; clipIndex < trackLength; clipIndex++)
                    {
                        bool joinsGroup = false;
                        if (track.IsGroupSelected(clipIndex))
                        {
                            joinsGroup = true;
                        }
                        else
                        {
                            // A clip that is not itself group-selected still joins when it already
                            // belongs to a real group (not UNGROUPCLIP) that FindGroup listed, so
                            // whole existing groups move into the merged group together.
                            uint group = track.GetGroup(clipIndex);
                            if (group != UNGROUPCLIP && arrayList.Contains(group))
                            {
                                joinsGroup = true;
                            }
                        }
                        if (joinsGroup)
                        {
                            if (groupId == 0u)
                            {
                                track.ModifyGroup(clipIndex, 1, 0u);
                                groupId = track.GetGroup(clipIndex);
                            }
                            else
                            {
                                track.ModifyGroup(clipIndex, 1, groupId);
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Rebuilds the two shared selection lists from scratch. _selectAllClip gets one ClipInfo
        /// per group-selected clip, and _arrayGroup gets that clip's group ID. A real group ID is
        /// stored once, but UNGROUPCLIP is stored once per ungrouped selected clip, so
        /// _arrayGroup.Count is the number of distinct groups plus the number of ungrouped clips.
        /// Example: two selected clips in group 4 and two ungrouped ones give [4, UNGROUPCLIP,
        /// UNGROUPCLIP], a count of 3.
        /// </summary>
        private void GetMultipleGroup()
        {
            _arrayGroup.Clear();
            _selectAllClip.Clear();
            // Both lists have already been cleared, so with no track structure they stay empty and
            // every visibility check sees no selection.
            if (TrackStructure == null)
            {
                return;
            }
            for (uint trackIndex = 0u; trackIndex < TrackStructure.Count; trackIndex++)
            {
                Braveren.TaltaNia.ITrack track = Sequence.GetTrack(trackIndex);
                if (track != null)
                {
                    uint trackLength = track.GetTrackLength();
                    for (uint clipIndex = 0u; clipIndex < trackLength; clipIndex++)
                    {
                        if (track.IsGroupSelected(clipIndex))
                        {
                            ClipInfo item = default(ClipInfo);
                            item.clipIndex = clipIndex;
                            item.trackIndex = trackIndex;
                            _selectAllClip.Add(item);
                            uint group = track.GetGroup(clipIndex);
                            // Ungrouped clips skip the duplicate test on purpose, so each of them
                            // counts as a separate entry.
                            if (group == UNGROUPCLIP)
                            {
                                _arrayGroup.Add(group);
                            }
                            else if (!_arrayGroup.Contains(group))
                            {
                                _arrayGroup.Add(group);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Returns nothing. It rebuilds the shared lists only when the track index and clip index
        /// are in range and that clip is group-selected. In every other case _arrayGroup and
        /// _selectAllClip keep their previous contents.
        /// </summary>
        private void IsClipSelect(uint trackIndex, uint clipIndex)
        {
            if (Sequence != null && trackIndex < Sequence.GetTrackCount())
            {
                Braveren.TaltaNia.ITrack track = Sequence.GetTrack(trackIndex);
                if (track != null && clipIndex < track.GetTrackLength() && track.IsGroupSelected(clipIndex))
                {
                    GetMultipleGroup();
                }
            }
        }

        /// <summary>
        /// CanDo is true only when at most one clip was group-selected at the last rebuild: 0 or 1
        /// entries give true, and 2 or more give false. The list is not refreshed here.
        /// </summary>
        private IEditActionResult DoEditAction_IsCustomVisible(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
        {
            IEditActionResult result = EditActionResultBase.ErrorResult;
            int visible = ((_selectAllClip.Count <= 1) ? 1 : 0);
            result.CanDo = visible != 0;
            return result;
        }
        /// <summary>
        /// Shows Group only when the selection spans at least two entries in _arrayGroup. Examples:
        /// two clips both in group 4 give [4], which hides it. One clip in group 4 plus one
        /// ungrouped clip gives [4, UNGROUPCLIP], which shows it. Two ungrouped clips give
        /// [UNGROUPCLIP, UNGROUPCLIP], which also shows it.
        /// </summary>
        private IEditActionResult DoEditAction_IsGroupVisible(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
        {
            IEditActionResult result = EditActionResultBase.ErrorResult;
            result.CanDo = true;
            int value = 0;
            // The parameter must be an EditActionParameterCopyTransition. For any other type the
            // as-cast gives null, and reading TrackIndex throws NullReferenceException.
            EditActionParameterCopyTransition editActionParameterCopyTransition = parameter as EditActionParameterCopyTransition;
            IsClipSelect(editActionParameterCopyTransition.TrackIndex, editActionParameterCopyTransition.ClipIndex);
            if (_arrayGroup != null)
            {
                value = _arrayGroup.Count;
                if (value < 2)
                {
                    result.CanDo = false;
                }
            }
            return result;
        }        
        /// <summary>
        /// CanExecuteToggleMotionTrack decides alone; the starting ErrorResult only supplies the
        /// result object.
        /// </summary>
        private IEditActionResult DoEditAction_MotionTrackEditorEnabled(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
        {
            IEditActionResult result = EditActionResultBase.ErrorResult;
            result.CanDo = CanExecuteToggleMotionTrack(parameter);
            return result;
        }            
        /// <summary>
        /// Shows Ungroup only when every group-selected clip belongs to one real group. [4] gives
        /// true. [UNGROUPCLIP] gives false. [4, UNGROUPCLIP] or [4, 7] give false because the count
        /// is not 1. This handler has the same parameter-type requirement as the Group check.
        /// </summary>
        private IEditActionResult DoEditAction_IsUnGroupVisible(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
        {
            IEditActionResult result = EditActionResultBase.ErrorResult;
            result.CanDo = false;
            int value = 0;
            EditActionParameterCopyTransition editActionParameterCopyTransition = parameter as EditActionParameterCopyTransition;
            IsClipSelect(editActionParameterCopyTransition.TrackIndex, editActionParameterCopyTransition.ClipIndex);
            if (_arrayGroup != null)
            {
                value = _arrayGroup.Count;
                if (value == 1)
                {
                    if (!_arrayGroup.Contains(UNGROUPCLIP))
                        result.CanDo = true;
                }
            }
            return result;
        }
        /// <summary>
        /// Takes every group-selected clip on every track out of its group by calling ModifyGroup
        /// with 0 and 0. Clips that are not group-selected keep their group, even if they share it
        /// with a selected clip. Like grouping, it changes tracks directly and always returns
        /// success.
        /// </summary>
        private IEditActionResult DoEditAction_selectionUngroup(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
        {
            if (actionType == EditActionType.CheckEnabled)
            {
                return EditActionResultBase.SuccessResult;
            }
            IEditActionResult successResult = EditActionResultBase.SuccessResult;
            for (uint trackIndex = 0u; trackIndex < TrackStructure.Count; trackIndex++)
            {
                Braveren.TaltaNia.ITrack track = Sequence.GetTrack(trackIndex);
                if (track != null)
                {
                    uint trackLength = track.GetTrackLength();
                    for (uint clipIndex = 0u; clipIndex < trackLength; clipIndex++)
                    {
                        if (track.IsGroupSelected(clipIndex))
                        {
                            track.ModifyGroup(clipIndex, 0, 0u);
                        }
                    }
                }
            }
            return successResult;
        }

        /// <summary>
        /// Selects the region that runs from track 0 to the last track of TrackStructure and from
        /// TimelineStart to TimelineEnd, using a sequence select command.
        /// </summary>
        private IEditActionResult DoEditAction_selectAllClips(EditActionType actionType, bool testOnly)
        {
            if (actionType == EditActionType.CheckEnabled)
            {
                return EditActionResultBase.SuccessResult;
            }
            IEditActionResult result = EditActionResultBase.SuccessResult;
            ISequenceSelectCommand sequenceSelectCommand = base.CreateCommand<ISequenceSelectCommand>();
            sequenceSelectCommand.SetSequence(GetSequence());
            sequenceSelectCommand.SetRegion(0u, (uint)(TrackStructure.Count - 1), new MTime(TimelineStart), new MTime(TimelineEnd), (SelectionType)0, false);
            sequenceSelectCommand.SetEditMode(EditMode);
            // The second argument to ExecuteCommand is true only for EditActionType.Do, and
            // testOnly is passed through unchanged. The clip, trim and range handlers below use
            // the same convention.
            result.CanDo = base.ExecuteCommand(sequenceSelectCommand, actionType == EditActionType.Do, testOnly);
            return result;
        }
        /// <summary>
        /// Clears trim points on the sequence through a command that needs only the sequence and
        /// the edit mode.
        /// </summary>
        private IEditActionResult DoEditAction_clearTrimPoints(EditActionType actionType, bool testOnly)
        {
            if (actionType == EditActionType.CheckEnabled)
            {
                return EditActionResultBase.SuccessResult;
            }
            IEditActionResult result = EditActionResultBase.SuccessResult;
            ISequenceClearTrimPointsCommand sequenceClearTrimPointsCommand = base.CreateCommand<ISequenceClearTrimPointsCommand>();
            sequenceClearTrimPointsCommand.SetSequence(GetSequence());
            sequenceClearTrimPointsCommand.SetEditMode(EditMode);
            result.CanDo = base.ExecuteCommand(sequenceClearTrimPointsCommand, actionType == EditActionType.Do, testOnly);
            return result;
        }
        /// <summary>
        /// Clears the clip selection through a command, using the same pattern as clearing trim
        /// points.
        /// </summary>
        private IEditActionResult DoEditAction_clearClipSelection(EditActionType actionType, bool testOnly)
        {
            if (actionType == EditActionType.CheckEnabled)
            {
                return EditActionResultBase.SuccessResult;
            }
            IEditActionResult result = EditActionResultBase.SuccessResult;
            ISequenceSelectionClearCommand sequenceSelectionClearCommand = base.CreateCommand<ISequenceSelectionClearCommand>();
            sequenceSelectionClearCommand.SetSequence(GetSequence());
            sequenceSelectionClearCommand.SetEditMode(EditMode);
            result.CanDo = base.ExecuteCommand(sequenceSelectionClearCommand, actionType == EditActionType.Do, testOnly);
            return result;
        }

        /// <summary>
        /// Deletes the selected clips. UpdatePanoramaView is raised after ExecuteCommand whatever
        /// the outcome, including test-only and failed runs.
        /// </summary>
        private IEditActionResult DoEditAction_clipDelete(EditActionType actionType, bool testOnly)
        {
            if (actionType == EditActionType.CheckEnabled)
            {
                return EditActionResultBase.SuccessResult;
            }
            IEditActionResult result = EditActionResultBase.SuccessResult;
            ISequenceDeleteSelectedCommand sequenceDeleteSelectedCommand = base.CreateCommand<ISequenceDeleteSelectedCommand>();
            sequenceDeleteSelectedCommand.SetSequence(GetSequence());
            sequenceDeleteSelectedCommand.SetEditMode(EditMode);
            result.CanDo = base.ExecuteCommand(sequenceDeleteSelectedCommand, actionType == EditActionType.Do, testOnly);
            OnPropertyChanged("UpdatePanoramaView");
            return result;
        }
        /// <summary>
        /// Works like the overload without a parameter, but it can also mark the delete as a
        /// subcommand. A null parameter skips that step. A non-null parameter must be an
        /// EditActionParameterClipMove, because for any other type the as-cast gives null and
        /// reading IsSubCommand throws.
        /// </summary>
        private IEditActionResult DoEditAction_clipDelete(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
        {
            if (actionType == EditActionType.CheckEnabled)
            {
                return EditActionResultBase.SuccessResult;
            }
            IEditActionResult result = EditActionResultBase.SuccessResult;
            ISequenceDeleteSelectedCommand sequenceDeleteSelectedCommand = base.CreateCommand<ISequenceDeleteSelectedCommand>();
            sequenceDeleteSelectedCommand.SetSequence(GetSequence());
            sequenceDeleteSelectedCommand.SetEditMode(EditMode);
            if (parameter != null)
            {
                EditActionParameterClipMove editActionParameterClipMove = parameter as EditActionParameterClipMove;
                sequenceDeleteSelectedCommand.IsSubcommand = editActionParameterClipMove.IsSubCommand;
            }
            result.CanDo = base.ExecuteCommand(sequenceDeleteSelectedCommand, actionType == EditActionType.Do, testOnly);
            OnPropertyChanged("UpdatePanoramaView");
            return result;
        }
        /// <summary>
        /// Sets the sequence range to the requested start and end after both are aligned to the
        /// video frame length. The feature check comes after the CheckEnabled shortcut, so
        /// CheckEnabled reports success even when the feature is off, and only a real run fails.
        /// </summary>
        private IEditActionResult DoEditAction_rangeSet(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
        {
            if (actionType == EditActionType.CheckEnabled)
            {
                return EditActionResultBase.SuccessResult;
            }
            IEditActionResult result = EditActionResultBase.SuccessResult;
            if (!_pixie.IsFeatureEnabled(PixieFeatureenum.PixieFeatureenum_NextGenUserSettings))
            {
                return EditActionResultBase.ErrorResult;
            }
            EditActionParameterRangeSet editActionParameterRangeSet = parameter as EditActionParameterRangeSet;
            MTime mtime = new MTime(editActionParameterRangeSet.Start).Align((double)VideoFormat.FrameLength);
            MTime mtime2 = new MTime(editActionParameterRangeSet.End).Align((double)VideoFormat.FrameLength);
            // If Start and End align to the same frame time, or End lies before Start, the range
            // would be empty or inverted, so the action fails before any command is created.
            if (mtime2 <= mtime)
            {
                return EditActionResultBase.ErrorResult;
            }
            ISequenceSetRangeCommand sequenceSetRangeCommand = CreateCommand<ISequenceSetRangeCommand>();
            sequenceSetRangeCommand.SetSequence(GetSequence());
            sequenceSetRangeCommand.SetEditMode(EditMode);
            sequenceSetRangeCommand.Start = mtime;
            sequenceSetRangeCommand.End = mtime2;
            // MagneticFrames is forwarded as the command's snap setting.
            sequenceSetRangeCommand.SnapFrames = MagneticFrames;
            result.CanDo = ExecuteCommand(sequenceSetRangeCommand, actionType == EditActionType.Do, testOnly);
            return result;
        }

        /// <summary>
        /// Moves or copies the active range so that it starts at the scrubber. TimeShift is the
        /// scrubber time minus the range start. A range starting at 10 s with the scrubber at 25 s
        /// gives a shift of +15 s, and a scrubber at 5 s gives −5 s. With no active range, no
        /// command is built and the ErrorResult, whose CanDo is not set here, is returned.
        /// </summary>
        private IEditActionResult DoEditAction_rangeMoveCopy(EditActionType actionType, bool copy, bool testOnly)
        {
            if (actionType == EditActionType.CheckEnabled)
            {
                return EditActionResultBase.SuccessResult;
            }
            IEditActionResult result = EditActionResultBase.ErrorResult;
            MTime start;
            MTime mtime;
            if (Sequence.GetActiveRange(out start, out mtime))
            {
                ISequenceMoveRangeCommand sequenceMoveRangeCommand = CreateCommand<ISequenceMoveRangeCommand>();
                sequenceMoveRangeCommand.Copy = copy;
                sequenceMoveRangeCommand.TimeShift = (MTime)ScrubberTime - start;
                sequenceMoveRangeCommand.SetSequence(GetSequence());
                sequenceMoveRangeCommand.SetEditMode(EditMode);
                result.CanDo = ExecuteCommand(sequenceMoveRangeCommand, actionType == EditActionType.Do, testOnly);
            }
            return result;
        }
        /// <summary>
        /// Deletes the gaps in the active range. The result starts as ErrorResult, but
        /// ExecuteCommand always overwrites its CanDo, as in the two range handlers below.
        /// </summary>
        private IEditActionResult DoEditAction_rangeDeleteGaps(EditActionType actionType, bool testOnly)
        {
            if (actionType == EditActionType.CheckEnabled)
            {
                return EditActionResultBase.SuccessResult;
            }
            IEditActionResult result = EditActionResultBase.ErrorResult;
            ISequenceDeleteRangeGapsCommand sequenceDeleteRangeGapsCommand = CreateCommand<ISequenceDeleteRangeGapsCommand>();
            sequenceDeleteRangeGapsCommand.SetSequence(GetSequence());
            sequenceDeleteRangeGapsCommand.SetEditMode(EditMode);
            result.CanDo = ExecuteCommand(sequenceDeleteRangeGapsCommand, actionType == EditActionType.Do, testOnly);
            return result;
        }
        
        /// <summary>
        /// Deletes the range through ISequenceDeleteRangeCommand; only the command type differs
        /// from the gap deletion above.
        /// </summary>
        private IEditActionResult DoEditAction_rangeDelete(EditActionType actionType, bool testOnly)
        {
            if (actionType == EditActionType.CheckEnabled)
            {
                return EditActionResultBase.SuccessResult;
            }
            IEditActionResult result = EditActionResultBase.ErrorResult;
            ISequenceDeleteRangeCommand sequenceDeleteRangeCommand = CreateCommand<ISequenceDeleteRangeCommand>();
            sequenceDeleteRangeCommand.SetSequence(GetSequence());
            sequenceDeleteRangeCommand.SetEditMode(EditMode);
            result.CanDo = ExecuteCommand(sequenceDeleteRangeCommand, actionType == EditActionType.Do, testOnly);
            return result;
        }
        /// <summary>
        /// Clears the range through ISequenceClearRangeCommand, using the same pattern.
        /// </summary>
        private IEditActionResult DoEditAction_rangeClear(EditActionType actionType, bool testOnly)
        {
            if (actionType == EditActionType.CheckEnabled)
            {
                return EditActionResultBase.SuccessResult;
            }
            IEditActionResult result = EditActionResultBase.ErrorResult;
            ISequenceClearRangeCommand sequenceClearRangeCommand = CreateCommand<ISequenceClearRangeCommand>();
            sequenceClearRangeCommand.SetSequence(GetSequence());
            sequenceClearRangeCommand.SetEditMode(EditMode);
            result.CanDo = ExecuteCommand(sequenceClearRangeCommand, actionType == EditActionType.Do, testOnly);
            return result;
        }

        /// <summary>
        /// Makes the given track the main track. The parameter must be an
        /// EditActionParameterTrackIndex, or reading TrackIndex throws after the as-cast.
        /// </summary>
        private IEditActionResult DoEditAction_setMainTrack(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
        {
            if (actionType == EditActionType.CheckEnabled)
            {
                return EditActionResultBase.SuccessResult;
            }
            IEditActionResult result = EditActionResultBase.ErrorResult;
            EditActionParameterTrackIndex editActionParameterTrackIndex = parameter as EditActionParameterTrackIndex;
            ISequenceSetMainTrackCommand sequenceSetMainTrackCommand = CreateCommand<ISequenceSetMainTrackCommand>();
            sequenceSetMainTrackCommand.SetSequence(GetSequence());
            sequenceSetMainTrackCommand.SetEditMode(EditMode);
            sequenceSetMainTrackCommand.TrackIndex = editActionParameterTrackIndex.TrackIndex;
            result.CanDo = ExecuteCommand(sequenceSetMainTrackCommand, actionType == EditActionType.Do, testOnly);
            return result;
        }
        /// <summary>
        /// Makes the given track the story track, with the same parameter requirement as the
        /// main-track action.
        /// </summary>
        private IEditActionResult DoEditAction_setStoryTrack(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
        {
            if (actionType == EditActionType.CheckEnabled)
            {
                return EditActionResultBase.SuccessResult;
            }
            IEditActionResult result = EditActionResultBase.ErrorResult;
            EditActionParameterTrackIndex editActionParameterTrackIndex = parameter as EditActionParameterTrackIndex;
            ISequenceSetStoryTrackCommand sequenceSetStoryTrackCommand = CreateCommand<ISequenceSetStoryTrackCommand>();
            sequenceSetStoryTrackCommand.SetSequence(GetSequence());
            sequenceSetStoryTrackCommand.SetEditMode(EditMode);
            sequenceSetStoryTrackCommand.TrackIndex = editActionParameterTrackIndex.TrackIndex;
            result.CanDo = ExecuteCommand(sequenceSetStoryTrackCommand, actionType == EditActionType.Do, testOnly);
            return result;
        }

        /// <summary>
        /// Turns keyframing on or off for some parameters of a clip effect's property at the
        /// scrubber position. Unlike most handlers, CheckEnabled returns ErrorResult. Only
        /// DoWithoutUI commits. Every other action type runs the command with Simulate set, and
        /// testOnly is not used. The method returns SuccessResult once the command has been issued,
        /// whatever ExecuteCommand reports.
        /// </summary>
        private IEditActionResult DoEditAction_PropertyParameterChange(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
        {
            EditActionPropertyParameterChange editActionPropertyParameterChange = parameter as EditActionPropertyParameterChange;
            if (actionType == EditActionType.CheckEnabled || editActionPropertyParameterChange == null || Sequence == null)
            {
                return EditActionResultBase.ErrorResult;
            }
            Braveren.TaltaNia.ITrack track = Sequence.GetTrack(editActionPropertyParameterChange.TrackIndex);
            IOperatorProperty @operator =  editActionPropertyParameterChange.Effect.GetProperty(editActionPropertyParameterChange.Effect.Categories);
            if (@operator == null || track == null)
            {
                return EditActionResultBase.ErrorResult;
            }
            bool commit = actionType == EditActionType.DoWithoutUI;
            // The command comes from the application-wide ICommandRegistry rather than the base
            // CreateCommand, so it is not bound to a sequence or an edit mode.
            ICommandRegistry commandRegistry = Braveren.AppFramework.PublicInterface.Get<ICommandRegistry>();
            if (commandRegistry == null)
            {
                return EditActionResultBase.ErrorResult;
            }
            int levelParamID = 6;
            List<int> list = new List<int>();
            // Normal selects every parameter except levelParamID, and Level selects only
            // levelParamID. For example, parameters with IDs 1, 2, 6 and 8 under Normal give [1,
            // 2, 8]. Any other PropertyType leaves the list empty.
            switch (editActionPropertyParameterChange.PropertyType)
            {
                case PropertyType.Normal:
                    foreach (IParameter p in @operator.Parameters)
                    {
                        if (p.ID != levelParamID)
                        {
                            list.Add(p.ID);
                        }
                    }
                    break;
                case PropertyType.Level:
                    list.Add(levelParamID);
                    break;
            }
            IPropertyChangedCommand propertyChangedCommand = commandRegistry.CreateCommand<IPropertyChangedCommand>();
            propertyChangedCommand.Simulate = !commit;
            propertyChangedCommand.EffectId = editActionPropertyParameterChange.Effect.ObjectId;
            propertyChangedCommand.SetAction(editActionPropertyParameterChange.EnableKeyframe ? OperatorParameterAction.EnableKeyframes : OperatorParameterAction.DisableKeyframes);
            propertyChangedCommand.SetParameterIDs(list.ToArray());
            propertyChangedCommand.EffectDuration = track.GetDuration(editActionPropertyParameterChange.ClipIndex);
            // The scrubber's timeline time is turned into time inside the clip and snapped to the
            // frame length, so the keyframe falls on a frame of that clip.
            propertyChangedCommand.SetPosition(SequenceHelper.TimelineTimeToClipTime((MTime)ScrubberTime, track, editActionPropertyParameterChange.ClipIndex).Align(FrameLength));
            propertyChangedCommand.ChangeType = editActionPropertyParameterChange.PropertyType;
            propertyChangedCommand.SetActions(null);
            propertyChangedCommand.KeySnapTolerance = (MTime)FrameLength;
            ExecuteCommand(propertyChangedCommand, commit);
            return EditActionResultBase.SuccessResult;
        }
        /// <summary>
        /// Edits the level keyframes of the effect that GetEffect finds on one clip by the given
        /// GUID. The Action decides which helper runs. CheckEnabled, a parameter of the wrong type,
        /// a missing track or a missing effect return ErrorResult. Every branch that is reached,
        /// including Set when it does nothing, ends in SuccessResult, except a DeleteKey with no
        /// property.
        /// </summary>
        private IEditActionResult DoEditAction_TransparencyKeyframs(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
        {
            if (actionType == EditActionType.CheckEnabled)
            {
                return EditActionResultBase.ErrorResult;
            }
            EditActionParameterVolumeKeyFrame editActionParameterVolumeKeyFrame = parameter as EditActionParameterVolumeKeyFrame;
            if (editActionParameterVolumeKeyFrame == null)
            {
                return EditActionResultBase.ErrorResult;
            }
            Braveren.TaltaNia.ITrack track = Sequence.GetTrack(editActionParameterVolumeKeyFrame.TrackIndex);
            if (track == null)
            {
                return EditActionResultBase.ErrorResult;
            }
            IEffect effect = GetEffect(editActionParameterVolumeKeyFrame.TrackIndex, editActionParameterVolumeKeyFrame.ClipIndex, new Guid("1AA2AED0-17F4-460C-B1B8-E71DC489EC7D"));
            if (effect == null)
            {
                return EditActionResultBase.ErrorResult;
            }
            switch (editActionParameterVolumeKeyFrame.Action)
            {
                case ViewKeyFrameListAction.Set:
                    {
                        // SequenceHelper.GetTransparencyEffectKey decides what Set means at this
                        // position. Level adjusts the existing level. Create adds a keyframe on
                        // parameter 6 with Value × 100, so 0.35 becomes 35. Any other answer does
                        // nothing.
                        ViewKeyFrameListAction transparencyEffectKey = SequenceHelper.GetTransparencyEffectKey(Sequence, editActionParameterVolumeKeyFrame.TrackIndex, editActionParameterVolumeKeyFrame.ClipIndex, editActionParameterVolumeKeyFrame.Position);
                        if (transparencyEffectKey != ViewKeyFrameListAction.Level)
                        {
                            if (transparencyEffectKey != ViewKeyFrameListAction.Create)
                            {
                                break;
                            }
                            ExecutePropertyEffectChange(new OperatorInterpolationAction[]
                            {
                            GetSetAction(6, editActionParameterVolumeKeyFrame.Value * 100.0, editActionParameterVolumeKeyFrame.Position)
                            }, effect, track.GetDuration(editActionParameterVolumeKeyFrame.ClipIndex), PropertyType.Level, actionType == EditActionType.DoWithoutUI);
                            break;
                        }
                        else
                        {
                            EffectKeyframeAction_Level(effect, track.GetDuration(editActionParameterVolumeKeyFrame.ClipIndex), actionType, editActionParameterVolumeKeyFrame, testOnly);
                            break;
                        }
                    }
                case ViewKeyFrameListAction.Level:
                    EffectKeyframeAction_Level(effect, track.GetDuration(editActionParameterVolumeKeyFrame.ClipIndex), actionType, editActionParameterVolumeKeyFrame, testOnly);
                    break;
                case ViewKeyFrameListAction.Move:
                    EffectKeyframeAction_Move(effect, track.GetDuration(editActionParameterVolumeKeyFrame.ClipIndex), actionType, editActionParameterVolumeKeyFrame, testOnly);
                    break;
                case ViewKeyFrameListAction.Slip:
                    EffectKeyframeAction_Slip(effect, track.GetDuration(editActionParameterVolumeKeyFrame.ClipIndex), actionType, editActionParameterVolumeKeyFrame, testOnly);
                    break;
                case ViewKeyFrameListAction.AddKey:
                case ViewKeyFrameListAction.Insert:
                    EffectKeyframeAction_Add(effect, track.GetDuration(editActionParameterVolumeKeyFrame.ClipIndex), actionType, editActionParameterVolumeKeyFrame, testOnly);
                    break;
                case ViewKeyFrameListAction.DeleteKey:
                    {
                        // The property's duration is set to the clip's duration before its
                        // keyframes are read.
                        IOperatorProperty property = effect.GetProperty(effect.Categories);
                        if (property == null)
                        {
                            return EditActionResultBase.ErrorResult;
                        }
                        property.Duration = track.GetDuration(editActionParameterVolumeKeyFrame.ClipIndex);
                        IParameter parameter2 = property.Parameters[6];
                        // When the only keyframe of the parameter at index 6 lies exactly at
                        // Position, deleting it turns off Level keyframing through
                        // DoEditAction_PropertyParameterChange instead of deleting it. Otherwise
                        // only the keyframes at that position are deleted.
                        if (parameter2.Keyframes.Count == 1 && parameter2.Keyframes[0].key.Time == editActionParameterVolumeKeyFrame.Position)
                        {
                            DoEditAction_PropertyParameterChange(actionType, new EditActionPropertyParameterChange(effect, false, PropertyType.Level, editActionParameterVolumeKeyFrame.TrackIndex, editActionParameterVolumeKeyFrame.ClipIndex), testOnly);
                            return EditActionResultBase.SuccessResult;
                        }
                        DeletePropertyKeyframes(effect, track.GetDuration(editActionParameterVolumeKeyFrame.ClipIndex), editActionParameterVolumeKeyFrame.Position, actionType, PropertyType.Level);
                        break;
                    }
                case ViewKeyFrameListAction.DeleteAllKeys:
                    EffectKeyframeAction_DeleteAllKey(effect, track.GetDuration(editActionParameterVolumeKeyFrame.ClipIndex), actionType, editActionParameterVolumeKeyFrame, testOnly);
                    break;
            }
            return EditActionResultBase.SuccessResult;
        }
        /// <summary>
        /// Applies a transparency value to a whole track. Value is read as a 0–1 opacity. It is
        /// scaled to percent, clamped to 0–100 and inverted. For example, 0.3 gives 30 and then 70,
        /// 1.2 gives 100 and then 0, and −0.1 gives 0 and then 100.
        /// </summary>
        private IEditActionResult DoEditAction_TransparencyTrack(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
        {
            if (actionType == EditActionType.CheckEnabled)
            {
                return EditActionResultBase.ErrorResult;
            }
            EditActionParameterVolumeKeyFrame editActionParameterVolumeKeyFrame = parameter as EditActionParameterVolumeKeyFrame;
            if (editActionParameterVolumeKeyFrame == null)
            {
                return EditActionResultBase.ErrorResult;
            }
            Braveren.TaltaNia.ITrack track = Sequence.GetTrack(editActionParameterVolumeKeyFrame.TrackIndex);
            if (track == null)
            {
                return EditActionResultBase.ErrorResult;
            }
            IEditActionResult successResult = EditActionResultBase.SuccessResult;
            // When the track has no transparency effect and Value is 1.0 or more, the result would
            // be 0 transparency, so success is returned without creating an effect.
            if (GetEffect(editActionParameterVolumeKeyFrame.TrackIndex, JalreVia.TransparencyPropertyEffectGUID) == null && editActionParameterVolumeKeyFrame.Value >= 1.0)
            {
                return successResult;
            }
            IApplyTrackTransparencyCommand applyTrackTransparencyCommand = CreateCommand<IApplyTrackTransparencyCommand>();
            applyTrackTransparencyCommand.SetSequence(GetSequence());
            applyTrackTransparencyCommand.SetEditMode(EditMode);
            applyTrackTransparencyCommand.TrackIndex = editActionParameterVolumeKeyFrame.TrackIndex;
            double truncatedTransparency = editActionParameterVolumeKeyFrame.Value * 100.0;
            truncatedTransparency = 100.0 - Math.Min(100.0, Math.Max(0.0, truncatedTransparency));
            applyTrackTransparencyCommand.Transparency = truncatedTransparency;
            
            // Here the do flag is true for every action type except DoWithoutUI, the opposite of
            // the Do-only test used by the selection and range handlers.
            successResult.CanDo = base.ExecuteCommand(applyTrackTransparencyCommand, !(actionType == EditActionType.DoWithoutUI), testOnly);
            return successResult;
        }
    }
}
