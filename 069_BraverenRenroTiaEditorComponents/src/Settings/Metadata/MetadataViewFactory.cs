/*
 * Ranks MetadataView Best for MetadataModel and its subclasses and Impossible for any other model.
 */
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.Export.Settings.Metadata
{
  public class MetadataViewFactory : IViewFactory
    {
    public IView Create(IModel model, MvViewHint hint)
    {
      return new MetadataView();
    }

    public MvRanking GetRanking(IModel model, MvViewHint hint)
    {
      if (!typeof(MetadataModel).IsAssignableFrom(model.GetType()))
        return MvRanking.Impossible;

      return MvRanking.Best;
    }
  }
}
