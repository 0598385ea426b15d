/*
 * Presents one clip of a sequence's track to the timeline UI. Given a SequenceModel, a track index
 * and a clip index, it resolves the ITrack and IBaseClip and copies the clip's selection,
 * grouping, effect, correction, color, speed, pan-and-zoom and transition state into properties
 * that raise change notifications. The index setters cascade: setting TrackIndex looks up Track,
 * and setting ClipIndex looks up BaseClip from the current Track. The constructor must therefore
 * assign SequenceModel, then TrackIndex, then ClipIndex, before UpdateClipProperties reads Track.
 * uint.MaxValue marks an unset index, and Shutdown returns both indexes to it.
 */
using System.Windows;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    internal class TimelineClipModel : Model, ISequenceClipModel
    {
        private SequenceModel _sequenceModel;
        private ITrack _track;
        private IBaseClip _baseClip;
        /// <summary>
        /// Holds uint.MaxValue while unset; a real index replaces it only through TrackIndex, which
        /// also resolves _track.
        /// </summary>
        private uint _trackIndex;
        /// <summary>
        /// Holds uint.MaxValue while unset; ClipIndex resolves _baseClip from _track when this
        /// changes.
        /// </summary>
        private uint _clipIndex;
        private ITransition _leftTransitionSource;
        private ITransition _rightTransitionSource;
        private bool _isSelected;
        /// <summary>
        /// Stored by the private setter, but the IsGrouped getter queries Track directly instead of
        /// returning this field.
        /// </summary>
        private bool _isGrouped;
        private bool _isUngrouped;
        private bool _isEffectAssigned;
        private bool _isEditEffectAssigned;
        private bool _isCorrectionsAssigned;
        private bool _isColorAssigned;
        private bool _isSpeedAssigned;
        private bool _isPanAndZoomAssigned;
        /// <summary>
        /// The IsPanoramaAssigend property sets this; UpdateClipProperties does not compute it.
        /// </summary>
        private bool _isPanoramaAssigend;

        /// <summary>
        /// Puts both indexes on the uint.MaxValue sentinel before the public constructor runs. A
        /// real index then differs from the stored value, so the setter's change check passes and
        /// Track or BaseClip gets resolved.
        /// </summary>
        protected TimelineClipModel()
            : base()
        {
            _trackIndex = uint.MaxValue;
            _clipIndex = uint.MaxValue;
        }

        /// <summary>
        /// Order matters. TrackIndex reads Sequence, which needs SequenceModel. ClipIndex reads
        /// _track, which needs TrackIndex. UpdateClipProperties calls methods on Track. For
        /// example, (model, 2, 5) resolves track 2, then its clip 5, then reads that clip's flags.
        /// </summary>
        public TimelineClipModel(SequenceModel sequenceModel, uint trackIndex, uint clipIndex)
            : this()
        {
            SequenceModel = sequenceModel;
            TrackIndex = trackIndex;
            ClipIndex = clipIndex;
            UpdateClipProperties();
        }

        /// <summary>
        /// Writes the fields directly, so no PropertyChanged is raised for the cleared values, then
        /// returns whatever the base Shutdown returns.
        /// </summary>
        public override bool Shutdown()
        {
            _trackIndex = uint.MaxValue;
            _clipIndex = uint.MaxValue;
            _track = null;
            _baseClip = null;
            _leftTransitionSource = null;
            _rightTransitionSource = null;
            return base.Shutdown();
        }

        public SequenceModel SequenceModel
        {
            get { return _sequenceModel; }
            private set
            {
                if (_sequenceModel != value)
                {
                    _sequenceModel = value;
                    OnPropertyChanged("SequenceModel");
                    // Sequence is derived from SequenceModel, so its binding is notified as well.
                    OnPropertyChanged("Sequence");
                }
            }
        }

        public ISequence Sequence
        {
            // Reads through SequenceModel, so a NullReferenceException is thrown if SequenceModel
            // has not been set.
            get { return SequenceModel.Sequence; }
        }

        public ITrack Track
        {
            get { return _track; }
            private set
            {
                if (_track != value)
                {
                    _track = value;
                    OnPropertyChanged("Track");
                }
            }
        }

        public IBaseClip BaseClip
        {
            get { return _baseClip; }
            private set
            {
                if (_baseClip != value)
                {
                    _baseClip = value;
                    OnPropertyChanged("BaseClip");
                }
            }
        }

        public uint TrackIndex
        {
            get { return _trackIndex; }
            private set
            {
                if (_trackIndex != value)
                {
                    _trackIndex = value;
                    // Resolves the track whenever the index changes; the sentinel yields a null
                    // Track. BaseClip is not re-resolved here, so ClipIndex must be set after
                    // this.
                    Track = (_trackIndex != uint.MaxValue) ? Sequence.GetTrack(_trackIndex) : null;
                    OnPropertyChanged("TrackIndex");
                }
            }
        }

        public uint ClipIndex
        {
            get { return _clipIndex; }
            private set
            {
                if (_clipIndex != value)
                {
                    _clipIndex = value;
                    // Yields null when the index is the sentinel or no track is resolved;
                    // otherwise it asks the current Track for the clip at this index.
                    BaseClip = ((_clipIndex != uint.MaxValue) && (_track != null)) ? Track.GetClip(_clipIndex) : null;
                    OnPropertyChanged("ClipIndex");
                }
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            private set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }

        public bool IsGrouped
        {
            // Queries Track live each time; the setter only stores the field and raises the
            // notification so bindings re-read this live value.
            get { return Track.IsGroupSelected(ClipIndex); }
            private set
            {
                if (_isGrouped != value)
                {
                    _isGrouped = value;
                    OnPropertyChanged("IsGrouped");
                }
            }
        }

        public bool IsUngrouped
        {
            // The negation of Track.IsGroupSelected, read live like IsGrouped.
            get { return (!Track.IsGroupSelected(ClipIndex)); }
            private set
            {
                if (_isUngrouped != value)
                {
                    _isUngrouped = value;
                    OnPropertyChanged("IsUngrouped");
                }
            }
        }

        public bool IsCorrectionsAssigned
        {
            get { return _isCorrectionsAssigned; }
            private set
            {
                if (_isCorrectionsAssigned != value)
                {
                    _isCorrectionsAssigned = value;
                    OnPropertyChanged("IsCorrectionsAssigned");
                }
            }
        }

        public bool IsColorAssigned
        {
            get { return _isColorAssigned; }
            private set
            {
                if (_isColorAssigned != value)
                {
                    _isColorAssigned = value;
                    OnPropertyChanged("IsColorAssigned");
                }
            }
        }

        public bool IsEffectAssigned
        {
            get { return _isEffectAssigned; }
            private set
            {
                if (_isEffectAssigned != value)
                {
                    _isEffectAssigned = value;
                    OnPropertyChanged("IsEffectAssigned");
                }
            }
        }

        public bool IsEditEffectAssigned
        {
            get { return _isEditEffectAssigned; }
            // Assigns without comparing and without raising PropertyChanged, so bindings see a new
            // value only when they re-read it.
            private set
            {
                _isEditEffectAssigned = value;
            }
        }

        public bool IsPanAndZoomAssigned
        {
            get { return _isPanAndZoomAssigned; }
            private set
            {
                if (_isPanAndZoomAssigned != value)
                {
                    _isPanAndZoomAssigned = value;
                    OnPropertyChanged("IsPanAndZoomAssigned");
                }
            }
        }

        /// <summary>
        /// This is the only flag with a public setter. Its value comes from the caller, not from
        /// UpdateClipProperties.
        /// </summary>
        public bool IsPanoramaAssigend
        {
            get { return _isPanoramaAssigend; }
            set
            {
                if (this._isPanoramaAssigend != value)
                {
                    this._isPanoramaAssigend = value;
                    this.OnPropertyChanged("IsPanoramaAssigend");
                }
            }
        }

        public bool IsSpeedAssigned
        {
            get { return _isSpeedAssigned; }
            private set
            {
                if (_isSpeedAssigned != value)
                {
                    _isSpeedAssigned = value;
                    OnPropertyChanged("IsSpeedAssigned");
                }
            }
        }

        public ITransition LeftTransitionSource
        {
            get { return _leftTransitionSource; }
            private set
            {
                if (_leftTransitionSource != value)
                {
                    _leftTransitionSource = value;
                    OnPropertyChanged("LeftTransitionSource");
                    // IsLeftTransitionAssigned is derived from this property, so it is notified
                    // with it.
                    OnPropertyChanged("IsLeftTransitionAssigned");
                }
            }
        }

        public bool IsLeftTransitionAssigned
        {
            // True when Track reported a fade-in for this clip.
            get { return LeftTransitionSource != null; }
        }

        public ITransition RightTransitionSource
        {
            get { return _rightTransitionSource; }
            private set
            {
                if (_rightTransitionSource != value)
                {
                    _rightTransitionSource = value;
                    OnPropertyChanged("RightTransitionSource");
                    // IsRightTransitionAssigned is derived from this property, so it is notified
                    // with it.
                    OnPropertyChanged("IsRightTransitionAssigned");
                }
            }
        }

        public bool IsRightTransitionAssigned
        {
            get { return RightTransitionSource != null; }
        }

        /// <summary>
        /// Takes a one-time snapshot of the clip's state from Track, BaseClip and SequenceHelper;
        /// in this class only the constructor calls it. Each setter raises a notification only when
        /// its value changes.
        /// </summary>
        private void UpdateClipProperties()
        {
            IsSelected = Track.IsSelected(ClipIndex);
            IsGrouped = Track.IsGroupSelected(ClipIndex);
            IsUngrouped = (!Track.IsGroupSelected(ClipIndex));
            // The non-short-circuit | runs both queries, and the flag is true if either an
            // internal or an extern effect is assigned.
            IsEffectAssigned = SequenceHelper.IsClipEffectAssigned(Track, ClipIndex)
                                | SequenceHelper.IsClipExternEffectAssigned(Track, ClipIndex);
            // Unlike IsEffectAssigned, this counts only the internal clip effect.
            IsEditEffectAssigned = SequenceHelper.IsClipEffectAssigned(Track, ClipIndex);
            IsCorrectionsAssigned = SequenceHelper.IsClipCorrectionsAssignedExceptDefaultcorrections(BaseClip);
            IsColorAssigned = SequenceHelper.IsClipColorAssignedExceptDefaultColor(BaseClip);
            // Any speed mode other than SpeedMode.None counts as assigned.
            IsSpeedAssigned = (Track.GetSpeedMode(ClipIndex) != SpeedMode.None);
            IsPanAndZoomAssigned = SequenceHelper.IsClipPanAndZoomAssignedAssigned(Track, ClipIndex);
            // A null fade-in or fade-out leaves the matching Is...TransitionAssigned property
            // false.
            LeftTransitionSource = Track.GetFadeIn(ClipIndex);
            RightTransitionSource = Track.GetFadeOut(ClipIndex);
        }
    }
}
