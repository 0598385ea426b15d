/*
 * Creates SmartMediaEditView for the exact hint config "NavigatorView NoMoveView" and
 * SlideSmartView otherwise, and ranks itself as fitting only for SlideSmartModel and its
 * subclasses.
 */
using Braveren.AppFramework.WPF;
using System;

namespace Braveren.RenroTia.EditorComponents.Smart
{
  public class SlideSmartViewFactory : IViewFactory
  {
    public IView Create(IModel model, MvViewHint hint)
    {
      if ((hint.config is string) && ((string)hint.config).Equals("NavigatorView NoMoveView"))
      {
        return new SmartMediaEditView();
      }

      return new SlideSmartView();
    }

    public MvRanking GetRanking(IModel model, MvViewHint hint)
    {
      if (!typeof(SlideSmartModel).IsAssignableFrom(model.GetType()))
      {
        return MvRanking.NotFitting;
      }

      return MvRanking.Fitting;
    }
  }
}
