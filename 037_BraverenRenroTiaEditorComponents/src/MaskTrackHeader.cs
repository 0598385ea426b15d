using System.Windows;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Bindable layout values for one mask track header. PropertyChanged is raised only when a
    /// value actually changes.
    /// </summary>
    public class MaskTrackHeader : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Thickness order is left, top, right, bottom, so by default each header has a 1-unit gap
        /// below it.
        /// </summary>
        private Thickness _margin = new Thickness(0, 0, 0, 1);
        private double _height = 0;
        private bool _isAboveMainTrack = false;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            }
        }

        public Thickness Margin
        {
            get { return _margin; }
            set
            {
                if (_margin != value)
                {
                    _margin = value;
                    OnPropertyChanged("Margin");
                }
            }
        }

        public double Height
        {
            get { return _height; }
            set
            {
                // NaN never compares equal, so assigning NaN raises PropertyChanged every time.
                if (_height != value)
                {
                    _height = value;
                    OnPropertyChanged("Height");
                }
            }
        }

        public bool IsAboveMainTrack
        {
            get { return _isAboveMainTrack; }
            set
            {
                if (_isAboveMainTrack != value)
                {
                    _isAboveMainTrack = value;
                    OnPropertyChanged("IsAboveMainTrack");
                }
            }
        }
    }
}
