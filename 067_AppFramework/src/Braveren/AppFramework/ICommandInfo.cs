using System;

namespace Braveren.AppFramework
{
    /// <summary>
    /// What a command reports about its run to the listeners of a command sequence.
    /// </summary>
    public interface ICommandInfo
    {
        /// <summary>The public interface type of the command.</summary>
        Type CommandType { get; }

        bool Success { get; }

        bool Simulate { get; }

        CommandExecutionMode ExecutionMode { get; }

        object UserData { get; }
    }
}
