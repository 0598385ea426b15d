extern alias CommandSequence;
using System.Collections.Generic;
using Braveren.AppFramework;
using Braveren.TaltaNia;
using Xunit;

namespace Tests.Commands
{
    /// <summary>
    /// The montage editor's hit test of the split-screen areas, through the recalculation command
    /// it asks for by interface.
    /// </summary>
    [Collection("Command sequence manager")]
    public class SplitGraphAreaTests
    {
        [Fact]
        public void APointHitsAnAreaOnlyInsideItsOutline()
        {
            new CommandSequence::Braveren.TaltaNia.Registration().Init();
            ICommandRegistry registry = PublicInterface.Get<ICommandRegistry>();
            registry.RegisterCommandClass(typeof(NGID).Assembly.GetType("ReCalcSplitGraphCommand", true));
            IReCalcSplitGraphCommand command = registry.CreateCommand<IReCalcSplitGraphCommand>();

            // A triangle over the left half of a 1920x1080 frame, in frame units (0..1).
            List<TGPoint> area = new List<TGPoint> { new TGPoint(0, 0), new TGPoint(0.5, 0), new TGPoint(0, 1) };
            Assert.True(command.IsPointInPolygon(new TGPoint(0.1, 0.5), area, 1920, 1080));
            Assert.False(command.IsPointInPolygon(new TGPoint(0.4, 0.9), area, 1920, 1080));
            Assert.False(command.IsPointInPolygon(new TGPoint(0.1, 0.5), area.GetRange(0, 2), 1920, 1080));

            // A sequence that holds no split shapes has no area under any point.
            IDocumentManager manager = DocumentManager.Instance();
            IDocument movie = manager.GetDocument(manager.NewSequenceDocument(2, new VideoFormat(), new AudioFormat(), "Movie"));
            List<TGPoint> rec = null;
            uint track = 7;
            Assert.False(command.GetAreaByPoint(movie, movie.RootObjectId, new TGPoint(0.5, 0.5), ref rec, ref track));
            Assert.Null(rec);
            Assert.Equal(7u, track);
        }
    }
}
