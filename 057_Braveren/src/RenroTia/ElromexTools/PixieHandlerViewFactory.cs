/*
 * Offers PixieHandlerMainView for any model that is a PixieHandlerMainModel or derives from it,
 * ranking it Excellent there and NoMatch elsewhere.
 */
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.ElromexTools
{
    public class PixieHandlerViewFactory : IViewFactory
    {
        public IView Create(IModel model, MvViewHint hint)
        {
            // Both arguments are ignored here; whether the view fits is decided only in
            // GetRanking.
            return new PixieHandlerMainView();
        }

        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            if (!typeof(PixieHandlerMainModel).IsAssignableFrom(model.GetType()))
            {
                return MvRanking.NoMatch;
            }

            return MvRanking.Excellent;
        }
    }
}
