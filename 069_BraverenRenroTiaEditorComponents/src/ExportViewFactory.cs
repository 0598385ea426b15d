using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.Export
{
    /// <summary>
    /// Factory of the export screen's view for the export model.
    /// </summary>
    public class ExportViewFactory : IViewFactory
    {
        public IView Create(IModel model, MvViewHint hint)
        {
            return new ExportView();
        }

        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            if (!typeof(IExportModel).IsAssignableFrom(model.GetType()))
                return MvRanking.None;
            return MvRanking.Good;
        }
    }
}
