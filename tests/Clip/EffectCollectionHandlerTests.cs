extern alias CommandSequence;
using Braveren.AppFramework;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;
using vfcore;
using Xunit;

namespace Tests.Clip
{
    /// <summary>
    /// Corrections added to and removed from a source through the clip editor's effect handler,
    /// run as commands of S_iaf_NGEBase in a command sequence against the engine's stand-in.
    /// </summary>
    public unsafe class EffectCollectionHandlerTests
    {
        static uint _nextDoc = 700;

        readonly ICommandSequence _sequence;
        readonly uint _doc;
        readonly ISource _source;

        public EffectCollectionHandlerTests()
        {
            new CommandSequence::Braveren.TaltaNia.Registration().Init();
            ICommandRegistry registry = PublicInterface.Get<ICommandRegistry>();
            foreach (string name in new[] { "AddDefaultClipEffectCommand", "DeleteClipEffectCommand" })
                registry.RegisterCommandClass(typeof(NGID).Assembly.GetType(name, true));
            _sequence = PublicInterface.Get<ICommandSequenceManager>().CreateCommandSequence("ClipEditor");
            _doc = ++_nextDoc;
            NativeDocumentStore.Create(_doc, new uint[] { 1 });
            NGID id = ObjectIds.Of(_doc, 1);
            _source = Fake<ISource>.Of((name, args) => name == "get_ObjectId" ? id : null);
        }

        [Fact]
        public void ACorrectionIsAddedAsOneStepThatUndoTakesBack()
        {
            Assert.True(EffectCollectionHandler.AddEffect(_source, ImageOperator.Image2dID, 0, 0, EffectUsage.Corrections, _sequence, false));

            Assert.Equal(1u, _sequence.UndoCount);
            Assert.Equal(1, NativeDocumentStore.GetVersion(_doc));
            Assert.True(_sequence.Wind(-1));
            Assert.Equal(0, NativeDocumentStore.GetVersion(_doc));
        }

        [Fact]
        public void ACorrectionNotInTheListIsNotRemoved()
        {
            Assert.False(EffectCollectionHandler.RemoveEffect(_source, ImageOperator.Image2dID, EffectUsage.Corrections, Braveren.TaltaNia.SourceCategories.Video, _sequence));
            Assert.False(EffectCollectionHandler.RemoveEffect(_source, -1, EffectUsage.Corrections, _sequence));
            Assert.Equal(0u, _sequence.UndoCount);
        }
    }
}
