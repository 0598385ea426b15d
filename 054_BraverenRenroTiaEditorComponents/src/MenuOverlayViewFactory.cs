/*
 * Builds a MenuOverlayView for any model, but ranks only MenuOverlayModel and its subclasses as
 * Fits and every other model as DoesNotFit.
 */
#region Using directives

using Braveren.AppFramework.WPF;

#endregion

namespace Braveren.RenroTia.EditorComponents.DVDEditorComponents
{
    public class MenuOverlayViewFactory : IViewFactory
    {
        #region IViewFactory Members

        public IView Create(IModel model, MvViewHint hint)
        {
            return new MenuOverlayView(model);
        }

        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            if (!(typeof(MenuOverlayModel).IsAssignableFrom(model.GetType())))
            {
                return MvRanking.DoesNotFit;
            }

            return MvRanking.Fits;
        }

        #endregion
    }
}
