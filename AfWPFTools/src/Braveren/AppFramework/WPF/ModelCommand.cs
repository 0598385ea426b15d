using System;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// A command that a model exposes to its views: it runs the model's execute callback and asks
    /// the model's can-execute callback; without one it can always execute.
    /// </summary>
    public class ModelCommand : System.Windows.Input.ICommand
    {
        private readonly ModelCommandExecute _execute;
        private readonly ModelCommandCanExecute _canExecute;

        public ModelCommand(ModelCommandExecute execute)
            : this(execute, null)
        {
        }

        public ModelCommand(ModelCommandExecute execute, ModelCommandCanExecute canExecute)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// The name of the method that runs the command.
        /// </summary>
        public string ExecuteName
        {
            get { return _execute != null ? _execute.Method.Name : null; }
        }

        public virtual bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(parameter);
        }

        public virtual void Execute(object parameter)
        {
            if (_execute != null && CanExecute(parameter))
            {
                _execute(parameter);
            }
        }

        /// <summary>
        /// Tells the bound controls to ask CanExecute again.
        /// </summary>
        public void OnCanExecuteChanged()
        {
            EventHandler handler = CanExecuteChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
