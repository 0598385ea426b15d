/*
 * Ranks SourceSelectorView Best for SourceSelectorModel and its subclasses and Impossible for
 * others; Create does not use the model.
 */
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.Export.SourceSelector
{
  public class SourceSelectorViewFactory : IViewFactory
  {
    public IView Create(IModel model, MvViewHint hint)
    {
      return new SourceSelectorView();
    }

    public MvRanking GetRanking(IModel model, MvViewHint hint)
    {
      if (!typeof(SourceSelectorModel).IsAssignableFrom(model.GetType()))
        return MvRanking.Impossible;

      return MvRanking.Best;
    }
  }
}
