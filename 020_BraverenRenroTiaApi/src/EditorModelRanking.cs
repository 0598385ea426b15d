namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// How well an editor model factory suits an object and hint. A higher value is a better fit;
    /// NoMatch (and each name for it) keeps the factory out of the choice.
    /// </summary>
    public enum EditorModelRanking
    {
        NoMatch = 0,
        DontKnowAnything = 1,
        Low = 2,
        CanHandle = 3,
        Good = 4,
        Excellent = 5,
        Perfect = 6,

        Cannot = NoMatch,
        CanNot = NoMatch,
        CannotAct = NoMatch,
        DontUse = NoMatch,
        EditorIsNotCapable = NoMatch,
        EditorModelRankingNone = NoMatch,
        No = NoMatch,
        NoGood = NoMatch,
        NoWay = NoMatch,
        DefaultType = DontKnowAnything,
        Indifferent = Low,
        EditorModelRankingCanOpenSomeOfSelected = CanHandle,
        EditorModelRankingPartiallyCorrect = CanHandle,
        MediaBrowser = CanHandle,
        DropInHere = Good,
        GoodMatch = Good,
        BetterFit = Good,
        EditorModelRankingCorrectSimilar = Good,
        Hint = Excellent,
        Preferred = Excellent,
        Primary = Excellent,
        BestPossible = Perfect,
        PerfectMatch = Perfect,
    }
}
