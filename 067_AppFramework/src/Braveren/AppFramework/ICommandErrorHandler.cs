namespace Braveren.AppFramework
{
    /// <summary>
    /// Handles the errors of commands; the first handler that returns true ends the handling.
    /// </summary>
    public interface ICommandErrorHandler : IPublicInterface
    {
        bool Process(ICommandError error);
    }
}
