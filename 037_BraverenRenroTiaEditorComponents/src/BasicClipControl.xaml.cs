/*
 * Presents one timeline clip as a WPF control. It reads the clip at ClipIndex from its Track and
 * republishes selection, durations, transitions, effects, keyframes, waveform and thumbnail data
 * as change-notifying properties for XAML bindings. Data arrives through Refresh, which is called
 * with a ViewChangeStates value, and through OnRefreshMedia on the SequenceModel's RefreshItems
 * event. Both run Get_/Refresh_ pairs whose setters notify only on change, and later steps read
 * flags set by earlier ones, so the call order inside Refresh_Sources matters. User edits flow
 * back as SequenceModel.DoEditAction or transition-edit calls, and mouse handlers track which
 * edge, transition or rolling area the pointer is over.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;

using Braveren.RenroTia.Api;

using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using Braveren.TaltaNia.Commands.Sequence;
using SourceCategories = Braveren.TaltaNia.SourceCategories;
using ID = Braveren.TaltaNia.ID;
using Braveren.RenroTia.EditorComponents;
using Braveren.RenroTia.ElromexTools;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;
using Cyrofen.TaltaNia.MultiCam;
using IMediaExtern = Cyrofen.TaltaNia.MultiCam.IMediaExtern;
using Braveren.LocalizationTools;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using ICommand = System.Windows.Input.ICommand;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public partial class BasicClipControl : BasicControl, ISequenceClipModel, ITimelineClipControl, IBasicControlInfo, IBasicClipRenderInfo, IBasicClipInternalAreaInfo
    {
        #region IBasicClipInternalAreaInfo Members

        /// <summary>
        /// Backing field for the volume keyframe list. Only the property setter below writes it, so
        /// the event wiring always matches the stored instance.
        /// </summary>
        ViewKeyFrameList m_volumeKeyFrameList;
        /// <summary>
        /// Swapping lists detaches both handlers from the old list before attaching them to the new
        /// one. Edits on a discarded list therefore never reach this control, and no handler is
        /// attached twice. Assigning the same instance does nothing, and assigning null only
        /// detaches; Refresh_VolumeKeyFrames assigns null when the clip has no track or no visible
        /// audio.
        /// </summary>
        public ViewKeyFrameList VolumeKeyFrameList
        {
            get { return m_volumeKeyFrameList; }
            set
            {
                if (m_volumeKeyFrameList != value)
                {
                    if(m_volumeKeyFrameList != null)
                    {
                        m_volumeKeyFrameList.KeyFrameActionEvent -= OnVolumeKeyFrameListAction;
                        m_volumeKeyFrameList.AskForFaderKeyTypeCallback -= OnAskForFaderKeyCallback;
                    }
                    m_volumeKeyFrameList = value;
                    if(m_volumeKeyFrameList != null)
                    {
                        m_volumeKeyFrameList.KeyFrameActionEvent += OnVolumeKeyFrameListAction;
                        m_volumeKeyFrameList.AskForFaderKeyTypeCallback += OnAskForFaderKeyCallback;
                    }
                    OnPropertyChanged("VolumeKeyFrameList");
                }
            }
        }

        /// <summary>
        /// Forwards a keyframe edit from the volume view to the sequence model as an esesVolumeKey
        /// action, tagged with this control's track and clip index. The position goes through
        /// unchanged, whereas the transparency handler first subtracts the clip's mark-in.
        /// </summary>
        private void OnVolumeKeyFrameListAction(ViewKeyFrameListAction action, MTime position, MTime shift, double value, EditActionType actionType)
        {
            SequenceModel.DoEditAction(EditActions.esesVolumeKey, 
                actionType, 
                new EditActionParameterVolumeKeyFrame(action, position, shift, value, TrackStructure.TrackIndex, ClipIndex, 0.0, true));

        }

        /// <summary>
        /// Defaults to true. The constructor binds it one-way to TrackStructure.PropertyBag through
        /// ValuePropertyBagToBoolConverter with the parameter "ShowWaveForm;true", so the track's
        /// property bag normally drives it.
        /// </summary>
        public static readonly DependencyProperty ShowWaveFormProperty = 
            DependencyProperty.Register("ShowWaveForm", typeof(bool), typeof(BasicClipControl), 
                new UIPropertyMetadata(true, OnShowWaveFormChanged));

        public bool ShowWaveForm
        {
            get { return (bool)GetValue(ShowWaveFormProperty); }
            set { SetValue(ShowWaveFormProperty, value); }
        }

        static void OnShowWaveFormChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((BasicClipControl)d).OnShowWaveFormChanged();
        }

        /// <summary>
        /// The change is applied at once only for a used control with a sequence and an active
        /// track structure. Otherwise the new value is picked up at the next refresh, because
        /// Refresh_IsAudioVisible ANDs ShowWaveForm into IsAudioVisible. Audio visibility is
        /// refreshed before the wave data because Get_WaveData returns null while audio is hidden.
        /// </summary>
        void OnShowWaveFormChanged()
        {
            if (IsUsed && Sequence != null && TrackStructure != null && TrackStructure.IsActive)
            {
                Refresh_IsAudioVisible();
                Refresh_WaveData();
            }
        }

        /// <summary>
        /// Picks the transition edge nearer to the pointer horizontally and asks
        /// TransitionAreaHeightWidthConverter for the height that belongs to that edge's width.
        /// Example: ActualWidth 200, LeftTransitionWidth 30 and RightTransitionWidth 40 give a
        /// right start of 160; at x 50 the left distance of 20 is below the right distance of 110,
        /// so the left width 30 is converted. A pointer inside the left transition gives a negative
        /// left distance and still picks the left edge.
        /// </summary>
        private double GetNearestTransitionHeight(MouseEventArgs e)
        {
            double leftEnd = LeftTransitionWidth;
            double rightSatrt = this.ActualWidth - RightTransitionWidth;
            double curPosX = e.GetPosition(this).X;

            TransitionAreaHeightWidthConverter converter = new TransitionAreaHeightWidthConverter();
            double height = (double)converter.Convert(new object[] { this.ActualHeight,
                ((curPosX - leftEnd) < (rightSatrt - curPosX)) ? LeftTransitionWidth : RightTransitionWidth },
                null, null, null);
            
            return height;
        }
        
        /// <summary>
        /// True when the pointer is in the upper half of the control; with ActualHeight 60, any y
        /// below 30 counts. A null event yields false.
        /// </summary>
        public bool IsMouseInFadeTrimPointSelectionArea(MouseEventArgs e)
        {
            if (e != null)
            {
                double curPosY = e.GetPosition(this).Y;

                bool isInRange = curPosY < this.ActualHeight / 2;
                return isInRange;
            }

            return false;
        }

        /// <summary>
        /// Hits a 15-unit band just outside each transition area: to the right of the left area's
        /// right edge, or to the left of the right area's left edge. Example: with a left area 30
        /// wide, a pointer at x 40 in that area's coordinates gives 40 - 30 = 10, which is inside
        /// 0..15. The pointer must also be at or above the nearest transition height from
        /// GetNearestTransitionHeight.
        /// </summary>
        public bool IsMouseInAdjustFadeRegion(MouseEventArgs e)
        {
            if (e != null)
            {
                double nonMouseOverRegionWidth = 15d;
                Point relativeLeftPoint = e.GetPosition(leftTransitionArea);
                Point relativeRightPoint = e.GetPosition(rightTransitionArea);

                if (((0 <= ((relativeLeftPoint.X - this.leftTransitionArea.ActualWidth)) &&
                       ((relativeLeftPoint.X - this.leftTransitionArea.ActualWidth) <= nonMouseOverRegionWidth)) ||
                    ((relativeRightPoint.X <= 0) && (-nonMouseOverRegionWidth <= relativeRightPoint.X))))
                {
                    double curPosY = e.GetPosition(this).Y;
                    double height = GetNearestTransitionHeight(e);

                    if (curPosY <= height)
                        return true;
                }
            }
        
            return false;
        }

        /// <summary>
        /// Only the vertical test is made here, and it uses a strict comparison, while
        /// IsMouseInAdjustFadeRegion also accepts a y equal to the height.
        /// </summary>
        public bool IsMouseOverTransitionArea(MouseEventArgs e)
        {
            if (e != null)
            {
                double curPosY = e.GetPosition(this).Y;
                double height = GetNearestTransitionHeight(e);

                if (curPosY < height)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Tests the left rolling element with a one-unit tolerance on its left and top edges, and
        /// the right element with no tolerance. On a hit it reports this clip's index and
        /// rollingType 0 for left or 1 for right through the ref arguments. On a miss the ref
        /// arguments keep their incoming values.
        /// </summary>
        public bool IsMouseOverRollingArea(MouseEventArgs e, ref uint clipIndex, ref int rollingType)
        {
            if (e == null)
                return false;

            Point point = e.GetPosition(leftRolling);
            if (point.X >= -1 && point.X <= leftRolling.ActualWidth && point.Y >= -1 && point.Y <= leftRolling.ActualHeight)
            {
                clipIndex = this.ClipIndex;
                rollingType = 0;
                return true;
            }

            point = e.GetPosition(rightRolling);
            if (point.X >= 0 && point.X <= rightRolling.ActualWidth && point.Y >= 0 && point.Y <= rightRolling.ActualHeight)
            {
                clipIndex = this.ClipIndex;
                rollingType = 1;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Relies on the IsMouseOver state of the two stretch-line elements rather than on the
        /// event position. The right line is checked first. stretchType is 1 for right and 0 for
        /// left, and the ref arguments are left untouched when neither line is hovered.
        /// </summary>
        public bool IsMouseOverStretchLine(MouseEventArgs e, ref uint clipIndex, ref int stretchType)
        {
            if (rightStretchLine.IsMouseOver)
            {
                clipIndex = this.ClipIndex;
                stretchType = 1;
                return true;
            }

            if (leftStretchLine.IsMouseOver)
            {
                clipIndex = this.ClipIndex;
                stretchType = 0;
                return true;
            }

            return false;
        }
        
        #endregion

        #region BasicSelectableClipControl Members

        /// <summary>
        /// Cached track values. The duration fields are read-only from outside and change only
        /// through Refresh_ClipDuration and Refresh_ClipPhysDuration, which raise PropertyChanged
        /// themselves.
        /// </summary>
        private double m_recIn = 0;
        private double m_clipDuration = 0;
        private double m_clipOverallDuration = 0;
        private double m_clipPhysDuration = 0;

        public double RecIn
        {
            get { return m_recIn; }
            set
            {
                if (m_recIn != value)
                {
                    m_recIn = value;
                    OnPropertyChanged("RecIn");
                }
            }
        }

        public double ClipDuration
        {
            get { return m_clipDuration; }
        }

        public double ClipOverallDuration
        {
            get { return m_clipOverallDuration; }
        }

        public double ClipPhysDuration
        {
            get { return m_clipPhysDuration; }
        }

        /// <summary>
        /// The track reports whether an incoming transition exists. Through isfromKey it also says
        /// whether that transition is stored as this clip's fade-in or as the previous clip's
        /// fade-out at ClipIndex - 1. The selection flag is read from whichever object owns the
        /// transition; no transition or no track gives false.
        /// </summary>
        private bool Get_FadeInSelected()
        {
            if (Track != null)
            {
                double speed = 0;
                double overlap = 0;
                double clipinTrackTime = 0;
                bool isfromKey = false;
                ITransition fadeInTransitionValue = null;
                if (Track.GetClipTransitionIn(this.ClipIndex, ref speed, ref overlap, ref clipinTrackTime, ref isfromKey))
                {
                    if (isfromKey)
                    {
                        fadeInTransitionValue = Track.GetFadeIn(this.ClipIndex);
                    }
                    else
                    {
                        fadeInTransitionValue = Track.GetFadeOut((this.ClipIndex - 1));
                    }
                    return fadeInTransitionValue.IsSelect;
                }
            }

            return false;
        }

        /// <summary>
        /// Same Get_/Refresh_ split as the other cached values: Get_ queries the track, and the
        /// property setter notifies only when the result differs.
        /// </summary>
        private void Refresh_FadeInSelected()
        {
            this.FadeInSelected = Get_FadeInSelected();
        }

        private bool _fadeInSelected = false;
        public bool FadeInSelected
        {
            get { return _fadeInSelected; }
            set
            {
                if (_fadeInSelected != value)
                {
                    _fadeInSelected = value;
                    OnPropertyChanged("FadeInSelected");
                }
            }
        }

        /// <summary>
        /// Mirror of Get_FadeInSelected for the outgoing side. A transition not stored as this
        /// clip's fade-out is read from the next clip's fade-in at ClipIndex + 1.
        /// </summary>
        private bool Get_FadeOutSelected()
        {
            if (Track != null)
            {
                double speed = 0;
                double overlap = 0;
                double clipinTrackTime = 0;
                bool isfromKey = false;
                ITransition fadeOutTransitionValue = null;
                if (Track.GetClipTransitionOut(this.ClipIndex, ref speed, ref overlap, ref clipinTrackTime, ref isfromKey))
                {
                    if (isfromKey)
                    {
                        fadeOutTransitionValue = Track.GetFadeOut(this.ClipIndex);
                    }
                    else
                    {
                        fadeOutTransitionValue = Track.GetFadeIn(this.ClipIndex + 1);
                    }
                    return fadeOutTransitionValue.IsSelect;
                }
            }
            return false;
        }

        private void Refresh_FadeOutSelected()
        {
            this.FadeOutSelected = Get_FadeOutSelected();
        }

        private bool _fadeOutSelected = false;

        public bool FadeOutSelected
        {
            get { return _fadeOutSelected; }
            set
            {
                if (_fadeOutSelected != value)
                {
                    _fadeOutSelected = value;
                    OnPropertyChanged("FadeOutSelected");
                }
            }
        }
        
        /// <summary>
        /// A clip-mask control, whose DataContext is a ClipMaskStructure, counts as selected only
        /// when two things hold: the track selects the clip, and the clip's mask effects report
        /// this structure's MaskIndex as the selected mask. That branch fetches the track through
        /// SequenceModel.Sequence by TrackIndex instead of using Track. Other clips follow
        /// Track.IsSelected directly.
        /// </summary>
        private bool Get_IsSelected()
        {
            if (Track != null)
            {
                if (IsClipMaskClip)
                {
                    ClipMaskStructure clipMaskStruct = this.DataContext as ClipMaskStructure;
                    if (clipMaskStruct == null)
                        return false;

                    ITrack track = this.SequenceModel.Sequence.GetTrack(this.TrackIndex);
                    if (track == null)
                        return false;

                    bool selected = (track.GetClipMaskEffects(this.ClipIndex).GetSelectedClipMaskIndex() == clipMaskStruct.MaskIndex);
                    bool trackSelected = track.IsSelected(this.ClipIndex);
                    return trackSelected && selected;
                }
                else
                {
                    bool isSelected = Track.IsSelected(this.ClipIndex);
                    return isSelected;
                }
            }

            return false;
        }

        private void Refresh_IsSelected()
        {
            this.IsSelected = Get_IsSelected();
        }

        private bool _isSelected;
        /// <summary>
        /// Besides IsSelected, the setter notifies ClipStrokeBrush, whose getter reads IsSelected.
        /// It also notifies IsMaskClip and ClipMenuView, so bindings re-read them together with the
        /// selection.
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnPropertyChanged("IsSelected");
                    OnPropertyChanged("ClipStrokeBrush");
                    OnPropertyChanged("IsMaskClip");
                    OnPropertyChanged("ClipMenuView");
                }
            }
        }

        /// <summary>
        /// Trim highlighting mirrors the track's ripple-trim state for this clip.
        /// GetViewDetailOverride uses the same test to ask for full control detail.
        /// </summary>
        private bool Get_IsTrimHighlighted()
        {
            if (Track != null)
            {
                return Track.IsRippleTrim(this.ClipIndex);
            }
            return false;
        }

        private void Refresh_IsTrimHighlighted()
        {
            this.IsTrimHighlighted = Get_IsTrimHighlighted();
        }

        private bool _isTrimHighlighted;
        /// <summary>
        /// A change also notifies the brush properties whose look depends on the trim highlight, so
        /// the stroke is re-evaluated through ClipStrokeBrush.
        /// </summary>
        public bool IsTrimHighlighted
        {
            get { return _isTrimHighlighted; }
            set
            {
                if (_isTrimHighlighted != value)
                {
                    _isTrimHighlighted = value;
                    OnPropertyChanged("IsTrimHighlighted");
                    OnPropertyChanged("ClipGradientBackGroundBrush");
                    OnPropertyChanged("ClipStrokeBrush");
                }
            }
        }

        private double Get_RecIn()
        {
            if (Track != null)
            {
                return (double)Track.GetRecIn(this.ClipIndex);
            }
            return 0;
        }

        private void Refresh_RecIn()
        {
            this.RecIn = Get_RecIn();
        }

        private double Get_ClipDuration()
        {
            if (Track != null)
            {
                return (double)Track.GetDuration(this.ClipIndex);
            }
            return 0;
        }


        /// <summary>
        /// Overall length is the clip duration plus both overlaps: a duration of 10 with overlap-in
        /// 1 and overlap-out 0.5 gives 11.5. GetXFromTime, Get_WaveData and InnerGridMargin build
        /// on the same sum.
        /// </summary>
        private double Get_ClipOverallDuration()
        {
            if (Track != null)
            {
                return (double)(Track.GetDuration(this.ClipIndex)
                    + Track.GetOverlapIn(this.ClipIndex)
                    + Track.GetOverlapOut(this.ClipIndex));
            }
            return 0;
        }

        /// <summary>
        /// Physical length is physOut - physIn when both ends are finite numbers, for example 14 -
        /// 2 = 12. If either end is infinite or NaN, it falls back to the cached overall duration.
        /// That is why Refresh_ClipDuration stores m_clipOverallDuration before calling
        /// Refresh_ClipPhysDuration.
        /// </summary>
        private double Get_ClipPhysDuration()
        {
            if(Track == null)
            {
                return 0;
            }

            double physIn = (double)Track.GetPhysIn(this.ClipIndex);
            double physOut = (double)Track.GetPhysOut(this.ClipIndex);

            if (!double.IsInfinity(physIn) && !double.IsInfinity(physOut) && !double.IsNaN(physIn) && !double.IsNaN(physOut))
            {
                return physOut - physIn;
            }
            else
            {
                return m_clipOverallDuration;
            }
        }
        
        /// <summary>
        /// The plain and overall durations are compared and stored separately. The physical
        /// duration is recomputed only when the overall duration changes, so a change in the
        /// physical range alone is not picked up here.
        /// </summary>
        private void Refresh_ClipDuration()
        {
            double duration = Get_ClipDuration();
            if (duration != m_clipDuration)
            {
                m_clipDuration = duration;
                this.OnPropertyChanged("ClipDuration");
            }

            duration = Get_ClipOverallDuration();
            if (duration != m_clipOverallDuration)
            {
                m_clipOverallDuration = duration;
                this.OnPropertyChanged("ClipOverallDuration");
                Refresh_ClipPhysDuration();
            }
        }

        private void Refresh_ClipPhysDuration()
        {
            double duration = Get_ClipPhysDuration();
            if (duration != m_clipPhysDuration)
            {
                m_clipPhysDuration = duration;
                this.OnPropertyChanged("ClipPhysDuration");
            }
        }
        
        /// <summary>
        /// Clip mark points and the thumbnail range. The thumbnail pair is set only by
        /// Refresh_ThumbnailMarkInOut.
        /// </summary>
        private MTime _markIn = new MTime(0.0);
        private MTime _markOut = new MTime(0.0);
        private MTime _thumbnailMarkOut = new MTime(0.0);
        private MTime _thumbnailMarkin = new MTime(0.0);
        
        private void Refresh_MarkInOut()
        {
            MarkIn = Get_MarkIn();
            MarkOut = Get_MarkOut();
        }

        private MTime Get_MarkIn()
        {
            if (Track != null)
            {
                return Track.GetMarkIn(this.ClipIndex);
            }
            return (MTime)0;
        }

        /// <summary>
        /// The mark-out is moved back by one frame period, 1 / FrameRate. At 25 fps a track
        /// mark-out of 10.0 becomes 9.96. A frame rate of zero or below skips the subtraction.
        /// </summary>
        private MTime Get_MarkOut()
        {
            if (Track != null)
            {
                double frameRate = 0;
                if(SequenceModel.FrameRate > 0)
                {
                    frameRate = 1 / SequenceModel.FrameRate;
                }

                return Track.GetMarkOut(this.ClipIndex) - frameRate;
            }
            return (MTime)0;
        }

        public MTime MarkIn
        {
            get { return _markIn; }
            set
            {
                if (_markIn != value)
                {
                    _markIn = value;
                    this.OnPropertyChanged("MarkIn");
                }
            }
        }

        public MTime MarkOut
        {
            get { return _markOut; }
            set
            {
                if (_markOut != value)
                {
                    _markOut = value;
                    this.OnPropertyChanged("MarkOut");
                }
            }
        }

        /// <summary>
        /// The range defaults to RecIn through RecIn + duration - one frame length. Valid
        /// suggestions may move both ends, each offset clamped to duration - one frame, and the out
        /// point is computed first from the unshifted RecIn. Example: RecIn 100, duration 10 and
        /// frame 0.04 give 100..109.96. Suggested out 5 and in 2 give 102..105. A suggested in of
        /// 20 clamps to 9.96, giving an in point of 109.96.
        /// </summary>
        private void Refresh_ThumbnailMarkInOut()
        {
            if (Track == null)
                return;

            using (GBMess tempMess = new GBMess(DebugUser.Perf.Misc.OpenEditor, "Refresh_ThumbnailMarkInOut"))
            {
                ISuggestions suggestions = Track.GetSuggestions(this.ClipIndex);

                MTime tMarkIn = Track.GetRecIn(this.ClipIndex);
                MTime tMarkOut = tMarkIn + Track.GetDuration(this.ClipIndex) - this.SequenceModel.VideoFormat.FrameLength;

                if (suggestions != null && suggestions.IsInterfaceValid())
                {
                    MTime thPosClip = suggestions.GetThumbnailOutPosition();
                    if (thPosClip.IsAssigned)
                    {
                        tMarkOut = tMarkIn + Math.Min((double)thPosClip, (double)(Track.GetDuration(this.ClipIndex) - this.SequenceModel.VideoFormat.FrameLength));
                    }

                    thPosClip = suggestions.GetThumbnailInPosition();
                    if (thPosClip.IsAssigned)
                    {
                        tMarkIn += Math.Min((double)thPosClip, (double)(Track.GetDuration(this.ClipIndex) - this.SequenceModel.VideoFormat.FrameLength));
                    }
                }

                ThumbnailMarkIn = tMarkIn;
                ThumbnailMarkOut = tMarkOut;
            }
        }

        public MTime ThumbnailMarkOut
        {
            get { return _thumbnailMarkOut; }
            set
            {
                if (_thumbnailMarkOut != value)
                {
                    _thumbnailMarkOut = value;
                    this.OnPropertyChanged("ThumbnailMarkOut");
                }
            }
        }

        public MTime ThumbnailMarkIn
        {
            get { return _thumbnailMarkin; }
            set
            {
                if (_thumbnailMarkin != value)
                {
                    _thumbnailMarkin = value;
                    this.OnPropertyChanged("ThumbnailMarkIn");
                }
            }
        }

        private bool _isAudioVisible;
        private bool _isVideoVisible;
        private bool _isMaskClip;

       
        
        /// <summary>
        /// Starts from true and clears it in three cases: clip-mask controls, clips whose valid
        /// category mask lacks the Audio bit, and mask clips. Missing or invalid categories leave
        /// it true. The mask test reads _isMaskClip, so Refresh_IsMaskClip must run first, as
        /// Refresh_Sources does. The result is then ANDed with ShowWaveForm.
        /// </summary>
        private void Refresh_IsAudioVisible()
        {
            bool isAudioVisible = true;
            if (IsClipMaskClip)
            {
                isAudioVisible = false;
            }
            else if (BaseClip != null && Sequence != null && TrackStructure != null && TrackStructure.IsActive)
            {
                Braveren.TaltaNia.ICategories category = BaseClip.As<Braveren.TaltaNia.ICategories>();
                if (category != null && category.Valid)
                {
                    SourceCategories categoriesMask = category.Categories;
                    if ((categoriesMask & SourceCategories.Audio) == SourceCategories.None)
                    {
                        isAudioVisible = false;
                    }
                }
            }

            // Mask has no channels count. 
            // If it has channels, the default value will show 2 channels which is incorrect
            if (_isMaskClip)
            {
                isAudioVisible = false;
            }

            IsAudioVisible = isAudioVisible && ShowWaveForm;
        }

        public bool IsAudioVisible
        {
            get { return _isAudioVisible; }
            set
            {
                if (_isAudioVisible != value)
                {
                    _isAudioVisible = value;
                    OnPropertyChanged("IsAudioVisible");
                    OnPropertyChanged("IsAudioOnlyVisible");
                }
            }
        }

        /// <summary>
        /// Derived value with no field of its own. Both the audio and the video setters notify it.
        /// </summary>
        public bool IsAudioOnlyVisible
        {
            get { return IsAudioVisible && !IsVideoVisible; }
        }

        private string _displayName = string.Empty;

        /// <summary>
        /// Clip-mask controls, and controls without a track structure, sequence or track, show no
        /// name. Audio-only clips use the media file name and fall back to the database caption. A
        /// caption equal to "placeholderblack" in any letter case is replaced by the track's name.
        /// </summary>
        private void Refresh_DisplayName()
        {
            if (this.IsClipMaskClip ||
                this.TrackStructure == null || this.Sequence == null || this.Track == null)
            {
                DisplayName = string.Empty;
                return;
            }

            string name = string.Empty;

            IDbObject dba = SequenceHelper.GetClipDbObject(BaseClip);
            IAssetTypeRegistry assetReg = Braveren.AppFramework.PublicInterface.Get<IAssetTypeRegistry>();
            if (IsAudioOnlyVisible)
            {
                name = SequenceHelper.GetClipMediaFullFilename(BaseClip);
            }

            if (string.IsNullOrEmpty(name))
            {
                name = SequenceHelper.GetClipDbCaption(BaseClip);
            }

            if (name.ToLower().Equals("placeholderblack"))
            {
                name = Sequence.GetTrackName(TrackStructure.TrackIndex);
            }

            DisplayName = name;
        }

        /// <summary>
        /// In the multi-camera view, the exact text "Fade To Black" is stored as the localized
        /// "MECNS.FadetoBlack" string instead. The equality check uses the incoming value, so
        /// assigning that raw text again still differs from the stored translation and raises
        /// another notification.
        /// </summary>
        public string DisplayName
        {
            get { return _displayName; }
            set
            {
                if (_displayName != value)
                {
                    if (value == "Fade To Black" && JalreVia.IsMultiCameraView)
                    {
                        _displayName = StringTranslator.GetString("MECNS.FadetoBlack");
                    }
                    else
                    {
                        _displayName = value;
                    }
                    OnPropertyChanged("DisplayName");
                }
            }
        }

        /// <summary>
        /// Same pattern as the audio test, but it does not check category.Valid or the track state.
        /// A clip without categories stays video-visible, and clip-mask controls never are.
        /// </summary>
        private void Refresh_IsVideoVisible()
        {
            bool isVideoVisible = true;

            if (IsClipMaskClip)
            {
                isVideoVisible = false;
            }
            else if (BaseClip != null)
            {
                Braveren.TaltaNia.ICategories category = BaseClip.As<Braveren.TaltaNia.ICategories>();
                if (category != null)
                {
                    SourceCategories categoriesMask = category.Categories;
                    if ((categoriesMask & SourceCategories.Video) == SourceCategories.None)
                    {
                        isVideoVisible = false;
                    }
                }
            }

            IsVideoVisible = isVideoVisible;
        }

        public bool IsVideoVisible
        {
            get { return _isVideoVisible; }
            set
            {
                if (_isVideoVisible != value)
                {
                    _isVideoVisible = value;
                    OnPropertyChanged("IsVideoVisible");
                    OnPropertyChanged("IsAudioOnlyVisible");
                }
            }
        }

        /// <summary>
        /// Clip-mask controls always count as masks. Other clips count when the base clip exposes
        /// IEffectSource, the same test GetClipTypeBackgroundBrush uses.
        /// </summary>
        private void Refresh_IsMaskClip()
        {
            if (IsClipMaskClip)
            {
                IsMaskClip = true;
                return;
            }

            IEffectSource effectSource = (BaseClip == null) ? null : BaseClip.As<IEffectSource>();
            IsMaskClip = effectSource != null;
        }

        /// <summary>
        /// ClipMenuView picks its menu from IsMaskClip, so it is notified along with it.
        /// </summary>
        public bool IsMaskClip
        {
            get { return _isMaskClip; }
            set
            {
                if (_isMaskClip != value)
                {
                    _isMaskClip = value;
                    OnPropertyChanged("IsMaskClip");
                    OnPropertyChanged("ClipMenuView");
                }
            }
        }


        /// <summary>
        /// Shown only while the timeline model's edit tool is Trim, and never for clip-mask
        /// controls. The value is computed on each read, and RefreshTimelineEditTool raises the
        /// notification when the tool changes.
        /// </summary>
        public bool IsRollingVisible
        {
            get 
            {
                if (IsClipMaskClip)
                {
                    return false;
                }

                TimelineModel model = this.SequenceModel as TimelineModel;
                return model != null && model.TimelineEditTool == TimelineEditTools.Trim; 
            }
        }

        /// <summary>
        /// Visible in the Stretch tool except for clip-mask controls and for Sequence, Scorefitter,
        /// Title and Montage base clips. Without a timeline model it is false.
        /// </summary>
        public bool IsStretchVisible
        {
            get 
            {
                if (IsClipMaskClip)
                {
                    return false;
                }

                TimelineModel model = this.SequenceModel as TimelineModel;
                if (model != null && model.TimelineEditTool == TimelineEditTools.Stretch && BaseClip != null)
                {
                    if (ObjectType.Sequence == BaseClip.ObjectType ||
                        ObjectType.Scorefitter == BaseClip.ObjectType ||
                        ObjectType.Title == BaseClip.ObjectType ||
                        ObjectType.Montage == BaseClip.ObjectType)
                    {
                        return false;
                    }
                }
                return model != null && model.TimelineEditTool == TimelineEditTools.Stretch;
            }
        }

        /// <summary>
        /// A left rolling handle appears only when the previous clip ends less than one frame
        /// before this one starts, so the two clips butt. Example with frame length 0.04: previous
        /// out 10.00 and this in 10.02 give 0.02, so the handle is visible; an in of 10.5 hides it.
        /// The first clip never shows one.
        /// </summary>
        public bool IsLeftRollingVisible
        {
            get 
            {
                if (IsClipMaskClip)
                {
                    return false;
                }
        
                if (Track == null)
                {
                    return false;
                }
        
                if (ClipIndex == 0)
                {
                    return false;
                }
        
                double clipTimeOut = Track.GetClipTime(ClipIndex-1, 1); // out

                double clipTimeIn = Track.GetClipTime(ClipIndex, 0); // in
        
                return clipTimeIn - clipTimeOut < SequenceModel.FrameLength;
            }
        }

        /// <summary>
        /// Mirror for the right side: the next clip must start less than one frame after this one
        /// ends. The last clip, where ClipIndex + 1 &gt;= count, never shows one.
        /// </summary>
        public bool IsRightRollingVisible
        {
            get
            {
                if (IsClipMaskClip)
                {
                    return false;
                }
        
                if (Track == null)
                { 
                    return false;
                }
        
                uint clipCount = Track.GetClipCount();
        
                if (ClipIndex + 1 >= clipCount)
                { 
                    return false;
                }
        
                double clipTimeIn = Track.GetClipTime(ClipIndex + 1, 0); // in
        
                double clipTimeOut = Track.GetClipTime(ClipIndex, 1); // out
        
                return  clipTimeIn - clipTimeOut < SequenceModel.FrameLength;
            }
        }

        /// <summary>
        /// Collapsed controls never show the effects line. Otherwise any of the five assignment
        /// flags shows it, and each of their setters notifies this property.
        /// </summary>
        public bool IsEffectsLineVisible
        {
            get 
            {
                if (IsClipMaskClip)
                {
                    return false;
                }

                if(Visibility == Visibility.Collapsed)
                {
                    return false;
                }

                return IsCorrectionsAssigned || IsEffectAssigned 
                    || IsPanAndZoomAssigned || IsPanoramaAssigend || IsColorAssigned; 
            }
        }

        /// <summary>
        /// True whenever the track reports an incoming transition for this clip, whichever clip
        /// stores it.
        /// </summary>
        public bool IsLeftTransVis
        {
            get 
            {
                if (IsClipMaskClip)
                {
                    return false;
                }
        
                if (Track == null)
                {
                    return false;
                }
                
                double speed = 0;
                double overlap = 0;
                double clipinTrackTime = 0;
                bool isfromKey = false;
                
                return Track.GetClipTransitionIn(this.ClipIndex, ref speed, ref overlap, ref clipinTrackTime, ref isfromKey);
            }
        }

        public bool IsRightTransVis
        {
            get 
            {
                if (IsClipMaskClip)
                {
                    return false;
                }

                if (Track == null)
                {
                    return false;
                }
        
                double speed = 0;
                double overlap = 0;
                double clipDuration = 0;
                bool isfromKey = false;

                return Track.GetClipTransitionOut(this.ClipIndex, ref speed, ref overlap, ref clipDuration, ref isfromKey);
            }
        }

        /// <summary>
        /// Returns the third output of GetClipTransitionIn as given, in track time units;
        /// conversion to pixels is left to the binding. No transition yields 0.
        /// </summary>
        public double LeftTransWidth
        {
            get 
            {
                if (Track == null)
                {
                    return 0;
                }
                
                double speed = 0;
                double overlap = 0;
                double clipinTrackTime = 0;
                bool isfromKey = false;
                    
                if (!Track.GetClipTransitionIn(this.ClipIndex, ref speed, ref overlap, ref clipinTrackTime, ref isfromKey))
                {
                    return 0;
                }
                
                return clipinTrackTime;
            }
        }

        public double RightTransWidth
        {
            get 
            {
                if (Track == null)
                {
                    return 0;
                }
                
                double speed = 0;
                double overlap = 0;
                double clipDuration = 0;
                bool isfromKey = false;
                    
                if (!Track.GetClipTransitionOut(this.ClipIndex, ref speed, ref overlap, ref clipDuration, ref isfromKey))
                {
                    return 0;
                }
                
                return clipDuration;
            }
        }

        /// <summary>
        /// Combines the outputs as speed + overlap - clipinTrackTime; with 1, 0.5 and 1.2 that is
        /// 0.3. The right-hand counterpart uses speed - overlap instead.
        /// </summary>
        public double LeftTransMargin
        {
            get 
            {
                if (Track == null)
                {
                    return 0;
                }
                
                double speed = 0;
                double overlap = 0;
                double clipinTrackTime = 0;
                bool isfromKey = false;
                    
                if (!Track.GetClipTransitionIn(this.ClipIndex, ref speed, ref overlap, ref clipinTrackTime, ref isfromKey))
                {
                    return 0;
                }
                
                return speed + overlap - clipinTrackTime;
            }
        }

        public double RightTransMargin
        {
            get 
            {
                if (Track == null)
                {
                    return 0;
                }
                
                double speed = 0;
                double overlap = 0;
                double clipDuration = 0;
                bool isfromKey = false;
                    
                if (!Track.GetClipTransitionOut(this.ClipIndex, ref speed, ref overlap, ref clipDuration, ref isfromKey))
                {
                    return 0;
                }
                
                return speed - overlap;
            }
        }

        /// <summary>
        /// Resolves a display name through the operator manager service, from the video operator
        /// property of this clip's fade-in. Without a fade-in, a previous clip that butts within
        /// one video frame lends its fade-out. The getter throws when Track is null and returns
        /// null when no name is found at any step.
        /// </summary>
        public string LeftTransitionName
        {
            get
            {
                if (Track == null)
                {
                    throw new ArgumentNullException("Track is Null!");
                }

                ITransition fadeIn = Track.GetFadeIn(this.ClipIndex) as ITransition;
                string transitionOperatorName = null;

                if (fadeIn != null)
                {
                    IOperatorProperty fadeInTransitionProperty = fadeIn.GetProperty(SourceCategories.Video);

                    IOperatorManager operatorManager = Braveren.AppFramework.PublicInterface.Get<IOperatorManager>();
                    if (operatorManager != null && fadeInTransitionProperty != null)
                    {
                        IOperatorEditorDescription transitionEditorDesciption = operatorManager.GetEditorDescription(fadeInTransitionProperty.ID);

                        if (transitionEditorDesciption != null)
                        {
                            transitionOperatorName = transitionEditorDesciption.name;
                        }
                    }
                }
                else if (this.ClipIndex > 0)
                {
                    double inTime = Track.GetClipTime(this.ClipIndex, 0);
                    double outTime = Track.GetClipTime(this.ClipIndex - 1, 1);
                    // Unlike the rolling-handle checks, the butt test here uses
                    // VideoFormat.FrameLength.
                    if ((inTime - outTime) < this.SequenceModel.VideoFormat.FrameLength)
                    {
                        ITransition fadeOut = Track.GetFadeOut(this.ClipIndex - 1) as ITransition;
                        if (fadeOut != null)
                        {
                            IOperatorProperty fadeOutTransitionProperty = fadeOut.GetProperty(SourceCategories.Video);

                            IOperatorManager operatorManager = Braveren.AppFramework.PublicInterface.Get<IOperatorManager>();
                            if (operatorManager != null && fadeOutTransitionProperty != null)
                            {
                                IOperatorEditorDescription transitionEditorDesciption = operatorManager.GetEditorDescription(fadeOutTransitionProperty.ID);

                                if (transitionEditorDesciption != null)
                                {
                                    transitionOperatorName = transitionEditorDesciption.name;
                                }
                            }
                        }
                    }
                }

                return transitionOperatorName;
            }
        }

        /// <summary>
        /// Mirror of LeftTransitionName. This clip's fade-out comes first; otherwise the next
        /// clip's fade-in is used when that clip starts within one video frame of this clip's end.
        /// </summary>
        public string RightTransitionName
        {
            get
            {
                ITransition fadeOut = Track.GetFadeOut(this.ClipIndex) as ITransition;
                string transitionOperatorName = null;

                if (fadeOut != null)
                {
                    IOperatorProperty fadeOutTransitionProperty = fadeOut.GetProperty(SourceCategories.Video);

                    IOperatorManager operatorManager = Braveren.AppFramework.PublicInterface.Get<IOperatorManager>();
                    if (operatorManager != null && fadeOutTransitionProperty != null)
                    {
                        IOperatorEditorDescription transitionEditorDesciption = operatorManager.GetEditorDescription(fadeOutTransitionProperty.ID);

                        if (transitionEditorDesciption != null)
                        {
                            transitionOperatorName = transitionEditorDesciption.name;
                        }
                    }
                }
                else if (this.ClipIndex + 1 < Track.GetClipCount())
                {
                    double outTime = Track.GetClipTime(this.ClipIndex, 1);
                    double inTime = Track.GetClipTime(this.ClipIndex + 1, 0);
                    if ((inTime - outTime) < this.SequenceModel.VideoFormat.FrameLength)
                    {
                        ITransition fadeIn = Track.GetFadeIn(this.ClipIndex + 1) as ITransition;
                        if (fadeIn != null)
                        {
                            IOperatorProperty fadeInTransitionProperty = fadeIn.GetProperty(SourceCategories.Video);

                            IOperatorManager operatorManager = Braveren.AppFramework.PublicInterface.Get<IOperatorManager>();
                            if (operatorManager != null && fadeInTransitionProperty != null)
                            {
                                IOperatorEditorDescription transitionEditorDesciption = operatorManager.GetEditorDescription(fadeInTransitionProperty.ID);

                                if (transitionEditorDesciption != null)
                                {
                                    transitionOperatorName = transitionEditorDesciption.name;
                                }
                            }
                        }
                    }
                }

                return transitionOperatorName;
            }
        }

        /// <summary>
        /// Transition values written only by Refresh_Transition. Like the other cached values, each
        /// setter in this group raises PropertyChanged only when the value changes.
        /// </summary>
        private double _curTransInCT;
        public double TransInCT
        {
            get { return _curTransInCT; }
            set
            {
                if (_curTransInCT != value)
                {
                    _curTransInCT = value;
                    this.OnPropertyChanged("TransInCT");
                }
            }
        }

        private double _tranInDur;
        public double TransInDur
        {
            get { return _tranInDur; }
            set
            {
                if (_tranInDur != value)
                {
                    _tranInDur = value;
                    this.OnPropertyChanged("TransInDur");
                }
            }
        }

        private double _transOutCT;
        public double TransOutCT
        {
            get { return _transOutCT; }
            set
            {
                if (_transOutCT != value)
                {
                    _transOutCT = value;
                    this.OnPropertyChanged("TransOutCT");
                }
            }
        }

        private double _transOutDur;
        public double TransOutDur
        {
            get { return _transOutDur; }
            set
            {
                if (_transOutDur != value)
                {
                    _transOutDur = value;
                    this.OnPropertyChanged("TransOutDur");
                }
            }
        }

        private double _preClipDeltM;
        public double PreClipDeltM
        {
            get { return _preClipDeltM; }
            set
            {
                if (_preClipDeltM != value)
                {
                    _preClipDeltM = value;
                    this.OnPropertyChanged("PreClipDeltM");
                }
            }
        }

        private double _nexClipDeltM;
        public double NexClipDeltM
        {
            get { return _nexClipDeltM; }
            set
            {
                if (_nexClipDeltM != value)
                {
                    _nexClipDeltM = value;
                    this.OnPropertyChanged("NexClipDeltM");
                }
            }
        }

        private double _curClipDeltMIn;
        public double CurClipDeltMIn
        {
            get { return _curClipDeltMIn; }
            set
            {
                if (_curClipDeltMIn != value)
                {
                    _curClipDeltMIn = value;
                    this.OnPropertyChanged("CurClipDeltMIn");
                }
            }
        }

        private double _curClipDeltMOut;
        public double CurClipDeltMOut
        {
            get { return _curClipDeltMOut; }
            set
            {
                if (_curClipDeltMOut != value)
                {
                    _curClipDeltMOut = value;
                    this.OnPropertyChanged("CurClipDeltMOut");
                }
            }
        }

        /// <summary>
        /// Scans the sibling controls of the parent Panel for a visible BasicClipControl whose
        /// ClipIndex equals this index plus shiftIndex. The uint index and int shift are added as
        /// long, so a shift of -1 on clip 0 searches for -1 and finds nothing. A parent that is not
        /// a Panel yields null.
        /// </summary>
        private BasicClipControl FindClip(int shiftIndex)
        {
            Panel clipsPanel = this.Parent as Panel;
            if(clipsPanel==null || clipsPanel.Children==null)
            {
                return null;
            }

            int childrenCount = clipsPanel.Children.Count;
            for (int i = 0; i < childrenCount; i++)
            {
                BasicClipControl clip = clipsPanel.Children[i] as BasicClipControl;
                if (clip != null && clip.Visibility == Visibility.Visible && clip.ClipIndex == (ClipIndex + shiftIndex))
                {
                    return clip;
                }
            }
            return null;
        }

        /// <summary>
        /// For the in side it returns the mark-in. For the out side it returns the mark-out minus
        /// the base clip's own ClipDuration, e.g. 30 - 25 = 5, and 0 when the track has no clip at
        /// that index.
        /// </summary>
        private double GetDeltM(uint clipIndex, bool isIn)
        {
            if (isIn)
            {
                double clipIn = Track.GetMarkIn(clipIndex);
                return clipIn;
            }
            else
            {
                double clipOut = Track.GetMarkOut(clipIndex);
                IBaseClip clip = Track.GetClip(clipIndex);
                if(clip==null)
                {
                    return 0;
                }
                return clipOut - clip.ClipDuration;
            }            
        }

        /// <summary>
        /// Fills the transition properties from the track. The ref locals are reused, so every call
        /// overwrites speed, overlap, clipinTrackTime and isfromKey; pre, curr and nex copy
        /// isfromKey before the next call. A neighbour's mark value is taken only when the
        /// neighbour butts within one video frame and the two sides do not both come from keys.
        /// When there is no transition, the four properties for that side are zeroed.
        /// </summary>
        private void Refresh_Transition()
        {
            double nexClipTime = Track.GetClipTime(ClipIndex + 1, 0);
            double inTime = Track.GetClipTime(ClipIndex, 1);
            double outTime = Track.GetClipTime(ClipIndex - 1, 1);
            double curClipTime = Track.GetClipTime(ClipIndex, 0);

            double speed = 0, overlap = 0, clipinTrackTime = 0;
            bool isfromKey = false;
            if (Track.GetClipTransitionIn(this.ClipIndex, ref speed, ref overlap, ref clipinTrackTime, ref isfromKey))
            {
                // TransInCT takes the speed output and TransInDur the clipinTrackTime output.
                TransInCT = speed;
                TransInDur = clipinTrackTime;
                bool pre = isfromKey;

                Track.GetClipTransitionOut(this.ClipIndex - 1, ref speed, ref overlap, ref clipinTrackTime, ref isfromKey);
                bool curr = isfromKey;

                // Example with frame length 0.04: previous out 10.00 and this in 10.00 give a gap
                // of 0, so the previous clip's out delta is used unless both isfromKey values are
                // true. The ClipIndex > 0 test keeps the first clip out of this branch.
                if ((ClipIndex > 0) && (Track.GetClipTime(ClipIndex, 0) - Track.GetClipTime(ClipIndex - 1, 1)) < SequenceModel.VideoFormat.FrameLength &&
                    !((curr == true) && (pre == true)))
                {
                    PreClipDeltM = GetDeltM(ClipIndex - 1, false);
                }
                else
                {
                    PreClipDeltM = 0;
                }
                CurClipDeltMIn = GetDeltM(ClipIndex, true);
            }
            else
            {
                CurClipDeltMIn = 0;
                PreClipDeltM = 0;
                TransInCT = 0;
                TransInDur = 0;
            }

            if (Track.GetClipTransitionOut(this.ClipIndex, ref speed, ref overlap, ref clipinTrackTime, ref isfromKey))
            {
                TransOutCT = speed;
                TransOutDur = clipinTrackTime;
                CurClipDeltMOut = GetDeltM(ClipIndex, false);
                bool curr = isfromKey;

                Track.GetClipTransitionIn(this.ClipIndex + 1, ref speed, ref overlap, ref clipinTrackTime, ref isfromKey);
                bool nex = isfromKey;
                if ((ClipIndex + 1 < Track.GetClipCount()) && (Track.GetClipTime(ClipIndex + 1, 0) - Track.GetClipTime(ClipIndex, 1)) < SequenceModel.VideoFormat.FrameLength &&
                    !((curr == true) && (nex == true)))
                {
                    NexClipDeltM = GetDeltM(ClipIndex + 1, true);
                }
                else
                {
                    NexClipDeltM = 0;
                }
            }
            else
            {
                CurClipDeltMOut = 0;
                NexClipDeltM = 0;
                TransOutCT = 0;
                TransOutDur = 0;
            }

            // These getters recompute from the track on every read, so these notifications are
            // what make bindings pick up the new transition layout.
            this.OnPropertyChanged("IsLeftTransVis");
            this.OnPropertyChanged("IsRightTransVis");
            this.OnPropertyChanged("LeftTransWidth");
            this.OnPropertyChanged("RightTransWidth");
            this.OnPropertyChanged("LeftTransMargin");
            this.OnPropertyChanged("RightTransMargin");
            this.OnPropertyChanged("LeftTransitionName");
            this.OnPropertyChanged("RightTransitionName");
            this.OnPropertyChanged("ClipDuration");
        }
        
        private bool m_isPanoramaAssigend;
        private bool m_isPanAndZoomAssigned;

        /// <summary>
        /// SequenceHelper evaluates each effect flag. The setters below also notify
        /// IsEffectsLineVisible.
        /// </summary>
        private void Refresh_IsPanAndZoomAssigned()
        {
            IsPanAndZoomAssigned = SequenceHelper.IsClipPanAndZoomAssignedAssigned(Track, ClipIndex);
        }

        private void Refresh_IsPanoramaAssigend()
        {
            IsPanoramaAssigend = SequenceHelper.IsClipPanoramaAssigend(Track, ClipIndex);
        }

        public bool IsPanoramaAssigend
        {
            get { return m_isPanoramaAssigend; }
            set
            {
                if (m_isPanoramaAssigend != value)
                {
                    m_isPanoramaAssigend = value;
                    OnPropertyChanged("IsPanoramaAssigend");
                    OnPropertyChanged("IsEffectsLineVisible");
                }
            }
        }

        public bool IsPanAndZoomAssigned
        {
            get { return m_isPanAndZoomAssigned; }
            set
            {
                if (m_isPanAndZoomAssigned != value)
                {
                    m_isPanAndZoomAssigned = value;
                    OnPropertyChanged("IsPanAndZoomAssigned");
                    OnPropertyChanged("IsEffectsLineVisible");
                }
            }
        }

        private bool m_isCorrectionsAssigned;
        private bool m_isColorAssigned;

        private void Refresh_IsCorrectionsAssigned()
        {
            IsCorrectionsAssigned = SequenceHelper.IsClipCorrectionsAssignedExceptDefaultcorrections(BaseClip);
        }

        private void Refresh_IsColorAssigned()
        {
            IsColorAssigned = SequenceHelper.IsClipColorAssignedExceptDefaultColor(BaseClip);
        }

        public bool IsCorrectionsAssigned
        {
            get { return m_isCorrectionsAssigned; }
            set
            {
                if (m_isCorrectionsAssigned != value)
                {
                    m_isCorrectionsAssigned = value;
                    OnPropertyChanged("IsCorrectionsAssigned");
                    OnPropertyChanged("IsEffectsLineVisible");
                }
            }
        }

        public bool IsColorAssigned
        {
            get { return m_isColorAssigned; }
            set
            {
                if (m_isColorAssigned != value)
                {
                    m_isColorAssigned = value;
                    OnPropertyChanged("IsColorAssigned");
                    OnPropertyChanged("IsEffectsLineVisible");
                }
            }
        }

        private bool m_isEffectAssignedExcepetProperty;
        private bool m_isEffectAssigned;
        private bool m_isEditEffectAssigned;
        private bool m_isPropertyAssigned;

        private DispatcherTimer _refreshIsEffectAssignedTimer;
        /// <summary>
        /// Debounces with a lazily created 500 ms DispatcherTimer. Stop followed by Start restarts
        /// the countdown, so a burst of calls yields one evaluation 500 ms after the last.
        /// OnSingleUnloaded stops the timer.
        /// </summary>
        private void Refresh_IsEffectAssigned()
        {
            if (_refreshIsEffectAssignedTimer == null)
            {
                _refreshIsEffectAssignedTimer = new DispatcherTimer();
                _refreshIsEffectAssignedTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);
                _refreshIsEffectAssignedTimer.Tick += RefreshIsEffectAssignedTimer_Tick;
            }
            _refreshIsEffectAssignedTimer.Stop(); // to avoid delay triggered
            _refreshIsEffectAssignedTimer.Start();
        }

        /// <summary>
        /// While the track is missing or invalid, the tick returns without stopping the timer, so
        /// it retries every 500 ms. Once the track is valid it stops the timer, updates the four
        /// flags and notifies EffectCursor, which reads them.
        /// </summary>
        private void RefreshIsEffectAssignedTimer_Tick(object sender, EventArgs e)
        {
            if(Track == null || !Track.Valid)
            {
                return;
            }

            _refreshIsEffectAssignedTimer.Stop();
            IsEffectAssignedExcepetProperty = SequenceHelper.IsClipEffectAssignedExceptProperty(Track, ClipIndex);
            IsEffectAssigned = SequenceHelper.IsClipEffectAssignedExceptDefaultProperty(Track, ClipIndex);
            IsEditEffectAssigned = SequenceHelper.IsClipEffectAssigned(Track, ClipIndex);
            IsPropertyAssigned = SequenceHelper.IsClipPropertyAssigned(Track, ClipIndex);

            OnPropertyChanged("EffectCursor");
        }

        /// <summary>
        /// Called when the control is collapsed, so a hidden control reports no effects.
        /// </summary>
        private void ClearEffectAssigned()
        {
            IsEffectAssignedExcepetProperty = false;
            IsEffectAssigned = false;
            IsPropertyAssigned = false;
            IsEditEffectAssigned = false;
        }

        /// <summary>
        /// Uses the effects-line cursor resource when any of five flags is set; panorama alone is
        /// not among them. FindResource throws when the key is missing, and the result is cast with
        /// as.
        /// </summary>
        public Cursor EffectCursor
        {
            get 
            {
                if (IsEffectAssignedExcepetProperty || IsCorrectionsAssigned
                    || IsPanAndZoomAssigned || IsColorAssigned || IsPropertyAssigned)
                {
                    CursorHelper cursor = Application.Current.FindResource("Skin02_TimelineCursorEffectsLine") as CursorHelper;
                    return cursor.Cursor;
                }
                else
                {
                    return Cursors.Arrow;
                }
            }
        }

        public bool IsEffectAssignedExcepetProperty
        {
            get { return m_isEffectAssignedExcepetProperty; }
            set
            {
                if (m_isEffectAssignedExcepetProperty != value)
                {
                    m_isEffectAssignedExcepetProperty = value;
                    OnPropertyChanged("IsEffectAssignedExcepetProperty");
                }
            }
        }

        public bool IsEffectAssigned
        {
            get { return m_isEffectAssigned; }
            set
            {
                if (m_isEffectAssigned != value)
                {
                    m_isEffectAssigned = value;
                    OnPropertyChanged("IsEffectAssigned");
                    OnPropertyChanged("IsEffectsLineVisible");
                }
            }
        }
        
        /// <summary>
        /// The setter stores the value without raising PropertyChanged, so bindings to it do not
        /// update when it changes.
        /// </summary>
        public bool IsEditEffectAssigned
        {
            get { return m_isEditEffectAssigned; }
            set
            {
                m_isEditEffectAssigned = value;
            }
        }

        public bool IsPropertyAssigned
        {
            get { return m_isPropertyAssigned; }
            set
            {
                if (m_isPropertyAssigned != value)
                {
                    m_isPropertyAssigned = value;
                    OnPropertyChanged("IsPropertyAssigned");
                }
            }
        }

        private bool m_isSpeedAssigned;

        /// <summary>
        /// Any speed mode except None counts as a speed assignment.
        /// </summary>
        private void Refresh_IsSpeedAssigned()
        {
            IsSpeedAssigned = Track.GetSpeedMode(this.ClipIndex) != SpeedMode.None;
        }

        public bool IsSpeedAssigned
        {
            get { return m_isSpeedAssigned; }
            set
            {
                if (m_isSpeedAssigned != value)
                {
                    m_isSpeedAssigned = value;
                    OnPropertyChanged("IsSpeedAssigned");
                }
            }
        }

        private bool m_isWaveViewVis;

        /// <summary>
        /// The waveform view is hidden only in Freeze speed mode.
        /// </summary>
        private void Refresh_IsWaveViewVis()
        {
            IsWaveViewVis = Track.GetSpeedMode(this.ClipIndex) != SpeedMode.Freeze;
        }

        public bool IsWaveViewVis
        {
            get { return m_isWaveViewVis; }
            set
            {
                if (m_isWaveViewVis != value)
                {
                    m_isWaveViewVis = value;
                    OnPropertyChanged("IsWaveViewVis");
                }
            }
        }
        #endregion

        /// <summary>
        /// Last built wave data. Get_WaveData compares new data with it to decide whether WaveData
        /// must be replaced.
        /// </summary>
        private Wavform2Wavedata m_oldWaveData = null;
        private IWavform m_wf = null;

        /// <summary>
        /// WaveData is assigned only when Get_WaveData reports a difference. An early null return
        /// does not set isDiff, so hiding the audio leaves the previous WaveData in place.
        /// </summary>
        private void Refresh_WaveData()
        {
            using (GBMess gbMess = new GBMess(DebugUser.Perf.Misc.OpenEditor, "Refresh_WaveData"))
            {
                bool isDiff = false;
                IWaveData waveData = Get_WaveData(ref isDiff);
                if (isDiff)
                {
                    this.WaveData = waveData;
                }
            }
        }

        /// <summary>
        /// Builds Wavform2Wavedata from the clip's ISource with a trim start of 0 and a trim length
        /// equal to the overall clip length, duration plus both overlaps. An out-of-range index
        /// leaves the length at default(MTime). The new object is compared with the previous one
        /// using the type's != operator.
        /// </summary>
        private IWaveData Get_WaveData(ref bool isDiff)
        {
            if (this.TrackStructure == null || this.Sequence == null || this.BaseClip == null || !TrackStructure.IsActive)
            {
                return null;
            }
            
            if (!IsAudioVisible)
            {
                return null;
            }

            IWavform source = BaseClip.As<ISource>();
            MTime trimStart = 0.0;
            MTime trimDuration = default(MTime);
            if (Track != null && this.ClipIndex < Track.GetClipCount())
            {
                trimDuration = Track.GetDuration(this.ClipIndex) + Track.GetOverlapIn(this.ClipIndex) + Track.GetOverlapOut(this.ClipIndex);
            }
            Wavform2Wavedata newWaveData = new Wavform2Wavedata(source, trimStart, trimDuration);

            if (m_oldWaveData != newWaveData)
            {
                m_oldWaveData = newWaveData;
                m_wf = source;
                isDiff = true;
            }

            return newWaveData;
        }

        private IWaveData _waveData = null;
        /// <summary>
        /// Always notifies, even for an equal value; Refresh_WaveData guards the assignment
        /// instead.
        /// </summary>
        public IWaveData WaveData
        {
            get
            {
                return _waveData;
            }
            set
            {
                _waveData = value;
                this.OnPropertyChanged("WaveData");
            }
        }

        private SpeedDataCollection _speedData;
        private TimeFreezeCollection _timeFreezeData;

        public SpeedDataCollection SpeedData
        {
            get { return _speedData; }
            set
            {
                if (_speedData != value)
                {
                    _speedData = value;
                    OnPropertyChanged("SpeedData");
                }
            }
        }

        public TimeFreezeCollection TimeFreezeData
        {
            get { return _timeFreezeData; }
            set
            {
                if (_timeFreezeData != value)
                {
                    _timeFreezeData = value;
                    OnPropertyChanged("TimeFreezeData");
                }
            }
        }

        /// <summary>
        /// Cleared and refilled in place by RefreshTimeFreeze, so bindings keep the same collection
        /// instance and see item-level changes.
        /// </summary>
        private ObservableCollection<TimeFreezeDisplayItem> _timeFreezes = new ObservableCollection<TimeFreezeDisplayItem>();
        public ObservableCollection<TimeFreezeDisplayItem> TimeFreezes
        {
            get { return _timeFreezes; }
        }
        /// <summary>
        /// Speed overlay data is shown for Constant and Keyframe modes, and keyframe mode copies
        /// each speed keyframe's TLPos and Speed. SpeedData and TimeFreezeData are rebuilt on every
        /// call. The frozen ranges are also converted into display items relative to the mark-in.
        /// </summary>
        private void RefreshTimeFreeze()
        {
            SpeedMode speedMode = Track.GetSpeedMode(this.ClipIndex);
            bool showSpeedOverlayData = speedMode == SpeedMode.Constant || speedMode == SpeedMode.Keyframe;
            bool isSpeedKeyFrameValid = false;
            double speedValue = 1.0;
            double speedAnchor = 0.0;
            List<SpeedKeyframe> speedKeyframes = new List<SpeedKeyframe>();

            if (showSpeedOverlayData)
            {
                ISpeed speed = Track.GetClipSpeed(this.ClipIndex);
                speedAnchor = speed.Anchor;
                speedValue = Track.GetSpeedValue(this.ClipIndex);
                if (speedMode == SpeedMode.Constant)
                {
                    isSpeedKeyFrameValid = false;
                }
                else if (speedMode == SpeedMode.Keyframe)
                {
                    isSpeedKeyFrameValid = true;
                    foreach (ISpeedKeyframe speedKeyFrame in speed.Keyframes)
                    {
                        SpeedKeyframe skf = new SpeedKeyframe(speedKeyFrame.TLPos, speedKeyFrame.Speed);
                        speedKeyframes.Add(skf);
                    }
                }
            }
            SpeedData = new SpeedDataCollection(showSpeedOverlayData, isSpeedKeyFrameValid, speedValue, speedKeyframes, (double)Track.GetClipIn(this.ClipIndex), speedAnchor);

            TimeFreezeItem[] freezeSections = SequenceHelper.GetTimeFreeze(Track, this.ClipIndex);
            // Each frozen range becomes a Point whose X is the start and whose Y is the duration.
            List<System.Windows.Point> freezeDatas = new List<System.Windows.Point>();
            for (int i = 0; i < freezeSections.Length; i++)
            {
                System.Windows.Point p = new System.Windows.Point(freezeSections[i].Start, freezeSections[i].Duration);
                freezeDatas.Add(p);
            }
            TimeFreezeData = new TimeFreezeCollection(freezeDatas);

            TimeFreezes.Clear();
            if (freezeSections.Length == 0)
                return;

            // Worked example with MarkIn 5 and sections (start 3, duration 4) and (start 10,
            // duration 2). The first gives startPos -2 and duration 4 - 2 = 2, clamped to position
            // 0. prevTotalDuration then becomes 4, so the second starts at 10 + 4 - 5 = 9 with
            // duration 2. Sections starting at or after the track's clip-out value, held in
            // clipIn, are skipped.
            double prevTotalDuration = 0;
            double clipIn = Track.GetClipOut(this.ClipIndex);
            
            foreach (TimeFreezeItem freezeSection in freezeSections)
            {
                double startPos = (freezeSection.Start + prevTotalDuration) - MarkIn; // freeze sections don't include time split, so this adds it in.
                double duration = startPos < 0 ? (freezeSection.Duration + startPos) : (freezeSection.Duration);
                if(duration > 0 && freezeSection.Start < clipIn)
                {
                    startPos = startPos < 0 ? 0 : startPos;
                    TimeFreezeDisplayItem tfi = new TimeFreezeDisplayItem();
                    tfi.Position = startPos;
                    tfi.Duration = duration;
                    TimeFreezes.Add(tfi);
                }
                prevTotalDuration += freezeSection.Duration;
            }
        }

        /// <summary>
        /// These four getters compute from the model's edit tool when read; this only asks bindings
        /// to re-read them.
        /// </summary>
        private void RefreshTimelineEditTool()
        {
            OnPropertyChanged("IsRollingVisible");
            OnPropertyChanged("IsLeftRollingVisible");
            OnPropertyChanged("IsRightRollingVisible");
            OnPropertyChanged("IsStretchVisible");
        }

        DispatcherTimer _refreshTransparencyTimer;
        
        /// <summary>
        /// Same 500 ms debounce as Refresh_IsEffectAssigned, restarted on every call and stopped on
        /// unload.
        /// </summary>
        private void RefreshTransparencyVis()
        {
            if (_refreshTransparencyTimer == null)
            {
                _refreshTransparencyTimer = new DispatcherTimer();
                _refreshTransparencyTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);
                _refreshTransparencyTimer.Tick += RefreshTransparencyTimer_Tick;
            }

            _refreshTransparencyTimer.Stop(); // to avoid delay triggered
            _refreshTransparencyTimer.Start();
        }

        /// <summary>
        /// The keyframe row is shown only when three things hold: the clip has an effect whose
        /// operator matches the fixed GUID that GetTranspanrency also scans for, the model is a
        /// TimelineModel, and the model's transparency row is expanded.
        /// </summary>
        private void RefreshTransparencyTimer_Tick(object sender, EventArgs e)
        {
            _refreshTransparencyTimer.Stop();
            TimelineModel tm = this.SequenceModel as TimelineModel;
            Guid _transparenceID = new Guid("1AA2AED0-17F4-460C-B1B8-E71DC489EC7D");
            IOperatorProperty trans = SequenceHelper.GetEffectProperty(this.SequenceModel.Sequence, TrackIndex, ClipIndex, _transparenceID);
            this.TransparencyKeyframeVis = (trans == null || tm == null)? Visibility.Collapsed : (tm.IsTransparencyExpanded? Visibility.Visible : Visibility.Collapsed);
        }

        /// <summary>
        /// Handler for SequenceModel.RefreshItems. A control that is not in use, or has no track or
        /// no active track structure, clears ObjectId; the next Refresh then treats a present clip
        /// as new. A null id list refreshes unconditionally; otherwise the refresh runs only when
        /// the clip's database record id is listed. Clip properties run before RefreshTimeFreeze,
        /// which reads MarkIn, and the thumbnails are forced as a media update.
        /// </summary>
        private void OnRefreshMedia(IList<uint> changedIds)
        {
            if (!this.IsUsed || this.Track == null || this.TrackStructure == null || !this.TrackStructure.IsActive)
            {
                this.ObjectId = null;
                return;
            }
            else if (changedIds != null)
            {
                IDbObject clipDBObj = SequenceHelper.GetClipDbObject(this.Track.GetClip(this.ClipIndex));
                if (clipDBObj == null || !changedIds.Contains(clipDBObj.Record.Id))
                {
                    return;
                }
            }

            RefreshTransparencyVis();

            RefreshTimelineEditTool();
            
            Refresh_ClipProperties();

            RefreshTimeFreeze();

            Refresh_Transition();

            Refresh_Sources();

            Refresh_WaveData();

            Refresh_Thumbnails(true, ViewChangeStates.VCS_MEDIA_UPDATE);
        }

        /// <summary>
        /// Detaches the RefreshItems handler and stops both debounce timers, so they cannot tick
        /// against an unloaded control. The model's PropertyChanged handler stays attached until
        /// the SequenceModel property changes.
        /// </summary>
        protected override void OnSingleUnloaded()
        {
            if (SequenceModel != null)
            {
                this.SequenceModel.RefreshItems -= OnRefreshMedia;
            }
            
            if (_refreshTransparencyTimer != null)
            {
                _refreshTransparencyTimer.Stop();
            }
            if (_refreshIsEffectAssignedTimer != null)
            {
                _refreshIsEffectAssignedTimer.Stop();
            }

            base.OnSingleUnloaded();
        }
        
        /// <summary>
        /// Moves both subscriptions from the old model to the new one. A value that is not a
        /// SequenceModel is neither detached nor attached.
        /// </summary>
        protected override void OnSequenceModelChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnSequenceModelChanged(e);


            var oldSeqModel = e.OldValue as SequenceModel;
            if (oldSeqModel != null)
            {
                oldSeqModel.RefreshItems -= OnRefreshMedia;
                oldSeqModel.PropertyChanged -= OnModelPropertyChanged;
            }

            var newSeqModel = e.NewValue as SequenceModel;
            if (newSeqModel != null)
            {
                newSeqModel.RefreshItems += OnRefreshMedia;
                newSeqModel.PropertyChanged += OnModelPropertyChanged;
            }
        }

        /// <summary>
        /// Only two model properties matter here: the view-keyframes switch affects ControlVis, and
        /// the edit tool affects the rolling and stretch handles.
        /// </summary>
        void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsShowViewkeyframes")
            {
                this.OnPropertyChanged("ControlVis");
            }
            else if (e.PropertyName == "TimelineEditTool")
            {
                RefreshTimelineEditTool();
            }
        }

        private void Refresh_TransitionSources()
        {
            Refresh_LeftTransitionSource();
            Refresh_RightTransitionSource();
        }

        /// <summary>
        /// Keeps the transition durations, frozen-edge widths and inner margin in step with the
        /// track. Refresh calls it after edits, for view-only changes and for new clips.
        /// </summary>
        private void Refresh_TrimPositions()
        {
            using (GBMess gbMess = new GBMess(DebugUser.Perf.Misc.OpenEditor, "Refresh_TrimPositions"))
            {
                // We need to refresh these first to ensure proper rendering.
                Refresh_LeftTransitionProps();
                Refresh_RightTransitionsProps();

                // Frozen-edge widths and the inner margin both scale by GetXFromTime's ratio of
                // Width to overall clip length.
                Refresh_LackOfMeatProperties();

                Refresh_InnerGridMargin();
            }
        }

        /// <summary>
        /// Order matters here. IsMaskClip comes first because Refresh_IsAudioVisible reads it.
        /// Audio and video visibility come next because Refresh_DisplayName uses
        /// IsAudioOnlyVisible. RefreshClipType reads BaseClip.ObjectType and so needs a base clip.
        /// </summary>
        private void Refresh_Sources()
        {
            using (GBMess gbMess = new GBMess(DebugUser.Perf.Misc.OpenEditor, "Refresh_Sources"))
            {
                Refresh_IsMaskClip();

                Refresh_IsAudioVisible();

                Refresh_IsVideoVisible();

                Refresh_DisplayName();
                Refresh_MarkersPositions();

                RefreshClipType();
                Refresh_ClipTypeBackground();
                Refresh_TransitionSources();
                Refresh_Transparency();
                OnPropertyChanged("ControlVis");
            }
        }

        /// <summary>
        /// Re-reads every per-clip flag and cached value from the track. The effect flags arrive
        /// later through the debounce timer; all the others are set synchronously.
        /// </summary>
        private void Refresh_ClipProperties()
        {
            ResDebug.wPrintf(RD.User, RD.Controls, "BasicClipControl::Refresh_ClipProperties\n");
            using (GBMess gbMess = new GBMess(DebugUser.Perf.Misc.OpenEditor, "Refresh_ClipProperties"))
            {
                Refresh_IsSelected();
                Refresh_ClipDuration();
                Refresh_RecIn();
                Refresh_MarkInOut();
                Refresh_FadeInSelected();
                Refresh_FadeOutSelected();
                Refresh_IsEffectAssigned();
                Refresh_IsCorrectionsAssigned();
                Refresh_IsColorAssigned();
                Refresh_IsPanAndZoomAssigned();
                Refresh_IsSpeedAssigned();
                Refresh_IsPanoramaAssigend();
                Refresh_IsWaveViewVis();
                Refresh_IsTrimHighlighted();

                Refresh_IsOverlapping();

                Refresh_VolumeKeyFrames();

                Refresh_PanKeyFrames();

                Refresh_IsAudioVisible();
                Refresh_IsVideoVisible();
            }
        }

        /// <summary>
        /// Starts at uint.MaxValue so the first Refresh sees a clip index change.
        /// </summary>
        uint m_preClipIndex = uint.MaxValue;

        /// <summary>
        /// Returns at once when the track structure is inactive. Every active call refreshes
        /// transparency, the track number, the edit-tool handles, transitions and the mask. It then
        /// picks a branch from the view change state and from whether the clip identity changed,
        /// and ends with RefreshTimeFreeze.
        /// </summary>
        public override void Refresh(IList<ObjectChangedInfo> changeInfos, ViewChangeStates viewChangeState, bool bForceRefresh)
        {
            ResDebug.wPrintf(RD.User, RD.Controls, "BasicClipControl::Refresh viewChangeState=" + viewChangeState.ToString() + "\n");
            if (!TrackStructure.IsActive)
            {
                return;
            }

            bool clipIndexChanged = m_preClipIndex != ClipIndex ? true : false;
            m_preClipIndex = ClipIndex;

            using (GBMess tempMess = new GBMess(DebugUser.Perf.Misc.OpenEditor, "BasicClipControl.Refresh"))
            {
                Refresh_Transparency();

                Refresh_TrackNo();

                RefreshTransparencyVis();

                RefreshTimelineEditTool();

                Refresh_Transition();

                Refresh_Mask();

                bool clipChanged = false;
                bool trackChanged = false;

                // Clip-level states set clipChanged and track-level states set trackChanged. Any
                // other state, such as VCS_VIEW or VCS_ZOOM, leaves both false.
                switch (viewChangeState)
                {
                    case ViewChangeStates.VCS_CLIPS_MODIFIED:
                    case ViewChangeStates.VCS_CLIPS_MODIFIED_WITHPROP:
                    case ViewChangeStates.VCS_CLIPS_PROP_CHANGED:
                    case ViewChangeStates.VCS_CLIPS_UPDATED:
                        clipChanged = true;
                        break;

                    case ViewChangeStates.VCS_FULL_REFRESH:
                    case ViewChangeStates.VCS_RECLOCATE:
                    case ViewChangeStates.VCS_FADE_REFRESH:
                    case ViewChangeStates.VCS_MEDIA_UPDATE:
                    case ViewChangeStates.VCS_SUGGESTIONS_CHANGED:
                        trackChanged = true;
                        break;
                }

                // IsIDChanged stores the new id as a side effect, so it is called exactly once per
                // refresh and its result is kept in newClip.
                bool newClip = IsIDChanged();
                // VCS_EDITSTART and VCS_SUGGESTIONS_CHANGED rebuild everything.
                // VCS_SUGGESTIONS_CHANGED also set trackChanged, but this branch is tested first.
                if (viewChangeState == ViewChangeStates.VCS_EDITSTART || viewChangeState == ViewChangeStates.VCS_SUGGESTIONS_CHANGED)
                {
                    Refresh_TrimPositions();
                    Refresh_TransitionSources();
                    
                    Refresh_Sources();

                    Refresh_ClipProperties();
                    
                    Refresh_Thumbnails(true, viewChangeState);

                    Refresh_WaveData();
                    Refresh_WaveFormProperties();
                    Refresh_WaveFormControl();
                }
                else if(!trackChanged)
                {
                    // Same clip and no clip change, so only layout work is done. Wave data is
                    // rebuilt only on zoom, and the wave control is re-laid out only on view or
                    // zoom changes.
                    if (!newClip && !clipChanged)
                    {
                        if (viewChangeState == ViewChangeStates.VCS_ZOOM)
                        {
                            Refresh_WaveData();
                        }
                        Refresh_WaveFormProperties();
                        if (viewChangeState == ViewChangeStates.VCS_VIEW || viewChangeState == ViewChangeStates.VCS_ZOOM)
                        {
                            Refresh_WaveFormControl();
                        }

                        Refresh_TrimPositions();
                        Refresh_Thumbnails(bForceRefresh, viewChangeState);

                        Refresh_MarkersPositions();

                    }
                    else if (newClip)
                    {
                        // A different clip object now occupies this slot. Sources are refreshed
                        // first so the mask and visibility flags are current before clip
                        // properties, thumbnails and the waveform use them.
                        Refresh_Sources();
                        
                        Refresh_ClipProperties();
                        
                        if (bForceRefresh)
                        {
                            InvalidateThumbnails();
                        }
                        Refresh_Thumbnails(bForceRefresh, viewChangeState);

                        Refresh_WaveData();
                        Refresh_WaveFormProperties();
                        Refresh_WaveFormControl();

                        Refresh_TrimPositions();
                    }
                    else if (viewChangeState == ViewChangeStates.VCS_CLIPS_UPDATED)
                    {
                        // VCS_CLIPS_UPDATED and VCS_CLIPS_MODIFIED_WITHPROP run the same steps.
                        // VCS_CLIPS_MODIFIED and VCS_CLIPS_PROP_CHANGED with an unchanged id do
                        // nothing in this block.
                        Refresh_IsAudioVisible();

                        Refresh_WaveFormProperties();
                        Refresh_WaveFormControl();
                        Refresh_TrimPositions();
                        Refresh_IsTrimHighlighted();
                        Refresh_IsSelected();
                        Refresh_MarkersPositions();
                    }
                    else if (viewChangeState == ViewChangeStates.VCS_CLIPS_MODIFIED_WITHPROP)
                    {
                        Refresh_IsAudioVisible();

                        Refresh_WaveFormProperties();
                        Refresh_WaveFormControl();
                        Refresh_TrimPositions();
                        Refresh_IsTrimHighlighted();
                        Refresh_IsSelected();
                        Refresh_MarkersPositions();
                    }
                }
                else
                {
                    // For track-level states, this clip is refreshed fully when the change list
                    // mentions its object id.
                    if (RefreshDetection.IsClipModified(changeInfos, this.ClipObjectID))
                    {
                        Refresh_ClipProperties();
                        Refresh_Sources();
                        Refresh_WaveData();
                        Refresh_Thumbnails(bForceRefresh, viewChangeState);
                    }

                    // The whole track is then refreshed when the clip is new or the change list
                    // mentions this track. A known clip only needs its transition sources.
                    if (newClip || RefreshDetection.IsTrackInChangedInfos(Sequence, changeInfos, TrackStructure.TrackIndex, false))
                    {
                        if (newClip) //New clip
                        {
                            Refresh_Sources();
                        }
                        else
                        {
                            Refresh_TransitionSources();
                        }

                        if (bForceRefresh)
                        {
                            InvalidateThumbnails();
                        }

                        // Fade refreshes and relocations skip the thumbnails unless the refresh is
                        // forced or the clip moved to another index.
                        if ((viewChangeState != ViewChangeStates.VCS_FADE_REFRESH && viewChangeState != ViewChangeStates.VCS_RECLOCATE) || bForceRefresh || clipIndexChanged)
                        {
                            Refresh_Thumbnails(true, viewChangeState);
                        }

                        Refresh_WaveData();
                        Refresh_WaveFormProperties();
                        Refresh_WaveFormControl();

                        Refresh_ClipProperties();
                        Refresh_TrimPositions();
                        Refresh_MarkersPositions();
                    }
                }
                RefreshTimeFreeze();
            }
        }
        
        #region ITimelineClipControl members
        private string m_trackNo = string.Empty;

        /// <summary>
        /// Reads through TrackStructure, which must be set.
        /// </summary>
        public uint TrackIndex
        {
            get { return this.TrackStructure.TrackIndex; }
        }

        /// <summary>
        /// Wired to IsVisibleChanged in the constructor; it only acts when Visibility is Collapsed.
        /// </summary>
        private void OnVisibilityPropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if(this.Visibility == Visibility.Collapsed)
            {
                ClearEffectAssigned();
                this.OnPropertyChanged("IsEffectsLineVisible");
            }
        }

        /// <summary>
        /// Asks for full control detail only for a clip in ripple trim; the width argument is not
        /// consulted.
        /// </summary>
        public override ViewDetail GetViewDetailOverride(double w, uint clipIndex, ITrack track)
        {
            if (track.IsRippleTrim(clipIndex))
            {
                return ViewDetail.fullcontrol;
            }
            return ViewDetail.none;
        }

        /// <summary>
        /// Draws the lightweight form of a clip: a rectangle at least 1 unit wide, filled with the
        /// clip-type background. Selected clips get a 1-unit selection pen, others a 0.5-unit
        /// inactive pen. Rects 2 units high or less are skipped, and the guideline set aligns the
        /// edges to device pixels.
        /// </summary>
        public override void RenderSimple(System.Windows.Media.DrawingContext dc, System.Windows.Rect rect, ITrack track, uint clipIndex, bool isSelected)
        {
            if (rect.Height <= 2)
                return;

            //-0.5f is for fixing the rendering issue when track collide each other
            //they have overlapped edge and border of the clip will not render well
            double rtY = isSelected ? rect.Y : rect.Y - 0.5;
            double rectHeight = isSelected ? rect.Height : rect.Height + 1;
            Rect rt = new Rect(rect.X, rtY, Math.Max(1, rect.Width), rectHeight);

            dc.PushGuidelineSet(new GuidelineSet(new double[] { rt.X, rt.X + rt.Width }, new double[] { rt.Y, rt.Y + rt.Height }));
            dc.DrawRectangle(GetClipTypeBackgroundBrush(track.GetClip(clipIndex)),
                new Pen(isSelected ? ClipSelectionBrush : _clipStrokeInactiveBrush, isSelected ? 1 : 0.5), rt);

            dc.Pop();
        }

        /// <summary>
        /// Static brushes are resolved once, when the type is first used, from Application.Current,
        /// so the application and its resources must exist by then. FindResource throws for a
        /// missing key, while the Resources indexer returns null. A value of another type also
        /// becomes null through as.
        /// </summary>
        private static Brush _blockSelectedBrush = Application.Current.FindResource("Skin02_TimelineSelectedClipsBlock_Style") as Brush;
        private static Brush _blockNonSelectedBrush = Application.Current.FindResource("Skin02_TimelineNonSelectedClipsBlock_Style") as Brush;
        private static Brush _clipStrokeActiveBrush = Application.Current.Resources["Skin02_TLClipStrokeActive_Brush"] as Brush;
        private static Brush _clipStrokeInactiveBrush = Application.Current.Resources["Skin02_TLClipStrokeInactive_Brush"] as Brush;
        private static Brush _clipTypeAudioBrush = Application.Current.Resources["Skin05_AudioClipBG_Brush"] as Brush;
        private static Brush _clipTypeVideoBrush = Application.Current.Resources["Skin05_VideoClipBG_Brush"] as Brush;
        private static Brush _clipMontageBrush = Application.Current.Resources["Skin05_MontageClipBG_Brush"] as Brush;
        private static Brush _clipSequenceBrush = Application.Current.Resources["Skin05_SequenceClipBG_Brush"] as Brush;
        private static Brush _clipMotienTitleBrush = Application.Current.Resources["Skin05_MotionTitleClipBG_Brush"] as Brush;
        private static Brush _clipScorefitterBrush = Application.Current.Resources["Skin05_ScorefitterClipBG_Brush"] as Brush;
        private static Brush _clipStillBrush = Application.Current.Resources["Skin05_ImageClipBG_Brush"] as Brush;

        private static Brush _clipTypeAudioTransitionBrush = Application.Current.Resources["Skin05_AudioClipTransition_Brush"] as Brush;
        private static Brush _clipTypeVideoTransitionBrush = Application.Current.Resources["Skin05_VideoClipTransition_Brush"] as Brush;
        private static Brush _clipMontageTransitionBrush = Application.Current.Resources["Skin05_MontageClipTransition_Brush"] as Brush;
        private static Brush _clipSequenceTransitionBrush = Application.Current.Resources["Skin05_SequenceClipTransition_Brush"] as Brush;
        private static Brush _clipMotienTitleTransitionBrush = Application.Current.Resources["Skin05_MotionTitleClipTransition_Brush"] as Brush;
        private static Brush _clipScorefitterTransitionBrush = Application.Current.Resources["Skin05_ScorefitterClipTransition_Brush"] as Brush;
        private static Brush _clipStillTransitionBrush = Application.Current.Resources["Skin05_ImageClipTransition_Brush"] as Brush;
        private static Brush _clipMaskBrush = Application.Current.Resources["Skin_ClipMask_Brush"] as Brush;

        /// <summary>
        /// Block rendering fills without an outline, using the selected or non-selected block
        /// brush.
        /// </summary>
        public override void RenderBlock(System.Windows.Media.DrawingContext dc, System.Windows.Rect rect, ObjectType blockType, bool isSelected)
        {
            if (rect.Height <= 2)
                return;

            Rect rt = new Rect(rect.X, rect.Y, Math.Max(1, rect.Width), rect.Height);

            dc.PushGuidelineSet(new GuidelineSet(new double[] { rt.X, rt.X + rt.Width }, new double[] { rt.Y, rt.Y + rt.Height }));
            dc.DrawRectangle(isSelected ? _blockSelectedBrush : _blockNonSelectedBrush, null, rt);
            dc.Pop();
        }

        /// <summary>
        /// Full rendering draws nothing here.
        /// </summary>
        public override void RenderFull(System.Windows.Media.DrawingContext dc, System.Windows.Rect rect, uint clipIndex)
        {
            
        }

        private BasicTimelineControl _timelineControl;

        private IBaseClipContextMenuModel _clipContextMenuModel;
        private IBaseClipContextMenuModel _filtersContextMenuModel;
        private IBaseClipContextMenuModel _leftTransitionContextMenuModel;
        private IBaseClipContextMenuModel _rightTransitionContextMenuModel;

        private BaseContextMenuView _maskClipContextMenuView;
        private BaseContextMenuView _clipMaskContextMenuView;
        private BaseContextMenuView _clipContextMenuView;
        private BaseContextMenuView _filterContextMenuView;
        private BaseContextMenuView _leftTransitionMenuView;
        private BaseContextMenuView _rightTransitionMenuView;

        private ModelCommand _createClipContextMenuCommand;
        private ModelCommand _createFilterContextMenuCommand;
        private ModelCommand _createLeftTransitionContextMenuCommand;
        private ModelCommand _createRightTransitionContextMenuCommand;

        /// <summary>
        /// Creates one menu model per menu area. The single clip model gets three views, plain,
        /// "Mask" and "ClipMask", and ClipMenuView chooses among them. Each create command only
        /// points its model at a clip when the menu opens.
        /// </summary>
        private void InitContextMenus()
        {
            _createClipContextMenuCommand = new ModelCommand(ExecuteCreateClipContextMenu);
            _createFilterContextMenuCommand = new ModelCommand(ExecuteCreateFilterContextMenu);
            _createLeftTransitionContextMenuCommand = new ModelCommand(ExecuteCreateLeftTransitionContextMenu);
            _createRightTransitionContextMenuCommand = new ModelCommand(ExecuteCreateRightTransitionContextMenu);

            _clipContextMenuModel = new ClipContextMenuModel(this);
            _filtersContextMenuModel = new ClipFiltersContextMenuModel(this);
            _leftTransitionContextMenuModel = new ClipTransitionMenuModel(this, TransitionType.FadeIn);
            _rightTransitionContextMenuModel = new ClipTransitionMenuModel(this, TransitionType.FadeOut);

            _clipContextMenuView = ModelViewManager.GetView(_clipContextMenuModel) as BaseContextMenuView;
            _maskClipContextMenuView = ModelViewManager.GetView(_clipContextMenuModel, new MvViewHint(MvExpertLevel.MvExpertLevel_Medium, "Mask")) as BaseContextMenuView;
            _clipMaskContextMenuView = ModelViewManager.GetView(_clipContextMenuModel, new MvViewHint(MvExpertLevel.MvExpertLevel_Medium, "ClipMask")) as BaseContextMenuView;
            _filterContextMenuView = ModelViewManager.GetView(_filtersContextMenuModel) as BaseContextMenuView;
            _leftTransitionMenuView = ModelViewManager.GetView(_leftTransitionContextMenuModel) as BaseContextMenuView;
            _rightTransitionMenuView = ModelViewManager.GetView(_rightTransitionContextMenuModel) as BaseContextMenuView;
        }

        /// <summary>
        /// Context menus and all commands are created before InitializeComponent.
        /// </summary>
        public BasicClipControl()
        {
            InitContextMenus();

            _editLeftTransitionCommand = new ModelCommand(ExecuteEditLeftTransition);
            _editRightTransitionCommand = new ModelCommand(ExecuteEditRightTransition);
            _editLeftTransitionDurationCommand = new ModelCommand(ExecuteEditLeftTransitionDuration);
            _editRightTransitionDurationCommand = new ModelCommand(ExecuteEditRightTransitionDuration);
            _mouseEnterTransitionCommand = new ModelCommand(ExecuteMouseEnterTransition);
            _mouseLeaveTransitionCommand = new ModelCommand(ExecuteMouseLeaveTransition);
            _mouseEnterLeftTransitionCommand = new ModelCommand(ExecuteMouseEnterLeftTransition);
            _mouseLeaveLeftTransitionCommand = new ModelCommand(ExecuteMouseLeaveLeftTransition);
            _mouseEnterRightTransitionCommand = new ModelCommand(ExecuteMouseEnterRightTransition);
            _mouseLeaveRightTransitionCommand = new ModelCommand(ExecuteMouseLeaveRightTransition);
            _mouseEnterLeftTransitionPropsCommand = new ModelCommand(ExecuteMouseEnterLeftTransitionProps);
            _mouseEnterRightTransitionPropsCommand = new ModelCommand(ExecuteMouseEnterRightTransitionProps);
            _mouseLeaveTransitionPropsCommand = new ModelCommand(ExecuteMouseLeaveTransitionProps);

            using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "BasicClipControl ctor"))
            {
                InitializeComponent();

                ValuePropertyBagToBoolConverter visibilityConverter = new ValuePropertyBagToBoolConverter();
                visibilityConverter.ViewGuid = "TimelineViewGuid";

                BindingOperations.SetBinding(this, ShowWaveFormProperty,
                    new Binding("TrackStructure.PropertyBag")
                    {
                        Source = this,
                        Mode = BindingMode.OneWay,
                        Converter = visibilityConverter,
                        ConverterParameter = "ShowWaveForm;true"
                    });
            }

            // ToolTipService's show duration is in milliseconds and a TimeSpan tick is 100 ns, so
            // multiplying by 10000 converts between them: 5000 ms becomes 50,000,000 ticks, or 5
            // s. The timer starts disabled; OnMouseMove starts it and its tick closes the tooltip.
            _toolTipDuration = new TimeSpan(10000 * ToolTipService.GetShowDuration(this));
            _toolTipTimer = new DispatcherTimer();
            _toolTipTimer.Interval = _toolTipDuration;
            _toolTipTimer.IsEnabled = false;
            _toolTipTimer.Tick += OnToolTipTimerTick;

            IsVisibleChanged += OnVisibilityPropertyChanged;
        }

        /// <summary>
        /// Clip-mask controls take precedence over mask clips; every other clip gets the plain clip
        /// menu.
        /// </summary>
        public BaseContextMenuView ClipMenuView 
        { 
            get 
            {
                if (IsClipMaskClip)
                {
                    return ClipMaskContextMenuView;
                }
                else if (IsMaskClip)
                {
                    return MaskClipContextMenuView;
                }
                else
                {
                    return ClipContextMenuView;
                }
            } 
        }

        public BaseContextMenuView MaskClipContextMenuView
        {
            get { return _maskClipContextMenuView; }
        }

        public BaseContextMenuView ClipMaskContextMenuView
        {
            get { return _clipMaskContextMenuView; }
        }

        public BaseContextMenuView ClipContextMenuView
        {
            get
            {
                return _clipContextMenuView;
            }
        }

        public BaseContextMenuView ClipFilterContextMenuView
        {
            get
            {
                return _filterContextMenuView;
            }
        }

        public BaseContextMenuView LeftTransitionContextMenuView
        {
            get
            {
                return _leftTransitionMenuView;
            }
        }

        public BaseContextMenuView RightTransitionContextMenuView
        {
            get
            {
                return _rightTransitionMenuView;
            }
        }

        public ICommand CreateClipContextMenuCommand
        {
            get
            {
                return _createClipContextMenuCommand;
            }
        }

        /// <summary>
        /// Opening the menu binds the shared model to this clip.
        /// </summary>
        private void ExecuteCreateClipContextMenu(object parameter)
        {
            _clipContextMenuModel.ClipModel = this;
        }

        public ICommand CreateFilterContextMenuCommand
        {
            get
            {
                return _createFilterContextMenuCommand;
            }
        }

        private void ExecuteCreateFilterContextMenu(object parameter)
        {
             _filtersContextMenuModel.ClipModel = this;
        }

        public ICommand CreateLeftTransitionContextMenuCommand
        {
            get
            {
                return _createLeftTransitionContextMenuCommand;
            }
        }

        /// <summary>
        /// When the incoming transition is stored as this clip's fade-in, the menu edits it as
        /// FadeIn. Otherwise it belongs to the previous clip: if that control is found, the
        /// transition is edited as its FadeOut; if not, as this clip's FadeIn. Without a transition
        /// the model targets this clip and keeps whatever TransitionType it last had.
        /// </summary>
        private void ExecuteCreateLeftTransitionContextMenu(object parameter)
        {
            if(Track != null)
            {
                double speed = 0;
                double overlap = 0;
                double clipinTrackTime = 0;
                bool isfromKey = false;
                if (Track.GetClipTransitionIn(this.ClipIndex, ref speed, ref overlap, ref clipinTrackTime, ref isfromKey))
                {
                    if (isfromKey)
                    {
                        ((_leftTransitionContextMenuModel as ClipTransitionMenuModel)).TransitionType = Braveren.TaltaNia.Commands.Sequence.TransitionType.FadeIn;
                        _leftTransitionContextMenuModel.ClipModel = this;
                    }
                    else
                    {
                        BasicClipControl outClip = FindClip(-1);
                        (_leftTransitionContextMenuModel as ClipTransitionMenuModel).TransitionType = outClip == null?
                             Braveren.TaltaNia.Commands.Sequence.TransitionType.FadeIn : Braveren.TaltaNia.Commands.Sequence.TransitionType.FadeOut;
                         _leftTransitionContextMenuModel.ClipModel=outClip==null?this:outClip;
                    }

                    return;
                }
            }

            _leftTransitionContextMenuModel.ClipModel = this;
        }

        public ICommand CreateRightTransitionContextMenuCommand
        {
            get
            {
                return _createRightTransitionContextMenuCommand;
            }
        }

        /// <summary>
        /// Mirror for the outgoing side. A transition not stored as this clip's fade-out targets
        /// the next control as FadeIn, or this clip as FadeOut when that control is not found. The
        /// no-transition case resets the type to FadeOut.
        /// </summary>
        private void ExecuteCreateRightTransitionContextMenu(object parameter)
        {
            if(Track!=null)
            {
                double speed = 0;
                double overlap = 0;
                double clipinTrackTime = 0;
                bool isfromKey = false;
                if (Track.GetClipTransitionOut(this.ClipIndex, ref speed, ref overlap, ref clipinTrackTime, ref isfromKey))
                {
                    if (isfromKey)
                    {
                        (_rightTransitionContextMenuModel as ClipTransitionMenuModel).TransitionType = Braveren.TaltaNia.Commands.Sequence.TransitionType.FadeOut;
                        _rightTransitionContextMenuModel.ClipModel = this;
                    }
                    else
                    {
                        BasicClipControl inClip = FindClip(1);
                        (_rightTransitionContextMenuModel as ClipTransitionMenuModel).TransitionType = inClip != null ?
                            Braveren.TaltaNia.Commands.Sequence.TransitionType.FadeIn : Braveren.TaltaNia.Commands.Sequence.TransitionType.FadeOut;
                        _rightTransitionContextMenuModel.ClipModel = inClip == null ? this : inClip;
                    }

                    return;
                }
            }

            (_rightTransitionContextMenuModel as ClipTransitionMenuModel).TransitionType = Braveren.TaltaNia.Commands.Sequence.TransitionType.FadeOut;
            _rightTransitionContextMenuModel.ClipModel = this;
        }
        #endregion

        /// <summary>
        /// Hidden by default. In a multi-camera edit window, for a clip on a track not of Source
        /// category, it searches all Source-category tracks for a clip with the same file record
        /// id. Only when such a clip exists, and this clip's IMediaExtern has a TrackIndex other
        /// than UInt32.MaxValue, is that index shown. The search visits every clip of every Source
        /// track.
        /// </summary>
        private void Refresh_TrackNo()
        {
            TrackNoVis = Visibility.Hidden;
            if (Track == null || BaseClip == null)
            {
                return;
            }

            TimelineModel tl = SequenceModel as TimelineModel;
            if (tl != null && tl.IsMultiCamEditWindow && Sequence != null && Sequence.GetTrackSourceCategories(TrackIndex) != SourceCategories.Source)
            {
                IDbObject clipDbObj = SequenceHelper.GetClipDbObject(BaseClip);

                if (clipDbObj != null && clipDbObj.Record is DbFileRecord)
                {
                    uint trackCount = Sequence.GetTrackCount();
                    bool found = false;
                    for (uint i = 0; i < trackCount; i++)
                    {
                        if (Sequence.GetTrackSourceCategories(i) == SourceCategories.Source)
                        {
                            uint clipCount = Sequence.GetTrack(i).GetClipCount();
                            for (uint j = 0; j < clipCount; j++)
                            {
                                IBaseClip clip = Sequence.GetTrack(i).GetClip(j);
                                IDbObject dbObj = SequenceHelper.GetClipDbObject(clip);
                                if (dbObj != null && dbObj.Record is DbFileRecord && dbObj.Record.Id == clipDbObj.Record.Id)
                                {
                                    found = true;
                                    break;
                                }
                            }
                            if (found)
                                break;
                        }
                    }

                    if (!found) return;

                    var multiCamExtern = BaseClip.As<IMediaExtern>();
                    if (multiCamExtern != null && multiCamExtern.TrackIndex != UInt32.MaxValue)
                    {
                        TrackNo = multiCamExtern.TrackIndex.ToString();
                        TrackNoVis = Visibility.Visible;
                    }
                }
            }
        }

        private Visibility _trackNoVis = Visibility.Hidden;
        /// <summary>
        /// Unlike most properties here, TrackNoVis and TrackNo notify on every assignment,
        /// including equal ones.
        /// </summary>
        public Visibility TrackNoVis
        {
            get
            {
                return _trackNoVis;
            }
            set
            {
                _trackNoVis = value;
                OnPropertyChanged("TrackNoVis");
            }
        }

        public string TrackNo
        {
            get
            {
                return m_trackNo;
            }
            set
            {
                m_trackNo = value;
                OnPropertyChanged("TrackNo");
            }

        }

        /// <summary>
        /// With the view-keyframes mode off, every clip is visible. With it on, only clips on the
        /// track named by ViewKeyframesTrackStructure stay visible, and the rest are hidden rather
        /// than collapsed.
        /// </summary>
        public Visibility ControlVis
        {
            get
            {
                if(this.SequenceModel == null || this.TrackStructure == null)
                {
                    return Visibility.Hidden;
                }
                
                if (!this.SequenceModel.IsShowViewkeyframes)
                {
                    return Visibility.Visible;
                }
                
                if(this.SequenceModel.ViewKeyframesTrackStructure.TrackIndex != TrackIndex)
                {
                    return Visibility.Hidden;
                }

                return Visibility.Visible;
            }
        }

        #region TransparencyKeyframe

        IParameter _transparency;
        public IParameter Transparency
        {
            get
            {
                return _transparency;
            }
            set
            {
                if (_transparency != value)
                {
                    _transparency = value;
                    this.OnPropertyChanged("Transparency");
                }
            }
        }

        /// <summary>
        /// Stays Collapsed until RefreshTransparencyTimer_Tick finds the transparency effect on an
        /// expanded row.
        /// </summary>
        Visibility _transparencyKeyframeVis = Visibility.Collapsed;
        public System.Windows.Visibility TransparencyKeyframeVis
        {
            get
            {
                return _transparencyKeyframeVis;
            }
            set
            {
                if (_transparencyKeyframeVis != value)
                {
                    _transparencyKeyframeVis = value;
                    this.OnPropertyChanged("TransparencyKeyframeVis");
                }

            }
        }

        /// <summary>
        /// Same swap pattern as VolumeKeyFrameList, but the fader-key callback slot is served by
        /// OnAskForEffectKeyCallback.
        /// </summary>
        ViewKeyFrameList _transparencyKeyFrameList;
        public ViewKeyFrameList TransparencyKeyFrameList
        {
            get { return _transparencyKeyFrameList; }
            set
            {
                if (_transparencyKeyFrameList != value)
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
                    this.OnPropertyChanged("TransparencyKeyFrameList");
                }
            }
        }

        /// <summary>
        /// Looks the track up through the sequence by track index. Returns 0 when the sequence,
        /// structure or track is missing.
        /// </summary>
        private double GetMarkIn()
        {
            if (this.Sequence == null || TrackStructure == null)
            {
                return 0.0;
            }

            ITrack track = this.Sequence.GetTrack(this.TrackStructure.TrackIndex);
            return track == null ? 0 : track.GetMarkIn(this.ClipIndex);
        }

        /// <summary>
        /// Converts the view position back to clip time by subtracting the mark-in, the inverse of
        /// the shift Refresh_Transparency applies: with a mark-in of 4, a view position of 6
        /// becomes 2. The edit is sent as esesEffectKey.
        /// </summary>
        private void OnTranspanrencyKeyFrameListAction(ViewKeyFrameListAction action, MTime position, MTime shift, double value, EditActionType actionType)
        {
            SequenceModel.DoEditAction(EditActions.esesEffectKey,
                actionType,
                new EditActionParameterVolumeKeyFrame(action, position - GetMarkIn(), shift, value, TrackStructure.TrackIndex, ClipIndex, 0.0, true));
        }

        /// <summary>
        /// The same mark-in shift is applied before asking SequenceHelper which action fits the
        /// position.
        /// </summary>
        private ViewKeyFrameListAction OnAskForEffectKeyCallback(ref MTime position, MTime snap)
        {
            return SequenceHelper.GetTransparencyEffectKey(this.Sequence, TrackIndex, ClipIndex, position - GetMarkIn());
        }

        /// <summary>
        /// Runs only for an expanded transparency row in a TimelineModel, and returns early while
        /// the timeline player is paused. The list is rebuilt on every call: values are scaled from
        /// 0..100 to 0..1, so 50 becomes 0.5, and keyframe times are shifted by the mark-in. Any
        /// exception is swallowed, which leaves the previous list in place.
        /// </summary>
        void Refresh_Transparency()
        {
            try
            {
                TimelineModel model = this.SequenceModel as TimelineModel;
                if (model == null || !model.IsTransparencyExpanded)
                {
                    return;
                }

                double markInPos = GetMarkIn();
                if (model.TimelinePlayer.State == PlayerStates.Pause)
                    return;

                IParameter parameter = GetTranspanrency();
                if (parameter == null)
                    return;

                ViewKeyFrameList _newTransparencyKeyFrameList = new ViewKeyFrameList();

                double tmpValue = 0;
                GetDoubleValue((MTime)0, parameter, ref tmpValue);

                //View key stuff need double to be 0-1, not 0-100
                _newTransparencyKeyFrameList.ResetValue = tmpValue / 100.0;

                // Iterates a copy of the keyframes rather than the parameter's own list.
                List<Braveren.TaltaNia.Keyframe> newFrameList = new List<Braveren.TaltaNia.Keyframe>(parameter.Keyframes);

                foreach (Braveren.TaltaNia.Keyframe keyframe in newFrameList)
                {
                    // When the read fails, tmpValue keeps its previous value, so such a keyframe
                    // repeats the value before it.
                    GetDoubleValue(keyframe.key.Time, parameter, ref tmpValue);

                    // Built-in keyframes return time relative to the clip on which it is applied.
                    _newTransparencyKeyFrameList.Add(new ViewKeyFrame(keyframe.key.Time + markInPos, tmpValue / 100.0, "Transparency"));
                }

                TransparencyKeyFrameList = _newTransparencyKeyFrameList;
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Returns null unless video is visible. It scans the clip's effects for the fixed operator
        /// GUID that the transparency visibility tick also uses.
        /// </summary>
        IParameter GetTranspanrency()
        {
            // Get the transparency parameter
            if (this.SequenceModel == null || !IsVideoVisible)
                return null;

            ITrack track = this.SequenceModel.Sequence.GetTrack(this.TrackIndex);
            if (track == null)
                return null;

            IEffectCollection effects = track.GetClipEffects(this.ClipIndex);

            foreach (IEffect effect in effects)
            {
                IOperatorProperty prop = effect.GetProperty(effect.Categories);
                if (prop != null )
                {
                    if (prop.ID.Operator.Equals(new Guid("1AA2AED0-17F4-460C-B1B8-E71DC489EC7D")))
                    {
                        // Sets the shared property object's Duration to the clip duration before
                        // handing out the parameter at index 6.
                        prop.Duration = track.GetDuration(this.ClipIndex);
                        return prop.Parameters[6]; // Transparency is always parameter 7
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns false and leaves refvalue untouched when the interpolated value is not a
        /// double-typed parameter value.
        /// </summary>
        private bool GetDoubleValue(MTime time, IParameter param, ref double refvalue)
        {
            TypedParameterValue<double> currentParamValue = param.InterpolatedValue(time) as TypedParameterValue<double>;
            if (currentParamValue == null)
                return false;

            refvalue = currentParamValue.Value;
            return true;
        }
        #endregion

        #region Volume Keyframes

        /// <summary>
        /// No track or hidden audio clears the list, which also detaches its handlers. Otherwise
        /// the reset value is the fader level at RecIn, or 1.0 without fader keys. Each key becomes
        /// a view keyframe with its position, level and property name. The list is replaced only
        /// when Equals, as ViewKeyFrameList defines it, reports a difference.
        /// </summary>
        void Refresh_VolumeKeyFrames()
        {
            if (Track == null || !IsAudioVisible)
            {
                VolumeKeyFrameList = null;
                return;
            }
            IFaderKeyFrameList faderKeyFrameList= Track.GetFaderKeys(this.ClipIndex);

            ViewKeyFrameList _newVolumeKeyFrameList = new ViewKeyFrameList();
            _newVolumeKeyFrameList.ResetValue = 1.0;

            if (faderKeyFrameList != null)
            {
                _newVolumeKeyFrameList.ResetValue = faderKeyFrameList.GetValue(Track.GetRecIn(ClipIndex));

                foreach (IKeyFrame keyframe in faderKeyFrameList)
                {

                    MTime time = keyframe.Position;
                    double value = faderKeyFrameList.GetValue(time);
                    string name = keyframe.Property;

                    ViewKeyFrame kf = new ViewKeyFrame(time, value, name);
                    _newVolumeKeyFrameList.Add(kf);
                }
            }

            if(!_newVolumeKeyFrameList.Equals(VolumeKeyFrameList))
            {
                VolumeKeyFrameList = _newVolumeKeyFrameList;
            }
        }
        
        /// <summary>
        /// Key-out and key-in points map to LevelAll; plain value points and anything unrecognized
        /// map to None. position is passed by ref to GetType together with snap, so a position
        /// adjusted by the track reaches the caller.
        /// </summary>
        private ViewKeyFrameListAction OnAskForFaderKeyCallback(ref MTime position, MTime snap)
        {
            if (Track == null)
            {
                return ViewKeyFrameListAction.None;
            }

            IFaderKeyFrameList keyl = Track.GetFaderKeys(this.ClipIndex);
            if (keyl != null)
            {
                switch (keyl.GetType(ref position, (MTime)snap))
                {
                    case Braveren.TaltaNia.FaderKeyType.KeyOut:
                        return ViewKeyFrameListAction.LevelAll;
                    case Braveren.TaltaNia.FaderKeyType.Value:
                        return ViewKeyFrameListAction.None;
                    case Braveren.TaltaNia.FaderKeyType.KeyIn:
                        return ViewKeyFrameListAction.LevelAll;
                }
            }
            return ViewKeyFrameListAction.None;
        }

        #endregion

        #region Pan Keyframes

        /// <summary>
        /// Pan is drawn as 1 - fc2 for each panner key, so fc2 0.2 is drawn at 0.8. The other
        /// panner values are read and discarded. The reset value is 0.5, and the list is replaced
        /// only when it differs.
        /// </summary>
        void Refresh_PanKeyFrames()
        {
            if (Track == null || !IsAudioVisible)
            {
                PanKeyFrameList = null;
                return;
            }

            IPannerKeyFrameList keyl = Track.GetPannerKeys(this.ClipIndex);

            ViewKeyFrameList newKFList = new ViewKeyFrameList();
            newKFList.ResetValue = 0.5;

            if (keyl != null)
            {
                foreach (IKeyFrame keyframe in keyl)
                {
                    MTime time = keyframe.Position;
                    double fc1 = 0;
                    double fc2 = 0;
                    double fsd = 0;
                    double lfeCorr = 0;
                    double wmixC = 0, wmixLR = 0;
                    bool isLinked = false;
                    double deTimeVol = 0;

                    keyl.GetValues(time, ref fc1, ref fc2, ref fsd, ref lfeCorr, ref wmixC, ref wmixLR, ref isLinked, ref deTimeVol);

                    ViewKeyFrame kf = new ViewKeyFrame(time, (1 - fc2), "");
                    newKFList.Add(kf);
                }
            }

            if (!newKFList.Equals(PanKeyFrameList))
            {
                PanKeyFrameList = newKFList;
            }
        }

        private ViewKeyFrameList m_panKeyFrameList;
        public ViewKeyFrameList PanKeyFrameList
        {
            get { return m_panKeyFrameList; }
            set
            {
                if (m_panKeyFrameList != value)
                {
                    m_panKeyFrameList = value;
                    this.OnPropertyChanged("PanKeyFrameList");
                }
            }
        }
        #endregion

        #region MouseIsOverTransition

        /// <summary>
        /// State flags for the transition areas. The two area flags are set from pointer positions
        /// by Refresh_MouseIsOverTransition.
        /// </summary>
        private bool m_isLeftTransitionEditMode = false;
        private bool m_isRightTransitionEditMode = false;
        private bool m_isOverLeftTransitionArea = false;
        private bool m_isOverRightTransitionArea = false;

        public bool IsLeftTransitionEditMode
        {
            get { return m_isLeftTransitionEditMode; }
            set
            {
                if (m_isLeftTransitionEditMode != value)
                {
                    m_isLeftTransitionEditMode = value;
                    this.OnPropertyChanged("IsLeftTransitionEditMode");
                }
            }
        }

        public bool IsRightTransitionEditMode
        {
            get { return m_isRightTransitionEditMode; }
            set
            {
                if (m_isRightTransitionEditMode != value)
                {
                    m_isRightTransitionEditMode = value;
                    this.OnPropertyChanged("IsRightTransitionEditMode");
                }
            }
        }

        public bool IsOverLeftTransitionArea
        {
            get { return m_isOverLeftTransitionArea; }
            set
            {
                if (m_isOverLeftTransitionArea != value)
                {
                    m_isOverLeftTransitionArea = value;
                    this.OnPropertyChanged("IsOverLeftTransitionArea");
                }
            }
        }

        public bool IsOverRightTransitionArea
        {
            get { return m_isOverRightTransitionArea; }
            set
            {
                if (m_isOverRightTransitionArea != value)
                {
                    m_isOverRightTransitionArea = value;
                    this.OnPropertyChanged("IsOverRightTransitionArea");
                }
            }
        }

        /// <summary>
        /// Uses a vertical band from 0 to ActualHeight - 5, and horizontal bands that extend each
        /// transition width by 10 units. Example: width 200, left width 30 and right width 0 give a
        /// left band of 0..40 and a right band of 190..200. On a narrow clip both flags can be true
        /// at once; outside the vertical band both are cleared.
        /// </summary>
        private void Refresh_MouseIsOverTransition(double mouseX, double mouseY)
        {
            if ((mouseY >= 0) && (mouseY <= (ActualHeight - 5)))
            {
                if ((mouseX >= 0) && (mouseX <= (LeftTransitionWidth + 10)))
                {
                    IsOverLeftTransitionArea = true;
                }
                else
                {
                    IsOverLeftTransitionArea = false;
                }

                if ((mouseX >= (ActualWidth - RightTransitionWidth - 10)) && (mouseX <= ActualWidth))
                {
                    IsOverRightTransitionArea = true;
                }
                else
                {
                    IsOverRightTransitionArea = false;
                }
            }
            else
            {
                IsOverLeftTransitionArea = false;
                IsOverRightTransitionArea = false;
            }
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            Refresh_MouseIsOverTransition(e.GetPosition(this).X, e.GetPosition(this).Y);
            base.OnDragOver(e);
        }

        /// <summary>
        /// The position comes from MouseUtil rather than from the drag arguments, so a point
        /// outside the control clears both flags.
        /// </summary>
        protected override void OnDragLeave(DragEventArgs e)
        {
            Point relativePoint = MouseUtil.GetPosition(this);
            Refresh_MouseIsOverTransition(relativePoint.X, relativePoint.Y);
            base.OnDragLeave(e);
        }

        DispatcherTimer _toolTipTimer;
        TimeSpan _toolTipDuration;
        private bool _wasMouseEnter;

        /// <summary>
        /// Looks up the enclosing BasicTimelineControl, applies its current edit state to the
        /// tooltip text at once, and then listens for state changes until OnMouseLeave. While the
        /// pointer is inside, the service's show duration is set to 0 and this control opens and
        /// closes the tooltip itself.
        /// </summary>
        protected override void OnMouseEnter(MouseEventArgs e)
        {
            _wasMouseEnter = true;

            UpdateToolTipInfo();
            _timelineControl = VisualTree.FindAssignableParent<BasicTimelineControl>(this);
            OnEditStateChanged();
            if (null != _timelineControl)
            {
                _timelineControl.StateMachine.EditStateChangeEvent += OnEditStateChanged;
            }
            base.OnMouseEnter(e);

            if (IntToolTip != null)
            {
                if (_toolTipTimer.IsEnabled)
                {
                    OnToolTipTimerTick(_toolTipTimer, new EventArgs());
                }

                ToolTipService.SetShowDuration(this, 0);
            }
        }

        /// <summary>
        /// Clears _wasMouseEnter before calling OnMouseMove, so the transition flags update for the
        /// leave position without opening the tooltip. The saved show duration is then restored for
        /// the service.
        /// </summary>
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            _wasMouseEnter = false;
            OnMouseMove(e);
            if (null != _timelineControl)
            {
                _timelineControl.StateMachine.EditStateChangeEvent -= OnEditStateChanged;
            }
            base.OnMouseLeave(e);

            if (IntToolTip != null)
            {
                if (_toolTipTimer.IsEnabled)
                {
                    OnToolTipTimerTick(_toolTipTimer, new EventArgs());
                }

                ToolTipService.SetShowDuration(this, (int)_toolTipDuration.TotalMilliseconds);
            }
        }

        /// <summary>
        /// Opens the tooltip only while it is closed and the pointer has entered, honouring
        /// IsToolTipEnabled. It starts the timer that closes the tooltip after _toolTipDuration; a
        /// running timer is fired first so the countdown restarts.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            Refresh_MouseIsOverTransition(e.GetPosition(this).X, e.GetPosition(this).Y);
            base.OnMouseMove(e);

            if (IntToolTip != null)
            {
                if (!IntToolTip.IsOpen && _wasMouseEnter)
                {
                    if (_toolTipTimer.IsEnabled)
                    {
                        OnToolTipTimerTick(_toolTipTimer, new EventArgs());
                    }
                    IntToolTip.IsOpen = IsToolTipEnabled;
                    _toolTipTimer.Start();
                }
            }
        }

        /// <summary>
        /// Acts as a one-shot: it closes the tooltip and stops the timer.
        /// </summary>
        void OnToolTipTimerTick(object sender, EventArgs e)
        {
            if (IntToolTip != null)
            {
                IntToolTip.IsOpen = false;
            }

            if (_toolTipTimer.IsEnabled)
            {
                _toolTipTimer.Stop();
            }
        }

        ToolTip _intToolTip;

        /// <summary>
        /// Caches the ToolTip object the first time the ToolTip property holds one. A string or
        /// other content gives null, and once a tooltip is cached, later changes to the ToolTip
        /// property are not seen.
        /// </summary>
        ToolTip IntToolTip
        {
            get
            {
                if (null == _intToolTip && ToolTip is ToolTip)
                {
                    _intToolTip = ToolTip as ToolTip;
                }

                return _intToolTip;
            }
            
        }

        /// <summary>
        /// Defaults to true. A change only affects a tooltip that is already open, closing it when
        /// the flag is disabled.
        /// </summary>
        public static readonly DependencyProperty IsToolTipEnabledProperty = DependencyProperty.Register("IsToolTipEnabled", typeof(bool), typeof(BasicClipControl),
            new UIPropertyMetadata(true, (d, e) => ((BasicClipControl)d).IsToolTipEnabledChanged(e)));

        public bool IsToolTipEnabled
        {
            get { return (bool)GetValue(IsToolTipEnabledProperty); }
            set { SetValue(IsToolTipEnabledProperty, value); }
        }

        private void IsToolTipEnabledChanged(DependencyPropertyChangedEventArgs e)
        {
            if (IntToolTip.IsOpen)
            {
                IntToolTip.IsOpen = (bool)e.NewValue;
            }
        }

        /// <summary>
        /// Identifies the clip by its path of sequence, track and clip ids and passes it along with
        /// the model's document, so SequenceModel must be a TimelineModel.
        /// </summary>
        private void EditTransitionCore(TransitionType transitionType)
        {
            var oData = new Braveren.TaltaNia.ID[] {
                    Sequence.ObjectId,
                    Track.ObjectId,
                    ObjectId
            };
            var document = new ObjectsInDocument((this.SequenceModel as TimelineModel).Document, oData);
            this.SequenceModel.OnTransitionEdit(document, transitionType);
        }

        private ModelCommand _editLeftTransitionCommand;

        public System.Windows.Input.ICommand EditLeftTransitionCommand
        {
            get
            {
                return _editLeftTransitionCommand;
            }
        }

        private void ExecuteEditLeftTransition(object parameter)
        {
            EditTransitionCore(TransitionType.FadeIn);
            IsOverLeftTransitionArea = false;
        }

        private ModelCommand _editRightTransitionCommand;

        public System.Windows.Input.ICommand EditRightTransitionCommand
        {
            get
            {
                return _editRightTransitionCommand;
            }
        }

        private void ExecuteEditRightTransition(object parameter)
        {
            EditTransitionCore(TransitionType.FadeOut);
            IsOverRightTransitionArea = false;
        }

        private ModelCommand _editLeftTransitionDurationCommand;

        public System.Windows.Input.ICommand EditLeftTransitionDurationCommand
        {
            get
            {
                return _editLeftTransitionDurationCommand;
            }
        }

        private void ExecuteEditLeftTransitionDuration(object parameter)
        {
            double duration = 0;
            if (parameter is string)
            {
                duration = Convert.ToDouble(parameter as string);
            }
            else
            {
                return;
            }

            this.SequenceModel.EditTransitionDuration(TransitionType.FadeIn,
                this.Sequence, (MTime)duration, this.TrackIndex, this.ClipIndex, false);
        }

        private ModelCommand _editRightTransitionDurationCommand;

        public System.Windows.Input.ICommand EditRightTransitionDurationCommand
        {
            get
            {
                return _editRightTransitionDurationCommand;
            }
        }

        /// <summary>
        /// Same parsing as the left duration command, sent as a FadeOut edit.
        /// </summary>
        private void ExecuteEditRightTransitionDuration(object parameter)
        {
            double duration = 0;
            if (parameter is string)
            {
                duration = Convert.ToDouble(parameter as string);
            }
            else
            {
                return;
            }

            this.SequenceModel.EditTransitionDuration(TransitionType.FadeOut,
                this.Sequence, (MTime)duration, this.TrackIndex, this.ClipIndex, false);
        }

        #endregion

        #region Thumbnails

        /// <summary>
        /// Counters whose value carries no meaning; incrementing them raises a change that bindings
        /// use to reload the thumbnails.
        /// </summary>
        private int m_leftThumbnailReloadTrigger;
        private int m_rightThumbnailReloadTrigger;

        public int LeftThumbnailReloadTrigger
        {
            get { return m_leftThumbnailReloadTrigger; }
            set
            {
                if (m_leftThumbnailReloadTrigger != value)
                {
                    m_leftThumbnailReloadTrigger = value;
                    OnPropertyChanged("LeftThumbnailReloadTrigger");
                }
            }
        }

        public int RightThumbnailReloadTrigger
        {
            get { return m_rightThumbnailReloadTrigger; }
            set
            {
                if (m_rightThumbnailReloadTrigger != value)
                {
                    m_rightThumbnailReloadTrigger = value;
                    OnPropertyChanged("RightThumbnailReloadTrigger");
                }
            }
        }

        private bool m_isLeftThumbnailValid;
        public bool IsLeftThumbnailValid
        {
            get { return m_isLeftThumbnailValid; }
            set
            {
                if (m_isLeftThumbnailValid != value)
                {
                    m_isLeftThumbnailValid = value;
                    OnPropertyChanged("IsLeftThumbnailValid");
                }
            }
        }

        private bool m_isRightThumbnailValid;
        public bool IsRightThumbnailValid
        {
            get { return m_isRightThumbnailValid; }
            set
            {
                if (m_isRightThumbnailValid != value)
                {
                    m_isRightThumbnailValid = value;
                    OnPropertyChanged("IsRightThumbnailValid");
                }
            }
        }

        /// <summary>
        /// Marks both thumbnails invalid. Refresh calls it before refreshing thumbnails when a
        /// refresh is forced.
        /// </summary>
        private void InvalidateThumbnails()
        {
            IsLeftThumbnailValid = false;
            IsRightThumbnailValid = false;
        }

        /// <summary>
        /// Only video-visible clips in a TimelineModel get thumbnails. While PipEditMode is not
        /// None, relocations are skipped. A forced refresh also bumps both reload triggers.
        /// </summary>
        private void Refresh_Thumbnails(bool forceRefresh, ViewChangeStates viewChangeState)
        {
            TimelineModel tm = this.SequenceModel as TimelineModel;
            if (IsVideoVisible && tm != null)
            {
                if (tm.PipEditMode == PipEditMode.None || viewChangeState != ViewChangeStates.VCS_RECLOCATE)
                {
                    Refresh_ThumbnailMarkInOut();
                    Refresh_ThumbnailSource();

                    if (forceRefresh)
                    {
                        this.LeftThumbnailReloadTrigger++;
                        this.RightThumbnailReloadTrigger++;
                    }
                }
            }
        }

        private void Refresh_ThumbnailSource()
        {
            if(IsVideoVisible)
            {
                this.ThumbnailSource = Get_ThumbnailSource();
            }
        }

        IImageSource _thumbnailSource;
        IImageSource m_externImageSource;

        /// <summary>
        /// Uses the sequence as IImageSource. Without a track structure or sequence, it falls back
        /// to the last value assigned through ThumbnailSource.
        /// </summary>
        private IImageSource Get_ThumbnailSource()
        {
            if (this.TrackStructure == null || this.Sequence == null)
            {
                return m_externImageSource;
            }

            return this.Sequence.As<IImageSource>();
        }

        /// <summary>
        /// Stores the value both as the current source and as the fallback used by
        /// Get_ThumbnailSource.
        /// </summary>
        public IImageSource ThumbnailSource
        {
            get
            {
                return _thumbnailSource;
            }
            set
            {
                if (_thumbnailSource != value)
                {
                    m_externImageSource = value;
                    _thumbnailSource = value;
                    OnPropertyChanged("ThumbnailSource");
                }
            }
        }

        ITransition _leftTransitionSource;
        ITransition _rightTransitionSource;

        /// <summary>
        /// Same owner choice as Get_FadeInSelected: this clip's fade-in, or the previous clip's
        /// fade-out.
        /// </summary>
        private void Refresh_LeftTransitionSource()
        {
            using (GBMess gbMess = new GBMess(DebugUser.Perf.Misc.OpenEditor, "Refresh_LeftTransitionSource"))
            {
                if (Track != null)
                {
                    double speed = 0;
                    double overlap = 0;
                    double clipinTrackTime = 0;
                    bool isfromKey = false;
                    if (Track.GetClipTransitionIn(this.ClipIndex, ref speed, ref overlap, ref clipinTrackTime, ref isfromKey))
                    {
                        if (isfromKey)
                        {
                            LeftTransitionSource = Track.GetFadeIn(this.ClipIndex);
                        }
                        else
                        {
                            LeftTransitionSource = Track.GetFadeOut(this.ClipIndex - 1);
                        }
                    }
                    else
                    {
                        LeftTransitionSource = null;
                    }
                }
                else
                {
                    LeftTransitionSource = null;
                }
            }
        }

        /// <summary>
        /// The value is treated as unchanged only when the old source is non-null and valid, the
        /// new one is non-null, and both return the same video property by ==. Otherwise the setter
        /// first publishes null and then the new value, so bindings rebuild even when the same
        /// reference is reassigned. An invalid old source therefore always triggers this cycle.
        /// </summary>
        public ITransition LeftTransitionSource
        {
            get
            {
                return _leftTransitionSource;
            }
            set
            {
                bool changed = true;

                if (_leftTransitionSource != null && _leftTransitionSource.Valid && value != null)
                {
                    changed = !(_leftTransitionSource.GetProperty(SourceCategories.Video) == value.GetProperty(SourceCategories.Video));
                }

                if (changed)
                {
                    _leftTransitionSource = null;
                    OnPropertyChanged("LeftTransitionSource");
                    OnPropertyChanged("IsLeftTransitionAssigned");

                    _leftTransitionSource = value;
                    OnPropertyChanged("LeftTransitionSource");
                    OnPropertyChanged("IsLeftTransitionAssigned");
                }
            }
        }

        public bool IsLeftTransitionAssigned
        {
            get
            {
                return _leftTransitionSource != null;
            }
        }

        /// <summary>
        /// Same owner choice as Get_FadeOutSelected: this clip's fade-out, or the next clip's
        /// fade-in.
        /// </summary>
        private void Refresh_RightTransitionSource()
        {
            using (GBMess gbMess = new GBMess(DebugUser.Perf.Misc.OpenEditor, "Refresh_RightTransitionSource"))
            {
                if (Track != null)
                {
                    double speed = 0;
                    double overlap = 0;
                    double clipinTrackTime = 0;
                    bool isfromKey = false;
                    if (Track.GetClipTransitionOut(this.ClipIndex, ref speed, ref overlap, ref clipinTrackTime, ref isfromKey))
                    {
                        if (isfromKey)
                        {
                            RightTransitionSource = Track.GetFadeOut(this.ClipIndex);
                        }
                        else
                        {
                            RightTransitionSource = Track.GetFadeIn(this.ClipIndex + 1);
                        }
                    }
                    else
                    {
                        RightTransitionSource = null;
                    }
                }
                else
                {
                    RightTransitionSource = null;
                }
            }
        }

        /// <summary>
        /// Same null-then-value publishing as LeftTransitionSource.
        /// </summary>
        public ITransition RightTransitionSource
        {
            get
            {
                return _rightTransitionSource;
            }
            set
            {
                bool changed = true;

                if (_rightTransitionSource != null && _rightTransitionSource.Valid && value != null)
                {
                    changed = !(_rightTransitionSource.GetProperty(SourceCategories.Video) == value.GetProperty(SourceCategories.Video));
                }

                if (changed)
                {
                    _rightTransitionSource = null;
                    OnPropertyChanged("RightTransitionSource");
                    OnPropertyChanged("IsRightTransitionAssigned");

                    _rightTransitionSource = value;
                    OnPropertyChanged("RightTransitionSource");
                    OnPropertyChanged("IsRightTransitionAssigned");
                }
            }
        }

        public bool IsRightTransitionAssigned
        {
            get
            {
                return _rightTransitionSource != null;
            }
        }
        #endregion

        #region Transition Commands

        private ModelCommand _mouseEnterTransitionCommand;
        private ModelCommand _mouseLeaveTransitionCommand;
        private ModelCommand _mouseEnterLeftTransitionCommand;
        private ModelCommand _mouseLeaveLeftTransitionCommand;
        private ModelCommand _mouseEnterRightTransitionCommand;
        private ModelCommand _mouseLeaveRightTransitionCommand;

        /// <summary>
        /// Plain auto-properties set by the enter and leave commands and mouse handlers; they raise
        /// no change notification.
        /// </summary>
        public bool IsOverLeftTransitionDragArea
        {
            get;
            set;
        }

        public bool IsOverRightTransitionDragArea
        {
            get;
            set;
        }

        public bool IsOverTransition
        {
            get;
            set;
        }

        public bool IsOverLeftTransition
        {
            get;
            set;
        }

        public bool IsOverRightTransition
        {
            get;
            set;
        }

        public ICommand MouseEnterTransitionCommand
        {
            get
            {
                return _mouseEnterTransitionCommand;
            }
        }

        private void ExecuteMouseEnterTransition(object parameter)
        {
            IsOverTransition = true;
        }

        public ICommand MouseLeaveTransitionCommand
        {
            get
            {
                return _mouseLeaveTransitionCommand;
            }
        }

        private void ExecuteMouseLeaveTransition(object parameter)
        {
            IsOverTransition = false;
        }

        public ICommand MouseEnterLeftTransitionCommand
        {
            get
            {
                return _mouseEnterLeftTransitionCommand;
            }
        }

        private void ExecuteMouseEnterLeftTransition(object parameter)
        {
            IsOverLeftTransitionDragArea = true;
        }

        public ICommand MouseLeaveLeftTransitionCommand
        {
            get
            {
                return _mouseLeaveLeftTransitionCommand;
            }
        }

        private void ExecuteMouseLeaveLeftTransition(object parameter)
        {
            IsOverLeftTransitionDragArea = false;
        }

        public ICommand MouseEnterRightTransitionCommand
        {
            get
            {
                return _mouseEnterRightTransitionCommand;
            }
        }

        private void ExecuteMouseEnterRightTransition(object parameter)
        {
            IsOverRightTransitionDragArea = true;
        }

        public ICommand MouseLeaveRightTransitionCommand
        {
            get
            {
                return _mouseLeaveRightTransitionCommand;
            }
        }

        private void ExecuteMouseLeaveRightTransition(object parameter)
        {
            IsOverRightTransitionDragArea = false;
        }
        /// <summary>
        /// Holds the tooltip text while a transition-property area overrides it; the leave command
        /// puts it back.
        /// </summary>
        private string temporaryToolTipHolder;
        private ModelCommand _mouseEnterLeftTransitionPropsCommand;
        private ModelCommand _mouseEnterRightTransitionPropsCommand;
        private ModelCommand _mouseLeaveTransitionPropsCommand;
        public ICommand MouseEnterLeftTransitionPropsCommand
        {
            get
            {
                return _mouseEnterLeftTransitionPropsCommand;
            }
        }

        /// <summary>
        /// Saves the current text, then shows the left transition's name, or "Fade" when there is
        /// none.
        /// </summary>
        private void ExecuteMouseEnterLeftTransitionProps(object parameter)
        {
            temporaryToolTipHolder = ToolTipInfo;
            ToolTipInfo = LeftTransitionSource != null ? LeftTransitionSource.Name : "Fade";
        }

        public ICommand MouseEnterRightTransitionPropsCommand
        {
            get
            {
                return _mouseEnterRightTransitionPropsCommand;
            }
        }

        private void ExecuteMouseEnterRightTransitionProps(object parameter)
        {
            temporaryToolTipHolder = ToolTipInfo;
            ToolTipInfo = RightTransitionSource!=null?RightTransitionSource.Name:"Fade";
        }

        public ICommand MouseLeaveTransitionPropsCommand
        {
            get
            {
                return _mouseLeaveTransitionPropsCommand;
            }
        }

        private void ExecuteMouseLeaveTransitionProps(object parameter)
        {
            ToolTipInfo = temporaryToolTipHolder;
        }
        #endregion


        #region Transition Duration calculation don't belong to Thumbnail
        private double m_rightTransitionWidth;
        private double m_rightLackofMeatWidth;
        private double m_leftTransitionWidth;
        private double m_leftLackofMeatWidth;
        private double m_lLeftLackofTime;

        /// <summary>
        /// Maps a time span to pixels in proportion to the control's set Width over the overall
        /// clip length: with Width 230 and length 11.5, a span of 2 maps to 40. Width is NaN while
        /// unset in WPF, and a zero length gives an infinite or NaN result.
        /// </summary>
        private double GetXFromTime(double time)
        {
            double clipX = (double)(Track.GetDuration(this.ClipIndex)
                + Track.GetOverlapIn(this.ClipIndex)
                + Track.GetOverlapOut(this.ClipIndex));

            return time / clipX * this.Width;
        }
        
        /// <summary>
        /// The fade-out span, returned through duration, is recIn + duration - recFadeOut. Its
        /// width divides by duration plus overlap-in and is never negative. Example: recIn 100,
        /// duration 10 and a fade-out at 108 give a span of 2; with Width 220 and overlap 1 that is
        /// 2 * 220 / 11 = 40.
        /// </summary>
        private double Get_RightTransitionWidth(out double duration)
        {
            if (TrackStructure == null || Track == null)
            {
                duration = 0;
                return 0;
            }

            double clipOutFade = (double)(Track.GetRecFadeOut(this.ClipIndex));
            double clipIn = (double)(Track.GetRecIn(this.ClipIndex));
            double clipoutoverlap = (double)Track.GetOverlapIn(this.ClipIndex);

            double clipDuration = (double)Track.GetDuration(this.ClipIndex);

            duration = (clipIn + clipDuration - clipOutFade);

            double transitionduration = duration * this.Width / (clipDuration + clipoutoverlap);
            return Math.Max(transitionduration, 0);
        }

        /// <summary>
        /// Writes the duration field directly and notifies, bypassing the setter, because the
        /// setter turns a value into an edit action. Without a track or an outgoing transition, the
        /// old value stays.
        /// </summary>
        private void Refresh_RightTransitionsProps()
        {
            using (GBMess gbMess = new GBMess(DebugUser.Perf.Misc.OpenEditor, "Refresh_RightTransitionProps"))
            {
                if (Track == null)
                {
                    return;
                }

                double speed = 0;
                double overlap = 0;
                double clipDuration = 0;
                bool isfromKey = false;

                if (!Track.GetClipTransitionOut(this.ClipIndex, ref speed, ref overlap, ref clipDuration, ref isfromKey))
                {
                    return;
                }

                if (clipDuration != _rightTransitionDuration)
                {
                    _rightTransitionDuration = clipDuration;
                    OnPropertyChanged("RightTransitionDuration");
                }
            }
        }

        public double RightTransitionWidth
        {
            get { return m_rightTransitionWidth; }
            set
            {
                if (m_rightTransitionWidth != value)
                {
                    m_rightTransitionWidth = value;
                    OnPropertyChanged("RightTransitionWidth");
                }
            }
        }
        
        public double RightLackofMeatWidth
        {
            get { return m_rightLackofMeatWidth; }
            set
            {
                if (m_rightLackofMeatWidth != value)
                {
                    m_rightLackofMeatWidth = value;
                    OnPropertyChanged("RightLackofMeatWidth");
                }
            }
        }
        
        private MTime _rightTransitionDuration = 0.0;

        /// <summary>
        /// Setting issues an edit through DoSetTransitionDuration instead of storing the value. The
        /// field follows once the track has changed and Refresh_RightTransitionsProps reads it
        /// back. Unassigned or equal values are ignored.
        /// </summary>
        public MTime RightTransitionDuration
        {
            get { return _rightTransitionDuration; }
            set
            {
                if (_rightTransitionDuration != value && value.IsAssigned)
                {
                    DoSetTransitionDuration(TransitionType.FadeOut, value);
                }
            }
        }
        /// <summary>
        /// The fade-in span is recFadeIn - recIn, and its width divides by duration plus
        /// overlap-out. Example: recIn 100, a fade-in at 101.5, duration 10, overlap 1 and Width
        /// 220 give 1.5 * 220 / 11 = 30.
        /// </summary>
        private double Get_LeftTransitionWidth(out double duration)
        {
            if (TrackStructure == null || Track == null)
            {
                duration = 0;
                return 0;
            }

            double clipInFade = (double)(Track.GetRecFadeIn(this.ClipIndex));
            double clipIn = (double)(Track.GetRecIn(this.ClipIndex));
            double clipinoverlap = (double)Track.GetOverlapOut(this.ClipIndex);

            double clipDuration = (double)Track.GetDuration(this.ClipIndex);

            duration = (clipInFade - clipIn);

            double transitionduration = duration * this.Width / (clipDuration + clipinoverlap);
            return Math.Max(transitionduration, 0);
        }

        /// <summary>
        /// Converts each freeze section to clip time, clamps it to 0..clip length, and skips
        /// sections outside the clip. A section touching the start counts as left and one touching
        /// the end as right; a later match overwrites an earlier one. Example with length 12: a
        /// section from -1 to 3 gives left 3, and one from 10 to 15 gives right 2. A section
        /// covering the whole clip counts as left only.
        /// </summary>
        void GetFreezeSections(out MTime leftFreezeSectionDuration, out MTime rightFreezeSectionDuration)
        {
            leftFreezeSectionDuration = MTime.Zero;
            rightFreezeSectionDuration = MTime.Zero;

            IList<ITrackSection> freezeSections = Track.GetFreezeSections(this.ClipIndex);

            if (freezeSections != null)
            {
                foreach (ITrackSection freezeSection in freezeSections)
                {
                    MTime clipLength = Track.GetDuration(ClipIndex) + Track.GetOverlapIn(ClipIndex) + Track.GetOverlapOut(ClipIndex);

                    MTime freezeStart = (MTime)Math.Max((double)SequenceHelper.TimelineTimeToClipTime(freezeSection.Start, Track, this.ClipIndex), 0.0);
                    MTime freezeEnd = (MTime)Math.Min((double)SequenceHelper.TimelineTimeToClipTime(freezeSection.End, Track, this.ClipIndex), (double)clipLength);

                    if (freezeStart >= clipLength || freezeEnd <= MTime.Zero)
                    {
                        continue;
                    }

                    if (freezeStart == MTime.Zero && freezeEnd <= clipLength)
                    {
                        leftFreezeSectionDuration = freezeEnd - freezeStart;
                    }
                    else if (freezeStart >= MTime.Zero && freezeEnd == clipLength)
                    {
                        rightFreezeSectionDuration = freezeEnd - freezeStart;
                    }
                }
            }
        }

        /// <summary>
        /// Frozen-edge widths in pixels are capped at the control's Width. The left time is also
        /// kept as LeftLackofTime.
        /// </summary>
        private void Refresh_LackOfMeatProperties()
        {
            MTime leftDur;
            MTime rightDur;

            if (TrackStructure != null && Track != null)
            {
                GetFreezeSections(out leftDur, out rightDur);

                LeftLackofTime = (double)leftDur;
                LeftLackofMeatWidth = Math.Min(GetXFromTime((double)leftDur), this.Width);
                RightLackofMeatWidth = Math.Min(GetXFromTime((double)rightDur), this.Width);
            }
        }

        /// <summary>
        /// Mirror of Refresh_RightTransitionsProps for the incoming side. It writes the field
        /// directly, so no edit is issued.
        /// </summary>
        private void Refresh_LeftTransitionProps()
        {
            using (GBMess gbMess = new GBMess(DebugUser.Perf.Misc.OpenEditor, "Refresh_LeftTransitionProps"))
            {
                if (Track == null)
                {
                    return;
                }

                double speed = 0;
                double overlap = 0;
                double clipinTrackTime = 0;
                bool isfromKey = false;

                if (!Track.GetClipTransitionIn(this.ClipIndex, ref speed, ref overlap, ref clipinTrackTime, ref isfromKey))
                {
                    return;
                }

                if (_leftTransitionDuration != clipinTrackTime)
                {
                    _leftTransitionDuration = clipinTrackTime;
                    OnPropertyChanged("LeftTransitionDuration");
                }
            }
        }

        public double LeftTransitionWidth
        {
            get { return m_leftTransitionWidth; }
            set
            {
                if (m_leftTransitionWidth != value)
                {
                    m_leftTransitionWidth = value;
                    OnPropertyChanged("LeftTransitionWidth");
                }
            }
        }

        public double LeftLackofMeatWidth
        {
            get { return m_leftLackofMeatWidth; }
            set
            {
                if (m_leftLackofMeatWidth != value)
                {
                    m_leftLackofMeatWidth = value;
                    OnPropertyChanged("LeftLackofMeatWidth");
                }
            }
        }

        public double LeftLackofTime
        {
            get { return m_lLeftLackofTime; }
            set
            {
                if (m_lLeftLackofTime != value)
                {
                    m_lLeftLackofTime = value;
                    OnPropertyChanged("LeftLackofTime");
                }
            }
        }

        #endregion InKey

        #region Margins

        private Thickness _innerGridMargin = new Thickness(0);

        /// <summary>
        /// The margins shrink the inner grid to the part without overlaps: overlap-in 1,
        /// overlap-out 0.5, duration 10 and Width 230 give 20 on the left and 10 on the right.
        /// </summary>
        private void Refresh_InnerGridMargin()
        {
            if (Track != null)
            {
                double overlapIn = (double)Track.GetOverlapIn(this.ClipIndex);
                double overlapOut = (double)Track.GetOverlapOut(this.ClipIndex);
                double overallDur = (double)(Track.GetDuration(this.ClipIndex) + overlapOut + overlapIn);
                InnerGridMargin = new Thickness((double)overlapIn * this.Width / overallDur, 0, (double)overlapOut * this.Width / overallDur, 0);
            }
        }

        public Thickness InnerGridMargin
        {
            get { return _innerGridMargin; }
            set
            {
                if (value != _innerGridMargin)
                {
                    _innerGridMargin = value;
                    OnPropertyChanged("InnerGridMargin");
                }
            }
        }

        #endregion

        #region Transition Duration

        private MTime _leftTransitionDuration = 0.0;

        /// <summary>
        /// For a fade-in, the current length is recFadeIn - recIn and delta = new - current. For a
        /// fade-out, it is recIn + duration - recFadeOut and delta = current - new. Either way
        /// delta is how far the fade point must move. A fade-in at 101 after recIn 100, set to 1.5,
        /// gives +0.5; a fade-out at 108 on a clip ending at 110, set to 3, gives -1. The move is
        /// sent as an esesClipAdjust trim action.
        /// </summary>
        void DoSetTransitionDuration(TransitionType transitionType, MTime duration)
        {
            MTime transitionInPoint = transitionType == TransitionType.FadeIn ?
                Track.GetRecFadeIn(this.ClipIndex) : Track.GetRecFadeOut(this.ClipIndex);
            MTime transitionOutPoint = transitionType == TransitionType.FadeIn ? 
                transitionInPoint - Track.GetRecIn(this.ClipIndex) : Track.GetRecIn(this.ClipIndex) + Track.GetDuration(this.ClipIndex) - transitionInPoint;
            MTime deltaDuration = transitionType == TransitionType.FadeIn ? duration - transitionOutPoint : transitionOutPoint - duration;

            this.SequenceModel.DoEditAction(EditActions.esesClipAdjust,
                Braveren.RenroTia.Api.EditActionType.EditAction_TrimPostProcessing,
                new EditActionParameterClipAdjust((double)deltaDuration, (double)transitionInPoint, TrackIndex, false)
                    );

        }

        /// <summary>
        /// Same pattern as RightTransitionDuration, sent as a FadeIn edit.
        /// </summary>
        public MTime LeftTransitionDuration
        {
            get { return _leftTransitionDuration; }
            set
            {
                if (_leftTransitionDuration != value && value.IsAssigned)
                {
                    DoSetTransitionDuration(TransitionType.FadeIn, value);
                }
            }
        }

        #endregion

        #region Waveform

        // still generating part of waveform even WaveData is null
        // also don't need to cope with the other case, as it's guarded with the "IsAudioVisible" to waveview Vis property
        private void Refresh_WaveFormControl()
        {
            using (GBMess gbMess = new GBMess(DebugUser.Perf.Misc.OpenEditor, "Refresh_WaveFormControl"))
            {
                if (!IsAudioVisible)
                    return;
                // Clears DisableLayout and sets it again back to back, so it ends true; what
                // happens in between is up to the wave control.
                wave.DisableLayout = false;
                wave.DisableLayout = true;
            }
        }

        /// <summary>
        /// Clips the waveform to the part of the clip inside the parent's visible time range.
        /// Example: RecIn 100, duration 10, mark-in 20 and a visible range of 103..108. The left
        /// delta of 3 gives a start time of 23 and a left margin of X(3). The right delta of 2
        /// gives a right margin of X(2) and a timespan of 10 - 2 - 23 + 20 = 5. Overlaps are
        /// removed from the usable width first, and an infinite clip-in treats the mark-in as 0.
        /// </summary>
        private void Refresh_WaveFormProperties()
        {
            using (GBMess gbMess = new GBMess(DebugUser.Perf.Misc.OpenEditor, "Refresh_WaveFormProperties"))
            {
                if (Track == null)
                {
                    return;
                }
                if (!IsAudioVisible)
                {
                    return;
                }
                double clipInTime = (double)Track.GetRecIn(this.ClipIndex);
                double clipInTimecode = (double)Track.GetMarkIn(this.ClipIndex);
                double clipDuration = (double)Track.GetDuration(this.ClipIndex);
                double clipOutTime = (double)(Track.GetRecIn(this.ClipIndex) + clipDuration);
                MTime clipIn = Track.GetClipIn(this.ClipIndex);
                if (clipIn.IsMInfinity)
                {
                    clipInTimecode = 0;
                }
                double overlapIn = GetXFromTime((double)Track.GetOverlapIn(this.ClipIndex));
                double overlapOut = GetXFromTime((double)Track.GetOverlapOut(this.ClipIndex));

                double waveMarginLeft = 0;
                double totalWidth = this.Width - overlapIn - overlapOut;
                double parentStartTime = ParentVisibleStartTime;
                double parentEndTime = ParentVisibleStartTime + ParentVisibleTimespan;
                if (parentStartTime > clipInTime)
                {
                    double delta = parentStartTime - clipInTime;
                    WaveFormVisibleStartTime = clipInTimecode + delta;
                    waveMarginLeft = GetXFromTime(delta);
                }
                else
                {
                    WaveFormVisibleStartTime = clipInTimecode;
                }

                double waveMarginRight = 0; ;
                if (clipOutTime > parentEndTime)
                {
                    double delta = clipOutTime - parentEndTime;
                    waveMarginRight = GetXFromTime(delta);
                    WaveFormControlWidth = Math.Max(0, totalWidth - waveMarginLeft - waveMarginRight);
                    WaveFormVisibleTimespan = clipDuration - delta - WaveFormVisibleStartTime + clipInTimecode;
                }
                else
                {
                    WaveFormControlWidth = Math.Max(0, totalWidth - waveMarginLeft - waveMarginRight);
                    WaveFormVisibleTimespan = clipDuration - WaveFormVisibleStartTime + clipInTimecode;
                }

                // Replaces the margin only when a side differs, avoiding a new Thickness and a
                // notification on every refresh.
                if (WaveFormControlMargin.Left != waveMarginLeft || WaveFormControlMargin.Right != waveMarginRight)
                {
                    WaveFormControlMargin = new Thickness(waveMarginLeft, 0, waveMarginRight, 0);
                }
            }
        }

        public Thickness WaveFormControlMargin
        {
            get { return _waveFormMargin; }
            set
            {
                if (_waveFormMargin != value)
                {
                    _waveFormMargin = value;
                    OnPropertyChanged("WaveFormControlMargin");
                }
            }
        }

        public double WaveFormControlWidth
        {
            get { return _waveControlWidth; }
            set
            {
                if (_waveControlWidth != value)
                {
                    _waveControlWidth = value;
                    OnPropertyChanged("WaveFormControlWidth");
                }
            }
        }

        public double WaveFormVisibleStartTime
        {
            get { return _waveFormVisibleStartTime; }
            set
            {
                if (_waveFormVisibleStartTime != value)
                {
                    _waveFormVisibleStartTime = value;
                    OnPropertyChanged("WaveFormVisibleStartTime");
                }
            }
        }

        public double WaveFormVisibleTimespan
        {
            get { return _waveFormVisibleTimespan; }
            set
            {
                if (_waveFormVisibleTimespan != value)
                {
                    _waveFormVisibleTimespan = value;
                    OnPropertyChanged("WaveFormVisibleTimespan");
                }
            }
        }

        private double _waveControlWidth = 0;
        private double _waveFormVisibleStartTime = 0;
        private double _waveFormVisibleTimespan = 0;
        private Thickness _waveFormMargin = new Thickness(0);
        #endregion

        #region ClipType

        /// <summary>
        /// Set only in OnClipIndexChanged; the clip-dependent refreshes read it.
        /// </summary>
        public IBaseClip BaseClip
        {
            get { return _baseClip; }
        }

        /// <summary>
        /// Throws when no base clip is set.
        /// </summary>
        public ObjectType BaseClipType
        {
            get { return BaseClip.ObjectType; }
        }

        private IBaseClip _baseClip = null;

        public string ClipType
        {
            get { return _clipType; }
            set
            {
                if (_clipType != value)
                {
                    _clipType = value;
                    this.OnPropertyChanged("ClipType");
                }
            }
        }

        private string _clipType = null;

        /// <summary>
        /// Maps the base clip's object type to the label bound in XAML. Filter and AV_Clip both
        /// count as Video, and unknown types clear the label to null. BaseClip must be set.
        /// </summary>
        public void RefreshClipType()
        {
            switch (this.BaseClip.ObjectType)
            {
                case ObjectType.Audio_Clip:
                    this.ClipType = "Audio";
                    break;
                case ObjectType.Sequence:
                    this.ClipType = "Sequence";
                    break;
                case ObjectType.Montage:
                    this.ClipType = "Montage";
                    break;
                case ObjectType.Soundstage:
                    this.ClipType = "Soundstage";
                    break;
                case ObjectType.Title:
                    this.ClipType = "Title";
                    break;
                case ObjectType.Still:
                    this.ClipType = "Still";
                    break;
                case ObjectType.Filter://The clip type of VideoFx is SourceCategories_Effect.  
                case ObjectType.AV_Clip:
                    this.ClipType = "Video";
                    break;
                default:
                    this.ClipType = null;
                    break;
            }
        }

        /// <summary>
        /// Re-reads the base clip from the track at the new index whenever a track exists, even
        /// when the index is unchanged, but notifies ClipIndex only on a real change. Without a
        /// track, the previous base clip is kept.
        /// </summary>
        protected override void OnClipIndexChanged(uint oldClipIndex, uint newClipIndex)
        {
            if (Track != null)
            {
                _baseClip = Track.GetClip(newClipIndex);

                if (oldClipIndex != newClipIndex)
                {
                    this.OnPropertyChanged("ClipIndex");
                }
            }
        }

        #endregion

        #region Overlaps
        /// <summary>
        /// Null while no base clip is known.
        /// </summary>
        private ID ClipObjectID
        {
            get
            {
                if (this.BaseClip != null)
                {
                    return this.BaseClip.ObjectId;
                }
                return null;
            }
        }

        /// <summary>
        /// Compares the clip's id with the stored ObjectId and stores the new id, so a second call
        /// in the same refresh returns false. OnRefreshMedia sets ObjectId to null so that the next
        /// check reports a change when a clip exists.
        /// </summary>
        private bool IsIDChanged()
        {
            ID newid = ClipObjectID;
            if (newid != ObjectId)
            {
                ObjectId = newid;
                return true;
            }
            return false;
        }

        /// <summary>
        /// A positive overlap on either side sets the matching flag.
        /// </summary>
        private void Refresh_IsOverlapping()
        {
            if (Track == null)
            {
                return;
            }

            IsOverlapingLeft = Track.GetOverlapIn(this.ClipIndex) > 0;
            IsOverlapingRight = Track.GetOverlapOut(this.ClipIndex) > 0;
        }

        private bool _isOverlapingRight;
        public bool IsOverlapingRight
        {
            get { return _isOverlapingRight; }
            set
            {
                if (_isOverlapingRight != value)
                {
                    _isOverlapingRight = value;
                    OnPropertyChanged("IsOverlapingRight");
                }
            }
        }

        private bool _isOverlapingLeft;
        public bool IsOverlapingLeft
        {
            get { return _isOverlapingLeft; }
            set
            {
                if (value != _isOverlapingLeft)
                {
                    _isOverlapingLeft = value;
                    OnPropertyChanged("IsOverlapingLeft");
                }
            }
        }

        #endregion

        #region ClipTypeBackground

        /// <summary>
        /// Without a track, both brushes fall back to the video brushes.
        /// </summary>
        private void Refresh_ClipTypeBackground()
        {
            ClipTypeBackgroundBrush = Track != null ? GetClipTypeBackgroundBrush(Track.GetClip(this.ClipIndex)) : _clipTypeVideoBrush;
            ClipTypeTransitionGradientBrush = Track != null ? GetClipTypeTransitionGradientBrush(Track.GetClip(this.ClipIndex).ObjectType) : _clipTypeVideoTransitionBrush;
        }

        /// <summary>
        /// Clip-mask controls and effect-source clips get the mask brush. Otherwise each known type
        /// has its own brush, with Soundstage sharing the Scorefitter brush, and unknown or
        /// unlisted types fall back to the video brush. RenderSimple also uses this for clips it
        /// draws without a control.
        /// </summary>
        private Brush GetClipTypeBackgroundBrush(IBaseClip clip)
        {
            IEffectSource effectSource = (clip == null) ? null : clip.As<IEffectSource>();
            bool isMask = IsClipMaskClip || effectSource != null;

            if (!isMask)
            {
                if (clip.ObjectType != ObjectType.Unknown)
                {
                    switch (clip.ObjectType)
                    {
                        case ObjectType.Audio_Clip:
                            return _clipTypeAudioBrush;
                case ObjectType.Sequence:
                   return _clipSequenceBrush;
                case ObjectType.Montage:
                    return _clipMontageBrush;
                case ObjectType.Soundstage:
                    return _clipScorefitterBrush;
                case ObjectType.Title:
                    return _clipMotienTitleBrush;
                case ObjectType.Still:
                    return _clipStillBrush;
                    }
                }
                return _clipTypeVideoBrush;
            }
            else
            {
                return _clipMaskBrush;
            }
        }

        /// <summary>
        /// Same type mapping for transition gradients, without the mask case.
        /// </summary>
        private Brush GetClipTypeTransitionGradientBrush(ObjectType objectType)
        {
            switch (objectType)
            {
                case ObjectType.Audio_Clip:
                    return _clipTypeAudioTransitionBrush;
                case ObjectType.Sequence:
                    return _clipSequenceTransitionBrush;
                case ObjectType.Montage:
                    return _clipMontageTransitionBrush;
                case ObjectType.Soundstage:
                    return _clipScorefitterTransitionBrush;
                case ObjectType.Title:
                    return _clipMotienTitleTransitionBrush;
                case ObjectType.Still:
                    return _clipStillTransitionBrush;
                default:
                    return _clipTypeVideoTransitionBrush;
            }
        }

        private Brush _clipTypeBackgroundBrush;

        public Brush ClipTypeBackgroundBrush
        {
            get
            {
                return _clipTypeBackgroundBrush;
            }
            private set
            {
                if (_clipTypeBackgroundBrush != value)
                {
                    _clipTypeBackgroundBrush = value;
                    OnPropertyChanged("ClipTypeBackgroundBrush");
                }
            }
        }

        public Brush _clipTypeTransitionGradientBrush;
        public Brush ClipTypeTransitionGradientBrush
        {
            get
            {
                return _clipTypeTransitionGradientBrush;
            }
            private set
            {
                if (_clipTypeTransitionGradientBrush != value)
                {
                    _clipTypeTransitionGradientBrush = value;
                    OnPropertyChanged("ClipTypeTransitionGradientBrush");
                }
            }
        }

        #endregion ClipTypeBackground

        #region ClipStroke

        /// <summary>
        /// Selection wins over the trim highlight; when neither applies, the inactive stroke is
        /// used.
        /// </summary>
        public Brush ClipStrokeBrush
        {
            get
            {
                if (IsSelected)
                {
                    return ClipSelectionBrush;
                }
                else if (IsTrimHighlighted)
                {
                    return _clipStrokeActiveBrush;
                }

                return _clipStrokeInactiveBrush;
            }
        }
        #endregion

        #region MarkerPositions
        /// <summary>
        /// Runs only when the timeline-markers feature is enabled. Each marker becomes an X offset
        /// from the mark-in: a mark-in of 5 and a marker at 7, with Width 230 and length 11.5, give
        /// 40. The list is replaced when the count changed or any item differs, and dropping to no
        /// markers sets it to null.
        /// </summary>
        private void Refresh_MarkersPositions()
        {
            if (!SequenceModel.IsFeatureEnabled[PixieFeatureenum.FID_CHECK_TIMELINE_MARKERS.ToString()])
                return;

            using (GBMess gbMess = new GBMess(DebugUser.Perf.Misc.OpenEditor, "Refresh_MarkersPositions"))
            {
                if (BaseClip == null || Track == null)
                    return;

                bool dataChanged = false;
                List<ClipMarkerItem> newMarkersPositions = null;
                uint numOfMarkers = this.BaseClip.GetNumberOfMarkers();
                if (numOfMarkers > 0)
                {
                    newMarkersPositions = new List<ClipMarkerItem>();
                }

                IList<ClipMarkerItem> preMarksPosition = MarkersPositions;
                dataChanged = (preMarksPosition == null && numOfMarkers > 0)
                    || (preMarksPosition != null && preMarksPosition.Count != numOfMarkers);

                MTime clipIn = this.Track.GetMarkIn(this.ClipIndex);

                // If number of markers nochange, check each marker position
                for (uint i = 0; i < numOfMarkers; i++)
                {
                    newMarkersPositions.Add(new ClipMarkerItem()
                    {
                        X = GetXFromTime(this.BaseClip.GetMarkerPosition(i) - clipIn)
                    });

                    if (!dataChanged)
                    {
                        ClipMarkerItem newItem = (ClipMarkerItem)newMarkersPositions[(int)i];
                        if (!newItem.Equals(preMarksPosition[(int)i]))
                        {
                            dataChanged = true;
                        }
                    }
                }

                if (dataChanged)
                {
                    MarkersPositions = newMarkersPositions;
                }
            }
        }

        /// <summary>
        /// Always notifies; Refresh_MarkersPositions only assigns when the data changed.
        /// </summary>
        private IList<ClipMarkerItem> _markersPositions;
        public IList<ClipMarkerItem> MarkersPositions
        {
            get { return _markersPositions; }
            set
            {
                _markersPositions = value;
                this.OnPropertyChanged("MarkersPositions");
            }
        }

        private string _toolTipInfo;
        public string ToolTipInfo
        {
            get { return _toolTipInfo; }
            private set
            {
                if (_toolTipInfo != value)
                {
                    _toolTipInfo = value;
                    this.OnPropertyChanged("ToolTipInfo");
                }
            }
        }

        /// <summary>
        /// Formats the clip duration for the tooltip, with the model's frame rate as the converter
        /// parameter.
        /// </summary>
        private ValueConverterSecondsToTime s_t_conv = new ValueConverterSecondsToTime();

        /// <summary>
        /// Builds the default tooltip from the media file name for audio-only clips, or else the
        /// database caption. "Fade to Black" is localized in the multi-camera view, and the
        /// formatted duration is appended when it is finite. It writes only when ToolTipInfo is
        /// null, so OnEditStateChanged clears it first to force a rebuild.
        /// </summary>
        void UpdateToolTipInfo()
        {
            if (Track == null || BaseClip == null || !Track.Valid || !BaseClip.Valid)
            {
                return;
            }

            if (ClipIndex >= Track.GetClipCount())
            {
                return;
            }

            string clipDescripton="";

            if (this.IsAudioOnlyVisible)
            {
                clipDescripton=SequenceHelper.GetClipMediaFullFilename(this.BaseClip);
            }

            if (string.IsNullOrEmpty(clipDescripton))
            {
                clipDescripton = SequenceHelper.GetClipDbCaption(this.BaseClip);
            }
            
            if (clipDescripton == "Fade to Black" && JalreVia.IsMultiCameraView)
            {
                clipDescripton = StringTranslator.GetString("MECNS.FadetoBlack");
            }

            MTime ClipDuration = (MTime)Get_ClipDuration();
            if (ClipDuration.IsAssigned && !ClipDuration.IsInfinity)
            {
                clipDescripton = clipDescripton + "  " + (s_t_conv.Convert(ClipDuration.Seconds, typeof(string), this.SequenceModel.FrameRate, null) as String);
            }
            if(this.ToolTipInfo == null)
                ToolTipInfo = clipDescripton;
        }

        /// <summary>
        /// Picks the tooltip text from the parent timeline's edit state. Edge-adjust states explain
        /// trim or cut actions, fade states explain creating a transition, and transition states
        /// show the hovered transition's name. Any other state rebuilds the default description.
        /// </summary>
        private void OnEditStateChanged()
        {
            if (null == _timelineControl)
            {
                return;
            }

            switch (_timelineControl.StateMachine.EditState)
            {
                case BasicTimelineControl.EditStates.clipAdjustAreaLeft:
                case BasicTimelineControl.EditStates.clipAdjustAreaRight:
                case BasicTimelineControl.EditStates.clipAdjustBothArea:
                    // In trim mode the track's trim selection decides the text: a selected fade
                    // point on the hovered side, another point on this track, or no selection on
                    // this track. Outside trim mode, the project settings service chooses between
                    // the cut text and the dynamic trim text; without the service, the text is
                    // unchanged.
                    if ((this.SequenceModel as TimelineModel).IsTrimMode)
                    {
                        uint clipIndex;
                        TrimType type;
                        uint trackIndex;
                        TrimType fadeType;
                        if (Track.Trim_GetSelection(out trackIndex, out type, out clipIndex, out fadeType))
                        {
                            bool isFadeInPoint = (_timelineControl.StateMachine.EditState == BasicTimelineControl.EditStates.clipAdjustAreaLeft)
                                && (this.Get_FadeInSelected());
                            bool isFadeOutPoint = (_timelineControl.StateMachine.EditState == BasicTimelineControl.EditStates.clipAdjustAreaRight)
                                && (this.Get_FadeOutSelected());
                            if (isFadeInPoint || isFadeOutPoint)
                            {
                                ToolTipInfo = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.MovieEditorComponents.TrimModeOverPoint");
                            }
                            else
                            {
                                ToolTipInfo = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.MovieEditorComponents.TrimModeCurrentTrack");
                            }
                        }
                        else
                        {
                            ToolTipInfo = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.MovieEditorComponents.TrimModeOtherTrack");
                        }
                    }
                    else
                    {
                        IProjectSettingsInspectorControlPanelModel projectSettingsModel =
                                    Braveren.AppFramework.PublicInterface.Get<IProjectSettingsInspectorControlPanelModel>();
                        if (projectSettingsModel != null)
                        {
                            if (!projectSettingsModel.IsDynamicTrimMode)
                            {
                                ToolTipInfo = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.MovieEditorComponents.AdjustCut");
                            }
                            else
                            {
                                ToolTipInfo = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.MovieEditorComponents.StartTrimMode");
                            }
                        }
                    }
                    break;

                case BasicTimelineControl.EditStates.clipAdjustFadeAreaLeft:
                case BasicTimelineControl.EditStates.clipAdjustFadeAreaRight:
                case BasicTimelineControl.EditStates.clipAdjustFadeWaitForMoveLeft:
                case BasicTimelineControl.EditStates.clipAdjustFadeWaitForMoveRight:
                case BasicTimelineControl.EditStates.clipAdjustFadeing:
                    ToolTipInfo = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.MovieEditorComponents.CreateTransition");
                    break;

                case BasicTimelineControl.EditStates.transitionWaitDragEdge:
                case BasicTimelineControl.EditStates.transitionWaitMove:
                case BasicTimelineControl.EditStates.leftTransitionWaitMove:
                case BasicTimelineControl.EditStates.rightTransitionWaitMove:
                    // When neither flag is set, the tooltip text is left unchanged.
                    if (isInLeftTransition)
                        ToolTipInfo = LeftTransitionName;
                    else if (isInRightTransition)
                        ToolTipInfo = RightTransitionName;
                    break;

                default:
                    ToolTipInfo = null;
                    UpdateToolTipInfo();
                    break;
            }
        }

        /// <summary>
        /// Set by the left and right transition enter and leave handlers below, and read by
        /// OnEditStateChanged.
        /// </summary>
        private bool isInLeftTransition;
        private bool isInRightTransition;

        private void LeftTransition_MouseEnter(object sender, MouseEventArgs e)
        {
            isInLeftTransition = true;
            IsOverLeftTransition = true;
        }

        private void RightTransition_MouseEnter(object sender, MouseEventArgs e)
        {
            isInRightTransition = true;
            IsOverRightTransition = true;
        }

        private void LeftTransition_MouseLeave(object sender, MouseEventArgs e)
        {
            isInLeftTransition = false;
            IsOverLeftTransition = false;
        }

        private void RightTransition_MouseLeave(object sender, MouseEventArgs e)
        {
            isInRightTransition = false;
            IsOverRightTransition = false;
        }

        #endregion

        #region Mask clip

        List<NotActiveMaskPathDataConverter.NotActiveMaskItem> _notActiveMaskItemList;

        /// <summary>
        /// Returns null for clips that are not effect sources or that lack the mask's active
        /// parameter. A constant active value of 0 marks the whole clip inactive. With keyframes, a
        /// 0 opens an inactive range and the next 1 closes it, and a range still open at the end
        /// runs to ClipDuration. Example: keys 0:1, 2:0, 3:0, 5:1 and 8:0 with duration 10 give the
        /// ranges 2..5 and 8..10.
        /// </summary>
        List<NotActiveMaskPathDataConverter.NotActiveMaskItem> GetNotActiveMaskItemList()
        {
            IBaseClip baseClip = Track.GetClip(this.ClipIndex);
            if (baseClip == null)
            {
                return null;
            }

            IEffectSource effectSource = baseClip.As<IEffectSource>();
            if (effectSource == null)
            {
                return null;
            }

            IEffect effect = effectSource.GetSourceEffect();
            if (effect == null)
            {
                return null;
            }

            IOperatorProperty property = effect.GetProperty(effect.Categories);
            if (property == null)
            {
                return null;
            }
            // Duration is set on the property before its parameters are read.
            property.Duration = (MTime)this.ClipDuration;

            IParameter activeParameter = property.GetParameter(EffectGuidParameterIDs.MaskParameterID_Active);
            if (activeParameter == null)
            {
                return null;
            }

            List<NotActiveMaskPathDataConverter.NotActiveMaskItem> result =
                new List<NotActiveMaskPathDataConverter.NotActiveMaskItem>();

            if (!activeParameter.KeyframesEnabled)
            {
                int value = (activeParameter.InterpolatedValue(0) as TypedParameterValue<int>).Value;
                if (value == 0)
                {
                    result.Add(new NotActiveMaskPathDataConverter.NotActiveMaskItem(0, this.ClipDuration));
                }

                return result;
            }
            else
            {
                IList<Keyframe> keyframes = activeParameter.Keyframes;
                double startTime = -1;
                foreach (Keyframe keyframe in keyframes)
                {
                    int value = (keyframe.key.Value as TypedParameterValue<int>).Value;
                    if (value == 0 && startTime < 0)
                    {
                        startTime = (double)keyframe.key.Time;
                    }
                    else if (value == 1 && startTime >= 0)
                    {
                        result.Add(new NotActiveMaskPathDataConverter.NotActiveMaskItem(startTime, (double)keyframe.key.Time));
                        startTime = -1;
                    }
                }

                if (startTime >= 0 && startTime < this.ClipDuration)
                {
                    result.Add(new NotActiveMaskPathDataConverter.NotActiveMaskItem(startTime, this.ClipDuration));
                }

                return result;
            }
        }

        /// <summary>
        /// Runs on every active Refresh, and the list is a new instance each time.
        /// </summary>
        private void Refresh_Mask()
        {
            NotActiveMaskItemList = GetNotActiveMaskItemList();
        }

        #endregion

        #region Mask Clip properties

        public List<NotActiveMaskPathDataConverter.NotActiveMaskItem> NotActiveMaskItemList
        {
            get { return _notActiveMaskItemList; }
            set
            {
                if (_notActiveMaskItemList != value)
                {
                    _notActiveMaskItemList = value;
                    this.OnPropertyChanged("NotActiveMaskItemList");
                }
            }
        }

        private bool _isClipMaskClip;

        /// <summary>
        /// Set from outside. Every assignment notifies, and so does ClipMenuView, which reads it.
        /// </summary>
        public bool IsClipMaskClip
        {
            get
            {
                return _isClipMaskClip;
            }
            set
            {
                _isClipMaskClip = value;
                this.OnPropertyChanged("IsClipMaskClip");
                this.OnPropertyChanged("ClipMenuView");
            }
        }
        #endregion
    }
}
