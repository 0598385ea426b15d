/*
 * Runs commands on an executer taken from a pool and keeps undo/redo history as binary-serialized
 * snapshots in two lists, with the newest record at each list's tail. Execute and ExecuteAsync
 * pass a command to the executer with AddExecuted as completion callback; UndoAsync and RedoAsync
 * use AddUndone and AddRedone, which move a record between the two lists. Wind and UndoAll walk
 * those lists from the tail, deserialize each record into a fresh command and undo or redo it
 * synchronously, treating a run of deeper-level records sharing one name as a single step. The
 * nested CWindingListIterator applies the same grouping for counting and for QueryWindInfo.
 * Members that call CheckThreadId may only be used from the thread that constructed the object,
 * and executer notifications are re-raised to subscribers through the notification dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Runtime.ExceptionServices;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Runtime.Serialization;
using Braveren.AppFramework;

namespace Braveren.TaltaNia
{
    /// <summary>
    /// <p>
    /// This class represents the execute/undo/redo context mechanism where <see cref="ICommand"/> objects are executed.
    /// </p>
    /// <p>
    /// A command sequence object is responsible for managing a context represented by a <see cref="CommandContext"/>. 
    /// A command is executed using the <see cref="Execute(ICommand)"/> method. In turn, a CCommandSequence triggers the
    /// execution of this command on its command executer.
    /// </p>
    /// <p>
    /// Only successful, windable commands that are neither simulations nor sub commands are recorded and
    /// become available for Undo/Redo (winding).
    /// </p>
    /// </summary>
    public class CCommandSequence : ICommandSequence,
                                    IWeakEventConsumer<CommandExecutionProgressedEventArgs>,
                                    IWeakEventConsumer<CommandExecutingEventArgs>,
                                    IWeakEventConsumer<CommandExecutedEventArgs>
    {
        /// <summary>
        /// Subscribers are invoked only through the dispatcher's BeginInvoke, with this sequence as
        /// sender. The three execution events relay executer notifications; the three winding
        /// events are raised only by the OnCommandWinding, OnCommandWinded and
        /// OnCommandWindingProgressed methods.
        /// </summary>
        public event EventHandler<CommandExecutingEventArgs> CommandExecuting;
        public event EventHandler<CommandExecutionProgressedEventArgs> CommandExecutionProgressed;
        public event EventHandler<CommandExecutedEventArgs> CommandExecuted;
        public event EventHandler<CommandWindingEventArgs> CommandWinding;
        public event EventHandler<CommandWindingProgressedEventArgs> CommandWindingProgressed;
        public event EventHandler<CommandWindedEventArgs> CommandWinded;

        /// <summary>
        /// Creates a subsequence from this object. Function needed by the C++ Ics Implementation.
        /// </summary>
        /// <param name="name">Execution name. Needed by the GetUndoCount(int level, char* SequenceName, bool explicitOnly)</param>
        public ICommandSequence CreateCommandSubSequence(string name)
        {
            // The subsequence sits one level below this one (0 + 1 = 1) and shares this sequence's
            // dispatcher and executer. It receives the current HandleCommandErrors value at
            // creation, so later changes to this property do not reach it.
            return new CCommandSubSequence(this, this.GetWindingLevel() + 1, name, this.HandleCommandErrors, _dispatcher, _commandExecuter);
        }

        /// <summary>
        /// Returns the winding level. Needed by the C++ Ics Implementation.
        /// </summary>
        /// <returns>The winding level</returns>
        public int GetWindingLevel()
        {
            // The root sequence is always level 0, and the overloads without a level argument
            // record and query at this level.
            return 0;
        }

        /// <summary>
        /// Returns the dispatcher fixed at construction, which is never null because the
        /// constructor substitutes a default one.
        /// </summary>
        public ICommandNotificationDispatcher GetDispatcher()
        {
            return _dispatcher;
        }

        /// <summary>
        /// Read by AddExecuted: when true, a failed non-simulated command is passed to the error
        /// handlers on the dispatcher.
        /// </summary>
        public bool HandleCommandErrors { get; set; }

        /// <summary>
        /// Handlers are kept in registration order and are consulted before the default handlers.
        /// The list accepts duplicates, and List.Remove drops only the first match.
        /// </summary>
        public void RegisterErrorHandler(ICommandErrorHandler errorHandler)
        {
            _registeredCommandErrorHandlers.Add(errorHandler);
        }

        public void UnregisterErrorHandler(ICommandErrorHandler errorHandler)
        {
            _registeredCommandErrorHandlers.Remove(errorHandler);
        }

        /// <summary>
        /// Delegates to the executer obtained from the pool and returns its result unchanged.
        /// </summary>
        public bool Wait(int timeoutMiliseconds)
        {
            return _commandExecuter.Wait(timeoutMiliseconds);
        }

        #region Command notification generators.
        /// <summary>
        /// Relays the executer's progress notification asynchronously through the dispatcher, with
        /// this sequence as sender instead of the executer. Nothing is queued when there are no
        /// subscribers.
        /// </summary>
        public void OnWeakEvent(object sender, CommandExecutionProgressedEventArgs e)
        {
            if (CommandExecutionProgressed != null) _dispatcher.BeginInvoke(CommandExecutionProgressed, this, e);
        }

        public virtual void OnWeakEvent(object sender, CommandExecutingEventArgs e)
        {
            if (CommandExecuting != null) _dispatcher.BeginInvoke(CommandExecuting, this, e);
        }

        public virtual void OnWeakEvent(object sender, CommandExecutedEventArgs e)
        {
            if (CommandExecuted != null) _dispatcher.BeginInvoke(CommandExecuted, this, e);
        }

        /// <summary>
        /// Wind and UndoAll do not call the winding notifiers. Each notifier posts freshly built
        /// event args through the dispatcher, and only when the event has subscribers.
        /// </summary>
        public virtual void OnCommandWinding()
        {
            if (CommandWinding != null) _dispatcher.BeginInvoke(CommandWinding, this, new CCommandWindingEventArgs());
        }

        public virtual void OnCommandWinded()
        {
            if (CommandWinded != null) _dispatcher.BeginInvoke(CommandWinded, this, new CCommandWindedEventArgs());
        }

        /// <summary>
        /// progress is passed through unchanged; no range is enforced here.
        /// </summary>
        public virtual void OnCommandWindingProgressed(double progress)
        {
            if (CommandWindingProgressed != null) _dispatcher.BeginInvoke(CommandWindingProgressed, this, new CCommandWindingProgressedEventArgs(progress));
        }

        /// <summary>
        /// Defers error handling to the dispatcher, so AddExecuted, which runs as the executer's
        /// completion callback, returns without waiting for the handlers.
        /// </summary>
        protected virtual void OnHandleCommandError(ICommandControl commandControl)
        {
            _dispatcher.BeginInvoke(new Action<object, ICommandControl>(HandleCommandErrorCore), this, commandControl);
        }

        /// <summary>
        /// Offers the execution error to each registered handler in order, then to the default
        /// handlers from PublicInterface. The first handler whose Process returns true ends the
        /// search. If no handler accepts the error, nothing further happens.
        /// </summary>
        protected virtual void HandleCommandErrorCore(object sender, ICommandControl commandControl)
        {
            foreach (ICommandErrorHandler errorHandler in _registeredCommandErrorHandlers)
            {
                if (errorHandler.Process(commandControl.GetExecutionError()))
                {
                    return;
                }
            }

            // Default handlers are consulted only when PublicInterface.Get succeeds; otherwise the
            // registered handlers are the only ones tried.
            IList<ICommandErrorHandler> defaultCommandHandlers;
            if (PublicInterface.Get(out defaultCommandHandlers))
            {
                foreach (ICommandErrorHandler errorHandler in defaultCommandHandlers)
                {
                    if (errorHandler.Process(commandControl.GetExecutionError()))
                    {
                        return;
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Counts the undo steps available at the given level and sequence name by draining a
        /// CWindingListIterator over the undo list. WindingMaintenance first removes purged or
        /// unreadable records. A nested group of deeper records counts as one step. Example: undo
        /// list [A(0,main), B(1,sub), C(1,sub), D(0,main)] with level 0 and name main yields D,
        /// then the sub group, then A, giving 3.
        /// </summary>
        public uint GetUndoCount(int level, string SequenceName, bool explicitOnly)
        {
            lock (_lockCommandList)
            {
                WindingMaintenance();

                uint count = 0;
                // explicitOnly decides whether records flagged non-explicit are skipped. AddUndone
                // and AddRedone store sub-command records with that flag.
                CWindingListIterator iterator = new CWindingListIterator(_commandUndoList, level, SequenceName, explicitOnly);
                CWindingRecord wr = iterator.GetNext();
                while (wr != null)
                {
                    count++;
                    wr = iterator.GetNext();
                }
                return count;
            }
        }

        /// <summary>
        /// Mirror of GetUndoCount over the redo list, whose tail holds the most recently undone
        /// command.
        /// </summary>
        public uint GetRedoCount(int level, string SequenceName, bool explicitOnly)
        {
            lock (_lockCommandList)
            {
                WindingMaintenance();

                uint count = 0;
                CWindingListIterator iterator = new CWindingListIterator(_commandRedoList, level, SequenceName, explicitOnly);
                CWindingRecord wr = iterator.GetNext();
                while (wr != null)
                {
                    count++;
                    wr = iterator.GetNext();
                }
                return count;
            }
        }

        /// <summary>
        /// Counts only explicit records at level 0 under this sequence's own name, so sub-command
        /// records are left out. Wind, by contrast, checks its limit against counts that include
        /// non-explicit records.
        /// </summary>
        public uint UndoCount
        {
            get
            {
                return GetUndoCount(0, _name, true);
            }
        }

        public uint RedoCount
        {
            get
            {
                return GetRedoCount(0, _name, true);
            }
        }

        /// <summary>
        /// Discards all redo history; the undo list is untouched.
        /// </summary>
        public void ResetRedo()
        {
            lock (_lockCommandList)
            {
                _commandRedoList.Clear();
            }
        }

        /// <summary>
        /// Checks the caller thread, then always reports 0.
        /// </summary>
        public uint Version
        {
            get
            {
                CheckThreadId();
                //command sequences don't need versioning
                return 0;
            }
        }

        /// <summary>
        /// Positive steps redo and negative steps undo, at level 0 under this sequence's name; zero
        /// returns false.
        /// </summary>
        public bool Wind(int relativeSteps)
        {
            return Wind(0, _name, relativeSteps);
        }

        /// <summary>
        /// Undoes every step recorded at level 0 under this sequence's name.
        /// </summary>
        public bool UndoAll()
        {
            return UndoAll(0, _name);
        }

        /// <summary>
        /// Redoes (positive) or undoes (negative) relativeSteps steps at the given level. Each step
        /// completes before the next starts, because the loop blocks on the async result's wait
        /// handle. Returns false when relativeSteps is 0, when it exceeds the count reported with
        /// explicitOnly false, or when a record fails to deserialize midway; steps already wound
        /// then stay wound. Otherwise returns true once the loop ends, even if it stopped early.
        /// </summary>
        public bool Wind(int level, string SequenceName, int relativeSteps)
        {
            // Removes purged or unreadable records before anything is counted or replayed.
            WindingMaintenance();

            #region FORWARD WINDING
            if (relativeSteps > 0)
            {
                // explicitOnly is false here, so sub-command records count toward the limit. For
                // example, with 2 countable steps a request for 3 returns false without redoing
                // anything.
                if (relativeSteps <= GetRedoCount(level, SequenceName, false))
                {
                    int count = 0;
                    CWindingRecord winding;
                    // Walks from the tail of the redo list, the most recently undone record. count
                    // tracks completed steps, not records, so a single iteration may consume
                    // several records through the inner loop.
                    for (int i = _commandRedoList.Count - 1; count < relativeSteps && i >= 0; i--)
                    {
                        winding = _commandRedoList[i];
                        if (winding == null)
                        {
                            DebugLog.Traceln(Users.Commands, Levels.Verbose, "CCommandSequence. Failed to REDO step #{0} out of requested {1}. Reason: out of range", count, relativeSteps);
                            break;
                        }

                        // A record from a higher level ends the walk, because steps at this level
                        // cannot reach past it. The method still returns true in this case.
                        if (winding.Level < level)
                        {
                            DebugLog.Traceln(Users.Commands, Levels.Verbose, "CCommandSequence. Failed to REDO step #{0} out of requested {1}. Reason: no commands at level {2}", count, relativeSteps, level);
                            break;
                        }

                        // Each record is rebuilt into a new command object from its stored bytes.
                        // A record that fails to deserialize ends the whole wind with false.
                        ICommandControl c = DeserializeCommand(winding);
                        if (c == null)
                        {
                            return false;
                        }

                        // A record at the requested level forms a step on its own. It is redone
                        // synchronously, and a sub-command record is replayed without using up a
                        // step.
                        if (winding.Level == level)
                        {
                            CCommandInfo commandInfo = new CCommandInfo(winding.Level, winding.Name, c);
                            // RedoAsync registers AddRedone as completion callback, which moves
                            // the redone record back onto the undo list. WaitOne blocks this
                            // thread until the executer signals completion.
                            RedoAsync(commandInfo, null, null).AsyncWaitHandle.WaitOne();

                            if (c.SubCommand == false)
                                count++;
                        }
                        else
                        {
                            // A deeper record starts a nested group. The inner loop redoes
                            // consecutive deeper records until it meets a record at this level or
                            // the start of a different level+1 subsequence. The whole group then
                            // counts as one step if it held any non-sub command.
                            string currentName = null;
                            bool addToCount = false;

                            for (; count < relativeSteps && i >= 0; i--)
                            {
                                winding = _commandRedoList[i];
                                if (winding == null)
                                {
                                    DebugLog.Traceln(Users.Commands, Levels.Verbose, "CCommandSequence. Failed to REDO step #{0} out of requested {1}. Reason: out of range", count, relativeSteps);
                                    break;
                                }

                                // Reaching this level ends the group. The i++ below offsets the
                                // outer loop's i--, so this record is handled next as its own
                                // step.
                                if (winding.Level == level)
                                {
                                    // Bringing i back to last valid
                                    i++;
                                    break;
                                }

                                // currentName comes from the first level+1 record met. Records
                                // nested deeper than level+1 before that one are replayed without
                                // fixing the group name.
                                if (winding.Level == level + 1 && currentName == null)
                                {
                                    // This is the entry point to this subsequence
                                    currentName = winding.Name;
                                }

                                // A level+1 record with a different name marks the next sibling
                                // group. The same i++ leaves that record for the outer loop, which
                                // starts a new group with it.
                                if (currentName != null && winding.Level == level + 1 && currentName != winding.Name)
                                {
                                    // One nested subsequence completed
                                    // Bringing i back to last valid
                                    i++;
                                    break;
                                }

                                c = DeserializeCommand(winding);
                                if (c == null)
                                {
                                    return false;
                                }

                                // Bypass windable check here. Since SuperSequences embedded in the application
                                // should be able to bypass the windable check of the inner sequences, and reflect any
                                // exception that occurs on the Super Sequence responsibility.
                                //
                                CCommandInfo commandInfo = new CCommandInfo(winding.Level, winding.Name, c);
                                RedoAsync(commandInfo, null, null).AsyncWaitHandle.WaitOne();

                                if (c.SubCommand == false)
                                    addToCount = true;
                            }

                            // A group made only of sub-command records is replayed but uses up no
                            // step. For example, with steps = 1 and such a group at the tail, the
                            // walk redoes the group and then continues to the next record or
                            // group.
                            if (addToCount)
                                count++;
                        }
                    }

                    return true;
                }
            }
            #endregion
            #region BACKWARD WINDING
            else if (relativeSteps < 0)
            {
                // The sign is dropped so the undo branch can compare against counts; for example,
                // -2 becomes 2 steps.
                relativeSteps = -relativeSteps;

                // Same limit check as the redo branch, against the undo count including
                // non-explicit records.
                if (relativeSteps <= GetUndoCount(level, SequenceName, false))
                {
                    int count = 0;
                    CWindingRecord winding;
                    // Mirrors the redo walk over the undo list, starting from its tail, the most
                    // recently executed or redone record. UndoAsync's completion callback
                    // AddUndone moves each undone record onto the redo list.
                    for (int i = _commandUndoList.Count - 1; count < relativeSteps && i >= 0; i--)
                    {
                        winding = _commandUndoList[i];
                        if (winding == null)
                        {
                            DebugLog.Traceln(Users.Commands, Levels.Verbose, "CCommandSequence. Failed to UNDO step #{0} out of requested {1}. Reason: out of range", count, relativeSteps);
                            break;
                        }

                        if (winding.Level < level)
                        {
                            DebugLog.Traceln(Users.Commands, Levels.Verbose, "CCommandSequence. Failed to UNDO step #{0} out of requested {1}. Reason: no commands at level {2}", count, relativeSteps, level);
                            break;
                        }

                        ICommandControl c = DeserializeCommand(winding);
                        if (c == null)
                        {
                            return false;
                        }

                        // A single record at the requested level counts as a step unless it is a
                        // sub command.
                        if (winding.Level == level)
                        {
                            CCommandInfo commandInfo = new CCommandInfo(winding.Level, winding.Name, c);
                            UndoAsync(commandInfo, null, null).AsyncWaitHandle.WaitOne();

                            if (c.SubCommand == false)
                                count++;
                        }
                        else
                        {
                            string currentName = null;
                            bool addToCount = false;

                            // Same nested-group walk as the redo branch. Consecutive deeper
                            // records are undone until a record at this level or the next level+1
                            // group appears, and the i++ before each break hands that record back
                            // to the outer loop.
                            for (; count < relativeSteps && i >= 0; i--)
                            {
                                winding = _commandUndoList[i];
                                if (winding == null)
                                {
                                    DebugLog.Traceln(Users.Commands, Levels.Verbose, "CCommandSequence. Failed to UNDO step #{0} out of requested {1}. Reason: out of range", count, relativeSteps);
                                    break;
                                }

                                if (winding.Level == level)
                                {
                                    // Bringing i back to last valid
                                    i++;
                                    break;
                                }

                                if (winding.Level == level + 1 && currentName == null)
                                {
                                    // This is the entry point to this subsequence
                                    currentName = winding.Name;
                                }

                                if (currentName != null && winding.Level == level + 1 && currentName != winding.Name)
                                {
                                    // One nested subsequence completed
                                    // Bringing i back to last valid
                                    i++;
                                    break;
                                }

                                c = DeserializeCommand(winding);
                                if (c == null)
                                {
                                    return false;
                                }

                                // Bypass windable check here. Since SuperSequences embedded in the application
                                // should be able to bypass the windable check of the inner sequences, and reflect any
                                // exception that occurs on the Super Sequence responsibility.
                                //
                                CCommandInfo commandInfo = new CCommandInfo(winding.Level, winding.Name, c);
                                UndoAsync(commandInfo, null, null).AsyncWaitHandle.WaitOne();

                                if (c.SubCommand == false)
                                    addToCount = true;
                            }

                            // As when redoing, a group counts as one step only when it contained a
                            // non-sub command.
                            if (addToCount)
                                count++;
                        }
                    }

                    return true;
                }
            }
            #endregion
            // Reached when relativeSteps is 0 or exceeds the available count.
            return false;
        }

        /// <summary>
        /// Undoes all steps that GetUndoCount reports with explicitOnly false at the given level
        /// and name, using the same tail-first walk and nested-group handling as Wind. Unlike Wind,
        /// every single record and every group counts as one step, sub command or not. Returns true
        /// even when nothing was undone, and false only when a record fails to deserialize.
        /// </summary>
        public bool UndoAll(int level, String SequenceName)
        {
            WindingMaintenance();

            // undoCount is fixed before the walk, so the loop stops after that many steps; a count
            // of 3 undoes at most three single records or groups.
            uint undoCount = GetUndoCount(level, SequenceName, false);

            if (undoCount > 0)
            {
                int count = 0;
                CWindingRecord winding;
                // Walks from the undo tail. count grows by one per completed step until it reaches
                // undoCount or the walk passes the list head.
                for (int i = _commandUndoList.Count - 1; count < undoCount && i >= 0; i--)
                {
                    winding = _commandUndoList[i];
                    if (winding == null)
                    {
                        DebugLog.Traceln(Users.Commands, Levels.Verbose, "CCommandSequence. Failed to UNDO step #{0} out of requested {1}. Reason: out of range", count, undoCount);
                        break;
                    }

                    if (winding.Level < level)
                    {
                        DebugLog.Traceln(Users.Commands, Levels.Verbose, "CCommandSequence. Failed to UNDO step #{0} out of requested {1}. Reason: no commands at level {2}", count, undoCount, level);
                        break;
                    }

                    ICommandControl c = DeserializeCommand(winding);
                    if (c == null)
                    {
                        return false;
                    }

                    // A record at this level is undone synchronously and always counts, whether or
                    // not it is a sub command.
                    if (winding.Level == level)
                    {
                        CCommandInfo commandInfo = new CCommandInfo(winding.Level, winding.Name, c);
                        UndoAsync(commandInfo, null, null).AsyncWaitHandle.WaitOne();
                        count++;
                    }
                    else
                    {
                        // Deeper records form a group that is undone record by record until this
                        // level or the next level+1 group is reached. The group then counts once,
                        // after the inner loop.
                        string currentName = null;

                        for (; count < undoCount && i >= 0; i--)
                        {
                            winding = _commandUndoList[i];
                            if (winding == null)
                            {
                                DebugLog.Traceln(Users.Commands, Levels.Verbose, "CCommandSequence. Failed to UNDO step #{0} out of requested {1}. Reason: out of range", count, undoCount);
                                break;
                            }

                            if (winding.Level == level)
                            {
                                // Bringing i back to last valid
                                i++;
                                break;
                            }

                            if (winding.Level == level + 1 && currentName == null)
                            {
                                // This is the entry point to this subsequence
                                currentName = winding.Name;
                            }

                            if (currentName != null && winding.Level == level + 1 && currentName != winding.Name)
                            {
                                // One nested subsequence completed
                                // Bringing i back to last valid
                                i++;
                                break;
                            }

                            c = DeserializeCommand(winding);
                            if (c == null)
                            {
                                return false;
                            }

                            // Bypass windable check here. Since SuperSequences embedded in the application
                            // should be able to bypass the windable check of the inner sequences, and reflect any
                            // exception that occurs on the Super Sequence responsibility.
                            //
                            CCommandInfo commandInfo = new CCommandInfo(winding.Level, winding.Name, c);
                            UndoAsync(commandInfo, null, null).AsyncWaitHandle.WaitOne();
                        }
                        // Counted unconditionally, even if the group held only sub commands.
                        count++;
                    }
                }
            }

            return true;
        }

        /**
         * This function checks each instance of windable object in the
         * command sequence list to see any of which have been 'purged'
         * and removed from the list.  This is to avoid the possibility of the
         * winding process attempting to wind away from a command that no longer
         * exists or is valid.
         */
        public void WindingMaintenance()
        {
            // Holds the list lock for the whole pass. DeserializeCommand re-enters the same lock
            // on the same thread, which C# Monitor locks allow.
            lock (_lockCommandList)
            {
                //Check Redo List for Causalities
                foreach (CWindingRecord wr in new List<CWindingRecord>(_commandRedoList))
                {
                    // The loop iterates over a copy, so records can be removed from the real list
                    // during the loop. Each record is deserialized to test it; unreadable bytes
                    // and commands whose IsPurged is true are both dropped.
                    ICommandControl c = DeserializeCommand(wr);
                    if (c == null)
                    {
                        _commandRedoList.Remove(wr);
                        continue;
                    }

                    if (c.IsPurged == true)
                    {
                        _commandRedoList.Remove(wr);
                    }
                }

                //Check Undo List for Causalities
                foreach (CWindingRecord wr in new List<CWindingRecord>(_commandUndoList))
                {
                    // The undo list gets the same treatment. Afterwards both lists hold only
                    // records that deserialized and were not purged at the time of the check.
                    ICommandControl c = DeserializeCommand(wr);
                    if (c == null)
                    {
                        _commandUndoList.Remove(wr);
                        continue;
                    }

                    if (c.IsPurged == true)
                    {
                        _commandUndoList.Remove(wr);
                    }
                }
            }
        }

        /// <summary>
        /// Guards _lockedContext and serialises the async scheduling calls made to the executer.
        /// </summary>
        private object _lockedContextLock = new object();
        /// <summary>
        /// Starts signaled and is set again each time InternalUnlockContext releases the context.
        /// </summary>
        private AutoResetEvent _lockedContextFreeEvent = new AutoResetEvent(true);

        /// <summary>
        /// Guards both winding lists. It is taken by counting, maintenance, ResetRedo,
        /// DeserializeCommand and the Add* callbacks.
        /// </summary>
        private object _lockCommandList = new object();
        /// <summary>
        /// Undo history, oldest first, so the tail is the next record to undo. Each record carries
        /// a level, a name, the serialized command and an explicit flag.
        /// </summary>
        private List<CWindingRecord> _commandUndoList = new List<CWindingRecord>();
        /// <summary>
        /// Redo history, filled by AddUndone and emptied by every newly recorded execution; the
        /// tail is the next record to redo.
        /// </summary>
        private List<CWindingRecord> _commandRedoList = new List<CWindingRecord>();

        /// <summary>
        /// Consulted in registration order, before the default handlers.
        /// </summary>
        private IList<ICommandErrorHandler> _registeredCommandErrorHandlers = new List<ICommandErrorHandler>();
         
        /// <summary>
        /// Never null after construction, because the constructor rejects null.
        /// </summary>
        private CommandContext _targetContext;
        /// <summary>
        /// Non-null only while a context lock is held; InternalUnlockContext releases it and resets
        /// the field to null.
        /// </summary>
        private CommandContext _lockedContext;

        /// <summary>
        /// Id of the constructing thread; CheckThreadId rejects calls from any other thread.
        /// </summary>
        private int _callerThreadId;

        /// <summary>
        /// Taken from CCommandExecuterPool for this sequence. All execution, undo, redo and
        /// cancellation goes through it.
        /// </summary>
        private ICommandExecuter _commandExecuter;

        /// <summary>
        /// Default sequence name used by the level-0 overloads, and the name carried by the records
        /// they create.
        /// </summary>
        private string _name;
        /// <summary>
        /// Target of every BeginInvoke used for notifications and error handling.
        /// </summary>
        private ICommandNotificationDispatcher _dispatcher;

        /// <summary>
        /// A null dispatcher is replaced by a DefCommandNotificationDispatcher. A null target
        /// context throws ArgumentException before any executer is taken from the pool.
        /// </summary>
        public CCommandSequence( CommandContext targetContext, string name, ICommandNotificationDispatcher dispatcher)
        {
            _dispatcher = dispatcher;

            if (dispatcher == null)
            {
                _dispatcher = new DefCommandNotificationDispatcher();
            }

            if (targetContext == null)
            {
                throw new ArgumentException("Target Context cannot be null, use Empty Context!");
            }

            _targetContext = targetContext;
            _name = name;

            // Whichever thread runs the constructor becomes the only thread that CheckThreadId
            // lets through.
            _callerThreadId = Thread.CurrentThread.ManagedThreadId;

            // The command sequeues share the executer thread - so we need the pool.
            _commandExecuter = CCommandExecuterPool.Instance().Get(this);

            // Subscribes this object as weak-event consumer for the executer's executing, executed
            // and progress notifications, which arrive at the OnWeakEvent overloads.
            ICommandExecuterEvent ev = _commandExecuter as ICommandExecuterEvent;
            ev.commandExecuting += this;
            ev.commandExecuted += this;
            ev.commandExecutionProgressed += this;

            DebugLog.Traceln(Users.Commands, Levels.Verbose, "CCommandSequence ['{0}'] created. Caller Thread Id: {1}, Executionn Thread Id: {2} ", name, _callerThreadId, _commandExecuter.executionThreadId);
        }

        /// <summary>
        /// Same as the three-argument constructor, then sets HandleCommandErrors.
        /// </summary>
        public CCommandSequence(CommandContext targetContext, string name,
                                bool handleCommandErrors, ICommandNotificationDispatcher dispatcher) : this(targetContext, name, dispatcher)
        {
            this.HandleCommandErrors = handleCommandErrors;
        }

        /// <summary>
        /// Rebuilds a new command object from a record's stored bytes, so each call returns a
        /// separate instance. The stream is rewound first, because an earlier read leaves its
        /// position at the end. Cast and serialization failures are logged and returned as null,
        /// which callers treat as an unreadable record; other exceptions propagate.
        /// </summary>
        private ICommandControl DeserializeCommand(CWindingRecord windingRecord)
        {
            lock (_lockCommandList)
            {
                MemoryStream fact_msIn = windingRecord.MemoryStream;
                BinaryFormatter fact_bfIn = new BinaryFormatter();

                ICommandControl dummyControl;

                try
                {
                    fact_msIn.Seek(0, SeekOrigin.Begin);
                    dummyControl = (ICommandControl)fact_bfIn.Deserialize(fact_msIn);
                }
                catch (InvalidCastException e)
                {
                    DebugLog.Traceln(Users.Commands, Levels.Critical, string.Format("CommandSequence {0} - Could not deserialize Command - MSG: {1}", _name, e.Message));
                    return null;
                }
                catch (SerializationException e)
                {
                    DebugLog.Traceln(Users.Commands, Levels.Critical, string.Format("CommandSequence {0} - Could not deserialize Command - MSG: {1}", _name, e.Message));
                    return null;
                }

                return dummyControl;
            }
        }

        /// <summary>
        /// Describes the step that Wind(relativeSteps) would reach at level 0 under this sequence's
        /// name.
        /// </summary>
        public IWindInfo QueryWindInfo(int relativeSteps)
        {
            return this.QueryWindInfo(0, _name, relativeSteps);
        }

        /// <summary>
        /// Negative steps look at the undo list and all other values at the redo list. The iterator
        /// runs with explicitOnly true, and the record reached at step |relativeSteps| is
        /// described; for example, -2 describes the second step back in undo history. With
        /// relativeSteps 0 the loop never runs, so wr stays null and null is returned.
        /// </summary>
        public IWindInfo QueryWindInfo(int level, String SequenceName, int relativeSteps)
        {
            DebugLog.Traceln(Users.Commands, Levels.Verbose, "CCommandSequence ['{0}'] - QueryWindInfo({1})", _name, relativeSteps);

            List<CWindingRecord> sourceList;
            if (relativeSteps < 0)
            {
                sourceList = _commandUndoList;
            }
            else
            {
                sourceList = _commandRedoList;
            }

            int count = 0;
            CWindingListIterator iterator = new CWindingListIterator(sourceList, level, SequenceName, true);
            CWindingRecord wr = null;
            for (relativeSteps = Math.Abs(relativeSteps); count < relativeSteps; count++)
            {
                wr = iterator.GetNext();
                if (wr == null)
                {
                    break;
                }
            }

            // An early break leaves wr null, so a request beyond the available steps returns null
            // rather than the last step found.
            if (wr == null) return null;

            if (wr.MemoryStream != null)
            {
                ICommandControl c = DeserializeCommand(wr);
                if (c != null)
                {
                    return new CWindInfo(c.UniqueName, c.Description) { Version = 0 };
                }
                else
                {
                    return null;
                }
            }
            else
            {
                // Synthetic group records from the iterator have no stream, so their name serves
                // as both unique name and description.
                return new CWindInfo(wr.Name, wr.Name) { Version = 0 };
            }
        }

        /// <summary>
        /// Only enforces the caller thread; it always reports success and takes no lock.
        /// </summary>
        public bool TryLockContext( ICommand cmd, int timeout)
        {
            CheckThreadId();
            return true;
        }

        /// <summary>
        /// Only enforces the caller thread; no lock is released here.
        /// </summary>
        public void UnlockContext()
        {
            CheckThreadId();
        }

        /// <summary>
        /// Only enforces the caller thread.
        /// </summary>
        public void ResetSimulate()
        {
            CheckThreadId();
        }

        /// <summary>
        /// Releases the held context through CommandContextLock and clears the field under
        /// _lockedContextLock. Throws InvalidOperationException when no context is held. The free
        /// event is set after leaving the lock, which wakes one waiter of the AutoResetEvent.
        /// </summary>
        private void InternalUnlockContext()
        {
            lock (_lockedContextLock)
            {
                if (_lockedContext == null)
                {
                    throw new InvalidOperationException("Trying to unlock when no lock has been acquired!");
                }

                CommandContextLock.Unlock(_lockedContext, this);
                _lockedContext = null;

            }
            _lockedContextFreeEvent.Set();
        }

        /**
         * Calls Cancel on a currently executing command or Apply on a
         * Command that hasn't actually been executed causing the internal
         * sate of the command to remain unchanged
         */
        public bool CancelSimulation()
        {
            // Returns false when the executer throws InvalidOperationException and true otherwise;
            // other exceptions propagate.
            CheckThreadId();

             DebugLog.Traceln(Users.Commands, Levels.Verbose, "CCommandSequence ['{0}'] - CancelSimulation\n", _name);

            try
            {
                _commandExecuter.CancelSimulation(null, null);
            }
            catch (InvalidOperationException)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Wraps the caller's state in an ExecutionAsyncResult, which the executer completes. The
        /// result is returned at once.
        /// </summary>
        public IAsyncResult CancelSimulationAsync(AsyncCallback callback, object state)
        {
            CheckThreadId();

            lock (_lockedContextLock)
            {
                DebugLog.Traceln(Users.Commands, Levels.Verbose, "CCommandSequence ['{0}'] - CancelSimulationAsync\n", _name);

                ExecutionAsyncResult result = new ExecutionAsyncResult(state);

                _commandExecuter.CancelSimulationAsync(result, callback, null, null);

                return result;
            }
        }

        /// <summary>
        /// Runs cmd at level 0 under this sequence's name.
        /// </summary>
        public bool Execute(ICommand cmd)
        {
            return Execute(0, _name, cmd);
        }

        /// <summary>
        /// Requires the command to implement ICommandControl, stamps its trigger time, and hands it
        /// to the executer with AddExecuted as completion callback; AddExecuted decides whether the
        /// command enters undo history. The return value is always true once the executer call
        /// returns and does not reflect the command's outcome.
        /// </summary>
        public bool Execute(int level, String name, ICommand cmd)
        {
            CheckThreadId();

            DebugLog.Traceln(Users.Commands, Levels.Verbose, "CCommandSequence ['{0}'] - Execute --> Command['{1}']", _name, cmd.Name);

            ICommandControl actor = cmd as ICommandControl;
            if (actor == null)
            {
                DebugLog.Traceln(Users.Commands, Levels.Critical, "CCommandSequence ['{0}'] - Execute - ICommand does not provide ICommandControl! --> Command['{1}']", _name, cmd.Name);
                throw new InvalidOperationException("Cannot execute a Command that does not provide ICommandControl.");
            }

            actor.TriggerTime = GBTools.GetTime();

            CCommandInfo commandInfo = new CCommandInfo(level, name, actor);

            _commandExecuter.Execute(commandInfo, AddExecuted, null);
            return true;
        }

        public IAsyncResult ExecuteAsync(ICommand cmd, AsyncCallback callback, object state)
        {
            return ExecuteAsync(0, _name, cmd, callback, state);
        }

        /// <summary>
        /// Same checks as Execute, but returns an ExecutionAsyncResult carrying state for the
        /// executer to complete. callback is passed on to the executer, and AddExecuted records the
        /// command when it finishes.
        /// </summary>
        public IAsyncResult ExecuteAsync(int level, String name, ICommand cmd, AsyncCallback callback,
                                         object state)
        {
            CheckThreadId();

            ICommandControl actor = cmd as ICommandControl;
            if (actor == null)
            {
                DebugLog.Traceln(Users.Commands, Levels.Critical, "CCommandSequence ['{0}'] - ExecuteAsync - ICommand does not provide ICommandControl! --> Command['{1}']", _name, cmd.Name);
                throw new InvalidOperationException("Cannot execute a Command that does not provide ICommandControl.");
            }
            actor.TriggerTime = GBTools.GetTime();
            lock (_lockedContextLock)
            {
                DebugLog.Traceln(Users.Commands, Levels.Verbose, "CCommandSequence ['{0}'] - ExecuteAsync --> Command['{1}']", _name, actor.UniqueName);

                ExecutionAsyncResult result = new ExecutionAsyncResult(state);

                CCommandInfo commandInfo = new CCommandInfo(level, name, actor);

                _commandExecuter.ExecuteAsync(commandInfo, result, callback, AddExecuted, null);

                DebugLog.Traceln(Users.Commands, Levels.Verbose, "CCommandSequence ['{0}'] - End ExecuteAsync, Execution Thread Id {1} ", _name, _commandExecuter.executionThreadId);
                DebugLog.Traceln(Users.Commands, Levels.Track, "CCommandSequence ['{0}'] - EXECUTED: ExecuteAsync, Success: {1} Simulate: {2} Class: {3} UName: {4} Name: {5} ", _name, actor.QuerySuccess(), actor.Simulate, actor.GetType().FullName, actor.UniqueName, actor.Name);
                return result;
            }
        }

        /// <summary>
        /// Undoes the command in commandInfo on the executer. On completion AddUndone runs and
        /// moves the record from the undo tail to the redo list. Wind and UndoAll call this method
        /// and block on the returned wait handle.
        /// </summary>
        public IAsyncResult UndoAsync(CCommandInfo commandInfo, AsyncCallback callback, object state)
        {
            CheckThreadId();

            ICommandControl actor = commandInfo.Command;
            if (actor == null)
            {
                DebugLog.Traceln(Users.Commands, Levels.Critical, "CCommandSequence ['{0}'] - UndoAsync - ICommand does not provide ICommandControl! --> Command['{1}']", _name, commandInfo.Command.Name);
                throw new InvalidOperationException("Cannot execute a Command that does not provide ICommandControl.");
            }

            lock (_lockedContextLock)
            {
                DebugLog.Traceln(Users.Commands, Levels.Verbose, "CCommandSequence ['{0}'] - UndoAsync --> Command['{1}']", _name, actor.UniqueName);

                ExecutionAsyncResult result = new ExecutionAsyncResult(state);

                _commandExecuter.UndoAsync(commandInfo, result, callback, AddUndone, null);

                DebugLog.Traceln(Users.Commands, Levels.Verbose, "CCommandSequence ['{0}'] - End UndoAsync, Execution Thread Id {1} ", _name, _commandExecuter.executionThreadId);
                return result;
            }
        }

        /// <summary>
        /// Redo counterpart of UndoAsync: on completion AddRedone runs and moves a record from the
        /// redo tail back to the undo list.
        /// </summary>
        public IAsyncResult RedoAsync(CCommandInfo commandInfo, AsyncCallback callback, object state)
        {
            CheckThreadId();

            ICommandControl actor = commandInfo.Command;
            if (actor == null)
            {
                DebugLog.Traceln(Users.Commands, Levels.Critical, "CCommandSequence ['{0}'] - RedoAsync - ICommand does not provide ICommandControl! --> Command['{1}']", _name, commandInfo.Command.Name);
                throw new InvalidOperationException("Cannot execute a Command that does not provide ICommandControl.");
            }

            lock (_lockedContextLock)
            {
                DebugLog.Traceln(Users.Commands, Levels.Verbose, "CCommandSequence ['{0}'] - RedoAsync --> Command['{1}']", _name, actor.UniqueName);

                ExecutionAsyncResult result = new ExecutionAsyncResult(state);

                _commandExecuter.RedoAsync(commandInfo, result, callback, AddRedone, null);

                DebugLog.Traceln(Users.Commands, Levels.Verbose, "CCommandSequence ['{0}'] - End RedoAsync, Execution Thread Id {1} ", _name, _commandExecuter.executionThreadId);
                return result;
            }
        }

        /// <summary>
        /// Throws InvalidOperationException when called from any thread other than the constructing
        /// one.
        /// </summary>
        private void CheckThreadId()
        {
            if (_callerThreadId != Thread.CurrentThread.ManagedThreadId)
            {
                DebugLog.Traceln(Users.Commands, Levels.Critical, "CCommandSequence ['{0}'] - Called from Thread Id {1}", _name, Thread.CurrentThread.ManagedThreadId );
                throw new InvalidOperationException(string.Format("Method only allowed from Thread Id: {0}", _callerThreadId));
            }
        }

        private void UnlockContextCallback()
        {
            InternalUnlockContext();
        }

        /////////////
        // Not thread safe !!!!!!!!
        //

        private void AddExecuted(CCommandInfo commandInfo)
        {
            // A failed command never enters history. A failure of a non-simulated command is sent
            // to error handling only when HandleCommandErrors is on.
            if (!commandInfo.Command.QuerySuccess() )
            {
                DebugLog.Traceln(Users.Commands, Levels.Verbose, "CCommandSequence ['{0}'] - AddExecuted - NOT Logging for WIND, Command failed.", _name);
                if (!commandInfo.Command.Simulate && HandleCommandErrors)
                {
                    OnHandleCommandError(commandInfo.Command);
                }
                return;
            }

            // Simulations, sub commands and non-windable commands are kept out of history, checked
            // in that order, so every record added here is explicit.
            if (commandInfo.Command.Simulate)
            {
                DebugLog.Traceln(Users.Commands, Levels.Verbose, "CCommandSequence ['{0}'] - AddExecuted - NOT Logging for WIND, Command is for simulation.", _name);
                return;
            }

            if (commandInfo.Command.SubCommand)
            {
                DebugLog.Traceln(Users.Commands, Levels.Verbose, "CCommandSequence ['{0}'] - AddExecuted - NOT Logging for WIND, Command is for SubCommand.", _name);
                return;
            }

            if (!commandInfo.Command.IsWindable)
            {
                DebugLog.Traceln(Users.Commands, Levels.Verbose, "CCommandSequence ['{0}'] - AddExecuted - NOT Logging for WIND, Command is not windable.", _name);
                return;
            }
            DebugLog.Traceln(Users.Commands, Levels.Verbose, "CCommandSequence ['{0}'] - AddExecuted - Logging for WIND", _name);

            // The command is stored as a binary snapshot taken now, so later changes to the live
            // object do not alter the record. Serialization failures are logged and rethrown from
            // this callback.
            MemoryStream msOut = new MemoryStream();
            BinaryFormatter bf = new BinaryFormatter();
            try
            {
                bf.Serialize(msOut, commandInfo.Command);
            }
            catch (SerializationException e)
            {
                DebugLog.Traceln(Users.Commands, Levels.Critical, "CCommandSequence ['{0}'] - AddExecuted - SERIALIZATION EXCEPTION while serializing. Message: {1}", _name, e.Message);
                throw;
            }
            catch (Exception e)
            {
                DebugLog.Traceln(Users.Commands, Levels.Critical, "CCommandSequence ['{0}'] - AddExecuted - EXCEPTION while serializing. Message: {1}", _name, e.Message);
                throw;
            }
            lock (_lockCommandList)
            {
                try
                {
                    // A newly recorded command invalidates redo history, so the redo list is
                    // cleared right after the append. If the append throws, the redo list is
                    // cleared as well.
                    _commandUndoList.Add(new CWindingRecord(commandInfo.Level, commandInfo.Name, msOut, !commandInfo.Command.SubCommand));
                    _commandRedoList.Clear();
                }
                catch (Exception e)
                {
                    DebugLog.Traceln(Users.Commands, Levels.Critical, "CCommandSequence ['{0}'] - AddExecuted - EXCEPTION while updating UNDO list. Message: {1}", _name, e.Message);
                    _commandRedoList.Clear();
                }
            }
            
            DebugLog.Traceln(Users.Commands, Levels.Verbose, "CCommandSequence ['{0}'] - AddExecuted - Logged for WIND", _name);
        }

        /// <summary>
        /// Runs when an undo finishes. There is no success check here. Simulations and non-windable
        /// commands are skipped, while sub commands are kept but stored as non-explicit.
        /// </summary>
        private void AddUndone(CCommandInfo commandInfo)
        {
            if (commandInfo.Command.Simulate)
            {
                DebugLog.Traceln(Users.Commands, Levels.Verbose, "CCommandSequence ['{0}'] - AddUndone - NOT Logging for WIND, Command is for simulation.", _name);
                return;
            }

            if (!commandInfo.Command.IsWindable)
            {
                DebugLog.Traceln(Users.Commands, Levels.Verbose, "CCommandSequence ['{0}'] - AddUndone - NOT Logging for WIND, Command is not windable.", _name);
                return;
            }
            DebugLog.Traceln(Users.Commands, Levels.Verbose, "CCommandSequence ['{0}'] - AddUndone - Logging for WIND", _name);

            MemoryStream msOut = new MemoryStream();
            BinaryFormatter bf = new BinaryFormatter();
            try
            {
                bf.Serialize(msOut, commandInfo.Command);
            }
            catch (SerializationException e)
            {
                DebugLog.Traceln(Users.Commands, Levels.Critical, "CCommandSequence ['{0}'] - AddUndone - SERIALIZATION EXCEPTION while serializing. Message: {1}", _name, e.Message);
                throw;
            }
            catch (Exception e)
            {
                DebugLog.Traceln(Users.Commands, Levels.Critical, "CCommandSequence ['{0}'] - AddUndone - EXCEPTION while serializing. Message: {1}", _name, e.Message);
                throw;
            }
            lock (_lockCommandList)
            {
                try
                {
                    // Moves the step across: the new record goes to the redo tail and the undo
                    // tail is dropped, matching the tail-first order in which Wind and UndoAll
                    // undo. If RemoveAt fails, for example on an empty undo list where Count - 1
                    // is -1, the whole redo list is cleared, including the record just added.
                    _commandRedoList.Add(new CWindingRecord(commandInfo.Level, commandInfo.Name, msOut, !commandInfo.Command.SubCommand));
                    _commandUndoList.RemoveAt(_commandUndoList.Count - 1);
                }
                catch (Exception e)
                {
                    DebugLog.Traceln(Users.Commands, Levels.Critical, "CCommandSequence ['{0}'] - AddUndone - EXCEPTION while updating UNDO list. Message: {1}", _name, e.Message);
                    _commandRedoList.Clear();
                }
            }
            DebugLog.Traceln(Users.Commands, Levels.Verbose, "CCommandSequence ['{0}'] - AddUndone - Logged for WIND", _name);
        }

        /// <summary>
        /// Runs when a redo finishes and applies the same filters as AddUndone.
        /// </summary>
        private void AddRedone(CCommandInfo commandInfo)
        {
            if (commandInfo.Command.Simulate)
            {
                DebugLog.Traceln(Users.Commands, Levels.Verbose, "CCommandSequence ['{0}'] - AddRedone - NOT Logging for WIND, Command is for simulation.", _name);
                return;
            }

            if (!commandInfo.Command.IsWindable)
            {
                DebugLog.Traceln(Users.Commands, Levels.Verbose, "CCommandSequence ['{0}'] - AddRedone - NOT Logging for WIND, Command is not windable.", _name);
                return;
            }
            DebugLog.Traceln(Users.Commands, Levels.Verbose, "CCommandSequence ['{0}'] - AddRedone - Logging for WIND", _name);

            MemoryStream msOut = new MemoryStream();
            BinaryFormatter bf = new BinaryFormatter();
            try
            {
                bf.Serialize(msOut, commandInfo.Command);
            }
            catch (SerializationException e)
            {
                DebugLog.Traceln(Users.Commands, Levels.Critical, "CCommandSequence ['{0}'] - AddRedone - SERIALIZATION EXCEPTION while serializing. Message: {1}", _name, e.Message);
                throw;
            }
            catch (Exception e)
            {
                DebugLog.Traceln(Users.Commands, Levels.Critical, "CCommandSequence ['{0}'] - AddRedone - EXCEPTION while serializing. Message: {1}", _name, e.Message);
                throw;
            }
            lock (_lockCommandList)
            {
                try
                {
                    // Mirror of AddUndone: appends to the undo tail and drops the redo tail, the
                    // record Wind takes first.
                    _commandUndoList.Add(new CWindingRecord(commandInfo.Level, commandInfo.Name, msOut, !commandInfo.Command.SubCommand));
                    _commandRedoList.RemoveAt(_commandRedoList.Count - 1);
                }
                catch (Exception e)
                {
                    // Unlike AddUndone, a failure here is only logged; neither list is cleared.
                    DebugLog.Traceln(Users.Commands, Levels.Critical, "CCommandSequence ['{0}'] - AddRedone - EXCEPTION while updating UNDO list. Message: {1}", _name, e.Message);
                }
            }
            DebugLog.Traceln(Users.Commands, Levels.Verbose, "CCommandSequence ['{0}'] - AddRedone - Logged for WIND", _name);
        }

        /// <summary>
        /// Walks a winding list from its tail and yields one step per call. A step is either a
        /// record at the target level whose name matches the sequence name, or a synthetic record
        /// standing for a run of deeper records that share one name. Iteration ends with null at
        /// the head, at a record above the target level, or at a same-level record from another
        /// sequence. The position is not advanced in those cases, so later calls keep returning
        /// null.
        /// </summary>
        internal class CWindingListIterator
        {
            private List<CWindingRecord> _list;
            /// <summary>
            /// Index of the next record to examine; starts at the tail and moves toward 0.
            /// </summary>
            private int _position;
            private int _level;
            /// <summary>
            /// When true, records flagged non-explicit are passed over instead of returned.
            /// </summary>
            private bool _explicitOnly;
            private string _sequenceName;

            public CWindingListIterator(List<CWindingRecord> list, int level, string SequenceName, bool explicitOnly)
            {
                _list = list;
                _position = _list.Count - 1;
                _level = level;
                _explicitOnly = explicitOnly;
                _sequenceName = SequenceName;
            }

            /**
             * This function walks a List of CWindingRecord
             * stepping over embedded sequences when appropriate
             * 
             * it returns windable objects in order on each call
             * until it reaches the end of the list the walked
             * windable objects are skipped
             * 
             * this function also considers whether to step over
             * 'non - explicit' windable commands
             */
            public CWindingRecord GetNext()
            {
                // Example with level 0 and name main over [A(0,main), B(1,sub), C(1,sub),
                // D(0,main)]. The first call returns D and moves to C. The second skips C and B,
                // stops at A and returns a synthetic level-0 record named sub with no stream. The
                // third returns A, and the fourth returns null.
                if (_position < 0) return null;

                // Since the application will primarily have separate
                // sequences for sub commands than top level commands, we need to track 
                // the name of the sequence for which we are collecting the undo / redo counts.
                string currentSequenceName = _sequenceName;

                //step over non explicit commands
                while (_position >= 0)
                {
                    // With explicitOnly false the current record is taken as is; otherwise
                    // non-explicit records are stepped over.
                    if (_explicitOnly == false || _list[_position].IsExplicit == true)
                    {
                        break;
                    }
                    _position--;
                }

                if (_position < 0) return null;

                //this command is embedded in a sequence
                if (_list[_position].Level > _level)
                {
                    //remember which embedded command we are working with
                    string name = _list[_position].Name;
                    // startPosition keeps the group's newest record, whose name labels the
                    // synthetic record.
                    int startPosition = _position;
                    //skip over embedded stuff
                    while (_position >= 0)
                    {
                        // match previous group at deeper level or the
                        // match is at deeper level but the group has yet to start.

                        if (_list[_position].Level > _level && name == _list[_position].Name)
                        {
                            // Consumes every consecutive deeper record carrying the group's name,
                            // including records nested deeper than level+1 under that name. A
                            // deeper record with another name stops the skip and is left for the
                            // next call.
                            _position--;
                        }
                        else
                        {
                            // Different group at deeper level.
                            if (_list[_position].Level >= _level) // embedded check for null sequence names
                            {
                                // The group has started so we have found our marker ( the top OR outer..) group
                                break;
                            }
                            else
                            {
                                // A deeper group without top level group (marker)
                                return null;
                            }
                        }
                    }

                    // Reached when the skip stopped at a record not below the target level, or ran
                    // past the head, so a group that reaches the head still counts. The synthetic
                    // record is explicit and has a null stream, which QueryWindInfo checks for.
                    return new CWindingRecord(_level, _list[startPosition].Name, null, true);
                }
                else if (_list[_position].Level < _level)
                {
                    //this command is at an upper level than we are looking at this function call
                    //therefore we will not return it (but we will from another level)
                    return null;
                }
                else
                {
                    // We don't want to wind for commands that don't belong to this sequence.
                    if (currentSequenceName != _list[_position].Name)
                        return null;

                    //this command is on the right level return it
                    return _list[_position--];
                }
            
            }
        }
    }
}
