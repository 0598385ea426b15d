/*
 * Holds the timing, transition, mark and media-format state of the timeline media editor model,
 * along with the keyframe drag and keyframe query hooks. Most setters store a value only when it
 * differs and then raise PropertyChanged, so bound views refresh once per real change. Position
 * also snaps the value to the frame grid and moves the playhead only while the model is active and
 * not updating. Dragging runs in three steps: GetDragParameter captures the selection as times
 * relative to the visible start, Thumb_DragDelta snaps the dragged time in magnetic mode, and
 * SyncDisplayKeyframe moves the selected keyframe items on screen. Shutdown detaches the handlers
 * this model holds on the document, the effect editors, the transport, the render loop and the
 * markers.
 */
namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents {
    using System;
    using System.Linq;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Threading;
    using System.Collections;
    using System.Xml.Serialization;
    using System.IO;
    using System.Reflection;
    using Braveren.TaltaNia;
    using Braveren.TaltaNia.AssetDb;
    using Braveren.AppFramework;
    using Braveren.AppFramework.WPF;
    using Braveren.RenroTia.Api;
    using Braveren.RenroTia.ElromexTools;
    using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
    using Braveren.RenroTia.EditorComponents.Util;

    public partial class TimelineMediaEditorModel : EditorModel, Braveren.RenroTia.Api.IMediaEditorKeyframeContentModel, Braveren.RenroTia.Api.IMediaEditorKeyframeMunipulatorContorl, Braveren.RenroTia.Api.IMediaEditorKeyframeGroupContentModel {
        /// <summary>
        /// Only forwards to UnSelectAllKeyframeControl and raises no notification of its own.
        /// </summary>
        public void ClearKeyframeSelect() {
            this.UnSelectAllKeyframeControl();
        }
        public double VisibleStartTime {
            get {
                return _visibleStartTime;
            }
            set {
                // Also notifies VisibleStartTimeInClip and MarkVisibleStartTime, so bindings on
                // those names re-query whenever the visible start moves, even though they have no
                // setter here.
                if (_visibleStartTime != value) {
                    _visibleStartTime = value;

                    OnPropertyChanged("VisibleStartTime");
                    OnPropertyChanged("VisibleStartTimeInClip");
                    OnPropertyChanged("MarkVisibleStartTime");
                }
            }
        }
        public double VisibleTimespan {
            get {
                return _VisibleTimespan;
            }
            set {
                if (_VisibleTimespan != value) {
                    _VisibleTimespan = value;
                    OnPropertyChanged("VisibleTimespan");
                }
            }
        }
        /// <summary>
        /// Unlike its neighbours, this flag raises no PropertyChanged, so nothing bound to it is
        /// told when it flips; readers must query it.
        /// </summary>
        public bool PauseRefreshTime {
            get { return _pauseRefreshTime; }
            set { _pauseRefreshTime = value; }
        }
        public double Position {
            get {
                return _position;
            }
            set {
                // The value is aligned to FrameLength before any comparison. With the fixed 0.04
                // fallback, for example, a requested time between two grid points lands on a
                // multiple of 0.04. This means sub-frame jitter from scrubbing does not trigger a
                // new seek.
                value = new MTime(value).Align(this.FrameLength);
                // An assignment is silently dropped when the model is inactive, while _isUpdate is
                // true, or when the aligned value equals the current position. No PropertyChanged
                // is raised from this setter.
                if (IsActive) {
                    if ((_isUpdate == false) && (_position != value)) {
                        // The order matters: the timeline position is applied first, then mapped
                        // to the speed position. The audio level is refreshed after that, and the
                        // colour grading preview is turned off last.
                        SetPosition(value);

                        TimelinePositionToSpeedPosition();

                        this.SetAudioLevelValue();
                        this.IsShowColorGradingPreview = false;
                    }
                }
            }
        }
        public bool IsScrubbing {
            get { return _isScrubbing; }
            set {
                if (_isScrubbing != value) {
                    _isScrubbing = value;
                    OnPropertyChanged("IsScrubbing");
                }
            }
        }
        /// <summary>
        /// Derived from the record points, for example recIn 2.0 and recOut 5.5 give 3.5. It raises
        /// no notification of its own, so it changes only alongside whatever updates _recIn and
        /// _recOut.
        /// </summary>
        public double Duration {
            get {
                return _recOut - _recIn;
            }
        }
        public double TransitionWaveStartTime {
            get {
                return _transitionWaveStartTime;
            }
            set {
                if (_transitionWaveStartTime != value) {
                    _transitionWaveStartTime = value;
                    OnPropertyChanged("TransitionWaveStartTime");
                }
            }
        }
        /// <summary>
        /// The pre-clip, next-clip and CT transition values below are plain stored numbers. Nothing
        /// in these setters derives one from another or from the track, so callers must keep them
        /// mutually consistent.
        /// </summary>
        public double TransitionPreClipDuration {
            get { return _TransitionPreClipDuration; }
            set {
                if (_TransitionPreClipDuration != value) {
                    _TransitionPreClipDuration = value;
                    OnPropertyChanged("TransitionPreClipDuration");
                }
            }
        }
        public double TransitionPreClipRecIn {
            get { return _TransitionPreClipRecIn; }
            set {
                if (_TransitionPreClipRecIn != value) {
                    _TransitionPreClipRecIn = value;
                    OnPropertyChanged("TransitionPreClipRecIn");
                }
            }
        }
        public double TransitionPreClipRecOut {
            get { return _TransitionPreClipRecOut; }
            set {
                if (_TransitionPreClipRecOut != value) {
                    _TransitionPreClipRecOut = value;
                    OnPropertyChanged("TransitionPreClipRecOut");
                }
            }
        }
        public double TransitionPreClipTransitionStartTime {
            get { return _TransitionPreClipTransitionStartTime; }
            set {
                if (_TransitionPreClipTransitionStartTime != value) {
                    _TransitionPreClipTransitionStartTime = value;
                    OnPropertyChanged("TransitionPreClipTransitionStartTime");
                }
            }
        }
        public double TransitionPreClipStillStartOrEndMoment {
            get {
                return _TransitionPreClipStillStartOrEndMoment;
            }
            set {
                if (_TransitionPreClipStillStartOrEndMoment != value) {
                    _TransitionPreClipStillStartOrEndMoment = value;
                    OnPropertyChanged("TransitionPreClipStillStartOrEndMoment");
                }
            }
        }
        public double TransitionThumbDuration {
            get { return _TransitionThumbDuration; }
            set {
                if (_TransitionThumbDuration != value) {
                    _TransitionThumbDuration = value;
                    OnPropertyChanged("TransitionThumbDuration");
                }
            }
        }

        public double TransitionIn {
            get { return _TransitionIn; }
            set {
                if (_TransitionIn != value) {
                    _TransitionIn = value;
                    OnPropertyChanged("TransitionIn");
                }
            }
        }

        public double TransitionOut {
            get { return _TransitionOut; }
            set {
                if (_TransitionOut != value) {
                    _TransitionOut = value;
                    OnPropertyChanged("TransitionOut");
                }
            }
        }

        public double TransitionNextClipDuration {
            get { return _TransitionNextClipDuration; }
            set {
                if (_TransitionNextClipDuration != value) {
                    _TransitionNextClipDuration = value;
                    OnPropertyChanged("TransitionNextClipDuration");
                }
            }
        }
        public double TransitionNextClipRecIn {
            get { return _TransitionNextClipRecIn; }
            set {
                if (_TransitionNextClipRecIn != value) {
                    _TransitionNextClipRecIn = value;
                    OnPropertyChanged("TransitionNextClipRecIn");
                }
            }
        }
        public double TransitionNextClipRecOut {
            get { return _TransitionNextClipRecOut; }
            set {
                if (_TransitionNextClipRecOut != value) {
                    _TransitionNextClipRecOut = value;
                    OnPropertyChanged("TransitionNextClipRecOut");
                }
            }
        }
        public double TransitionNextClipTransitionEndTime {
            get { return _TransitionNextClipTransitionEndTime; }
            set {
                if (_TransitionNextClipTransitionEndTime != value) {
                    _TransitionNextClipTransitionEndTime = value;
                    OnPropertyChanged("TransitionNextClipTransitionEndTime");
                }
            }
        }
        public double TransitionNextClipStillStartOrEndMoment {
            get { return _TransitionNextClipStillStartOrEndMoment; }
            set {
                if (_TransitionNextClipStillStartOrEndMoment != value) {
                    _TransitionNextClipStillStartOrEndMoment = value;
                    OnPropertyChanged("TransitionNextClipStillStartOrEndMoment");
                }
            }
        }
        public double TransitionCTDuration {
            get { return _TransitionCTDuration; }
            set {
                if (_TransitionCTDuration != value) {
                    _TransitionCTDuration = value;
                    OnPropertyChanged("TransitionCTDuration");
                }
            }
        }
        public double TransitionCTIn {
            get { return _TransitionCTIn; }
            set {
                if (_TransitionCTIn != value) {
                    _TransitionCTIn = value;
                    OnPropertyChanged("TransitionCTIn");
                }
            }
        }
        public int CurrentTransitionAlignmentIndex {
            get {
                return _CurrentTransitionAlignmentIndex;
            }
            set {
                // OnSetAlignment runs only on a real index change, after the notification.
                // Assigning the current index again does not reapply the alignment.
                if (_CurrentTransitionAlignmentIndex != value) {
                    _CurrentTransitionAlignmentIndex = value;
                    OnPropertyChanged("CurrentTransitionAlignmentIndex");
                    OnSetAlignment();
                }
            }
        }

        /// <summary>
        /// Is true only when a track exists, the edited effect is TransitionIn, the transition
        /// query on _clipIndex succeeds, and the clip is linked on the tested side. IsEditTransIn
        /// picks that side: the incoming transition with the previous-clip link, otherwise the
        /// outgoing transition with the next-clip link. The ref outputs are discarded; only the
        /// query's success matters. Being computed, it raises no notification when its inputs
        /// change.
        /// </summary>
        public bool IsAlignmentComboBoxEnable {
            get {
                if (_track != null) {
                    double temp1 = 0, temp2 = 0, temp3 = 0;
                    bool temp = false;
                    if (CurEditEffect == CurEditEffectType.TransitionIn) {
                        if (IsEditTransIn) {
                            if (_track.GetClipTransitionIn(_clipIndex, ref temp1, ref temp2, ref temp3, ref temp)) {
                                return IsClipPreLinked() ? true : false;
                            }
                        }
                        else {
                            if (_track.GetClipTransitionOut(_clipIndex, ref temp1, ref temp2, ref temp3, ref temp)) {
                                return IsClipNextLinked() ? true : false;
                            }
                        }
                    }
                }
                return false;
            }
        }

        public double RecIn {
            get { return _recIn; }
        }
        public double RecOut {
            get { return _recOut; }
        }
        public double RangeEnd {
            get {
                // Pan and zoom may reach the record-out point itself, while every other mode stops
                // one frame earlier. For example, recOut 10.0 with a 0.04 frame length gives 9.96.
                return CurEditEffect == CurEditEffectType.PanAndZoom ? _recOut : _recOut - this.FrameLength;
            }
        }
        public MTime MarkInClipRel {
            get {
                // Converts the absolute mark time into a position relative to the clip through
                // GetPosInClip. MarkOutClipRel does the same for the out mark.
                return GetPosInClip(new MTime(MarkIn));
            }
        }
        public double MarkIn {
            get {
                return _markIn;
            }
        }
        public MTime MarkOutClipRel {
            get {
                return GetPosInClip(new MTime(MarkOut));
            }
        }
        public double MarkOut {
            get {
                return _markOut;
            }
        }

        /// <summary>
        /// The clip is split into three consecutive spans at _fadeIn and _fadeOut. For example,
        /// recIn 0, fadeIn 1, fadeOut 4 and recOut 5 give intro 1, emphasis 3 and extro 1, which
        /// sum to Duration. Nothing here clamps the values, so a fade point outside the record
        /// range produces a negative span.
        /// </summary>
        public double IntroStartTime {
            get { return _recIn; }
        }
        public double IntroDuration {
            get { return _fadeIn - _recIn; }
        }
        public double EmphasisStartTime {
            get { return _fadeIn; }
        }
        public double EmphasisDuration {
            get { return _fadeOut - _fadeIn; }
        }
        public double ExtroStartTime {
            get { return _fadeOut; }
        }
        public double ExtroDuration {
            get { return _recOut - _fadeOut; }
        }
        public VideoFormat VideoFormat {
            get {
                // Without a sequence this returns a default-constructed format, and the success
                // flag of GetVideoFormat is not checked here.
                VideoFormat fmt = new VideoFormat();

                if (_seq != null) {
                    _seq.GetVideoFormat(out fmt);
                }

                return fmt;
            }
            // The assigned value is never stored. Setting this property only acts as a refresh
            // trigger: when active with a sequence it reloads the selected clip and the editor. It
            // then always notifies both VideoFormat and FrameLength, because FrameLength is read
            // from the same format.
            set {
                if (this.IsActive) {
                    if (_seq != null) {
                        bool temp;
                        RefreshCurSelectClip(out temp);
                        RefreshEditor(false);
                    }
                }
                OnPropertyChanged("VideoFormat");
                OnPropertyChanged("FrameLength");
            }
        }
        public double FrameLength {
            get {
                VideoFormat fmt = new VideoFormat();

                // Falls back to the fixed 0.04 when there is no sequence or the format query
                // reports failure, so callers that divide by or align to this value never see zero
                // from that path.
                if (_seq == null || !_seq.GetVideoFormat(out fmt))
                    return 0.04;
                
                return (double)fmt.FrameLength;
            }
        }
        public double FrameRate {
            get {
                // This is the reciprocal of the frame length, so 0.04 gives 25. A zero frame
                // length returns the constant 0.04 instead of dividing by zero.
                if (this.FrameLength != 0)
                    return 1 / this.FrameLength;
                else
                    return 0.04;
            }
        }
        public string FileName {
            get {
                // Returns an empty string unless the database object carries a DbFileRecord, so
                // non-file records never raise a null or cast error here.
                if ((_dbObj == null) ||
                    _dbObj.Record == null ||
                    !(_dbObj.Record is DbFileRecord))
                    return string.Empty;
                return (_dbObj.Record as DbFileRecord).FileName;
            }
        }

        public MTime TransitionDuration {
            get {
                // Only transition editing has a duration; every other mode, and a missing track,
                // yields zero.
                if (_curEditEffect != CurEditEffectType.TransitionIn && _curEditEffect != CurEditEffectType.TransitionOut) {
                    return 0;
                }
                if (_track == null) {
                    return 0;
                }
                double temp1 = 0, temp2 = 0;
                double duration = 0;
                bool temp = false;
                // Only the TransitionIn mode reaches a query. IsEditTransIn chooses between the
                // clip's incoming and outgoing transition. A failed query gives zero, and a
                // successful one is aligned to the frame grid. Any other mode falls through to the
                // final zero.
                if (this.CurEditEffect == CurEditEffectType.TransitionIn) {
                    if (IsEditTransIn) {
                        if (!_track.GetClipTransitionIn(_clipIndex,ref temp1, ref temp2,
                                                         ref duration, ref  temp)) {
                            return 0;
                        }
                        return new MTime( duration ).Align( FrameLength);
                    }
                    else {
                        if (!_track.GetClipTransitionOut(_clipIndex, ref temp1, ref temp2,
                                           ref duration, ref  temp)) {
                            return 0;
                        }
                        return new MTime(duration).Align(FrameLength);
                    }
                }
                return 0;
            }
        }
        public bool IsEditedCorrectionActive {
            get {
                // The current effect is looked up among corrections first and only then among
                // property overrides. If it is in neither list, the result is false.
                // CurrentEffectModel must be set, because both paths read its effect.
                bool isCorrection = (_effects.GetIndex_Correction(EffectCategories, CurrentEffectModel.TheEffect) != -1);
                if (isCorrection) {
                    return _effects.IsActive_Correction(EffectCategories, CurrentEffectModel.TheEffect);
                }
                else {
                    bool isPropertyOECorection = (_effects.GetIndex_PropertyOverrides(EffectCategories, CurrentEffectModel.TheEffect) != -1);
                    if (isPropertyOECorection) {
                       return  _effects.IsActive_PropertyOverrides(EffectCategories, CurrentEffectModel.TheEffect);
                    }
                }
                return false;
            }
            set {
                // Compares against the getter so that an unchanged value neither reactivates nor
                // notifies. The setter uses the same correction lookup, and any effect not found
                // there is activated through the property-override call.
                if (value != IsEditedCorrectionActive) {
                    bool isCorrection = (_effects.GetIndex_Correction(EffectCategories, CurrentEffectModel.TheEffect) != -1);

                    if (isCorrection) {
                        _effects.Activate_Correction(EffectCategories, CurrentEffectModel.TheEffect, value);
                    }
                    else {
                        _effects.Activate_PropertyOverrides(EffectCategories, CurrentEffectModel.TheEffect, value);
                    }

                    OnPropertyChanged("IsEditedCorrectionActive");
                }
            }
        }
        public bool IsVideo {
            get {
                bool isVideo = false;
                if (_source != null) {
                    ICategories icat = _source.As<ICategories>();
                    if (icat != null) {
                        IBaseClip ibc = _source.As<IBaseClip>();
                        // Requires both the video category bit and a finite clip duration. A
                        // source whose clip duration is infinite therefore never counts as video,
                        // and a source missing either interface yields false.
                        isVideo = (((int)icat.Categories & (int)SourceCategories.Video) != 0) && (ibc != null && !ibc.ClipDuration.IsInfinity);
                    }
                }
                return isVideo;
            }
        }
        public bool HasAudio {
            get {
                bool isAudio = false;
                if (_source != null) {
                    ICategories icat = _source.As<ICategories>();
                    if (icat != null) {
                        IBaseClip ibc = _source.As<IBaseClip>();
                        // Uses the same rule as IsVideo but tests the audio category bit, so an
                        // infinite-duration source has no audio here either.
                        isAudio = (((int)icat.Categories & (int)SourceCategories.Audio) != 0) && (ibc != null && !ibc.ClipDuration.IsInfinity);
                    }
                }
                return isAudio;
            }
        }
        public AudioSourceInfo AudioSourceInfo {
            get {
                AudioSourceInfo asi;

                // The info is queried at time zero. Without a source, a default-constructed
                // AudioSourceInfo is returned.
                asi = new AudioSourceInfo();
                if (_source != null) {
                    _source.GetAudioSourceInfo(new MTime(0), out asi);
                }

                return asi;
            }
        }
        public AudioMeterLevels AudioLevels {
            get { return _AudioLevels; }
            set {
                // There is no equality check, so every assignment notifies. This keeps meter
                // bindings repainting even when the same object is reassigned.
                _AudioLevels = value;
                OnPropertyChanged("AudioLevels");
            }
        }
        public IWaveData WavData {
            get { return _WavData; }
            set {
                _WavData = value;
                // The wave data is pushed to the correction editor's noise profile model before
                // notifying. CorrectionEffectEditor must therefore exist whenever this is set.
                CorrectionEffectEditor.NoiseProfileModel.WavData = value;
                OnPropertyChanged("WavData");
            }
        }
        public AudioMeterLevels Spectrum {
            get { return _Spectrum; }
            set {
                _Spectrum = value;
                OnPropertyChanged("Spectrum");
            }
        }

        public bool IsDualMode {
            get { return _isDualMode; }
            set {
                if (_isDualMode != value) {
                    _isDualMode = value;
                    OnPropertyChanged("IsDualMode");
                }
            }
        }

        //Property Option -> 바뀐 프로퍼티 정보 
        public ValuePropertyBase LastChangedValueProperty { get { return _lastChangedValueProperty; } set { if (value != _lastChangedValueProperty) { _lastChangedValueProperty = value; } } }
        /// <summary>
        /// Like LastChangedValueProperty, these two are stored without any PropertyChanged. The
        /// equality checks only skip redundant writes.
        /// </summary>
        public double LastChangedPosition { get { return _lastChangedPosition; } set { if (value != _lastChangedPosition) { _lastChangedPosition = value; } } }
        public bool NeedSelectChangedKeyframe { get { return _needSelectChangedKeyframe; } set { if (value != _needSelectChangedKeyframe) { _needSelectChangedKeyframe = value; } } }

        /// <summary>
        /// Snaps the dragged time onto the start time of a nearby TimelineItem whose content type
        /// is named Path, but only in magnetic mode. Time is converted to x as (t -
        /// VisibleStartTime) / VisibleTimespan * ActualWidth. For example, a visible start of 10, a
        /// span of 20 and a width of 400 put t = 15 at x = 100. If no item qualifies, or dtime is
        /// zero, time is left unchanged.
        /// </summary>
        public void Thumb_DragDelta(object panel, double dtime, Point pt, ref double time) {
            TimelinePanel timePanel = panel as TimelinePanel;
            if (timePanel == null)
                return;
            if (this.TimelineModel != null && this.TimelineModel.IsMagneticMode) {
                // When moving right, the pointer must lie within 5 pixels to the right of an item.
                // Among several candidates, the one with the largest x, the closest behind the
                // pointer, wins because xPosition starts at 0 and only grows.
                if (dtime > 0) {
                    double xPosition = 0;
                    foreach (var child in timePanel.Children) {
                        if (child is TimelineItem) {
                            TimelineItem item = (TimelineItem)child;
                            if (item.Content.GetType().Name == "Path") {
                                double t = (double)item.GetValue(TimelinePanel.StartTimeProperty);
                                double x = ((t - timePanel.VisibleStartTime) / timePanel.VisibleTimespan) * timePanel.ActualWidth;

                                // Continuing the example, a pointer at x = 103 qualifies for the
                                // item at x = 100 (distance 3, pointer to its right), so time
                                // becomes 15.
                                if (Math.Abs(pt.X - x) < 5 && pt.X > x && x > xPosition) {
                                    time = t;
                                    xPosition = x;
                                }
                            }
                        }
                    }
                    return;
                }
                else if (dtime < 0) {
                    // When moving left, the search mirrors the rightward case. xPosition starts at
                    // the panel width so any visible item can qualify, and the smallest x just
                    // ahead of the pointer wins.
                    double xPosition = timePanel.ActualWidth;
                    foreach (var child in timePanel.Children) {
                        if (child is TimelineItem) {
                            TimelineItem item = (TimelineItem)child;
                            if (item.Content.GetType().Name == "Path") {
                                double t = (double)item.GetValue(TimelinePanel.StartTimeProperty);
                                double x = ((t - timePanel.VisibleStartTime) / timePanel.VisibleTimespan) * timePanel.ActualWidth;

                                if (Math.Abs(pt.X - x) < 5 && pt.X < x && x < xPosition) {
                                    time = t;
                                    xPosition = x;
                                }
                            }
                        }
                    }
                    return;
                }
            }
        }
        /// <summary>
        /// Turns the selection rectangle's screen corners into panel x values and then into times.
        /// PointFromScreen needs the panel to be connected to a presentation source, otherwise WPF
        /// throws. The corners are converted even when they end up unused.
        /// </summary>
        public object GetDragParameter(double startTime, double time, double visibleStartTime, object timelinePanel) {
            TimelinePanel pnl = timelinePanel as TimelinePanel;
            if (pnl == null)
                return null;
            double tl = pnl.PointFromScreen(SelectKeyframeRect.TopLeft).X;
            tl = pnl.GetTimeFromX(tl, pnl.ActualWidth);
            double br = pnl.PointFromScreen(SelectKeyframeRect.BottomRight).X;
            br = pnl.GetTimeFromX(br, pnl.ActualWidth);
            IList<TimelineKeyframeControl> keyframes = SelectKeyframeControl;
            var param = new DragKeyframeParameter() {
                DragTime = startTime,
                SelectFromTime = keyframes.Count == 0 ? time - VisibleStartTime : tl - VisibleStartTime,
                SelectToTime = keyframes.Count == 0 ? time - VisibleStartTime : br - VisibleStartTime,
                DragVisibleStartTime = visibleStartTime,
            };
            return param;
        }
        /// <summary>
        /// Moves only the on-screen items of selected keyframes; no keyframe data is changed here.
        /// Each selected control's DataContext is expected to be an ExtendedParameterValueProperty.
        /// </summary>
        public void SyncDisplayKeyframe(double shift, object P, double lockTime) {
            DragKeyframeParameter param = P as DragKeyframeParameter;
            if (param == null)
                return;
            IList<TimelineKeyframeControl> keyframes = SelectKeyframeControl;
            if (keyframes == null || keyframes.Count == 0)
                return;
            for (int i = 0; i < keyframes.Count; i++) {
                ExtendedParameterValueProperty values = keyframes[i].DataContext as ExtendedParameterValueProperty;
                if (values.Keyframes != null) {
                    var ctrl = keyframes[i].timelinePanel;
                    // idx walks each keyframe followed by its anchor points, which assumes the
                    // panel's children are in exactly that flattened order. It starts at -1 and is
                    // incremented before use, so the first keyframe maps to child 0.
                    int idx = -1;
                    for (int k = 0; k < values.Keyframes.Count; k++) {
                        idx++;
                        if (values.IsKeyframeSelected(idx)) {
                            var item = ctrl.Children[idx] as TimelineItem;
                            // The new start is the keyframe time plus lockTime, plus the drag
                            // shift, plus RecIn, which moves a clip-relative key onto the
                            // timeline. For example, key 1.0, lockTime 0, shift 0.5 and RecIn 10
                            // give 11.5.
                            item.SetValue(TimelinePanel.StartTimeProperty, (double)(values.Keyframes[k].key.Time + (MTime)lockTime + (MTime)shift + RecIn));
                        }
                        if (values.Keyframes[k].AnchorPoints != null) {
                            foreach (var anchor in values.Keyframes[k].AnchorPoints) {
                                idx++;
                                if (values.IsKeyframeSelected(idx)) {
                                    var item = ctrl.Children[idx] as TimelineItem;
                                    item.SetValue(TimelinePanel.StartTimeProperty, (double)(anchor.Time + (MTime)lockTime + (MTime)shift + RecIn));
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the distinct DataContexts of the selected keyframe controls in first-seen order.
        /// A null selection returns an empty list rather than null.
        /// </summary>
        public object GetSelectProperties() {
            List<ExtendedParameterValueProperty> properties = new List<ExtendedParameterValueProperty>();
            IList<TimelineKeyframeControl> keyframes = SelectKeyframeControl;
            if (keyframes == null)
                return properties;
            foreach (var frame in keyframes) {
                ExtendedParameterValueProperty values = frame.DataContext as ExtendedParameterValueProperty;
                if (!properties.Contains(values))
                    properties.Add(values);
            }
            return properties;
        }
        /// <summary>
        /// Collects operator properties from clips on every other track that overlap the visible
        /// range. Each entry records the clip's RecIn, uses its track index as Priority, and stores
        /// the parameter ID of the given value property. A null or wrong-typed argument returns an
        /// empty array.
        /// </summary>
        public TimelineMediaEditorKeyframeParameter[] GetKeyframes(object P) {
            ExtendedParameterValueProperty values = P as ExtendedParameterValueProperty;
            List<TimelineMediaEditorKeyframeParameter> pools = new List<TimelineMediaEditorKeyframeParameter>();

            if (values == null)
                return pools.ToArray();

            uint numTracks = Sequence.GetTrackCount();
            for (uint idxTrack = 0; idxTrack < numTracks; idxTrack++) {
                // The edited track itself is skipped, so only the other tracks' clips are
                // returned.
                if (idxTrack == TrackIndex)
                    continue;
                ITrack track = Sequence.GetTrack(idxTrack);
                uint trackLength = track.GetTrackLength();
                uint first;
                uint last;
                // 파라메터 정보를 가져오는 FromTime은 화면에 보이는 곳의 왼쪽 Time으로 한다.
                track.GetRange(new MTime(VisibleStartTime), new MTime(VisibleStartTime + VisibleTimespan), out first, out last);
                // Both bounds are checked, so a last index reported past the end of the track
                // cannot index a missing clip.
                for (uint idxClip = first; idxClip < trackLength && idxClip <= last; idxClip++) {
                    // Pan and zoom reads the clip's formatter custom property, with the parameter
                    // ID taken from this model. Other modes scan the clip's effects and take the
                    // ID from CurrentEffectModel.
                    if (this.CurEditEffect == CurEditEffectType.PanAndZoom) {
                        int pid = GetParameterIDForValueProperty(values);
                        IOperatorProperty opp = track.GetFormatterCustomProperty(idxClip) as IOperatorProperty;
                        if (opp != null) {
                            // The clip duration is written onto the operator property itself
                            // before it is pooled, so callers read a duration that matches its
                            // clip.
                            opp.Duration = track.GetDuration(idxClip);
                            pools.Add(new TimelineMediaEditorKeyframeParameter() {
                                IEP = opp,
                                RecIn = track.GetRecIn(idxClip),
                                Priority = idxTrack,
                                PID = pid
                            });
                        }
                    }
                    else {
                        int pid = CurrentEffectModel.GetParameterIDForValueProperty(values);
                        IEffectCollection effects = track.GetClipEffects(idxClip) as IEffectCollection;
                        if (effects != null) {
                            for (int i = 0; i < effects.Count; i++) {
                                IOperatorProperty opp = effects[i].GetProperty(effects[i].Categories) as IOperatorProperty;
                                if (opp != null) {
                                    opp.Duration = track.GetDuration(idxClip);
                                    // default(CurEditEffectType), the enum's zero value, matches
                                    // effects against the selected FxProperty entry, while Effect
                                    // mode matches against the selected FxEffect entry. Only
                                    // effects with the same EffectId are pooled.
                                    if (CurEditEffect == default(CurEditEffectType) && FxProperty != null && SelectedPropertyIdx != -1 && opp.ID == this.FxProperty[SelectedPropertyIdx].EffectId) {
                                        pools.Add(new TimelineMediaEditorKeyframeParameter() {
                                            IEP = opp,
                                            RecIn = track.GetRecIn(idxClip),
                                            Priority = idxTrack,
                                            PID = pid
                                        });
                                    }
                                    if (CurEditEffect == CurEditEffectType.Effect && FxEffect != null && SelectedEffectIdx != -1 &&
                                        FxEffect.Count > SelectedEffectIdx && opp.ID == this.FxEffect[SelectedEffectIdx].EffectId) {
                                        pools.Add(new TimelineMediaEditorKeyframeParameter() {
                                            IEP = opp,
                                            RecIn = track.GetRecIn(idxClip),
                                            Priority = idxTrack,
                                            PID = pid
                                        });
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return pools.ToArray();
        }
        public override bool Shutdown() {
            // The base shutdown runs first, and this method reports true whatever the base
            // returned.
            base.Shutdown();

            if (_doc != null) {
                _doc.Changed -= OnDocumentChanged;
            }
            // _doc is cleared even when it was already null, so a later Shutdown skips the detach.
            _doc = null;

            ShutDownEffectModel(EffectEditor);
            ShutDownEffectModel(PropertyEffectEditor);
            ShutDownEffectModel(CorrectionEffectEditor);
            ShutDownEffectModel(ColorEffectEditor);

            if (TransitionEditor != null) {
                TransitionEditor.DefaultPropertyCreated -= OnEffectEditorDefaultPropCreated;
                TransitionEditor.PropertyQueried -= OnEffectEditorPropertyQueried;
                TransitionEditor.PropertySetted -= OnEffectEditorPropertySetted;
                TransitionEditor.QueryCustomUI -= OnEffectEditorQueryCustomUI;
            }

            if (M_Transport != null) {
                M_Transport.PropertyChanged -= TransportChanged;
                M_Transport = null;
            }

            // CompositionTarget.Rendering is a static event, so leaving this handler attached
            // would keep the model referenced and called every frame. _markers is dereferenced
            // without a null check and must still exist here.
            CompositionTarget.Rendering -= CompositionTarget_Rendering;

            _markers.ModifyMarker -= Marker_ModifyMarker;
             _markers.DeleteMarker -= Marker_DeleteMarker;
           
            return true;
        }
        /// <summary>
        /// Null-tolerant, so editors that were never created can be passed in directly. The same
        /// ten handlers are removed from each model.
        /// </summary>
        private void ShutDownEffectModel(EffectModel model) {
            if (model != null) {
                model.DefaultPropertyCreated -= OnEffectEditorDefaultPropCreated;
                model.PropertyQueried -= OnEffectEditorPropertyQueried;
                model.PropertySetted -= OnEffectEditorPropertySetted;
                model.QueryStabilize -= OnEffectQueryStabilize;
                model.QueryCustomUI -= OnEffectEditorQueryCustomUI;
                model.EffectColorSelectArea -= EffectEditor_EffectColorSelectArea;
                model.EffectColorBasicWhiteBalance -= EffectEditor_EffectColorBasicWhiteBalance;
                model.ColorHSLAdjust -= EffectEditor_ColorHSLAdjust;
                model.EffectSelectiveColor -= EffectEditor_SelectiveColorAdjust;
                model.EffectModelEvent -= Model_EffectModelEvent;
            }
        }
        /// <summary>
        /// Document and sequence are assigned first and the refresh runs afterwards, because the
        /// refresh reads them. Overrides should keep that order.
        /// </summary>
        public virtual void SetDocumentAndSequence(IDocument document, ISequence sequence) {
            this.OnlySetDocumentAndSequence(document, sequence);

            RefreshAfterSetDocumentAndSequence();
        }
    }
}
