/*
 * Adds to ModelCommand an integer state, kept in one field and seen two ways: IntState is the raw
 * number, and State is true while that number is above zero. All constructors chain to the int
 * constructor, with a bool true becoming 1 and false becoming 0. Setting either property goes
 * through the IntState setter, which raises PropertyChanged for both names, and only when the
 * number actually changes.
 */
using System.ComponentModel;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// A ModelCommand that also carries a state, shown by toggle and multi-state controls such as
    /// the StateButton: State is on while IntState is above zero.
    /// </summary>
    public class StateModelCommand : ModelCommand, INotifyPropertyChanged
    {
        private int _intState;

        public StateModelCommand(ModelCommandExecute execute)
            : this(execute, null, false)
        {
        }

        public StateModelCommand(ModelCommandExecute execute, ModelCommandCanExecute canExecute)
            : this(execute, canExecute, false)
        {
        }

        public StateModelCommand(ModelCommandExecute execute, ModelCommandCanExecute canExecute, bool state)
            : this(execute, canExecute, state ? 1 : 0)
        {
        }

        public StateModelCommand(ModelCommandExecute execute, ModelCommandCanExecute canExecute, int state)
            : base(execute, canExecute)
        {
            // The field is written directly here, so no PropertyChanged event is raised for the
            // initial state.
            _intState = state;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public bool State
        {
            get { return _intState > 0; }
            // Setting true when IntState is 3 writes 1; that is a change, so both events fire even
            // though State stays true.
            set { IntState = value ? 1 : 0; }
        }

        public int IntState
        {
            get { return _intState; }
            set
            {
                // Assigning the current value again raises no event.
                if (_intState != value)
                {
                    _intState = value;
                    PropertyChangedEventHandler handler = PropertyChanged;
                    if (handler != null)
                    {
                        // State is derived from IntState, so both names are raised whenever the
                        // number changes.
                        handler(this, new PropertyChangedEventArgs("State"));
                        handler(this, new PropertyChangedEventArgs("IntState"));
                    }
                }
            }
        }
    }
}
