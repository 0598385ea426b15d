/*
 * Checks how the view manager chooses a factory: every registered factory ranks the model and
 * hint, and only the best-ranked factory is asked to create the view. The test factories record
 * their name when asked and give a ranking only for hints whose config is "Mine".
 */
using System.Collections.Generic;
using Braveren.AppFramework.WPF;
using Xunit;

namespace Tests.AfWPFTools
{
    public class ModelViewManagerTests
    {
        private class Factory : IViewFactory
        {
            private readonly MvRanking _ranking;
            private readonly List<string> _created;
            private readonly string _name;

            public Factory(string name, MvRanking ranking, List<string> created)
            {
                _name = name;
                _ranking = ranking;
                _created = created;
            }

            public IView Create(IModel model, MvViewHint hint)
            {
                _created.Add(_name);
                // The test looks only at which factory was called, so the view itself can be null.
                return null;
            }

            public MvRanking GetRanking(IModel model, MvViewHint hint)
            {
                // Any other config gives CantHandle, so the call with "Other" must lead to no
                // creation at all.
                return hint.config as string == "Mine" ? _ranking : MvRanking.CantHandle;
            }
        }

        [Fact]
        public void TheFactoryThatRanksTheModelHighestCreatesItsView()
        {
            List<string> created = new List<string>();
            ModelViewManager.RegisterView(new Factory("good", MvRanking.Good, created));
            ModelViewManager.RegisterView(new Factory("exclusive", MvRanking.Exclusive, created));
            ModelViewManager.RegisterView(new Factory("low", MvRanking.MvRankingHint, created));
            ModelViewManager.RegisterView(new Factory("never", MvRanking.NoMatch, created));

            ModelViewManager.GetView(new Model(), new MvViewHint(MvExpertLevel.Normal, "Mine"));
            ModelViewManager.GetView(new Model(), new MvViewHint(MvExpertLevel.Normal, "Other"));

            // Of the rankings Good, Exclusive, MvRankingHint and NoMatch, only the Exclusive
            // factory may create a view, and it does so only once, for the "Mine" call.
            Assert.Equal(new[] { "exclusive" }, created);
        }
    }
}
