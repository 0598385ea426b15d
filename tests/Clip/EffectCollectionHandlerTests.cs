/*
 * Checks how the clip editor's effect handler adds, finds and removes effects on a source. Each
 * change goes through a named command sequence so it can be undone. The constructor registers the
 * command sequence module and two command classes looked up by name in the assembly that holds
 * NGID. It then creates a ClipEditor sequence and a native document with one object, whose id the
 * fake sources report. Sources, effects and collections are faked by a delegate that answers by
 * member name, so each fake replies only to the members a test sets up and gives null for the
 * rest.
 */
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
        /// <summary>
        /// This static counter is shared by all instances. Each test instance takes the next
        /// number, so no two tests use the same native document.
        /// </summary>
        static uint _nextDoc = 700;

        readonly ICommandSequence _sequence;
        readonly uint _doc;
        readonly ISource _source;

        public EffectCollectionHandlerTests()
        {
            // The extern alias selects the Registration class of the command sequence assembly,
            // and its Init runs before the registry and the sequence manager are read.
            new CommandSequence::Braveren.TaltaNia.Registration().Init();
            ICommandRegistry registry = PublicInterface.Get<ICommandRegistry>();
            foreach (string name in new[] { "AddDefaultClipEffectCommand", "DeleteClipEffectCommand" })
                registry.RegisterCommandClass(typeof(NGID).Assembly.GetType(name, true));
            _sequence = PublicInterface.Get<ICommandSequenceManager>().CreateCommandSequence("ClipEditor");
            _doc = ++_nextDoc;
            // The document holds one object, number 1, and ObjectIds.Of gives the id that the
            // sources here report for it.
            NativeDocumentStore.Create(_doc, new uint[] { 1 });
            NGID id = ObjectIds.Of(_doc, 1);
            // This fake answers only get_ObjectId; every other member it is asked for gives null.
            _source = Fake<ISource>.Of((name, args) => name == "get_ObjectId" ? id : null);
        }

        [Fact]
        public void ACorrectionIsAddedAsOneStepThatUndoTakesBack()
        {
            Assert.True(EffectCollectionHandler.AddEffect(_source, ImageOperator.Image2dID, 0, 0, EffectUsage.Corrections, _sequence, false));

            // The add leaves one undo step and document version 1. Winding back one step returns
            // the version to 0.
            Assert.Equal(1u, _sequence.UndoCount);
            Assert.Equal(1, NativeDocumentStore.GetVersion(_doc));
            Assert.True(_sequence.Wind(-1));
            Assert.Equal(0, NativeDocumentStore.GetVersion(_doc));
        }

        [Fact]
        public void AColourEffectIsFoundAndRemovedInTheColourList()
        {
            // The property's ID equals the id being removed, so the single entry in the colour
            // list is the match.
            IOperatorProperty property = Fake<IOperatorProperty>.Of((name, args) => name == "get_ID" ? (object)ImageOperator.Image2dID : null);

            // With Colors usage, removal looks in the IColors list, and the one removal is
            // recorded as one undo step.
            Assert.True(EffectCollectionHandler.RemoveEffect(SourceWithColour(property), ImageOperator.Image2dID, EffectUsage.Colors, Braveren.TaltaNia.SourceCategories.Video, _sequence));
            Assert.Equal(1u, _sequence.UndoCount);
        }

        [Fact]
        public void AnEffectWithoutThePropertyOfTheCategoryIsPassedOver()
        {
            IOperatorProperty edited = Fake<IOperatorProperty>.Of((name, args) => name == "get_Parameters" ? new System.Collections.Generic.List<IParameter>() : null);

            // No match: the property set would be added as a new effect, whose command is not registered here.
            Assert.False(EffectCollectionHandler.SetEffectProperty(SourceWithColour(null), edited, EffectUsage.Colors, Braveren.TaltaNia.SourceCategories.Video, _sequence));
        }

        /// <summary>A source whose colour list holds one effect with the given property, and whose correction list is empty.</summary>
        ISource SourceWithColour(IOperatorProperty property)
        {
            NGID id = ObjectIds.Of(_doc, 1);
            // The colour list reports one item and returns the effect for any index, while the
            // correction list reports zero items.
            IEffect effect = Fake<IEffect>.Of((name, args) => name == "GetProperty" ? property : null);
            IEffectCollection colours = Fake<IEffectCollection>.Of((name, args) => name == "get_Count" ? (object)1 : name == "get_Item" ? effect : null);
            IEffectCollection corrections = Fake<IEffectCollection>.Of((name, args) => name == "get_Count" ? (object)0 : null);
            return Fake<ISource>.Of((name, args) =>
                name == "get_ObjectId" ? (object)id :
                name == "As<IColors>" ? Fake<IColors>.Of((n, a) => n == "get_Colors" ? colours : null) :
                name == "As<ICorrections>" ? (object)Fake<ICorrections>.Of((n, a) => n == "get_Corrections" ? corrections : null) : null);
        }

        [Fact]
        public void ACorrectionNotInTheListIsNotRemoved()
        {
            // The source's lists are not set up and -1 matches no effect, so both calls fail and
            // no undo step is recorded.
            Assert.False(EffectCollectionHandler.RemoveEffect(_source, ImageOperator.Image2dID, EffectUsage.Corrections, Braveren.TaltaNia.SourceCategories.Video, _sequence));
            Assert.False(EffectCollectionHandler.RemoveEffect(_source, -1, EffectUsage.Corrections, _sequence));
            Assert.Equal(0u, _sequence.UndoCount);
        }
    }
}
