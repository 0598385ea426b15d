/*
 * Builds ElasticTagEditorView instances for the view framework and ranks models for it. It claims
 * any TagEditorModel except one whose runtime type is named ProjectBinsTagTreeModel.
 */
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    public class ElasticTagEditorViewFactory : IViewFactory
    {
        #region IViewFactory Members

        public IView Create(IModel model, MvViewHint hint)
        {
            var view = new ElasticTagEditorView();
            // Only the hint configures the view here, and the model argument is not used.
            view.Configure(hint);

            return view;
        }

        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            var queryModel = model as TagEditorModel;
            if (queryModel != null)
            {
                // Don't use this general view for the binned override
                // It will use its own specialized view.
                if (model.GetType().Name == "ProjectBinsTagTreeModel")
                {
                    // The match uses the exact simple type name, so namespace is ignored and
                    // subclasses with other names still get MyModel.
                    return MvRanking.NoMatch;
                }

                return MvRanking.MyModel;
            }
            return MvRanking.NoMatch;
        }

        #endregion
    }
}
