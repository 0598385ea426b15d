/*
 * The overloads differ in what a new named sequence gets besides its name: a notification
 * dispatcher, whether it handles command errors, or a command context.
 */
namespace Braveren.AppFramework
{
    /// <summary>
    /// Creates the command sequences.
    /// </summary>
    public interface ICommandSequenceManager : IPublicInterface
    {
        ICommandSequence CreateCommandSequence(string name);

        ICommandSequence CreateCommandSequence(string name, ICommandNotificationDispatcher dispatcher);

        ICommandSequence CreateCommandSequence(string name, bool handleCommandErrors, ICommandNotificationDispatcher dispatcher);

        ICommandSequence CreateCommandSequence(CommandContext context, string name);
    }
}
