/*
 * Drives a command sequence from the command sequence manager with SetValueCommand, whose one
 * effect is the static Document. The tests cover do, undo and redo, error handling, sub-sequences,
 * background runs and the registry's checks. The constructor runs the sequence assembly's
 * registration, which publishes the registry and the manager. It then registers SetValueCommand,
 * creates a fresh sequence and resets Document to 0. Document is static and the services are
 * shared, so the class sits in the "Command sequence manager" collection, whose classes xUnit does
 * not run in parallel.
 */
extern alias CommandSequence;
using System;
using System.Collections.Generic;
using System.Threading;
using Braveren.AppFramework;
using Braveren.TaltaNia;
using Xunit;

namespace Tests.Commands
{
    [Collection("Command sequence manager")]
    public class CommandSequenceTests
    {
        readonly ICommandRegistry _registry;
        readonly ICommandSequence _sequence;

        public CommandSequenceTests()
        {
            // Joined to the program as the ExtenderManager does it: the registration publishes both services.
            new CommandSequence::Braveren.TaltaNia.Registration().Init();
            _registry = PublicInterface.Get<ICommandRegistry>();
            _registry.RegisterCommandClass(typeof(SetValueCommand));
            _sequence = PublicInterface.Get<ICommandSequenceManager>().CreateCommandSequence("Tests");
            SetValueCommand.Document = 0;
        }

        /// <summary>
        /// Builds a SetValueCommand through the registry by its interface. A null value leaves it
        /// uninitialised, so its CanDo returns false.
        /// </summary>
        ISetValueCommand Create(int? value)
        {
            ISetValueCommand cmd = _registry.CreateCommand<ISetValueCommand>();
            if (value.HasValue)
                cmd.Value = value.Value;
            return cmd;
        }

        [Fact]
        public void CommandsRunAreUndoneAndRedoneInOrder()
        {
            var executed = new List<ICommandInfo>();
            // CustomCommandInfo is collected so the test can check which type the sequence records
            // for each executed command.
            _sequence.CommandExecuted += (s, e) => executed.Add(e.CustomCommandInfo);

            ISetValueCommand first = Create(5);
            Assert.True(first.CanDo());
            _sequence.Execute(first);
            _sequence.Execute(Create(7));
            Assert.Equal(7, SetValueCommand.Document);
            Assert.Equal(2u, _sequence.UndoCount);
            Assert.Equal(typeof(ISetValueCommand), executed[0].CommandType);

            // Wind(-1) undoes one step, taking Document from 7 back to 5 and then to 0. Both steps
            // move to the redo side.
            Assert.True(_sequence.Wind(-1));
            Assert.Equal(5, SetValueCommand.Document);
            Assert.True(_sequence.Wind(-1));
            Assert.Equal(0, SetValueCommand.Document);
            Assert.Equal(2u, _sequence.RedoCount);

            // Wind(1) redoes the first step, giving 5 again, with one step still left to redo.
            Assert.True(_sequence.Wind(1));
            Assert.Equal(5, SetValueCommand.Document);
            // A new command drops the steps that could still be redone.
            _sequence.Execute(Create(9));
            Assert.Equal(0u, _sequence.RedoCount);
            // The two undo steps are the redone step and the new one.
            Assert.Equal(2u, _sequence.UndoCount);
        }

        [Fact]
        public void FailedCommandLeavesNoStepAndReachesTheErrorHandler()
        {
            // An empty sequence has nothing to undo, so Wind fails and QueryWindInfo gives null.
            Assert.False(_sequence.Wind(-1));
            Assert.Null(_sequence.QueryWindInfo(-1));

            var handler = new ErrorHandler();
            // With HandleCommandErrors set, executing the uninitialised command reaches the
            // registered handler once, and Execute returns without recording a step.
            _sequence.HandleCommandErrors = true;
            _sequence.RegisterErrorHandler(handler);
            ISetValueCommand uninitialised = Create(null);
            Assert.False(uninitialised.CanDo());
            _sequence.Execute(uninitialised);

            Assert.Equal(0, SetValueCommand.Document);
            Assert.Equal(0u, _sequence.UndoCount);
            Assert.Equal(1, handler.Calls);
        }

        [Fact]
        public void SubSequenceStepIsOneStepOfItsParent()
        {
            // The sub-sequence raises its own executing and executed events for each command. Its
            // commands are recorded in the parent as one step, so two commands give the parent an
            // UndoCount of 1.
            ICommandSequence sub = _sequence.CreateCommandSubSequence("Sub");
            int executing = 0, executed = 0;
            sub.CommandExecuting += (s, e) => executing++;
            sub.CommandExecuted += (s, e) => executed++;

            sub.Execute(Create(3));
            sub.Execute(Create(4));
            Assert.Equal(2, executing);
            Assert.Equal(2, executed);
            Assert.Equal(1u, _sequence.UndoCount);

            // Undoing that one parent step takes Document from 4 back to 0 and empties the
            // sub-sequence.
            Assert.True(_sequence.Wind(-1));
            Assert.Equal(0, SetValueCommand.Document);
            Assert.Equal(0u, sub.UndoCount);
        }

        [Fact]
        public void ACommandThatThrowsLeavesTheSequenceFreeForTheNext()
        {
            // ThrowingCommand's exception reaches the caller of Execute. The next command must
            // still run and be the one recorded step.
            Assert.Throws<NotSupportedException>(() => _sequence.Execute(new ThrowingCommand()));

            _sequence.Execute(Create(7));
            Assert.Equal(7, SetValueCommand.Document);
            Assert.Equal(1u, _sequence.UndoCount);
        }

        [Fact]
        public void ABackgroundCommandThatThrowsStillCallsBackAndStaysCompleted()
        {
            var calledBack = new ManualResetEvent(false);
            // The command runs in the background. Its exception does not stop the callback from
            // being called.
            IAsyncResult result = _sequence.ExecuteAsync(new ThrowingCommand(), r => calledBack.Set(), null);

            Assert.True(calledBack.WaitOne(5000));
            // Every wait sees the completion, not only the first one.
            Assert.True(result.AsyncWaitHandle.WaitOne(5000));
            Assert.True(result.AsyncWaitHandle.WaitOne(5000));
        }

        [Fact]
        public void ASimulatedUndoCuedBehindAnotherSimulationRunsAsUndo()
        {
            // The events are static, so they are reset before use in case they were left set by an
            // earlier run.
            BlockingCommand.Started.Reset();
            BlockingCommand.Release.Reset();
            // The blocking command sets Started and then holds the executer until Release is set,
            // so the undo cued next has to wait behind it.
            var running = new BlockingCommand { Simulate = true };
            running.Value = 5;
            _sequence.ExecuteAsync(running, null, null);
            Assert.True(BlockingCommand.Started.WaitOne(5000));

            // While the first simulation runs, the undo waits in the executer's cue.
            ISetValueCommand cued = Create(9);
            cued.Simulate = true;
            // UndoAsync is reached through the concrete class of the sequence assembly, named
            // through the extern alias.
            var sequence = (CommandSequence::Braveren.TaltaNia.CCommandSequence)_sequence;
            // The info carries the cued command, which has never run, so its saved old value is
            // still 0.
            IAsyncResult result = sequence.UndoAsync(new CommandSequence::Braveren.TaltaNia.CCommandInfo(0, "Tests", (ICommandControl)cued), null, null);
            // Release lets the blocking command finish and set Document to 5 before the undo
            // writes 0.
            BlockingCommand.Release.Set();

            Assert.True(result.AsyncWaitHandle.WaitOne(5000));
            // Undo restores the old value the cued command holds (0); Do would have set 9.
            Assert.Equal(0, SetValueCommand.Document);
        }

        [Fact]
        public void RegistryRefusesWhatItCannotRecordAndForgetsUnregisteredClasses()
        {
            // Undo keeps commands serialized, so a class that cannot be serialized is refused.
            Assert.Throws<ArgumentException>(() => _registry.RegisterCommandClass(typeof(NotSerializableCommand)));
            // After unregistering, CreateCommand for the interface gives null.
            Assert.True(_registry.UnRegisterCommandClass(typeof(SetValueCommand)));
            Assert.Null(_registry.CreateCommand<ISetValueCommand>());
        }

        /// <summary>
        /// SerializableAttribute is not inherited, so this subclass is not serializable and the
        /// registry refuses it.
        /// </summary>
        class NotSerializableCommand : SetValueCommand
        {
        }

        /// <summary>
        /// The attribute is repeated because subclasses do not inherit it, and the registry needs
        /// the class to be serializable.
        /// </summary>
        [Serializable]
        class BlockingCommand : SetValueCommand
        {
            /// <summary>
            /// Static, so the test can wait on these handles without holding the instance the
            /// sequence runs.
            /// </summary>
            public static readonly ManualResetEvent Started = new ManualResetEvent(false);
            public static readonly ManualResetEvent Release = new ManualResetEvent(false);

            public override void Do()
            {
                Started.Set();
                // The wait is capped at 5 seconds, so a Release that is never set cannot hang the
                // test.
                Release.WaitOne(5000);
                base.Do();
            }
        }

        [Serializable]
        class ThrowingCommand : SetValueCommand
        {
            public override void Do()
            {
                throw new NotSupportedException("The engine refused the edit.");
            }
        }

        /// <summary>
        /// Counts each error it is given and returns true from Process.
        /// </summary>
        class ErrorHandler : ICommandErrorHandler
        {
            public int Calls;

            public string Description { get { return "Test"; } }

            public bool Process(ICommandError error)
            {
                Calls++;
                return true;
            }
        }
    }
}
