/*
 * Offers the horizontal navigator view for media library models. GetRanking returns Ideal only
 * when the model is a MediaLibraryModel and the hint config is a string exactly equal to one of
 * three case-sensitive values; anything else, including a null or non-string config, is Wrong.
 */
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using System.Windows;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    public class HorizontalNavigatorViewFactory : IViewFactory
    {
        #region IViewFactory Members

        public IView Create(IModel model, MvViewHint hint)
        {
            // The model is not handed on; the view is created without one.
            return new HorizontalNavigatorView();
        }

        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            if (model is MediaLibraryModel)
            {
                string mode = hint.config as string;
                if (mode != null &&
                    (mode == "NavigatorView NoMoveView" ||
                         mode == "NavigatorView" ||
                         mode == "horizontal"))
                {
                    return MvRanking.Ideal;
                }
            }
            return MvRanking.Wrong;
        }

        #endregion
    }
}
