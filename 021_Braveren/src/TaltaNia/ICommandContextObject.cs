namespace Braveren.TaltaNia
{
    /// <summary>
    /// An object that commands run on; its Context is what a command sequence on it locks.
    /// </summary>
    public interface ICommandContextObject
    {
        Braveren.AppFramework.CommandContext Context { get; }
    }
}
