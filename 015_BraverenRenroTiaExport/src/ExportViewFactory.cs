/*
 * Pairs export models with views. GetRanking reports Perfect only for ExportEditorModel or a
 * subclass, and Create ignores its arguments and always returns a new ExportEditorView.
 */
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.Export
{
    public class ExportViewFactory : IViewFactory
    {
        public IView Create(IModel model, MvViewHint hint)
        {
            return new ExportEditorView();
        }

        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            if (!typeof(ExportEditorModel).IsAssignableFrom(model.GetType()))
                return MvRanking.NoMatch;

            return MvRanking.Perfect;
        }
    }
}
