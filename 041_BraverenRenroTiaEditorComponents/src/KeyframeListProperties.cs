/*
 * Observable per-list state: display colour, whether the list is selected, and which of its
 * keyframes is selected. IsSelected and SelectedKeyframe raise PropertyChanged only when the value
 * changes, which keeps the selection handlers in KeyframeList and KeyframeListItem from repeating
 * work; ParameterColor raises on every set.
 */
using System.ComponentModel;
using System.Windows;
using PinnacleServices = Braveren.TaltaNia;
using System.Windows.Media;

#pragma warning disable 0067,0108,0109,0219,0168,0414

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    public class KeyframeListProperties : INotifyPropertyChanged
    {
        private Color _ParameterColor;
        private bool _IsSelected;
        private KeyframeListItem _SelectedKeyframe;

        public Color ParameterColor
        {
            get { return _ParameterColor; }
            set
            {
                _ParameterColor = value;
                OnPropertyChanged("ParameterColor");
            }
        }

        public bool IsSelected
        {
            get { return _IsSelected; }
            set
            {
                if (_IsSelected != value)
                {
                    _IsSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }
        public KeyframeListItem SelectedKeyframe
        {
            get { return _SelectedKeyframe; }
            set
            {
                if (value != _SelectedKeyframe)
                {
                    _SelectedKeyframe = value;
                    OnPropertyChanged("SelectedKeyframe");
                }
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Public, so outside code can raise a change notification for any property name.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {

            if (PropertyChanged != null)
            {
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
