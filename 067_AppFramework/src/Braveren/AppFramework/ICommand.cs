namespace Braveren.AppFramework
{
    /// <summary>
    /// A command that a command sequence executes.
    /// </summary>
    public interface ICommand
    {
        string Name { get; }

        /// <summary>Whether the command is only tried out and leaves no undo step.</summary>
        bool Simulate { get; set; }

        /// <summary>Whether the command could run now.</summary>
        bool CanDo();
    }
}
