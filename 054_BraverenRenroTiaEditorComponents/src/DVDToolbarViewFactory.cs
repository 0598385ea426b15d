/*
 * Creates a DVDToolbarView for any DVDToolbarModel, including subclasses, and ignores the hint.
 */
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;

namespace Braveren.RenroTia.EditorComponents.DVDEditorComponents
{
    public class DVDToolbarViewFactory : IViewFactory
    {
        public IView Create(IModel model, MvViewHint hint)
        {
            return new DVDToolbarView(model);
        }

        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            // IsAssignableFrom accepts derived model types, which the exact-type check in
            // DVDMenuPreviewFactory does not.
            if (!typeof(DVDToolbarModel).IsAssignableFrom(model.GetType()))
            {
                return MvRanking.Cannot;
            }

            return MvRanking.Good;
        }
    }
}
