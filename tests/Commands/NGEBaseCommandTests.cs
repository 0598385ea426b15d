/*
 * Registers a set of NGEBase command classes by type name, creates each through the registry by
 * its interface, and runs it through a command sequence. The tests check which concrete class is
 * chosen, when a command counts as initialized, its success and the undo count, and undo or redo
 * by winding. The constructor runs the sequence registration, registers the classes, and makes a
 * sequence plus a fresh native document with a new number for each test instance. Wind(-1) steps
 * back and Wind(1) steps forward through the sequence's undo history.
 */
extern alias CommandSequence;
using System;
using System.Collections.Generic;
using Braveren.AppFramework;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Documents;
using Braveren.TaltaNia.Commands.Sequence;
using vfcore;
using Xunit;

namespace Tests.Commands
{
    /// <summary>
    /// Edit commands of S_iaf_NGEBase, registered in the order of its registration, asked for by
    /// interface and run through the command sequence manager.
    /// </summary>
    [Collection("Command sequence manager")]
    public unsafe class NGEBaseCommandTests
    {
        /// <summary>
        /// Shared by all instances and incremented in the constructor, so each test gets its own
        /// document number: 301, 302 and so on.
        /// </summary>
        static uint _nextDoc = 300;

        readonly ICommandRegistry _registry;
        readonly ICommandSequence _sequence;
        readonly uint _doc;

        public NGEBaseCommandTests()
        {
            // The extern alias selects the command sequence assembly's Registration. Its Init runs
            // before the registry and sequence manager are looked up below.
            new CommandSequence::Braveren.TaltaNia.Registration().Init();
            _registry = PublicInterface.Get<ICommandRegistry>();
            // Each name is looked up in the assembly that defines NGID, and GetType with true
            // throws on a missing name. A renamed class therefore fails the constructor rather
            // than a later test.
            foreach (string name in new[] { "DeleteClipEffectCommand", "AddChapterMarkerCommand", "CDeleteEffectSceneCommand", "MultiCamTrackCommand", "NGE.CDVDDeleteItemsCommand",
                "SequenceSpeedCommand", "SequenceTimeFreezeCommand", "SequenceDeleteTimeFreezeCommand", "Braveren.TaltaNia.Commands.SequenceAdjustFadeCommand", "CCloseDocumentCommand",
                "Braveren.TaltaNia.Commands.Sequence.CSequenceDeleteTracksCommand", "Braveren.TaltaNia.Commands.Sequence.CSequenceModifyTrackCommand", "Braveren.TaltaNia.Commands.Sequence.CSequenceMoveCopyTracksCommand" })
                _registry.RegisterCommandClass(typeof(NGID).Assembly.GetType(name, true));
            _sequence = PublicInterface.Get<ICommandSequenceManager>().CreateCommandSequence("NGEBase");
            _doc = ++_nextDoc;
            // A document with one element, which Id(1) names. Its version starts at 0 and is read
            // back after a command and after its undo.
            NativeDocumentStore.Create(_doc, new uint[] { 1 });
        }

        /// <summary>
        /// Combines this test's document number with an element number into the id the commands
        /// take.
        /// </summary>
        NGID Id(uint element) => ObjectIds.Of(_doc, element);

        [Fact]
        public void ClipEffectDeleteIsDoneAndUndoneAndTheSceneCommandIsItsOwn()
        {
            IDeleteClipEffectCommand delete = _registry.CreateCommand<IDeleteClipEffectCommand>();
            Assert.Equal("DeleteClipEffectCommand", delete.GetType().Name);
            Assert.Equal("CDeleteEffectSceneCommand", _registry.CreateCommand<IDeleteEffectSceneCommand>().GetType().Name);
            delete.SourceId = Id(1);
            // Only SourceId is set so far, so CanDo is false; Position is set next, before
            // Execute.
            Assert.False(delete.CanDo());
            delete.Position = 0;

            _sequence.Execute(delete);

            Assert.True(((ICommandControl)delete).QuerySuccess());
            // The delete takes the document from version 0 to 1, and winding back one step returns
            // it to 0.
            Assert.Equal(1, NativeDocumentStore.GetVersion(_doc));
            Assert.True(_sequence.Wind(-1));
            Assert.Equal(0, NativeDocumentStore.GetVersion(_doc));
        }

        [Fact]
        public void SceneEffectDeleteLeavesNoStep()
        {
            IDeleteEffectSceneCommand delete = _registry.CreateCommand<IDeleteEffectSceneCommand>();
            delete.SourceId = Id(1);
            delete.Position = 0;
            delete.SceneIdx = 0;
            // CanDo is false even with all three values set, and Execute then leaves nothing in
            // the undo history.
            Assert.False(delete.CanDo());
            _sequence.Execute(delete);
            Assert.Equal(0u, _sequence.UndoCount);
        }

        [Fact]
        public void ChapterMarkerIsAddedOnceItHasAPosition()
        {
            IAddChapterMarkerCommand add = _registry.CreateCommand<IAddChapterMarkerCommand>();
            add.SetEditMode(SequenceEditMode.Overwrite);
            add.SetSequence(Id(1));
            add.ChapterName = "Chapter 1";
            // Name and sequence alone leave the command not ready; once Position is set, it runs
            // and leaves one undo step.
            Assert.False(add.CanDo());
            add.Position = new MTime(2.0);

            _sequence.Execute(add);

            Assert.Equal(1u, _sequence.UndoCount);
        }

        [Fact]
        public void TrackDeleteModifyAndMoveAreDone()
        {
            ISequenceDeleteTracksCommand delete = _registry.CreateCommand<ISequenceDeleteTracksCommand>();
            delete.AddTrackIndex(1);
            ISequenceModifyTrackCommand modify = _registry.CreateCommand<ISequenceModifyTrackCommand>();
            modify.TrackIndex = 0;
            modify.TrackName = "Voice";
            ISequenceMoveCopyTracksCommand move = _registry.CreateCommand<ISequenceMoveCopyTracksCommand>();
            move.Copy = false;
            move.TrackIndex = 0;
            move.TargetIndex = 1;
            // Each command gets the same sequence and is run in turn, so three successes leave
            // three undo steps.
            foreach (ICommand cmd in new ICommand[] { delete, modify, move })
            {
                ((ISequenceEditCommand)cmd).SetSequence(Id(1));
                _sequence.Execute(cmd);
                Assert.True(((ICommandControl)cmd).QuerySuccess());
            }
            Assert.Equal(3u, _sequence.UndoCount);
        }

        [Fact]
        public void MultiCamTrackIsUndoneAndRedoneThroughItsAction()
        {
            // Calls is static, so it is reset first. Execute adds nothing, and winding back then
            // forward must add U then R.
            TrackAction.Calls = "";
            IMultiCamTrackCommand cmd = _registry.CreateCommand<IMultiCamTrackCommand>();
            cmd.TrackAction = new TrackAction();
            cmd.TrackParam = new MultiCamTrackParam();

            _sequence.Execute(cmd);
            Assert.True(_sequence.Wind(-1));
            Assert.True(_sequence.Wind(1));

            Assert.Equal("UR", TrackAction.Calls);
        }

        [Fact]
        public void DvdDeleteIsReadyOnlyWithItems()
        {
            IDVDDeleteItemsCommand cmd = _registry.CreateCommand<IDVDDeleteItemsCommand>();
            cmd.DVDProjectId = Id(1);
            // With only DVDProjectId set the command is not initialized; it becomes initialized
            // once an item list is given.
            Assert.False(((CCommand)cmd).IsInitialized);
            cmd.ItemId = new List<ID> { Id(1) };
            Assert.True(((CCommand)cmd).IsInitialized);
        }

        [Fact]
        public void SpeedAndFreezeCommandsAreTheirOwnAndNeedTheirOwnParameters()
        {
            ISequenceSpeedCommand speed = _registry.CreateCommand<ISequenceSpeedCommand>();
            ISequenceTimeFreezeCommand freeze = _registry.CreateCommand<ISequenceTimeFreezeCommand>();
            Assert.Equal("SequenceSpeedCommand", speed.GetType().Name);
            Assert.Equal("SequenceTimeFreezeCommand", freeze.GetType().Name);
            foreach (ISequenceSpeedCommand cmd in new[] { speed, freeze })
            {
                cmd.SetSequence(Id(1));
                cmd.TrackIndex = 0;
                cmd.ClipIndex = 0;
                cmd.Position = new MTime(1.0);
                cmd.Duration = new MTime(2.0);
            }
            // A freeze needs no list of speed changes; a speed change does.
            Assert.True(((CCommand)freeze).IsInitialized);
            Assert.False(((CCommand)speed).IsInitialized);
            speed.CommandList = new List<SpeedSetCommandBase>();
            Assert.True(((CCommand)speed).IsInitialized);
        }

        [Fact]
        public void TheFadeChecksumTellsOverlapFromNoOverlap()
        {
            // The two fade commands differ only in IsOverlap, so different CRCs show the flag is
            // part of the checksum.
            uint[] crcs = new uint[2];
            for (int i = 0; i < 2; i++)
            {
                ISequenceAdjustFadeCommand fade = _registry.CreateCommand<ISequenceAdjustFadeCommand>();
                fade.TrackIndex = 1;
                fade.Shift = new MTime(1.0);
                fade.Position = new MTime(2.0);
                fade.IsOverlap = i == 1;
                Assert.True(((CCommand)fade).CalculateCRC(ref crcs[i]));
            }
            Assert.NotEqual(crcs[0], crcs[1]);
        }

        [Fact]
        public void ADocumentOfTheManagerIsClosedByTheCloseCommand()
        {
            IDocumentManager manager = DocumentManager.Instance();
            // The new document is found by its id until the close command runs. After that a
            // second CloseDocument returns false.
            uint doc = manager.NewSequenceDocument(2, new VideoFormat(), new AudioFormat(), "Movie");
            Assert.Equal(doc, manager.GetDocument(doc).DocumentId);
            ICloseDocumentCommand close = _registry.CreateCommand<ICloseDocumentCommand>();
            Assert.Equal("CCloseDocumentCommand", close.GetType().Name);
            Assert.False(((CCommand)close).IsInitialized);
            close.DocumentId = doc;

            _sequence.Execute(close);

            Assert.Null(manager.GetDocument(doc));
            Assert.False(manager.CloseDocument(doc));
        }

        // The sequence runs a copy of the command, so the calls are kept where every copy sees them.
        [Serializable]
        class TrackAction : IMultiCamTrackAction
        {
            public static string Calls = "";
            /// <summary>
            /// Each call appends one letter and reports success, so the order of undo and redo
            /// reads as a string.
            /// </summary>
            public bool Undo(MultiCamTrackParam para) { Calls += "U"; return true; }
            public bool Redo(MultiCamTrackParam para) { Calls += "R"; return true; }
        }
    }
}
