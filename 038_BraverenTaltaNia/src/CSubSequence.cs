/*
 * Exposes one named level of a parent CCommandSequence as its own ICommandSequence. Execute, undo
 * counts, winding and UndoAll pass this subsequence's level and name to the parent. ResetRedo,
 * simulation, locking and Wait are forwarded without them, so they act on the parent as a whole.
 * The constructor subscribes to the executer's executing, executed and progress events. Those
 * events, and the winding notifications raised through the On methods, are re-posted to
 * subscribers through the dispatcher with this subsequence as sender.
 */
using System;
using System.Collections.Generic;
using Braveren.AppFramework;

namespace Braveren.TaltaNia
{
	public class CCommandSubSequence : ICommandSequence, IWeakEventConsumer<CommandExecutionProgressedEventArgs>, IWeakEventConsumer<CommandExecutingEventArgs>, IWeakEventConsumer<CommandExecutedEventArgs>
	{
		private CCommandSequence _parentSequence;
		/// <summary>
		/// Nesting depth of this subsequence. CreateCommandSubSequence adds one, so a child made
		/// from a level 2 subsequence gets level 3; GetWindingLevel returns it unchanged.
		/// </summary>
		private int _level;
		private string _name;
		private ICommandNotificationDispatcher _dispatcher;
		private ICommandExecuter _commandExecuter;
		/// <summary>
		/// List.Add does not check for duplicates, so the same handler can be registered twice;
		/// Remove then drops only the first occurrence.
		/// </summary>
		private IList<ICommandErrorHandler> _registeredCommandErrorHandlers = new List<ICommandErrorHandler>();
		public event EventHandler<CommandExecutedEventArgs> CommandExecuted;
		public event EventHandler<CommandExecutingEventArgs> CommandExecuting;
		public event EventHandler<CommandExecutionProgressedEventArgs> CommandExecutionProgressed;
		public event EventHandler<CommandWindedEventArgs> CommandWinded;
		public event EventHandler<CommandWindingEventArgs> CommandWinding;
		public event EventHandler<CommandWindingProgressedEventArgs> CommandWindingProgressed;

		internal CCommandSubSequence(CCommandSequence parentSequence, int level, string name, bool handleCommandErrors, ICommandNotificationDispatcher dispatcher, ICommandExecuter commandExecuter)
		{
			this._parentSequence = parentSequence;
			this._level = level;
			this._name = name;
			this._dispatcher = dispatcher;
			this._commandExecuter = commandExecuter;
			// The registrations that follow cast commandExecuter to ICommandExecuterEvent with as.
			// The executer must implement that interface, or the cast yields null and the first +=
			// throws NullReferenceException.
			this.HandleCommandErrors = handleCommandErrors;

			// Register on commandexecutor events, this will get messages from sequences and subsequences that are run on the same controller thread.
			(commandExecuter as ICommandExecuterEvent).commandExecuting += this;
			(commandExecuter as ICommandExecuterEvent).commandExecuted += this;
			(commandExecuter as ICommandExecuterEvent).commandExecutionProgressed += this;
		}


		/// <summary>
		/// Get current undo count
		/// </summary>
		public UInt32 UndoCount
		{
			// The parent counts only entries matching this subsequence's level and name.
			get { return _parentSequence.GetUndoCount(_level, _name, true); }
		}

		/// <summary>
		/// Get how many redox are stacked up
		/// </summary>
		public UInt32 RedoCount
		{
			get { return _parentSequence.GetRedoCount(_level, _name, true); }              
		}

		public void ResetRedo()
		{
			// No level or name is passed, so this resets redo on the parent sequence as a whole,
			// not just on this subsequence.
			_parentSequence.ResetRedo();
		}

		/// <summary>
		/// Version of last change from command execution
		/// </summary>
		public UInt32 Version
		{
			get { return _parentSequence.Version; }
		}

		public bool HandleCommandErrors { get; set; }

		public void RegisterErrorHandler(ICommandErrorHandler errorHandler)
		{
			_registeredCommandErrorHandlers.Add(errorHandler);
		}

		public void UnregisterErrorHandler(ICommandErrorHandler errorHandler)
		{
			_registeredCommandErrorHandlers.Remove(errorHandler);
		}


		// ICommandSequence
		public bool Execute(ICommand cmd)
		{
			return _parentSequence.Execute(this._level, this._name, cmd);
		}

		public IAsyncResult ExecuteAsync(ICommand cmd, AsyncCallback callback, object state)
		{
			return _parentSequence.ExecuteAsync(this._level, this._name, cmd, callback, state);
		}

		/// <summary>
		/// Like ResetSimulate, TryLockContext, UnlockContext and Wait, this goes straight to the
		/// parent with no level or name, so it affects every subsequence sharing that parent.
		/// </summary>
		public bool CancelSimulation()
		{
			return _parentSequence.CancelSimulation();
		}

		public IAsyncResult CancelSimulationAsync(AsyncCallback callback, object state)
		{
			return _parentSequence.CancelSimulationAsync(callback, state);
		}

		public IWindInfo QueryWindInfo(int relativeSteps)
		{
			return _parentSequence.QueryWindInfo(this._level, this._name, relativeSteps);
		}

		public void ResetSimulate()
		{
			_parentSequence.ResetSimulate();
		}


		public bool TryLockContext(ICommand cmd, int timeout)
		{
			return _parentSequence.TryLockContext(cmd, timeout);
		}

		public void UnlockContext()
		{
			_parentSequence.UnlockContext();
		}


		public bool Wait(int timeoutMiliseconds)
		{
			return _parentSequence.Wait(timeoutMiliseconds);
		}

		public bool Wind(int relativeSteps)
		{
			return _parentSequence.Wind(this._level, this._name, relativeSteps);
		}


		public bool UndoAll()
		{
			return this._parentSequence.UndoAll(this._level, this._name);
		}

		public ICommandSequence CreateCommandSubSequence(string name)
		{
			// The child shares this subsequence's parent, dispatcher and executer, and copies
			// HandleCommandErrors as it is now. Changing the flag here afterwards does not reach
			// the child. Its constructor registers it on the executer events.
			return new CCommandSubSequence(_parentSequence, _level + 1, name, HandleCommandErrors, _dispatcher, _commandExecuter);
		}

		public int GetWindingLevel()
		{
			return _level;
		}

		// IWeakEventConsumer
		public void OnWeakEvent(object sender, CommandExecutionProgressedEventArgs e)
		{
			// The handler is read into a local before the null check, so an unsubscribe on another
			// thread between the check and the call cannot leave a null delegate to invoke.
			EventHandler<CommandExecutionProgressedEventArgs> commandExecutionProgressed = CommandExecutionProgressed;
			if(commandExecutionProgressed != null)
			{
				// BeginInvoke hands the call to the dispatcher instead of running it here, on the
				// thread that raised the executer event. Subscribers receive this subsequence as
				// sender, not the executer's original sender.
				_dispatcher.BeginInvoke(commandExecutionProgressed, this, e);
			}

			return;
		}

		public virtual void OnWeakEvent(object sender, CommandExecutingEventArgs e)
		{
			EventHandler<CommandExecutingEventArgs> commandExecuting = CommandExecuting;
			if(commandExecuting != null)
			{
				_dispatcher.BeginInvoke(commandExecuting, this, e);
			}

			return;
		}

		public virtual void OnWeakEvent(object sender, CommandExecutedEventArgs e)
		{
			EventHandler<CommandExecutedEventArgs> commandExecuted = CommandExecuted;
			if(commandExecuted != null)
			{
				_dispatcher.BeginInvoke(commandExecuted, this, e);
			}

			return;
		}

		public virtual void OnCommandWinding()
		{
			EventHandler<CommandWindingEventArgs> commandWinding = this.CommandWinding;
			if(commandWinding != null)
			{
				// Each notification gets a fresh CCommandWindingEventArgs, so no args object is
				// shared between queued dispatches.
				_dispatcher.BeginInvoke(commandWinding, this, new CCommandWindingEventArgs());
			}

			return;
		}

		public virtual void OnCommandWinded()
		{
			EventHandler<CommandWindedEventArgs> commandWinded = this.CommandWinded;
			if(commandWinded != null)
			{
				_dispatcher.BeginInvoke(commandWinded, this, new CCommandWindedEventArgs());
			}
		}

		public virtual void OnCommandWindingProgressed(double progress)
		{
			EventHandler<CommandWindingProgressedEventArgs> commandWindingProgressed = this.CommandWindingProgressed;
			if(commandWindingProgressed != null)
			{
				// The progress value is passed on exactly as received, with no range check or
				// clamping.
				_dispatcher.BeginInvoke(commandWindingProgressed, this, new CCommandWindingProgressedEventArgs(progress));
			}

			return;
		}
	}

	#region Public Callback Delegates
	/// <summary>
	/// Delegate for giving a CCommandInfo object to the consumer.
	/// </summary>
	/// <param name="commandInfo">Contains relevant information about execution result.</param>
	public delegate void CommandProcessedCallback(CCommandInfo commandInfo);

	/// <summary>
	/// Delegate for unlocking the command context.
	/// </summary>
	public delegate void ContextUnlockCallback();
	#endregion
}
