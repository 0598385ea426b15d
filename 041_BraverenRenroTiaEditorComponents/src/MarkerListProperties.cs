using System.ComponentModel;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    /// <summary>
    /// The view state of a marker list: the colour new markers get, whether the marker list panel
    /// is open, and whether a marker lies under the playhead (the delete command is offered then).
    /// </summary>
    public class MarkerListProperties : INotifyPropertyChanged
    {
        private int _currentMarkerColorIdx;
        private bool _isListPanelActivated;
        private bool _isMarkerUnderPlayhead;

        public int CurrentMarkerColorIdx
        {
            get { return _currentMarkerColorIdx; }
            set { if (_currentMarkerColorIdx != value) { _currentMarkerColorIdx = value; OnPropertyChanged("CurrentMarkerColorIdx"); } }
        }

        public bool IsListPanelActivated
        {
            get { return _isListPanelActivated; }
            set { if (_isListPanelActivated != value) { _isListPanelActivated = value; OnPropertyChanged("IsListPanelActivated"); } }
        }

        public bool IsMarkerUnderPlayhead
        {
            get { return _isMarkerUnderPlayhead; }
            set { if (_isMarkerUnderPlayhead != value) { _isMarkerUnderPlayhead = value; OnPropertyChanged("IsMarkerUnderPlayhead"); } }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
