using System;
using System.Collections.Generic;
using System.Threading;

namespace Braveren.AppFramework
{
    /// <summary>
    /// Base of the commands: the command sequence runs Prologue, Do (or Undo, Redo) and Epilogue,
    /// and reports CustomCommandInfo to its listeners.
    /// </summary>
    [Serializable]
    public abstract class CCommand : ICommand, ICommandControl, ICommandContextOperator
    {
        private static long _lastUniqueId;

        private readonly long _uniqueId = Interlocked.Increment(ref _lastUniqueId);
        private bool _simulate;
        private bool _subCommand;
        private bool _protectDocumentVesion;
        private CommandExecutionMode _executionMode = CommandExecutionMode.Execute;

        [NonSerialized]
        private double _triggerTime;

        [NonSerialized]
        private Dictionary<Type, object> _attachments;

        [field: NonSerialized]
        public event EventHandler<CommandExecutionProgressedEventArgs> Progress;

        public abstract string Name { get; }

        public virtual string Description
        {
            get { return Name; }
        }

        public virtual bool IsPurged
        {
            get { return false; }
        }

        public virtual string UniqueName
        {
            get { return Name; }
        }

        /// <summary>The public interface type the command is known by.</summary>
        public abstract Type GetPublicType();

        /// <summary>The objects the command changes.</summary>
        public abstract CommandContext TargetContext { get; }

        /// <summary>The objects the command needs while it runs.</summary>
        public abstract CommandContext OperationContext { get; }

        public abstract bool ProvidesProgress { get; }

        public virtual bool SubCommand
        {
            get { return _subCommand; }
            set { _subCommand = value; }
        }

        /// <summary>Whether the document version is kept when the command has run.</summary>
        public virtual bool ProtectDocumentVesion
        {
            get { return _protectDocumentVesion; }
            set { _protectDocumentVesion = value; }
        }

        /// <summary>Data a caller hands a command; the base keeps none.</summary>
        public virtual object UserData
        {
            get { return null; }
            set { }
        }

        /// <summary>The command that undoes a simulation of this one, if any.</summary>
        public virtual ICommand CancelSimulationCommand
        {
            get { return null; }
        }

        /// <summary>Whether every mandatory parameter is set.</summary>
        public abstract bool IsInitialized { get; }

        /// <summary>Whether a run can be wound back; the sequence checks success, simulation and sub-command itself.</summary>
        public virtual bool IsWindable
        {
            get { return true; }
        }

        public bool Simulate
        {
            get { return _simulate; }
            set { _simulate = value; }
        }

        public long UniqueId
        {
            get { return _uniqueId; }
        }

        public CommandExecutionMode ExecutionMode
        {
            get { return _executionMode; }
        }

        public double TriggerTime
        {
            get { return _triggerTime; }
            set { _triggerTime = value; }
        }

        public virtual CommandInfo CustomCommandInfo
        {
            get { return new CommandInfo(GetPublicType(), QuerySuccess(), UniqueId, Simulate, ExecutionMode, UserData); }
        }

        public abstract bool QuerySuccess();

        public abstract bool CanDo();

        public abstract void Do();

        public virtual bool Undo()
        {
            return false;
        }

        public virtual bool Redo()
        {
            Do();
            return QuerySuccess();
        }

        public virtual void Prologue()
        {
        }

        public virtual void Epilogue()
        {
        }

        /// <summary>
        /// Folds the command's parameters into crc; true where the result tells commands apart.
        /// </summary>
        public virtual bool CalculateCRC(ref uint crc)
        {
            return false;
        }

        public Dictionary<Type, object> GetAttachments()
        {
            if (_attachments == null)
            {
                _attachments = new Dictionary<Type, object>();
            }
            return _attachments;
        }

        /// <summary>
        /// The error that stopped the command, for the sequence's error handlers; none by default.
        /// </summary>
        public virtual ICommandError GetExecutionError()
        {
            return null;
        }

        protected void OnProgress(CommandExecutionProgressedEventArgs e)
        {
            EventHandler<CommandExecutionProgressedEventArgs> handler = Progress;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
