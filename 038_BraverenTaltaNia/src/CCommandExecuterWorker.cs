using System;
using System.Collections.Generic;
using System.Threading;
using Braveren.AppFramework;

namespace Braveren.TaltaNia
{
    public class CCommandExecuterWorker
    {
        #region Implementation
        int _executionThreadId;
        WeakReference _wkExecutionThread = new WeakReference(null);
        object _executionLock = new object();
        AutoResetEvent _isAvailable = new AutoResetEvent(true);
        AutoResetEvent _event;

        ICommandExecuterControl _cmdExecuter;
        CommandExecutionMode _cmdExecModeCue = CommandExecutionMode.Execute;

        void InstallCommandExecuter(CCommandExecuter cmdExecuter)
        {
            _cmdExecuter = cmdExecuter;
        }

        public int executionThreadId { get { return _executionThreadId; } }

        public CCommandExecuterWorker(CCommandExecuter cmdExecuter)
        {
            _event = new AutoResetEvent(false);
            _cmdExecuter = cmdExecuter;
            Thread newThread = new Thread(ThreadStart);
            newThread.IsBackground = true;
            newThread.Start();
            _executionThreadId = newThread.ManagedThreadId;
            _wkExecutionThread.Target = newThread;
        }

        public void WaitForCompletion()
        {
            lock (_executionLock)
            { }
        }

        protected void CueCommand(CCommandInfo commandInfo,
            ExecutionAsyncResult result, AsyncCallback callback,
            CommandProcessedCallback commandProcessed,
            ContextUnlockCallback contextUnlock)
        {
            lock (_cmdExecuter.cueLock)
            {
                _cmdExecuter.commandInfoCue = commandInfo;
                _cmdExecuter.asyncResultCue = result;
                _cmdExecuter.callbackCue = callback;
                _cmdExecuter.commandProcessedCue = commandProcessed;
                _cmdExecuter.contextUnlockCue = contextUnlock;
                _cmdExecModeCue = CommandExecutionMode.Execute;
            }
        }

        void CueCommand(CCommandInfo commandInfo,
            ExecutionAsyncResult result, AsyncCallback callback,
            CommandProcessedCallback commandProcessed,
            ContextUnlockCallback contextUnlock, CommandExecutionMode mode)
        {
            lock (_cmdExecuter.cueLock)
            {
                CueCommand(commandInfo, result, callback, commandProcessed, contextUnlock);
                _cmdExecModeCue = mode;
            }
        }

        protected bool PopCommand()
        {
            lock (_cmdExecuter.cueLock)
            {
                if (_cmdExecuter.commandInfoCue == null)
                {
                    return false;
                }

                _cmdExecuter.commandInfo = _cmdExecuter.commandInfoCue;
                _cmdExecuter.cmdExecMode = _cmdExecModeCue;
                _cmdExecuter.asyncResult = _cmdExecuter.asyncResultCue;
                _cmdExecuter.callback = _cmdExecuter.callbackCue;
                _cmdExecuter.commandProcessed = _cmdExecuter.commandProcessedCue;
                _cmdExecuter.contextUnlock = _cmdExecuter.contextUnlockCue;

                ClearCue();
            }

            return true;
        }

        protected void ClearCue()
        {
            lock (_cmdExecuter.cueLock)
            {
                _cmdExecuter.commandInfoCue = null;
                _cmdExecuter.asyncResultCue = null;
                _cmdExecuter.callbackCue = null;
                _cmdExecuter.commandProcessedCue = null;
                _cmdExecuter.contextUnlockCue = null;
            }
        }

        /// <summary>
        /// Wait until the Thread is signaled, but for a maximum of milliseconds.
        /// </summary>
        /// <returns>True if the thread has been signaled.</returns>
        public bool Wait(int timeoutMiliseconds)
        {
            return _isAvailable.WaitOne(timeoutMiliseconds, true);
        }


        void BaseExecute(CCommandExecuter cmdExecuter, bool async, CCommandInfo commandInfo,
            ExecutionAsyncResult result, AsyncCallback callback,
            CommandProcessedCallback commandProcessed,
            ContextUnlockCallback contextUnlock)
        {
            bool gotLock = false;

            if (cmdExecuter != _cmdExecuter)
            {
                Monitor.Enter(_executionLock);
                gotLock = true;
                InstallCommandExecuter(cmdExecuter);
            }
            else if (!Monitor.TryEnter(_executionLock))
            {
#if TRACE
                DebugLog.Traceln(Users.Commands, Levels.Verbose, "CCommandExecuter ['{0}'] - ExecuteAsync - Execution already locked - cannot enter",
                                                                    _cmdExecuter.name);
#endif
                /* A Lock is already taken - there is a command that is currently being processed.
                 * Depending on the current command's "Simulate" state we take different action here
                 * 
                 * SIMULATE:    If a "Simulate" command is currently being processed, we cannot take the lock.
                 *              We now cue this new "Simulate" command, since there is only ONE cue.
                 *              
                 * NON-SIMULATE: If a NON-"Simulate" command is currently being processed, we cannot take the lock.
                 *              We must now WAIT until the lock has been received, and signal our command
                 *              to be executed afterwards. However, we will never be able to acquire the lock
                 *              if the currently executed command is not yet completed - because the caller
                 *              is awaiting the result of this Execute-call. So we attempt to acquire
                 *              the lock only while the executer can still update its command.
                 *              
                 * */

                if (!commandInfo.Command.Simulate)
                {
                    while (_cmdExecuter.canUpdateCommand)
                    {
#if TRACE
                        DebugLog.Traceln(Users.Commands, Levels.Verbose, "CCommandExecuter ['{0}'] - ExecuteAsync - Non-simulate Command, Waiting for Execution Lock", 
                                                                        _cmdExecuter.name);
#endif

                        if (Monitor.TryEnter(_executionLock))
                        {
                            gotLock = true;
                            break;
                        }

#if TRACE
                        DebugLog.Trace(Users.Commands, Levels.Verbose, "...wait",
                                                                        _cmdExecuter.name);
#endif
                        Thread.Sleep(0);
                   }

                    if (!gotLock)
                    {
#if TRACE
                        DebugLog.Traceln(Users.Commands, Levels.Critical, "CCommandExecuter ['{0}'] - ExecuteAsync - Non-Simulate Command is being executed. Error!",
                                                                            _cmdExecuter.name);
#endif
                        throw new InvalidOperationException("Error(0): Previous non-simulate Command is still being processed! @CommandExecuter ['" + _cmdExecuter.name + "']" + 
                                                                            "\n --> New Command: '" + commandInfo.Command.UniqueName + "'" +
                                                                            "\n --> Current Command: '" + _cmdExecuter.commandInfo.Command.UniqueName + "'");
                    }

#if TRACE
                    DebugLog.Traceln(Users.Commands, Levels.Verbose, "CCommandExecuter ['{0}'] - ExecuteAsync - Received Lock",
                                                                        _cmdExecuter.name);
#endif
                }
                else
                {
#if TRACE
                    DebugLog.Traceln(Users.Commands, Levels.Verbose, "CCommandExecuter ['{0}'] - Cueing Command Completed",
                                                                        _cmdExecuter.name);
#endif

                    CueCommand(commandInfo, result, callback, commandProcessed, contextUnlock);
                    return;
                }
            }
            else
            {
                gotLock = true;
            }

            try
            {
                if (!_cmdExecuter.canUpdateCommand)
                {
                    if (commandInfo.Command.Simulate)
                    {
                        CueCommand(commandInfo, result, callback, commandProcessed, contextUnlock);
                        return;
                    }

                    throw new InvalidOperationException("Error(1): Previous Command is still being processed! @CommandExecuter ['" + _cmdExecuter.name + "']" + 
                                                                        "\n --> New Command: '" + commandInfo.Command.UniqueName + "'" +
                                                                        "\n --> Current Command: '" + _cmdExecuter.commandInfo.Command.UniqueName + "'");
                }

                ClearCue();

                _cmdExecuter.commandInfo = commandInfo;
                _cmdExecuter.cmdExecMode = CommandExecutionMode.Execute;
                _cmdExecuter.asyncResult = result;
                _cmdExecuter.callback = callback;
                _cmdExecuter.commandProcessed = commandProcessed;
                _cmdExecuter.contextUnlock = contextUnlock;

                _cmdExecuter.canUpdateCommand = commandInfo.Command.Simulate;

                if (async)
                {
                    _event.Set();
                }
                else
                {
#if TRACE
                    DebugLog.Traceln(Users.Commands, Levels.Verbose, "CCommandExecuter ['{0}'] - ExecutionThreadStart - Lock received, start Execution. CanUpdateCommand: {1}",
                                                                        _cmdExecuter.name, _cmdExecuter.canUpdateCommand);
#endif

                    if (_cmdExecuter.commandInfo != null)
                    {
                        try
                        {
                            DoExecute();
                        }
                        catch
                        {
                            _cmdExecuter.commandInfo = null;
                            _cmdExecuter.canUpdateCommand = true;
                            throw;
                        }

                        ICommandExecuterEvent notifyEvent = _cmdExecuter as ICommandExecuterEvent;
                        var contextOp = ((ICommandContextOperator)_cmdExecuter.commandInfo.Command).OperationContext;
                        ContextUnlockCallback unlock = _cmdExecuter.commandInfo.Command.Simulate ? null : _cmdExecuter.contextUnlock;
                        WeakEvent<CommandExecutedEventArgs> ev = notifyEvent.commandExecuted;
                        CommandInfo info = _cmdExecuter.commandInfo.Command.CustomCommandInfo;
                        Dictionary<Type,object> attachments = _cmdExecuter.commandInfo.Command.GetAttachments();

                        _cmdExecuter.asyncResult = null;
                        _cmdExecuter.callback = null;
                        _cmdExecuter.commandInfo = null;
                        _cmdExecuter.canUpdateCommand = true;
                        _cmdExecuter.contextUnlock = null;

                        NotifyClient(null, null, ev, info, attachments, unlock);
                    }
                }
            }
            finally
            {
                Monitor.Exit(_executionLock);
            }
        }


        public void ExecuteAsync(CCommandExecuter cmdExecuter, CCommandInfo commandInfo,
                                  ExecutionAsyncResult result, AsyncCallback callback,
                                  CommandProcessedCallback commandProcessed,
                                  ContextUnlockCallback contextUnlock)
        {
            BaseExecute(cmdExecuter, true, commandInfo, result, callback, commandProcessed, contextUnlock);
        }


        public void Execute(CCommandExecuter cmdExecuter, CCommandInfo commandInfo,
                            CommandProcessedCallback commandProcessed,
                            ContextUnlockCallback contextUnlock)
        {
            BaseExecute(cmdExecuter, false, commandInfo, null, null, commandProcessed, contextUnlock);
        }

        public void UndoAsync(CCommandExecuter cmdExecuter, CCommandInfo commandInfo,
                              ExecutionAsyncResult result, AsyncCallback callback,
                              CommandProcessedCallback commandProcessed,
                              ContextUnlockCallback contextUnlock)
        {
            bool gotLock = false;

            if (cmdExecuter != _cmdExecuter)
            {
                Monitor.Enter(_executionLock);
                gotLock = true;
                InstallCommandExecuter(cmdExecuter);
            }
            else if (!Monitor.TryEnter(_executionLock))
            {
#if TRACE
                DebugLog.Traceln(Users.Commands, Levels.Verbose, "CCommandExecuter ['{0}'] - UndoAsync - Execution already locked - cannot enter",
                                                                    _cmdExecuter.name);
#endif
                /* A Lock is already taken - there is a command that is currently being processed.
                 * Depending on the current command's "Simulate" state we take different action here
                 * 
                 * SIMULATE:    If a "Simulate" command is currently being processed, we cannot take the lock.
                 *              We now cue this new "Simulate" command, since there is only ONE cue.
                 *              
                 * NON-SIMULATE: If a NON-"Simulate" command is currently being processed, we cannot take the lock.
                 *              We must now WAIT until the lock has been received, and signal our command
                 *              to be executed afterwards. However, we will never be able to acquire the lock
                 *              if the currently executed command is not yet completed - because the caller
                 *              is awaiting the result of this Execute-call. So we attempt to acquire
                 *              the lock only while the executer can still update its command.
                 *              
                 * */
                if (!commandInfo.Command.Simulate)
                {
                    while (_cmdExecuter.canUpdateCommand)
                    {
#if TRACE
                        DebugLog.Traceln(Users.Commands, Levels.Verbose, "CCommandExecuter ['{0}'] - UndoAsync - Non-simulate Command, Waiting for Execution Lock", 
                                                                        _cmdExecuter.name);
#endif

                        if (Monitor.TryEnter(_executionLock))
                        {
                            gotLock = true;
                            break;
                        }

#if TRACE
                        DebugLog.Trace(Users.Commands, Levels.Verbose, "...wait",
                                                                        _cmdExecuter.name);
#endif
                        Thread.Sleep(0);
                    }
                    if (!gotLock)
                    {
#if TRACE
                        DebugLog.Traceln(Users.Commands, Levels.Critical, "CCommandExecuter ['{0}'] - UndoAsync - Non-Simulate Command is being executed. Error!",
                                                                            _cmdExecuter.name);
#endif
                        throw new InvalidOperationException("Error(0): Previous non-simulate Command is still being processed! @CommandExecuter ['" + _cmdExecuter.name + "']" + 
                                                                            "\n --> New Command: '" + commandInfo.Command.UniqueName + "'" +
                                                                            "\n --> Current Command: '" + _cmdExecuter.commandInfo.Command.UniqueName + "'");
                    }

#if TRACE
                    DebugLog.Traceln(Users.Commands, Levels.Verbose, "CCommandExecuter ['{0}'] - UndoAsync - Received Lock",
                                                                        _cmdExecuter.name);
#endif
                }
                else
                {
#if TRACE
                    DebugLog.Traceln(Users.Commands, Levels.Verbose, "CCommandExecuter ['{0}'] - Cueing Command Completed",
                                                                        _cmdExecuter.name);
#endif
                    CueCommand(commandInfo, result, callback, commandProcessed, contextUnlock, CommandExecutionMode.Undo);
                    return;
                }
            }
            else
            {
                gotLock = true;
            }

            try
            {
                if (!_cmdExecuter.canUpdateCommand)
                {
                    if (commandInfo.Command.Simulate)
                    {
                        CueCommand(commandInfo, result, callback, commandProcessed, contextUnlock, CommandExecutionMode.Undo);
                        return;
                    }

                    throw new InvalidOperationException("Error(1): Previous Command is still being processed! @CommandExecuter ['" + _cmdExecuter.name + "']" + 
                                                                        "\n --> New Command: '" + commandInfo.Command.UniqueName + "'" +
                                                                        "\n --> Current Command: '" + _cmdExecuter.commandInfo.Command.UniqueName + "'");
                }

                ClearCue();

                _cmdExecuter.commandInfo = commandInfo;
                _cmdExecuter.cmdExecMode = CommandExecutionMode.Undo;
                _cmdExecuter.asyncResult = result;
                _cmdExecuter.callback = callback;
                _cmdExecuter.commandProcessed = commandProcessed;
                _cmdExecuter.contextUnlock = contextUnlock;

                _cmdExecuter.canUpdateCommand = commandInfo.Command.Simulate;

                _event.Set();

            }
            finally
            {
                Monitor.Exit(_executionLock);
            }
        }

        public void RedoAsync(CCommandExecuter cmdExecuter, CCommandInfo commandInfo,
                              ExecutionAsyncResult result, AsyncCallback callback,
                              CommandProcessedCallback commandProcessed,
                              ContextUnlockCallback contextUnlock)
        {
            bool gotLock = false;

            if (cmdExecuter != _cmdExecuter)
            {
                Monitor.Enter(_executionLock);
                gotLock = true;
                InstallCommandExecuter(cmdExecuter);
            }
            else if (!Monitor.TryEnter(_executionLock))
            {
#if TRACE
                DebugLog.Traceln(Users.Commands, Levels.Verbose, "CCommandExecuter ['{0}'] - RedoAsync - Execution already locked - cannot enter", _cmdExecuter.name);
#endif
                /* A Lock is already taken - there is a command that is currently being processed.
                 * Depending on the current command's "Simulate" state we take different action here
                 * 
                 * SIMULATE:    If a "Simulate" command is currently being processed, we cannot take the lock.
                 *              We now cue this new "Simulate" command, since there is only ONE cue.
                 *              
                 * NON-SIMULATE: If a NON-"Simulate" command is currently being processed, we cannot take the lock.
                 *              We must now WAIT until the lock has been received, and signal our command
                 *              to be executed afterwards. However, we will never be able to acquire the lock
                 *              if the currently executed command is not yet completed - because the caller
                 *              is awaiting the result of this Execute-call. So we attempt to acquire
                 *              the lock only while the executer can still update its command.
                 *              
                 * */
                if (!commandInfo.Command.Simulate)
                {
                    while (_cmdExecuter.canUpdateCommand)
                    {
#if TRACE
                        DebugLog.Traceln(Users.Commands, Levels.Verbose, "CCommandExecuter ['{0}'] - RedoAsync - Non-simulate Command, Waiting for Execution Lock",
                                                                        _cmdExecuter.name);
#endif

                        if (Monitor.TryEnter(_executionLock))
                        {
                            gotLock = true;
                            break;
                        }

#if TRACE
                        DebugLog.Trace(Users.Commands, Levels.Verbose, "...wait", _cmdExecuter.name);
#endif
                        Thread.Sleep(0);
                    }

                    if (!gotLock)
                    {
#if TRACE
                        DebugLog.Traceln(Users.Commands, Levels.Critical, "CCommandExecuter ['{0}'] - RedoAsync - Non-Simulate Command is being executed. Error!",
                                                                            _cmdExecuter.name);
#endif
                        throw new InvalidOperationException("Error(0): Previous non-simulate Command is still being processed! @CommandExecuter ['" + _cmdExecuter.name + "']" + 
                                                                            "\n --> New Command: '" + commandInfo.Command.UniqueName + "'" +
                                                                            "\n --> Current Command: '" + _cmdExecuter.commandInfo.Command.UniqueName + "'");
                    }

#if TRACE
                    DebugLog.Traceln(Users.Commands, Levels.Verbose, "CCommandExecuter ['{0}'] - RedoAsync - Received Lock",
                                                                        _cmdExecuter.name);
#endif
                }
                else
                {
#if TRACE
                    DebugLog.Traceln(Users.Commands, Levels.Verbose, "CCommandExecuter ['{0}'] - Cueing Command Completed",
                                                                        _cmdExecuter.name);
#endif
                    CueCommand(commandInfo, result, callback, commandProcessed, contextUnlock, CommandExecutionMode.Redo);
                    return;
                }
            }
            else
            {
                gotLock = true;
            }

            try
            {
                if (!_cmdExecuter.canUpdateCommand)
                {
                    if (commandInfo.Command.Simulate)
                    {
                        CueCommand(commandInfo, result, callback, commandProcessed, contextUnlock, CommandExecutionMode.Redo);
                        return;
                    }

                    throw new InvalidOperationException("Error(1): Previous Command is still being processed! @CommandExecuter ['" + _cmdExecuter.name + "']" + 
                                                                        "\n --> New Command: '" + commandInfo.Command.UniqueName + "'" +
                                                                        "\n --> Current Command: '" + _cmdExecuter.commandInfo.Command.UniqueName + "'");
                }

                ClearCue();

                _cmdExecuter.commandInfo = commandInfo;
                _cmdExecuter.cmdExecMode = CommandExecutionMode.Redo;
                _cmdExecuter.asyncResult = result;
                _cmdExecuter.callback = callback;
                _cmdExecuter.commandProcessed = commandProcessed;
                _cmdExecuter.contextUnlock = contextUnlock;

                _cmdExecuter.canUpdateCommand = commandInfo.Command.Simulate;

                _event.Set();

            }
            finally
            {
                Monitor.Exit(_executionLock);
            }
        }



        #endregion

        #region ICommandExecuter Members

        public int ExecutionThreadId { get { return _executionThreadId; } }

        void OnCommandProgress(object sender, CommandExecutionProgressedEventArgs e)
        {
            OnCommandProgress(e.Progress);
        }

        protected virtual void OnCommandProgress(double progress)
        {
            WeakEvent<CommandExecutionProgressedEventArgs> ev = (_cmdExecuter as ICommandExecuterEvent).commandExecutionProgressed;

            if (ev != null)
            {
                ev.Raise(this, new CCommandExecutionProgressedEventArgs(progress,
                                                                        _cmdExecuter.commandInfo.Command.CustomCommandInfo,
                                                                        _cmdExecuter.commandInfo.Command.GetAttachments()));
            }
        }

        protected virtual void OnCommandExecuting()
        {
            WeakEvent<CommandExecutingEventArgs> ev = (_cmdExecuter as ICommandExecuterEvent).commandExecuting;

            if (ev != null)
            {
                CCommandExecutingEventArgs executingArgs = new CCommandExecutingEventArgs(_cmdExecuter.commandInfo.Command.CustomCommandInfo,
                                                                                          _cmdExecuter.commandInfo.Command.GetAttachments());
                ev.Raise(this, executingArgs);
            }
        }

        bool DoExecute()
        {
            double startTime = GBTools.GetTime();

            OnCommandExecuting();

            bool providesProgress = _cmdExecuter.commandInfo.Command.ProvidesProgress;
            if (providesProgress)
            {
                _cmdExecuter.commandInfo.Command.Progress += OnCommandProgress;
            }

#if TRACE
            DebugLog.Traceln(Users.Martin, Levels.Verbose, "CCommandExecuter ['{0}'] - Executing Command: {1}, isSub = {2}, isSimulate = {3}",
                                                            _cmdExecuter.name, _cmdExecuter.commandInfo.Command.UniqueName,
                                                            _cmdExecuter.commandInfo.Command.SubCommand, _cmdExecuter.commandInfo.Command.Simulate);
#endif

            string mode = " Do";
            switch (_cmdExecuter.cmdExecMode)
            {
                case CommandExecutionMode.Undo:
                    mode = " Undo";
                    break;
                case CommandExecutionMode.Redo:
                    mode = " Redo";
                    break;
            }
            CommandDump.WriteCommand(_cmdExecuter.commandInfo.Command.UniqueName + mode);

#if TRACE
            DebugLog.Trace(Users.Commands, Levels.Verbose, "CCommandExecuter ['{0}'] - DoExecute - Prologue...", _cmdExecuter.name);
#endif
            _cmdExecuter.commandInfo.Command.Prologue();
#if TRACE
            DebugLog.Traceln(Users.Commands, Levels.Verbose, "CCommandExecuter ['{0}'] - DoExecute - ...Done", _cmdExecuter.name);
            DebugLog.Trace(Users.Commands, Levels.Verbose, "CCommandExecuter ['{0}'] - DoExecute - Do...", _cmdExecuter.name);
#endif

            switch (_cmdExecuter.cmdExecMode)
            {
                case CommandExecutionMode.Undo:
                    _cmdExecuter.commandInfo.Command.Undo();
                    break;
                case CommandExecutionMode.Redo:
                    _cmdExecuter.commandInfo.Command.Redo();
                    break;
                default:
                    _cmdExecuter.commandInfo.Command.Do();
                    break;
            }

#if TRACE
            DebugLog.Traceln(Users.Commands, Levels.Verbose, "CCommandExecuter ['{0}'] - DoExecute - ...Done", _cmdExecuter.name);
            DebugLog.Trace(Users.Commands, Levels.Verbose, "CCommandExecuter ['{0}'] - DoExecute - Epilogue...", _cmdExecuter.name);
#endif
            _cmdExecuter.commandInfo.Command.Epilogue();
#if TRACE
            DebugLog.Traceln(Users.Commands, Levels.Verbose, "CCommandExecuter ['{0}'] - DoExecute - ...Done", _cmdExecuter.name);
#endif

            if (_cmdExecuter.commandProcessed != null)
            {
                _cmdExecuter.commandProcessed(_cmdExecuter.commandInfo);
                _cmdExecuter.commandProcessed = null;
            }

            if (!providesProgress)
            {
                OnCommandProgress(1.0);
            }
            else
            {
                _cmdExecuter.commandInfo.Command.Progress -= OnCommandProgress;
            }

#if TRACE
            DebugLog.Traceln(Users.Commands, Levels.Verbose, "CCommandExecuter ['{0}'] - DoExecute - OnExecuted...", _cmdExecuter.name);
            DebugLog.Traceln(Users.Commands, Levels.Verbose, "CCommandExecuter ['{0}'] - DoExecute - ...Done", _cmdExecuter.name);
            DebugLog.Traceln(Users.Commands, Levels.Track, "CCommandSequence ['{0}'] - EXECUTED: ExecuteAsync, Success: {1} Simulate: {2} Class: {3} UName: {4} Name: {5} ",
                                                            _cmdExecuter.name, _cmdExecuter.commandInfo.Command.QuerySuccess(),
                                                            _cmdExecuter.commandInfo.Command.Simulate, _cmdExecuter.commandInfo.Command.GetType().FullName,
                                                            _cmdExecuter.commandInfo.Command.UniqueName, ((ICommand)_cmdExecuter.commandInfo.Command).Name);
#endif

            double endTime = GBTools.GetTime();
            double elapsed = endTime - _cmdExecuter.commandInfo.Command.TriggerTime;
            if (elapsed > 20.0)
            {
#if TRACE
                DebugLog.Trace(DebugUser.Perf.Misc.Commands, "{0,3} ms ({1,3} +{2,3} sched+exec) for Command: {3}\n",
                                                            (int)elapsed, (int)(startTime - _cmdExecuter.commandInfo.Command.TriggerTime),
                                                            (int)(endTime - startTime), _cmdExecuter.commandInfo.Command.UniqueName);
#endif
            }

            return true;
        }

        ICommandControl DuplicateCommand(ICommandControl cmd)
        {
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();

            try
            {
                formatter.Serialize(ms, cmd);
            }
            catch (System.Runtime.Serialization.SerializationException e)
            {
#if TRACE
                DebugLog.Traceln(Users.Commands, Levels.Critical, "CCommandSequence ['{0}'] - DuplicateCommand - SERIALIZATION EXCEPTION while serializing. Message: {1}",
                                                                  _cmdExecuter.name, e.Message);
#endif
                throw;
            }
            catch (Exception e)
            {
#if TRACE
                DebugLog.Traceln(Users.Commands, Levels.Critical, "CCommandSequence ['{0}'] - DuplicateCommand - EXCEPTION while serializing. Message: {1}",
                                                                  _cmdExecuter.name, e.Message);
#endif
                throw;
            }

            ICommandControl clonedCommand;
            try
            {
                ms.Seek(0, System.IO.SeekOrigin.Begin);
                clonedCommand = (ICommandControl)formatter.Deserialize(ms);
            }
            catch (InvalidCastException ex)
            {
                DebugLog.Traceln(Users.Commands, Levels.Critical, String.Format("CommandSequence {0} - Could not deserialize Command - MSG: {1}",
                                                                                _cmdExecuter.name, ex.Message));
                return null;
            }
            catch (System.Runtime.Serialization.SerializationException ex)
            {
                DebugLog.Traceln(Users.Commands, Levels.Critical, String.Format("CommandSequence {0} - Could not deserialize Command - MSG: {1}",
                                                                                _cmdExecuter.name, ex.Message));
                return null;
            }

            return clonedCommand;
        }

        void NotifyClient(ExecutionAsyncResult asyncResult, AsyncCallback callback,
                          WeakEvent<CommandExecutedEventArgs> ev, CommandInfo info, Dictionary<Type, Object> attachments,
                          ContextUnlockCallback contextUnlock)
        {
            if (contextUnlock != null)
            {
                contextUnlock();
                contextUnlock = null;
            }

            if (ev != null)
            {
                CCommandExecutedEventArgs executedArgs = new CCommandExecutedEventArgs(true, info, attachments);
#if TRACE
                DebugLog.Traceln(Users.Commands, Levels.Verbose, "CCommandExecuter ['{0}'] - Raise CommandExecutedEvent...", _cmdExecuter.name);
#endif
                ev.Raise(this, executedArgs);
#if TRACE
                DebugLog.Traceln(Users.Commands, Levels.Verbose, "CCommandExecuter ['{0}'] - Raise CommandExecutedEvent Done", _cmdExecuter.name);
#endif
            }

            if (asyncResult != null)
            {
                asyncResult.SetCompleted();
            }

            if (callback != null)
            {
#if TRACE
                DebugLog.Traceln(Users.Commands, Levels.Verbose, "CCommandExecuter ['{0}'] - Callback Completed...", _cmdExecuter.name);
#endif
                callback(asyncResult);
#if TRACE
                DebugLog.Traceln(Users.Commands, Levels.Verbose, "CCommandExecuter ['{0}'] - Callback Completed Done.", _cmdExecuter.name);
#endif
                callback = null;
            }

#if TRACE
            DebugLog.Traceln(Users.Commands, Levels.Verbose, "CCommandExecuter ['{0}'] - Event/Callback and Execution completed.", _cmdExecuter.name);
#endif
        }

        void ThreadStart()
        {
            while (true)
            {
#if TRACE
                DebugLog.Traceln(Users.Commands, Levels.Verbose, "CCommandExecuter ['{0}'] - ExecutionThreadStart - Waiting for event...",
                                                                    _cmdExecuter.name);
#endif
                _event.WaitOne();

#if TRACE
                DebugLog.Traceln(Users.Commands, Levels.Verbose, "CCommandExecuter ['{0}'] - ExecutionThreadStart - Event Signalled. CanUpdateCommand: {1}",
                                                                    _cmdExecuter.name, _cmdExecuter.canUpdateCommand);
#endif

                Monitor.Enter(_executionLock);
                bool lockHeld = true;

                try
                {
#if TRACE
                    DebugLog.Traceln(Users.Commands, Levels.Verbose, "CCommandExecuter ['{0}'] - ExecutionThreadStart - Lock received, start Execution. CanUpdateCommand: {1}",
                                                                        _cmdExecuter.name, _cmdExecuter.canUpdateCommand);
#endif

                    if (_cmdExecuter.commandInfo != null)
                    {
                        _cmdExecuter.commandInfo = new CCommandInfo(_cmdExecuter.commandInfo.Level, _cmdExecuter.commandInfo.Name,
                                                                        DuplicateCommand(_cmdExecuter.commandInfo.Command));

                        DoExecute();
                        ExecutionAsyncResult asyncResult = _cmdExecuter.asyncResult;
                        AsyncCallback callback = _cmdExecuter.callback;
                        var contextOp = ((ICommandContextOperator)_cmdExecuter.commandInfo.Command).OperationContext;
                        ContextUnlockCallback unlock = _cmdExecuter.commandInfo.Command.Simulate ? null : _cmdExecuter.contextUnlock;
                        WeakEvent<CommandExecutedEventArgs> ev = (_cmdExecuter as ICommandExecuterEvent).commandExecuted;
                        CommandInfo info = _cmdExecuter.commandInfo.Command.CustomCommandInfo;
                        Dictionary<Type, Object> attachments = _cmdExecuter.commandInfo.Command.GetAttachments();

                        _cmdExecuter.asyncResult = null;
                        _cmdExecuter.callback = null;
                        _cmdExecuter.commandInfo = null;
                        _cmdExecuter.canUpdateCommand = true;
                        _cmdExecuter.contextUnlock = null;

                        Monitor.Exit(_executionLock);
                        lockHeld = false;

                        NotifyClient(asyncResult, callback, ev, info, attachments, unlock);

                        callback = null;

#if TRACE
                        DebugLog.Traceln(Users.Commands, Levels.Verbose, "CCommandExecuter ['{0}'] - Checking Cue...",
                                                                            _cmdExecuter.name);
#endif
                        if (!Monitor.TryEnter(_executionLock))
                            continue;
                    }

                    try
                    {
                        // check Cue...
                        bool execute = PopCommand();

                        if (execute)
                        {
#if TRACE
                            DebugLog.Traceln(Users.Commands, Levels.Verbose, "CCommandExecuter ['{0}'] - Popping from Cue. Command: '" + _cmdExecuter.commandInfo.Command.UniqueName + "'",
                                                                                _cmdExecuter.name);
#endif
                            _event.Set();
                        }
                        else
                        {
#if TRACE
                            DebugLog.Traceln(Users.Commands, Levels.Verbose, "CCommandExecuter ['{0}'] - No Command in Cue.",
                                                                           _cmdExecuter.name);
#endif
                        }
                    }
                    catch (Exception e)
                    {
#if TRACE
                        DebugLog.Traceln(Users.Commands, Levels.Critical, "CCommandSequence ['{0}'] - ThreadStart - EXCEPTION while peeking Command cue. Message: {1}",
                                                                          _cmdExecuter.name, e.Message);
#endif
                    }
                    finally
                    {
                        Monitor.Exit(_executionLock);
                        _isAvailable.Set();
                    }
                }
                catch (Exception e)
                {
#if TRACE
                    DebugLog.Traceln(Users.Commands, Levels.Critical, "CCommandSequence ['{0}'] - ThreadStart - EXCEPTION during command execution. Message: {1}",
                                                                      _cmdExecuter.name, e.Message);
#endif
                    if (lockHeld)
                        Monitor.Exit(_executionLock);

                    if (_cmdExecuter.asyncResult != null)
                    {
                        _cmdExecuter.asyncResult.SetCompleted();
                    }

                    ExecutionAsyncResult failedResult = _cmdExecuter.asyncResult;
                    AsyncCallback failedCallback = _cmdExecuter.callback;
                    ContextUnlockCallback failedUnlock = (_cmdExecuter.commandInfo != null && _cmdExecuter.commandInfo.Command != null &&
                                                          !_cmdExecuter.commandInfo.Command.Simulate) ? _cmdExecuter.contextUnlock : null;

                    _cmdExecuter.asyncResult = null;
                    _cmdExecuter.callback = null;
                    _cmdExecuter.commandInfo = null;
                    _cmdExecuter.canUpdateCommand = true;
                    _cmdExecuter.contextUnlock = null;

                    if (failedUnlock != null)
                    {
                        failedUnlock();
                    }

                    if (failedCallback != null)
                    {
                        failedCallback(failedResult);
                    }

                    _isAvailable.Set();
                }
            }
        }

        #endregion
    }
}
