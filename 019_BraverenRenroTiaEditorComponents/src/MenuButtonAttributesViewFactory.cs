using System.Windows.Controls;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.EditorComponents.Util;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
  /// <summary>
  /// Exports window
  /// </summary>
  public class MenuButtonAttributesViewFactory : IViewFactory
  {
    /// <summary>
    /// Responsible for creating the view.
    /// </summary>
    public IView Create(IModel model, MvViewHint hint)
    {
      // The model is passed to the control constructor and is not checked here.
      return new MenuButtonAttributesView(model);
    }

    /// <summary>
    /// Collect ranking when creating the view.
    /// </summary>
    public MvRanking GetRanking(IModel model, MvViewHint hint)
    {
      // Exact model type ranks this view preferred. For any other model it is still offered as
      // available.
      if (model is MenuButtonAttributesModel)
      {
        return MvRanking.kViewIsPreferred;
      }
      return MvRanking.kViewIsAvailable;
    }
  }
}
