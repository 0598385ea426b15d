/*
 * Builds a PanZoomView for any model and ranks itself Default for PanZoomModel or a subclass and
 * _0 for every other model.
 */
using Braveren.AppFramework.WPF;
using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.Util
{
    public class PanZoomViewFactory : IViewFactory
    {
        public IView Create(IModel model, MvViewHint hint)
        {
            return new PanZoomView();
        }
        
        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            // The hint is ignored, and model must be non-null because GetType is called on it.
            if (!typeof(PanZoomModel).IsAssignableFrom(model.GetType()))
                return MvRanking._0;
			return MvRanking.Default ;
        }

    }
}
