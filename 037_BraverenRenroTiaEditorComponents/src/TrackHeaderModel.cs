using System.ComponentModel;
using System;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// The model behind one track header of the timeline: the track's view structure, whether
    /// the header is shown (collapsed tracks hide it), and the track height the timeline keeps in
    /// the track's metadata (TimelineViewGuid/TrackHeight).
    /// </summary>
    public class TrackHeaderModel : INotifyPropertyChanged
    {
        private ITrackViewStructure _trackStructure;
        private SequenceModel _sequenceModel;
        private bool _isTrackHeaderVisible = true;
        private readonly ModelCommand _setTrackSizeCommand;

        public TrackHeaderModel(ITrackViewStructure trackStructure)
        {
            _setTrackSizeCommand = new ModelCommand(ExecuteSetTrackSize, null);
            _trackStructure = trackStructure;
            if (_trackStructure != null)
                _trackStructure.ChangeEvent += OnTrackStructureChanged;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        public ITrackViewStructure TrackStructure
        {
            get { return _trackStructure; }
        }

        public SequenceModel SequenceModel
        {
            get { return _sequenceModel; }
            set
            {
                if (_sequenceModel != value)
                {
                    _sequenceModel = value;
                    OnPropertyChanged("SequenceModel");
                    OnPropertyChanged("IsMaskTrack");
                }
            }
        }

        public bool IsTrackHeaderVisible
        {
            get { return _isTrackHeaderVisible; }
            set
            {
                if (_isTrackHeaderVisible != value)
                {
                    _isTrackHeaderVisible = value;
                    OnPropertyChanged("IsTrackHeaderVisible");
                }
            }
        }

        /// <summary>
        /// The track height stored in the track's metadata; 0 while the track has none.
        /// </summary>
        public double Height
        {
            get
            {
                ValuePropertyBag metaData = _trackStructure != null ? _trackStructure.PropertyBag : null;
                ValuePropertyBag timelineView = metaData != null ? metaData.GetProperty<ValuePropertyBag>("TimelineViewGuid") : null;
                ValuePropertyDouble trackHeight = timelineView != null ? timelineView.GetProperty<ValuePropertyDouble>("TrackHeight") : null;
                return trackHeight != null ? trackHeight.Value : 0;
            }
        }

        /// <summary>
        /// Sets the track height (the command's parameter, a number of pixels) in the track's
        /// metadata, where Height reads it; a track without that entry keeps its height.
        /// </summary>
        public ModelCommand SetTrackSizeCommand
        {
            get { return _setTrackSizeCommand; }
        }

        private void ExecuteSetTrackSize(object parameter)
        {
            ValuePropertyBag metaData = _trackStructure != null ? _trackStructure.PropertyBag : null;
            ValuePropertyBag timelineView = metaData != null ? metaData.GetProperty<ValuePropertyBag>("TimelineViewGuid") : null;
            ValuePropertyDouble trackHeight = timelineView != null ? timelineView.GetProperty<ValuePropertyDouble>("TrackHeight") : null;
            if (trackHeight == null || parameter == null)
                return;
            trackHeight.Value = Convert.ToDouble(parameter);
            OnPropertyChanged("Height");
        }

        public bool IsMaskTrack
        {
            get
            {
                ISequence sequence = _sequenceModel != null ? _sequenceModel.Sequence : null;
                if (sequence == null || _trackStructure == null)
                    return false;
                ITrack track = sequence.GetTrack(_trackStructure.TrackIndex);
                return track != null && track.GetTrackType() == TrackType.Mask;
            }
        }

        /// <summary>
        /// The texts of the header's menu items depend on the track (its kind and state); this
        /// tells the bindings to read them again before the menu shows.
        /// </summary>
        public void RefreshMenuItemHeader()
        {
            OnPropertyChanged(null);
        }

        /// <summary>
        /// Detaches the header from its track when the track leaves the timeline.
        /// </summary>
        public void Shutdown()
        {
            if (_trackStructure != null)
                _trackStructure.ChangeEvent -= OnTrackStructureChanged;
            _trackStructure = null;
            _sequenceModel = null;
        }

        private void OnTrackStructureChanged(ITrackViewStructure sender, string propertyName)
        {
            if (propertyName == "PropertyBag")
                OnPropertyChanged("Height");
        }
    }
}
