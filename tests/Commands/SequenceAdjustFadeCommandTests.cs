extern alias CommandSequence;
using Braveren.AppFramework;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;
using Xunit;

namespace Tests.Commands
{
    /// <summary>
    /// The fade adjust command of S_iaf_NGEBase, asked for by interface from the command registry.
    /// </summary>
    [Collection("Command sequence manager")]
    public class SequenceAdjustFadeCommandTests
    {
        [Fact]
        public void TheChecksumTellsOverlapFromNoOverlap()
        {
            new CommandSequence::Braveren.TaltaNia.Registration().Init();
            ICommandRegistry registry = PublicInterface.Get<ICommandRegistry>();
            registry.RegisterCommandClass(typeof(NGID).Assembly.GetType("Braveren.TaltaNia.Commands.SequenceAdjustFadeCommand", true));

            uint[] crcs = new uint[2];
            for (int i = 0; i < 2; i++)
            {
                ISequenceAdjustFadeCommand fade = registry.CreateCommand<ISequenceAdjustFadeCommand>();
                fade.TrackIndex = 1;
                fade.Shift = new MTime(1.0);
                fade.Position = new MTime(2.0);
                fade.IsOverlap = i == 1;
                Assert.True(((CCommand)fade).CalculateCRC(ref crcs[i]));
            }
            Assert.NotEqual(crcs[0], crcs[1]);
        }
    }
}
