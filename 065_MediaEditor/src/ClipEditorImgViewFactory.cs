using System.Linq;

using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;

namespace MediaEditor
{
    public class ClipEditorImgViewFactory : IViewFactory
    {
        public IView Create(IModel model, MvViewHint hint)
        {
            // we spawn this kind of view for any models that claim to be compatible with ClipEditorImgModel
            return new ClipEditorImgView();
        }

        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            // any model that inherits from ClipEditorImgModel can use this kind of view
            if (!typeof(ClipEditorImgModel).IsAssignableFrom(model.GetType()))
                return MvRanking.Zero;

            // give us as the view for ClipEditorImgModel or a derivative therof
            return MvRanking.Good;
        }
    }
}
