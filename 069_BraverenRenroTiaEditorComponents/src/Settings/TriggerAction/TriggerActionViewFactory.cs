/*
 * Supplies a TriggerActionView for any model whose type is TriggerActionModel or derives from it,
 * and declines every other model; the hint is ignored.
 */
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.Export.Settings.TriggerAction
{
    public class TriggerActionViewFactory : IViewFactory
    {
        public IView Create(IModel model, MvViewHint hint)
        {
            return new TriggerActionView();
        }

        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            if (!typeof(TriggerActionModel).IsAssignableFrom(model.GetType()))
                return MvRanking.notInterested;
            return MvRanking.typeMatch;
        }
    }
}
