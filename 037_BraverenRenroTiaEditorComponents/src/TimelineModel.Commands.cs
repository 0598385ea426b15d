/*
 * Turns timeline UI commands into edit actions on the current sequence and keeps the
 * mark-in/mark-out, edit-tool and feature-mode state that the view binds to. Most commands are
 * thin ICommand properties whose Execute handlers either call DoEditAction with a parameter
 * object, or flip a model property and let OnPropertyChanged tell the view. Shift-arrow selection
 * runs in three steps: GetCurClip records a current clip in _curClip, GetShiftArrowSelectRange
 * widens it to the contiguous run of selected clips on that track, and ExecuteSelectCommand
 * replaces the selection with that range. The mark handlers share MarkIn, MarkOut (NaN meaning no
 * mark out), MarkInState, MarkOutState and the mode flags, and each ends by pushing the result to
 * the sequence through SetMarkInOutToSequence. Inserts, motion-track and match-color checks, and
 * audio ducking all read track and clip indices from Sequence.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;
using Braveren.TaltaNia.AssetDb;
using Braveren.TaltaNia.Commands;
using System.Windows.Controls;
using System.Windows.Forms;
using ICommand = System.Windows.Input.ICommand;
using DataObject = System.Windows.DataObject;
using SourceCategories = Braveren.TaltaNia.SourceCategories;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public partial class TimelineModel : SequenceModel, ITimelineModel, IModel, INotifyPropertyChanged, IEditActions, ICommandSequenceHolder, INestedObjectEditorHost, IStuffInsert, IVolumeOperator, IResolutionSettings
    {
       #region ArrowKeySelection

        /// <summary>
        /// Picks the clip that shift-arrow selection starts from, and runs only while isGainCurClip
        /// is set. Tracks and clips are scanned from the highest index down, so the first
        /// group-selected clip found is the selected clip on the highest track with the highest
        /// clip index. If nothing is selected, the fallback indices are overwritten by every clip
        /// visited, so they end on clip 0 of the lowest-index track that has clips. Example: track
        /// 0 empty, tracks 1 and 2 with clips and none selected gives track 1, clip 0.
        /// </summary>
        private void GetCurClip()
       {
           if (!isGainCurClip)
               return;

           if (Sequence == null)
               return;
           uint tmpTrackIndex, tmpClipIndex;
           int tmpTrackCount = (int)Sequence.GetTrackCount();
           tmpTrackIndex = uint.MaxValue;
           tmpClipIndex = uint.MaxValue;
           // Cleared up front so that a sequence with no clips at all leaves _curClip null, and
           // GetShiftArrowSelectRange then returns null.
           _curClip = null;

           //find out select clip
           for (int i = tmpTrackCount - 1; i >= 0; i--)
           {
               ITrack tmpTrack = Sequence.GetTrack((uint)i);
               if (tmpTrack != null)
               {
                   int clipsCount = (int)tmpTrack.GetTrackLength();
                   for (int j = clipsCount - 1; j >= 0; j--)
                   {
                       if (tmpTrack.IsGroupSelected((uint)j))
                       {
                           _curClip = new EditActionParameterCurClipIndex((uint)i, (uint)j);
                           return;
                       }
                       // Remembers every visited clip. After the loops these indices hold the last
                       // clip visited, which becomes the fallback when no clip is selected.
                       tmpTrackIndex = (uint)i;
                       tmpClipIndex = (uint)j;
                   }
               }
           }

           //if not select clip, set tmpTrackIndex clip to _curClip
           if (tmpClipIndex != uint.MaxValue && tmpTrackIndex != uint.MaxValue)
               _curClip = new EditActionParameterCurClipIndex(tmpTrackIndex, tmpClipIndex);

       }

       /// <summary>
       /// Returns the index of the leftmost clip in the contiguous selected run that contains
       /// _curClip. It walks left until it reaches an unselected clip and steps back one. Example:
       /// clips 2, 3 and 4 selected with the current clip at 4: the walk stops at 1, so the result
       /// is 2. _curClip must be non-null. A null track gives uint.MaxValue.
       /// </summary>
       private uint GetLeftSelectClips(ITrack track)
       {
           if (track != null)
           {
               // Signed on purpose: when the run reaches clip 0, the loop ends at -1, and the
               // increment brings it back to 0 without unsigned wrap.
               int clipIndex = (int)_curClip.ClipIndex;
               for (; clipIndex >= 0; clipIndex--)
               {
                   if (!track.IsGroupSelected((uint)clipIndex))
                       break;
               }
               clipIndex++;

              return (uint)clipIndex;
           }
           return uint.MaxValue;
       }

       /// <summary>
       /// Mirror of GetLeftSelectClips. It walks right from the current clip while clips stay
       /// group-selected, then steps back one to the last selected index. Example: 6 clips with 2
       /// to 4 selected and the current clip at 2: the walk stops at 5, so the result is 4.
       /// </summary>
       private uint GetRightSelectClips(ITrack track)
       {
           if (track != null)
           {
               uint tmpClipsCount = track.GetTrackLength();
               uint clipIndex = _curClip.ClipIndex;
               for (; clipIndex < tmpClipsCount; clipIndex++)
               {
                   if (!track.IsGroupSelected(clipIndex))
                       break;
               }
               clipIndex--;
               return clipIndex;
           }
           return uint.MaxValue;
       }

        /// <summary>
        /// Builds the clip range that ExecuteSelectCommand selects. It returns null when there is
        /// no current clip, no sequence, or the current track index is past the track count. Start
        /// and end are always on the current clip's track.
        /// </summary>
        private EditActionParameterSlectClipRange GetShiftArrowSelectRange()
        {
            if (_curClip == null)
                return null;

            if (Sequence == null)
                return null;

            if (_curClip.TrackIndex >= Sequence.GetTrackCount())
                return null;

            EditActionParameterSlectClipRange range;

            // While isGainCurClip is set, the range is just the current clip itself, with start
            // and end equal.
            if (isGainCurClip == true)
            {
                range = new EditActionParameterSlectClipRange(_curClip.TrackIndex, _curClip.ClipIndex, _curClip.TrackIndex, _curClip.ClipIndex);
                return range;
            }

            ITrack track = Sequence.GetTrack(_curClip.TrackIndex);
            if (track != null)
            {
                // Otherwise the range covers the whole contiguous run of selected clips around the
                // current clip, found by walking left and right from it.
                uint startClipIndex = GetLeftSelectClips(track);
                uint endClipIndex = GetRightSelectClips(track);
                range = new EditActionParameterSlectClipRange(_curClip.TrackIndex, startClipIndex, _curClip.TrackIndex, endClipIndex);
                return range;
            }
            return null;       
        }


        /// <summary>
        /// Replaces the clip selection with the clips in the range. It clears the current
        /// selection, adds one exclusive region per clip to a fresh select command, switches the
        /// edit mode to Extend and runs the command. Only StartTrackIndex is used, so the range is
        /// taken as lying on one track. It returns false when there is no sequence, the track index
        /// is out of range or the track is missing; otherwise it returns the command's result.
        /// </summary>
        private bool ExecuteSelectCommand(EditActionParameterSlectClipRange range)
        {
            if(Sequence==null || range.StartTrackIndex >= Sequence.GetTrackCount())
                return false;
            DoEditAction_clearClipSelection(EditActionType.Immediate, false);
            ISequenceSelectCommand cmd = CreateCommand<ISequenceSelectCommand>();
            cmd.SetSequence(GetSequence());
            cmd.SetEditMode(EditMode);
            // bSelectAfter is turned off before any region is added.
            cmd.bSelectAfter = false;

            uint trackIndex = range.StartTrackIndex;
            ITrack track = Sequence.GetTrack(trackIndex);
            if (track == null)
                return false;

           // Writes the start and end clip indices to the debug log.
           string tmpDbg = "ExecuteSelectCommand: " + range.StartClipIndex+", "+range.EndClipIndex + "\n";
           ResDebug.wPrintf(804u, 30, tmpDbg);

            // Inclusive on both ends. Example: start 2 and end 4 add regions for clips 2, 3 and 4.
            for (uint i = range.StartClipIndex; i <= range.EndClipIndex; i++)
            {
                 MTime clickTime = new MTime(GetClickClipTime(track, i));
                 // Each clip gets a region from its click time to clickTime.VariedUp(), just past
                 // that instant, so the region touches only the clip at that time.
                 cmd.SetRegion(trackIndex, trackIndex, clickTime, clickTime.VariedUp(), SelectionType.Exclusive, false);
            }

            // The edit mode is switched to Extend before the command runs.
            TimelineEditModes = TimelineEditModes.Extend;
            return ExecuteCommand(cmd);
        }


       #endregion

        /// <summary>
        /// Raises the change notification only when the value actually changes.
        /// </summary>
        public bool IsShow3DTitleButton
        {
            get { return _isShow3DTitleButton; }
            set
            {
                if (value != _isShow3DTitleButton)
                {
                    _isShow3DTitleButton = value;
                    OnPropertyChanged("IsShow3DTitleButton");
                }
            }
        }

        /// <summary>
        /// Turning the mask edit on forces the edit tool back to Normal so the two tools are never
        /// active together. Turning it off leaves the tool unchanged.
        /// </summary>
        public bool IsEditMask
        {
            get { return _isEditMask; }
            set
            {
                if (_isEditMask != value)
                {
                    _isEditMask = value;
                    if(_isEditMask)
                    {
                        TimelineEditTool = TimelineEditTools.Normal;//If edit mask checkbox is selected, close the other edit tool checkbox
                    }
                    OnPropertyChanged("IsEditMask");                  
                }
            }
        }

        public ICommand ScrubCompleteCommand
        {
            get { return this._scrubCompleteCommand; }
        }

        /// <summary>
        /// When a scrub finishes, the edit tool returns to Normal.
        /// </summary>
        private void ExecuteScrubComplete(object parameter)
        {
            TimelineEditTool = TimelineEditTools.Normal;//Close other edit tool
        }

        public ICommand LockTrackCommand
        {
            get { return this._lockTrack; }
        }

        /// <summary>
        /// Locks the sequence's main track as an immediate edit action.
        /// </summary>
        private void ExecuteLockTrack(object parameter)
        {
            DoEditAction(EditActions.LockTrack, EditActionType.Immediate, new EditActionParameterTrackIndex(Sequence.GetMainTrackIndex()));
        }

        /// <summary>
        /// Raises the feature-changed notification on every CanExecute query so bindings on the
        /// flag re-read it. The command is available only when the feature is enabled and the
        /// timeline is enabled.
        /// </summary>
        private bool CanExecuteLockTrack(object parameter)
        {
            IsFeatureEnabled.RaiseFeaturePropertyChanged(PixieFeatureenum.SeqRelCapCtrl.ToString());
            return IsFeatureEnabled[PixieFeatureenum.SeqRelCapCtrl.ToString()] && IsTimelineEnabled;
        }

        public ICommand ToggleVideoCommand
        {
            get { return _toggleVideo; }
        }


        /// <summary>
        /// Flips video on the main track and leaves its audio as it is: VideoAudio becomes Audio,
        /// Video becomes None, Audio becomes VideoAudio. Any other category, including None,
        /// becomes Video. The new category is applied as an immediate TrackSourceSet edit action.
        /// </summary>
        private void ExecuteToggleVideo(object parameter)
        {
            uint mainTrackIndex = Sequence.GetMainTrackIndex();

            SourceCategories trackSourceCategories = Sequence.GetTrackSourceCategories(mainTrackIndex);

            if (trackSourceCategories == SourceCategories.VideoAudio)
            {
                trackSourceCategories = SourceCategories.Audio;
            }
            else if (trackSourceCategories == SourceCategories.Video)
            {
                trackSourceCategories = SourceCategories.None;
            }
            else if (trackSourceCategories == SourceCategories.Audio)
            {
                trackSourceCategories = SourceCategories.VideoAudio;
            }
            else
            {
                trackSourceCategories = SourceCategories.Video;
            }

            DoEditAction(EditActions.TrackSourceSet, EditActionType.Immediate, new EditActionParameterTrackSourceSet(trackSourceCategories, mainTrackIndex));
        }

        public ICommand ToggleAudioCommand
        {
            get { return this._toggleAudio; }
        }

        /// <summary>
        /// Audio counterpart of ExecuteToggleVideo. VideoAudio becomes Video, Audio becomes None,
        /// Video becomes VideoAudio, and any other category becomes Audio.
        /// </summary>
        private void ExecuteToggleAudio(object parameter)
        {
            uint mainTrackIndex = Sequence.GetMainTrackIndex();
            SourceCategories trackSourceCategories = Sequence.GetTrackSourceCategories(mainTrackIndex);
            if (trackSourceCategories == SourceCategories.VideoAudio)
            {
                trackSourceCategories = SourceCategories.Video;
            }
            else if (trackSourceCategories == SourceCategories.Audio)
            {
                trackSourceCategories = SourceCategories.None;
            }
            else if (trackSourceCategories == SourceCategories.Video)
            {
                trackSourceCategories = SourceCategories.VideoAudio;
            }
            else
            {
                trackSourceCategories = SourceCategories.Audio;
            }
            DoEditAction(EditActions.TrackSourceSet, EditActionType.Immediate, new EditActionParameterTrackSourceSet(trackSourceCategories, mainTrackIndex));
        }

        public ICommand SelectAllCommand
        {
            get { return this._selectAllCommand; }
        }

        private void ExecuteSelectAll(object parameter)
        {
            DoEditAction(EditActions.SelectAll);
        }

        public ICommand ClearSelectionCommand
        {
            get { return this._clearSelectionCommand; }
        }

        private void ExecuteClearSelection(object parameter)
        {
            DoEditAction(EditActions.Clear);
        }

        public ICommand RotateLeftCommand
        {
            get { return this._rotateLeftCommand; }
        }

        /// <summary>
        /// Does no rotation itself. It only raises a "RotateLeft" property notification for
        /// listeners to act on.
        /// </summary>
        private void ExecuteRotateLeft(object parameter)
        {
            OnPropertyChanged("RotateLeft");            
        }

        public ICommand RotateRightCommand
        {
            get { return this._rotateRightCommand; }
        }

        /// <summary>
        /// Like ExecuteRotateLeft, it only raises a "RotateRight" notification.
        /// </summary>
        private void ExecuteRotateRight(object parameter)
        {
            OnPropertyChanged("RotateRight");
        }

        public ICommand SliceCommand
        {
            get { return _sliceCommand; }
        }

        /// <summary>
        /// Does nothing while the timeline is disabled. Otherwise it runs the Slice edit action
        /// with default arguments.
        /// </summary>
        private void ExecuteSlice(object parameter)
        {
            if (!IsTimelineEnabled) { return; }
            DoEditAction(EditActions.Slice);
        }

        public ICommand NudgeClipOneFrameLeftCommand
        {
            get
            {
                return _nudgeClipOneFrameLeftCommand;
            }
        }

        /// <summary>
        /// true means the nudge goes left; ExecuteNudgeClipOneFrameRight passes false.
        /// </summary>
        private void ExecuteNudgeClipOneFrameLeft(object parameter)
        {
            NudgeClipOneFrame(true);
        }

        public ICommand NudgeClipOneFrameRightCommand
        {
            get
            {
                return _nudgeClipOneFrameRightCommand;
            }
        }

        private void ExecuteNudgeClipOneFrameRight(object parameter)
        {
            NudgeClipOneFrame(false);
        }

        public ICommand DeleteSelectedClipsCommand
        {
            get { return _deleteSelectedClipsCommand; }
        }

        /// <summary>
        /// Like Slice, it is ignored while the timeline is disabled.
        /// </summary>
        private void ExecuteDeleteSelectedClips(object parameter)
        {
            if (!IsTimelineEnabled) { return; }
            DoEditAction(EditActions.Delete);
        }

        public ICommand DisbandCommand
        {
            get { return _disbandCommand; }
        }

        private void ExecuteDisband(object parameter)
        {
            DoEditAction(EditActions.Disband);
        }

        public ICommand ResolutionCommand
        {
            get
            {
                return _resolutionCommand;
            }
        }

        /// <summary>
        /// Flips resolution editing on or off with each invocation.
        /// </summary>
        private void ExecuteResolution(object parameter)
        {
            ResolutionEditMode = !ResolutionEditMode;
        }

        public ICommand ResetMarkInOutCommand
        {
            get
            {
                return _resetMarkInOutCommand;
            }
        }

        /// <summary>
        /// Clears both marks. MarkIn goes back to 0 and MarkOut to NaN, the value the set-mark
        /// handlers read as "no mark out". All mark mode and state flags are dropped before the
        /// sequence is updated.
        /// </summary>
        private void ExecuteResetMarkInOutCommand(object parameter)
        {
            MarkIn = 0.0;
            MarkOut = double.NaN;
            IsMarkInOutMode = false;
            isMarkInMode = isMarkOutMode = false;
            MarkInState = false;
            MarkOutState = false;
            SetMarkInOutToSequence(false);
        }

        public ICommand ResetMarkInCommand
        {
            get
            {
                return _resetMarkInCommand;
            }
        }

        /// <summary>
        /// Clears only the mark in. Mark-in/out mode stays on if a mark out is still set, and turns
        /// off only when neither mark remains.
        /// </summary>
        private void ExecuteResetMarkInCommand(object parameter)
        {
            MarkIn = 0.0;
            MarkInState = false;
            isMarkInMode = false;
            if (!MarkInState && !MarkOutState)
            {
                IsMarkInOutMode = false;
            }
            SetMarkInOutToSequence(false);
        }

        public ICommand ResetMarkOutCommand
        {
            get
            {
                return _resetMarkOutCommand;
            }
        }

        /// <summary>
        /// Resets the mark out to the time returned by GetLastClipTime, or to NaN (no mark out)
        /// when that time is 0. The result is then clamped so it never falls before MarkIn.
        /// Example: last clip time 12.5 with MarkIn at 15 gives MarkOut 15. A NaN MarkOut fails the
        /// comparison and stays NaN.
        /// </summary>
        private void ExecuteResetMarkOutCommand(object parameter)
        {
            double lastClipTime = GetLastClipTime();
            if (lastClipTime == 0)
            {
                MarkOut = double.NaN;
            }
            else
            {
                MarkOut = lastClipTime;
            }
            if (MarkOut < MarkIn)
                MarkOut = MarkIn;
            isMarkOutMode = false;
            MarkOutState = false;
            if (!MarkInState && !MarkOutState)
            {
                IsMarkInOutMode = false;
            }
            SetMarkInOutToSequence(false);
        }

        public ICommand SetMarkInCommand
        {
            get
            {
                return _setMarkInCommand;
            }
        }

        /// <summary>
        /// Does nothing unless mark editing is allowed. An explicit double parameter is used as is.
        /// Otherwise the scrubber position becomes the mark in when there is no mark out or the
        /// scrubber is before it. Failing that, both marks collapse onto the scrubber. Example:
        /// MarkOut 10 and scrubber 12 set both marks to 12, so MarkIn never passes MarkOut.
        /// </summary>
        private void ExecuteSetMarkInCommand(object parameter)
        {
            if (!IsMarkInOutEdit)
                return;
            if ((parameter != null) && (parameter is double))
            {
                MarkIn = (double)parameter;
            }
            else if ((double.IsNaN(MarkOut)) || (ScrubberTime < MarkOut))
            {
                MarkIn = ScrubberTime;
            }
            else
            {
                MarkIn = MarkOut = ScrubberTime;
            }
            MarkInState = true;
            isMarkInMode = true;
            isMarkOutMode = false;
            IsMarkInOutMode = true;
            SetMarkInOutToSequence(false);
        }

        public ICommand SetMarkOutCommand
        {
            get
            {
                return _setMarkOutCommand;
            }
        }

        /// <summary>
        /// Same rules for the mark out. An explicit double wins. A scrubber past MarkIn becomes the
        /// mark out. Otherwise both marks move to the scrubber. Example: MarkIn 5 and scrubber 3
        /// set both to 3.
        /// </summary>
        private void ExecuteSetMarkOutCommand(object parameter)
        {
            if (!IsMarkInOutEdit)
                return;
            if ((parameter != null) && (parameter is double))
            {
                MarkOut = (double)parameter;
            }
            else if (ScrubberTime > MarkIn)
            {
                MarkOut = ScrubberTime;
            }
            else
            {
                MarkIn = ScrubberTime;
                MarkOut = ScrubberTime;
            }
            MarkOutState = true;
            isMarkInMode = false;
            isMarkOutMode = true;
            IsMarkInOutMode = true;
            SetMarkInOutToSequence(false);
        }

        public ICommand SetMarkInByDialogCommand
        {
            get
            {
                return _setMarkInByDialogCommand;
            }
        }

        /// <summary>
        /// Offers a starting time in the mark-in dialog: the current mark in if one is set,
        /// otherwise the earliest In time of the first clip on any track. PInfinity is the "nothing
        /// found yet" start, and it falls back to 0 when no track has clips. The mark changes only
        /// when the dialog returns true; cancelling leaves every mark and flag untouched.
        /// </summary>
        private void ExecuteSetMarkInByDialogCommand(object parameter)
        {
            if (!IsMarkInOutEdit)
                return;
            MTime markCandidate = MTime.PInfinity;
            if (MarkInState)
            {
                markCandidate = (MTime)MarkIn;
            }
            else
            {
                for (uint i = 0; i < Sequence.GetTrackCount(); i++)
                {
                    ITrack track = Sequence.GetTrack(i);
                    if (track.GetClipCount() > 0)
                    {
                        MTime pos = (MTime)track.GetClipTime(0, (int)TimePropertyType.In);
                        // Keeps the smaller of the running candidate and this track's first-clip
                        // In time, giving the earliest start across all tracks.
                        markCandidate = markCandidate > pos ? pos : markCandidate;
                    }
                }
            }
            if (markCandidate == MTime.PInfinity)
                markCandidate = new MTime(0.0);

            MarkInOutControlDialog dlg = new MarkInOutControlDialog(true, MarkInState, MarkOutState,
                markCandidate, (MTime)ScrubberTime, (MTime)MarkIn, (MTime)MarkOut, (MTime)TimelineEnd, FrameRate);
            bool? result = dlg.ShowDialog();
            if (result == true)
            {
                MTime newMark = dlg.GetMarkTime();
                MarkIn = (double)newMark;
                MarkInState = true;
                isMarkInMode = true;
                isMarkOutMode = false;
                IsMarkInOutMode = true;
                SetMarkInOutToSequence(false);
            }
        }

        public ICommand SetMarkOutByDialogCommand
        {
            get
            {
                return _setMarkOutByDialogCommand;
            }
        }

        /// <summary>
        /// Mark-out counterpart of the mark-in dialog. The candidate is the current mark out or the
        /// latest Out time of the last clip on any track. MInfinity is the starting value, and it
        /// falls back to 0 when no track has clips.
        /// </summary>
        private void ExecuteSetMarkOutByDialogCommand(object parameter)
        {
            if (!IsMarkInOutEdit)
                return;
            MTime markCandidate = MTime.MInfinity;
            if (MarkOutState)
            {
                markCandidate = (MTime)MarkOut;
            }
            else
            {
                for (uint i = 0; i < Sequence.GetTrackCount(); i++)
                {
                    ITrack track = Sequence.GetTrack(i);
                    if (track.GetClipCount() > 0)
                    {
                        MTime pos = (MTime)track.GetClipTime(track.GetClipCount() - 1, (int)TimePropertyType.Out);
                        // Keeps the larger value, so the candidate ends as the latest clip end
                        // across all tracks.
                        markCandidate = markCandidate < pos ? pos : markCandidate;
                    }
                }
            }
            if (markCandidate == MTime.MInfinity)
                markCandidate = new MTime(0.0);
            MarkInOutControlDialog dlg = new MarkInOutControlDialog(false, MarkInState, MarkOutState,
                markCandidate, (MTime)ScrubberTime, (MTime)MarkIn, (MTime)MarkOut, (MTime)TimelineEnd, FrameRate);
            bool? result = dlg.ShowDialog();
            if (result == true)
            {
                MTime newMark = dlg.GetMarkTime();
                MarkOut = (double)newMark;
                MarkOutState = true;
                isMarkInMode = false;
                isMarkOutMode = true;
                IsMarkInOutMode = true;
                SetMarkInOutToSequence(false);
            }
        }

        public string HostName
        {
            get { return "Timeline"; }
        }

        /// <summary>
        /// Write-only trigger: the assigned value is ignored and only the notification is raised.
        /// </summary>
        public bool DoFocusOnTimeline
        {
            set
            {
                OnPropertyChanged("DoFocusOnTimeline");
            }
        }

        /// <summary>
        /// Opens an editor only for an object that belongs to this same document, has an object ID,
        /// and can be found in the sequence by that ID. It returns true in that case and false for
        /// any other input, including null or objects of another type.
        /// </summary>
        public bool OpenObjectEditor(object objData, string hint)
        {
            IObjectsInDocument objInDoc = objData as IObjectsInDocument;
            if (objInDoc != null &&
                objInDoc.Document.DocumentId == Document.DocumentId &&
                objInDoc.ObjectID != null)
            {
                uint trackIndex;
                uint clipIndex;
                if (Sequence.GetTrackAndIndex(objInDoc.ObjectID, out trackIndex, out clipIndex))
                {
                    OpenEditor(trackIndex, clipIndex, null, hint);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the length of the sequence's selected range when the sequence reports one and it
        /// is positive. A zero, negative or missing selection gives MTime.Unassigned.
        /// </summary>
        public MTime GetSuggestedDuration()
        {
            MTime start, end;
            if (Sequence.GetSelectedRange(out start, out end))
            {
                MTime duration = end - start;
                if (duration > MTime.Zero)
                {
                    return duration;
                }
            }
            return MTime.Unassigned;
        }

        /// <summary>
        /// Graphic and audio items both use GraphOverlayInsert and differ only in the IsGraphStuff
        /// flag passed on.
        /// </summary>
        public bool InsertNewObject_GraphStuff(object objData)
        {
            return InsertNewObject(objData, EditActions.GraphOverlayInsert,true);
        }

        public bool InsertNewObject_AudioStuff(object objData)
        {
            return InsertNewObject(objData, EditActions.GraphOverlayInsert,false);
        }

        /// <summary>
        /// Plain inserts use ClipInsert with IsGraphStuff off.
        /// </summary>
        public bool InsertNewObject(object objData)
        {
            return InsertNewObject(objData, EditActions.ClipInsert, false);
        }

        /// <summary>
        /// Accepts four input shapes: a DataObject, a StuffInsertObject wrapping one, a list of
        /// database objects, or a list of IDs. Each is turned into insert parameters for the main
        /// track at the scrubber time. The shapes are tested in order and a later match replaces
        /// earlier parameters. It returns false when there is no sequence or no shape matches;
        /// otherwise it returns the edit action's CanDo.
        /// </summary>
        public bool InsertNewObject(object objData, EditActions action, bool IsGraphStuff)
        {
            ISequence sequence = Sequence;
            if (sequence != null)
            {
                DataObject dataObject = objData as DataObject;
                StuffInsertObject targetData = objData as StuffInsertObject;
                EditActionParameterClipInsert insertParameters = null;
                if (dataObject != null)
                {
                    insertParameters = new EditActionParameterClipInsert(sequence.GetMainTrackIndex(), dataObject, ScrubberTime, false, false);
                }
                if (targetData != null)
                {
                    dataObject = targetData.ObjData as DataObject;
                    if (dataObject != null)
                    {
                        insertParameters = new EditActionParameterClipInsert(sequence.GetMainTrackIndex(), dataObject, ScrubberTime, false, false);
                        // Only the wrapped form carries ReplaceDefaultTitleString into the insert
                        // parameters.
                        insertParameters.ReplaceDefaultTitleString = targetData.ReplaceDefaultTitleString;
                    }
                }
                IList<IDbObject> dbObjectList = objData as IList<IDbObject>;
                if (dbObjectList != null)
                {
                    // Lists are wrapped into a new DataObject under the drag-drop format names, so
                    // the insert action reads them the same way as dropped data.
                    DataObject objDataAndHint = new DataObject();
                    objDataAndHint.SetData(DragDropFormats.DbObjectList, dbObjectList);
                    // Database-object inserts carry the "UseSourceMarkInMarkOut" hint in the
                    // InsertClipHint slot.
                    objDataAndHint.SetData(DragDropFormats.InsertClipHint, "UseSourceMarkInMarkOut");
                    insertParameters = new EditActionParameterClipInsert(sequence.GetMainTrackIndex(), objDataAndHint, ScrubberTime, false, false);

                }
                IList<ID> objIdList = objData as IList<ID>;
                if (objIdList != null)
                {
                    DataObject objDataAndHint = new DataObject();
                    objDataAndHint.SetData(DragDropFormats.ObjectIdList, objIdList);
                    objDataAndHint.SetData(DragDropFormats.InsertClipHint, String.Empty);
                    insertParameters = new EditActionParameterClipInsert(sequence.GetMainTrackIndex(), objDataAndHint, ScrubberTime, false, false);
                }
                if (insertParameters != null)
                {
                    insertParameters.IsGraphStuff = IsGraphStuff;
                    return DoEditActionHandleErrors(action, EditActionType.Immediate, insertParameters).CanDo;
                }
            }
            return false;
        }
        #region Markers

        public ICommand ToggleMarkerCommand
        {
            get { return _toggleMarkerCommand; }
        }
        public ICommand PrevMarkerCommand
        {
            get { return _prevMarkerCommand; }
        }
        public ICommand NextMarkerCommand
        {
            get { return _nextMarkerCommand; }
        }
        public ICommand ToggleMarkerPanelCommand
        {
            get { return _toggleMarkerPanelCommand; }
        }

        private void ExecuteToggleMarker(object parameter)
        {
            ToggleMarkers();
        }

        private void ExecutePrevMarker(object parameter)
        {
            _markers.GoToPrevious();
        }

        private void ExecuteNextMarker(object parameter)
        {
            _markers.GoToNext();
        }

        /// <summary>
        /// Shows or hides the marker list panel only while the ObjPanelMod feature is enabled;
        /// otherwise the command does nothing.
        /// </summary>
        private void ExecuteToggleMarkerPanel(object parameter)
        {
            if (IsFeatureEnabled[PixieFeatureenum.ObjPanelMod.ToString()])
            {
                _markers.Properties.IsListPanelActivated = !_markers.Properties.IsListPanelActivated;
            }
        }

        /// <summary>
        /// One command does both jobs: it deletes the marker under the playhead if there is one,
        /// otherwise it adds a marker there.
        /// </summary>
        private void ToggleMarkers()
        {
            if (_markers.Properties.IsMarkerUnderPlayhead)
                Marker_Delete();
            else
                Marker_Add();
        }

        #endregion
        #region VolumeKeyFrameMode
        public ICommand ToggleVolumeKeyFrameModeCommand
        {
            get { return _toggleVolumeKeyFrameModeCommand; }
        }
        private void ExecuteToggleVolumeKeyFrameMode(object parameter)
        {
            IsVolumeKeyFrameMode = !IsVolumeKeyFrameMode;
        }

        /// <summary>
        /// Same pattern as the lock-track check: it raises the AudioMix feature notification, then
        /// reports whether that feature is enabled.
        /// </summary>
        private bool CanExecuteToggleVolumeKeyFrameMode(object parameter)
        {
            IsFeatureEnabled.RaiseFeaturePropertyChanged(PixieFeatureenum.AudioMix.ToString());
            return IsFeatureEnabled[PixieFeatureenum.AudioMix.ToString()];
        }
        #endregion VolumeKeyFrameMode
        #region Transparency
        #region MultiCam
        public ICommand ToggleMultiCamCommand
        {
            get { return _toggleMultiCamCommand; }
        }

        #endregion

        public ICommand ToggleTransparencyCommand
        {
            get { return _toggleTransparencyCommand; }
        }

        public ICommand ToggleMotionTrackCommand
        {
            get { return _toggleMotionTrackCommand; }
        }

      
        public ICommand ToggleMatchColorCommand
        {
            get { return _toggleMatchColorCommand; }
        }

        public ICommand ToggleEditTool
        {
            get { return _toggleEditTool; }
        }

        public ICommand ToggleParseXMLToMultiCamCommand
        {
            get
            {
                return _toggleParseXMLToMultiCamCommand;
            }
        }

        public event OnMultiCamStartWindowButtonClick onMultiCamStartWindowButtonClick;

        /// <summary>
        /// Tells any subscriber that the multi-camera start button was clicked, then raises
        /// "StopPlayer" whether or not anyone subscribed.
        /// </summary>
        private void ExecuteToggleMultiCam(object parameter)
        {
            if (this.onMultiCamStartWindowButtonClick != null)
            {
                this.onMultiCamStartWindowButtonClick();
            }
            OnPropertyChanged("StopPlayer");
        }

        private void ExecuteToggleTransparency(object parameter)
        {
            IsTransparencyExpanded = !IsTransparencyExpanded;
        }

        /// <summary>
        /// Opens the motion-track editor on the clip named by the parameter, or else on the first
        /// selected clip. Without a parameter it needs a non-empty selection, which
        /// CanExecuteToggleMotionTrack enforces.
        /// </summary>
        private void  ExecuteToggleMotionTrack(object parameter)
        {
            List<PipInfo> pipInfoList = SelectedClipList;
            // An explicit clip index parameter takes precedence over the current selection.
            EditActionParameterSelectIndex parameterIndex = parameter as EditActionParameterSelectIndex;
            if (parameterIndex != null)
                OpenEditor(parameterIndex.TrackIndex, parameterIndex.ClipIndex, ID.InvalidId, "MotionTrack");
            else
                OpenEditor(pipInfoList[0].TrackIndex, pipInfoList[0].ClipIndex, ID.InvalidId, "MotionTrack");          
        }

        /// <summary>
        /// Passes the whole selection to the match-color editor. CanExecuteToggleMatchColor is the
        /// check that limits it to 2 to 6 suitable clips.
        /// </summary>
        private void ExecuteToggleMatchColor(object parameter)
        {
            List<PipInfo> pipInfoList = SelectedClipList;
            OpenMatchColorEditor(pipInfoList);
        }

        /// <summary>
        /// Chooses an edit tool by name. The string parameter is compared exactly with each
        /// TimelineEditTools enum name, and the first match is applied. Example: "Normal" selects
        /// TimelineEditTools.Normal. Non-string parameters and unknown names change nothing.
        /// </summary>
        private void ExecuteToggleEditTool(object parameter)
        {
            if (!(parameter is string)) return;

            Array arrayEditTool = Enum.GetValues(typeof(TimelineEditTools));
            foreach (object tmp in arrayEditTool)
            {
                if (tmp.ToString() == parameter as string)
                {
                    TimelineEditTool = (TimelineEditTools)tmp;
                    return;
                }
            }
        }

        /// <summary>
        /// Evaluated with no parameter, so it is true only when exactly one clip is selected and it
        /// is a suitable type.
        /// </summary>
        public bool IsMotionTrackEditEnable
        {
            get { return CanExecuteToggleMotionTrack(null); }
        }

        /// <summary>
        /// With two or more clips selected, this is always false. With no parameter it needs
        /// exactly one selected clip; with a parameter, the clip at the parameter's indices is
        /// checked instead. The chosen clip must exist and be an AV_Clip or IndirectClip.
        /// </summary>
        private bool CanExecuteToggleMotionTrack(object parameter)
        {
            List<PipInfo> pipInfoList = SelectedClipList;
            if (((pipInfoList.Count >= 2)) || ((pipInfoList.Count == 0) && (parameter == null)))
            {
                return false;
            }
            //Get Clip
            IBaseClip clip = null;
            ITrack track = null;
            if (parameter != null)
            {
                EditActionParameterSelectIndex parameterIndex = parameter as EditActionParameterSelectIndex;
                track = Sequence.GetTrack(parameterIndex.TrackIndex);
                clip = track == null ? null : track.GetClip(parameterIndex.ClipIndex);
            }
            else
            {
                track = Sequence.GetTrack(pipInfoList[0].TrackIndex);
                clip = track == null ? null : track.GetClip(pipInfoList[0].ClipIndex);
            }
            if (clip == null)
            {
                return false;
            }
            return ((clip.ObjectType == ObjectType.AV_Clip) || (clip.ObjectType == ObjectType.IndirectClip));
        }

        public bool IsMatchColorEditEnable
        {
            get { return CanExecuteToggleMatchColor(); }
        }

        /// <summary>
        /// Requires 2 to 6 selected clips, each an AV_Clip, Title or IndirectClip. A missing track
        /// or clip, or any other type, makes the result false. Example: three clips where one is a
        /// transition gives false.
        /// </summary>
        private bool CanExecuteToggleMatchColor()
        {
            List<PipInfo> pipInfoList = SelectedClipList;
            if ((pipInfoList.Count < 2) || (pipInfoList.Count > 6))
            {
                return false;
            }

            foreach (PipInfo pipInfo in pipInfoList)
            {
                ITrack track = Sequence.GetTrack(pipInfo.TrackIndex);
                IBaseClip clip = track == null ? null : track.GetClip(pipInfo.ClipIndex);
                if (clip == null || (clip.ObjectType != ObjectType.AV_Clip && clip.ObjectType != ObjectType.Title && clip.ObjectType != ObjectType.IndirectClip))
                {
                    return false;
                }
            }

            return true;            
        }

        /// <summary>
        /// Asks for a file and builds a multi-camera setup from it. A cancelled dialog does
        /// nothing.
        /// </summary>
        private void ExecuteToggleParseXMLToXultiCam(object parameter)
        {
            OpenFileDialog tmpOpenFileDialog = new OpenFileDialog();
            if (tmpOpenFileDialog.ShowDialog() == DialogResult.OK)
            {
                MultiCameraConversion tmpMCC = new MultiCameraConversion();
                tmpMCC.CreateMultiCamera(tmpOpenFileDialog.FileName,true, "");
            }
        }
        #endregion
        #region AudioDucking

        public ICommand ToggleAudioDuckingModeCommand
        {
            get { return _toggleAudioDuckingCommand; }
        }

        /// <summary>
        /// Opens the audio-ducking dialog on a master track. If a previous master is remembered,
        /// that value is an ordinal among the non-Static tracks and is turned back into a real
        /// track index. Otherwise the first non-Static track holding an indirect, AV, rendered or
        /// transition clip is chosen, and track 0 is used when none qualifies.
        /// </summary>
        private void ExecuteToggleAudioDucking(object parameter)
        {
            uint tmpTrackCount = Sequence.GetTrackCount();
            uint tmpTargetIndex = 0;
            uint tmpTempClipCount;
            bool found;
            // -1 means no master track is remembered, so the search below is used instead.
            if (_AudioDuckingLastMasterTrack != -1)//no changed, just open last dialog
            {
                // Clamps a remembered ordinal that is past the current track count to the last
                // track.
                if (_AudioDuckingLastMasterTrack >= (int)tmpTrackCount)
                    _AudioDuckingLastMasterTrack = (int)tmpTrackCount - 1;
                int tmpAudioTrackCounter = 0;
                // Maps the ordinal to a track index by counting only non-Static tracks. Example:
                // track 0 Static, tracks 1 and 2 not, and ordinal 1: track 1 counts as 0, track 2
                // matches, so the dialog opens on track 2.
                for (uint i = 0; i < tmpTrackCount; i++)
                {
                    if (Sequence.GetTrackSourceCategories(i) != SourceCategories.Static) //except static track
                    {
                        if (tmpAudioTrackCounter == _AudioDuckingLastMasterTrack)
                        {
                            tmpAudioTrackCounter = (int)i;
                            break;
                        }
                        tmpAudioTrackCounter++;
                    }
                }
                AudioDuckingDialog.RunDialog(Sequence, (uint)tmpAudioTrackCounter, 0);
                return;
            }
            
            found = false;
            for (uint i = 0; i < tmpTrackCount; i++)         //we find first audisuch track: contain at least one  IIndirectClip, IMasterClip or IRenderedClip object
            {
                if (Sequence.GetTrackSourceCategories(i) != SourceCategories.Static)
                {
                    tmpTempClipCount = Sequence.GetTrack(i).GetClipCount();
                    if (tmpTempClipCount != 0)
                    {
                        for (uint j = 0; j < tmpTempClipCount; j++)
                        {
                            IBaseClip tmpClip = Sequence.GetTrack(i).GetClip(j);
                            ObjectType tmpClipType = tmpClip.ObjectType;
                            if (tmpClipType == ObjectType.IndirectClip ||
                                tmpClipType == ObjectType.AV_Clip ||
                                tmpClipType == ObjectType.RenderedClip ||
                                tmpClipType == ObjectType.Transition
                                )
                                {
                                tmpTargetIndex = i;
                                found = true;
                                break;
                                }
                        }
                        // Stops the outer track loop too once a qualifying clip is found, so the
                        // lowest qualifying track index is kept.
                        if (found)//found
                        {
                            break;
                        }
                    }
                }      
            }
            
            AudioDuckingDialog.RunDialog(Sequence, tmpTargetIndex, 0);
        }

        #region MagneticMode
        public ICommand ToggleMagneticModeCommand
        {
            get { return _toggleMagneticCommand; }
        }

        /// <summary>
        /// Flips magnetic tool mode on or off with each invocation.
        /// </summary>
        private void ExecuteToggleMagnetic(object parameter)
        {
            IsMagneticToolMode = !IsMagneticToolMode;
        }
        #endregion MagneticMode
        #endregion
        #region DynamicTransitionMode
        public ICommand ToggleDynamicTransitionModeCommand
        {
            get { return _toggleDynamicTransitionCommand; }
        }

        private void ExecuteDynamicTransition(object parameter)
        {
            IsDynamicTransitionToolMode = !IsDynamicTransitionToolMode;
        }

        /// <summary>
        /// Raises the CrossfadeResize feature notification, then reports whether that feature is
        /// enabled, following the same pattern as the other feature checks.
        /// </summary>
        private bool CanExecuteDynamicTransition(object parameter)
        {
            IsFeatureEnabled.RaiseFeaturePropertyChanged(PixieFeatureenum.CrossfadeResize.ToString());
            return IsFeatureEnabled[PixieFeatureenum.CrossfadeResize.ToString()];
        }
        #endregion
        #region Track Expander
        public ICommand ToggleTrackExpanderCommand
        {
            get
            {
                return _toggleTrackExpanderCommand;
            }
        }

        #endregion
    }

}
