/*
 * Handles the timeline's click selection, clipboard copy, cut and paste, and track edit actions,
 * each as a DoEditAction_ method taking an EditActionType, a parameter and a testOnly flag. Most
 * actions return a success result at once for CommandExecuted. Otherwise they start from an error
 * result and set CanDo from a check or from base.ExecuteCommand. ExecuteCommand receives the built
 * sequence command, whether the action type is ExecuteCommand, and testOnly. Clip selection works
 * on the shared _selectAllClip list and _arrayGroup collection: it rebuilds or toggles the list,
 * runs SelectClipBFSTraverse and ClearUnnecessaryClip on it, and applies it through SelectSingle
 * or ClipSelectCommand. Copy actions put an IClipboardObject from the sequence on the system
 * clipboard under the DragDropFormats.Braveren_PinnacleServices_IClipboardObject format, and paste
 * actions read that object back into paste commands.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;

using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using PinnacleServices = Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// 表示时间线编辑模型的类。
    /// </summary>
    public partial class TimelineModel : SequenceModel, ITimelineModel, IVolumeOperator, IResolutionSettings
    {
        /// <summary>
        /// Applies the whole _selectAllClip list at once. ClearSelectGroup runs first, then each
        /// entry whose track index is below the current track count and whose clip index is below
        /// that track's length is passed to ClipSelectCommand with the time from GetClickClipTime.
        /// Entries out of range are skipped. It always returns true, and callers store that value
        /// directly as CanDo.
        /// </summary>
        private bool AllClipsSelectCommand()
        {
            ClearSelectGroup();
            foreach (ClipInfo clipInfo in _selectAllClip)
            {
                if (clipInfo.trackIndex < Sequence.GetTrackCount())
                {
                    Braveren.TaltaNia.ITrack hTrack = Sequence.GetTrack(clipInfo.trackIndex);
                    double clipTime = GetClickClipTime(hTrack, clipInfo.clipIndex);
                    if (hTrack != null &&
                        clipInfo.clipIndex < hTrack.GetTrackLength() )
                        ClipSelectCommand(clipInfo.trackIndex, GetClickClipTime(hTrack, clipInfo.clipIndex));
                }
            }
            return true;
        }

        /// <summary>
        /// 将被板块包含的Clip删除
        /// </summary>
        private void ClearUnnecessaryClip()
        {
            // Walks the list from the end, so removing an entry cannot shift an entry not yet
            // visited. For example, with three entries, removing the one at index 2 leaves the
            // loop to continue at index 1 unaffected.
            for (int index = _selectAllClip.Count - 1; index >= 0; --index)
            {
                ClipInfo clipInfo = _selectAllClip[index];
                if (clipInfo.trackIndex < Sequence.GetTrackCount())
                {
                    Braveren.TaltaNia.ITrack hTrack = Sequence.GetTrack(clipInfo.trackIndex);
                    // Only clips on a track whose sub level is above zero are candidates. Clips on
                    // top-level tracks always stay in the list.
                    if (hTrack != null &&
                        clipInfo.clipIndex < hTrack.GetTrackLength() &&
                        Sequence.GetTrackSubLevel(clipInfo.trackIndex) > 0)
                    {
                        // The clip's start and end times (GetClipTime with 0 and 1), its media
                        // GUID and its index are checked by FatherTrackClip against the track just
                        // above, trackIndex - 1. A true result drops the entry from the selection.
                        if (FatherTrackClip(clipInfo.trackIndex - 1, hTrack.GetClipTime(clipInfo.clipIndex, 0), hTrack.GetClipTime(clipInfo.clipIndex, 1),
                                            SequenceHelper.GetClipMediaGuid(hTrack, clipInfo.clipIndex), clipInfo.clipIndex))
                        {
                            _selectAllClip.Remove(clipInfo);
                        }

                    }
                }
            }
        }

        /// <summary>
        /// 移除group中所有的clip
        /// </summary>
        /// <param name="groupID"></param>
        private void RemoveGroupClip(uint groupID)
        {
            // Scans every track index below TrackStructure.Count and every clip on each track.
            // Each clip whose group ID equals groupID and that is in _selectAllClip is deselected,
            // so a group leaves the selection as one unit.
            for (uint n = 0; n < this.TrackStructure.Count; n++)
            {
                Braveren.TaltaNia.ITrack hTrack = Sequence.GetTrack(n);
                if (hTrack != null)
                {
                    uint trackLength = hTrack.GetTrackLength();
                    for (uint i = 0; i < trackLength; i++)
                    {
                        uint groupTemp = hTrack.GetGroup(i);
                        if (groupTemp == groupID)
                        {
                            // A new ClipInfo is built from the loop indices and looked up in the
                            // list, so finding it depends on how ClipInfo compares equal rather
                            // than on holding the same instance.
                            ClipInfo clip = new ClipInfo();
                            clip.clipIndex = i;
                            clip.trackIndex = n;
                            if (_selectAllClip.Contains(clip))
                            {
                                _selectAllClip.Remove(clip);
                                // ClipSelectCommand is called for each removed clip, the same call
                                // AllClipsSelectCommand makes for each selected clip.
                                ClipSelectCommand(clip.trackIndex, GetClickClipTime(hTrack, clip.clipIndex));
                            }
                        }

                    }
                }
            }
        }

        /// <summary>
        /// 删除clip
        /// </summary>
        /// <param name="clip"></param>
        private bool RemoveSelectClip(ClipInfo clip)
        {
            // Returns false only when the track index is at or beyond the track count, or the
            // track is null. Otherwise it returns true, even when the clip was not in the list and
            // nothing changed.
            if (clip.trackIndex >= Sequence.GetTrackCount())
                return false;
            Braveren.TaltaNia.ITrack hTrack = Sequence.GetTrack(clip.trackIndex);
            if (hTrack == null)
                return false;
            // A clip whose group is UNGROUPCLIP is deselected on its own. A grouped clip makes
            // RemoveGroupClip deselect every selected member of that group across all tracks, so
            // an Extend click on one member removes the whole group.
            uint GroupID = hTrack.GetGroup(clip.clipIndex);
            if (GroupID == UNGROUPCLIP) //非板块，取消当前clip
            {
                if (_selectAllClip.Contains(clip))
                {
                    _selectAllClip.Remove(clip);
                    ClipSelectCommand(clip.trackIndex, GetClickClipTime(hTrack, clip.clipIndex));
                }
            }
            else //属于板块，遍历删除
            {
                RemoveGroupClip(GroupID);
            }
            return true;
        }

        /// <summary>
        /// Handles a click selection. The click is tried, in order, against the mouse-cursor
        /// single-clip path, a clip lookup on StartTrack at StartTime, and the group check. After
        /// that it goes to the Replace branch, the Extend branch, or, for any other selection type,
        /// the Shift handling.
        /// </summary>
        private IEditActionResult DoEditAction_clipSelect(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
        {
            if (actionType == EditActionType.CommandExecuted)
            {
                return EditActionResultBase.SuccessResult;
            }
            // CanDo is set to true on the error result, so every early return below still reports
            // the click as doable. Only SelectSingle, AllClipsSelectCommand or RemoveSelectClip
            // overwrite it.
            IEditActionResult error = EditActionResultBase.ErrorResult;
            error.CanDo = true;

            EditActionParameterSelect paramSelect = parameter as EditActionParameterSelect;

            // GetMultipleGroup runs before the group test below reads _arrayGroup.
            GetMultipleGroup(); // 获取板块数组

            // When SelectMouseClip returns true, nothing after it runs, including the
            // ClickClipCursor call at the end.
            if (SelectMouseClip(paramSelect)) //鼠标光标点击，单CLIP选中
                return error;
            if (paramSelect.StartTrack >= Sequence.GetTrackCount())
                return error;

            Braveren.TaltaNia.ITrack hTrack = Sequence.GetTrack(paramSelect.StartTrack);
            if (hTrack == null)
                return error;

            UInt32 nClipIndex, nClipIndexEnd;
            // Looks for clips in the one-frame window from StartTime to StartTime plus
            // VideoFormat.FrameLength. The first out value, nClipIndexEnd, is the index used as
            // the clicked clip from here on.
            hTrack.GetRange(new Braveren.TaltaNia.MTime(paramSelect.StartTime), new Braveren.TaltaNia.MTime(paramSelect.StartTime) + VideoFormat.FrameLength,
                                                                        out nClipIndexEnd, out nClipIndex);
            // Equal outputs, for example 4 and 4, mean the window holds no clip, and the click
            // selects nothing.
            if (nClipIndex == nClipIndexEnd)        //未找到
                return error;
 
            uint group = hTrack.GetGroup(nClipIndexEnd);    //要求选中的clip是否属于任意板块
            // A clicked clip in a group listed in _arrayGroup, without Extend, leaves the
            // selection unchanged and only calls ClickClipCursor. This call is made even when
            // testOnly is set. Extend clicks on grouped clips fall through so they can be added or
            // removed.
            if (group != UNGROUPCLIP && _arrayGroup.Contains(group) && paramSelect.SelectionType != Braveren.TaltaNia.SelectionType.Extend)   //是板块且不是添加状态,则将当前时间置于选中CLIP的起始时间
            {
                ClickClipCursor(paramSelect);

                return error;
            }
            
            if (paramSelect.SelectionType == Braveren.TaltaNia.SelectionType.Replace)        //Replace 替换已经存在的Selections
            {
                ClipInfo clip = new ClipInfo();
                clip.trackIndex = paramSelect.StartTrack;
                clip.clipIndex = nClipIndexEnd;
                // Replace on a clip already in _selectAllClip keeps the list as it is and passes
                // the clicked clip to SelectSingle with null user data.
                if (_selectAllClip.Contains(clip))
                {
                    error.CanDo = SelectSingle(clip.trackIndex, new Braveren.TaltaNia.MTime(GetClickClipTime(hTrack, clip.clipIndex)), paramSelect.SelectionType, null);
                    OnPropertyChanged("CheckPanoramaView"); //检查是否修改过或需要走预览线
                }
                else
                {
                    // Otherwise both the group collection and the clip list are cleared, so the
                    // clicked clip starts a new selection.
                    _arrayGroup.Clear();
                    _selectAllClip.Clear();
                    if (!_selectAllClip.Contains(clip))
                    {
                        _selectAllClip.Add(clip);
                        // SelectClipBFSTraverse starts from the clicked clip and can add entries
                        // to _selectAllClip. ClearUnnecessaryClip runs after it so that those
                        // additions are pruned too.
                        SelectClipBFSTraverse(paramSelect.StartTrack, nClipIndexEnd);     //查找相关重合的Clip

                    }
                    ClearUnnecessaryClip(); //将被板块包含的Clip删除

                    // After pruning, a single remaining entry goes through SelectSingle with the
                    // parameter's UserData. That entry can differ from the clicked clip if pruning
                    // removed the clicked clip. Zero or several entries go through
                    // AllClipsSelectCommand.
                    if (_selectAllClip.Count == 1)          //只有一个Clip，则使用单选中实现
                    {
                        ClipInfo o = _selectAllClip[0];
                        hTrack = Sequence.GetTrack(o.trackIndex);
                        error.CanDo = SelectSingle(o.trackIndex, new Braveren.TaltaNia.MTime(GetClickClipTime(hTrack, o.clipIndex)), paramSelect.SelectionType, paramSelect.UserData);
                        OnPropertyChanged("UpdatePanoramaView");    //检查是否修改过或需要走预览线
                    }
                    else
                        error.CanDo = AllClipsSelectCommand();
                }
            }
            else if (paramSelect.SelectionType == Braveren.TaltaNia.SelectionType.Extend)//第一次一组CLIP添加
            {
                ClipInfo clip = new ClipInfo();
                clip.trackIndex = paramSelect.StartTrack;
                clip.clipIndex = nClipIndexEnd;
                // Extend toggles the clicked clip. An unlisted clip is added and expanded as in
                // Replace, but the existing selection is kept, and the single-entry case passes
                // null user data. A listed clip is removed together with its whole group, if it
                // has one.
                if (!_selectAllClip.Contains(clip))
                {
                    _selectAllClip.Add(clip);
                    SelectClipBFSTraverse(paramSelect.StartTrack, nClipIndexEnd);     //查找相关重合的Clip
                    ClearUnnecessaryClip(); //将被板块包含的Clip删除

                    if (_selectAllClip.Count == 1)          //只有一个Clip，则使用单选中实现
                    {
                        ClipInfo o = _selectAllClip[0];
                        hTrack = Sequence.GetTrack(o.trackIndex);
                        error.CanDo = SelectSingle(o.trackIndex, new Braveren.TaltaNia.MTime(GetClickClipTime(hTrack, o.clipIndex)), paramSelect.SelectionType, null);
                    }
                    else
                    {
                        error.CanDo = AllClipsSelectCommand();
                    }
                }
                else
                {
                    error.CanDo = RemoveSelectClip(clip);
                }
            }
            else //Shift
            {
                // The remaining selection type is handled entirely by SelectShiftClip, and CanDo
                // stays true.
                SelectShiftClip(paramSelect);
            }
            // Unless only testing, every Replace, Extend and Shift click ends by moving the cursor
            // with ClickClipCursor.
            if (!testOnly)                                                                    //是否影响当前cursor
                ClickClipCursor(paramSelect);
            
            return error;
        }
        /// <summary>
        /// Pastes from the system clipboard by passing its data object to
        /// DoEditAction_PasteToMovie, which does the format and content checks. A missing data
        /// object gives an error result.
        /// </summary>
        private IEditActionResult DoEditAction_SelectionPasteToMovie(EditActionType actionType, EditActionParameterBase parameter,
                                                                   bool testOnly)
        {
            if (actionType == EditActionType.CommandExecuted)
            {
                return EditActionResultBase.SuccessResult;
            }
            IDataObject dataObject = AppFramework.WPF.ClipboardWrapper.GetDataObject();
            if (dataObject == null)
            {
                return EditActionResultBase.ErrorResult;
            }

            return DoEditAction_PasteToMovie(actionType, parameter, dataObject, testOnly);
        }
        /// <summary>
        /// Pastes a clipboard object at the scrubber time through an IPasteToSequenceCommand, like
        /// DoEditAction_PasteToMovie. This version also copies SrcClipMaskIndex into EffectIndex
        /// when the parameter is an EditActionParameterClipMask.
        /// </summary>
        private IEditActionResult DoEditAction_PasteToClipMask(EditActionType actionType, EditActionParameterBase parameter,
                                                    System.Windows.IDataObject iDO, bool testOnly)
        {
            if (actionType == EditActionType.CommandExecuted)
            {
                return EditActionResultBase.SuccessResult;
            }
            IEditActionResult result = EditActionResultBase.ErrorResult;
            if (iDO == null)
            {
                return result;
            }
            if (!iDO.GetDataPresent(DragDropFormats.Braveren_PinnacleServices_IClipboardObject))
            {
                return result;
            }
            // The as-cast yields null when the stored data is missing or of another type, so it is
            // checked separately from GetDataPresent.
            Braveren.TaltaNia.IClipboardObject clipboard = AppFramework.WPF.DataObjectHelper.GetData(iDO, DragDropFormats.Braveren_PinnacleServices_IClipboardObject) as Braveren.TaltaNia.IClipboardObject;
            if (clipboard == null)
            {
                return result;
            }

            EditActionParameterClipMask editActionParameterClipMask = parameter as EditActionParameterClipMask;

            PinnacleServices.Commands.Sequence.IPasteToSequenceCommand pasteToSequence =
                CreateCommand<PinnacleServices.Commands.Sequence.IPasteToSequenceCommand>();
            if(pasteToSequence!=null)
            {
                pasteToSequence.SetSequence(this.GetSequence());
                pasteToSequence.SetEditMode(this.EditMode);
                // Without an EditActionParameterClipMask, TrackIndex is set to (uint)int.MaxValue,
                // 2147483647, instead of an index taken from the parameter.
                if (editActionParameterClipMask == null)
                {
                    pasteToSequence.TrackIndex = (uint)int.MaxValue;
                }
                else
                {
                    pasteToSequence.TrackIndex = editActionParameterClipMask.TrackIndex;
                }
                pasteToSequence.Position = (Braveren.TaltaNia.MTime)this.ScrubberTime;
                pasteToSequence.Clipboard = clipboard;
                if (editActionParameterClipMask != null)
                {
                    pasteToSequence.EffectIndex = editActionParameterClipMask.SrcClipMaskIndex;
                }
                // Passing actionType == ExecuteCommand together with testOnly lets the same call
                // serve both as a can-do check and as a real execution, and its result becomes
                // CanDo. If CreateCommand returns null, CanDo keeps the error result's value.
                result.CanDo = base.ExecuteCommand(pasteToSequence, (actionType == EditActionType.ExecuteCommand), testOnly);
            }
            return result;
        }
        /// <summary>
        /// Same flow as DoEditAction_PasteToClipMask, without the effect index. An
        /// EditActionParameterTrackIndex supplies the track, otherwise (uint)int.MaxValue is used,
        /// and the paste goes to the current ScrubberTime.
        /// </summary>
        private IEditActionResult DoEditAction_PasteToMovie(EditActionType actionType, EditActionParameterBase parameter,
                                                    System.Windows.IDataObject iDO, bool testOnly)
        {
            if (actionType == EditActionType.CommandExecuted)
            {
                return EditActionResultBase.SuccessResult;
            }
            IEditActionResult result = EditActionResultBase.ErrorResult;
            if (iDO == null)
            {
                return result;
            }
            if (!iDO.GetDataPresent(DragDropFormats.Braveren_PinnacleServices_IClipboardObject))
            {
                return result;
            }
            Braveren.TaltaNia.IClipboardObject clipboard = AppFramework.WPF.DataObjectHelper.GetData(iDO, DragDropFormats.Braveren_PinnacleServices_IClipboardObject) as Braveren.TaltaNia.IClipboardObject;
            if (clipboard == null)
            {
                return result;
            }

            EditActionParameterTrackIndex editActionParameterTrackIndex = parameter as EditActionParameterTrackIndex;

            PinnacleServices.Commands.Sequence.IPasteToSequenceCommand pasteToSequence =
                CreateCommand<PinnacleServices.Commands.Sequence.IPasteToSequenceCommand>();
            if(pasteToSequence!=null)
            {
                pasteToSequence.SetSequence(this.GetSequence());
                pasteToSequence.SetEditMode(this.EditMode);
                if (editActionParameterTrackIndex == null)
                {
                    pasteToSequence.TrackIndex = (uint)int.MaxValue;
                }
                else
                {
                    pasteToSequence.TrackIndex = editActionParameterTrackIndex.TrackIndex;
                }
                pasteToSequence.Position = (Braveren.TaltaNia.MTime)this.ScrubberTime;
                pasteToSequence.Clipboard = clipboard;
                result.CanDo = base.ExecuteCommand(pasteToSequence, (actionType == EditActionType.ExecuteCommand), testOnly);
            }
            return result;
        }


        /// <summary>
        /// Pastes at an explicit track and time taken from an EditActionParameterTrackTime, rather
        /// than at the scrubber time, using IPasteToTrackPositionCommand. The parameter's Time and
        /// TrackIndex are read directly, so callers must pass that parameter type.
        /// </summary>
        private IEditActionResult DoEditAction_SelectionPasteToTrack(EditActionType actionType, EditActionParameterBase parameter,
                                                                   bool testOnly)
        {
            if (actionType == EditActionType.CommandExecuted)
            {
                return EditActionResultBase.SuccessResult;
            }

            IEditActionResult result = EditActionResultBase.ErrorResult;
            IDataObject dataObject = AppFramework.WPF.ClipboardWrapper.GetDataObject();
            if (dataObject == null)
            {
                return result;
            }
            if (!dataObject.GetDataPresent(DragDropFormats.Braveren_PinnacleServices_IClipboardObject))
            {
                return result;
            }
            Braveren.TaltaNia.IClipboardObject clipboard = AppFramework.WPF.DataObjectHelper.
                GetData(dataObject, DragDropFormats.Braveren_PinnacleServices_IClipboardObject) 
                as Braveren.TaltaNia.IClipboardObject;
            if (clipboard == null)
            {
                return result;
            }
            EditActionParameterTrackTime parameterTrackTime = parameter as EditActionParameterTrackTime;

            PinnacleServices.Commands.Sequence.IPasteToTrackPositionCommand pasteToTrack =
                CreateCommand<PinnacleServices.Commands.Sequence.IPasteToTrackPositionCommand>();
            pasteToTrack.Position = parameterTrackTime.Time;
            pasteToTrack.TrackIndex = parameterTrackTime.TrackIndex;
            pasteToTrack.Clipboard = clipboard;
            pasteToTrack.SetSequence(this.GetSequence());
            pasteToTrack.SetEditMode(this.EditMode);
            result.CanDo = base.ExecuteCommand(pasteToTrack, (actionType == EditActionType.ExecuteCommand), testOnly);
            return result;
        }

        /// <summary>
        /// A clipboard holding a non-null IClipboardObject is pasted through
        /// DoEditAction_PasteToMovie. Any other data object goes to DoEditAction_clipInsert on the
        /// main track at the scrubber time, with all three flags false. There is no CommandExecuted
        /// check here; actionType is passed on to whichever method is chosen.
        /// </summary>
        private IEditActionResult DoEditAction_SelectionPaste(EditActionType actionType, EditActionParameterBase parameter,
                                                            bool testOnly)
        {
            IDataObject dataObject = AppFramework.WPF.ClipboardWrapper.GetDataObject();
            if (dataObject == null)
            {
                return EditActionResultBase.ErrorResult;
            }
            if (dataObject.GetDataPresent(DragDropFormats.Braveren_PinnacleServices_IClipboardObject))
            {
                Braveren.TaltaNia.IClipboardObject paramClipboard = AppFramework.WPF.DataObjectHelper.
                    GetData(dataObject, DragDropFormats.Braveren_PinnacleServices_IClipboardObject)
                    as Braveren.TaltaNia.IClipboardObject;
                if (paramClipboard != null)
                {
                    return DoEditAction_PasteToMovie(actionType, parameter, dataObject, testOnly);
                }
            }
            return DoEditAction_clipInsert(actionType, new EditActionParameterClipInsert(Sequence.GetMainTrackIndex(),
                                          dataObject, this.ScrubberTime, false, false,false),
                                          testOnly);
        }

        /// <summary>
        /// Pastes attributes onto the track from an EditActionParameterTrackIndex, or
        /// (uint)int.MaxValue without one, at the scrubber time. The CommandExecuted shortcut is
        /// reached only after a non-null clipboard object is found, so with an empty or foreign
        /// clipboard even CommandExecuted returns the error result.
        /// </summary>
        private IEditActionResult DoEditAction_AttributesPaste(EditActionType actionType, EditActionParameterBase parameter,
                                                            bool testOnly)
        {
            IEditActionResult result = EditActionResultBase.ErrorResult;
            IDataObject dataObject = AppFramework.WPF.ClipboardWrapper.GetDataObject();
            if (dataObject == null)
            {
                return result;
            }
            if (dataObject.GetDataPresent(DragDropFormats.Braveren_PinnacleServices_IClipboardObject))
            {
                Braveren.TaltaNia.IClipboardObject paramClipboard = AppFramework.WPF.DataObjectHelper.
                    GetData(dataObject, DragDropFormats.Braveren_PinnacleServices_IClipboardObject)
                    as Braveren.TaltaNia.IClipboardObject;
                if (paramClipboard!=null)
                {
                    if (actionType == EditActionType.CommandExecuted)
                    {
                        return EditActionResultBase.SuccessResult;
                    }
                    EditActionParameterTrackIndex parameterTrackIndex = parameter as EditActionParameterTrackIndex;

                    PinnacleServices.Commands.Sequence.IAttributesPasteCommand command =
                        CreateCommand<PinnacleServices.Commands.Sequence.IAttributesPasteCommand>();
                    if (command != null)
                    {
                        command.SetSequence(this.GetSequence());
                        command.SetEditMode(this.EditMode);
                        if (parameterTrackIndex == null)
                        {
                            command.TrackIndex = (uint)int.MaxValue;
                        }
                        else
                        {
                            command.TrackIndex = parameterTrackIndex.TrackIndex;
                        }
                        command.Position = (Braveren.TaltaNia.MTime)this.ScrubberTime;
                        command.Clipboard = paramClipboard;
                        result.CanDo = base.ExecuteCommand(command, (actionType == EditActionType.ExecuteCommand), testOnly);
                    }
                }
                
            }
            return result;
        }

        /// <summary>
        /// Cut is copy then delete. If the copy reports CanDo false, for example when the sequence
        /// returns no clipboard object, nothing is deleted and the copy's result is returned. In
        /// test mode the copy leaves the system clipboard untouched, and the delete's test result
        /// is what comes back.
        /// </summary>
        private IEditActionResult DoEditAction_SelectionCut(EditActionType actionType, bool testOnly)
        {
            IEditActionResult result = DoEditAction_SelectionCopy(actionType, testOnly);
            if (!result.CanDo)
            {
                return result;
            }
            else
            {
                return DoEditAction_clipDelete(actionType, testOnly);
            }
        }

        /// <summary>
        /// Gets a clipboard object from the sequence with GetClipboard(false) and sets CanDo by
        /// whether one came back. In test mode it stops there. Otherwise the object is put into a
        /// new DataObject under the IClipboardObject format with SetDataNonSerialized and placed on
        /// the system clipboard, where the paste actions read it.
        /// </summary>
        private IEditActionResult DoEditAction_SelectionCopy(EditActionType actionType, bool testOnly)
        {
            if (actionType == EditActionType.CommandExecuted)
            {
                return EditActionResultBase.SuccessResult;
            }
            IEditActionResult result = EditActionResultBase.ErrorResult;
            Braveren.TaltaNia.IClipboardObject clipboard = Sequence.GetClipboard(false);

            result.CanDo = clipboard != null;
            if (testOnly)
            {
                return result;
            }
            if (clipboard != null)
            {
                DataObject dataObject = new DataObject();
                AppFramework.WPF.DataObjectHelper.SetDataNonSerialized(dataObject, DragDropFormats.Braveren_PinnacleServices_IClipboardObject, clipboard);
                AppFramework.WPF.ClipboardWrapper.SetDataObject(dataObject);
            }
            return result;
        }

        /// <summary>
        /// Same as DoEditAction_SelectionCopy but calls GetClipboard(true). The object goes to the
        /// system clipboard under the same format, where DoEditAction_AttributesPaste reads it.
        /// </summary>
        private IEditActionResult DoEditAction_AttributesCopy(EditActionType actionType, bool testOnly)
        {
            if (actionType == EditActionType.CommandExecuted)
            {
                return EditActionResultBase.SuccessResult;
            }
            IEditActionResult result = EditActionResultBase.ErrorResult;
            Braveren.TaltaNia.IClipboardObject clipboard = Sequence.GetClipboard(true);

            result.CanDo = clipboard != null;
            if (testOnly)
            {
                return result;
            }
            if (clipboard != null)
            {
                DataObject dataObject = new DataObject();
                AppFramework.WPF.DataObjectHelper.SetDataNonSerialized(dataObject, DragDropFormats.Braveren_PinnacleServices_IClipboardObject, clipboard);
                AppFramework.WPF.ClipboardWrapper.SetDataObject(dataObject);
            }
            return result;
        }

        /// <summary>
        /// Copies the alpha and scaler modes, the track and clip index lists, and bDeleteParam (as
        /// ResetParam) from an EditActionParameterClipSetFormatter into one
        /// ISetFormatterModesCommand. The parameter must be of that type, since its fields are read
        /// without a check.
        /// </summary>
        private IEditActionResult DoEditAction_clipSetFormatter(EditActionType actionType, EditActionParameterBase parameter,
                                                             bool testOnly)
        {
            if (actionType == EditActionType.CommandExecuted)
            {
                return EditActionResultBase.SuccessResult;
            }
            IEditActionResult result = EditActionResultBase.ErrorResult;

            EditActionParameterClipSetFormatter parameterClipFormatter = parameter as EditActionParameterClipSetFormatter;

            Braveren.TaltaNia.ISetFormatterModesCommand command = CreateCommand<Braveren.TaltaNia.ISetFormatterModesCommand>();
            command.SetSequence(this.GetSequence());
            command.SetEditMode(this.EditMode);
            command.AlphaMode = parameterClipFormatter.AlphaModes;
            command.ScalerMode = parameterClipFormatter.ScaleModes;
            command.TrackIndices = parameterClipFormatter.TrackIndices;
            command.ClipIndices = parameterClipFormatter.ClipIndices;
            command.ResetParam =parameterClipFormatter.bDeleteParam;
            result.CanDo = base.ExecuteCommand(command, (actionType == EditActionType.ExecuteCommand), testOnly);
            return result;
        }

        /// <summary>
        /// FromTrackIndex becomes the command's TrackIndex and ToTrackIndex its TargetIndex, both
        /// cast to uint, so -1 would become 4294967295. The Copy flag is passed through, so a
        /// single command type serves both move and copy.
        /// </summary>
        private IEditActionResult DoEditAction_trackMove(EditActionType actionType, EditActionParameterBase parameter,
                                                      bool testOnly)
        {
            if (actionType == EditActionType.CommandExecuted)
            {
                return EditActionResultBase.SuccessResult;
            }
            IEditActionResult result = EditActionResultBase.ErrorResult;
            EditActionParameterTrackMove trackInfos = parameter as EditActionParameterTrackMove;
            PinnacleServices.Commands.Sequence.ISequenceMoveCopyTracksCommand moveCopyTracks
                = CreateCommand<PinnacleServices.Commands.Sequence.ISequenceMoveCopyTracksCommand>();
            moveCopyTracks.TargetIndex = (uint)trackInfos.ToTrackIndex;
            moveCopyTracks.TrackIndex = (uint)trackInfos.FromTrackIndex;
            moveCopyTracks.Copy = trackInfos.Copy;
            moveCopyTracks.SetSequence(this.GetSequence());
            moveCopyTracks.SetEditMode(this.EditMode);
            result.CanDo = base.ExecuteCommand(moveCopyTracks, (actionType == EditActionType.ExecuteCommand), testOnly);
            return result;
        }

        /// <summary>
        /// Builds a default normal-track name from the localized MECNS.NewTrackName text, then the
        /// number in parentheses. For text T and newNumber 3 the result is T (3).
        /// </summary>
        private string GetNewTrackName(uint newNumber)
        {
            return string.Concat(new string[]
			{
				global::Braveren.AppFramework.WPF.StringTranslator.GetString("MECNS.NewTrackName"),
				" (",
				newNumber.ToString(),
				")"
			});
        }

        /// <summary>
        /// Mask-track version of GetNewTrackName, using the MECNS.NewMaskTrackName text in the same
        /// form. Unlike the normal-track version, it is public.
        /// </summary>
        public string GetNewMaskTrackName(uint newNumber)
        {
            return string.Concat(new string[]
			{
				global::Braveren.AppFramework.WPF.StringTranslator.GetString("MECNS.NewMaskTrackName"),
				" (",
				newNumber.ToString(),
				")"
			});
        }

        /// <summary>
        /// Counts tracks of type Normal anywhere in the sequence. DoEditAction_trackInsert adds one
        /// to this count, so with two normal tracks the new track is numbered 3.
        /// </summary>
        private uint GetNormalTrackCnt()
        {
            uint newTrackNumber = 0;
            for (int i = 0; i < Sequence.GetTrackCount(); i++)
            {
                Braveren.TaltaNia.ITrack itrack = Sequence.GetTrack((uint)i);
                if (itrack.GetTrackType() == Braveren.TaltaNia.TrackType.Normal)
                {
                    newTrackNumber++;
                }
            }
            return newTrackNumber;
        }

        /// <summary>
        /// 获取插入位置前后相连的蒙版轨道总数
        /// </summary>
        /// <param name="insertTrackIndex"></param>
        /// <returns></returns>
        public uint GetMaskTrackCnt(uint insertTrackIndex)
        {
            uint nTrackCnt = Sequence.GetTrackCount();
            uint addMaskTrackCount = 0;
            // Counts the unbroken run of Mask tracks around insertTrackIndex: first forward from
            // the index itself, then backward from the index before it, each pass stopping at the
            // first non-mask track. With types Normal, Mask, Mask, Normal and index 2, forward
            // counts index 2 and stops at 3, backward counts index 1 and stops at 0, giving 2. An
            // index at or beyond the track count gives 0, and the >= 0 test always holds for a
            // uint.
            if (insertTrackIndex >=0 && insertTrackIndex < nTrackCnt)
            {
                for (int i = (int)insertTrackIndex; i < nTrackCnt; i++)
                {
                    Braveren.TaltaNia.ITrack track = Sequence.GetTrack((uint)i);
                    if (track.GetTrackType() != Braveren.TaltaNia.TrackType.Mask)
                    {
                        break;
                    }
                    addMaskTrackCount++;
                }

                for (int i = (int)insertTrackIndex - 1; i >= 0; i--)
                {
                    Braveren.TaltaNia.ITrack track = Sequence.GetTrack((uint)i);
                    if (track.GetTrackType() != Braveren.TaltaNia.TrackType.Mask)
                    {
                        break;
                    }
                    addMaskTrackCount++;
                }
            }
            return addMaskTrackCount;
        }

        /// <summary>
        /// Refuses once the track count reaches MaxAllowedTracks. An empty TrackName is replaced by
        /// a numbered default. IsEffectTrack then chooses between adding an effect track at the
        /// index from GetInsertMaskTrackIndex and inserting a normal track at the parameter's
        /// index. The parameter must be an EditActionParameterTrackIndex.
        /// </summary>
        private IEditActionResult DoEditAction_trackInsert(EditActionType actionType, EditActionParameterBase parameter,
                                                        bool testOnly)
        {
            if (actionType == EditActionType.CommandExecuted)
            {
                return EditActionResultBase.SuccessResult;
            }
            IEditActionResult result = EditActionResultBase.ErrorResult;
            uint trackCount = Sequence.GetTrackCount();
            if (trackCount >= MaxAllowedTracks)
            {
                return result;
            }
            PinnacleServices.Commands.Sequence.ISequenceInsertTrackCommand insertTrack =
               CreateCommand<Braveren.TaltaNia.Commands.Sequence.ISequenceInsertTrackCommand>();

            EditActionParameterTrackIndex editActionParameterTrackIndex = parameter as EditActionParameterTrackIndex;
            string trackName = editActionParameterTrackIndex.TrackName;
            if (String.IsNullOrEmpty(trackName))
            {
                if (editActionParameterTrackIndex.IsEffectTrack)
                {
                    // A default mask name is numbered one past the run of mask tracks next to the
                    // insert position, so inserting beside two mask tracks gives number 3. A
                    // default normal name counts all normal tracks instead.
                    uint newTrackNumber = GetMaskTrackCnt(GetInsertMaskTrackIndex(editActionParameterTrackIndex.TrackIndex));
                    trackName = GetNewMaskTrackName(newTrackNumber + 1);
                }
                else
                {
                    uint newTrackNumber = GetNormalTrackCnt();
                    trackName = GetNewTrackName(newTrackNumber + 1);
                }
            }

            if(editActionParameterTrackIndex.IsEffectTrack)//插入非媒体轨
            {
                uint addMaskTrackIndex = GetInsertMaskTrackIndex(editActionParameterTrackIndex.TrackIndex);
                PinnacleServices.Commands.Sequence.ISequenceAddEffectClipTrackCommand insertMaskTrackCmd =
                    CreateCommand<PinnacleServices.Commands.Sequence.ISequenceAddEffectClipTrackCommand>();
                insertMaskTrackCmd.NewTrackName = trackName;
                insertMaskTrackCmd.TrackIndex = addMaskTrackIndex;
                insertMaskTrackCmd.SetSequence(this.GetSequence());
                insertMaskTrackCmd.SetEditMode(this.EditMode);
                result.CanDo = base.ExecuteCommand(insertMaskTrackCmd, (actionType == EditActionType.ExecuteCommand), testOnly);
                return result;
            }

            insertTrack.Level = 0;
            insertTrack.TrackName = trackName;
            insertTrack.Index = editActionParameterTrackIndex.TrackIndex;
            insertTrack.SetSequence(this.GetSequence());
            insertTrack.SetEditMode(this.EditMode);
            result.CanDo = base.ExecuteCommand(insertTrack, (actionType == EditActionType.ExecuteCommand), testOnly);
            return result;
        }

        /// <summary>
        /// Pastes the clipboard object's track effects onto the track in the
        /// EditActionParameterTrackIndex. It first applies the same data-object, format and
        /// non-null checks as the other paste actions, and a null command from CreateCommand leaves
        /// the error result.
        /// </summary>
        private IEditActionResult DoEditAction_trackEffectsPaste(EditActionType actionType, EditActionParameterBase parameter,
                                                              bool testOnly)
        {
            if (actionType == EditActionType.CommandExecuted)
            {
                return EditActionResultBase.SuccessResult;
            }
            IEditActionResult result = EditActionResultBase.ErrorResult;
            IDataObject dataObject = AppFramework.WPF.ClipboardWrapper.GetDataObject();
            if (dataObject == null)
            {
                return result;
            }
            if (!dataObject.GetDataPresent(DragDropFormats.Braveren_PinnacleServices_IClipboardObject))
            {
                return result;
            }
            Braveren.TaltaNia.IClipboardObject paramClipboard = AppFramework.WPF.DataObjectHelper.
                    GetData(dataObject, DragDropFormats.Braveren_PinnacleServices_IClipboardObject)
                    as Braveren.TaltaNia.IClipboardObject;
            if (paramClipboard == null)
            {
                return result;
            }
            EditActionParameterTrackIndex parameterTrackIndex = parameter as EditActionParameterTrackIndex;

            PinnacleServices.Commands.Sequence.IPasteTrackEffectsCommand command =
                CreateCommand<PinnacleServices.Commands.Sequence.IPasteTrackEffectsCommand>();
            if (command != null)
            {
                command.SetSequence(this.GetSequence());
                command.SetEditMode(this.EditMode);
                command.Clipboard = paramClipboard;
                command.TrackIndex = parameterTrackIndex.TrackIndex;
                result.CanDo = base.ExecuteCommand(command, (actionType == EditActionType.ExecuteCommand), testOnly);
            }
            return result;
        }


        /// <summary>
        /// Refuses when the sequence has one track or none, so this action never removes the last
        /// track. Only the single index from the parameter is added to the delete command.
        /// </summary>
        private IEditActionResult DoEditAction_trackDelete(EditActionType actionType, EditActionParameterBase parameter,
                                                        bool testOnly)
        {
            if (actionType == EditActionType.CommandExecuted)
            {
                return EditActionResultBase.SuccessResult;
            }
            IEditActionResult result = EditActionResultBase.ErrorResult;
            if (Sequence.GetTrackCount() <= 1)
            {
                return result;
            }

            EditActionParameterTrackIndex editActionParameterTrackIndex = parameter as EditActionParameterTrackIndex;
            PinnacleServices.Commands.Sequence.ISequenceDeleteTracksCommand deleteTracksCommand =
                CreateCommand<PinnacleServices.Commands.Sequence.ISequenceDeleteTracksCommand>();

            deleteTracksCommand.AddTrackIndex(editActionParameterTrackIndex.TrackIndex);
            deleteTracksCommand.SetSequence(this.GetSequence());
            deleteTracksCommand.SetEditMode(this.EditMode);
            result.CanDo = base.ExecuteCommand(deleteTracksCommand, (actionType == EditActionType.ExecuteCommand), testOnly);

            return result;
        }

        /// <summary>
        /// Renames one track by passing the parameter's TrackIndex and Name to an
        /// ISequenceModifyTrackCommand. The parameter must be an EditActionParameterName.
        /// </summary>
        private IEditActionResult DoEditAction_trackEditName(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
        {
            if (actionType == EditActionType.CommandExecuted)
            {
                return EditActionResultBase.SuccessResult;
            }

            IEditActionResult result = EditActionResultBase.ErrorResult;
            EditActionParameterName editActionParameterName = parameter as EditActionParameterName;
            PinnacleServices.Commands.Sequence.ISequenceModifyTrackCommand modifyTrackCmd =
                CreateCommand<PinnacleServices.Commands.Sequence.ISequenceModifyTrackCommand>();

            modifyTrackCmd.TrackIndex = editActionParameterName.TrackIndex;
            modifyTrackCmd.TrackName = editActionParameterName.Name;
            modifyTrackCmd.SetSequence(this.GetSequence());
            modifyTrackCmd.SetEditMode(this.EditMode);
            result.CanDo = base.ExecuteCommand(modifyTrackCmd, (actionType == EditActionType.ExecuteCommand), testOnly);

            return result;
        }
    }
}
