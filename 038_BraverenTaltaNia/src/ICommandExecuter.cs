using System;
using Braveren.AppFramework;

namespace Braveren.TaltaNia
{
	#region ICommandExecuter
	/**
	 * 
	 * Interface for the command executer.
	 * 
	 * Should not be used by an application since an command executer is owned by a controller.
	 * Only the controller should use functions in CCommandExecuter.
	 */
	internal interface ICommandExecuter
	{
		/// <summary>
		/// The caller supplies the async result. commandProcessed reports the outcome, and
		/// contextUnlock releases the context lock taken for the command.
		/// </summary>
		void ExecuteAsync(CCommandInfo commandInfo, ExecutionAsyncResult result, AsyncCallback callback, CommandProcessedCallback commandProcessed, ContextUnlockCallback contextUnlock);
		/// <summary>
		/// The synchronous form has no result object and no completion callback.
		/// </summary>
		void Execute(CCommandInfo commandInfo, CommandProcessedCallback commandProcessed, ContextUnlockCallback contextUnlock);
		void UndoAsync(CCommandInfo commandInfo, ExecutionAsyncResult result, AsyncCallback callback, CommandProcessedCallback commandProcessed, ContextUnlockCallback contextUnlock);
		void RedoAsync(CCommandInfo commandInfo, ExecutionAsyncResult result, AsyncCallback callback, CommandProcessedCallback commandProcessed, ContextUnlockCallback contextUnlock);

		bool Wait(int timeoutMiliseconds);

		void CancelSimulationAsync(ExecutionAsyncResult result, AsyncCallback callback, CommandProcessedCallback commandProcessed, ContextUnlockCallback contextUnlock);
		void CancelSimulation(CommandProcessedCallback commandProcessed, ContextUnlockCallback contextUnlock);

		Int32 executionThreadId { get; }
	}
	#endregion

	/**
	 * 
	 * Communication interface between the command executer and command execution threads/workers.
	 * 
	 * Low-level details. Only implmented by CCommandExecuter.
	 */
	internal interface ICommandExecuterControl
	{
		void SetWorker(CCommandExecuterWorker worker);

		// Constructor parameters
		string name { get; set; }
		Boolean canUpdateCommand { get; set; }

		// Running commands (should not be updated by command controller,
		// use intermediary values instead to prevent race conditions if newer command has arrived
		CommandExecutionMode cmdExecMode { get; set; }
		/// <summary>
		/// These are the running command's values. Each cue property below has a running
		/// counterpart with the same name minus "Cue".
		/// </summary>
		CCommandInfo commandInfo { get; set; }
		ExecutionAsyncResult asyncResult { get; set; }
		AsyncCallback callback { get; set; }
		CommandProcessedCallback commandProcessed { get; set; }
		ContextUnlockCallback contextUnlock { get; set; }

		// Just received commands (should be used and moved to running commands at next update)
		Object cueLock { get; set; } // Lock object used to prevent race conditions in command execution cue
		/// <summary>
		/// The five cue properties describe one command. Read and clear them together under
		/// cueLock, so a running command never gets the callbacks of a newer one.
		/// </summary>
		CCommandInfo commandInfoCue { get; set; }
		ExecutionAsyncResult asyncResultCue { get; set; }
		AsyncCallback callbackCue { get; set; }
		CommandProcessedCallback commandProcessedCue { get; set; }
		ContextUnlockCallback contextUnlockCue { get; set; }
	}

	/**
	 * 
	 * An interface of weak events.
	 * 
	 * This interface allows events to be bound to a command executer.
	 * 
	 * Also see CSubSequence, CSequence, CCommandExecuterWorkerBase for usage
	 */
	internal interface ICommandExecuterEvent
	{
		/// <summary>
		/// Consumers subscribe with "+= this", passing themselves as IWeakEventConsumer, as
		/// CCommandSubSequence does.
		/// </summary>
		WeakEvent<CommandExecutingEventArgs> commandExecuting { get; set; }
		WeakEvent<CommandExecutionProgressedEventArgs> commandExecutionProgressed { get; set; }
		WeakEvent<CommandExecutedEventArgs> commandExecuted { get; set; }
	}
}
