/*
 * Describes one action button of a library bar tool. The label, tooltip and Id are fixed at
 * construction. IsEnabled, IsFocusRequired and State can change later and raise PropertyChanged,
 * so a bound view follows them.
 */
using System.ComponentModel;

namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// An action button that a library bar tool shows; the tool is told its Id when it is used.
    /// </summary>
    public class LibraryToolAction : INotifyPropertyChanged
    {
        /// <summary>
        /// Progress marks an action that is under way; None is the state of every new action.
        /// </summary>
        public enum ActionState
        {
            None,
            Progress,
        }

        private bool _isEnabled = true;
        private bool _isFocusRequired;
        private ActionState _state;

        /// <summary>
        /// This overload leaves the tooltip null.
        /// </summary>
        public LibraryToolAction(string label, int id)
            : this(label, null, id)
        {
        }

        public LibraryToolAction(string label, string toolTip, int id)
        {
            Label = label;
            ToolTip = toolTip;
            Id = id;
        }

        public string Label { get; private set; }

        public string ToolTip { get; private set; }

        public int Id { get; private set; }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            // PropertyChanged is raised only on a real change; the other two settable properties
            // work the same way.
            set { if (_isEnabled != value) { _isEnabled = value; OnPropertyChanged("IsEnabled"); } }
        }

        public bool IsFocusRequired
        {
            get { return _isFocusRequired; }
            set { if (_isFocusRequired != value) { _isFocusRequired = value; OnPropertyChanged("IsFocusRequired"); } }
        }

        public ActionState State
        {
            get { return _state; }
            set { if (_state != value) { _state = value; OnPropertyChanged("State"); } }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Lets a list that shows the object display its label.
        /// </summary>
        public override string ToString()
        {
            return Label;
        }
    }
}
