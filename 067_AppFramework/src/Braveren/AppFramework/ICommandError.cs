namespace Braveren.AppFramework
{
    /// <summary>
    /// The error a command ran into.
    /// </summary>
    public interface ICommandError
    {
    }
}
