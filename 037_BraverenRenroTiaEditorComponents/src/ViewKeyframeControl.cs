/*
 * Shows the volume and transparency keyframes of one clip and mirrors its durations and mark
 * points. Refresh and the model's RefreshItems event rebuild all of these state values. Keyframe
 * edits raised by the two ViewKeyFrameList instances are sent back through
 * SequenceModel.DoEditAction. Transparency positions are shifted by the clip's mark-in for display
 * and shifted back when edited or queried, while volume positions pass through unchanged. The
 * RefreshItems subscription follows the current sequence model and is dropped on unload; list
 * event subscriptions follow the list properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Braveren.ElrenoServices;
using Braveren.TaltaNia;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Interaction logic for ViewKeyframeControl.xaml
    /// </summary>
    public partial class ViewKeyframeControl : BasicControl, ITimelineClipControl
    {
        public ViewKeyframeControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// These duration fields are cached by Refresh_ClipDuration and Refresh_ClipPhysDuration,
        /// which raise PropertyChanged only when a value differs.
        /// </summary>
        private double _clipDuration = 0;

        /// <summary>
        /// The duration (number of frames) of the entire clip (the result of
        /// subtracting the Out Point from the In Point).
        /// </summary>
        public double ClipDuration
        {
            get { return _clipDuration; }
        }
        private double _clipOverallDuration = 0;

        /// <summary>
        /// The duration of the clip including overlap.
        /// </summary>
        public double ClipOverallDuration
        {
            get { return _clipOverallDuration; }
        }
        private double _clipPhysDuration = 0;

        /// <summary>
        /// The duration of the physical clip (in and out points, no overlap).
        /// </summary>
        public double ClipPhysDuration
        {
            get { return _clipPhysDuration; }
        }

        /// <summary>
        /// The position of the first available frame of a clip with respect to
        /// the entire length of the clip (its media in point).  For example,
        /// for a 5 frame clip, where the 1st frame of media is placed at frame
        /// 30, MarkIn would be 30.
        /// </summary>
        private MTime _markIn = new MTime(0.0);
        /// <summary>
        /// Filled from Track.GetMarkIn by Refresh_MarkInOut; it notifies only on change.
        /// </summary>
        public MTime MarkIn
        {
            get { return _markIn; }
            set
            {
                if (_markIn != value)
                {
                    _markIn = value;
                    OnPropertyChanged("MarkIn");
                }
            }
        }

        /// <summary>
        /// The position of the frame just after the last available frame of a
        /// clip with respect to the entire length of the clip (its media out
        /// point).  For example, for a 5 frame clip, where the 1st frame of
        /// media is placed at frame 30, and the 5th frame of media is placed
        /// just before frame 35, MarkOut would be 35.
        /// </summary>
        private MTime _markOut = (MTime)0.0;
        public MTime MarkOut
        {
            get { return _markOut; }
            set
            {
                if (_markOut != value)
                {
                    _markOut = value;
                    OnPropertyChanged("MarkOut");
                }
            }
        }

        /// <summary>
        /// Defaults to true; every change is routed to IsToolTipEnabledChanged.
        /// </summary>
        public static readonly DependencyProperty IsToolTipEnabledProperty =
            DependencyProperty.Register("IsToolTipEnabled",
                                        typeof(bool),
                                        typeof(ViewKeyframeControl),
                                        new UIPropertyMetadata(true, (d, e) => ((ViewKeyframeControl)d).IsToolTipEnabledChanged(e)));
        public bool IsToolTipEnabled
        {
            get { return (bool)GetValue(IsToolTipEnabledProperty); }
            set { SetValue(IsToolTipEnabledProperty, value); }
        }

        /// <summary>
        /// Acts only on a tooltip that is already open: false closes it, true keeps it open, and a
        /// closed tooltip is never opened here.
        /// </summary>
        private void IsToolTipEnabledChanged(DependencyPropertyChangedEventArgs e)
        {
            if (IntToolTip != null && IntToolTip.IsOpen)
                IntToolTip.IsOpen = (bool)e.NewValue;
        }
    
        private ToolTip _intToolTip;
        /// <summary>
        /// Caches the first ToolTip object found on the control's ToolTip property; string or other
        /// tooltip content gives null until a ToolTip object is set.
        /// </summary>
        private ToolTip IntToolTip
        {
            get
            {
                if (_intToolTip == null && ToolTip is ToolTip tt)
                    _intToolTip = tt;
                return _intToolTip;
            }
        }
        private Visibility _volumeKeyframeVis = Visibility.Collapsed;
        public Visibility VolumeKeyframeVis
        {
            get { return _volumeKeyframeVis; }
            set
            {
                if (_volumeKeyframeVis != value)
                {
                    _volumeKeyframeVis = value;
                    OnPropertyChanged("VolumeKeyframeVis");
                }
            }
        }

        private ViewKeyFrameList _volumeKeyFrameList;
        /// <summary>
        /// Moves the edit and key-type handlers from the old list to the new one; the reference
        /// comparison means any different instance re-subscribes and notifies, even with equal
        /// contents.
        /// </summary>
        public ViewKeyFrameList VolumeKeyFrameList
        {
            get { return _volumeKeyFrameList; }
            set
            {
                if (!ReferenceEquals(_volumeKeyFrameList, value))
                {
                    if (_volumeKeyFrameList != null)
                    {
                        _volumeKeyFrameList.KeyFrameActionEvent -= OnVolumeKeyFrameListAction;
                        _volumeKeyFrameList.AskForFaderKeyTypeCallback -= OnAskForFaderKeyCallback;
                    }

                    _volumeKeyFrameList = value;

                    if (_volumeKeyFrameList != null)
                    {
                        _volumeKeyFrameList.KeyFrameActionEvent += OnVolumeKeyFrameListAction;
                        _volumeKeyFrameList.AskForFaderKeyTypeCallback += OnAskForFaderKeyCallback;
                    }
                    OnPropertyChanged("VolumeKeyFrameList");
                }
            }
        }

        /// <summary>
        /// Volume positions are sent as they are, unlike transparency, which is shifted by mark-in
        /// first.
        /// </summary>
        private void OnVolumeKeyFrameListAction(ViewKeyFrameListAction action, MTime position, MTime shift, double value, EditActionType actionType)
        {
            SequenceModel.DoEditAction(EditActions.AdjustVolumeKeyFrames, actionType, new EditActionParameterVolumeKeyFrame(action, position, shift, value, TrackStructure.TrackIndex, ClipIndex, new MTime(0.0), true));
        }
        /// <summary>
        /// Asks the clip's fader keys what lies at the position, which GetType may adjust through
        /// ref using snap; a key in or key out means AdjustKey, and a plain value, no fader list or
        /// no track means None.
        /// </summary>
        private ViewKeyFrameListAction OnAskForFaderKeyCallback(ref MTime position, MTime snap)
        {
            if (Track == null)
                return ViewKeyFrameListAction.None;
            IFaderKeyFrameList fdList = Track.GetFaderKeys(ClipIndex);
            if (fdList != null)
            {
                switch (fdList.GetType(ref position, snap))
                {
                    case FaderKeyType.KeyIn:
                        return ViewKeyFrameListAction.AdjustKey;
                    case FaderKeyType.Value:
                        return ViewKeyFrameListAction.None;
                    case FaderKeyType.KeyOut:
                        return ViewKeyFrameListAction.AdjustKey;
                }
            }
            return ViewKeyFrameListAction.None;
        }

        private Visibility _transparencyKeyframeVis = Visibility.Collapsed;
        public Visibility TransparencyKeyframeVis
        {
            get { return _transparencyKeyframeVis; }
            set
            {
                if (_transparencyKeyframeVis != value)
                {
                    _transparencyKeyframeVis = value;
                    OnPropertyChanged("TransparencyKeyframeVis");
                }
            }
        }

        private ViewKeyFrameList _transparencyKeyFrameList;
        public ViewKeyFrameList TransparencyKeyFrameList
        {
            get { return _transparencyKeyFrameList; }
            set
            {
                if (!ReferenceEquals(_transparencyKeyFrameList, value))
                {
                    if (_transparencyKeyFrameList != null)
                    {
                        _transparencyKeyFrameList.KeyFrameActionEvent -= OnTranspanrencyKeyFrameListAction;
                        _transparencyKeyFrameList.AskForFaderKeyTypeCallback -= OnAskForEffectKeyCallback;
                    }

                    _transparencyKeyFrameList = value;

                    if (_transparencyKeyFrameList != null)
                    {
                        _transparencyKeyFrameList.KeyFrameActionEvent += OnTranspanrencyKeyFrameListAction;
                        _transparencyKeyFrameList.AskForFaderKeyTypeCallback += OnAskForEffectKeyCallback;
                    }
                    OnPropertyChanged("TransparencyKeyFrameList");
                }
            }
        }
        /// <summary>
        /// Returns 0 when the sequence, track structure or track is missing, which leaves
        /// transparency positions unshifted.
        /// </summary>
        private double GetMarkIn()
        {
            if (Sequence == null || TrackStructure == null)
                return 0.0;

            ITrack track = Sequence.GetTrack(TrackStructure.TrackIndex);
            return (track == null) ? 0.0 : (double)track.GetMarkIn(ClipIndex);
        }

        /// <summary>
        /// Transparency list positions carry the mark-in offset added in Refresh_Transparency, so
        /// it is removed here; for example, mark-in 30 and list position 45 send 15.
        /// </summary>
        private void OnTranspanrencyKeyFrameListAction(ViewKeyFrameListAction action, MTime position, MTime shift, double value, EditActionType actionType)
        {
            SequenceModel.DoEditAction(EditActions.AdjustTransparencyKeyFrames, actionType, new EditActionParameterVolumeKeyFrame(action, position - (MTime)GetMarkIn(), shift, value, TrackStructure.TrackIndex, ClipIndex, new MTime(0.0), true));
        }
        /// <summary>
        /// Uses the same mark-in conversion as the edit handler; the ref position is read but never
        /// written back here.
        /// </summary>
        private ViewKeyFrameListAction OnAskForEffectKeyCallback(ref MTime position, MTime snap)
        {
            return SequenceHelper.GetTransparencyEffectKey(Sequence, TrackIndex, ClipIndex, position - (MTime)GetMarkIn());
        }
        /// <summary>
        /// Returns null unless the transparency view is Visible and a model exists, so
        /// TransparencyKeyframeVis must be set before this is called.
        /// </summary>
        private IParameter GetTranspanrency()
        {
            if (_transparencyKeyframeVis != Visibility.Visible || SequenceModel == null)
                return null;
            ITrack track = SequenceModel.Sequence.GetTrack(TrackIndex);
            if (track == null)
                return null;
            IEffectCollection effects = track.GetClipEffects(ClipIndex);
            if (effects == null)
                return null;
            foreach (IEffect eff in effects)
            {
                IOperatorProperty prop = eff.GetProperty(eff.Categories);
                // The first clip effect whose operator ID matches this fixed GUID is used; its
                // Duration is set to the clip duration before its parameter at position 6 is
                // returned.
                if (prop.ID.Operator.Equals(new Guid("1AA2AED0-17F4-460C-B1B8-E71DC489EC7D")))
                {
                    prop.Duration = track.GetDuration(ClipIndex);
                    return prop.Parameters[6];
                }
            }
            return null;
        }

        /// <summary>
        /// Without a track, it clears the list and hides it; for a model that is not a
        /// TimelineModel it changes nothing.
        /// </summary>
        void Refresh_Volume()
        {
            if (Track == null)
            {
                VolumeKeyFrameList = null;
                VolumeKeyframeVis = Visibility.Collapsed;
                return;
            }
            TimelineModel pinnModel = SequenceModel as TimelineModel;
            if (pinnModel == null)
                return;
            // Visible only when the audio mixer is expanded and view keyframes are shown; a
            // collapsed mixer returns here and keeps the previous list.
            VolumeKeyframeVis = (pinnModel == null) ? System.Windows.Visibility.Collapsed : ((pinnModel.IsAudioMixerExpanded && pinnModel.IsShowViewkeyframes) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed);
            if (!pinnModel.IsAudioMixerExpanded)
                return;
            IFaderKeyFrameList fdList = Track.GetFaderKeys(ClipIndex);
            ViewKeyFrameList newList = new ViewKeyFrameList();
            // The reset value is 1.0 when the clip has no fader keys; otherwise it is the fader
            // value at the clip's rec-in point.
            newList.ResetValue = 1.0;
            if (fdList != null)
            {
                newList.ResetValue = fdList.GetValue(Track.GetRecIn(ClipIndex));
                foreach (IKeyFrame keyFrame in fdList)
                {
                    MTime position = keyFrame.Position;
                    double keyValue = fdList.GetValue(position);
                    string property = keyFrame.Property;
                    ViewKeyFrame vkeyframe = new ViewKeyFrame(position, keyValue, property);
                    newList.Add(vkeyframe);
                }
            }
            // Assigned only when Equals reports a difference, which avoids re-subscribing and a
            // change notification on every refresh.
            if (!newList.Equals(VolumeKeyFrameList))
            {
                VolumeKeyFrameList = newList;
            }
        }
        void Refresh_Transparency()
        {
            try
            {
                TimelineModel pinnModel = this.SequenceModel as TimelineModel;
                if (pinnModel == null)
                    return;
                double MarkInMTime = GetMarkIn();
                // Nothing is updated, not even visibility, while the timeline player is preparing.
                if (pinnModel.TimelinePlayer.State == PlayerStates.Preparing)
                    return;

                // Visibility must be set here first, because GetTranspanrency returns null unless
                // it is Visible.
                TransparencyKeyframeVis = (pinnModel == null) ? System.Windows.Visibility.Collapsed : ((pinnModel.IsTransparencyExpanded && pinnModel.IsShowViewkeyframes) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed);
                if (!pinnModel.IsTransparencyExpanded)
                    return;
                IParameter param = GetTranspanrency();
                if (param == null)
                    return;                  
                ViewKeyFrameList newList = new ViewKeyFrameList();
                double value = 0;
                // Parameter values are divided by 100 for the list; for example, 50 becomes 0.5.
                GetDoubleValue((MTime)0, param, ref value);
                newList.ResetValue = value / 100.0;
                foreach (Keyframe kf in param.Keyframes)
                {
                    // When a key's interpolated value is not a double, value keeps the previous
                    // key's number.
                    GetDoubleValue(kf.key.Time , param, ref value);
                    // Key times are clip-relative and shifted by mark-in for display; a key at 10
                    // with mark-in 30 is shown at 40.
                    newList.Add(new ViewKeyFrame(kf.key.Time +(MTime)MarkInMTime, value / 100.0, "Transparency"));
                }               
                // Unlike volume, a new list is assigned on every pass, so the setter re-subscribes
                // and notifies each time.
                TransparencyKeyFrameList = newList;
            }
            catch (Exception)
            {
            }
        }

        protected override void OnSingleUnloaded()
        {
            if (SequenceModel != null)
            {
                // Drops the RefreshItems subscription so the model no longer calls into an
                // unloaded control.
                SequenceModel.RefreshItems -= OnRefreshItems;
            }

            base.OnSingleUnloaded();
        }

        protected override void OnSequenceModelChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnSequenceModelChanged(e);
            // Moves the RefreshItems subscription from the old model to the new one, so only the
            // current model drives OnRefreshItems.
            SequenceModel oldSeqModel = (e.OldValue as SequenceModel);
            if (oldSeqModel != null)
            {
                oldSeqModel.RefreshItems -= OnRefreshItems;
            }
            SequenceModel newSeqModel = (e.NewValue as SequenceModel);
            if (newSeqModel != null)
            {
                newSeqModel.RefreshItems += OnRefreshItems;
            }
        }
        public override void Refresh(IList<ObjectChangedInfo> changeInfos, ViewChangeStates viewChangeState, bool bForceRefresh)
        {
            // The change infos and force flag are not consulted; every call recomputes durations,
            // marks, transparency and volume.
            Refresh_ClipDuration();
            Refresh_MarkInOut();
            Refresh_Transparency();
            Refresh_Volume();
        }

        protected override void OnSequenceModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Toggling view keyframes re-evaluates both visibilities; a new
            // ViewKeyframesTrackStructure on the model switches the track this control shows.
            if (e.PropertyName == "IsShowViewkeyframes")
            {
                Refresh_Volume();
                Refresh_Transparency();
            }
            else if (e.PropertyName == "ViewKeyframesTrackStructure")
                TrackStructure = SequenceModel.ViewKeyframesTrackStructure;
        }

        void OnRefreshItems(IList<uint> changedIds)
        {
            Refresh_ClipDuration();
            Refresh_MarkInOut();
            Refresh_Transparency();
            Refresh_Volume();
        }

        /// <summary>
        /// Writes refvalue only when the interpolated value is a TypedParameterValue&lt;double&gt;;
        /// otherwise it leaves refvalue untouched and returns false.
        /// </summary>
        bool GetDoubleValue(MTime time, IParameter param, ref double refvalue)
        {
            if ((param.InterpolatedValue(time) as TypedParameterValue<double>) is TypedParameterValue<double> val)
            {
                refvalue = val.Value;
                return true;
            }
            return false;
        }

        private void Refresh_ClipDuration()
        {
            double d = Get_ClipDuration();
            if (d != _clipDuration)
            {
                _clipDuration = d;
                OnPropertyChanged("ClipDuration");
            }
            // The physical duration is recomputed only when the overall duration changes, and only
            // after _clipOverallDuration is stored, because Get_ClipPhysDuration falls back to it.
            d = Get_ClipOverallDuration();
            if (d != _clipOverallDuration)
            {
                _clipOverallDuration = d;
                OnPropertyChanged("ClipOverallDuration");
                Refresh_ClipPhysDuration();
            }
        }

        private void Refresh_ClipPhysDuration()
        {

            double d = Get_ClipPhysDuration();
            if (d != _clipPhysDuration)
            {
                _clipPhysDuration = d;
                OnPropertyChanged("ClipPhysDuration");
            }
        }

        private double Get_ClipPhysDuration()
        {
            if (Track == null)
            {
                return (0);
            }
            double physIn = (double)Track.GetPhysIn(ClipIndex);
            double physOut = (double)Track.GetPhysOut(ClipIndex);
            // Infinite or NaN phys points fall back to the overall duration; otherwise, for
            // example, phys in 10 and phys out 60 give 50.
            if (Double.IsInfinity(physIn) || Double.IsInfinity(physOut) || Double.IsNaN(physIn) || Double.IsNaN(physOut))
            {
                return (_clipOverallDuration);
            }
            return (physOut - physIn);
        }
        private double Get_ClipOverallDuration()
        {
            // Overall duration adds both overlaps to the clip duration; for example, 100 + 5 + 5
            // gives 110.
            return ((Track == null) ? 0.0 : (double)(Track.GetDuration(ClipIndex) + Track.GetOverlapIn(ClipIndex) + Track.GetOverlapOut(ClipIndex)));
        }

        private double Get_ClipDuration()
        {
            return ((Track == null) ? 0.0 : (double)Track.GetDuration(ClipIndex));
        }

        private void Refresh_MarkInOut()
        {
            MarkIn = Get_MarkIn();
            MarkOut = Get_MarkOut();
        }

        private MTime Get_MarkIn()
        {
            if (Track != null)
            {
                return Track.GetMarkIn(ClipIndex);
            }
            return (MTime)0.0;
        }

        private MTime Get_MarkOut()
        {
            if (Track == null)
            {
                return (MTime)0.0;
            }
           
            // One frame step is subtracted from the mark-out; with FrameRate 25 that is 1/25 =
            // 0.04, and a rate of zero or below subtracts nothing.
            double fTimeStep = 0.0;
            if (SequenceModel.FrameRate > 0.0)
            {
                fTimeStep = (1.0 / SequenceModel.FrameRate);
            }
            // pt 41027
            // Wysiwyg row (in timeline) should exactly match clip track row in most cases
            return Track.GetMarkOut(ClipIndex) - (MTime)fTimeStep;
        }

        public uint TrackIndex
        {
            // Returns 0 when no track structure is set; the transparency paths use this, while
            // volume edits read TrackStructure.TrackIndex directly.
            get { return (TrackStructure != null) ? TrackStructure.TrackIndex : 0; }
        }
    }
}
