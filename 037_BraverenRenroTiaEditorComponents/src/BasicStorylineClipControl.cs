/*
 * Plugs a storyline clip control into the editor and keeps one storyline slot's on-screen state in
 * sync with the underlying track. The registration asks to depend on "IClipControlRegister" and,
 * in Init, registers a factory that rates itself compatible only with "StorylineView" and creates
 * the control. The control shows either a real track clip or a gap. Its data comes from Track,
 * SequenceHelper and the storyline model through the Refresh* helpers, which store values in
 * change-checked properties that raise PropertyChanged for themselves and for the properties
 * derived from them. Refreshes are driven by the model's RefreshItems event, by Refresh with a
 * view change state, and by changes of ClipIndex or StorylineClipIndex. StorylineModel has to be
 * assigned before StorylineClipIndex or the commands are used, because those paths read the model
 * without a null check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Controls;
using System.Windows.Input;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using System.ComponentModel;
using ICommand = System.Windows.Input.ICommand;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Declares the dependency name "IClipControlRegister" and publishes nothing. Init then fetches
    /// that register through PublicInterface and adds the storyline clip factory to it.
    /// </summary>
    internal class BasicStorylineClipControlRegister : ExtenderRegistration
    {
        /// <summary>
        /// The single dependency name that GetDependencies hands out.
        /// </summary>
        static string[] dependon = new string[1] { "IClipControlRegister" };
        /// <summary>
        /// Empty, so this extender publishes no interface names.
        /// </summary>
        static string[] publish = new string[0] { };

        #region ExtenderRegistration Overrides
        /// <summary>
        /// Returns the shared static arrays themselves, not copies, so anything a caller writes
        /// into them changes the values every later call returns.
        /// </summary>
        public override Error GetDependencies(out string[] depending, out string[] publishing)
        {
            depending = dependon;
            publishing = publish;
            return Error.NoError;
        }

        public override Error Init()
        {
            // The returned register is used straight away with no null check, so Init relies on
            // the dependency being available at this point.
            IClipControlRegister clipControlRegister = PublicInterface.Get<IClipControlRegister>();

            clipControlRegister.Register (new BasicStorylineClipControlFactory());    

            return Error.NoError;
        }
        #endregion
    }   

    /// <summary>
    /// Creates the storyline clip control and reports which view it suits. Every check compares
    /// against the exact string "StorylineView".
    /// </summary>
    class BasicStorylineClipControlFactory : IClipControlFactory
    {
        /// <summary>
        /// The comparison is exact and case-sensitive. Any other view id, including null, ranks as
        /// Incompatible.
        /// </summary>
        public MvRanking GetRanking(string viewId)
        {
            if (viewId == "StorylineView")
            {
                return MvRanking.Compatible;
            }

            return MvRanking.Incompatible;
        }

        /// <summary>
        /// Both conditions are required. A BasicStorylineClipControl asked about any other view, or
        /// a different control type asked about "StorylineView", gives false.
        /// </summary>
        public bool IsControlMatchViewId(object control, string viewId)
        {
            if (control is BasicStorylineClipControl && viewId == "StorylineView")
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Each call builds a fresh control that has no StorylineModel until the caller assigns
        /// one.
        /// </summary>
        public ITimelineClipControl Create()
        {
            return new BasicStorylineClipControl();
        }
    }

    internal partial class BasicStorylineClipControl : BasicSelectionControl, IStorylineClipModel, ITimelineClipControl
    {
        #region Private Members
        private IStorylineModelInternal _storylineModel;
        private MTime _thumbnailPosition;
        private IImageSource _thumbnailSource;
        /// <summary>
        /// Incremented only by a forced RefreshThumbnail. The number itself means nothing; the
        /// change notification is what makes bindings reload.
        /// </summary>
        private int _thumbnailReloadTrigger;
        /// <summary>
        /// Cleared by InvalidateThumbnail before a forced reload when the clip id changed.
        /// </summary>
        private bool _isThumbnailValid;
        private readonly ModelCommand _refreshToolTipCommand;
        private readonly ModelCommand _selectClipCommand;
        private readonly ModelCommand _selectClipXorCommand;
        private readonly ModelCommand _openEditorCommand;
        /// <summary>
        /// Filled from the track for clips and from the storyline model for gaps.
        /// </summary>
        private double _recIn;
        /// <summary>
        /// DurationText treats this value as seconds.
        /// </summary>
        private double _duration;
        private bool _isAudioVisible;
        private bool _isVideoVisible;
        private bool _isCorrectionsAssigned;
        private bool _isEffectAssigned;
        private bool _isColorAssigned;
        private bool _isEditEffectAssigned;
        private bool _isPanAndZoomAssigned;
        private bool _isPanoramaAssigend;
        private ITransition _leftTransitionSource;
        private ITransition _rightTransitionSource;
        private bool _isSelected;
        /// <summary>
        /// Written only in OnClipIndexChanged for a non-gap index with a track present. A gap index
        /// leaves whatever value was there before.
        /// </summary>
        private IBaseClip _baseClip;
        /// <summary>
        /// Position in the storyline model, separate from ClipIndex. ClipIndex addresses the track,
        /// and uint.MaxValue there marks a gap.
        /// </summary>
        private uint _storylineClipIndex;
        /// <summary>
        /// Only used to suppress duplicate IsFocusedClip notifications. The getter recomputes focus
        /// from the model.
        /// </summary>
        private bool _isFocusedClip;
        private bool _isGap;
        private string _clipType;
        private bool _isEffectAssignedExcepetProperty; 
        #endregion

        #region BasicStorylineClipControl Constructor
        /// <summary>
        /// The readonly commands are built before InitializeComponent, so bindings created while
        /// the component initializes already find them. Select, select-xor and open-editor share a
        /// predicate that blocks gaps and drag-drop mode.
        /// </summary>
        public BasicStorylineClipControl()
        {
            _refreshToolTipCommand = new ModelCommand(ExecuteRefreshToolTip);
            _selectClipCommand = new ModelCommand(ExecuteSelectClip, CanExecuteSelectClip);
            _selectClipXorCommand = new ModelCommand(ExecuteSelectClipXor, CanExecuteSelectClipXor);
            _openEditorCommand = new ModelCommand(ExecuteOpenEditor, CanExecuteOpenEditor);

            InitializeComponent();
        }
        #endregion

        #region Internal Properties
        /// <summary>
        /// Assigning the same reference does nothing. A new model first gets its event
        /// subscriptions moved by OnStorylineModelChanged, and only then is the change announced.
        /// </summary>
        public IStorylineModelInternal StorylineModel
        {
            get
            {
                return _storylineModel;
            }
            set
            {
                if (_storylineModel != value)
                {
                    IStorylineModelInternal oldValue = _storylineModel;
                    _storylineModel = value;
                    OnStorylineModelChanged(oldValue, _storylineModel);
                    OnPropertyChanged("StorylineModel");
                }
            }
        }
        #endregion

        #region Basic Timeline Properties
        /// <summary>
        /// On unload only RefreshItems is detached from the current model. The PropertyChanged
        /// handler is removed only when StorylineModel is replaced.
        /// </summary>
        protected override void OnSingleUnloaded()
        {
            if (StorylineModel != null)
            {
                StorylineModel.RefreshItems -= OnRefreshMedia;
            }

            base.OnSingleUnloaded();
        }

        /// <summary>
        /// Moves both event handlers from the old model to the new one. An override that skips the
        /// base call leaves handlers attached to the old model.
        /// </summary>
        protected virtual void OnStorylineModelChanged(IStorylineModelInternal oldValue, IStorylineModelInternal newValue)
        {
            if (oldValue != null)
            {
                oldValue.RefreshItems -= OnRefreshMedia;
                oldValue.PropertyChanged -= OnStorylineModelPropertyChanged;
            }

            if (newValue != null)
            {
                newValue.RefreshItems += OnRefreshMedia;
                newValue.PropertyChanged += OnStorylineModelPropertyChanged;
            }
        }

        /// <summary>
        /// Only FocusedIndex matters here. The focus flag is recomputed by comparing it with this
        /// control's storyline index, and every other property name is ignored.
        /// </summary>
        private void OnStorylineModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "FocusedIndex":
                    IsFocusedClip = StorylineModel.FocusedIndex == StorylineClipIndex;
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// The changed id list is not consulted; any notification refreshes the whole control.
        /// </summary>
        private void OnRefreshMedia(IList<uint> changedIds)
        {
            // An unused, detached or inactive control clears ObjectId. When the next active
            // Refresh runs, IsIDChanged then sees a non-null clip id differ from null, which
            // forces a full property refresh.
            if (!IsUsed || Track == null || TrackStructure == null || !TrackStructure.IsActive)
            {
                ObjectId = null;
                return;
            }

            if(IsGap)
            {
                RefreshGapProperties();
            }
            else
            {
                // The thumbnail is reloaded unconditionally before all clip properties are
                // re-read.
                RefreshThumbnail(true);
                RefreshClipProperties();
            }
        }

        /// <summary>
        /// Returns an empty string without a track. Audio-only clips use GetClipMediaFullFilename
        /// and others use GetClipMediaFilename. An empty result falls back to the clip's name when
        /// a clip exists; otherwise the helper's value is returned as is.
        /// </summary>
        public string ToolTipInfo
        {
            get
            {
                if (Track == null)
                {
                    return string.Empty;
                }

                string filename = IsAudioOnly
                    ? SequenceHelper.GetClipMediaFullFilename(BaseClip)
                    : SequenceHelper.GetClipMediaFilename(BaseClip);

                if (string.IsNullOrEmpty(filename) && BaseClip != null)
                {
                    filename = BaseClip.Name;
                }

                return filename;
            }
        }

        /// <summary>
        /// ToolTipInfo is not cached. This command only raises its change notification so that
        /// bindings read it again.
        /// </summary>
        public System.Windows.Input.ICommand RefreshToolTipCommand
        {
            get
            {
                return _refreshToolTipCommand;
            }
        }

        private void ExecuteRefreshToolTip(object parameter)
        {
            OnPropertyChanged("ToolTipInfo");
        }
        #endregion

        #region Thumbnail Properties
        public MTime ThumbnailPosition
        {
            get
            {
                return _thumbnailPosition;
            }
            private set
            {
                if (_thumbnailPosition != value)
                {
                    _thumbnailPosition = value;
                    OnPropertyChanged("ThumbnailPosition");
                }
            }
        }

        /// <summary>
        /// Starts from the clip's rec-in on the track. An assigned thumbnail-in suggestion is added
        /// after clamping it to duration minus one frame, which keeps the frame inside the clip.
        /// For example, with duration 10 and frame length 0.04 in the same units, a suggestion of
        /// 12 becomes 9.96, so a rec-in of 5 gives a position of 14.96.
        /// </summary>
        private void RefreshThumbnailPosition()
        {
            ISuggestions suggestions = Track.GetSuggestions(ClipIndex);
            var recIn = Track.GetRecIn(ClipIndex);
            if (suggestions != null)
            {
                var thumbInPosition = suggestions.GetThumbnailInPosition();
                if (thumbInPosition.IsAssigned)
                {
                    recIn += (MTime)Math.Min(thumbInPosition, Track.GetDuration(ClipIndex) - SequenceModel.VideoFormat.FrameLength);
                }
            }
            ThumbnailPosition = recIn;
        }

        public IImageSource ThumbnailSource
        {
            get
            {
                return _thumbnailSource;
            }
            private set
            {
                if (_thumbnailSource != value)
                {
                    _thumbnailSource = value;
                    OnPropertyChanged("ThumbnailSource");
                }
            }
        }

        /// <summary>
        /// The source is the sequence itself viewed as IImageSource; which frame is shown is chosen
        /// by ThumbnailPosition.
        /// </summary>
        private void RefreshThumbnailSource()
        {
            ThumbnailSource = Sequence.As<IImageSource>();
        }

        public int ThumbnailReloadTrigger
        {
            get
            {
                return _thumbnailReloadTrigger;
            }
            set
            {
                if (_thumbnailReloadTrigger != value)
                {
                    _thumbnailReloadTrigger = value;
                    OnPropertyChanged("ThumbnailReloadTrigger");
                }
            }
        }

        public bool IsThumbnailValid
        {
            get
            {
                return _isThumbnailValid;
            }
            set
            {
                if (_isThumbnailValid != value)
                {
                    _isThumbnailValid = value;
                    OnPropertyChanged("IsThumbnailValid");
                }
            }
        }

        private void InvalidateThumbnail()
        {
            IsThumbnailValid = false;
        }

        /// <summary>
        /// Position and source are always recomputed. Their setters ignore equal values, so when
        /// nothing moved, only the trigger bump on a forced refresh makes bindings reload the
        /// image.
        /// </summary>
        private void RefreshThumbnail(bool forceRefresh)
        {
            RefreshThumbnailPosition();
            RefreshThumbnailSource();

            if (forceRefresh)
            {
                ++ThumbnailReloadTrigger;
            }
        }
        #endregion

        #region Clip Properties
        /// <summary>
        /// The setter is public, and gaps write it from the storyline model.
        /// </summary>
        public double RecIn
        {
            get
            {
                return _recIn;
            }
            set
            {
                if (_recIn != value)
                {
                    _recIn = value;
                    OnPropertyChanged("RecIn");
                }
            }
        }

        private void RefreshRecIn()
        {
            RecIn = Track.GetRecIn(ClipIndex);
        }

        /// <summary>
        /// Also raises DurationText because that text is derived from this value.
        /// </summary>
        public double Duration
        {
            get
            {
                return _duration;
            }
            private set
            {
                if (_duration != value)
                {
                    _duration = value;
                    OnPropertyChanged("Duration");
                    OnPropertyChanged("DurationText");
                }
            }
        }

        /// <summary>
        /// Splits seconds into hours, minutes, seconds and rounded frames, and leaves out leading
        /// zero units. For Duration 3725.5 at frame rate 25: hours 1, rest 125.5; minutes 2, rest
        /// 5.5; seconds 5, rest 0.5; frames trunc(12.5+0.5)=13, giving "01:02:05.13". A zero
        /// duration, or one below half a frame, gives an empty string.
        /// </summary>
        public string DurationText
        {
            get
            {
                double rest = Duration;

                double hours = Math.Truncate(rest / 3600.0);
                rest -= (hours * 3600);

                double minutes = Math.Truncate(rest / 60.0);
                rest -= (minutes * 60);

                double seconds = Math.Truncate(rest);
                rest -= seconds;

                // Adding 0.5 before truncating rounds the fractional second to the nearest whole
                // frame.
                int frames = (int)Math.Truncate(SequenceModel.FrameRate * rest + 0.5);

                if (hours > 0)
                {
                   return string.Format("{0:00}:{1:00}:{2:00}.{3:00}", (int)hours, (int)minutes, (int)seconds, frames); 
                }
                else if (minutes > 0)
                {
                    return string.Format("{0:00}:{1:00}.{2:00}", (int)minutes, (int)seconds, frames);
                }
                else if (seconds > 0)
                {
                    return string.Format("{0:0}.{1:00}", (int)seconds, frames);
                }
                else if (frames > 0)
                {
                    return string.Format("0.{0:00}", frames);
                }

                return string.Empty;
            }
        }

        private void RefreshDuration()
        {
            Duration = Track.GetDuration(ClipIndex);
        }

        public bool IsAudioVisible
        {
            get
            {
                return _isAudioVisible;
            }
            private set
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
        /// Both flags start true. Only a present and valid ICategories can turn them off. For
        /// example, categories with the Audio bit and no Video bit make IsAudioOnly true, while a
        /// null clip or missing categories show both.
        /// </summary>
        private void RefreshIsAudioVideoVisible()
        {
            bool bIsVisibleAudio = true;
            bool bIsVisibleVideo = true;

            if (BaseClip != null)
            {
                var categories = BaseClip.As<ICategories>();
                if (categories != null && categories.Valid)
                {
                    var sourceCategory = categories.Categories;
                    if ((sourceCategory & SourceCategories.Audio) == 0)
                        bIsVisibleAudio = false;

                    if ((sourceCategory & SourceCategories.Video) == 0)
                        bIsVisibleVideo = false;
                }
            }

            IsAudioVisible = bIsVisibleAudio;
            IsVideoVisible = bIsVisibleVideo;
        }

        public bool IsVideoVisible
        {
            get
            {
                return _isVideoVisible;
            }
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
        /// Computed on each read from the two visibility flags, and has no backing field.
        /// </summary>
        public bool IsAudioOnly
        {
            get
            {
                return IsAudioVisible && !IsVideoVisible;
            }
        }

        /// <summary>
        /// True when any one of corrections, effect, pan-and-zoom or panorama is assigned. Each of
        /// those setters raises this property too.
        /// </summary>
        public bool IsEffectsLineVisible
{
            get
            {
                return IsCorrectionsAssigned || IsEffectAssigned || IsPanAndZoomAssigned || IsPanoramaAssigend;
            }
        }

        public bool IsCorrectionsAssigned
        {
            get
            {
                return _isCorrectionsAssigned;
            }
            set
            {
                if (_isCorrectionsAssigned != value)
                {
                    _isCorrectionsAssigned = value;
                    OnPropertyChanged("IsCorrectionsAssigned");
                    OnPropertyChanged("IsEffectsLineVisible");
                }
            }
        }

        public bool IsColorAssigned
        {
            get
            {
                return _isColorAssigned;
            }
            set
            {
                if (_isColorAssigned != value)
                {
                    _isColorAssigned = value;
                    OnPropertyChanged("IsColorAssigned");
                    OnPropertyChanged("IsEffectsLineVisible");
                }
            }
        }

        /// <summary>
        /// Asks SequenceHelper about BaseClip; the helper's name says default corrections are left
        /// out.
        /// </summary>
        private void RefreshIsCorrectionsAssigned()
        {
            IsCorrectionsAssigned = SequenceHelper.IsClipCorrectionsAssignedExceptDefaultcorrections(BaseClip);
        }

        /// <summary>
        /// Asks SequenceHelper about BaseClip's color; the helper's name says the default color is
        /// left out.
        /// </summary>
        private void RefreshIsColorAssigned()
        {
            IsColorAssigned = SequenceHelper.IsClipColorAssignedExceptDefaultColor(BaseClip);
        }

        private void Refresh_IsPanoramaAssigend()
        {
            IsPanoramaAssigend = SequenceHelper.IsClipPanoramaAssigend(Track, ClipIndex);
        }
        public bool IsPanoramaAssigend
        {
            get
            {
                return _isPanoramaAssigend;
            }
            set
            {
                if (_isPanoramaAssigend != value)
                {
                    _isPanoramaAssigend = value;
                    OnPropertyChanged("IsPanoramaAssigend");
                    OnPropertyChanged("IsEffectsLineVisible");
                }
            }
        }

        public bool IsEffectAssigned
        {
            get
            {
                return _isEffectAssigned;
            }
            set
            {
                if (_isEffectAssigned != value)
                {
                    _isEffectAssigned = value;
                    OnPropertyChanged("IsEffectAssigned");
                    OnPropertyChanged("IsEffectsLineVisible");
                }
            }
        }

        /// <summary>
        /// Unlike the other flags, the setter stores the value without raising PropertyChanged, so
        /// bindings are not told when it changes.
        /// </summary>
        public bool IsEditEffectAssigned
        {
            get
            {
                return _isEditEffectAssigned;
            }
            set
            {
                _isEditEffectAssigned = value;
            }
        }

        public bool IsPanAndZoomAssigned
        {
            get
            {
                return _isPanAndZoomAssigned;
            }
            set
            {
                if (_isPanAndZoomAssigned != value)
                {
                    _isPanAndZoomAssigned = value;
                    OnPropertyChanged("IsPanAndZoomAssigned");
                    OnPropertyChanged("IsEffectsLineVisible");
                }
            }
        }

        /// <summary>
        /// Three different SequenceHelper checks fill three flags: effects except property, effects
        /// except default property, and any effect. EffectCursor is raised by hand because it is
        /// computed and has no setter of its own.
        /// </summary>
        private void RefreshIsEffectAssigned()
        {
            IsEffectAssignedExcepetProperty= SequenceHelper.IsClipEffectAssignedExceptProperty(Track, ClipIndex);
            IsEffectAssigned = SequenceHelper.IsClipEffectAssignedExceptDefaultProperty(Track, ClipIndex); 
            IsEditEffectAssigned = SequenceHelper.IsClipEffectAssigned(Track, ClipIndex);
            OnPropertyChanged("EffectCursor");
        }

        public bool IsEffectAssignedExcepetProperty
        {
            get
            {
                return _isEffectAssignedExcepetProperty;
            }
            set
            {
                if (_isEffectAssignedExcepetProperty != value)
                {
                    _isEffectAssignedExcepetProperty = value;
                    OnPropertyChanged("IsEffectAssignedExcepetProperty");
                }
            }
        }

        /// <summary>
        /// Shows the effects-line cursor when effects other than property, corrections or
        /// pan-and-zoom are assigned. The named application resource is looked up on every read.
        /// </summary>
        public Cursor EffectCursor
        {
            get
            {
                if(IsEffectAssignedExcepetProperty ||IsCorrectionsAssigned || IsPanAndZoomAssigned)
                    return ((Application.Current.FindResource(@"Skin02_TimelineCursorEffectsLine") as Braveren.AppFramework.WPF.CursorHelper).Cursor);

                return Cursors.Arrow;
            }
         }

        private void RefreshIsPanAndZoomAssigned()
        {
            IsPanAndZoomAssigned = SequenceHelper.IsClipPanAndZoomAssignedAssigned(Track, ClipIndex);
        }
        
        /// <summary>
        /// Read live from the track, with no backing field or change notification, so it needs
        /// Track to be set.
        /// </summary>
        public bool IsSpeedAssigned
        {
            get
            {
                return Track.GetSpeedMode(ClipIndex) != SpeedMode.None;
            }
        }

        /// <summary>
        /// Also raises IsLeftTransitionAssigned, which is derived from this value being non-null.
        /// </summary>
        public ITransition LeftTransitionSource
        {
            get
            {
                return _leftTransitionSource;
            }
            set
            {
                if (_leftTransitionSource != value)
                {
                    _leftTransitionSource = value;
                    OnPropertyChanged("LeftTransitionSource");
                    OnPropertyChanged("IsLeftTransitionAssigned");
                }
            }
        }

        /// <summary>
        /// Also raises IsRightTransitionAssigned, which is derived from this value being non-null.
        /// </summary>
        public ITransition RightTransitionSource
        {
            get
            {
                return _rightTransitionSource;
            }
            set
            {
                if (_rightTransitionSource != value)
                {
                    _rightTransitionSource = value;
                    OnPropertyChanged("RightTransitionSource");
                    OnPropertyChanged("IsRightTransitionAssigned");
                }
            }
        }

        public bool IsLeftTransitionAssigned
        {
            get
            {
                return LeftTransitionSource != null;
            }
        }

        public bool IsRightTransitionAssigned
        {
            get
            {
                return RightTransitionSource != null;
            }
        }

        /// <summary>
        /// The left side shows the clip's fade-in and the right side its fade-out, both queried
        /// from the track by ClipIndex.
        /// </summary>
        private void RefreshTransitions()
        {
            LeftTransitionSource = Track.GetFadeIn(ClipIndex);
            RightTransitionSource = Track.GetFadeOut(ClipIndex);
        }

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }

        /// <summary>
        /// Public so that callers can re-read the track's selection state for this clip outside a
        /// full refresh.
        /// </summary>
        public void RefreshIsSelected()
        {
            IsSelected = Track.IsSelected(ClipIndex);
        }

        public IBaseClip BaseClip
        {
            get
            {
                return _baseClip;
            }
        }

        /// <summary>
        /// Read through TrackStructure on every access, so it needs TrackStructure to be set.
        /// </summary>
        public uint TrackIndex
        {
            get
            {
                return TrackStructure.TrackIndex;
            }
        }

        /// <summary>
        /// Gap state and focus are recomputed even when the value is unchanged. The gap test uses
        /// ClipIndex, not this index. StorylineModel must be non-null here.
        /// </summary>
        public uint StorylineClipIndex
        {
            get
            {
                return _storylineClipIndex;
            }
            set
            {
                if (_storylineClipIndex != value)
                {
                    _storylineClipIndex = value;
                    OnPropertyChanged("StorylineClipIndex");
                }

                RefreshIsGapClip();

                IsFocusedClip = StorylineModel.FocusedIndex == StorylineClipIndex;
            }
        }

        /// <summary>
        /// The getter always compares the model's FocusedIndex with StorylineClipIndex. For
        /// example, FocusedIndex 3 and index 3 give true, even before the private setter has
        /// updated the field.
        /// </summary>
        public bool IsFocusedClip
        {
            get
            {
                return StorylineModel.FocusedIndex == StorylineClipIndex;
            }
            private set
            {
                if (_isFocusedClip != value)
                {
                    _isFocusedClip = value;
                    OnPropertyChanged("IsFocusedClip");
                }
            }
        }

        /// <summary>
        /// A ClipIndex of uint.MaxValue marks an empty slot; any other value is a track clip.
        /// </summary>
        private void RefreshIsGapClip()
        {
            IsGap = ClipIndex == uint.MaxValue;
        }

        public bool IsGap
        {
            get
            {
                return _isGap;
            }
            protected set
            {
                if (_isGap != value)
                {
                    _isGap = value;
                    OnPropertyChanged("IsGap");
                }
            }
        }

        public string ClipType
        {
            get
            {
                return _clipType;
            }
            set
            {
                if (_clipType != value)
                {
                    _clipType = value;
                    OnPropertyChanged("ClipType");
                }
            }
        }

        /// <summary>
        /// Dereferences BaseClip, so reading it on a gap that never held a clip throws.
        /// </summary>
        public ObjectType BaseClipType
        {
            get
            {
                return BaseClip.ObjectType;
            }
        }

        public void RefreshClipType()
        {
            ClipType = SequenceHelper.GetClipType(Track, ClipIndex);
        }

        /// <summary>
        /// The gap test runs first so that GetClip is never called with uint.MaxValue. The
        /// ClipIndex notification is raised only for a real clip on an existing track, and only
        /// when the index actually changed.
        /// </summary>
        protected override void OnClipIndexChanged(uint oldClipIndex, uint newClipIndex)
        {
            RefreshIsGapClip();

            if (Track != null && !IsGap)
            {
                _baseClip = Track.GetClip(newClipIndex);

                if (oldClipIndex != newClipIndex)
                {
                    OnPropertyChanged("ClipIndex");
                }
            }
        }
        #endregion

        #region Helper
        /// <summary>
        /// Null when there is no clip.
        /// </summary>
        private ID ClipObjectID
        {
            get
            {
                return BaseClip?.ObjectId;
            }
        }

        /// <summary>
        /// Has a side effect: it copies the current clip id into ObjectId. A second call in the
        /// same refresh therefore reports false.
        /// </summary>
        private bool IsIDChanged()
        {
            var id = ClipObjectID;
            if (id != ObjectId)
            {
                ObjectId = id;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Re-reads every clip-derived property from Track, BaseClip and SequenceHelper. Each
        /// setter raises notifications only for values that changed.
        /// </summary>
        private void RefreshClipProperties()
        {
            RefreshIsAudioVideoVisible();
            RefreshIsEffectAssigned();
            RefreshIsCorrectionsAssigned();
            RefreshIsColorAssigned();
            RefreshIsPanAndZoomAssigned();
            RefreshTransitions();
            RefreshIsSelected();
            RefreshRecIn();
            RefreshDuration();
            RefreshClipType();
            Refresh_IsPanoramaAssigend();
        }

        /// <summary>
        /// A gap has no track clip, so its start and length come from the storyline model by
        /// StorylineClipIndex.
        /// </summary>
        private void RefreshGapProperties()
        {
            RecIn = StorylineModel.GetStart(StorylineClipIndex);
            Duration = StorylineModel.GetDuration(StorylineClipIndex);
        }
        #endregion

        #region Refresh Clip by provided refesh information
        /// <summary>
        /// Does nothing for an inactive track, and leaves ObjectId as it was. Gaps only update
        /// timing. Otherwise the view change state and whether the clip id changed decide between a
        /// selection-and-thumbnail refresh and full property reloads.
        /// </summary>
        public override void Refresh(IList<ObjectChangedInfo> changeInfos, ViewChangeStates viewChangeState, bool bForceRefresh)
        {
            if (!TrackStructure.IsActive)
            {
                return;
            }

            if(IsGap)
            {
                RefreshGapProperties();
                return;
            }

            // These states mean clip content may have changed, so they take the branch that checks
            // the change list.
            bool bForceRefreshProperty = false;
            if (viewChangeState == ViewChangeStates.Modified
                || viewChangeState == ViewChangeStates.Effects
                || viewChangeState == ViewChangeStates.Panning
                || viewChangeState == ViewChangeStates.Speed
                || viewChangeState == ViewChangeStates.Correction)
            {
                bForceRefreshProperty = true;
            }
            // Evaluated before branching so that ObjectId stays in step with the clip on every
            // path, including the media-relinked one.
            bool bIDChanged = IsIDChanged();

            if (viewChangeState == ViewChangeStates.MediaRelinked || viewChangeState == ViewChangeStates.Correction)
            {
                // Media go off/online, must redraw content and refresh all properties
                RefreshThumbnail(true);
                RefreshClipProperties();
            }
            else if (!bForceRefreshProperty)
            {
                // Click event only can be triggered when clip's property changed (i.e. color change is not triggered by click, only by events form Composer) 
                // ignore button click event which may trigger some unnecessary refresh for action which doesn't change any property
                if (!bIDChanged)
                {
                    // Clip's ID should be equal to old one for clips' position change operation(i.e. insert, slip) 
                    // Click/Move event on focused clip trigger IsSelected property refresh
                    RefreshIsSelected();

                    // ScrollChanged, MediaRelinked, Selection-, MediaBinSelectionChanged event trigger only content refresh (redraw)
                    RefreshThumbnail(bForceRefresh);
                }
                else
                {
                    if (bForceRefresh)
                    {
                        // For Clip ID changed case:
                        // When force content refresh, must invalidate clip thumbnail in advance,
                        // otherwise LazyImageOperator may access invalid image source.
                        InvalidateThumbnail();
                    }

                    // Change Project Editor
                    RefreshThumbnail(bForceRefresh);
                    RefreshClipProperties();
                }
            }
            else
            {
                // For focus property change case, only content of focused clip is changed
                if (RefreshDetection.IsClipModified(changeInfos, ClipObjectID))
                {
                   // Change Video Fx
                    RefreshThumbnail(bForceRefresh);
                    RefreshClipProperties();
                }

                // For Clip ID changed case, the ForceRefresh can't make sure that content is always correct.
                // If generator parameter changed and upadte the clip, we also need to check the notified infos.
                if (bIDChanged || RefreshDetection.IsTrackInChangedInfos(Sequence, changeInfos, TrackStructure.TrackIndex, false))
                {
                    if (bForceRefresh)
                    {
                        InvalidateThumbnail();
                    }

                    // Change Brightness
                    RefreshThumbnail(true);
                    RefreshClipProperties();
                }
            }
        }
        #endregion

        #region Commands Handler
        /// <summary>
        /// Sends a single storyline selection-set edit action, passing StorylineClipIndex for each
        /// of its three index arguments along with KeyboardSelectionType.
        /// </summary>
        private void ExecuteSelectClipCore()
        {
            StorylineModel.DoEditAction(EditActions.EditControlChangeStorylineSelection,
                                        EditActionType.StorylineSelectionSet,
                                        new EditActionStorylineSelectionSetParameter(StorylineClipIndex, StorylineClipIndex, StorylineClipIndex, KeyboardSelectionType));
        }

        public System.Windows.Input.ICommand SelectClipCommand
        {
            get
            {
                return _selectClipCommand;
            }
        }

        /// <summary>
        /// Acts only when the parameter casts to a mouse-button event parameter. Only a left-button
        /// press is marked handled, so other buttons keep routing to later handlers.
        /// </summary>
        private void ExecuteSelectClip(object parameter)
        {
            EventCommandParameter<object, System.Windows.Input.MouseButtonEventArgs> cmdArg = EventCommandParameter<object, System.Windows.Input.MouseButtonEventArgs>.Cast(parameter);
            if (cmdArg != null)
            {
                ExecuteSelectClipCore();

                if (cmdArg.EventArgs.ChangedButton == System.Windows.Input.MouseButton.Left)
                {
                    cmdArg.EventArgs.Handled = true;
                }
            }
        }

        /// <summary>
        /// The same rule as the other two commands: no action on gaps or while the model is in
        /// drag-drop mode.
        /// </summary>
        private bool CanExecuteSelectClip(object parameter)
        {
            return (!IsGap && !StorylineModel.IsDragDropMode);
        }

        public System.Windows.Input.ICommand SelectClipXorCommand
        {
            get
            {
                return _selectClipXorCommand;
            }
        }

        /// <summary>
        /// Selects the clip only when it is not already selected. An already selected clip is left
        /// as it is, not deselected.
        /// </summary>
        private void ExecuteSelectClipXor(object parameter)
        {
            if (!IsSelected)
            {
                ExecuteSelectClipCore();
            }
        }

        private bool CanExecuteSelectClipXor(object parameter)
        {
            return (!IsGap && !StorylineModel.IsDragDropMode);
        }

        public System.Windows.Input.ICommand OpenEditorCommand
        {
            get
            {
                return _openEditorCommand;
            }
        }

        /// <summary>
        /// Only a double click counts. It raises TimelineOpenMideaClipEvent from this control and
        /// marks the mouse event handled. Single clicks pass through untouched.
        /// </summary>
        private void ExecuteOpenEditor(object parameter)
        {
            EventCommandParameter<object, System.Windows.Input.MouseButtonEventArgs> cmdArg = EventCommandParameter<object, System.Windows.Input.MouseButtonEventArgs>.Cast(parameter);
            if (cmdArg != null)
            {
                if (cmdArg.EventArgs.ClickCount == 2)
                {
                    RaiseEvent(new RoutedEventArgs(BasicTimelineControl.TimelineOpenMideaClipEvent, this));
                    cmdArg.EventArgs.Handled = true;
                }
            }
        }

        private bool CanExecuteOpenEditor(object parameter)
        {
            return (!IsGap && !StorylineModel.IsDragDropMode);
        }
        #endregion
    }
}
