using System.Windows.Input;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;
using Braveren.TaltaNia.Commands.Sequence;
using Xunit;

namespace Tests.Movie
{
    // A clip's context menu models are asked for their entries and command states while no clip
    // is set (their ClipModel setters take null): every entry is then off. Only the entries that
    // do not reach the sequence model (a WPF type) are asked here.
    public class ClipContextMenuTests
    {
        [Theory]
        [InlineData(TransitionType.FadeIn)]
        [InlineData(TransitionType.FadeOut)]
        public void FadeMenuWithoutClipOffersNoCommand(TransitionType type)
        {
            ClipTransitionMenuModel menu = new ClipTransitionMenuModel(null, type);

            foreach (ICommand command in new[] { menu.EditTransitionCommand, menu.RemoveTransitionCommand,
                menu.FindSourceTransitionCommand })
            {
                Assert.False(command.CanExecute(null));
            }
        }

        [Fact]
        public void EffectsMenuWithoutClipOffersNoEffectOrMaskCommand()
        {
            ClipEffectsMenuModel menu = new ClipEffectsMenuModel(null);

            Assert.False(menu.IsCorrectionsVisible);
            Assert.False(menu.IsColorVisible);
            foreach (ICommand command in new[] { menu.EffectDeleteAllCommand, menu.ClipMaskCutAllCommand,
                menu.ClipMaskCopyAllCommand })
            {
                Assert.False(command.CanExecute(null));
            }
        }
    }
}
