/*
 * Supplies views for MovieSmartModel. The factory ranks itself as fitting only for that type or
 * its subclasses. It creates a SmartMediaEditView when the hint config is exactly "NavigatorView
 * NoMoveView", and a MovieSmartView otherwise.
 */
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.Smart
{
  public class MovieSmartView : SmartView
  {
    public override string ViewName
    {
      get
      {
        return "MovieSmartView";
      }
    }
  }

  public class MovieSmartViewFactory : IViewFactory
  {
    public IView Create(IModel model, MvViewHint hint)
    {
      if ((hint.config is string) && ((string)hint.config).Equals("NavigatorView NoMoveView"))
      {
        return new SmartMediaEditView();
      }

      return new MovieSmartView();
    }

    public MvRanking GetRanking(IModel model, MvViewHint hint)
    {
      if (!typeof(MovieSmartModel).IsAssignableFrom(model.GetType()))
      {
        return MvRanking.NotFitting;
      }

      return MvRanking.Fitting;
    }
  }
}
