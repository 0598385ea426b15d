/*
 * View factory for pan-and-zoom. It ranks any model whose type is PanAndZoomModel, or derives from
 * it, as a match and every other model as CannotShow. Create returns a new PanAndZoomView
 * regardless of model and hint.
 */
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;


namespace MediaEditor
{
    public class PanAndZoomViewFactory : IViewFactory
    {
        #region IViewFactory Members
        
        public IView Create(IModel model, MvViewHint hint)
        {
            return new PanAndZoomView();
        }

        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            if (false == typeof(PanAndZoomModel).IsAssignableFrom(model.GetType()))
                return MvRanking.CannotShow;

            return MvRanking.ViewModelMatch;
        }
        #endregion
    }
}
