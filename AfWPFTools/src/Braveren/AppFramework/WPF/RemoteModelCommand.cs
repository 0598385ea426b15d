namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// Runs the model command that is active under its name in the CommandRegistry; it cannot
    /// execute while none is.
    /// </summary>
    public class RemoteModelCommand : ModelCommand
    {
        public RemoteModelCommand()
            : base(null, null)
        {
        }

        public string RemoteCommandName { get; set; }

        public override bool CanExecute(object parameter)
        {
            System.Windows.Input.ICommand command = CommandRegistry.GetActiveModelCommand(RemoteCommandName);
            return command != null && command.CanExecute(parameter);
        }

        public override void Execute(object parameter)
        {
            System.Windows.Input.ICommand command = CommandRegistry.GetActiveModelCommand(RemoteCommandName);
            if (command != null && command.CanExecute(parameter))
            {
                command.Execute(parameter);
            }
        }
    }
}
