/*
 * Keeps the timeline's in and out marks, the visible range and the saved per-sequence view
 * settings in step with the main track and the data-bound editor view. The soft mark properties
 * suggest the missing in or out point from the clip layout around the mark that is already set,
 * and the visibility flags show them only in three- or four-point mode. SetMarkInOut clamps and
 * frame-aligns marks and can move the scrubber and scroll the view through MoveView. View and mode
 * settings, including audio ducking and stop-motion values, are packed into a property bag by
 * CreateMetaDataBag. That bag is written to the sequence object by StoreMetadata and read back by
 * OnSequenceMetaDataRestore, which then refreshes the markers.
 */
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using PinnacleServices = Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public partial class TimelineModel : SequenceModel, ITimelineModel
    {
        #region Visible Marker Properties

        /// <summary>
        /// Suggested in-point when only the out mark is placed, derived from where MarkOut falls
        /// among the main track's clips. It returns -1 when there is nothing to suggest, and 0 when
        /// there is no sequence. With clips [0,5] and [8,12], a MarkOut of 3 lies inside the first
        /// clip and gives 0, and a MarkOut of 7 lies in the gap and gives 5, the end of the clip
        /// before the gap.
        /// </summary>
        public double SoftMarkIn
        {
            get
            {
                if (Sequence == null)
                {
                    return 0;
                }

                // Only the main track is consulted; clip time index 0 reads a clip's start and
                // index 1 reads its end.
                var track = Sequence.GetTrack(Sequence.GetMainTrackIndex());
                var cnt = track.GetTrackLength();

                if (cnt == 0)
                {
                    return -1;
                }
                else if (cnt == 1)
                {
                    double start = track.GetClipTime(0, 0);
                    double end = track.GetClipTime(0, 1);

                    // With a single clip, an out mark inside or at the end of the clip suggests
                    // the timeline start, and one past it suggests the clip end.
                    if (MarkOut <= end)
                    {
                        return 0;
                    }
                    else if (MarkOut > end)
                    {
                        return end;
                    }
                }
                else
                {
                    // Each pass checks whether MarkOut is inside clip i, which suggests 0, or in
                    // the gap between the end of clip i and the start of clip i+1, which suggests
                    // that gap's start.
                    for (uint i = 0; i <= cnt - 1; i++)
                    {
                        double start = track.GetClipTime(i, 0);
                        double end = track.GetClipTime(i, 1);
                        double start1 = track.GetClipTime(i, 1);
                        double end1 = track.GetClipTime(i + 1, 0);

                        if (MarkOut <= end)
                        {
                            return 0;
                        }
                        else if (MarkOut > start1 && MarkOut <= end1)
                        {
                            return start1;
                        }
                    }
                    //on last clip
                    if (MarkOut > track.GetClipTime(cnt - 1, 1))
                    {
                        // An out mark beyond the last clip suggests the last clip's end as the
                        // in-point.
                        return track.GetClipTime(cnt - 1, 1);
                    }
                }
                return -1;
            }
        }

        /// <summary>
        /// The soft in marker is shown only in three- or four-point mode, only when SoftMarkIn is
        /// not the -1 sentinel, and only while no real in mark is set. The sentinel is compared
        /// with a tolerance because it is a double.
        /// </summary>
        public bool SoftMarkInVis
        {
            get
            {
                if (_smartEditingMode != SmartButtonModes.ThreeOrFourPoints)
                {
                    return false;
                }

                if (Math.Abs(SoftMarkIn + 1) < 0.00001 || (_markOutState && _markInState) || _markInState)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Both soft-marker visibility flags read this state, so a change notifies them as well as
        /// the property itself.
        /// </summary>
        public bool MarkOutState
        {
            get
            {
                return _markOutState;
            }
            set
            {
                if (_markOutState != value)
                {
                    _markOutState = value;
                    OnPropertyChanged("MarkOutState");
                    OnPropertyChanged("SoftMarkInVis");
                    OnPropertyChanged("SoftMarkOutVis");
                }
            }
        }

        /// <summary>
        /// MarkOut is snapped by GetAlignTime before it is stored, so in magnetic mode it may land
        /// on a nearby clip edge. isMarkOutMode is set only when the stored value actually changes.
        /// </summary>
        public double MarkOut
        {
            get
            {
                return _markOut;
            }
            set
            {
                if (!double.IsNaN(value))
                {
                    value = GetAlignTime(value);
                    if (_markOut != value)
                    {
                        _markOut = value;
                        isMarkOutMode = true;
                    }
                }
                else if (!double.IsNaN(_markIn) && value < _markIn)
                {
                    _markOut = _markIn;
                }
                else
                {
                    _markOut = value;
                }
                // curMarkOut mirrors the stored value. The notifications below are raised on every
                // set, even when nothing changed, because SoftMarkIn and both visibility flags
                // depend on MarkOut.
                curMarkOut = _markOut;
                OnPropertyChanged("MarkOut");
                OnPropertyChanged("SoftMarkIn");
                OnPropertyChanged("SoftMarkInVis");
                OnPropertyChanged("SoftMarkOutVis");
            }
        }

        /// <summary>
        /// Suggested out-point when only the in mark is placed, derived from MarkIn against the
        /// main track's clips; -1 means there is nothing to suggest and 0 means there is no
        /// sequence. With clips [0,5] and [8,12], a MarkIn of 2 gives 12, the end of the last clip,
        /// and a MarkIn of 6 gives 8, the start of the next clip.
        /// </summary>
        public double SoftMarkOut
        {
            get
            {
                if (Sequence == null)
                {
                    return 0;
                }

                var track = Sequence.GetTrack(Sequence.GetMainTrackIndex());
                var cnt = track.GetTrackLength();

                if (cnt == 0)
                {
                    return -1;
                }
                else if (cnt == 1)
                {
                    double start = track.GetClipTime(0, 0);
                    double end = track.GetClipTime(0, 1);

                    // With a single clip, an in mark inside it suggests its end, one before it
                    // suggests its start, and one at or past its end has no suggestion.
                    if (MarkIn >= start && MarkIn < end)
                    {
                        return track.GetClipTime(0, 1);
                    }
                    else if (MarkIn < start)
                    {
                        return track.GetClipTime(0, 0);
                    }
                    else
                    {
                        return -1;
                    }
                }
                else
                {
                    for (uint i = 0; i <= cnt - 1; i++)
                    {
                        double start = track.GetClipTime(i, 0);
                        double end = track.GetClipTime(i, 1);
                        double start1 = track.GetClipTime(i, 1);
                        double end1 = track.GetClipTime(i + 1, 0);

                        // Cases are tested in clip order, so the first clip whose start lies after
                        // MarkIn, whose span holds it, or whose following gap holds it decides the
                        // result.
                        if (MarkIn < start)
                        {
                            return start;
                        }
                        else if (MarkIn >= start && MarkIn < end)
                        {
                            // An in mark inside any clip suggests the end of the last clip on the
                            // track, not the end of the clip that holds it.
                            return track.GetClipTime(cnt - 1, 1);
                        }
                        else if (MarkIn >= start1 && MarkIn < end1)
                        {
                            return end1;
                        }
                    }
                }
                return -1;
            }
        }

        /// <summary>
        /// This mirrors SoftMarkInVis: it is hidden outside three- or four-point mode, when
        /// SoftMarkOut is -1, or once a real out mark is set.
        /// </summary>
        public bool SoftMarkOutVis
        {
            get
            {
                if (_smartEditingMode != SmartButtonModes.ThreeOrFourPoints)
                {
                    return false;
                }

                if (Math.Abs(SoftMarkOut + 1) < 0.00001 || (_markOutState && _markInState) || _markOutState)
                {
                    return false;
                }

                return true;
            }
        }

        #endregion

        #region Icons

        /// <summary>
        /// Each icon property chooses between a three- or four-point-mode geometry and the standard
        /// geometry from the application resources, keyed on IsThreeOrFourPointsMode.
        /// </summary>
        public Geometry MarkInIcon
        {
            get
            {
                if (IsThreeOrFourPointsMode)
                {
                    return (Geometry)Application.Current.Resources["Skin_SetThreeOrFourModeInMarker_Geometry"];
                }

                return (Geometry)Application.Current.Resources["Skin_SetInMarker_Geometry"];
            }
        }

        public Geometry ResetMarkInIcon
        {
            get
            {
                if (IsThreeOrFourPointsMode)
                {
                    return (Geometry)Application.Current.Resources["Skin_ResetThreeOrFourModeInMarker_Geometry"];
                }

                return (Geometry)Application.Current.Resources["Skin_ResetInMarker_Geometry"];
            }
        }

        public Geometry MarkOutIcon
        {
            get
            {
                if (IsThreeOrFourPointsMode)
                {
                    return (Geometry)Application.Current.Resources["Skin_SetThreeOrFourModeOutMarker_Geometry"];
                }

                return (Geometry)Application.Current.Resources["Skin_SetOutMarker_Geometry"];
            }
        }

        public Geometry ResetMarkOutIcon
        {
            get
            {
                if (IsThreeOrFourPointsMode)
                {
                    return (Geometry)Application.Current.Resources["Skin_ResetThreeOrFourModeOutMarker_Geometry"];
                }

                return (Geometry)Application.Current.Resources["Skin_ResetOutMarker_Geometry"];
            }
        }

        public Geometry RemoveMarkIcon
        {
            get
            {
                if (IsThreeOrFourPointsMode)
                {
                    return (Geometry)Application.Current.Resources["Skin02_RemoveThreeOrFourModeMarker_Geometry"];
                }

                return (Geometry)Application.Current.Resources["Skin02_RemoveMarker_Geometry"];
            }
        }

        #endregion

        public MarkInsertOptionsEnum InsertAlignOption
        {
            get { return _insertAlignOption; }
            set
            {
                if (_insertAlignOption != value)
                {
                    _insertAlignOption = value;
                    OnPropertyChanged("InsertAlignOption");
                }
            }
        }

        public bool IsMaskFeatureEnable
        {
            get { return _isMaskFeatureEnable; }
            set
            {
                if (_isMaskFeatureEnable != value)
                {
                    _isMaskFeatureEnable = value;
                    OnPropertyChanged("IsMaskFeatureEnable");
                }
            }
        }

        /// <summary>
        /// GetCurClip is called on every read so that _curClip is refreshed before it is returned.
        /// </summary>
        public EditActionParameterCurClipIndex CurClip
        {
            get
            {
                GetCurClip();
                return _curClip;
            }
        }

        #region IEditActions

        /// <summary>
        /// In magnetic mode, a time is snapped to the first main-track clip edge whose translated X
        /// position is less than 7 from the target's X. Each clip's start is tested before its end.
        /// For example, if the target maps to X=100 and a clip start maps to X=95, the clip start
        /// time is returned. Without a translate handler, outside magnetic mode, or without a main
        /// track, the value is returned unchanged.
        /// </summary>
        double GetAlignTime(double value)
        {
            if ((TranslateValueEvent == null) || !IsMagneticMode)
             return value;
            Point pDest = TranslateValueEvent.Invoke(value);
            Point p;
            const double delta = 7; // Allow align to tick
            uint trackIndex = Sequence.GetMainTrackIndex();
            // uint.MaxValue is the main-track index that means there is no main track, so there is
            // nothing to snap to.
            if (trackIndex == uint.MaxValue)
                return value;
            ITrack mainTrack = Sequence.GetTrack(trackIndex);
            uint cnt = mainTrack.GetClipCount();
            double _curTime = 0;
            for (uint i = 0; i < cnt; i++)
            {
                _curTime = mainTrack.GetClipTime(i, 0);
                p = TranslateValueEvent.Invoke(_curTime);
                if (Math.Abs(p.X - pDest.X) < delta)
                {
                    return _curTime;
                }
                _curTime = mainTrack.GetClipTime(i, 1);
                p = TranslateValueEvent.Invoke(_curTime);
                if (Math.Abs(p.X - pDest.X) < delta)
                {
                    return _curTime;
                }
            }
            return value;
        }

        /// <summary>
        /// arg1 is the new in time, arg2 is the new out time, and NaN leaves that mark as it is;
        /// arg3 also moves the scrubber to the mark and scrolls the view there. The mark-in is done
        /// first, so when both are given the out handling sees the already updated in mark. The
        /// final call pushes the result to the sequence.
        /// </summary>
        public void SetMarkInOut(double arg1, double arg2, bool arg3)
        {
            if (!double.IsNaN(arg1))
            {
                // The in mark is kept at least one frame before the timeline end. For example,
                // with TimelineEnd 10 and FrameLength 0.04, an in time of 12 becomes 9.96.
                MTime markIn = Math.Min(arg1, TimelineEnd - FrameLength);
                // When only the in mark is moved, an out mark that would sit less than a frame
                // after it is pushed to one frame after it.
                if (double.IsNaN(arg2) && ((MTime)MarkOut < markIn + FrameLength))
                {
                    MarkOut = markIn + FrameLength;
                }
                MarkIn = markIn.Align(FrameLength);

                if (arg3)
                {
                    IsScrubbing = true;
                    ScrubberTime = MarkIn;
                    // The in mark is read back from ScrubberTime because the scrubber setter may
                    // range the time, so the mark matches where the playhead actually landed.
                    MarkIn = ScrubberTime;

                    // force the playhead and the clip to center of the Scrubber                    
                    MoveView(ScrubberTime);
                    IsScrubbing = false;
                }
            }
            if (!double.IsNaN(arg2))
            {
                // The out mark is kept at least one frame after the timeline start. When only the
                // out mark is moved, an in mark closer than a frame is pulled back to one frame
                // before it.
                MTime markOut = Math.Max(arg2, TimelineStart + FrameLength);
                if (double.IsNaN(arg1) && ((MTime)MarkIn > markOut - FrameLength))
                {
                    MarkIn = markOut - FrameLength;
                }
                MarkOut = markOut.Align(FrameLength);

                if (arg3)
                {
                    IsScrubbing = true;
                    ScrubberTime = MarkOut;
                    MarkOut = ScrubberTime;

                    // force the playhead and the clip to center of the Scrubber                    
                    MoveView(ScrubberTime);
                    IsScrubbing = false;
                }
            }
            SetMarkInOutToSequence(arg3);
        }

        /// <summary>
        /// Placing a real in mark makes in-mark mode the active one and clears out-mark mode;
        /// SetMarkOut does the reverse.
        /// </summary>
        public void SetMarkIn(double markin)
        {
            MarkIn = markin;
            MarkInState = true;
            isMarkInMode = true;
            isMarkOutMode = false;
            IsMarkInOutMode = true;
        }

        public void SetMarkOut(double markOut)
        {
            MarkOut = markOut;
            MarkOutState = true;
            isMarkInMode = false;
            isMarkOutMode = true;
            IsMarkInOutMode = true;
        }

        #endregion

        #region ITimelineModel properties
        /// <summary>
        /// The timeline is made at least as long as the visible end, so a view scrolled or zoomed
        /// past the content still fits within TimelineEnd.
        /// </summary>
        protected override double GetTimelineEnd()
        {
            return Math.Max(base.GetTimelineEnd(), TimelineVisibleEnd);
        }

        /// <summary>
        /// Assigning each property its own value runs its setter again with the current value.
        /// IsTrimModeAllowed is set first, so those setters run with trim mode allowed.
        /// </summary>
        private void RangeVisibleTimes()
        {
            IsTrimModeAllowed = true;
            VisibleTimespan = VisibleTimespan;
            VisibleStartTime = VisibleStartTime;
            ScrubberTime = ScrubberTime;
        }

        #endregion

        #region ITimelineModel methods

        /// <summary>
        /// Public scroll calls center the position in the view.
        /// </summary>
        public void MoveView(MTime position)
        {
            MoveView(position, true);
        }

        /// <summary>
        /// ScrollView scrolls just enough to bring the scrubber in, placing it at the right edge
        /// instead of the center.
        /// </summary>
        public void ScrollView()
        {
            MoveView(ScrubberTime, false);
        }

        /// <summary>
        /// Positions that are unassigned or infinite are ignored. The view moves only when the
        /// position lies inside the timeline but outside the visible window. With a span of 20 and
        /// a position of 50, centering sets the visible start to 40, and the edge variant sets it
        /// to 30.
        /// </summary>
        protected void MoveView(MTime position, bool setToCenter)
        {
            if (!position.IsAssigned || (position >= MTime.PInfinity) || (position <= MTime.MInfinity))
            {
                return;
            }

            if (((position < TimelineEnd) && (position > (VisibleStartTime + VisibleTimespan))) ||
                ((position >= TimelineStart) && (position < VisibleStartTime)))
            {
                ScrollState = ViewChangeStates.ScrollingToEnding_Scubber;

                if (setToCenter)
                {
                    VisibleStartTime = position - VisibleTimespan / 2.0;
                }
                else
                {
                    VisibleStartTime = position - VisibleTimespan;
                }
            }
        }

        /// <summary>
        /// Scrubber times are clamped to [TimelineStart, TimelineEnd] before the base ranging, but
        /// only while a track structure exists. The ranged result is then copied to the markers'
        /// player position so markers follow the playhead.
        /// </summary>
        protected override double OnRangeScrubberTime(double value)
        {
            double resultTime = value;

            if (TrackStructure != null)
            {
                //Addded a min max check to limit the area to get clips from the Sequence to between 0->Creation Indicator
                resultTime = Math.Max(Math.Min(value, TimelineEnd), TimelineStart);
            }

            double updatedTime = base.OnRangeScrubberTime(resultTime);

            _markers.PlayerPos = new MTime(updatedTime);

            return updatedTime;
        }

        /// <summary>
        /// Scrubbing flags are set around the move so the time change is handled as a scrub, and
        /// the view is then centered on the new scrubber time.
        /// </summary>
        public void Scrub(MTime diffTime)
        {
            IsScrubbing = true;
            ScrubberTime = ScrubberTime + diffTime;

            MoveView(ScrubberTime);
            IsScrubbing = false;
        }

        #endregion

        #region overrides from SequenceModel

        /// <summary>
        /// After a nested editor closes, the view scrolls to the first selected clip and that clip
        /// becomes the exclusive selection. Tracks are scanned in index order and the search stops
        /// at the first hit.
        /// </summary>
        protected override void OnMyNestedEditorClosed(IEditorModel editor, ModelShuttingDownEventArgs e)
        {
            base.OnMyNestedEditorClosed(editor, e);

            //Move to the first selection in the timeline
            for (uint trackIndex = 0, trackCount = Sequence.GetTrackCount(); trackIndex < trackCount; trackIndex++)
            {
                uint clipIndex = GetFirstSelectedClipIndex(trackIndex);
                // uint.MaxValue is the clip index that means no clip on this track is selected.
                if (clipIndex != uint.MaxValue)
                {
                    ITrack track = Sequence.GetTrack(trackIndex);
                    MTime recIn = track.GetRecIn(clipIndex);
                    MoveView(recIn);
                    if (SelectionChanged != null)
                        SelectionChanged(SelectionType.Exclusive, trackIndex, recIn);
                    break;
                }
            }

            if (editor is IMontageTemplateEditorModel && (editor as IMontageTemplateEditorModel).Saved)
            {
                // Reopening a saved montage template is queued on the dispatcher, so it runs after
                // the current close handling has finished rather than inside it.
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                {
                    var model = (editor as IMontageTemplateEditorModel);
                    OpenEditor(model.TrackIndex, model.ClipIndex, null, "Movie");
                }));
            }

            if (editor is IMovieEditorModel)
            {
                // Closing a movie editor passes the nested sequence's original duration on to the
                // split-screen clip duration adjustment.
                AdjustSplitScreenClipDuration((editor as IMovieEditorModel).OrigionSequenceDuration);
            }
        }

        /// <summary>
        /// The story track, while the storyline is active, gets a storyline navigation model bound
        /// to the current document, sequence and edited object. Every other track gets a navigator
        /// that shares this timeline's navigator start and span.
        /// </summary>
        protected override IModel GetContextNavigationModel(uint trackIndex, uint clipIndex)
        {
            if (IsStorylineActive && Sequence.GetStoryTrackIndex() == trackIndex)
            {
                var storylineModel = ClassTypeImplementingInterface.CreateInstance<IStorylineNavigationModel>();
                storylineModel.Document = Document;
                storylineModel.Sequence = Sequence;
                storylineModel.SetActiveObject(ObjectsToEdit);

                SetMultiCameraSuquenceObjectId(ObjectsToEdit.ObjectID);

                return storylineModel;
            }
            INavigatorModel navigatorModel = ClassTypeImplementingInterface.CreateInstance<INavigatorModel>();
            navigatorModel.TimelineModel = this;
            navigatorModel.NavigatorStartTime = NavigatorStartTime;
            navigatorModel.NavigatorTimespan = NavigatorTimespan;

            return navigatorModel;
        }

        #endregion

        #region Implementation for ITimelineModel

        //Storyboard attributes

        public double NavigatorStartTime
        {
            get
            {
                return _navigatorStartTime;
            }
            set
            {
                if (_navigatorStartTime != value)
                {
                    _navigatorStartTime = value;
                    OnPropertyChanged("NavigatorStartTime");
                }
            }
        }

        /// <summary>
        /// The visible end is recomputed before the change is announced, so listeners already see
        /// the updated timeline length.
        /// </summary>
        public double NavigatorTimespan
        {
            get
            {
                return _navigatorTimeSpan;
            }
            set
            {
                if (_navigatorTimeSpan != value)
                {
                    _navigatorTimeSpan = value;
                    UpdateTimelineVisibleEnd();
                    OnPropertyChanged("NavigatorTimespan");
                }
            }
        }

        protected double TimelineVisibleEnd
        {
            get
            {
                return _timelineVisibleEnd;
            }
            set
            {
                if (_timelineVisibleEnd != value)
                {
                    _timelineVisibleEnd = value;
                    // We need timeline start. (end is ignored by SetTimelineStartEnd function).
                    SetTimelineStartEnd(TimelineStart, GetTimelineEnd());
                }
            }
        }

        /// <summary>
        /// The visible end is the larger of the navigator's end and the timeline view's end. For
        /// example, a navigator of 0+60 and a view of 30+40 give 70.
        /// </summary>
        private void UpdateTimelineVisibleEnd()
        {
            double navigatorVisibleEnd = NavigatorStartTime + NavigatorTimespan;
            double timelineVisibleEnd = VisibleStartTime + VisibleTimespan;
            TimelineVisibleEnd = Math.Max(navigatorVisibleEnd, timelineVisibleEnd);
        }

        /// <summary>
        /// Settings are restored from the sequence object's metadata into a bag built by
        /// CreateMetaDataBag, so the keys read here match the ones written by StoreMetadata. The
        /// visible range is set before the scrubber, and the scrubber is set inside the IsScrubbing
        /// flags.
        /// </summary>
        protected override void OnSequenceMetaDataRestore()
        {
            IObjectSnapshot snapshot = Document.GetObject(Sequence.ObjectId);
            if (snapshot != null)
            {
                string metadata = snapshot.GetMetadata(TIMELINEMETADATATAG);
                if (metadata != null)
                {
                    ValuePropertyBag metaDataBag = CreateMetaDataBag();
                    metaDataBag.XMLMerge(metadata);

                    VisibleStartTime = ((metaDataBag.GetProperty("VisibleStartTime") as ValuePropertyDouble) as ValueProperty<double>).Value;
                    VisibleTimespan = ((metaDataBag.GetProperty("VisibleTimespan") as ValuePropertyDouble) as ValueProperty<double>).Value;
                    IsScrubbing = true;
                    ScrubberTime = ((metaDataBag.GetProperty("ScrubberTime") as ValuePropertyDouble) as ValueProperty<double>).Value;
                    IsScrubbing = false;
                    IsMagneticToolMode = ((metaDataBag.GetProperty("IsMagneticToolMode") as ValuePropertyBool) as ValueProperty<bool>).Value;
                    IsVolumeKeyFrameMode = ((metaDataBag.GetProperty("IsVolumeKeyFrameMode") as ValuePropertyBool) as ValueProperty<bool>).Value;
                    IsAudioScrubbing = ((metaDataBag.GetProperty("IsAudioScrubbing") as ValuePropertyBool) as ValueProperty<bool>).Value;
                    IsDynamicTransitionToolMode = ((metaDataBag.GetProperty("IsDynamicTransitionToolMode") as ValuePropertyBool) as ValueProperty<bool>).Value;

                    // Template and split-screen documents always open in three- or four-point
                    // mode, whatever editing mode was saved.
                    if (IsEditingTemplateDocument())
                        SmartEditingMode = SmartButtonModes.ThreeOrFourPoints;
                    else
                        SmartEditingMode = (SmartButtonModes)(((metaDataBag.GetProperty("EditingMode") as ValuePropertyInt) as ValueProperty<int>).Value);

                    _AudioDuckingLastMasterTrack= ((metaDataBag.GetProperty("MasterTrackIndex") as ValuePropertyInt) as ValueProperty<int>).Value;

                    AudioDuckingDialog._duckingLevel = ((metaDataBag.GetProperty("DuckingLevel") as ValuePropertyInt) as ValueProperty<int>).Value;
                    AudioDuckingDialog._sensitivity = ((metaDataBag.GetProperty("Sensitivity") as ValuePropertyInt) as ValueProperty<int>).Value;
                    AudioDuckingDialog._Attack = ((metaDataBag.GetProperty("Attack") as ValuePropertyDouble) as ValueProperty<double>).Value;
                    AudioDuckingDialog._Decay = ((metaDataBag.GetProperty("Decay") as ValuePropertyDouble) as ValueProperty<double>).Value;
                    AudioDuckingDialog._StartShift = ((metaDataBag.GetProperty("StartShift") as ValuePropertyDouble) as ValueProperty<double>).Value;
                    AudioDuckingDialog._EndShift = ((metaDataBag.GetProperty("EndShift") as ValuePropertyDouble) as ValueProperty<double>).Value;
                    AudioDuckingDialog._IsApplyToSelectedClips = ((metaDataBag.GetProperty("IsApplyToSelectedClips") as ValuePropertyBool) as ValueProperty<bool>).Value;
                    _stopMotionImageDuration = ((metaDataBag.GetProperty("ImageDuration") as ValuePropertyInt) as ValueProperty<int>).Value;
                }
                else
                {
                    // Without saved metadata, defaults apply: magnetic mode on, a view of 0 to
                    // 120, the minimum timeline length and the scrubber at 0.
                    IsMagneticToolMode = true;
                    IsAudioScrubbing = false;
                    IsDynamicTransitionToolMode = false;
                    VisibleStartTime = 0.0;
                    VisibleTimespan = 120.0;
                    TimelineVisibleEnd = SequenceModel.MinTimelineLength;
                    IsScrubbing = true;
                    ScrubberTime = 0.0;
                    IsScrubbing = false;

                    if (IsEditingTemplateDocument())
                        SmartEditingMode = SmartButtonModes.ThreeOrFourPoints;
                }
            }

            //before update marker need to restore player position first
            Marker_Update();    // markers need to be updated after restoring visibletimespan
        }

        /// <summary>
        /// The saved structure is a root bag named by TIMELINEMETADATATAG that holds three child
        /// bags: view and tool-mode values, audio ducking settings, and stop-motion settings.
        /// Values come from the current model state and from static fields on the ducking dialog.
        /// The export settings entry is added as an empty string.
        /// </summary>
        ValuePropertyBag CreateMetaDataBag()
        {
            var timePropSave = new ValuePropertyDouble("ScrubberTime", "", 0, double.MaxValue, 0, 0.01, true, true)
            {
                Value = ScrubberTime
            };

            var visibleStartTimePropSave = new ValuePropertyDouble("VisibleStartTime", "", 0, double.MaxValue, 0, 0.01, true, true)
            {
                Value = VisibleStartTime
            };

            var visibleTimespanPropSave = new ValuePropertyDouble("VisibleTimespan", "", 0, double.MaxValue, 0, 0.01, true, true)
            {
                Value = VisibleTimespan
            };

            var magneticToolModePropSave = new ValuePropertyBool("IsMagneticToolMode", "", false, true, true)
            {
                Value = IsMagneticToolMode
            };

            var volumeKeyFrameModePropSave = new ValuePropertyBool("IsVolumeKeyFrameMode", "", false, true, true)
            {
                Value = IsVolumeKeyFrameMode
            };

            var audioScrubModePropSave = new ValuePropertyBool("IsAudioScrubbing", "", false, true, true)
            {
                Value = IsAudioScrubbing
            };

            var dynamicTransitionToolModePropSave = new ValuePropertyBool("IsDynamicTransitionToolMode", "", false, true, true)
            {
                Value = IsDynamicTransitionToolMode
            };

            // The editing mode is stored as an int limited to 0..3 and is cast back to
            // SmartButtonModes on restore.
            var editingModePropSave = new ValuePropertyInt("EditingMode", "", 0, 3, 0)
            {
                Value = (int)SmartEditingMode
            };

            var exportSettingsPropSave = new ValuePropertyString("ExportSettings", "Export Settings", "Hint", string.Empty, false, true, false, false);

            //0:timeline exit time
            var metaDataBag = new ValuePropertyBag("TimelineModel");
            metaDataBag.AddProperty(timePropSave);

            //1:when visible time span
            metaDataBag.AddProperty(visibleStartTimePropSave);

            //2:visible range
            metaDataBag.AddProperty(visibleTimespanPropSave);

            //3:export settings will be added when apply export setting.
            metaDataBag.AddProperty(exportSettingsPropSave);

            //4:Magnetic Tool Mode state
            metaDataBag.AddProperty(magneticToolModePropSave);

            //5:VolumeKeyFrame Mode state
            metaDataBag.AddProperty(volumeKeyFrameModePropSave);

            //6:Audio Scrub Mode state
            metaDataBag.AddProperty(audioScrubModePropSave);

            //7:Dynamic Transition Tool Mode state
            metaDataBag.AddProperty(dynamicTransitionToolModePropSave);

            //8:3 Point/4 Point Edit Mode
            metaDataBag.AddProperty(editingModePropSave);

            //9:AudioDucking setting
            var AudioDucking = new ValuePropertyBag("AudioDucking");
            var MasterTrackIndex = new ValuePropertyInt("MasterTrackIndex", -1, int.MaxValue, _AudioDuckingLastMasterTrack);
            AudioDucking.AddProperty(MasterTrackIndex);

            var DuckingLevel = new ValuePropertyInt("DuckingLevel", -1, int.MaxValue, AudioDuckingDialog._duckingLevel);
            AudioDucking.AddProperty(DuckingLevel);
            var Sensitivity = new ValuePropertyInt("Sensitivity", -1, int.MaxValue, AudioDuckingDialog._sensitivity);
            AudioDucking.AddProperty(Sensitivity);
            var Attack = new ValuePropertyDouble("Attack", string.Empty, 0, 6, 1, true, true) { Value = AudioDuckingDialog._Attack };
            AudioDucking.AddProperty(Attack);
            var Decay = new ValuePropertyDouble("Decay", string.Empty, 0, 6, 1, true, true) { Value = AudioDuckingDialog._Decay };
            AudioDucking.AddProperty(Decay);
            var StartShift = new ValuePropertyDouble("StartShift", string.Empty, -1, 1, 0.0, true, true) { Value = AudioDuckingDialog._StartShift };
            AudioDucking.AddProperty(StartShift);
            var EndShift = new ValuePropertyDouble("EndShift", string.Empty, -1, 1, 0.0, true, true) { Value = AudioDuckingDialog._EndShift };
            AudioDucking.AddProperty(EndShift);
            var IsApplyToSelectedClips = new ValuePropertyBool("IsApplyToSelectedClips", string.Empty, true, true, true) { Value = AudioDuckingDialog._IsApplyToSelectedClips };
            AudioDucking.AddProperty(IsApplyToSelectedClips);

            //10:StopMotion image duration
            var StopMotionSettings = new ValuePropertyBag("StopMotionSettings");
            var imagedurationprop = new ValuePropertyInt("ImageDuration", -1, int.MaxValue, _stopMotionImageDuration);
            StopMotionSettings.AddProperty(imagedurationprop);

            var root = new ValuePropertyBag(TIMELINEMETADATATAG);
            root.Add(metaDataBag);
            root.Add(AudioDucking);
            root.Add(StopMotionSettings);
            return root;
        }

        /// <summary>
        /// Split-screen projects count as templates outright. Any other document is looked up in
        /// the asset database by file name, and it counts as a template only when its asset type id
        /// matches the project template type. A missing asset object or type registry gives false.
        /// </summary>
        private bool IsEditingTemplateDocument()
        {
            if (SequenceHelper.IsEditSplitScreenProject(Sequence))
                return true;

            var query = PublicInterface.Get<PinnacleServices.AssetDb.IAssetDbQuery>();
            var subClipPattern = new PinnacleServices.AssetDb.DbFileRecordKeyPattern(Document.FileName);
            uint assetRecord;
            query.FindRecord(subClipPattern, out assetRecord);
            var assetObj = query.GetDbObject(assetRecord);
            var typeRegistry = PublicInterface.Get<PinnacleServices.AssetDb.IAssetTypeRegistry>();
            return (assetObj != null && typeRegistry != null && assetObj.Record.AssetType == typeRegistry.GetTypeIdByName(ProjectFileTypes.ProjectTemplateAssetName));
        }


        public void SequenceMetaDataStore()
        {
            StoreMetadata(Sequence);
        }

        /// <summary>
        /// The bag's XML tree is wrapped in a set-metadata command aimed at the given sequence's
        /// object and run through CommandSequence. Any exception thrown by Execute is caught and
        /// discarded, so a failed store does not reach the caller.
        /// </summary>
        public void StoreMetadata(ISequence sequence)
        {
            ValuePropertyBag metaDataBag = CreateMetaDataBag();
            IObjectSetMetadataCommand metaData = CreateCommand<IObjectSetMetadataCommand>();
            metaData.Metadata = metaDataBag.XMLValueTree;
            metaData.SetObject(sequence.ObjectId);

            ResDebug.wPrintf(RD.User, RD.EditAction, "TimelineModel::StoreMetadata(" + metaDataBag.XMLValueTree + ")\n");
            try
            {
                CommandSequence.Execute(metaData);
            }
            catch { }
        }

        #endregion

        public bool ResolutionEditMode
        {
            get
            {
                return _resolutionEditMode;
            }
            set
            {
                if (value != _resolutionEditMode)
                {
                    _resolutionEditMode = value;
                    OnPropertyChanged("ResolutionEditMode");
                }
            }
        }

        /// <summary>
        /// Listeners must act on the first notification. Any read after the setter returns gives
        /// -1.
        /// </summary>
        public int ScrollToTrackIndex
        {
            get
            {
                return _scrollToTrackIndex;
            }
            set
            {
                // scroll to command
                // reset, so scrolling to same track multiple times works as well
                _scrollToTrackIndex = value;
                OnPropertyChanged("ScrollToTrackIndex");
                _scrollToTrackIndex = -1;
                OnPropertyChanged("ScrollToTrackIndex");
            }
        }

        /// <summary>
        /// If not empty this string is shown in the timeline as a Tooltip
        /// used for Trim mode when dragging an edit to show the mode and parameters
        /// </summary>
        public string ToolTipTrackInfo
        {
            get
            {
                return _toolTipTrackInfo;
            } 
            // The change is announced on every set, even when the text is the same.
            set
            {
                _toolTipTrackInfo = value;
                OnPropertyChanged("ToolTipTrackInfo");
            }
        }
    }
}
