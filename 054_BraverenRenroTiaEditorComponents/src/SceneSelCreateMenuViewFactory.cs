/*
 * Creates a SceneSelCreateMenuView for any model. GetRanking requires it for
 * SceneSelCreateMenuModel and its subclasses and reports every other model, including null, as
 * unsupported.
 */
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.DVDEditorComponents
{
    public class SceneSelCreateMenuViewFactory : IViewFactory
    {
        #region IViewFactory Members

        public IView Create(IModel model, MvViewHint hint)
        {
            return new SceneSelCreateMenuView(model);
        }

        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            if (model is SceneSelCreateMenuModel)
                return MvRanking.RequiredRank;
            else
                return MvRanking.NotSupported;
        }

        #endregion
    }
}
