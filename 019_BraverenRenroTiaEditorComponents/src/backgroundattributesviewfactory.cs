/*
 * Picks the background attributes view for a model. The "keyframe" hint config gives a keyframe
 * view built without the model, and any other config gives the standard view. Only
 * BackgroundAttributesModel ranks Best; every other model gets NONE.
 */
using Braveren.AppFramework.WPF;
namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    public class BackgroundAttributesViewFactory : IViewFactory
    {
        #region IViewFactory Members

        public IView Create(IModel model, MvViewHint hint)
        {
            if ((string)hint.config == "keyframe")
            {
                return new BackgroundAttributesKeyframeView();
            }
            else
            {
            return new BackgroundAttributesView(model);
            }
        }

        


        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            if (model is BackgroundAttributesModel)
                return MvRanking.Best;
            else
                return MvRanking.NONE;
        }

        #endregion
    }
}
