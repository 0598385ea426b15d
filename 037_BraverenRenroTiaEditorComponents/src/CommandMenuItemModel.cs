namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    using System.Windows.Input;
    /// <summary>
    /// Menu item model holding a command and its name.
    /// </summary>
    public class CommandMenuItemModel
    {
        private string _commandName;

        private ICommand _command;
        /// <summary>
        /// Constructor of the class CommandMenuItemModel
        /// </summary>
        /// <param name="Name"></param>
        /// <param name="Command"></param>
        public CommandMenuItemModel(string Name, ICommand Command)
        {
            // Name and command are stored as given, with no null checks. A null command gives a
            // menu item with no action.
            _commandName = Name;
            _command = Command;
        }

        public string CommandName
        {
            get { return _commandName; }
        }

        public ICommand Command
        {
            get { return _command; }
        }

    }
}
