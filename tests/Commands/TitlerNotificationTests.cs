extern alias CommandSequence;
using System;
using System.Collections.Generic;
using System.Threading;
using Braveren.AppFramework;
using Braveren.TaltaNia;
using vfcore;
using Xunit;

namespace Tests.Commands
{
    /// <summary>
    /// The title editor's titler as the program gets it: after the system's start, a timeline player
    /// of the published player controller plays a sequence through the published playee controller
    /// and hands out the titler of the title it edits, as the title editor's player model asks for
    /// it. The titler's changes reach its listeners; a timing change asks the player to seek again.
    /// </summary>
    [Collection("Command sequence manager")]
    public class TitlerNotificationTests : IDisposable
    {
        readonly CNGEBaseRegistration _registration = new CNGEBaseRegistration();
        readonly IPlayer _player;
        readonly IDocument _document;
        readonly NGID _title;

        public unsafe TitlerNotificationTests()
        {
            new CommandSequence::Braveren.TaltaNia.Registration().Init();
            if (PublicInterface.Get<ISystem>() == null)
            {
                PublicInterface.Publish<ISystem>(Braveren.TaltaNia.Liquid.CSystem.Instance());
            }
            _registration.PreInit(Guid.Empty);
            _registration.Init();
            PublicInterface.Get<ISystem>().Start();

            IDocumentManager documents = PublicInterface.Get<IDocumentManager>();
            _document = documents.GetDocument(documents.NewSequenceDocument(1, new VideoFormat(), new AudioFormat(), "Titles"));
            // The title clip on the sequence's track, which the engine's store would hold.
            NativeDocumentStore.Create(_document.DocumentId, new uint[] { 1 });
            _title = ObjectIds.Of(_document.DocumentId, 1);

            _player = PublicInterface.Get<IPlayerController>().CreatePlayer(IntPtr.Zero, null, null, null);
            MTime firstSeek = new MTime(1.0);
            _player.SetPlayee(PublicInterface.Get<IPlayeeController>().CreatePlayee(_document.RootObjectId), firstSeek);
            // As the player model: it waits for the first seek, then edits the title.
            for (int wait = 0; wait < 1000 && _player.Position != firstSeek; wait++)
            {
                Thread.Sleep(10);
            }
            Assert.Equal(firstSeek, _player.Position);
            _player.SetEdit(_title);
        }

        public void Dispose()
        {
            _player.Close();
            _registration.ShutDown();
        }

        ITitler OpenTitler(ID id)
        {
            ManualResetEvent answered = new ManualResetEvent(false);
            IAsyncResult asked = _player.BeginOpenRTInterface<ITitler>(id, result => answered.Set(), null, true);
            Assert.True(answered.WaitOne(10000));
            return _player.EndOpenRTInterface<ITitler>(asked);
        }

        [Fact]
        public void ThePlayerHandsOutTheTitlerOfTheEditedTitleWhichTakesTextAndALook()
        {
            ITitler titler = OpenTitler(_title);
            Assert.Equal("CIRTTitler", titler.GetType().Name);
            Assert.Equal(_title, ((CPIComBase)titler).ConnectionPath);

            // The player model's steps on it: natural position and mode; the text mode enters the
            // layer and types; the look panel makes the default look and applies it to the selection.
            titler.SetRenderNaturalPosition(true, false);
            titler.SetIMGMode(IMGMode.Edit);
            titler.TextLayer_EnterTextEditMode(2);
            foreach (string typed in new[] { "H", "i" })
            {
                titler.TextLayer_InsertText(typed, -1, -1, 0, false, titler.TextLayer_GetSelectCount() > 0);
            }
            int look = titler.CreateDefaultLook();
            titler.ApplyLookToSelected(look, false);
            Assert.Equal("Hi", titler.TextLayer_GetText());
            Assert.Equal(look, titler.GetCurrentLook());

            // Closed and asked for again, the title's titler still holds what was typed.
            Assert.True(_player.CloseRTInterface(titler));
            ITitler again = OpenTitler(_title);
            Assert.NotSame(titler, again);
            Assert.Equal(titler.GetTitlerID(), again.GetTitlerID());
            Assert.Equal("Hi", again.TextLayer_GetText());
            Assert.Equal(IMGMode.Edit, again.GetIMGMode());

            // The sequence it plays is not the title it edits.
            Assert.Null(OpenTitler(_document.RootObjectId));
        }

        [Fact]
        public void ATimingChangeAsksThePlayerToSeekAgainOnce()
        {
            ITitler titler = OpenTitler(_title);
            List<Braveren.TaltaNia.SourceCategories> seeks = new List<Braveren.TaltaNia.SourceCategories>();
            List<int> changed = new List<int>();
            ((CPIComBase)titler).SeekRequested += (sender, e) => seeks.Add(e.Category);
            titler.Changed += (sender, e) => changed.Add(e.ChangedObjectIds.Count);
            ITitlerNotificationClient client = (ITitlerNotificationClient)titler;

            client.NotifyChanged(new List<TitleChangedInfo> { Change(Braveren.TaltaNia.TitlerChangeType.TITLER_CHANGE_TYPE_VISUAL) });
            Assert.Empty(seeks);

            client.NotifyChanged(new List<TitleChangedInfo> { Change(Braveren.TaltaNia.TitlerChangeType.TITLER_CHANGE_TYPE_VISUAL),
                Change(Braveren.TaltaNia.TitlerChangeType.TITLER_CHANGE_TYPE_TIMING), Change(Braveren.TaltaNia.TitlerChangeType.TITLER_CHANGE_TYPE_TIMING) });
            Assert.Equal(Braveren.TaltaNia.SourceCategories.Video, Assert.Single(seeks));
            Assert.Equal(new[] { 1, 3 }, changed);
        }

        private static TitleChangedInfo Change(Braveren.TaltaNia.TitlerChangeType type)
        {
            TitleChangedInfo info = new TitleChangedInfo();
            info.ChangeType = type;
            return info;
        }
    }
}
