/*
 * Builds the editor view from a MultiCamEditorModel's data, ranking itself a perfect match for
 * that model type and forbidden for any other.
 */
using Braveren.AppFramework.WPF;

using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.Editors.MultiCamEditor
{
    public class MultiCamEditorViewFactory : IViewFactory
    {
        public IView Create(IModel model, MvViewHint hint)
        {
            // Relies on GetRanking having excluded other models; for any other model the cast
            // yields null.
            MultiCamEditorModel aMultiCam = model as MultiCamEditorModel;

            return new MultiCamEditorView(aMultiCam.objData);
        }



        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            if (!typeof(MultiCamEditorModel).IsAssignableFrom(model.GetType()))
            {
                return MvRanking.RankForbidden;
            }

            return MvRanking.RankPerfectMatch;
        }
    }
}
