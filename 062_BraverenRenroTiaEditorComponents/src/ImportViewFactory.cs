/*
 * Offers ImportView for every model that implements IImportModel; Create returns a new view
 * without setting its model, ignoring both arguments.
 */
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.Import
{
    public class ImportViewFactory : IViewFactory
    {
        public IView Create(IModel model, MvViewHint hint)
        {
            return new ImportView();
        }

        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            return model is IImportModel ? MvRanking.CanHandle : MvRanking.CanNotHandle;
        }
    }
}
