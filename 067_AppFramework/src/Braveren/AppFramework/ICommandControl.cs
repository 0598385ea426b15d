using System;
using System.Collections.Generic;

namespace Braveren.AppFramework
{
    /// <summary>
    /// The side of a command that its command sequence drives: running, undoing and redoing it,
    /// and what it reports about the run.
    /// </summary>
    public interface ICommandControl : ICommand
    {
        string Name { get; }

        string Description { get; }

        /// <summary>Whether the command's undo data has been dropped.</summary>
        bool IsPurged { get; }

        /// <summary>A name that tells this run from others, for logs and undo lists.</summary>
        string UniqueName { get; }

        /// <summary>Whether the command is only tried out and leaves no undo step.</summary>
        bool Simulate { get; set; }

        bool SubCommand { get; }

        bool IsWindable { get; }

        bool ProvidesProgress { get; }

        /// <summary>When the command was handed to its sequence, in milliseconds.</summary>
        double TriggerTime { get; set; }

        CommandInfo CustomCommandInfo { get; }

        event EventHandler<CommandExecutionProgressedEventArgs> Progress;

        Dictionary<Type, object> GetAttachments();

        ICommandError GetExecutionError();

        bool QuerySuccess();

        void Prologue();

        void Do();

        bool Undo();

        bool Redo();

        void Epilogue();
    }
}
