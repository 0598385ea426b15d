namespace Braveren.AppFramework
{
    /// <summary>
    /// How a command is being run.
    /// </summary>
    public enum CommandExecutionMode
    {
        Execute,
        Executing = Execute,
        Undo,
        Redo,
        ReDo = Redo,
    }
}
