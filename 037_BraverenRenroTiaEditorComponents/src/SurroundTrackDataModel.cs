/*
 * Keeps one track's surround panner values in step with the panner keyframes at the timeline's
 * playhead, and turns edits to those values into keyframe edit actions. Timeline property changes
 * and refresh events lead to RefreshPosition, which reads the keyframe values of the clip under
 * the playhead. It assigns them under a guard flag so they are not written back. Setting a
 * property outside that guard sends an edit action at the stored insertion time. Simulation mode
 * pins that time and, when it ends, writes one keyframe if anything changed. Navigation finds
 * neighbouring keys across clips and reports them through MoveView.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using Braveren.RenroTia.Api;
using Braveren.AppFramework.WPF;
using System.Windows;
using Braveren.TaltaNia;


namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class SurroundTrackDataModel : Model, ISurroundTrackData
    {
        /// <summary>
        /// Raised with a record-time position when keyframe navigation finds a target; positions
        /// are converted back from clip source time before raising.
        /// </summary>
        public event Action<MTime> MoveView;

        #region Constructor and Dispose

        /// <summary>
        /// getKeyFrameSnapRange is kept and called with the time position each time an edit action
        /// is built, to supply that action's snap range.
        /// </summary>
        public SurroundTrackDataModel(ITimelineModel timelineModel, uint trackIndex, Func<MTime, double> getKeyFrameSnapRange)
        {
            TrackIndex = trackIndex;
            _getKeyframeSnapRange = getKeyFrameSnapRange;
            _angle = 0.0;
            _pannerPosition = new Point(0.5, 0.5);
            _spread = 1.0;
            _center = 1.0;
            _lfe = 0.0;
            _lfeonly = false;
            // Set last, so the values read back at the playhead are this track's and stay.
            TimelineModel = timelineModel;
        }

        #endregion

        #region Model Properties

        private Func<MTime, double> _getKeyframeSnapRange;
        private ITimelineModel _timelineModel;
        private uint _trackIndex;
        /// <summary>
        /// Moves the PropertyChanged and ViewRefreshEvent handlers from the old model to the new
        /// one, then re-reads the values at the new model's scrubber time; assigning the same
        /// instance again does nothing, and assigning null only unsubscribes.
        /// </summary>
        public ITimelineModel TimelineModel
        {
            get { return _timelineModel; }
            set
            {
                if (_timelineModel != value)
                {
                    if (_timelineModel != null)
                    {
                        _timelineModel.PropertyChanged -= OnTimelineModelPropertyChanged;
                        _timelineModel.ViewRefreshEvent -= OnTimelineModelRefresh;
                    }
                    _timelineModel = value;
                    if (_timelineModel != null)
                    {
                        _timelineModel.PropertyChanged += OnTimelineModelPropertyChanged;
                        _timelineModel.ViewRefreshEvent += OnTimelineModelRefresh;
                    }
                    OnTimelineModelChanged();
                    OnPropertyChanged("TimelineModel");
                }
            }
        }

        public uint TrackIndex
        {
            get { return _trackIndex; }
            set
            {
                if (_trackIndex != value)
                {
                    _trackIndex = value;

                    OnPropertyChanged("TrackIndex");
                }
            }
        }

        /// <summary>
        /// Dereferences the timeline model, so Track and the keyframe methods need TimelineModel to
        /// be set.
        /// </summary>
        protected ISequence Sequence
        {
            get { return _timelineModel.Sequence; }
        }

        /// <summary>
        /// Returns null when there is no sequence or TrackIndex is not below the sequence's track
        /// count.
        /// </summary>
        protected ITrack Track
        {
            get
            {
                if (Sequence != null)
                {
                    if (TrackIndex >= 0)
                    {
                        if (TrackIndex < Sequence.GetTrackCount())
                            return Sequence.GetTrack(TrackIndex);
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// One frame of the timeline's video format as a double. It is the tolerance within which a
        /// time counts as over a keyframe, and the upper limit for the navigation snap distance.
        /// </summary>
        protected double FrameLength
        {
            get { return (double)_timelineModel.VideoFormat.FrameLength; }
        }

        private bool _isSimulationMode;
        /// <summary>
        /// Entering simulation snapshots every panner value and pins the keyframe insertion time to
        /// the current scrubber time, so scrubbing meanwhile does not move where edits land.
        /// Leaving compares each value with its snapshot (doubles with DoubleUtil.AreClose, the
        /// rest exactly) and writes one keyframe at the pinned time if any differ.
        /// </summary>
        public bool IsSimulationMode
        {
            get { return _isSimulationMode; }
            set
            {
                if (_isSimulationMode != value)
                {
                    _isSimulationMode = value;

                    OnPropertyChanged("IsSimulationMode");
                    if (_isSimulationMode)
                    {
                        _initialAngle = Angle;
                        _initialPannerPosition = PannerPosition;
                        _initialSpread = Spread;
                        _initialCenter = Center;
                        _initialLFE = LFE;
                        _initialFocus = Focus;
                        _initialLFEonly = LFEonly;

                        _keyFrameInsertTime = TimelineModel.ScrubberTime;
                    }
                    else
                    {
                        if (!DoubleUtil.AreClose(Angle, _initialAngle) ||
                            PannerPosition != _initialPannerPosition ||
                            !DoubleUtil.AreClose(Spread, _initialSpread) ||
                            !DoubleUtil.AreClose(Center, _initialCenter) ||
                            !DoubleUtil.AreClose(LFE, _initialLFE) ||
                            LFEonly != _initialLFEonly ||
                            Focus != _initialFocus)
                        {

                            SetKeyFrame(_keyFrameInsertTime);
                        }
                    }
                }

            }
        }

        /// <summary>
        /// True only while RefreshPosition assigns values read from keyframes, so the setters raise
        /// PropertyChanged without sending edit actions for values that came from the track.
        /// </summary>
        private bool _isRefreshingDataValues;
        /// <summary>
        /// Record time at which property edits write keyframes; it follows ScrubberTime except
        /// during simulation mode.
        /// </summary>
        private double _keyFrameInsertTime;

        private double _angle;
        /// <summary>
        /// Like the other panner setters, a real change raises PropertyChanged and, unless a
        /// refresh is running, writes a keyframe holding all current values at _keyFrameInsertTime;
        /// the comparison is exact.
        /// </summary>
        public double Angle
        {
            get { return _angle; }
            set
            {
                if (_angle != value)
                {
                    _angle = value;

                    OnPropertyChanged("Angle");
                    if (!_isRefreshingDataValues)
                    {
                        SetKeyFrame(_keyFrameInsertTime);
                    }
                }
            }
        }

        private Point _pannerPosition;
        /// <summary>
        /// Point inequality compares X and Y exactly, so a new point with the same coordinates
        /// writes nothing.
        /// </summary>
        public Point PannerPosition
        {
            get { return _pannerPosition; }
            set
            {
                if (_pannerPosition != value)
                {
                    _pannerPosition = value;

                    OnPropertyChanged("PannerPosition");
                    if (!_isRefreshingDataValues)
                    {
                        SetKeyFrame(_keyFrameInsertTime);
                    }
                }
            }
        }

        private double _spread;
        public double Spread
        {
            get { return _spread; }
            set
            {
                if (_spread != value)
                {
                    _spread = value;

                    OnPropertyChanged("Spread");
                    if (!_isRefreshingDataValues)
                    {
                        SetKeyFrame(_keyFrameInsertTime);
                    }
                }
            }
        }

        private double _center;
        public double Center
        {
            get { return _center; }
            set
            {
                if (_center != value)
                {
                    _center = value;

                    OnPropertyChanged("Center");
                    if (!_isRefreshingDataValues)
                    {
                        SetKeyFrame(_keyFrameInsertTime);
                    }
                }
            }
        }

        private double _lfe;
        public double LFE
        {
            get { return _lfe; }
            set
            {
                if (_lfe != value)
                {
                    _lfe = value;

                    OnPropertyChanged("LFE");
                    if (!_isRefreshingDataValues)
                    {
                        SetKeyFrame(_keyFrameInsertTime);
                    }
                }
            }
        }

        private bool _lfeonly;
        public bool LFEonly
        {
            get { return _lfeonly; }
            set
            {
                if (_lfeonly != value)
                {
                    _lfeonly = value;

                    OnPropertyChanged("LFEonly");
                    if (!_isRefreshingDataValues)
                    {
                        SetKeyFrame(_keyFrameInsertTime);
                    }
                }
            }
        }

        private uint _focus;
        /// <summary>
        /// Unlike the other setters, a change goes through SetFocus, which adds a focus entry
        /// rather than only a plain key.
        /// </summary>
        public uint Focus
        {
            get { return _focus; }
            set
            {
                if (_focus != value)
                {
                    _focus = value;

                    OnPropertyChanged("Focus");
                    if (!_isRefreshingDataValues)
                    {
                        SetFocus(_keyFrameInsertTime);
                    }
                }
            }
        }

        /// <summary>
        /// Snapshot taken when simulation mode starts, compared when it ends to decide whether a
        /// keyframe is written.
        /// </summary>
        private double _initialAngle;
        private Point _initialPannerPosition;
        private double _initialSpread;
        private double _initialCenter;
        private double _initialLFE;
        private bool _initialLFEonly;
        private uint _initialFocus;

        #endregion

        #region Model Methods

        /// <summary>
        /// Does nothing when MoveView has no subscribers.
        /// </summary>
        protected void RaiseMoveView(MTime time)
        {
            if (MoveView != null)
                MoveView(time);
        }

        /// <summary>
        /// Resyncs the insertion time and displayed values to the new model's scrubber; skipped
        /// when the model is null.
        /// </summary>
        private void OnTimelineModelChanged()
        {
            if (_timelineModel != null)
            {
                _keyFrameInsertTime = TimelineModel.ScrubberTime;
                RefreshPosition((MTime)TimelineModel.ScrubberTime);
            }
        }

        /// <summary>
        /// Sequence or FrameRate changes re-read the values at the scrubber. ScrubberTime changes
        /// only move the insertion time, and not while simulating, so scrubbing does not re-read
        /// values in this handler.
        /// </summary>
        protected virtual void OnTimelineModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Did the Sequence change?
            if (e.PropertyName == "Sequence" || e.PropertyName == "FrameRate")
            {
                RefreshPosition((MTime)TimelineModel.ScrubberTime);
            }
            else if (e.PropertyName == "ScrubberTime")
            {
                if (!IsSimulationMode)
                {
                    _keyFrameInsertTime = TimelineModel.ScrubberTime;
                }
            }
        }

        /// <summary>
        /// Returns early without a sequence or when the timeline's SurroundPanelTrackIndex is out
        /// of range; otherwise it refreshes only when the change infos touch that surround panel
        /// track.
        /// </summary>
        protected virtual void OnTimelineModelRefresh(IList<ObjectChangedInfo> changeInfos, ViewChangeStates viewChangeState, bool bForceRefresh)
        {
            if (TimelineModel == null || TimelineModel.Sequence == null || TimelineModel.SurroundPanelTrackIndex >= TimelineModel.Sequence.GetTrackCount() )
                return;

            if (RefreshDetection.IsTrackInChangedInfos(TimelineModel.Sequence, changeInfos,
                                                       TimelineModel.SurroundPanelTrackIndex, false))
            {
                RefreshPosition((MTime)TimelineModel.ScrubberTime);
            }
        }

        /// <summary>
        /// Does nothing without a track or in simulation mode, so simulated values are not
        /// overwritten by stored ones. A positive clipEnd minus clipStart from GetRange is taken as
        /// a clip being present, and clipStart is the clip whose keys are read.
        /// </summary>
        public void RefreshPosition(MTime position)
        {
            if (Track == null)
                return;

            if (!IsSimulationMode)
            {
                uint clipStart, clipEnd;
                Track.GetRange(position, position.VariedUp(), out clipStart, out clipEnd);

                double pan = 0.0;
                double x = 0.5, y = 0.5;
                double spread = 1.0;
                double center = 1.0;
                double lfe = 0.0;
                bool lfeonly = false;
                uint focus = 0;
                double unknown = 0.0;

                if ((clipEnd - clipStart) > 0)
                {
                    var pannerKeyFrameList = Track.GetPannerKeys(clipStart);
                    if (pannerKeyFrameList != null)
                    {
                        // Converts record time to the clip's source time: with rec-in 10, mark-in
                        // 2 and position 15, keys are read at 15 - 10 + 2 = 7. Every keyframe
                        // method uses this conversion, and navigation adds rec-in and subtracts
                        // mark-in to go back.
                        MTime recordLength = position - Track.GetRecIn(clipStart) + Track.GetMarkIn(clipStart);
                        pannerKeyFrameList.GetValues(recordLength, ref pan, ref x, ref y, ref spread, ref center, ref lfe,
                                                     ref lfeonly, ref unknown);
                        focus = pannerKeyFrameList.GetFocus();

                        // All seven assignments run under the flag, and each setter still raises
                        // PropertyChanged when its value differs. Without a clip or keyframe list
                        // the properties keep their previous values.
                        _isRefreshingDataValues = true;

                        Angle = pan;
                        PannerPosition = new Point(x, y);
                        Spread = spread;
                        Center = center;
                        LFE = lfe;
                        LFEonly = lfeonly;
                        Focus = focus;

                        _isRefreshingDataValues = false;
                    }
                }
            }
        }

        /// <summary>
        /// When no key lies within a frame of timePosition, a key holding all current values is
        /// added first; then a focus entry is added at the same source time. Both use Set in
        /// simulation mode and Invalidate otherwise, and nothing happens outside a clip.
        /// </summary>
        private void SetFocus(double timePosition)
        {
            uint clipStart, clipEnd;
            Track.GetRange((MTime)timePosition, new MTime(timePosition).VariedUp(), out clipStart, out clipEnd);

            if ((clipEnd - clipStart) > 0)
            {
                double recordLength = (double)((MTime)timePosition - Track.GetRecIn(clipStart) + Track.GetMarkIn(clipStart));
                if (IsOverKeyFrame(timePosition) == false)
                {
                    TimelineModel.DoEditAction(EditActions.PanRelativeAudioSetKeyframe, IsSimulationMode ? EditActionType.Set : EditActionType.Invalidate, new EditActionParameterPanKeyFrame(ViewKeyFrameListAction.AddKey, new MTime(recordLength), new MTime(0.0), 0.0, TrackIndex, clipStart, Angle, PannerPosition.X, PannerPosition.Y, Spread, Center, LFE, LFEonly, Focus, _getKeyframeSnapRange(timePosition)));

                }
                TimelineModel.DoEditAction(EditActions.PanRelativeAudioSetKeyframe, IsSimulationMode ? EditActionType.Set : EditActionType.Invalidate, new EditActionParameterPanKeyFrame(ViewKeyFrameListAction.AddFocus, new MTime(recordLength), new MTime(0.0), 0.0, TrackIndex, clipStart, Angle, PannerPosition.X, PannerPosition.Y, Spread, Center, LFE, LFEonly, Focus, _getKeyframeSnapRange(timePosition)));
            }
        }

        /// <summary>
        /// Deletes the key within one frame of timePosition, or adds one there if none is that
        /// close.
        /// </summary>
        public void ToggleKeyFrame(double timePosition)
        {
            if (IsOverKeyFrame(timePosition))
            {
                DeleteKeyFrame(timePosition);
            }
            else
            {
                SetKeyFrame(timePosition);
            }
        }

        /// <summary>
        /// Sends one AddKey action at the clip source time with all current values. The action type
        /// is Set only when simulating over an existing key, otherwise Invalidate; createKeyFrame
        /// is true when no key lies within one frame of timePosition.
        /// </summary>
        public void SetKeyFrame(double timePosition)
        {
            uint clipStart, clipEnd;
            Track.GetRange((MTime)timePosition, new MTime(timePosition).VariedUp(), out clipStart, out clipEnd);

            if ((clipEnd - clipStart) > 0)
            {
                double recordLength = (double)((MTime)timePosition - Track.GetRecIn(clipStart) + Track.GetMarkIn(clipStart));
                var actionType = IsOverKeyFrame(timePosition) && IsSimulationMode ? EditActionType.Set : EditActionType.Invalidate;
                bool createKeyFrame = !IsOverKeyFrame(timePosition);
                TimelineModel.DoEditAction(EditActions.PanRelativeAudioSetKeyframe, actionType, new EditActionParameterPanKeyFrame(ViewKeyFrameListAction.AddKey, new MTime(recordLength), new MTime(0.0), 0.0, TrackIndex, clipStart, Angle, PannerPosition.X, PannerPosition.Y, Spread, Center, LFE, LFEonly, Focus, _getKeyframeSnapRange(timePosition), createKeyFrame));
            }
        }

        /// <summary>
        /// If a key of the clip under timePosition lies within one frame, it is deleted at the
        /// key's own stored position rather than at timePosition, so a slightly off time still hits
        /// it.
        /// </summary>
        public void DeleteKeyFrame(double timePosition)
        {
            uint clipIndex;
            if (!SequenceHelper.GetClipIndexFromTime(timePosition, Sequence, TrackIndex, out clipIndex))
                return;

            IPannerKeyFrameList pannerKeyFrameList = SequenceHelper.GetPannerKeyFrameList(Sequence, TrackIndex, clipIndex);
            if (pannerKeyFrameList != null && pannerKeyFrameList.Count > 0)
            {
                IKeyFrame existingKeyframe = null;
                if (IsOverKeyFrame(timePosition, out existingKeyframe))
                    TimelineModel.DoEditAction(EditActions.PanRelativeAudioSetKeyframe, IsSimulationMode ? EditActionType.Set : EditActionType.Invalidate, new EditActionParameterPanKeyFrame(ViewKeyFrameListAction.DeleteKey, existingKeyframe.Position, new MTime(0.0), 0.0, TrackIndex, clipIndex, Angle, PannerPosition.X, PannerPosition.Y, Spread, Center, LFE, LFEonly, Focus, _getKeyframeSnapRange(timePosition)));
            }
        }

        /// <summary>
        /// Sends one DeleteAllKeys action for the clip under timePosition, with zero position and
        /// shift; nothing happens when no clip covers the time.
        /// </summary>
        public void DeleteAllKeyFrames(double timePosition)
        {
            uint clipStart, clipEnd;
            Track.GetRange((MTime)timePosition, new MTime(timePosition).VariedUp(), out clipStart, out clipEnd);

            if ((clipEnd - clipStart) > 0)
            {
                TimelineModel.DoEditAction(EditActions.PanRelativeAudioSetKeyframe, IsSimulationMode ? EditActionType.Set : EditActionType.Invalidate, new EditActionParameterPanKeyFrame(ViewKeyFrameListAction.DeleteAllKeys, new MTime(0.0), new MTime(0.0), 0.0, TrackIndex, clipStart, 0.0, 0.0, 0.0, LFE, 0.0, 0.0, false, Focus, _getKeyframeSnapRange(timePosition)));
            }
        }

        /// <summary>
        /// Starts at the clip under timePosition and searches back through earlier clips; does
        /// nothing if no clip covers the time.
        /// </summary>
        public void MoveToLeftKeyFrame(double timePosition)
        {
            uint clipIndex;
            if (!SequenceHelper.GetClipIndexFromTime(timePosition, Sequence, TrackIndex, out clipIndex))
                return;

            MoveToPreviousKeyFrame(timePosition, clipIndex);
        }

        /// <summary>
        /// Same as the left search, but forward through later clips.
        /// </summary>
        public void MoveToRightKeyFrame(double timePosition)
        {
            uint clipIndex;
            if (!SequenceHelper.GetClipIndexFromTime(timePosition, Sequence, TrackIndex, out clipIndex))
                return;

            MoveToNextKeyFrame(timePosition, clipIndex);
        }

        public bool IsOverKeyFrame(double timePosition)
        {
            IKeyFrame kf;
            return IsOverKeyFrame(timePosition, out kf);
        }

        /// <summary>
        /// True when the nearest key of the clip's panner list is less than one frame away in
        /// source time, and that key is returned. With a frame length of 0.04, a key at 7.00 is hit
        /// from 7.03 but not from 7.05. False when no clip covers the time or the list is empty.
        /// </summary>
        public bool IsOverKeyFrame(double timePosition, out IKeyFrame outkeyframe)
        {
            outkeyframe = null;

            uint clipIndex;
            if (!SequenceHelper.GetClipIndexFromTime(timePosition, Sequence, TrackIndex, out clipIndex))
                return false;

            IPannerKeyFrameList pannerKeyFrameList = SequenceHelper.GetPannerKeyFrameList(Sequence, TrackIndex, clipIndex);
            if (pannerKeyFrameList != null && pannerKeyFrameList.Count > 0)
            {
                MTime recordLength = ((MTime)timePosition - Track.GetRecIn(clipIndex) + Track.GetMarkIn(clipIndex));
                IKeyFrame nearestKeyFrame = GetNearestKeyframe((double)recordLength, pannerKeyFrameList);
                if (nearestKeyFrame != null)
                {
                    if (Math.Abs((double)(recordLength - nearestKeyFrame.Position)) < FrameLength)
                    {
                        outkeyframe = nearestKeyFrame;
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// NaN when the list has no keys; the navigation methods call it only for non-empty lists.
        /// </summary>
        private double GetNearestKeyframeDistance(double time, IPannerKeyFrameList list)
        {
            IKeyFrame nearestKeyframe = GetNearestKeyframe(time, list);
            if (nearestKeyframe != null)
                return Math.Abs((double)(nearestKeyframe.Position - (MTime)time));
            return double.NaN;
        }

        /// <summary>
        /// Linear scan over every key; on a tie the earlier key in list order stays, since only a
        /// strictly smaller distance replaces it.
        /// </summary>
        private IKeyFrame GetNearestKeyframe(double time, IPannerKeyFrameList list)
        {
            IKeyFrame theNearest = null;
            MTime diffMin = MTime.Unassigned;
            foreach (IKeyFrame keyframe in list)
            {
                MTime diff = (MTime)Math.Abs((double)(keyframe.Position - (MTime)time));
                if (diffMin.IsUnassigned || diff < diffMin)
                {
                    diffMin = diff;
                    theNearest = keyframe;
                }
            }
            return theNearest;
        }

        /// <summary>
        /// snapDist is the distance to the nearest key when under a frame, else zero, so a key the
        /// playhead sits on is skipped. The loop remembers each key more than snapDist before the
        /// playhead and, at the first key past it, jumps to the remembered one. Keys 2, 5, 8 with
        /// playhead 5.01 give snapDist 0.01: key 2 is remembered, key 5 is not, and reaching 8
        /// moves to 2. Without a match the previous clip is searched with the same timePosition.
        /// </summary>
        private bool MoveToPreviousKeyFrame(double timePosition, uint clipIndex)
        {
            IPannerKeyFrameList pannerKeyFrameList = SequenceHelper.GetPannerKeyFrameList(Sequence, TrackIndex, clipIndex);
            MTime recordLength = ((MTime)timePosition - Track.GetRecIn(clipIndex) + Track.GetMarkIn(clipIndex));

            if (pannerKeyFrameList != null && pannerKeyFrameList.Count > 0)
            {
                double snapDist = GetNearestKeyframeDistance((double)recordLength, pannerKeyFrameList);
                if ((MTime)snapDist == MTime.Unassigned || snapDist >= FrameLength)
                {
                    snapDist = 0;
                }

                MTime previousKeyframePosition = MTime.Unassigned;
                foreach (var keyFrame in pannerKeyFrameList)
                {
                    if (keyFrame.Position > recordLength && previousKeyframePosition.IsAssigned)
                    {
                        RaiseMoveView(previousKeyframePosition + Track.GetRecIn(clipIndex) - Track.GetMarkIn(clipIndex));
                        return true;
                    }

                    if ((recordLength - keyFrame.Position) > (MTime)snapDist)
                    {
                        previousKeyframePosition = keyFrame.Position;
                    }
                }

                // Reached when no key lies past the playhead; the last remembered key is used.
                if (previousKeyframePosition.IsAssigned)
                {
                    RaiseMoveView(previousKeyframePosition + Track.GetRecIn(clipIndex) - Track.GetMarkIn(clipIndex));
                    return true;
                }
            }

            // Try to find in the previous clip
            if (clipIndex > 0)
                return MoveToPreviousKeyFrame(timePosition, clipIndex - 1);
            else
                return false;
        }

        /// <summary>
        /// Jumps to the first key in list order more than snapDist after the playhead, snapDist
        /// being found as in MoveToPreviousKeyFrame. Keys 2, 5, 8 with playhead 4.99 give snapDist
        /// 0.01, so key 5 is skipped and the view moves to 8. Without a match the following clips
        /// are searched until clipIndex reaches the track's clip count.
        /// </summary>
        private bool MoveToNextKeyFrame(double timePosition, uint clipIndex)
        {
            IPannerKeyFrameList pannerKeyFrameList = SequenceHelper.GetPannerKeyFrameList(Sequence, TrackIndex, clipIndex);

            if (pannerKeyFrameList != null && pannerKeyFrameList.Count > 0)
            {
                MTime recordLength = ((MTime)timePosition - Track.GetRecIn(clipIndex) + Track.GetMarkIn(clipIndex));
                double snapDist =
                    GetNearestKeyframeDistance((double)recordLength, pannerKeyFrameList);
                if ((MTime)snapDist == MTime.Unassigned || snapDist >= FrameLength)
                {
                    snapDist = 0;
                }

                foreach (var keyFrame in pannerKeyFrameList)
                {
                    if (keyFrame.Position - recordLength > (MTime)snapDist)
                    {
                        // We add the clipIn point to stay in the record time. 
                        RaiseMoveView(keyFrame.Position + Track.GetRecIn(clipIndex) - Track.GetMarkIn(clipIndex));
                        return true;
                    }
                }
            }

            // Try to find in the next clip
            ++clipIndex;
            uint clipCount = Track.GetClipCount();
            if ((clipCount - clipIndex) > 0)
                return MoveToNextKeyFrame(timePosition, clipIndex);
            else
                return false;
        }

        #endregion
    }
}
