/*
 * Stores the view values of an editor canvas's content and raises PropertyChanged whenever one of
 * them really changes. Every property follows the same pattern. The setter compares the new value
 * with its backing field, and only if they differ does it store the value and then notify under
 * the property's own name. Values are kept exactly as given: nothing here ties a value to its Min
 * and Max partners or orders those pairs. Comparison is exact double equality, so assigning NaN
 * raises a notice every time, because NaN never equals the stored NaN.
 */
using System.ComponentModel;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.Util
{
    /// <summary>
    /// The view parameters of an editor canvas's content (pan, tilt and field of view of a
    /// panorama, and the drag offsets and turn of the content control), with change notification.
    /// </summary>
    public class EditorCanvasContentControlModel : IEditorCanvasContentControlModel
    {
        /// <summary>
        /// Like every backing field here, this one holds its default (false or 0) until its setter
        /// first runs.
        /// </summary>
        private bool _isEnable;
        private double _angle;
        private double _vertical;
        private double _horizontal;
        /// <summary>
        /// The range fields are plain stored values. The Pan, Tilt and Fov setters never read them.
        /// </summary>
        private double _minPan;
        private double _maxPan;
        private double _pan;
        private double _minTilt;
        private double _maxTilt;
        private double _tilt;
        private double _minFov;
        private double _maxFov;
        private double _fov;

        /// <summary>
        /// Raised only after the field has been written, so a handler that reads the property sees
        /// the new value.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsEnable
        {
            get { return _isEnable; }
            set
            {
                if (_isEnable != value)
                {
                    _isEnable = value;
                    OnPropertyChanged("IsEnable");
                }
            }
        }

        public double Angle
        {
            get { return _angle; }
            set
            {
                if (_angle != value)
                {
                    _angle = value;
                    OnPropertyChanged("Angle");
                }
            }
        }

        public double Vertical
        {
            get { return _vertical; }
            set
            {
                if (_vertical != value)
                {
                    _vertical = value;
                    OnPropertyChanged("Vertical");
                }
            }
        }

        public double Horizontal
        {
            get { return _horizontal; }
            set
            {
                if (_horizontal != value)
                {
                    _horizontal = value;
                    OnPropertyChanged("Horizontal");
                }
            }
        }

        public double MinPan
        {
            get { return _minPan; }
            set
            {
                if (_minPan != value)
                {
                    _minPan = value;
                    OnPropertyChanged("MinPan");
                }
            }
        }

        public double MaxPan
        {
            get { return _maxPan; }
            set
            {
                if (_maxPan != value)
                {
                    _maxPan = value;
                    OnPropertyChanged("MaxPan");
                }
            }
        }

        /// <summary>
        /// No clamping: a Pan outside MinPan to MaxPan is stored and announced unchanged. For
        /// example, with MinPan -180 and MaxPan 180, setting 200 keeps 200.
        /// </summary>
        public double Pan
        {
            get { return _pan; }
            set
            {
                if (_pan != value)
                {
                    _pan = value;
                    OnPropertyChanged("Pan");
                }
            }
        }

        public double MinTilt
        {
            get { return _minTilt; }
            set
            {
                if (_minTilt != value)
                {
                    _minTilt = value;
                    OnPropertyChanged("MinTilt");
                }
            }
        }

        public double MaxTilt
        {
            get { return _maxTilt; }
            set
            {
                if (_maxTilt != value)
                {
                    _maxTilt = value;
                    OnPropertyChanged("MaxTilt");
                }
            }
        }

        /// <summary>
        /// Like Pan, Tilt is not limited by MinTilt or MaxTilt.
        /// </summary>
        public double Tilt
        {
            get { return _tilt; }
            set
            {
                if (_tilt != value)
                {
                    _tilt = value;
                    OnPropertyChanged("Tilt");
                }
            }
        }

        public double MinFov
        {
            get { return _minFov; }
            set
            {
                if (_minFov != value)
                {
                    _minFov = value;
                    OnPropertyChanged("MinFov");
                }
            }
        }

        public double MaxFov
        {
            get { return _maxFov; }
            set
            {
                if (_maxFov != value)
                {
                    _maxFov = value;
                    OnPropertyChanged("MaxFov");
                }
            }
        }

        /// <summary>
        /// Fov is stored as given, even if it falls outside MinFov to MaxFov.
        /// </summary>
        public double Fov
        {
            get { return _fov; }
            set
            {
                if (_fov != value)
                {
                    _fov = value;
                    OnPropertyChanged("Fov");
                }
            }
        }

        /// <summary>
        /// Tells the listeners of a change; the content control also sends notices of its own under
        /// names that are no property.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local first, so a listener removed between the null test
            // and the call cannot turn that call into a null call.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                // With no listener no event args are built. With listeners the given name is
                // passed as is, including an empty name, and the sender is always this model.
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
