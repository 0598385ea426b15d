/*
 * Supplies a ProjectBinsTagView for any model passed to Create. GetRanking reports Match only when
 * the model is a ProjectBinsTagModel or a subclass of it, and NoMatch for every other model.
 */
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.Export.Settings.TargetDrive
{
    public class ProjectBinsTagFactory:IViewFactory
    {
        public IView Create(IModel model, MvViewHint hint)
        {
            return new ProjectBinsTagView();
        }

        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            if (!typeof(ProjectBinsTagModel).IsAssignableFrom(model.GetType()))
            {
                return MvRanking.NoMatch;
            }
            return MvRanking.Match;
        }
    }
}
