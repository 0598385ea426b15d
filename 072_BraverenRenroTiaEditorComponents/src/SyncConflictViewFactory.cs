/*
 * Builds a SyncConflictView for ModelViewManager; the ranking claims only SyncConflictModel, while
 * Create builds the view for any model and ignores the hint.
 */
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.WatchFolderEditor
{
  public class SyncConflictViewFactory : IViewFactory
  {
    public IView Create(IModel model, MvViewHint hint)
    {
      return new SyncConflictView(model);
    }

    public MvRanking GetRanking(IModel model, MvViewHint hint)
    {
      if (model is SyncConflictModel)
      {
        return MvRanking.ExactlyMatches;
      }

      return MvRanking.CanNotShowModel;
    }
  }
}
