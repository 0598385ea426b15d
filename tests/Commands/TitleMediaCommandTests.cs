/*
 * Registers four title command classes by name from the assembly holding NGID. It checks that each
 * becomes ready once a media insert info is added, then runs some of them through the sequence.
 * Every test instance takes the next id from a static counter and creates that document with
 * element 1 in NativeDocumentStore. Title points a new command at element 1 of that document with
 * instance 1. Media wraps a fresh GUID in a RecordInsertInfo, so each call gives a record no other
 * call used.
 */
extern alias CommandSequence;
using System;
using Braveren.AppFramework;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;
using vfcore;
using Xunit;

namespace Tests.Commands
{
    /// <summary>
    /// Title commands of S_iaf_NGEBase that take their media as insert infos, asked for by interface
    /// from the registry and run through the command sequence manager.
    /// </summary>
    [Collection("Command sequence manager")]
    public unsafe class TitleMediaCommandTests
    {
        /// <summary>
        /// Counter behind the per-test document ids. It is stepped before use, so the first test
        /// instance gets 501.
        /// </summary>
        static uint _nextDoc = 500;

        readonly ICommandRegistry _registry;
        readonly ICommandSequence _sequence;
        readonly uint _doc;

        public TitleMediaCommandTests()
        {
            new CommandSequence::Braveren.TaltaNia.Registration().Init();
            _registry = PublicInterface.Get<ICommandRegistry>();
            foreach (string name in new[] { "CSetBackgroundAudioTitleCommand", "CSetBackgroundWithMediaTitleCommand", "CApplyImageToFaceDetailTitleCommand", "CCreateDVDButtonLayersTitleCommand" })
                _registry.RegisterCommandClass(typeof(NGID).Assembly.GetType(name, true));
            _sequence = PublicInterface.Get<ICommandSequenceManager>().CreateCommandSequence("TitleMedia");
            _doc = ++_nextDoc;
            NativeDocumentStore.Create(_doc, new uint[] { 1 });
        }

        /// <summary>
        /// Creates the command through the registry and sets the source settings every title
        /// command shares; the ITitleCommand constraint makes SourceId and InstanceId available.
        /// </summary>
        T Title<T>() where T : class, ITitleCommand
        {
            T cmd = _registry.CreateCommand<T>();
            cmd.SourceId = ObjectIds.Of(_doc, 1);
            cmd.InstanceId = 1;
            return cmd;
        }

        static RecordInsertInfo Media()
        {
            return new RecordInsertInfo(Guid.NewGuid());
        }

        [Fact]
        public void BackgroundAndFaceImageCommandsAreReadyOnceTheyHaveTheirMedia()
        {
            ISetBackgroundAudioTitleCommand audio = Title<ISetBackgroundAudioTitleCommand>();
            audio.StartTime = 0.0;
            audio.EndTime = 2.0;
            ISetBackgroundWithMediaTitleCommand background = Title<ISetBackgroundWithMediaTitleCommand>();
            background.MediaPath = "back.png";
            background.PixelWidth = 640;
            background.PixelHeight = 480;
            IApplyImageToFaceDetailTitleCommand face = Title<IApplyImageToFaceDetailTitleCommand>();
            face.ObjectId = 3;
            face.MediaPath = "face.png";
            face.PixelWidth = 64;
            face.PixelHeight = 64;

            // Every other setting is given, yet none of the three commands is ready before its
            // media is added.
            Assert.False(audio.CanDo());
            Assert.False(background.CanDo());
            Assert.False(face.CanDo());
            // AddInsertInfo returns true when it takes the insert info.
            Assert.True(audio.AddInsertInfo(Media()));
            Assert.True(background.AddInsertInfo(Media()));
            Assert.True(face.AddInsertInfo(Media()));
            Assert.True(audio.CanDo());
            Assert.True(background.CanDo());
            Assert.True(face.CanDo());

            // Only the background command is executed, and its success and single recorded step
            // are checked.
            _sequence.Execute(background);

            Assert.True(((ICommandControl)background).QuerySuccess());
            Assert.Equal(1u, _sequence.UndoCount);
        }

        [Fact]
        public void DvdButtonLayersAreMadeFromTheirMedia()
        {
            ICreateDVDButtonLayersTitleCommand buttons = Title<ICreateDVDButtonLayersTitleCommand>();
            buttons.PositionX = 0.5;
            buttons.PositionY = 0.5;
            // A position and one media record are all this command is given before it runs.
            Assert.True(buttons.AddInsertInfo(Media()));

            _sequence.Execute(buttons);

            Assert.True(((ICommandControl)buttons).QuerySuccess());
            Assert.Equal(1u, _sequence.UndoCount);
        }
    }
}
