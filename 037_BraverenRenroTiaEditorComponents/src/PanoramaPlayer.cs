/*
 * Wraps a native panorama player, reached through the handle from CDC2Player, and exposes its
 * playback, view (pan, tilt, fov), time freezes and camera keyframes to a WPF editor as bindable
 * properties and commands. StartPos and EndPos (seconds) must be set before Open, which passes
 * that range to the native player in 100-ns ticks (seconds × 10,000,000); the UI works in
 * clip-relative "visible" time that runs from 0 to EndPos − StartPos. Position changes are
 * mirrored onto the timeline scrubber and the keyframe list. View and zoom edits set an update
 * flag, and UpdateKeyFrames clears it when it rebuilds the keyframe list from Property's
 * parameters. Changes are pushed through a command sequence either on a one-second timer when
 * apply is set, or at once by UpdateEditor. Volume, mute and interpolation settings are read from
 * preferences in the constructor and written back in Destroy.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Media;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.TaltaNia;
using System.Windows;
using System.Globalization;
using Misc = Braveren.RenroTia.EditorComponents.MovieEditorComponents;
using System.Windows.Threading;
using ICommand = System.Windows.Input.ICommand;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Moves between Closed, Stopped, Playing, Paused and Seeking through the State property. Owns
    /// a native player handle and a running DispatcherTimer, so Destroy must be called to release
    /// both.
    /// </summary>
    public class PanoramaPlayer : INotifyPropertyChanged
    {
        public PanoramaPlayer()
        {
            // Every CDC2Player call below passes this handle. Destroy releases it, and
            // ExecuteTimeFreeze replaces it.
            id = CDC2Player.Create();

            // The left inlay is the parent of the right one. GetInlay(true) returns the right
            // inlay, which Zoom drives; UpdateInlayView pushes angles into the left one.
            leftInlay = new PanoramaInlay(this, false);
            rightInlay = new PanoramaInlay(this, true);
            leftInlay.Child = rightInlay;
            rightInlay.Parent = leftInlay;

            // Values are stored under the "PanoramaPlayer" section. The defaults are volume 1,
            // unmuted, non-linear interpolation and a 0.5 s duration.
            ISettings prefs = PublicInterface.Get<ISettings>();
            if (settings != null)
            {
                // The handle already exists here, which the Volume and IsMuted setters need
                // because they call the native player. Strings are parsed with the invariant
                // culture to match how Destroy writes them.
                Volume = float.Parse(prefs.ReadSettingString("PanoramaPlayer", "Volume", "1"), CultureInfo.InvariantCulture);
                IsMuted = prefs.ReadSettingInt("PanoramaPlayer", "IsMuted", 0);
                settings.Linear = prefs.ReadSettingBool("PanoramaPlayer", "Linear", false);
                settings.Duration = double.Parse(prefs.ReadSettingString("PanoramaPlayer", "Duration", "0.5"), CultureInfo.InvariantCulture);
            }
            else
            {
                settings.Linear = false;
                settings.Duration = 0.5;
            }

            _SeekCmd = new ModelCommand(SeekCommandExecute);
            _AddKeyframeCommand = new ModelCommand(AddKeyframeCommandExecute);
            _DelKeyframeCommand = new ModelCommand(DelKeyframeCommandExecute);
            _CopyKeyframeCommand = new ModelCommand(CopyKeyframeCommandExecute, CanCopyKeyframeCommandExecute);
            _PasteKeyframeCommand = new ModelCommand(PasteKeyframeCommandExecute, CanPasteKeyframeCommandExecute);
            _NextKeyframeCommand = new ModelCommand(NextKeyframeCommandExecute);
            _PrevKeyframeCommand = new ModelCommand(PrevKeyframeCommandExecute);
            _ToggleKeyframeCommand = new ModelCommand(ToggleKeyframeCommandExecute);
            _timeFreezeCommand = new ModelCommand(ExecuteTimeFreeze);
            _SettingsCommand = new ModelCommand(SettingsCommandExecute);

            // The keyframe list's seek, create and delete actions are wired to this player's
            // commands. Clicks in the keyframe UI therefore end up in Seek,
            // AddKeyframeCommandExecute and DelKeyframeCommandExecute.
            _keyframes = new KeyframedParametersList();
            _keyframes.SeekCommand = SeekCommand;
            _keyframes.CreateKeyCommand = AddKeyframeCommand;
            _keyframes.DeleteKeyCommand = DelKeyframeCommand;
            _keyframes.IsSyncKeyframes = false;

            // The tick checks the apply flag once per second, so property writes are batched into
            // at most one command per second.
            ApplyTimer = new System.Windows.Threading.DispatcherTimer();
            ApplyTimer.Interval = new TimeSpan(0, 0, 1);
            ApplyTimer.Tick += new EventHandler(ApplyTimer_Tick);
            ApplyTimer.Start();
        }

        public void Destroy()
        {
            // Playback and the apply timer are stopped before the native handle is released.
            Stop();
            ApplyTimer.Stop();
            CDC2Player.Destroy(id);
            ISettings prefs = PublicInterface.Get<ISettings>();
            if (settings != null)
            {
                // Written with the invariant culture so the constructor's parse reads the same
                // value back.
                prefs.WriteSettingString("PanoramaPlayer", "Volume", Volume.ToString(CultureInfo.InvariantCulture));
                prefs.WriteSettingInt("PanoramaPlayer", "IsMuted", IsMuted);
                prefs.WriteSettingBool("PanoramaPlayer", "Linear", settings.Linear);
                prefs.WriteSettingString("PanoramaPlayer", "Duration", settings.Duration.ToString(CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Returns the native error code (negative) and leaves State Closed on failure, or 0 on
        /// success. Example: StartPos 2.5 and EndPos 7.5 are passed as 25,000,000 and 75,000,000
        /// ticks, with a visible span of 5.
        /// </summary>
        public int Open(String fileName, ID effectId, ICommandSequence cs, int idx)
        {
            FileName = fileName;
            Index = idx;
            Duration = (MTime)(endPos - startPos);
            VisibleStartTimeValue = 0;
            VisibleTimespanValue = endPos - startPos;
            VisiblePosition = 0;
            int ret = CDC2Player.Open(id, fileName, (UInt64)(startPos * 10000000), (UInt64)(endPos * 10000000), idx);
            if (0 > ret)
            {
                State = PanoramaStates.Closed;
                return ret;
            }

            // The frame rate is only queried after a successful open.
            FrameRate = CDC2Player.GetFrameRate(id);

            State = PanoramaStates.Stopped;
            // The Position setter reads TimelineModel, so TimelineModel must be assigned before
            // Open. This resets VisiblePosition to 0.
            Position = startPos;

            // ApplyTimer_Tick does nothing until CommandSequence is non-null.
            _keyframes.EffectID = effectId;
            _keyframes.EffectDuration = Duration;
            _keyframes.CommandSequence = cs;
            _keyframes.FrameLength = (MTime)FrameLength;

            UpdateKeyFrames(true);

            return 0;
        }

        /// <summary>
        /// startTime and duration are parallel arrays holding count entries. TimeFreezes is then
        /// rebuilt from what the native player reports, not from these arrays.
        /// </summary>
        public void SetTimeFreeze(double[] startTime, double[] duration, int count)
        {
            CDC2Player.SetTimeFreeze(id, startTime, duration, count);
            // Reads the freezes back so TimeFreezes matches the native side.
            RefreshTimeFreeze();
        }

        public void SetViewDim(int vwidth, int vheight)
        {
            CDC2Player.SetViewDim(id, vwidth, vheight);
        }
        /// <summary>
        /// Does nothing while already playing or before Open. Playback resumes from the absolute
        /// Position, converted to ticks.
        /// </summary>
        public void Play()
        {
            if (PanoramaStates.Playing == state || PanoramaStates.Closed == state)
            {
                return;
            }
            
            State = PanoramaStates.Playing;
            CDC2Player.Play(id, (UInt64)(Position * 10000000));
        }

        /// <summary>
        /// Only acts while playing. Keyframes are rebuilt here only if a view or zoom edit left
        /// update set, because force is false.
        /// </summary>
        public void Pause()
        {
            if (PanoramaStates.Playing != state)
            {
                return;
            }
            
            State = PanoramaStates.Paused;
            CDC2Player.Pause(id);
            UpdateKeyFrames(false);
            UpdateEditor();            
        }

        /// <summary>
        /// Allowed from every state except Closed, including Seeking and Paused.
        /// </summary>
        public void Stop()
        {
            if (PanoramaStates.Closed == state)
            {
                return;
            }
            State = PanoramaStates.Stopped;
            CDC2Player.Stop(id);
        }

        /// <summary>
        /// Takes absolute time (StartPos-based), not visible time. Position is stored after
        /// MTime.Align to FrameLength, and the native seek receives pos converted to ticks.
        /// </summary>
        public void Seek(double pos)
        {
            if (PanoramaStates.Closed == state)
            {
                return;
            }            
            Position = (double)((MTime)pos).Align(FrameLength);
            State = PanoramaStates.Seeking;
            CDC2Player.Seek(id, (UInt64)(pos * 10000000));
        }

        public void Rewind()
        {
            Seek(startPos);
        }

        public void Forward()
        {
            Seek(endPos);
        }

        /// <summary>
        /// Clamps to 0 when less than one frame remains. Example: position 0.02 and frameLength
        /// 0.04 seek to 0; position 1.00 seeks to 0.96.
        /// </summary>
        public void FrameBack()
        {
            double pos = position;
            if (pos < frameLength)
            {
                pos = 0;
            }
            else
            {
                pos -= frameLength;
            }
            Seek(pos);
        }

        /// <summary>
        /// Clamps to EndPos. Example: EndPos 10, position 9.98 and frameLength 0.04 give 10.02,
        /// which is clamped to 10.
        /// </summary>
        public void FrameForward()
        {
            double pos = position;
            pos += frameLength;
            if (pos > endPos)
            {
                pos = endPos;
            }
            Seek(pos);
        }

        public void Close()
        {
            if (PanoramaStates.Closed == state)
            {
                return;
            }
            State = PanoramaStates.Closed;
            CDC2Player.Close(id);
        }

        /// <summary>
        /// The current native handle. It changes after a time freeze is applied.
        /// </summary>
        public ulong ID
        {
            get { return id; }
        }
        public PanoramaStates State
        {
            get { return this.state; }
            set
            {
                if (state != value)
                {
                    state = value;
                    OnPropertyChanged("State");
                }
            }
        }
        public double VisibleTimespanValue
        {
            get { return this.visibleTimespanValue; }
            set
            {
                if (visibleTimespanValue != value)
                {
                    this.visibleTimespanValue = value;
                    OnPropertyChanged("VisibleTimespanValue");
                }
            }
        }
        public double VisiblePosition
        {
            get { return visiblePosition; }
            set
            {
                if (visiblePosition != value)
                {
                    visiblePosition = value;
                    OnPropertyChanged("VisiblePosition");
                    OnPropertyChanged("PosTime");
                }
            }
        }
        public double VisibleStartTimeValue
        {
            get { return visibleStartTimeValue; }
            set
            {
                if (visibleStartTimeValue != value)
                {
                    visibleStartTimeValue = value;
                    OnPropertyChanged("VisibleStartTimeValue");
                }
            }
        }
        /// <summary>
        /// Absolute playback time. Values are compared as MTime, so only changes that MTime can
        /// tell apart update the scrubber and keyframe position.
        /// </summary>
        public double Position
        {
            get { return position; }
            set
            {
                if ((MTime)position != (MTime)value)
                {
                    position = value;
                    Misc.TimelineModel timeModel = this.TimelineModel as Misc.TimelineModel;

                    // Maps clip time to timeline time for the first selected clip: scrubber =
                    // value + RecIn − MarkIn. Example: value 5, MarkIn 2 and RecIn 10 give 13. The
                    // cast result is used without a null check, so TimelineModel must be a
                    // Misc.TimelineModel.
                    if(timeModel.SelectedClipList.Count > 0)
                    {
                        ITrack track = timeModel.Sequence.GetTrack(timeModel.SelectedClipList[0].TrackIndex);
                        double timelineScrubberTime;
                        timelineScrubberTime = (double)((MTime)value + track.GetRecIn(timeModel.SelectedClipList[0].ClipIndex) - track.GetMarkIn(timeModel.SelectedClipList[0].ClipIndex));

                        this.TimelineModel.ScrubberTime = (double)((MTime)timelineScrubberTime).Align(FrameLength);
                    }
                    VisiblePosition = position - startPos;
                    Keyframes.PlayerPos = (MTime)visiblePosition;
                    OnPropertyChanged("Position");
                }

                // Runs on every set, even when the position did not change. When the selected
                // keyframe sits at time 0, the delete button is hidden and KeyframeEnabled turns
                // false, so that keyframe cannot be removed.
                if (Keyframes.Properties.SelectedKeyframeList != null && Keyframes.Properties.SelectedKeyframeList.Properties.SelectedKeyframe != null && (double)Keyframes.Properties.SelectedKeyframeList.Properties.SelectedKeyframe.Time == 0)
                {
                    Keyframes.IsDeleteVisible = Visibility.Collapsed;
                    KeyframeEnabled = false;
                }
                else
                {
                    Keyframes.IsDeleteVisible = Visibility.Visible;
                    KeyframeEnabled = true;
                }
            }
        }
        /// <summary>
        /// Each change recomputes Duration, the visible span and the keyframe list's effect
        /// duration from the StartPos/EndPos pair. EndPos behaves the same way.
        /// </summary>
        public double StartPos
        {
            get { return startPos; }
            set
            {
                if (startPos != value)
                {
                    startPos = value;
                    Duration = (MTime)(endPos - startPos);
                    VisibleTimespanValue = endPos - startPos;
                    _keyframes.EffectDuration = (MTime)(endPos - startPos);
                    OnPropertyChanged("StartPos");
                }
            }
        }
        public double EndPos
        {
            get { return endPos; }
            set
            {
                if (endPos != value)
                {
                    endPos = value;
                    Duration = (MTime)(endPos - startPos);
                    VisibleTimespanValue = endPos - startPos;
                    _keyframes.EffectDuration = (MTime)(endPos - startPos);
                    OnPropertyChanged("EndPos");
                }
            }
        }
        public List<TimeFreezeItem> TimeFreezes
        {
            get { return _timeFreezes; }
        }
        /// <summary>
        /// Also forwarded to PanoramaWrapper, which aligns keyframe times.
        /// </summary>
        public double FrameLength
        {
            get { return frameLength; }
            set
            {
                if (frameLength != value)
                {
                    frameLength = value;
                    PanoramaWrapper.SetFrameLength(value);
                    OnPropertyChanged("FrameLength");
                }
            }
        }
        public ITimelineModel TimelineModel
        {
            get { return _timelineModel; }
            set { _timelineModel = value; }
        }
        public ICommand TimeFreezeCommand
        {
            get { return _timeFreezeCommand; }
        }
        /// <summary>
        /// Asks for a freeze length with a default of 3 s. If a length is given and a timeline
        /// exists, the freeze is applied natively and recorded as an edit action. The player is
        /// then rebuilt over a range that is longer by that length, and the earlier freezes are
        /// restored onto it.
        /// </summary>
        protected virtual void ExecuteTimeFreeze(Object parameter)
        {
            MTime duration = TimeFreezeControlDialog.GetDuration((MTime)3.0, FrameRate);
            if (duration.IsAssigned && TimelineModel != null)
            {
                // Apply the time freeze
                // Update the properties based on the time they got clamped
                double time = Position * 1000;
                // The native side works in milliseconds. Example: Position 4.2 s and a 3 s length
                // are sent as 4200 and 3000, and the returned (possibly clamped) start time is
                // also in milliseconds.
                time = CDC2Player.TimeFreeze(id, time, (double)(duration * (MTime)1000.0));

                // The edit action receives seconds: the clamped start divided by 1000 and the
                // duration as chosen.
                TimelineModel.DoEditActionHandleErrors(EditActions.Freeze, EditActionType.Panorama, new EditActionParameterTimeFreezeTime(time / 1000, (double)duration, uint.MaxValue, uint.MaxValue));

                // cache the states of the player and its associated time freeze information
                int nCount = CDC2Player.GetTimeFreeze(id, null, null, 0);
                // Called first with null arrays to get the count, then again to fill arrays of
                // that size; RefreshTimeFreeze uses the same pattern. The freezes are saved here
                // because the handle is about to be destroyed.
                double[] startTimes = null, endTimes = null;
                if (nCount > 0)
                {
                    startTimes = new double[nCount];
                    endTimes = new double[nCount];
                    CDC2Player.GetTimeFreeze(id, startTimes, endTimes, nCount);
                }
                Stop();

                // Reset the time freeze
                CDC2Player.Destroy(id);
                // A fresh handle replaces the destroyed one, and every later call uses the new id.
                id = CDC2Player.Create();

                // Extends the range by the freeze length. Example: EndPos 10 with a 3 s freeze
                // becomes 13, and the player is reopened over StartPos..13.
                EndPos = (double)((MTime)EndPos + duration);
                Duration = (MTime)(endPos - startPos);
                VisibleTimespanValue = endPos - startPos;
                State = PanoramaStates.Stopped;

                int iRet = CDC2Player.Open(id, FileName, (ulong)(startPos * 10000000), (ulong)(endPos * 10000000), Index);

                // Restores the freezes captured before the rebuild onto the new handle.
                if (nCount > 0)
                {
                    CDC2Player.SetTimeFreeze(id, startTimes, endTimes, nCount);
                }
                _keyframes.EffectDuration = Duration;
                UpdateKeyFrames(true);
            }
            // Runs even when the dialog returns no duration, so TimeFreezes always reflects the
            // native state.
            RefreshTimeFreeze();
        }

        /// <summary>
        /// Converts native milliseconds to seconds. Example: start 4200 and duration 3000 become
        /// Start 4.2 and Duration 3. The loop uses the count returned by the filling call.
        /// </summary>
        private void RefreshTimeFreeze()
        {
            int nCount = 0;
            nCount = CDC2Player.GetTimeFreeze(id, null, null, 0);
            _timeFreezes.Clear();
            if (nCount != 0)
            {
                double[] startTimes = new double[nCount];
                double[] duration = new double[nCount];
                nCount = CDC2Player.GetTimeFreeze(id, startTimes, duration, nCount);
                for (int i = 0; i < nCount; ++i) // Loop through all who have changed to update the time freeze controls
                {
                    _timeFreezes.Add(new TimeFreezeItem() { Start = startTimes[i] / 1000, Duration = duration[i] / 1000 });
                }
            }
            OnPropertyChanged("TimeFreezes");
        }

        /// <summary>
        /// Passed to PanoramaWrapper. UpdateKeyFrames does nothing while this is null.
        /// </summary>
        public IOperatorProperty Property
        {
            get { return _property; }
            set
            {
                if (this._property != value)
                {
                    this._property = value;
                    PanoramaWrapper.SetPanoramaProperty(_property);
                    OnPropertyChanged("Property");
                }
            }
        }

        public PanoramaInlay GetInlay(bool bViewMode)
        {
            if (bViewMode)
            {
                return rightInlay;
            }
            else
            {
                return leftInlay;
            }
        }


        /// <summary>
        /// In non-linear mode, adds a keyframe settings.Duration seconds before the current visible
        /// position, unless a keyframe already lies in [position − Duration, position). It also
        /// does nothing when no keyframe list is selected, when Duration ≤ 0, or when the position
        /// is not past Duration.
        /// </summary>
        void AddPreKeyframe()
        {
            if (settings.Linear)
            {
                return;
            }

            if (Keyframes.Properties.SelectedKeyframeList != null && settings.Duration < visiblePosition && settings.Duration > 0)
            {
                bool bAddKeyframe = true;
                double preExistKeyframeTime = visiblePosition - settings.Duration;
                // The scan stops at the first keyframe at or after the position, so it relies on
                // ascending time order. Example: position 3.0 and Duration 0.5 give 2.5. Keyframes
                // at 1.0 and 2.7 block the add; keyframes at 1.0 and 3.0 let a keyframe be added
                // at 2.5, aligned to the frame length.
                for (int i = 0; i < Keyframes.Properties.SelectedKeyframeList.Count; ++i)
                {
                    if (Keyframes.Properties.SelectedKeyframeList[i].Time >= (MTime)visiblePosition)
                    {
                        break;
                    }

                    if (Keyframes.Properties.SelectedKeyframeList[i].Time >= (MTime)preExistKeyframeTime)
                    {
                        bAddKeyframe = false;
                        break;
                    }
                }
                if (bAddKeyframe)
                {
                    PanoramaWrapper.AddKeyframe((double)((MTime)preExistKeyframeTime).Align(FrameLength));
                }
            }
        }
        /// <summary>
        /// Does nothing without a selected clip. Otherwise it compares the native play time with
        /// the scrubber's clip-relative time (scrubber − RecIn), both in ticks.
        /// </summary>
        public void SetView(PanoramaAngle angle)
        {
            Misc.TimelineModel timeModel = this.TimelineModel as Misc.TimelineModel;

            UInt64 currPlayTime = 0;
            UInt64 newPlayTime = 0;

            if (timeModel.SelectedClipList.Count > 0)
            {
                ITrack track = timeModel.Sequence.GetTrack(timeModel.SelectedClipList[0].TrackIndex);
                currPlayTime = CDC2Player.GetCurrentPlayTime(id);
                newPlayTime = (UInt64)(double)(((MTime)timeModel.ScrubberTime - track.GetRecIn(timeModel.SelectedClipList[0].ClipIndex)) * (MTime)10000000.0);
            }
            else
            {
                return;
            }

            UInt64 diffTime = 0;
            // Both values are unsigned, so the absolute difference is taken by branching to avoid
            // wrap-around.
            if (currPlayTime > newPlayTime)
            {
                diffTime = currPlayTime - newPlayTime;
            }
            else
            {
                diffTime = newPlayTime - currPlayTime;
            }

            // When the two differ by more than one frame, the call re-posts itself at
            // ApplicationIdle priority and returns. It keeps doing so until the player catches up
            // with the scrubber. Example: a 0.1 s gap with a 0.04 s frame is deferred.
            if (((float)diffTime / 10000000.0f) > frameLength)
            {
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action<PanoramaAngle>((args) =>
                {
                    SetView(args);
                }), angle);
                return;
            }

            // Pre-keyframes are added only for user edits while not playing. UpdateInlayView sets
            // updateView to suppress them.
            if (State != PanoramaStates.Playing && !updateView)
            {
                AddPreKeyframe();
            }

            if (fov != angle.Fov)
            {                
                fov = angle.Fov;
                OnPropertyChanged("Fov");
            }
            CDC2Player.SetView(id, angle.Pan, angle.Tilt, angle.Fov);

            // Marks the keyframes for rebuilding by the next UpdateKeyFrames call, even one that
            // is not forced (as in Pause).
            update = true;
        }
        public void StartPan()
        {
            CDC2Player.StartPan(id);
        }
        public void EndPan()
        {
            CDC2Player.EndPan(id);
        }
        /// <summary>
        /// Sets update so the panned view is rebuilt into keyframes later. StartPan and EndPan only
        /// forward to the native player.
        /// </summary>
        public void AddPan(double pan, double tilt)
        {
            CDC2Player.AddPan(id, pan, tilt);
            update = true;
        }

        public void StartZoom()
        {
            CDC2Player.StartZoom(id);
        }
        public void AddZoom(double fov)
        {
            CDC2Player.AddZoom(id, fov);
            update = true;
        }
        public void EndZoom()
        {
            CDC2Player.EndZoom(id);
        }
        /// <summary>
        /// While a zoom tick is running, the setter only stores the value and notifies, because the
        /// timer applies it. Otherwise it zooms the right inlay, rebuilds keyframes and pushes the
        /// change to the editor.
        /// </summary>
        public double Fov
        {
            get { return fov; }
            set
            {
                if (fov != value)
                {
                    fov = value;
                    OnPropertyChanged("Fov");

                    if (zooming)
                        return;

                    Zoom(fov);
                    UpdateKeyFrames(true);
                    UpdateEditor();
                }
            }
        }

        /// <summary>
        /// Updates the backing field without zooming or rebuilding keyframes. The value is ignored
        /// while zooming, so the user's drag value is not overwritten.
        /// </summary>
        public void UpdateFov(double fov)
        {
            if (zooming)
                return;

            this.fov = fov;
            OnPropertyChanged("Fov");
        }

        public void Zoom(double fov)
        {
            rightInlay.Zoom(fov);
        }
        /// <summary>
        /// The tick interval is one frame period in milliseconds plus 1 while playing (25 fps gives
        /// 40 + 1 = 41 ms), and 51 ms otherwise. Native zoom is started only when playing. Setting
        /// zooming makes the Fov setter leave zooming to the timer.
        /// </summary>
        public void StartZoomTick()
        {
            zooming = true;
            ZoomTimer = new DispatcherTimer();

            int nFpsMs = 0;

            if (PanoramaStates.Playing == state)
            {
                nFpsMs = (int)((1.0f / FrameRate) * 1000) + 1;
                CDC2Player.StartZoom(id);
            }
            else
            {
                nFpsMs = 51;
            }
            
            ZoomTimer = new DispatcherTimer();
            ZoomTimer.Interval = new TimeSpan(0, 0, 0, 0, nFpsMs);
            ZoomTimer.Tick += new EventHandler(ZoomTimer_Tick);
            ZoomTimer.Start();
        }
        /// <summary>
        /// Sends the current fov to the native zoom while playing, or to the inlay when stopped or
        /// paused. It does nothing while seeking or closed.
        /// </summary>
        private void ZoomTimer_Tick(Object sender, EventArgs e)
        {
            if (PanoramaStates.Playing == state)
            {
                CDC2Player.AddZoom(id, fov);
            }
            else if (State == PanoramaStates.Stopped || State == PanoramaStates.Paused)
            {
                Zoom(fov);
            }
        }
        /// <summary>
        /// Requires an earlier StartZoomTick, because ZoomTimer is used directly. The final fov is
        /// applied and the keyframes are rebuilt and pushed before zooming is cleared.
        /// </summary>
        public void EndZoomTick()
        {
            ZoomTimer.Stop();

            if (PanoramaStates.Playing == state)
            {
                CDC2Player.EndZoom(id);
            }
            else if (State == PanoramaStates.Stopped || State == PanoramaStates.Paused)
            {
                Zoom(fov);
            }
            UpdateKeyFrames(true);
            UpdateEditor();      
            zooming = false;
        }
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public double FrameRate
        {
            get { return frameRate; }
            set
            {
                if (frameRate != value)
                {
                    frameRate = value;
                    OnPropertyChanged("FrameRate");
                }
            }
        }
        public double RangeStart
        {
            get { return 0; }
        }
        public double RangeEnd
        {
            get { return endPos - startPos; }
        }
        /// <summary>
        /// The getter is always derived from EndPos − StartPos. The setter only stores the backing
        /// field that PosMaxTime returns and raises the related notifications.
        /// </summary>
        public MTime Duration
        {
            get
            {
                return (MTime)(endPos - startPos);
            }
            set
            {
                if (duration != value)
                {
                    duration = (MTime)value;
                    OnPropertyChanged("Duration");
                    OnPropertyChanged("PosMaxTime");
                    OnPropertyChanged("RangeEnd");
                }
            }
        }
        public MTime PosTime
        {
            get { return (MTime)visiblePosition; }
        }
        public MTime PosMinTime
        {
            get { return (MTime)0;}
        }
        public MTime PosMaxTime
        {
            get { return duration; }
        }

        public KeyframedParametersList Keyframes
        {
            get { return _keyframes; }
        }
        /// <summary>
        /// A nonzero value means keyframes are on. The setter switches them in PanoramaWrapper and
        /// schedules an apply on the next timer tick. UpdateKeyFrames writes the backing field
        /// directly, so neither side effect happens there.
        /// </summary>
        public int KeyframesEnabled
        {
            get { return keyframesEnabled; }
            set
            {
                if (keyframesEnabled != value)
                {
                    keyframesEnabled = value;
                    OnPropertyChanged("KeyframesEnabled");
                    PanoramaWrapper.EnableKeyframes(keyframesEnabled > 0);
                    apply = true;
                }
            }
        }

        public Boolean KeyframeEnabled
        {
            get { return _keyframeEnabled; }
            set
            {
                if (_keyframeEnabled != value)
                {
                    _keyframeEnabled = value;
                    OnPropertyChanged("KeyframeEnabled");
                }
            }
        }

        /// <summary>
        /// Returns early unless an update is pending or force is set. The update flag is cleared
        /// before the null check on Property, so a pending update is dropped while Property is
        /// null.
        /// </summary>
        public void UpdateKeyFrames(bool force = false, bool bApply = false)
        {
            if (!update && !force)
            {
                return;
            }
            update = false;
            if (null == Property)
            {
                return;
            }

            bool bKeyframes = false;
            // KeyframesEnabled reflects whether any keyframe-enabled parameter actually has
            // keyframes. The loop stops at the first one found.
            foreach (IParameter param in Property.Parameters)
            {
                IList<Keyframe> keys;
                if(param.KeyframesEnabled)
                {
                    keys = param.Keyframes;
                    if (null != keys && keys.Count>0)
                    {
                        bKeyframes = true;
                        break;
                    }
                }
            }

            if( (KeyframesEnabled>0) != bKeyframes )
            {
                keyframesEnabled = bKeyframes ? 1 : 0;
                OnPropertyChanged("KeyframesEnabled");
            }


            
            _keyframes.Property = Property;
            _keyframes.QueryParameterIdFromProperty = true;

            // All keyframes of every non-null parameter are flattened into one white KeyframeList
            // inside a new container, which replaces the previous contents through LoadNewList.
            KeyframedParametersList tempKeys = new KeyframedParametersList();
            tempKeys.FrameLength = (MTime)FrameLength;

            KeyframeList currKeys = new KeyframeList();
            currKeys.Properties.ParameterColor = Colors.White;

            for(int propIdx=0; propIdx<Property.Parameters.Count; propIdx++)
            {
                IParameter param = Property.Parameters[(Int32)propIdx];
                if(param!=null)
                {
                    tempKeys.FrameLength = (MTime)FrameLength;
		            currKeys.Properties.ParameterColor = Colors.White;

                    foreach (Keyframe key in param.Keyframes)
                    {
                        KeyframeListItem keyFrameItem = new KeyframeListItem(key);
                        currKeys.Add(keyFrameItem);

                        // Each anchor point gets its own list item next to its keyframe, so one
                        // keyframe can produce several entries.
                        if (key.AnchorPoints != null)
                        {
                            foreach (ParameterPoint anchor in key.AnchorPoints)
                            {
                                keyFrameItem = new KeyframeListItem(key, anchor);
                                currKeys.Add(keyFrameItem);
                            }
                        }
                    }
                }
            }
	        tempKeys.Add(currKeys);
            _keyframes.LoadNewList(tempKeys);
            // Overwrites apply, so a call with the default false cancels an apply scheduled
            // earlier, for example by the KeyframesEnabled setter.
            apply = bApply;
            OnPropertyChanged("Keyframes");
        }
        public ICommand SeekCommand
        {
            get { return _SeekCmd; }
        }
        void SeekCommandExecute(Object parameter)
        {
            double time = 0;
            if (parameter is String)
            {
                time = Convert.ToDouble(parameter as String);
            }
            else if (parameter is int || parameter is double)
            {
                time = Convert.ToDouble(parameter);
            }
            else
            {
                return;
            }
            Seek(time + StartPos);
        }

        public ICommand AddKeyframeCommand
        {
            get { return _AddKeyframeCommand; }
        }
        /// <summary>
        /// The pre-keyframe is added before the keyframe at the current visible position, so that
        /// the scan in AddPreKeyframe does not find the new keyframe. The list is then rebuilt and
        /// pushed to the editor.
        /// </summary>
        void AddKeyframeCommandExecute(Object Parameter)
        {
            AddPreKeyframe();
            PanoramaWrapper.AddKeyframe(visiblePosition);
            UpdateKeyFrames(true);
            UpdateEditor();
        }

        public ICommand DelKeyframeCommand
        {
            get { return _DelKeyframeCommand; }
        }
        /// <summary>
        /// Dereferences SelectedKeyframeList without a check, so a keyframe list must be selected.
        /// ToggleKeyframeCommandExecute checks this before calling.
        /// </summary>
        void DelKeyframeCommandExecute(Object Parameter)
        {
            if (Keyframes.Properties.SelectedKeyframeList.Properties.SelectedKeyframe != null)
            {
                double time = (double)Keyframes.Properties.SelectedKeyframeList.Properties.SelectedKeyframe.Time;
                PanoramaWrapper.RemoveKeyframe(time);
                UpdateKeyFrames(true);
                UpdateEditor();
            }
        }
        public ICommand CopyKeyframeCommand
        {
            get { return _CopyKeyframeCommand; }
        }
        void CopyKeyframeCommandExecute(Object Parameter)
        {
        }
        bool CanCopyKeyframeCommandExecute(Object Parameter)
        {
            return false;
        }

        public ICommand PasteKeyframeCommand
        {
            get { return _PasteKeyframeCommand; }
        }
        void PasteKeyframeCommandExecute(Object Parameter)
        {
        }
        bool CanPasteKeyframeCommandExecute(Object Parameter)
        {
            return false;
        }
        public ICommand NextKeyframeCommand
        {
            get { return _NextKeyframeCommand; }
        }
        void NextKeyframeCommandExecute(Object Parameter)
        {
            // Navigation is handled entirely by the keyframe list, which seeks through
            // SeekCommand.
            _keyframes.NextNearestKeyframe();
        }
        public ICommand PrevKeyframeCommand
        {
            get { return _PrevKeyframeCommand; }
        }
        void PrevKeyframeCommandExecute(Object Parameter)
        {
            _keyframes.PrevNearestKeyframe();
        }
        public ICommand ToggleKeyframeCommand
        {
            get { return _ToggleKeyframeCommand; }
        }
        /// <summary>
        /// Adds a keyframe when nothing is selected, and deletes the selected keyframe otherwise.
        /// </summary>
        void ToggleKeyframeCommandExecute(Object parameter)
        {
            if (Keyframes.Properties.SelectedKeyframeList == null
                || Keyframes.Properties.SelectedKeyframeList.Properties.SelectedKeyframe == null)
            {
                AddKeyframeCommandExecute(parameter);
            }
            else
            {
                DelKeyframeCommandExecute(parameter);
            }
        }

        public ICommand SettingsCommand
        {
            get { return _SettingsCommand; }
        }
        void SettingsCommandExecute(Object parameter)
        {
            // The settings returned by the dialog replace the current ones and are written to
            // preferences in Destroy.
            settings = PanoramaSettingsDialog.RunDialog(settings);
        }
        /// <summary>
        /// Pushes Property through the keyframe list's command sequence when apply is set. If the
        /// command cannot be created, apply stays set and the next tick tries again. Once a command
        /// exists, apply is cleared whether or not TryLockContext succeeded.
        /// </summary>
        void ApplyTimer_Tick(object sender, EventArgs e)
        {
            if (!apply)
            {
                return;
            }

            if (null == _keyframes.CommandSequence)
            {
                return;
            }

            ICommandRegistry registry = PublicInterface.Get<ICommandRegistry>();
            IPanoramaPropertySetCommand cmd = registry.CreateCommand<IPanoramaPropertySetCommand>();
            if (null == cmd)
            {
                return;
            }
            cmd.EffectId = _keyframes.EffectID;
            cmd.Simulate = false;
            cmd.EffectDuration = _keyframes.EffectDuration;
            cmd.SetNewProp(Property);
            if (null != _keyframes.CommandSequence)
            {
                if (_keyframes.CommandSequence.TryLockContext(cmd, 0))
                {
                    _keyframes.CommandSequence.Execute(cmd);
                }
            }
            apply = false;
        }

        /// <summary>
        /// Unlike the timer path, this sends the change at once. It takes the effect id and
        /// duration from the root model's panorama submodel. _timelineModel must derive from Model.
        /// "ChangePresetToCustom" is raised even when no root model is found.
        /// </summary>
        public void UpdateEditor()
        {
            IMovieEditorModel modelRoot = ((Model)_timelineModel).FindRootModel() as IMovieEditorModel;
            if (null != modelRoot)
            {
                ICommandRegistry registry = PublicInterface.Get<ICommandRegistry>();
                IEffectPropertySetCommand cmd = registry.CreateCommand<IEffectPropertySetCommand>();
                if (null == cmd)
                {
                    return;
                }
                cmd.EffectId = modelRoot.PanoramaSubModel.EffectId;
                cmd.Simulate = false;
                cmd.EffectDuration = (MTime)(modelRoot.PanoramaSubModel.EndPos - modelRoot.PanoramaSubModel.StartPos);
                cmd.SetNewProp(Property);
                if (modelRoot.CommandSequence.TryLockContext(cmd, 0))
                {
                    modelRoot.CommandSequence.Execute(cmd);
                }
            }
            OnPropertyChanged("ChangePresetToCustom");
        }

        /// <summary>
        /// Reads pan, tilt and fov only from keyframes whose time exactly equals VisiblePosition; any
        /// missing value stays 0.
        /// </summary>
        public void UpdateInlayView(IOperatorProperty property)
        {
            // Keyframe values are matched by parameter index against PanoramaWrapper.CamIdx, so
            // Property.Parameters must follow that order. updateView stops SetView from adding
            // pre-keyframes while the inlay is driven from here.
            double pan = 0, tilt = 0, fov = 0;
            updateView = true;

            for (int propIdx = 0; propIdx < property.Parameters.Count; propIdx++)
            {
                IParameter param = property.Parameters[(Int32)propIdx];
                if (param != null)
                {
                    foreach (Keyframe key in param.Keyframes)
                    {
                        if (key.key.Time == VisiblePosition)
                        {
                            switch (propIdx)
                            {
                                case (int)PanoramaWrapper.CamIdx.CAM_PAN:
                                    pan = (key.key.Value as TypedParameterValue<double>).Value;
                                    break;
                                case (int)PanoramaWrapper.CamIdx.CAM_TILT:
                                    tilt = (key.key.Value as TypedParameterValue<double>).Value;
                                    break;
                                case (int)PanoramaWrapper.CamIdx.CAM_FOV:
                                    fov = (key.key.Value as TypedParameterValue<double>).Value;
                                    break;
                            }
                        }
                    }
                }
            }

            PanoramaAngle angle = new PanoramaAngle(pan, tilt, fov);
            // The angle is passed by ref, and UpdateFov then reads its fov, so any value the inlay
            // adjusts is the one shown.
            leftInlay.UpdateNewView(ref angle);
            UpdateFov(angle.Fov);
            updateView = false;
        }
        public float Volume 
        {
            get { return volume; }
            set
            {
                if (volume != value)
                {
                    volume = value;
                    // 0 maps to -10000; any other value maps to −1000·10^(0.5 − v). Example: v = 1
                    // gives about −316, and v = 0.5 gives −1000.
                    int audioVol = value == 0 ? -10000 : (int)(-1000 * Math.Pow(10, 0.5 - value));
                    CDC2Player.SetVolume(ID, audioVol);
                    OnPropertyChanged("Volume");
                }
            }
        }

        /// <summary>
        /// Any nonzero value means muted. It is kept as an int because it is persisted with
        /// ReadSettingInt and WriteSettingInt.
        /// </summary>
        public int IsMuted {
            get { return isMuted; }
            set
            {
                if (isMuted != value)
                {
                    isMuted = value;
                    CDC2Player.Mute(ID, value != 0);
                    OnPropertyChanged("IsMuted");
                }
            }
        }

        /// <summary>
        /// Starts Closed, so Play, Seek, Stop and Close do nothing before a successful Open.
        /// </summary>
        PanoramaStates state = PanoramaStates.Closed;
        PanoramaSettings settings = new PanoramaSettings();
        /// <summary>
        /// Time fields start at -1 until Open or the setters assign them. Since Position starts at
        /// -1, the first Position set always counts as a change.
        /// </summary>
        double visibleTimespanValue = -1;
        double visiblePosition = -1;
        double visibleStartTimeValue = -1;
        double position = -1;
        double startPos = -1;
        double endPos = -1;
        List<TimeFreezeItem> _timeFreezes = new List<TimeFreezeItem>();
        /// <summary>
        /// Field of view in the same units as PanoramaAngle.Fov, starting at 30.
        /// </summary>
        double fov = 30;
        string FileName { get; set; }
        int Index { get; set; }
        /// <summary>
        /// The native handle. ExecuteTimeFreeze destroys and replaces it.
        /// </summary>
        ulong id;
        PanoramaInlay leftInlay;
        PanoramaInlay rightInlay;
        MTime duration = (MTime)0.0;

        public KeyframedParametersList _keyframes = new KeyframedParametersList();
        Boolean _keyframeEnabled = true;

        double frameRate;
        double frameLength;

        float volume = 1.0f;

        int keyframesEnabled = 0;

        readonly ModelCommand _SeekCmd;
        ModelCommand _AddKeyframeCommand;
        ModelCommand _DelKeyframeCommand;
        ModelCommand _CopyKeyframeCommand;
        ModelCommand _PasteKeyframeCommand;
        ModelCommand _NextKeyframeCommand;
        ModelCommand _PrevKeyframeCommand;
        ModelCommand _ToggleKeyframeCommand;
        ModelCommand _SettingsCommand;
        ITimelineModel _timelineModel = null;

        private ModelCommand _timeFreezeCommand = null;

        IOperatorProperty _property = null;
        System.Windows.Threading.DispatcherTimer ApplyTimer;
        /// <summary>
        /// Set by KeyframesEnabled or by UpdateKeyFrames with bApply. ApplyTimer_Tick consumes it.
        /// </summary>
        bool apply = false;
        /// <summary>
        /// Set by view, pan and zoom edits. UpdateKeyFrames consumes it.
        /// </summary>
        bool update = false;
        /// <summary>
        /// True between StartZoomTick and EndZoomTick. Fov and UpdateFov read it to leave zooming
        /// to the timer.
        /// </summary>
        bool zooming = false;
        /// <summary>
        /// True only during UpdateInlayView, to suppress AddPreKeyframe in SetView.
        /// </summary>
        bool updateView = false;
        System.Windows.Threading.DispatcherTimer ZoomTimer;
        
        int isMuted = 0;
    }
}
