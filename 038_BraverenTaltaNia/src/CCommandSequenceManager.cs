using System;
using System.Collections.Generic;

using Braveren.AppFramework;

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Tracks sequences per context through weak references, so a sequence the caller drops can be
    /// collected and its context reused.
    /// </summary>
    class CCommandSequenceManager : ICommandSequenceManager 
    {
			public string Description
			{
				get { return "Command Sequence"; }
			}

		
			/// Summary ------------------------------------------------------------------------
			/// <summary>
			///     Creates a command sequence for a given context.
			/// </summary>
			/// <param name="context">Unique context the sequence will be tied to.</param>
			/// <param name="name">Name of the command sequence. This name must be unique.</param>
			/// <returns>An interface to the command sequence.</returns>
			/// <exception cref="System.InvalidOperationException">If a sequence for this 
			/// context already exists.</exception>
			/// -------------------------------------------------------------------------------
			public ICommandSequence CreateCommandSequence(CommandContext context, string name)
			{
				return CreateCommandSequence(context, name, (ICommandNotificationDispatcher)null);
			}
			
			/// Summary ------------------------------------------------------------------------
			/// <summary>
			///     Creates a command sequence that handle's all commands added to the sequence.
			/// </summary>
			/// <param name="context">Unique context the sequence will be tied to.</param>
			/// <param name="name">Name of the command sequence. This name must be unique.</param>
			/// <param name="handleCommandErrors">Flags that whether to catch errors that occur 
			/// while executing any commands. This removes the responsibility on the 
			/// </param>
			/// <returns>An interface to the command sequence.</returns>
			/// <exception cref="System.InvalidOperationException">If a sequence for this 
			/// context already exists.</exception>
			/// -------------------------------------------------------------------------------
			public ICommandSequence CreateCommandSequence(CommandContext context, string name, bool handleCommandErrors)
			{
				return CreateCommandSequence(context, name, handleCommandErrors, (ICommandNotificationDispatcher)null);
			}
			
			/// Summary ------------------------------------------------------------------------
			/// <summary>
			///     Creates a command sequence for a given context with a custom notification
			///     dispatcher.
			/// </summary>
			/// <param name="context">Unique context the sequence will be tied to.</param>
			/// <param name="name">Name of the command sequence. This name must be unique.</param>
			/// <param name="dispatcher">A notification dispatcher to replace the default 
			/// dispatcher.
			/// </param>
			/// <returns>An interface to the command sequence.</returns>
			/// <exception cref="System.InvalidOperationException">If a sequence for this 
			/// context already exists.</exception>
			/// -------------------------------------------------------------------------------
			public ICommandSequence CreateCommandSequence(CommandContext context, string name, ICommandNotificationDispatcher dispatcher)
			{
				return CreateCommandSequence(context, name, false, dispatcher);
			}
			
			/// Summary ------------------------------------------------------------------------
			/// <summary>
			///     Creates a command sequence that handle's all commands added to the sequence
			///     with a custom notification dispatcher.
			/// </summary>
			/// <param name="context">Unique context the sequence will be tied to.</param>
			/// <param name="name">Name of the command sequence. This name must be unique.</param>
			/// <param name="handleCommandErrors">Flags that whether to catch errors that occur 
			/// while executing any commands. This removes the responsibility on the 
			/// </param>
			/// <param name="dispatcher">A notification dispatcher to replace the default 
			/// dispatcher.
			/// </param>
			/// <returns>An interface to the command sequence.</returns>
			/// <exception cref="System.InvalidOperationException">If a sequence for this 
			/// context already exists.</exception>
			/// -------------------------------------------------------------------------------
			public ICommandSequence CreateCommandSequence(CommandContext context, string name, bool handleCommandErrors, ICommandNotificationDispatcher dispatcher)
			{
				// Lookup and insert happen under one lock so two callers cannot both create a
				// sequence for the same context.
				lock (_contextCommandSequences)
				{
					// GetCommandSequence also drops an entry whose sequence was collected, which
					// lets the Add below succeed for that context.
					if (GetCommandSequence(context) != null)
						throw new InvalidOperationException("A command sequence for this context already exists!");
					
					ICommandSequence commandSequence = new CCommandSequence(context, name, handleCommandErrors, dispatcher);
					// Stored weakly; the caller's returned reference is what keeps the sequence
					// alive.
					_contextCommandSequences.Add(context, new WeakReference(commandSequence));
					return commandSequence;
				}
			}
			
			/// <summary>
			///     Returns the command sequence that is registered with a given context.
			/// </summary>
			/// <param name="context">Context to fetch the command sequence for.</param>
			/// <returns>A command sequence object if one is available for the given context,
			/// otherwise null.
			/// </returns>
			public ICommandSequence GetCommandSequence(CommandContext context)
			{
				// Reentrant with the caller's lock in CreateCommandSequence, since Monitor locks
				// are recursive on the same thread.
				lock(_contextCommandSequences)
				{
					WeakReference weakCommandSequence;
					if(!_contextCommandSequences.TryGetValue(context, out weakCommandSequence))
						return null;
					ICommandSequence commandSequence = weakCommandSequence.Target as ICommandSequence;
					// A collected sequence is pruned here and reported as null, the same as an
					// unregistered context.
					if(commandSequence == null)
						_contextCommandSequences.Remove(context);
					return commandSequence;
				}
			}
	

			/// Summary ------------------------------------------------------------------------
			/// <summary>
			///     Creates a command sequence.
			/// </summary>
			/// <param name="name">Name of the command sequence.</param>
			/// <returns>An interface to the command sequence.</returns>
			/// -------------------------------------------------------------------------------
			public ICommandSequence CreateCommandSequence(string name)
			{
				return CreateCommandSequence(name, (ICommandNotificationDispatcher)null);
			}
		
			/// Summary ------------------------------------------------------------------------
			/// <summary>
			///     Creates a command sequence that handle's all commands added to the sequence.
			///     Does NOT execute any "InContext" or channel restricted commands.
			/// </summary>
			/// <param name="name">Name of the command sequence. This name must be unique.</param>
			/// <param name="handleCommandErrors">Flags that whether to catch errors that occur 
			/// while executing any commands. This removes the responsibility on the 
			/// </param>
			/// <returns>An interface to the command sequence.</returns>
			/// -------------------------------------------------------------------------------
			public ICommandSequence CreateCommandSequence(string name, bool handleCommandErrors)
			{
				return CreateCommandSequence(name, handleCommandErrors, (ICommandNotificationDispatcher)null);
			}
		
			/// Summary ------------------------------------------------------------------------
			/// <summary>
			///     Creates a command sequence with a custom notification
			///     dispatcher. Does NOT execute any "InContext" or channel restricted commands.
			/// </summary>
			/// <param name="name">Name of the command sequence.</param>
			/// <param name="dispatcher">A notification dispatcher to replace the default 
			/// dispatcher.
			/// </param>
			/// <returns>An interface to the command sequence.</returns>
			/// -------------------------------------------------------------------------------
			public ICommandSequence CreateCommandSequence(string name, ICommandNotificationDispatcher dispatcher)
			{
				return CreateCommandSequence(name, false, dispatcher);
			}
		
			/// Summary ------------------------------------------------------------------------
			/// <summary>
			///     Creates a command sequence that handle's all commands added to the sequence
			///     with a custom notification dispatcher. Does NOT execute any "InContext" or 
			///     channel restricted commands.
			/// </summary>
			/// <param name="name">Name of the command sequence.</param>
			/// <param name="handleCommandErrors">Flags that whether to catch errors that occur 
			/// while executing any commands. This removes the responsibility on the 
			/// </param>
			/// <param name="dispatcher">A notification dispatcher to replace the default 
			/// dispatcher.
			/// </param>
			/// <returns>An interface to the command sequence.</returns>
			/// -------------------------------------------------------------------------------
			public ICommandSequence CreateCommandSequence(string name, bool handleCommandErrors, ICommandNotificationDispatcher dispatcher)
			{
				// Named sequences are never stored, so names are not checked for uniqueness and
				// each call returns a new sequence on the empty context.
				lock(_namedCommandSequences)
				{
					// The empty context is skipped by CommandContextLock, so these sequences never
					// take a context lock.
					return new CCommandSequence(CommandContext.Empty, name, handleCommandErrors, dispatcher);
				}
			}
		
			Dictionary<CommandContext, WeakReference> _contextCommandSequences = new Dictionary<CommandContext, WeakReference>();
			Dictionary<String, WeakReference> _namedCommandSequences = new Dictionary<String, WeakReference>();
    }
}
