/*
 * Creates ImagePresenterView instances and ranks models: Preferred for an ImagePresenterModel or
 * any subclass, Cannot for anything else.
 */
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    public class ImagePresenterViewFactory : IViewFactory
    {
        public IView Create(IModel model, MvViewHint hint)
        {
            // The model and hint are ignored, so the new view starts without a model.
            return new ImagePresenterView();
        }

        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            if (!typeof(ImagePresenterModel).IsAssignableFrom(model.GetType()))
            {
                return MvRanking.Cannot;
            }

            return MvRanking.Preferred;
        }
    }
}
