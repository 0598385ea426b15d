/*
 * Base model that owns one command sequence, hooks its own overridable executing, executed and
 * progress handlers to that sequence, and pushes the same sequence down to nested models that hold
 * one. The walk down stops at nested editor models. Commands are built through a registry that is
 * fetched on first use. They run through ExecuteCommand, which checks CanDo and then either runs
 * the command synchronously or starts an asynchronous simulation, tracking simulation mode so it
 * can be cancelled. Setting the sequence to null in Shutdown unhooks the handlers and clears the
 * sequence from nested holders.
 */
using System;
using Braveren.AppFramework;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;


namespace Braveren.RenroTia.ElromexTools
{
    public abstract class CommandEnabledModel : Model, ICommandEnabledModel
    {
        private ICommandSequence _commandSequence;
        
        public virtual ICommandSequence CommandSequence
        {
            get => _commandSequence;
            // Unhooking the old sequence before storing the new one keeps a replaced sequence from
            // still calling this model's handlers. Assigning the same sequence twice unhooks and
            // rehooks it, so each handler stays subscribed exactly once.
            set
            {
                if (_commandSequence != null)
                {
                    _commandSequence.CommandExecuting -= OnCommandExecuting;
                    _commandSequence.CommandExecuted -= OnCommandExecuted;
                    _commandSequence.CommandExecutionProgressed -= OnCommandProgress;
                }

                _commandSequence = value;
                if (_commandSequence != null)
                {
                    _commandSequence.CommandExecuting += OnCommandExecuting;
                    _commandSequence.CommandExecuted += OnCommandExecuted;
                    _commandSequence.CommandExecutionProgressed += OnCommandProgress;
                }

                // Propagation runs even when the value is null, so nested holders are cleared
                // along with this model.
                UpdateNestedCommandSequences(this);
                OnPropertyChanged(nameof(CommandSequence));
            }
        }

        /// <summary>
        /// Cached on the first CreateCommand call and reused for every later one.
        /// </summary>
        private ICommandRegistry _cmdReg;
        public T CreateCommand<T>() where T : class, ICommand
        {
            if (_cmdReg == null)
            {
                _cmdReg = PublicInterface.Get<ICommandRegistry>();
            }

            return _cmdReg.CreateCommand<T>();
        }

        /// <summary>
        /// Set by each run that gets past CanDo (true for simulate, false otherwise), and cleared
        /// by CancelSimulation.
        /// </summary>
        protected bool IsSimulationMode { get; private set; }

        /// <summary>
        /// Returns false with no sequence. With testOnly it only reports CanDo. If CanDo fails
        /// during a simulate request while a simulation is running, the running simulation is
        /// cancelled before returning false. Otherwise it returns true unless running the command
        /// throws.
        /// </summary>
        protected bool ExecuteCommand(ICommand command, bool simulate = false, bool testOnly = false)
        {
            if (CommandSequence == null)
            {
                return false;
            }

            var canExecute = command.CanDo();
            if (testOnly == true) return canExecute;

            if (!canExecute)
            {
                if (simulate)
                {
                    if (IsSimulationMode)
                    {
                        CancelSimulation();
                    }
                }

                return false;
            }

            // Both the command and the model record the mode before running, so a normal run after
            // a preview leaves IsSimulationMode false.
            command.Simulate = simulate;
            IsSimulationMode = simulate;

            try
            {
                if (simulate)
                {
                    // The simulated run goes through ExecuteAsync without waiting on it here, so
                    // the returned value only says the call itself did not throw.
                    CommandSequence.ExecuteAsync(command);
                }
                else
                {
                    CommandSequence.Execute(command);
                }
            }
            catch (Exception e)
            {
                // The exception is logged and reported as a false result instead of being
                // rethrown.
                DebugLog.Trace(DebugUser.Af.Default.Warning, "Exception '{0}' while executing command: CommandName={1}", e.Message, command.Name);
                canExecute = false;
            }


            return canExecute;
        }

        protected void CancelSimulation()
        {
            // The flag is cleared before the sequence is told to cancel, and nothing happens when
            // no simulation is active.
            if (IsSimulationMode == true)
            {
                IsSimulationMode = false;
                CommandSequence.CancelSimulation();
            }
        }

        /// <summary>
        /// Recurses through nested models. Editors are skipped along with everything beneath them,
        /// and only holders are descended into. A holder gets this model's own sequence and is
        /// recursed into only when it does not already hold it, which stops repeated walks over
        /// parts of the tree that are already set.
        /// </summary>
        protected virtual void UpdateNestedCommandSequences(IModel root)
        {
            foreach (var nestedModel in root.NestedModels)
            {
                if (nestedModel is IEditorModel)
                    continue;

                if (nestedModel is ICommandSequenceHolder)
                {
                    if ((nestedModel as ICommandSequenceHolder).CommandSequence != _commandSequence)
                    {
                        (nestedModel as ICommandSequenceHolder).CommandSequence = _commandSequence;
                        UpdateNestedCommandSequences(nestedModel);
                    }
                }
            }
        }

        public override void NotifyNestedModelAdded(IModel model)
        {
            base.NotifyNestedModelAdded(model);

            if (model is ICommandSequenceHolder)
            {
                // FindRootEditor starts at the added model itself. For example, if the added model
                // is itself an editor, the nearest editor is that model, not this one, so it keeps
                // its own sequence.
                if (this == FindRootEditor(model) && (model as ICommandSequenceHolder).CommandSequence != CommandSequence)
                {
                    (model as ICommandSequenceHolder).CommandSequence = CommandSequence;
                    UpdateNestedCommandSequences(model);
                }
            }
        }

        public static IEditorModel FindRootEditor(IModel model)
        {
            // Returns the nearest editor at or above the model, not the topmost one, or null when
            // the chain has none.
            for (IModel parent = model; parent != null; parent = parent.ParentModel)
            {
                if (parent is IEditorModel)
                {
                    return parent as IEditorModel;
                }
            }

            return null;
        }

        public override bool Shutdown()
        {
            base.Shutdown();

            // Setting null goes through the property setter, which unhooks the handlers and clears
            // nested holders.
            CommandSequence = null;

            return true;
        }

        /// <summary>
        /// Empty hooks for subclasses. They are called only while a sequence is assigned and
        /// subscribed.
        /// </summary>
        protected virtual void OnCommandExecuting(object sender, CommandExecutingEventArgs e)
        {
        }

        protected virtual void OnCommandExecuted(object sender, CommandExecutedEventArgs e)
        {
        }

        protected virtual void OnCommandProgress(object sender, CommandExecutionProgressedEventArgs e)
        {
        }
    }
}
