/*
 * Implements the timeline's keyboard and toolbar commands: trim editing, frame stepping, jumps
 * between edits and gaps, transport, scrolling, zoom, mode toggles and shift-arrow selection. Each
 * public ICommand property returns a backing field, and a private Execute method does the work.
 * Most stepping handlers pick one of three paths. In trim mode they move trim points through
 * DoEditAction. In TFP mode they move the selected clip or the current rolling edit held by the
 * parent editor's TFPEditorModel. Otherwise they move ScrubberTime inside an IsScrubbing bracket
 * and then call MoveView. Step sizes are whole multiples of VideoFormat.FrameLength.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using ICommand = System.Windows.Input.ICommand;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public partial class TimelineModel : SequenceModel, ITimelineModel, ICommandSequenceHolder, INestedObjectEditorHost, IStuffInsert, IVolumeOperator, IResolutionSettings
    {
    /// <summary>
    /// Flips the audio mixer open or closed. Opening forces volume key-frame mode on, and closing
    /// restores the mode that was active before and switches the surround panel off.
    /// </summary>
    private void ExecuteToggleTrackExpander(object parameter)
    {
        IsAudioMixerExpanded = !IsAudioMixerExpanded;  // Toggle this based on what is current, since bindings no longer do this

        if (IsAudioMixerExpanded)
        {
            // The current mode is saved before it is overwritten, so the collapse branch can
            // restore it. _prevIsVolumeKeyFrameMode is the only state the two branches share.
            _prevIsVolumeKeyFrameMode = IsVolumeKeyFrameMode;
            IsVolumeKeyFrameMode = true;
        }
        else
        {
            // Restores the value saved by the last expand. If the mixer was never expanded through
            // this method, the field keeps whatever value it had before.
            IsVolumeKeyFrameMode = _prevIsVolumeKeyFrameMode;
            IsSurroundPanelActivated = false;
        }
    }


        /// <summary>
        /// This property and the ones like it below return a command field assigned elsewhere in
        /// the class; the handler named after each property is the logic it runs.
        /// </summary>
        public ICommand FitSequencetoWindowCommand
        {
            get { return _fitSequencetoWindowCommand; }
        }

        /// <summary>
        /// Makes the visible range start at TimelineStart and span the whole sequence. For example,
        /// with TimelineStart 0 and SequenceEnd 300 the visible span becomes 300. When SequenceEnd
        /// is 0 or less, as for an empty sequence, TimelineEnd is used as the span instead.
        /// </summary>
        private void ExecuteFitSequencetoWindow(object parameter)
        {
            // Set before VisibleStartTime and VisibleTimespan change, so the view changes that
            // follow are marked as a display-mode change rather than a plain scroll.
            ScrollState = ViewChangeStates.ChangeDisplayMode;
            VisibleStartTime = this.TimelineStart;
            if(SequenceEnd > 0)
            {
                VisibleTimespan = SequenceEnd - TimelineStart;
            }
            else
            {
            VisibleTimespan = TimelineEnd;
            }
        }

        public ICommand ShowEveryFrameCommand
        {
            get { return _showEveryFrameCommand; }
        }

        private void ExecuteShowEveryFrame(object parameter)
        {
            // Uses the same ratio form as ExecuteZoomSeconds, target divided by the current span,
            // with a target of one time unit. With a visible span of 40 the factor is 0.025.
            this.Zoom(1 / VisibleTimespan) ;
        }
        public ICommand ToggleTrimModeCommand
        {
            get { return _toggleTrimModeCommand; }
        }

        /// <summary>
        /// Enters trim mode when it is off and leaves it when it is on. Entry places the trim point
        /// at the scrubber. Holding either Shift key chooses TrimSelectType.ClosestAll instead of
        /// Closest.
        /// </summary>
        private void ExecuteToggleTrimModeCommand(object parameter)
        {
            if (!IsTrimMode)
            {
                bool isShiftPressed = System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftShift) ||
                                       System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.RightShift);
                TrimSelectType trimSelectType = isShiftPressed ? TrimSelectType.ClosestAll : TrimSelectType.Closest;

                DoEditAction(
                    EditActions.StartTrim,
                    EditActionType.Normal,
                    new EditActionParameterSetTrimPoint(this.ScrubberTime, UInt32.MaxValue, false,false, trimSelectType));
            }
            else
            {
                // _isLeavingTrimMode is true only while the EndTrim action runs, so code reached
                // during that call can tell that trim mode is being left. It is reset as soon as
                // DoEditAction returns.
                _isLeavingTrimMode = true;
                DoEditAction(
                    EditActions.EndTrim,
                    EditActionType.Normal);
                _isLeavingTrimMode = false;
            }
        }
        /// <summary>
        /// Raises the TrimMode feature-changed notification on every query, so bindings on that
        /// flag refresh. The command is enabled only if the feature is on and the timeline is
        /// enabled.
        /// </summary>
        private bool CanExecuteToggleTrimModeCommand(object parameter)
        {
            IsFeatureEnabled.RaiseFeaturePropertyChanged(PixieFeatureenum.TrimMode.ToString());
            return IsFeatureEnabled[PixieFeatureenum.TrimMode.ToString()] && _isTimelineEnabled;
        }

        public ICommand Trim10LeftCommand
        {
            get { return _trim10LeftCommand; }
        }

        /// <summary>
        /// Ten-frame left step. In TFP mode with the Edit or Normal tool and a selected clip, it
        /// issues MoveClip with ten frames in the first time argument. With the Trim tool it moves
        /// the current rolling edit by minus ten frames.
        /// </summary>
        private void ExecuteTrim10Left(object parameter)
        {
            //tfp-only feature
            if (IsTFPMode)// Ctrl+F9
            {
                uint clipIndex = 0;
                // Returns UInt32.MaxValue when no clip on any track is selected. The tool checks
                // below treat that as "nothing to move".
                uint trackIndex = GetCurSelecteClipTrackIndex(ref clipIndex);

                IMovieEditorModel editorModel = base.FindParentModel(typeof(IMovieEditorModel)) as IMovieEditorModel;

                if ((this.TimelineEditTool == TimelineEditTools.Edit || this.TimelineEditTool == TimelineEditTools.Normal) && trackIndex != UInt32.MaxValue)
                {
                    DoEditAction(
                        EditActions.MoveClip,
                        EditActionType.Normal,
                        new EditActionParameterClipMove(trackIndex, trackIndex, 10 * base.VideoFormat.FrameLength, 0, false));
                }
                else if (this.TimelineEditTool == TimelineEditTools.Trim)
                {
                    if (editorModel != null && editorModel.TFPEditorModel != null)
                    {
                        // The rolling track, clip and type come from the parent editor's TFP
                        // model, not from the selection found above.
                        TFPEditorModel tfpEdModel = (editorModel.TFPEditorModel as TFPEditorModel);

                        DoEditAction(
                            EditActions.MoveRollingAction,
                            EditActionType.Normal, new EditActionParameterRolling(tfpEdModel.CurRollingTrackIndex, tfpEdModel.CurRollingClipIndex, tfpEdModel.CurRollingType, -10 * base.VideoFormat.FrameLength));

                    }
                }
            }

            // This is a separate if, not an else. When TFP mode and trim mode are both on, the TFP
            // move and the trim-point move both run, ten frames each.
            if (this.IsTrimMode)
            {
                if (GetTrimPointsCount() > 0)
                {

                    DoEditAction(
                        EditActions.MoveTrimPoint,
                        EditActionType.Normal,
                        new EditActionParameterTrim(this.VideoFormat.FrameLength * -10));
                }
            }
        }

        public ICommand Trim10RightCommand
        {
            get { return _trim10RightCommand; }
        }

        /// <summary>
        /// Mirror of ExecuteTrim10Left. The clip move puts ten frames in the second time argument,
        /// and the rolling and trim-point moves use plus ten frames.
        /// </summary>
        private void ExecuteTrim10Right(object parameter)
        {
            //tfp-only feature
            if (IsTFPMode)// Ctrl+F10
            {
                uint clipIndex = 0;
                uint trackIndex = GetCurSelecteClipTrackIndex(ref clipIndex);

                IMovieEditorModel editorModel = base.FindParentModel(typeof(IMovieEditorModel)) as IMovieEditorModel;

                if ((this.TimelineEditTool == TimelineEditTools.Edit || this.TimelineEditTool == TimelineEditTools.Normal) && trackIndex != UInt32.MaxValue)
                {
                    DoEditAction(
                        EditActions.MoveClip,
                        EditActionType.Normal,
                        new EditActionParameterClipMove(trackIndex, trackIndex, 0, 10 * base.VideoFormat.FrameLength, false));
                }
                else if (this.TimelineEditTool == TimelineEditTools.Trim)
                {
                    if (editorModel != null && editorModel.TFPEditorModel != null)
                    {
                        TFPEditorModel tfpEdModel = (editorModel.TFPEditorModel as TFPEditorModel);

                        DoEditAction(
                            EditActions.MoveRollingAction,
                            EditActionType.Normal, new EditActionParameterRolling(tfpEdModel.CurRollingTrackIndex, tfpEdModel.CurRollingClipIndex, tfpEdModel.CurRollingType, 10 * base.VideoFormat.FrameLength));

                    }
                }
            }

            // As in the left variant, this runs regardless of the TFP branch above.
            if (this.IsTrimMode)
            {
                if (GetTrimPointsCount() > 0)
                {
                    

                    DoEditAction(
                         EditActions.MoveTrimPoint,
                         EditActionType.Normal,
                         new EditActionParameterTrim(this.VideoFormat.FrameLength * 10));
                }
            }
        }

        public ICommand TrimLeftCommand
        {
            get { return _trimLeftCommand; }
        }

        /// <summary>
        /// One-frame left step. Unlike the ten-frame variants, the TFP branch returns once it
        /// handles the Edit/Normal or Trim tool. Outside TFP mode, the command steps to the
        /// previous marker, or in trim mode it moves the trim points back one frame. In TFP mode
        /// with another tool, or with no selection under Edit/Normal, nothing happens.
        /// </summary>
        private void ExecuteTrimLeft(object parameter)
        {
            //tfp-only feature
            if (IsTFPMode)// Ctrl+F11
            {
                uint clipIndex = 0;
                uint trackIndex = GetCurSelecteClipTrackIndex(ref clipIndex);

                IMovieEditorModel editorModel = base.FindParentModel(typeof(IMovieEditorModel)) as IMovieEditorModel;

                if ((this.TimelineEditTool == TimelineEditTools.Edit || this.TimelineEditTool == TimelineEditTools.Normal) && trackIndex != UInt32.MaxValue)
                {
                    DoEditAction(
                        EditActions.MoveClip,
                        EditActionType.Normal,
                        new EditActionParameterClipMove(trackIndex, trackIndex, base.VideoFormat.FrameLength, 0, false));

                    // Returning here skips the marker and trim-point handling. That handling sits
                    // in the else below anyway, so TFP mode never reaches it.
                    return;
                }
                else if (this.TimelineEditTool == TimelineEditTools.Trim)
                {
                    if (editorModel != null && editorModel.TFPEditorModel != null)
                    {
                        TFPEditorModel tfpEdModel = (editorModel.TFPEditorModel as TFPEditorModel);

                        DoEditAction(
                            EditActions.MoveRollingAction,
                            EditActionType.Normal, new EditActionParameterRolling(tfpEdModel.CurRollingTrackIndex, tfpEdModel.CurRollingClipIndex, tfpEdModel.CurRollingType, -base.VideoFormat.FrameLength));

                    }
                    return;
                }
            }
            else
            {
                // Reached only outside TFP mode. Without trim mode the command is marker
                // navigation, not trimming.
                if (!this.IsTrimMode && !this.IsTFPMode)
                {
                    // Marker navigation lives in the _markers collection. ScrubberTime is not
                    // changed here directly.
                    _markers.GoToPrevious();
                }
                else if (this.IsTrimMode)
                {
                    if (GetTrimPointsCount() > 0)
                    {
                        // Moves every current trim point by one frame, as a negative offset. It is
                        // skipped when GetTrimPointsCount reports none.
                        DoEditAction(
                            EditActions.MoveTrimPoint,
                            EditActionType.Normal,
                            new EditActionParameterTrim(-(this.VideoFormat.FrameLength)));
                    }
                }
            }
        }

        public ICommand TrimRightCommand
        {
            get { return _trimRightCommand; }
        }

        /// <summary>
        /// Mirror of ExecuteTrimLeft. The clip move uses the second time argument, the rolling and
        /// trim-point moves use plus one frame, and outside trim and TFP modes it steps to the next
        /// marker.
        /// </summary>
        private void ExecuteTrimRight(object parameter)
        {
            //tfp-only feature
            if (IsTFPMode)// Ctrl+F12
            {
                uint clipIndex = 0;
                uint trackIndex = GetCurSelecteClipTrackIndex(ref clipIndex);

                IMovieEditorModel editorModel = base.FindParentModel(typeof(IMovieEditorModel)) as IMovieEditorModel;
        
                if ((this.TimelineEditTool == TimelineEditTools.Edit || this.TimelineEditTool == TimelineEditTools.Normal) && trackIndex != UInt32.MaxValue)
                {
                    DoEditAction(
                        EditActions.MoveClip,
                        EditActionType.Normal,
                        new EditActionParameterClipMove(trackIndex, trackIndex, 0, base.VideoFormat.FrameLength, false));
                    return;
                }
                else if (this.TimelineEditTool == TimelineEditTools.Trim)
                {
                    if (editorModel != null && editorModel.TFPEditorModel != null)
                    {
                        TFPEditorModel tfpEdModel = (editorModel.TFPEditorModel as TFPEditorModel);
                        
                        DoEditAction(
                            EditActions.MoveRollingAction,
                            EditActionType.Normal, new EditActionParameterRolling(tfpEdModel.CurRollingTrackIndex, tfpEdModel.CurRollingClipIndex, tfpEdModel.CurRollingType, base.VideoFormat.FrameLength));

                    }
                    return;
                }
            }
            else
            {
                if (!this.IsTrimMode && !this.IsTFPMode)
                {
                    // Forward counterpart of the GoToPrevious call in ExecuteTrimLeft.
                    _markers.GoToNext();
                }
                else if (this.IsTrimMode)
                {
                    if (GetTrimPointsCount() > 0)
                    {

                        DoEditAction(
                            EditActions.MoveTrimPoint,
                            EditActionType.Normal,
                            new EditActionParameterTrim(this.VideoFormat.FrameLength));
                    }
                }
            }
        }

        /// <summary>
        /// get current CLIP selected clip from timeline's all track
        /// </summary>
        /// <param name="clipIndex"></param>
        /// <returns></returns>
        private uint GetCurSelecteClipTrackIndex(ref uint clipIndex)
        {           
            // Scans tracks in index order and clips in each track in index order, and returns at
            // the first selected clip. With several selections, the lowest track wins, then the
            // lowest clip on it. For example, if nothing is selected on track 0 and clips 2 and 4
            // are selected on track 1, it returns 1 and sets clipIndex to 2. If nothing is
            // selected, clipIndex is left unchanged and UInt32.MaxValue is returned.
            uint trackCount = this.Sequence.GetTrackCount();
            for (uint trackId = 0; trackId < trackCount; trackId++)
            {
                ITrack track = this.Sequence.GetTrack(trackId);
                uint trackClipCount = track.GetClipCount();
                for (uint clip = 0; clip < trackClipCount; clip++)
                {
                    // Comparing with true just tests the bool returned by IsSelected.
                    if (true == track.IsSelected(clip))
                    {
                        clipIndex = clip;                        
                        return trackId;
                    }
                }
            }
            return UInt32.MaxValue;
        }

        public ICommand ForwardOneFrameCommand
        {
            get { return _forwardOneFrameCommand; }
        }

        /// <summary>
        /// The three branches exclude each other and trim mode wins: trim points move first, else
        /// the TFP clip or rolling edit moves, else the scrubber advances one frame. Unlike
        /// ExecuteTrimRight, this command never navigates markers.
        /// </summary>
        private void ExecuteForwardOneFrame(object parameter)
        {
            if (this.IsTrimMode)
            {
                if (GetTrimPointsCount() > 0)
                {
                    DoEditAction(
                        EditActions.MoveTrimPoint,
                        EditActionType.Normal,
                        new EditActionParameterTrim(this.VideoFormat.FrameLength));

                    // After the trim points move, ScrollView is called. It is skipped when there
                    // were no trim points to move.
                    ScrollView();
                }
            }
            else if (this.IsTFPMode)
            {
                uint clipIndex = 0;
                uint trackIndex = GetCurSelecteClipTrackIndex(ref clipIndex);

                IMovieEditorModel editorModel = base.FindParentModel(typeof(IMovieEditorModel)) as IMovieEditorModel;

                if ((this.TimelineEditTool == TimelineEditTools.Edit || this.TimelineEditTool == TimelineEditTools.Normal) && trackIndex != UInt32.MaxValue)
                {
                    // Uses the same argument layout as ExecuteTrimRight: zero first, one frame
                    // second.
                    DoEditAction(
                        EditActions.MoveClip,
                        EditActionType.Normal,
                        new EditActionParameterClipMove(trackIndex, trackIndex, 0, base.VideoFormat.FrameLength, false));
                }
                else if (this.TimelineEditTool == TimelineEditTools.Trim)
                {
                    if (editorModel != null && editorModel.TFPEditorModel != null)
                    {
                        TFPEditorModel tfpEdModel = (editorModel.TFPEditorModel as TFPEditorModel);

                        DoEditAction(
                            EditActions.MoveRollingAction,
                            EditActionType.Normal, new EditActionParameterRolling(tfpEdModel.CurRollingTrackIndex, tfpEdModel.CurRollingClipIndex, tfpEdModel.CurRollingType, base.VideoFormat.FrameLength));
                    }                                
                }
            }
            else
            {
               
                // IsScrubbing brackets the ScrubberTime update and the MoveView call, so anything
                // that reads it sees these changes as a scrub. The flag is cleared only after the
                // view has moved. For example, a scrubber at 5000 with a FrameLength of 100 moves
                // to 5100.
                this.IsScrubbing = true;
                this.ScrubberTime = this.ScrubberTime + base.VideoFormat.FrameLength;
                MoveView(new Braveren.TaltaNia.MTime(this.ScrubberTime));
                this.IsScrubbing = false;
            }
        }

        public ICommand BackwardOneFrameCommand
        {
            get { return _backwardOneFrameCommand; }
        }

        /// <summary>
        /// Backward counterpart of ExecuteForwardOneFrame. The trim-point and rolling moves use
        /// minus one frame, the clip move puts one frame in the first time argument like
        /// ExecuteTrimLeft, and the scrubber goes back one frame.
        /// </summary>
        private void ExecuteBackwardOneFrame(object parameter)
        {
            if (this.IsTrimMode)
            {
                if (GetTrimPointsCount() > 0)
                {
                    DoEditAction(
                        EditActions.MoveTrimPoint,
                        EditActionType.Normal,
                        new EditActionParameterTrim(this.VideoFormat.FrameLength * -1));

                    ScrollView();
                }
            }
            else if (this.IsTFPMode)
            {
                uint clipIndex = 0;
                uint trackIndex = GetCurSelecteClipTrackIndex(ref clipIndex);

                IMovieEditorModel editorModel = base.FindParentModel(typeof(IMovieEditorModel)) as IMovieEditorModel;

                if ((this.TimelineEditTool == TimelineEditTools.Edit || this.TimelineEditTool == TimelineEditTools.Normal) && trackIndex != UInt32.MaxValue)
                {
                    DoEditAction(
                        EditActions.MoveClip,
                        EditActionType.Normal,
                        new EditActionParameterClipMove(trackIndex, trackIndex, base.VideoFormat.FrameLength, 0, false));
                }
                else if (this.TimelineEditTool == TimelineEditTools.Trim)
                {
                    if (editorModel != null && editorModel.TFPEditorModel != null)
                    {
                        TFPEditorModel tfpEdModel = (editorModel.TFPEditorModel as TFPEditorModel);

                        DoEditAction(
                            EditActions.MoveRollingAction,
                            EditActionType.Normal, new EditActionParameterRolling(tfpEdModel.CurRollingTrackIndex, tfpEdModel.CurRollingClipIndex, tfpEdModel.CurRollingType, -base.VideoFormat.FrameLength));

                    }
                }
            }
            else
            {

                this.IsScrubbing = true;
                // The subtraction is not clamped against TimelineStart. The result is whatever the
                // ScrubberTime setter accepts.
                this.ScrubberTime = this.ScrubberTime - base.VideoFormat.FrameLength;
                MoveView(new Braveren.TaltaNia.MTime(this.ScrubberTime));
                this.IsScrubbing = false;
            }
        }

        public ICommand Forward10FramesCommand
        {
            get { return _forward10FramesCommand; }
        }

        /// <summary>
        /// Ten-frame forward step. It has only the trim-point path and the scrubber path; TFP mode
        /// has no branch of its own here, so outside trim mode the scrubber moves.
        /// </summary>
        private void ExecuteForward10Frames(object parameter)
        {
            if (this.IsTrimMode)
            {
                if (GetTrimPointsCount() > 0)
                {                    
                    DoEditAction(
                        EditActions.MoveTrimPoint,
                        EditActionType.Normal,
                        new EditActionParameterTrim(base.VideoFormat.FrameLength * 10));

                    ScrollView();
                }
                
            }
            else
            {

                this.IsScrubbing = true;
                // For example, with a FrameLength of 100 the scrubber moves from 5000 to 6000.
                this.ScrubberTime = this.ScrubberTime + (10 * base.VideoFormat.FrameLength);
                MoveView(new Braveren.TaltaNia.MTime(this.ScrubberTime));
                this.IsScrubbing = false;
            }
        }

        public ICommand Backward10FramesCommand
        {
            get { return _backward10FramesCommand; }
        }

        /// <summary>
        /// Backward counterpart of ExecuteForward10Frames. The offset is -(FrameLength)*10, so for
        /// a FrameLength of 100 the scrubber at 6000 goes to 5000.
        /// </summary>
        private void ExecuteBackward10Frames(object parameter)
        {
            if (this.IsTrimMode)
            {
                if (GetTrimPointsCount() > 0)
                {
                    DoEditAction(
                        EditActions.MoveTrimPoint,
                        EditActionType.Normal,
                        new EditActionParameterTrim(-(base.VideoFormat.FrameLength) * 10));

                    ScrollView();
                }
            }
            else
            {

                this.IsScrubbing = true;
                this.ScrubberTime = this.ScrubberTime - (10 * base.VideoFormat.FrameLength);
                MoveView(new Braveren.TaltaNia.MTime(this.ScrubberTime));
                this.IsScrubbing = false;
            }
        }

        public ICommand PlayCommand
        {
            get { return _playCommand; }
        }

        /// <summary>
        /// Forwards Play to the transport of the parent movie editor's timeline preview, passing
        /// the same parameter. It acts only while the editor's viewer is in Timeline mode; in any
        /// other mode the command does nothing.
        /// </summary>
        private void ExecutePlayCommand(object parameter)
        {
            IMovieEditorModel editor = base.FindParentModel(typeof(IMovieEditorModel)) as Braveren.RenroTia.Api.IMovieEditorModel;
            PlayerBarViewModes mode = editor.ViewerMode;

            if (mode == PlayerBarViewModes.Timeline)
            {
                // TimelinePreviewModel is cast to IPreviewMediaPlayerModel to reach the transport
                // model behind the timeline viewer.
                ITransportModel transport = ((IPreviewMediaPlayerModel)editor.TimelinePreviewModel).M_Transport;

                transport.PlayCommand.Execute(parameter);
            }
        }

        public ICommand PauseCommand
        {
            get { return _pauseCommand; }
        }

        /// <summary>
        /// Same lookup and Timeline-mode gate as ExecutePlayCommand, but it forwards to the
        /// transport's PauseCommand.
        /// </summary>
        private void ExecutePauseCommand(object parameter)
        {
            IMovieEditorModel editor = base.FindParentModel(typeof(IMovieEditorModel)) as Braveren.RenroTia.Api.IMovieEditorModel;
            PlayerBarViewModes mode = editor.ViewerMode;

            if (mode == PlayerBarViewModes.Timeline)
            {
                ITransportModel transport = ((IPreviewMediaPlayerModel)editor.TimelinePreviewModel).M_Transport;

                transport.PauseCommand.Execute(parameter);
            }
        }

        public ICommand PlayForwardCommand
        {
            get { return _playForwardCommand; }
        }

        /// <summary>
        /// Same lookup and gate as ExecutePlayCommand, forwarding to the transport's
        /// PlayForwardCommand.
        /// </summary>
        private void ExecutePlayForwardCommand(object parameter)
        {
            IMovieEditorModel editor = base.FindParentModel(typeof(IMovieEditorModel)) as Braveren.RenroTia.Api.IMovieEditorModel;
            PlayerBarViewModes mode = editor.ViewerMode;

            if (mode == PlayerBarViewModes.Timeline)
            {
                ITransportModel transport = ((IPreviewMediaPlayerModel)editor.TimelinePreviewModel).M_Transport;

                transport.PlayForwardCommand.Execute(parameter);
            }
        }

        public ICommand PlayReverseCommand
        {
            get { return _playReverseCommand; }
        }

        /// <summary>
        /// Same lookup and gate as ExecutePlayCommand, forwarding to the transport's
        /// PlayReverseCommand.
        /// </summary>
        private void ExecutePlayReverseCommand(object parameter)
        {
            IMovieEditorModel editor = base.FindParentModel(typeof(IMovieEditorModel)) as Braveren.RenroTia.Api.IMovieEditorModel;
            PlayerBarViewModes mode = editor.ViewerMode;

            if (mode == PlayerBarViewModes.Timeline)
            {
                ITransportModel transport = ((IPreviewMediaPlayerModel)editor.TimelinePreviewModel).M_Transport;

                transport.PlayReverseCommand.Execute(parameter);
            }
        }

        public ICommand GotoNextEditCommand
        {
            get { return _gotoNextEditCommand; }
        }

        /// <summary>
        /// Asks the sequence for the next non-gap position on the video tracks, searching forward
        /// (true), from the scrubber. If a position is found, the scrubber and view move there. An
        /// unassigned result means there is no later edit, so it falls back to going to the end.
        /// </summary>
        private void ExecuteGotoNextEdit(object parameter)
        {
            MTime pos = this.Sequence.SnapToNonGap(new MTime(this.ScrubberTime), TrackSelector.Video, true);
            if (pos.IsAssigned)
            {
                this.IsScrubbing = true;
				this.ScrubberTime = pos;
                MoveView(new Braveren.TaltaNia.MTime(this.ScrubberTime));
                this.IsScrubbing = false;
            }
            else
            {
                // ExecuteGotoEnd does nothing when SequenceEnd is 0 or less, so on an empty
                // sequence this command leaves the scrubber where it is.
                this.ExecuteGotoEnd(parameter);
            }
        }

        public ICommand GotoNextGapCommand
        {
            get { return _gotoNextGapCommand; }
        }

        /// <summary>
        /// Forward search for the next gap on the video tracks. Only ScrubberTime is updated inside
        /// the scrubbing bracket; MoveView is not called in this handler. With no gap found, it
        /// jumps to the end.
        /// </summary>
        private void ExecuteGotoNextGap(object parameter)
        {
            MTime pos = this.Sequence.SnapToGap(new MTime(this.ScrubberTime), Braveren.TaltaNia.TrackSelector.Video, true);
			if (pos.IsAssigned)
			{
				this.IsScrubbing = true;
                this.ScrubberTime = pos;                
				this.IsScrubbing = false;
			}
			else
			{
				this.ExecuteGotoEnd(parameter);
			}
        }

        public ICommand GotoPreviousEditCommand
        {
            get { return _gotoPreviousEditCommand; }
        }

        /// <summary>
        /// Same as ExecuteGotoNextEdit but searching backward (false). When no earlier edit exists,
        /// it falls back to the timeline start instead of the end.
        /// </summary>
        private void ExecuteGotoPreviousEdit(object parameter)
        {
            MTime pos = this.Sequence.SnapToNonGap(new MTime(this.ScrubberTime), Braveren.TaltaNia.TrackSelector.Video, false);
			if (pos.IsAssigned)
			{
				this.IsScrubbing = true;
				this.ScrubberTime = pos;
                MoveView(new Braveren.TaltaNia.MTime(this.ScrubberTime));
                this.IsScrubbing = false;
			}
			else
			{
				this.ExecuteGotoHome(parameter);
			}
        }

        public ICommand GotoPreviousGapCommand
        {
            get { return _gotoPreviousGapCommand; }
        }

        /// <summary>
        /// Backward gap search. As in ExecuteGotoNextGap, only ScrubberTime changes, and it falls
        /// back to the timeline start when no gap is found.
        /// </summary>
        private void ExecuteGotoPreviousGap(object parameter)
        {
            MTime pos = this.Sequence.SnapToGap(new MTime(this.ScrubberTime), Braveren.TaltaNia.TrackSelector.Video, false);
			if (pos.IsAssigned)
			{
				this.IsScrubbing = true;
                this.ScrubberTime = pos;                
				this.IsScrubbing = false;
			}
			else
			{
				this.ExecuteGotoHome(parameter);
			}
        }

        public ICommand GotoHomeCommand
        {
            get { return _gotoHomeCommand; }
        }

        /// <summary>
        /// Jumps to TimelineStart unconditionally, then moves the view there.
        /// </summary>
        private void ExecuteGotoHome(object parameter)
        {
            this.IsScrubbing = true;
            this.ScrubberTime = this.TimelineStart;
            MoveView(new Braveren.TaltaNia.MTime(this.ScrubberTime));
            this.IsScrubbing = false;
        }

        public ICommand GotoEndCommand
        {
            get { return _gotoEndCommand; }
        }

        private void ExecuteGotoEnd(object parameter)
        {          
            // A SequenceEnd of 0 or less is treated as an empty sequence and the jump is skipped.
            if (this.SequenceEnd > 0)
			{
				this.IsScrubbing = true;
                this.ScrubberTime = this.SequenceEnd;
                MoveView(new Braveren.TaltaNia.MTime(this.ScrubberTime));
                this.IsScrubbing = false;
            }
        }

        public ICommand ScrollLeftCommand
        {
            get { return _scrollLeftCommand; }
        }

        /// <summary>
        /// Shifts the visible window by one twentieth of its span, that is 5%, without changing the
        /// span. For example, with a span of 200 and a start of 1000, the start becomes 990.
        /// </summary>
        private void ExecuteScrollLeft(object parameter)
        {
            this.VisibleStartTime -= this.VisibleTimespan / 20;
        }

        public ICommand ScrollRightCommand
        {
            get { return _scrollRightCommand; }
        }

        /// <summary>
        /// Same 5% step as ExecuteScrollLeft, moving the window later.
        /// </summary>
        private void ExecuteScrollRight(object parameter)
        {
            this.VisibleStartTime += this.VisibleTimespan / 20;
        }

        public ICommand AltModeToggleCommand
        {
            get { return _altModeToggleCommand; }
        }

        /// <summary>
        /// The Alt and Ins toggles simply invert their flags; any effect comes from whatever
        /// observes AltMode and InsMode.
        /// </summary>
        private void ExecuteAltModeToggle(object parameter)
        {
            this.AltMode = !this.AltMode;
        }
        public ICommand InsModeToggleCommand
        {
            get { return _insModeToggleCommand; }
        }

        private void ExecuteInsModeToggle(object parameter)
        {
            this.InsMode = !this.InsMode;
        }

        public ICommand TabToNextTrimPointCommand
        {
            get { return _tabToNextTrimPointCommand; }
        }

        /// <summary>
        /// Only in trim mode, it sends TabTrimEdits with true for the next trim point. It uses
        /// OnEditAction rather than the DoEditAction used by the other trim commands. Outside trim
        /// mode it is ignored.
        /// </summary>
        private void ExecuteTabToNextTrimPoint(object parameter)
        {        
            if (this.IsTrimMode)
            {
                OnEditAction(EditActions.TabTrimEdits, EditActionType.Normal, new EditActionParameterBool(true));
            }
            
        }

        public ICommand TabToPreviousTrimPointCommand
        {
            get { return _tabToPreviousTrimPointCommand; }
        }

        /// <summary>
        /// Same as ExecuteTabToNextTrimPoint but passes false for the previous trim point.
        /// </summary>
        private void ExecuteTabToPreviousTrimPoint(object parameter)
        {            
            if (this.IsTrimMode)
            {
                OnEditAction(EditActions.TabTrimEdits, EditActionType.Normal, new EditActionParameterBool(false));
            }
        }

        public ICommand ZoomSecondsCommand
        {
            get { return _zoomSecondsCommand; }
        }

        /// <summary>
        /// Reads the number of seconds from the command parameter, which must be a string; any
        /// other type becomes null and the parse fails silently. Double.TryParse uses the current
        /// culture. The zoom factor is the target over the current span: "5" with a span of 20
        /// gives 0.25.
        /// </summary>
        private void ExecuteZoomSeconds(object parameter)
        {
            double secondsToShow = 0.0;
            if (Double.TryParse(parameter as String, out secondsToShow))
            {
                this.Zoom(secondsToShow / this.VisibleTimespan);
            }
        }

        #region Shift selection

        public ICommand ShiftLeftSelectCommand
        {
            get { return _shiftLeftSelectCommand; }
        }

        /// <summary>
        /// In TFP mode it performs the same clip or rolling move as ExecuteTrim10Left's TFP part,
        /// ten frames. Otherwise it adjusts the current selection range by one clip around the
        /// current clip, then selects it.
        /// </summary>
        private void ExecuteShiftLeftSelect(object parameter)
        {
            if (IsTFPMode)// Shift+Left
            {
                uint clipIndex = 0;
                uint trackIndex = GetCurSelecteClipTrackIndex(ref clipIndex);

                IMovieEditorModel editorModel = base.FindParentModel(typeof(IMovieEditorModel)) as IMovieEditorModel;

                if ((this.TimelineEditTool == TimelineEditTools.Edit || this.TimelineEditTool == TimelineEditTools.Normal) && trackIndex != UInt32.MaxValue)
                {
                    DoEditAction(
                        EditActions.MoveClip,
                        EditActionType.Normal,
                        new EditActionParameterClipMove(trackIndex, trackIndex, 10 * base.VideoFormat.FrameLength, 0, false));
                }
                else if (this.TimelineEditTool == TimelineEditTools.Trim)
                {
                    if (editorModel != null && editorModel.TFPEditorModel != null)
                    {
                        TFPEditorModel tfpEdModel = (editorModel.TFPEditorModel as TFPEditorModel);

                        DoEditAction(
                            EditActions.MoveRollingAction,
                            EditActionType.Normal, new EditActionParameterRolling(tfpEdModel.CurRollingTrackIndex, tfpEdModel.CurRollingClipIndex, tfpEdModel.CurRollingType, -10 * base.VideoFormat.FrameLength));

                    }
                }
            }
            else
            {
                // Writes the isGainCurClip value to the debug output; the same message is written
                // again after the selection to show the flag after it was cleared.
                string curString = "ExecuteShiftLeftSelect: " + isGainCurClip.ToString() + "\n";
                ResDebug.wPrintf(804u, 30u, curString);
                
                // GetCurClip is called first so that _curClip reflects the current state before
                // the range is built and compared against it.
                GetCurClip();
                var parameter1 = GetShiftArrowSelectRange();
                // If there is no range or no current clip, the method leaves early and
                // isGainCurClip keeps its value.
                if (parameter1 == null || _curClip == null)
                {
                    return;
                }

                // When the range extends to the right of the current clip, Shift+Left shrinks it
                // from the end; otherwise it grows it to the left, unless it already starts at
                // clip 0. With current clip 3: range 3–5 becomes 3–4, range 3–3 becomes 2–3, and
                // range 0–3 stays 0–3.
                if (parameter1.EndClipIndex > _curClip.ClipIndex)
                {
                    parameter1.EndClipIndex--;
                }
                else if (parameter1.StartClipIndex > 0)
                {
                    parameter1.StartClipIndex--;
                }
                
                // The adjusted range is applied through the normal select command, and then
                // isGainCurClip is cleared.
                ExecuteSelectCommand(parameter1);
                isGainCurClip = false;
                curString = "ExecuteShiftLeftSelect: " + isGainCurClip.ToString() + "\n";
                ResDebug.wPrintf(804u, 30u, curString);
            }
        }

        /// <summary>
        /// Property for the shift-right selection command; it returns the _shiftRightSelectCommand
        /// field like the other command properties in this file.
        /// </summary>
        public ICommand ShiftRightSelectCommand
        {
            get { return _shiftRightSelectCommand; }
        }
        #endregion
    }
}
