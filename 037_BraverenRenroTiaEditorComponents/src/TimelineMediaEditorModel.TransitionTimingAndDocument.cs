/*
 * Works out the timing of a clip's transition, drives transition drag and alignment commands, and
 * reacts to document change events. RefreshTransitionTime finds the transition either on the
 * edited clip or on a neighbour whose edge exactly meets it. It stores the neighbouring clip
 * ranges, the transition window and an alignment index in shared fields. OnSetAlignment later
 * reads that index to choose a shift for DealDragCurTransition. OnDocumentChanged moves each event
 * to the UI dispatcher, and OnDocumentChangedUIThread then either takes a short path for property
 * edits or resets _isUpdated so that the next TryUpdate rebuilds the editor. RefreshTime derives
 * frame-aligned record, mark and fade points, widened by any overlaps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands;
using Braveren.TaltaNia.Commands.Sequence;
using SourceCategories = Braveren.TaltaNia.SourceCategories;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public partial class TimelineMediaEditorModel : EditorModel, IMediaEditorKeyframeContentModel, IMediaEditorKeyframeMunipulatorContorl, IMediaEditorKeyframeGroupContentModel
    {
        /// <summary>
        /// Fills the _Transition* fields from the track's transition widths; when refreshRange is
        /// true and PauseRefreshTime is false, it also moves the visible window onto the
        /// transition.
        /// </summary>
        private void RefreshTransitionTime(bool refreshRange = false)
        {
            TimelineModel timelineModel = TimelineModel;
            if (timelineModel == null || _track == null || _doc == null || !_doc.IsValid)
            {
                return;
            }

            // Both edges are handled under the TransitionIn effect; IsEditTransIn picks whether
            // the clip's start (in) or end (out) is being edited.
            if (CurEditEffect != CurEditEffectType.TransitionIn)
            {
                return;
            }

            // GetClipTime(index, 0) is compared elsewhere with the previous clip's
            // GetClipTime(index, 1), so 0 reads a clip's start and 1 reads its end.
            TransitionWaveStartTime = _track.GetClipTime(_clipIndex, 0);
            _recIn = timelineModel.NavigatorStartTime;
            _recOut = timelineModel.TimelineEnd;
            // The durations and alignment index are cleared first, so an early return below leaves
            // them at zero and -1.
            _TransitionPreClipDuration = 0;
            _TransitionThumbDuration = 0;
            _TransitionNextClipDuration = 0;
            _TransitionCTDuration = 0;
            _CurrentTransitionAlignmentIndex = -1;
            double leftWidth = 0;
            double rightWidth = 0;
            double transWidth = 0;
            uint preIndex = 0;
            uint nextIndex = 0;
            // These flags start true and are cleared only when the edited clip owns the transition
            // and the neighbour on the other side is not within one frame of it.
            bool preClipComputed = true;
            bool nextClipComputed = true;
            bool isLinked = false;
            // The method has already returned unless the effect is TransitionIn, so here frameTime
            // equals FrameLength and shortens the visible span by one frame.
            double frameTime = CurEditEffect == CurEditEffectType.PanAndZoom ? 0 : FrameLength;
            if (IsEditTransIn)
            {
                nextIndex = _clipIndex;
                preIndex = _clipIndex - 1;
                // The clip's own transition-in is tried first; if there is none, the previous
                // clip's transition-out is used, but only when the previous clip ends exactly
                // where this one starts.
                if (!_track.GetClipTransitionIn(_clipIndex, ref leftWidth, ref rightWidth, ref transWidth, ref isLinked))
                {
                    if (_clipIndex <= 0 || _track.GetClipTime(_clipIndex - 1, 1) != _track.GetClipTime(_clipIndex, 0) || !_track.GetClipTransitionOut(_clipIndex - 1, ref leftWidth, ref rightWidth, ref transWidth, ref isLinked))
                    {
                        return;
                    }

                    // Widths read from a transition-out get transWidth folded into rightWidth (the
                    // same happens in the out branch), so the formulas below can always use
                    // leftWidth + rightWidth.
                    rightWidth = transWidth + rightWidth;
                }
                else
                {
                    // The previous clip's values are kept only when the gap between its end and
                    // this clip's start is under one frame; with FrameLength 0.04, an end of 10.0
                    // and a start of 10.02 keep them, and a start of 10.1 drops them.
                    if (_clipIndex <= 0 || !(_track.GetClipTime(_clipIndex, 0) - _track.GetClipTime(_clipIndex - 1, 1) < FrameLength))
                    {
                        preClipComputed = false;
                    }

                    if (PauseRefreshTime == false && refreshRange)
                    {
                        // isFromAlignment is set by OnSetAlignment and cleared at the end of
                        // OnDocumentChangedUIThread; while it is set, the current span is kept and
                        // only the start is moved.
                        if (!isFromAlignment)
                        {
                            // The span is twice the transition width, capped at the record range,
                            // minus one frame; transWidth 1.0, a range of 60 and FrameLength 0.04
                            // give min(2, 60) - 0.04 = 1.96.
                            VisibleTimespan = transWidth * 2;
                            VisibleTimespan = Math.Min(VisibleTimespan, _recOut - _recIn) - frameTime;
                        }

                        // The window is centred on the clip start shifted by leftWidth and then
                        // clamped to the range; a start of 10, leftWidth 0.5 and a span of 1.96
                        // give 10.5 - 0.98 = 9.52.
                        VisibleStartTime = _track.GetClipTime(nextIndex, 0) + leftWidth - VisibleTimespan / 2;
                        VisibleStartTime = Math.Max(_recIn, VisibleStartTime);
                        VisibleStartTime = Math.Min(_recOut, VisibleStartTime);
                    }
                }
            }
            else
            {
                nextIndex = _clipIndex + 1;
                preIndex = _clipIndex;
                if (!_track.GetClipTransitionOut(_clipIndex, ref leftWidth, ref rightWidth, ref transWidth, ref isLinked))
                {
                    // In the fallback, the widths come from the next clip's transition-in, so
                    // rightWidth is left as read.
                    if (_clipIndex + 1 >= _track.GetClipCount() || _track.GetClipTime(_clipIndex + 1, 0) != _track.GetClipTime(_clipIndex, 1) || !_track.GetClipTransitionIn(_clipIndex + 1, ref leftWidth,
                        ref rightWidth, ref transWidth, ref isLinked))
                    {
                        return;
                    }
                }
                else
                {
                    rightWidth = transWidth + rightWidth;
                    // The next clip's values are dropped when there is no next clip or its start
                    // lies one frame or more after this clip's end.
                    if (_clipIndex + 1 >= _track.GetClipCount() || _track.GetClipTime(_clipIndex + 1, 0) - _track.GetClipTime(_clipIndex, 1) >= FrameLength)
                    {
                        nextClipComputed = false;
                    }

                    if (PauseRefreshTime == false && refreshRange)
                    {
                        if (!isFromAlignment)
                        {
                            VisibleTimespan = transWidth * 2;
                            VisibleTimespan = Math.Min(VisibleTimespan, _recOut - _recIn) - frameTime;
                        }

                        // In this direction the window is centred on the end of the edited clip
                        // (preIndex) shifted by leftWidth, with the same clamp.
                        VisibleStartTime = _track.GetClipTime(preIndex, 1) + leftWidth - VisibleTimespan / 2;
                        VisibleStartTime = Math.Max(_recIn, VisibleStartTime);
                        VisibleStartTime = Math.Min(_recOut, VisibleStartTime);
                    }
                }
            }

            // These are exact double comparisons: leftWidth 0 gives 0, +transWidth/2 gives 1,
            // -transWidth/2 gives 2, and any other value leaves -1, which makes OnSetAlignment do
            // nothing.
            if (leftWidth == 0)
            {
                _CurrentTransitionAlignmentIndex = 0;
            }
            else if (leftWidth == transWidth / 2)
            {
                _CurrentTransitionAlignmentIndex = 1;
            }
            else if (leftWidth == -transWidth / 2)
            {
                _CurrentTransitionAlignmentIndex = 2;
            }

            // Example: previous clip 0–10, transWidth 1, leftWidth 0, folded rightWidth 1 give a
            // duration of 11, a RecOut of 11, _TransitionIn = 10 + 0 + 1 - 1 = 10, and later
            // _TransitionOut = 11.
            if (preClipComputed)
            {
                _TransitionPreClipRecIn = _track.GetClipTime(preIndex, 0);
                _TransitionPreClipDuration = _track.GetClipTime(preIndex, 1) - _TransitionPreClipRecIn + leftWidth + rightWidth;
                _TransitionPreClipRecOut = _TransitionPreClipRecIn + _TransitionPreClipDuration;
                _TransitionPreClipTransitionStartTime = _track.GetClipTime(preIndex, 1);
                // GetDeltM for an out edge returns mark-out minus the clip duration, so the still
                // moment is the clip end minus that amount.
                double delt = GetDeltM(preIndex, false);
                _TransitionPreClipStillStartOrEndMoment = _track.GetClipTime(preIndex, 1) - delt;
                _TransitionIn = _TransitionPreClipTransitionStartTime + leftWidth + rightWidth - transWidth;
                _TransitionCTIn = _TransitionPreClipTransitionStartTime;
            }

            // This block runs after the previous-clip block, so when both flags are set, its
            // _TransitionIn and _TransitionCTIn overwrite the ones above; next start 10,
            // transWidth 1 and widths 0 and 1 give a RecIn of 10.
            if (nextClipComputed)
            {
                _TransitionNextClipRecIn = _track.GetClipTime(nextIndex, 0) - transWidth + leftWidth + rightWidth;
                _TransitionNextClipDuration = _track.GetClipTime(nextIndex, 1) - _track.GetClipTime(nextIndex, 0) + transWidth - leftWidth - rightWidth;
                _TransitionNextClipRecOut = _TransitionNextClipRecIn + _TransitionNextClipDuration;
                _TransitionNextClipTransitionEndTime = _track.GetClipTime(nextIndex, 0);
                double delt = GetDeltM(nextIndex, true);
                _TransitionNextClipStillStartOrEndMoment = _TransitionNextClipRecIn - delt + transWidth - leftWidth - rightWidth;
                _TransitionIn = _track.GetClipTime(nextIndex, 0) - transWidth + leftWidth + rightWidth;
                _TransitionCTIn = _TransitionNextClipRecIn;
            }

            // _TransitionOut is always _TransitionIn plus the transition width, whichever block
            // set _TransitionIn.
            _TransitionThumbDuration = transWidth;
            _TransitionOut = _TransitionIn + transWidth;
            _TransitionCTDuration = 2;
        }

        /// <summary>
        /// For an in edge this returns the clip's mark-in as a double; for an out edge it returns
        /// mark-out minus the clip's ClipDuration, or 0 when GetClip finds no clip.
        /// </summary>
        private double GetDeltM(uint clipIndex, bool isIn)
        {
            if (isIn)
            {
                double markIn = (double)_track.GetMarkIn(clipIndex);
                return markIn;
            }
            else
            {
                double markOut = (double)_track.GetMarkOut(clipIndex);
                var clip = _track.GetClip(clipIndex);
                if (clip == null)
                {
                    return 0;
                }

                return (double)((MTime)markOut - clip.ClipDuration);
            }
        }

        /// <summary>
        /// Moves the scrubber to the edited edge (the clip start for in, the clip end for out) and
        /// sets VisibleStartTime to the clip start. When a transition is found under the same rules
        /// as RefreshTransitionTime, it instead centres the window on that edge and keeps
        /// VisibleTimespan. The result is clamped below only, by the _recIn stored by an earlier
        /// refresh.
        /// </summary>
        private void RefreshTransitionScrubberTime()
        {
            if (TimelineModel == null || _track == null || CurEditEffect != CurEditEffectType.TransitionIn)
            {
                return;
            }

            double leftWidth = 0;
            double rightWidth = 0;
            double transWidth = 0;
            bool isLinked = false;
            if (IsEditTransIn)
            {
                TimelineModel.ScrubberTime = _track.GetClipTime(_clipIndex, 0);
                VisibleStartTime = _track.GetClipTime(_clipIndex, 0);
                if (!_track.GetClipTransitionIn(_clipIndex, ref leftWidth, ref rightWidth, ref transWidth, ref isLinked))
                {
                    if (_clipIndex > 0 && _track.GetClipTime(_clipIndex - 1, 1) == _track.GetClipTime(_clipIndex, 0) && _track.GetClipTransitionOut(_clipIndex - 1, ref leftWidth, ref rightWidth, ref transWidth, ref isLinked))
                    {
                        VisibleStartTime = Math.Max(_recIn, _track.GetClipTime(_clipIndex, 0) - VisibleTimespan / 2);
                        return;
                    }
                }
                else
                {
                    // An own transition counts only when the previous clip ends less than one
                    // frame before this start, the same test as IsClipPreLinked; otherwise the
                    // window stays at the clip start.
                    if (_clipIndex > 0 && _track.GetClipTime(_clipIndex, 0) - _track.GetClipTime(_clipIndex - 1, 1) < FrameLength)
                    {
                        VisibleStartTime = Math.Max(_recIn, _track.GetClipTime(_clipIndex, 0) - VisibleTimespan / 2);
                        return;
                    }
                }
            }
            else
            {
                TimelineModel.ScrubberTime = _track.GetClipTime(_clipIndex, 1);
                VisibleStartTime = _track.GetClipTime(_clipIndex, 0);
                if (!_track.GetClipTransitionOut(_clipIndex, ref leftWidth, ref rightWidth, ref transWidth, ref isLinked))
                {
                    if (_clipIndex + 1 < _track.GetClipCount() && _track.GetClipTime(_clipIndex + 1, 0) == _track.GetClipTime(_clipIndex, 1) && _track.GetClipTransitionIn(_clipIndex + 1, ref leftWidth, ref rightWidth, ref transWidth, ref isLinked))
                    {
                        VisibleStartTime = Math.Max(_recIn, _track.GetClipTime(_clipIndex, 1) - VisibleTimespan / 2);
                        return;
                    }
                }
                else
                {
                    if (_clipIndex + 1 < _track.GetClipCount() && _track.GetClipTime(_clipIndex + 1, 0) - _track.GetClipTime(_clipIndex, 1) < FrameLength)
                    {
                        VisibleStartTime = Math.Max(_recIn, _track.GetClipTime(_clipIndex, 1) - VisibleTimespan / 2);
                    }
                }
            }
        }

        /// <summary>
        /// 重置curtransition的排布
        /// </summary>
        private void OnSetAlignment()
        {
            // The flag is set before the guards, so even an early return leaves it set until
            // OnDocumentChangedUIThread clears it, and RefreshTransitionTime keeps the span
            // meanwhile.
            isFromAlignment = true;
            if (_track == null || !_track.Valid)
            {
                return;
            }

            if (CurEditEffect != CurEditEffectType.TransitionIn)
            {
                return;
            }

            double leftWidth = 0;
            double rightWidth = 0;
            double transWidth = 0;
            uint preIndex = 0;
            uint nextIndex = 0;
            bool isLinked = false;
            // The transition is located under the same rules as RefreshTransitionTime, but the
            // widths here are raw: rightWidth has no transWidth folded in.
            if (IsEditTransIn)
            {
                nextIndex = _clipIndex;
                preIndex = _clipIndex - 1;
                if (!_track.GetClipTransitionIn(_clipIndex, ref leftWidth, ref rightWidth, ref transWidth, ref isLinked))
                {
                    if (_clipIndex <= 0 || _track.GetClipTime(_clipIndex - 1, 1) != _track.GetClipTime(_clipIndex, 0) || !_track.GetClipTransitionOut(_clipIndex - 1, ref leftWidth, ref rightWidth, ref transWidth, ref isLinked))
                    {
                        return;
                    }
                }
            }
            else
            {
                nextIndex = _clipIndex + 1;
                preIndex = _clipIndex;
                if (!_track.GetClipTransitionOut(_clipIndex, ref leftWidth, ref rightWidth, ref transWidth, ref isLinked))
                {
                    if (_clipIndex + 1 >= _track.GetClipCount() || _track.GetClipTime(_clipIndex + 1, 0) != _track.GetClipTime(_clipIndex, 1) || !_track.GetClipTransitionIn(_clipIndex + 1, ref leftWidth, ref rightWidth, ref transWidth, ref isLinked))
                    {
                        return;
                    }
                }
            }

            // Picks the shift from the shared alignment index: 0 drags by -leftWidth, 1 by
            // +rightWidth, 2 by -rightWidth, and -1 does nothing; for example, index 1 with
            // rightWidth 0.5 drags by +0.5 as a real, non-simulated command.
            switch (_CurrentTransitionAlignmentIndex)
            {
                case 0:
                    DealDragCurTransition(-leftWidth, false);
                    break;
                case 1:
                    DealDragCurTransition(rightWidth, false);
                    break;
                case 2:
                    DealDragCurTransition(-rightWidth, false);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Snap distance in frames: 1.5% of the visible span times the frame rate, truncated; a 10
        /// s span at FrameLength 0.04 (25 fps) gives 0.15 × 25 = 3.75, so 3; outside magnetic mode,
        /// or with no timeline, it is 0.
        /// </summary>
        public int MagneticFrames
        {
            get
            {
                if (TimelineModel == null)
                {
                    return 0;
                }

                if (TimelineModel.IsMagneticMode)
                {
                    double frameRate = 25d;
                    // When FrameLength is not positive, the rate stays at the default of 25
                    // instead of being derived, which avoids dividing by zero.
                    if (VideoFormat.FrameLength > (MTime)0d)
                    {
                        frameRate = 1.0d / (double)VideoFormat.FrameLength;
                    }

                    double shiftFromMagnetism = VisibleTimespan * 0.015;
                    return (int)(shiftFromMagnetism * frameRate);
                }

                return 0;
            }
        }

        /// <summary>
        /// Builds a fade-adjust command for the current track and clip with the given shift and
        /// direction flags, snapping by MagneticFrames; IsOverlap is false when the project
        /// settings panel is not registered, and ExecuteCommand receives isSimulate.
        /// </summary>
        public void DealAdjustTransition(bool Opposite, bool transIn, double shift, bool isSimulate)
        {
            var command = CreateCommand<ISequenceAdjustFadeCommand>();
            var _projectSettingsInspectorControlPanelModel = PublicInterface.Get<IProjectSettingsInspectorControlPanelModel>();
            command.Shift = (MTime)shift;
            command.TrackIndex = TrackIndex;
            command.ClipIndex = ClipIndex;
            command.UsePosition = false;
            command.Opposite = Opposite;
            command.TransIn = transIn;
            command.SetEditMode(SequenceEditMode);
            command.SetSequence(Sequence.ObjectId);
            command.SnapFrames = MagneticFrames;
            command.IsOverlap = (_projectSettingsInspectorControlPanelModel != null) ? _projectSettingsInspectorControlPanelModel.IsOverLapOrMaintainTimeline : false;
            ExecuteCommand(command, isSimulate, false);
        }

        /// <summary>
        /// Works out which clip owns the transition and which side it sits on, then sends a
        /// drag-transition command. AdjustType is 0 for a clip's in side and 1 for its out side. An
        /// own transition is dragged only when the neighbour is within one frame; otherwise nothing
        /// is sent.
        /// </summary>
        public void DealDragCurTransition(double shift, bool isSimulate)
        {
            ICommandRegistry commandRegistry = PublicInterface.Get<ICommandRegistry>();
            if (commandRegistry == null)
            {
                return;
            }

            if (CurEditEffect != CurEditEffectType.TransitionIn)
            {
                return;
            }

            double leftWidth = 0;
            double rightWidth = 0;
            double transWidth = 0;
            uint curClipIndex = 0;
            int transInOut = 0;
            bool isLinked = false;
            if (IsEditTransIn)
            {
                if (!_track.GetClipTransitionIn(_clipIndex, ref leftWidth, ref rightWidth, ref transWidth, ref isLinked))
                {
                    if (_clipIndex <= 0 || _track.GetClipTime(_clipIndex - 1, 1) != _track.GetClipTime(_clipIndex, 0) || !_track.GetClipTransitionOut(_clipIndex - 1, ref leftWidth, ref rightWidth, ref transWidth, ref isLinked))
                    {
                        return;
                    }

                    // The transition found is the previous clip's transition-out, so that clip is
                    // adjusted on its out side.
                    curClipIndex = _clipIndex - 1;
                    transInOut = 1;
                }
                else
                {
                    if (!IsClipPreLinked())
                    {
                        return;
                    }

                    curClipIndex = _clipIndex;
                    transInOut = 0;
                }
            }
            else
            {
                if (!_track.GetClipTransitionOut(_clipIndex, ref leftWidth, ref rightWidth, ref transWidth, ref isLinked))
                {
                    if (_clipIndex + 1 >= _track.GetClipCount() || _track.GetClipTime(_clipIndex + 1, 0) != _track.GetClipTime(_clipIndex, 1) || !_track.GetClipTransitionIn(_clipIndex + 1, ref leftWidth, ref rightWidth, ref transWidth, ref isLinked))
                    {
                        return;
                    }

                    // The transition found is the next clip's transition-in, so that clip is
                    // adjusted on its in side.
                    curClipIndex = _clipIndex + 1;
                    transInOut = 0;
                }
                else
                {
                    if (!IsClipNextLinked())
                    {
                        return;
                    }

                    curClipIndex = _clipIndex;
                    transInOut = 1;
                }
            }

            var command = commandRegistry.CreateCommand<ISequenceAdjustTransitionCommand>();
            command.Simulate = isSimulate;
            command.SetEditMode(SequenceEditMode.DragTransition);
            command.SetSequence(_seq.ObjectId);
            command.TrackIndex = _trackIndex;
            command.ClipIndex = curClipIndex;
            command.Shift = (MTime)shift;
            command.AdjustType = transInOut;
            // The command runs only if TryLockContext succeeds; a simulated drag runs
            // asynchronously, a final one synchronously.
            if (CommandSequence.TryLockContext(command, 0))
            {
                if (isSimulate)
                {
                    CommandSequence.ExecuteAsync(command, null, null);
                }
                else
                {
                    CommandSequence.Execute(command);
                }
            }
        }

        private void M_TransitionEditor_ChangingProperties(object sender, EventArgs e)
        {
            // nothing to do.
        }

        /// <summary>
        /// whether this clip and the pre clip are linked.
        /// </summary>
        private bool IsClipPreLinked()
        {
            // The clips count as linked when the gap is under one frame, overlaps included; with
            // FrameLength 0.04, a previous end of 10.0 and a start of 9.5 give -0.5, so they are
            // linked.
            if (_track != null && _clipIndex > 0)
            {
                double inTime = _track.GetClipTime(_clipIndex, 0);
                double endTime = _track.GetClipTime(_clipIndex - 1, 1);
                if (inTime - endTime < FrameLength)
                {
                    return true;
                }
            }

            return false;
        }

        private bool IsClipNextLinked()
        {
            // The same under-one-frame test toward the next clip; it is false for the last clip on
            // the track.
            if (_track != null && _clipIndex + 1 < _track.GetClipCount())
            {
                double endTime = _track.GetClipTime(_clipIndex, 1);
                double inTime = _track.GetClipTime(_clipIndex + 1, 0);
                if (inTime - endTime < FrameLength)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 根据不同类型刷新flag
        /// </summary>
        private void RefreshFlag()
        {
            // Corrections, ChannelMixer, Color and both transition types force IsKeyframeExpand to
            // true; Property, Effect and PanAndZoom only enable expanding and leave it as it is;
            // CategorySelectComboBoxVisibility is raised in every case.
            switch (CurEditEffect)
            {
                case CurEditEffectType.Property:
                    IsExpandEnable = true;
                    break;
                case CurEditEffectType.Corrections:
                case CurEditEffectType.ChannelMixer:
                    IsExpandEnable = false;
                    IsKeyframeExpand = true;
                    break;
                case CurEditEffectType.Color:
                    IsExpandEnable = false;
                    IsKeyframeExpand = true;
                    break;
                case CurEditEffectType.Effect:
                    IsExpandEnable = true;
                    break;
                case CurEditEffectType.PanAndZoom:
                    IsExpandEnable = true;
                    break;
                case CurEditEffectType.TransitionIn:
                case CurEditEffectType.TransitionOut:
                    IsExpandEnable = true;
                    IsKeyframeExpand = true;
                    break;
                default:
                    break;
            }

            OnPropertyChanged("CategorySelectComboBoxVisibility");
        }

        /// <summary>
        /// Sets the flag on the bag itself and then on every descendant, recursing into nested
        /// bags; a null bag does nothing.
        /// </summary>
        private void SetValuePropertyKeyframeExpand(ValuePropertyBag bag, bool isKeyframeExpand)
        {
            if (bag == null)
            {
                return;
            }

            ((ValuePropertyBase)bag).IsKeyframeExpand = isKeyframeExpand;

            foreach (var child in bag.ValuePropertyList)
            {
                if (child is ValuePropertyBag)
                {
                    SetValuePropertyKeyframeExpand(child as ValuePropertyBag, isKeyframeExpand);
                }
                else
                {
                    child.IsKeyframeExpand = isKeyframeExpand;
                }
            }
        }

        /// <summary>
        /// Events are dropped when there is no UI dispatcher; on the UI thread they are handled
        /// inline, and from any other thread they are queued with BeginInvoke at Send priority.
        /// </summary>
        private void OnDocumentChanged(object sender, DocumentChangedEventArgs e)
        {
            if (_uiDispatcher == null)
            {
                return;
            }

            if (_uiDispatcher.CheckAccess())
            {
                OnDocumentChangedUIThread(e);
            }
            else
            {
                _uiDispatcher.BeginInvoke(DispatcherPriority.Send, new Action<DocumentChangedEventArgs>(OnDocumentChangedUIThread), e);
            }
        }

        /// <summary>
        /// Because _isUpdated is set on entry, repeated calls during one event do a single refresh
        /// until OnDocumentChangedUIThread clears the flag; nothing happens without a _source.
        /// </summary>
        private void TryUpdate(bool isRefreshVisibleTime = false)
        {
            if (_isUpdated == false && _source != null)
            {
                _isUpdated = true;
                RefreshEditor(isRefreshVisibleTime);
                RefreshWaveform();
                Marker_Update();
                if (CorrectionEffectEditor != null)
                {
                    CorrectionEffectEditor.NoiseProfileModel.UpdateUIProperty();
                }
            }
        }

        private void OnDocumentChangedUIThread(DocumentChangedEventArgs e)
        {
            // A null argument is treated as a State change; _isUndoRedo is recorded before the
            // active check, so it is updated even while the editor is inactive.
            DocumentChangeType changeType = e != null ? e.ChangeType : DocumentChangeType.State;
            _isUndoRedo = (changeType == DocumentChangeType.UndoRedo);

            if (Document == null || !IsActive)
            {
                return;
            }

            // The document is refreshed before any handler below reads from it.
            Document.Refresh();

            if (CurEditEffect == CurEditEffectType.Color)
            {
                CheckChangeColor(e);
            }

            // Property edits, outside time remapping and pan and zoom, take a short path: only the
            // color simulation or the transition timing is refreshed. The return skips the resets
            // at the end, so _isUpdated and isFromAlignment keep their values.
            if (changeType == DocumentChangeType.NodeProperty && CurEditEffect != CurEditEffectType.TimeRemapping && CurEditEffect != CurEditEffectType.PanAndZoom)
            {
                if (CurEditEffect == CurEditEffectType.Color)
                {
                    OnPropertyChanged("RebuildColorSimulate");
                }

                if (CurEditEffect == CurEditEffectType.TransitionIn || CurEditEffect == CurEditEffectType.TransitionOut)
                {
                    RefreshTransitionTime();
                    UpdateTransitionProperties();
                }

                return;
            }

            // Clearing the flag lets exactly one TryUpdate below do the full refresh.
            _isUpdated = false;
            switch (changeType)
            {
                case DocumentChangeType.State:
                case DocumentChangeType.NodeProperty:
                case DocumentChangeType.Modified:
                case DocumentChangeType.UndoRedo:
                    bool isClipRangeChanged = false;
                    // A change to the selected clip's range re-initialises remapping and the
                    // formatter, refreshes with the visible time reset, and recomputes the
                    // transition with refreshRange true so the window moves onto it.
                    RefreshCurSelectClip(out isClipRangeChanged);
                    if (isClipRangeChanged)
                    {
                        ReSetRemapping();
                        InitFormatterMaths();
                        TryUpdate(isClipRangeChanged);
                        RefreshTransitionTime(true);
                    }

                    // Any changed object that is the speed object, the current edit, one of the
                    // clip's effects, its formatter effect, its fades or the track triggers
                    // TryUpdate; after the first call, the others do nothing.
                    foreach (var infoModel in e.ChangedObjectIds)
                    {
                        if (_speed != null && infoModel.ObjectId == _speed.ObjectId)
                        {
                            TryUpdate();
                        }

                        if (infoModel.ObjectId == _curEditID)
                        {
                            TryUpdate();
                        }

                        if (IsCurClipEffect(infoModel.ObjectId))
                        {
                            TryUpdate();
                            // When an effect is added to the clip, the first effect in the list
                            // becomes selected.
                            if (infoModel.ChangeType == ObjectChangeType.Added && _fxEffect != null && _fxEffect.Count > 0)
                            {
                                SelectedEffectIdx = 0;
                            }
                        }

                        if (_track != null)
                        {
                            if (infoModel.ObjectId == _track.GetFormatterEffectID(_clipIndex))
                            {
                                TryUpdate();
                            }

                            var fadeIn = _track.GetFadeIn(_clipIndex);
                            if (fadeIn != null && fadeIn.ObjectId == infoModel.ObjectId)
                            {
                                TryUpdate();
                            }

                            if (_track.ObjectId == infoModel.ObjectId)
                            {
                                TryUpdate();
                            }

                            var fadeOut = _track.GetFadeOut(_clipIndex);
                            if (fadeOut != null && fadeOut.ObjectId == infoModel.ObjectId)
                            {
                                TryUpdate();
                            }
                        }

                        switch (infoModel.ChangeType)
                        {
                            // Cached per-clip edit, color and corrections state for a deleted
                            // object is removed, but only while _curEditID is set.
                            case ObjectChangeType.Deleted:
                                if (_curEditEffect == CurEditEffectType.Effect)
                                {
                                    TryUpdate();
                                }

                                if (_curEditID != null && _clipEditStateDictonary.ContainsKey(infoModel.ObjectId))
                                {
                                    _clipEditStateDictonary.Remove(infoModel.ObjectId);
                                }

                                if (_curEditID != null && _clipEditColorDictionary.ContainsKey(infoModel.ObjectId))
                                {
                                    _clipEditColorDictionary.Remove(infoModel.ObjectId);
                                }

                                if (_curEditID != null && _clipEditCorrectionsDictionary.ContainsKey(infoModel.ObjectId))
                                {
                                    _clipEditCorrectionsDictionary.Remove(infoModel.ObjectId);
                                }

                                break;
                        }
                    }

                    break;
                default:
                    break;
            }

            // _isUpdated and isFromAlignment are cleared so the next event can refresh again and
            // the next transition refresh recomputes the span.
            SetPathEditorData();
            _isUpdated = false;
            isFromAlignment = false;
        }

        /// <summary>
        /// Only while the path editor is visible: it looks up the effect by id and passes a null
        /// property when the object is missing or is not an IEffect.
        /// </summary>
        private void SetPathEditorData()
        {
            if (_pathEditorModel.IsPathEditorVisible)
            {
                var objSnapshot = Document.GetObject(_pathEditorModel.EffectId);
                var fxEffect = objSnapshot != null ? objSnapshot.As<IEffect>() : null;
                var opOperatorProperty = fxEffect != null ? (fxEffect as IAccessProperty).GetProperty(SourceCategories.Effect) : null;
                _pathEditorModel.SetOperatorProperty(opOperatorProperty, Duration, FrameLength);
            }
        }

        /// <summary>
        /// Linear search of the current clip's effects by object id; it is false when there is no
        /// track or no effect collection.
        /// </summary>
        private bool IsCurClipEffect(ID id)
        {
            var fxCollection = _track == null ? null : _track.GetClipEffects(_clipIndex);
            if (fxCollection == null)
            {
                return false;
            }

            foreach (var effect in fxCollection)
            {
                if (id == effect.ObjectId)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True when any of the clip's effects has an operator property whose ID equals
        /// channelMixerID.
        /// </summary>
        private bool IsChannelMixerEffect(ID id)
        {
            var effectCollection = _track.GetClipEffects(_clipIndex);
            if (effectCollection == null)
            {
                return false;
            }

            foreach (var eff in effectCollection)
            {
                var opOperatorProperty = (eff as IAccessProperty).GetProperty(SourceCategories.Effect);
                if (opOperatorProperty != null)
                {
                    if (opOperatorProperty.ID.Equals(channelMixerID))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public double LeftLackofTime
        {
            get { return _leftLackofTime; }
            set
            {
                // Change notification is raised only when the value actually differs.
                if (_leftLackofTime != value)
                {
                    _leftLackofTime = value;
                    OnPropertyChanged("LeftLackofTime");
                }
            }
        }

        /// <summary>
        /// Converts each freeze section to clip-local time, clamped to 0 and duration plus both
        /// overlaps. Sections wholly outside are skipped, a section starting at 0 sets the left
        /// duration and one ending at the limit sets the right. With a limit of 10, a section at
        /// -2..3 gives left 3 and one at 8..12 gives right 2; a later match overwrites an earlier
        /// one.
        /// </summary>
        private void GetFreezeSections(out MTime leftFreezeSectionDuration, out MTime rightFreezeSectionDuration)
        {
            leftFreezeSectionDuration = MTime.Zero;
            rightFreezeSectionDuration = MTime.Zero;
            if (_track == null)
            {
                return;
            }

            IList<ITrackSection> freezeSections = _track.GetFreezeSections(ClipIndex);
            if (freezeSections != null)
            {
                foreach (var s in freezeSections)
                {
                    MTime rightSectionEnd = _track.GetDuration(ClipIndex) + _track.GetOverlapIn(ClipIndex) + _track.GetOverlapOut(ClipIndex);
                    MTime start = (MTime)Math.Max((double)(SequenceHelper.TimelineTimeToClipTime(s.Start, _track, ClipIndex)), 0);
                    MTime end = (MTime)Math.Min((double)(SequenceHelper.TimelineTimeToClipTime(s.End, _track, ClipIndex)), (double)rightSectionEnd);
                    // A section that touches both ends meets the start-at-zero test first, so it
                    // is counted as a left section.
                    if (start >= rightSectionEnd || end <= MTime.Zero)
                    {
                        continue;
                    }
                    else if (start == MTime.Zero && end <= rightSectionEnd)
                    {
                        // left freeze section
                        leftFreezeSectionDuration = end - start;
                    }
                    else if (start >= MTime.Zero && end == rightSectionEnd)
                    {
                        // right freeze section
                        rightFreezeSectionDuration = end - start;
                    }
                }
            }
        }

        /// <summary>
        /// Overlaps widen both the record and the mark ranges, and every stored value is aligned to
        /// FrameLength; recIn 10, duration 5, overlapIn 1 and overlapOut 0.5 give _recIn 9 and
        /// _recOut 15.5.
        /// </summary>
        private void RefreshTime(bool isRefreshVisibleTime = false)
        {
            if (_track == null || _source == null)
            {
                return;
            }

            MTime overlapIn = _track.GetOverlapIn(_clipIndex);
            MTime overlapOut = _track.GetOverlapOut(_clipIndex);
            MTime markIn = (_track.GetMarkIn(_clipIndex) - overlapIn);
            MTime markOut = (_track.GetMarkOut(_clipIndex) + overlapOut);
            MTime recIn = (_track.GetRecIn(_clipIndex));
            MTime recOut = (_track.GetRecIn(_clipIndex) + _track.GetDuration(_clipIndex));
            MTime extendedRecIn = (_track.GetRecIn(_clipIndex) - overlapIn);
            MTime extendedRecOut = (_track.GetRecIn(_clipIndex) + _track.GetDuration(_clipIndex) + overlapOut);
            MTime recFadeIn = (_track.GetRecFadeIn(_clipIndex)) - overlapIn;
            MTime recFadeOut = (_track.GetRecFadeOut(_clipIndex)) + overlapOut;
            bool hasOverlapIn = overlapIn != MTime.Zero;
            bool hasOverlapOut = overlapOut != MTime.Zero;
            double inPoint = (double)_track.GetPhysIn(_clipIndex);
            double outPoint = (double)_track.GetPhysOut(_clipIndex);
            // With an overlap on a side, the fade point is the clip edge itself; otherwise it is
            // the recorded fade point, moved outward by the overlap.
            _fadeIn = (double)(hasOverlapIn ? recIn.Align(FrameLength) : recFadeIn.Align(FrameLength));
            _fadeOut = (double)(hasOverlapOut ? recOut.Align(FrameLength) : recFadeOut.Align(FrameLength));
            _recIn = (double)extendedRecIn.Align(FrameLength);
            _recOut = (double)extendedRecOut.Align(FrameLength);
            _markIn = (double)markIn.Align(FrameLength);
            _markOut = (double)markOut.Align(FrameLength);

            // When the physical in or out point is infinite or NaN, the duration falls back to
            // Duration plus both overlaps.
            if (Double.IsInfinity(inPoint) || Double.IsInfinity(outPoint) || Double.IsNaN(inPoint) || Double.IsNaN(outPoint))
            {
                ClipPhysDuration = (double)((MTime)Duration + overlapIn + overlapOut);
            }
            else
            {
                ClipPhysDuration = outPoint - inPoint;
            }

            OnPropertyChanged("RecIn");
            OnPropertyChanged("RecOut");
            OnPropertyChanged("RangeEnd");

            double frameTime = CurEditEffect == CurEditEffectType.PanAndZoom ? 0 : FrameLength;
            // Outside transition editing, the window resets to the whole extended range when asked
            // to or when it falls outside that range; _recIn 9, _recOut 15.5 and FrameLength 0.04
            // give a span of 6.46. Otherwise the span is only set when it is zero.
            if (CurEditEffect != CurEditEffectType.TransitionIn && CurEditEffect != CurEditEffectType.TransitionOut
                && (isRefreshVisibleTime || VisibleStartTime < _recIn || VisibleTimespan > Duration || VisibleTimespan + VisibleStartTime > _recOut))
            {
                VisibleStartTime = _recIn;
                VisibleTimespan = _recOut - _recIn - frameTime;
            }
            else
            {
                if (VisibleTimespan == 0)
                {
                    VisibleTimespan = _recOut - _recIn - frameTime;
                }
            }

            _markers.MarkIn = (MTime)_markIn;
            _markers.MarkOut = (MTime)_markOut;
        }

        /// <summary>
        /// 删除当前clip的edit信息
        /// </summary>
        private void DeleteCurSelectClipEditState()
        {
            // Clearing _curEditID also turns off the dictionary cleanup for deleted objects in
            // OnDocumentChangedUIThread, which checks that it is set.
            if (_curEditID != null)
            {
                _clipEditStateDictonary.Remove(_curEditID);
                _curEditID = null;
            }
        }
    }
}
