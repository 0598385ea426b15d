using Braveren.AppFramework.WPF;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;
using Xunit;

namespace Tests.Movie
{
    // The navigator's views are made only when asked for by their hint: each factory must rank
    // its own hint as one it can show, and refuse the others.
    public class NavigatorViewFactoryTests
    {
        [Fact]
        public void EachNavigatorViewFactoryShowsTheModelForItsOwnHintAlone()
        {
            NavigatorModel model = new NavigatorModel();

            Assert.NotEqual(MvRanking.CantHandle, new NavigatorTimeRangeViewFactory().GetRanking(model, new MvViewHint(MvExpertLevel.Normal, "NavigatorTimeRangeView")));
            Assert.NotEqual(MvRanking.CantHandle, new NavigatorViewFactory().GetRanking(model, new MvViewHint(MvExpertLevel.Normal, "NavigatorView NoSelection")));
            Assert.NotEqual(MvRanking.CantHandle, new ScrubberViewFactory().GetRanking(model, new MvViewHint(MvExpertLevel.Normal, "ScrubberView")));
            Assert.Equal(MvRanking.CantHandle, new NavigatorTimeRangeViewFactory().GetRanking(model, new MvViewHint(MvExpertLevel.Normal, "ScrubberView")));
        }
    }
}
