/*
 * Supplies storyline connector views. Any model implementing IStorylineConnectorModel ranks
 * SpecialVendor and any other model ranks Hidden; Create ignores its arguments and returns a new
 * view on each call.
 */
using Braveren.AppFramework.WPF;

using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
  public class StorylineConnectorViewFactory : IViewFactory
  {
    #region IViewFactory

    public IView Create(IModel model, MvViewHint hint)
    {
      return new StorylineConnectorView();
    }

    public MvRanking GetRanking(IModel model, MvViewHint hint)
    {
      return (model as IStorylineConnectorModel) == null ? MvRanking.Hidden : MvRanking.SpecialVendor;
    }

    #endregion
  }
}
