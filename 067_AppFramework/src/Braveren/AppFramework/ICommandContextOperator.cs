namespace Braveren.AppFramework
{
    /// <summary>
    /// A command that names the contexts it works on.
    /// </summary>
    public interface ICommandContextOperator
    {
        CommandContext TargetContext { get; }

        CommandContext OperationContext { get; }
    }
}
