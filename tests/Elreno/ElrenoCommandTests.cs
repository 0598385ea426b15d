/*
 * Each test instance runs the registration of the aliased command sequence assembly, registers
 * three command classes by name, and opens a command sequence. Commands are created from the
 * registry by interface and point at native tiles that Source creates in the engine's document
 * store. The tests check Volume through those pointers after executing, winding, CanDo and
 * sub-sequences. A static counter gives every instance its own document number, so tiles from
 * different tests do not share a document.
 */
extern alias CommandSequence;
using System;
using Braveren.AppFramework;
using Braveren.TaltaNia;
using vfcore;
using Xunit;

namespace Tests.Elreno
{
    /// <summary>
    /// The edit commands of S_iaf_NGEBase, asked for by interface from the registry and run through
    /// the command sequence manager against the engine's document store.
    /// </summary>
    public unsafe class ElrenoCommandTests
    {
        /// <summary>
        /// The counter is shared by all instances and bumped before use, so the first document is
        /// 101.
        /// </summary>
        static uint _nextDoc = 100;

        readonly ICommandRegistry _registry;
        readonly ICommandSequence _sequence;
        readonly uint _doc;

        public ElrenoCommandTests()
        {
            // Init must run before the PublicInterface lookups below, which return the registry
            // and the sequence manager.
            new CommandSequence::Braveren.TaltaNia.Registration().Init();
            _registry = PublicInterface.Get<ICommandRegistry>();
            // GetType(name, true) throws if a class is missing from the assembly that holds NGID,
            // so a wrong name fails the constructor and not a later step.
            foreach (string name in new[] { "Braveren.ElrenoServices.SourceSetVolumeCommand", "CClipSpeedSetSpeedCommand", "CDVDBucketAnchorSetCommand" })
                _registry.RegisterCommandClass(typeof(NGID).Assembly.GetType(name, true));
            _sequence = PublicInterface.Get<ICommandSequenceManager>().CreateCommandSequence("Elreno");
            _doc = ++_nextDoc;
        }

        NGID Id(uint element) => ObjectIds.Of(_doc, element);

        TileRef* Source(uint element)
        {
            // The tile's Volume starts at 0.0, which the tests use as the state before any
            // command.
            return (TileRef*)NativeDocumentStore.Create(_doc, new[] { element });
        }

        ISourceSetVolumeCommand SetVolume(uint source, double? volume)
        {
            ISourceSetVolumeCommand cmd = _registry.CreateCommand<ISourceSetVolumeCommand>();
            cmd.SourceId = Id(source);
            // When the volume is null, Volume is never set, and the command stays uninitialised
            // and refused.
            if (volume.HasValue)
                cmd.Volume = volume.Value;
            return cmd;
        }

        [Fact]
        public void SetVolumeCommandChangesTheSource()
        {
            TileRef* source = Source(1);
            ISourceSetVolumeCommand cmd = SetVolume(1, 0.5);
            // The registry returns the concrete class behind the interface.
            Assert.Equal("SourceSetVolumeCommand", cmd.GetType().Name);

            _sequence.Execute(cmd);

            Assert.True(((ICommandControl)cmd).QuerySuccess());
            Assert.Equal(0.5, source->Volume);
            Assert.Equal(1u, _sequence.UndoCount);
        }

        [Fact]
        public void TwoCommandsAreUndoneAndRedoneInOrder()
        {
            TileRef* source = Source(2);
            _sequence.Execute(SetVolume(2, 0.5));
            _sequence.Execute(SetVolume(2, 0.8));

            // Wind(-1) undoes one step and Wind(1) redoes one: the volume goes 0.8, 0.5, 0.0, 0.5,
            // 0.8.
            Assert.True(_sequence.Wind(-1));
            Assert.Equal(0.5, source->Volume);
            Assert.True(_sequence.Wind(-1));
            Assert.Equal(0.0, source->Volume);
            Assert.True(_sequence.Wind(1));
            Assert.Equal(0.5, source->Volume);
            Assert.True(_sequence.Wind(1));
            Assert.Equal(0.8, source->Volume);
        }

        [Fact]
        public void CommandWithoutVolumeOrKnownSourceIsRefused()
        {
            TileRef* source = Source(3);
            ISourceSetVolumeCommand uninitialised = SetVolume(3, null);
            Assert.False(uninitialised.CanDo());
            // Executing a refused command changes neither the tile nor the undo count.
            _sequence.Execute(uninitialised);
            // A source that is not in the document cannot be edited either.
            Assert.False(SetVolume(99, 0.3).CanDo());

            Assert.Equal(0.0, source->Volume);
            Assert.Equal(0u, _sequence.UndoCount);
        }

        [Fact]
        public void CanDoLeavesTheDocumentAsItWas()
        {
            TileRef* source = Source(4);
            // CanDo only checks: Volume is still 0.0 afterwards.
            Assert.True(SetVolume(4, 0.7).CanDo());
            Assert.Equal(0.0, source->Volume);
        }

        [Fact]
        public void SubSequenceRaisesEventsAndIsOneStepOfItsParent()
        {
            TileRef* source = Source(5);
            ICommandSequence sub = _sequence.CreateCommandSubSequence("Volume");
            int executing = 0, executed = 0;
            sub.CommandExecuting += (s, e) => executing++;
            sub.CommandExecuted += (s, e) =>
            {
                executed++;
                // CommandType is the interface the command was created by, not its concrete class.
                Assert.Equal(typeof(ISourceSetVolumeCommand), e.CustomCommandInfo.CommandType);
            };

            sub.Execute(SetVolume(5, 0.2));
            sub.Execute(SetVolume(5, 0.4));
            Assert.Equal(2, executing);
            Assert.Equal(2, executed);
            Assert.Equal(0.4, source->Volume);
            // The sub-sequence raises its events once per command, but its parent counts both
            // commands as one undo step.
            Assert.Equal(1u, _sequence.UndoCount);

            // One step back in the parent undoes both volume changes, from 0.4 back to 0.0.
            Assert.True(_sequence.Wind(-1));
            Assert.Equal(0.0, source->Volume);
        }

        [Fact]
        public void ClipSpeedNeedsSpeedAndAnchorPosition()
        {
            IClipSpeedSetSpeedCommand cmd = _registry.CreateCommand<IClipSpeedSetSpeedCommand>();
            cmd.SetSequence(Id(6));
            cmd.Speed = 2.0;
            // Sequence and speed are not enough; IsInitialized also needs AnchorPosition.
            Assert.False(((CCommand)cmd).IsInitialized);
            cmd.AnchorPosition = new MTime(0.0);
            Assert.True(((CCommand)cmd).IsInitialized);
        }

        [Fact]
        public void DvdBucketAnchorReportsItsPositionOnlyOnceInitialized()
        {
            IDVDBucketAnchorSetCommand cmd = _registry.CreateCommand<IDVDBucketAnchorSetCommand>();
            cmd.DVDProjectId = Id(7);
            cmd.BucketId = Id(8);
            cmd.Position = new MTime(4.0);
            cmd.PTT = true;
            // CustomCommandInfo throws InvalidOperationException until Pinned is set, even when
            // every other property has a value.
            Assert.Throws<InvalidOperationException>(() => ((ICommandControl)cmd).CustomCommandInfo);

            cmd.Pinned = false;
            // Once initialized, the command's info is an IPositionCommandInfo that carries the
            // Position set above.
            IPositionCommandInfo info = (IPositionCommandInfo)((ICommandControl)cmd).CustomCommandInfo;
            Assert.Equal(new MTime(4.0), info.Position);
        }
    }
}
