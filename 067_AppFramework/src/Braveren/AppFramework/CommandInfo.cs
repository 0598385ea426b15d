/*
 * An immutable report of one command run: which command type ran, whether it succeeded, its id,
 * whether it was only simulated, its execution mode and the caller's user data. Every value is set
 * once in the constructor and is only read afterwards through the properties, so a report can be
 * passed between callers without being changed.
 */
using System;

namespace Braveren.AppFramework
{
    /// <summary>
    /// The report of one run of a command; commands derive their own to carry more.
    /// </summary>
    public class CommandInfo : ICommandInfo
    {
        private readonly Type _commandType;
        private readonly bool _success;
        private readonly long _uniqueId;
        private readonly bool _simulate;
        private readonly CommandExecutionMode _executionMode;
        private readonly object _userData;

        /// <summary>
        /// Values are stored as given, without checks, so commandType and userData may be null.
        /// </summary>
        public CommandInfo(Type commandType, bool success, long uniqueId, bool simulate, CommandExecutionMode executionMode, object userData)
        {
            _commandType = commandType;
            _success = success;
            _uniqueId = uniqueId;
            _simulate = simulate;
            _executionMode = executionMode;
            _userData = userData;
        }

        public Type CommandType
        {
            get { return _commandType; }
        }

        public bool Success
        {
            get { return _success; }
        }

        public long UniqueId
        {
            get { return _uniqueId; }
        }

        public bool Simulate
        {
            get { return _simulate; }
        }

        public CommandExecutionMode ExecutionMode
        {
            get { return _executionMode; }
        }

        public object UserData
        {
            get { return _userData; }
        }
    }
}
