/*
 * Creates a LegacyPresetsView for any model, but ranks itself a match only for a
 * LegacyPresetsModel and reports CannotUseModel for every other model; the hint is not used.
 */
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
  public class LegacyPresetsViewFactory : IViewFactory
  {
    public IView Create(IModel model, MvViewHint hint)
    {
      return new LegacyPresetsView(model);
    }

    public MvRanking GetRanking(IModel model, MvViewHint hint)
    {
      if (model is LegacyPresetsModel)
      {
        return MvRanking.ViewTypeMatch;
      }

      return MvRanking.CannotUseModel;
    }

  }
}
