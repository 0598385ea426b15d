namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// Creates views for the models it can show.
    /// </summary>
    public interface IViewFactory
    {
        IView Create(IModel model, MvViewHint hint);

        MvRanking GetRanking(IModel model, MvViewHint hint);
    }
}
