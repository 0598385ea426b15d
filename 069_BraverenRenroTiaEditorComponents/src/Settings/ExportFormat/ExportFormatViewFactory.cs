/*
 * Chooses a view from the text of hint.config: four known names map to ExportFormatView or
 * ExportFormatDetailsView, each constructed with that name, and any other config gives no view.
 * GetRanking offers this factory for ExportFormatModel and its subclasses.
 */
using System;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.ElromexTools;

namespace Braveren.RenroTia.EditorComponents.Export.Settings.ExportFormat
{
    /// <summary>
    /// Factory for special exportformat views
    /// </summary>
    public class ExportFormatViewFactory : IViewFactory
    {
        public IView Create(IModel model, MvViewHint hint)
        {
            IView view = null;

            // Convert.ToString turns a null config into an empty string, which matches none of the
            // names, so null is returned.
            if (Convert.ToString(hint.config) == "ExportFormatView")
                view = new ExportFormatView("ExportFormatView");
            else
            if (Convert.ToString(hint.config) == "AdvancedExportFormatView")
                view = new ExportFormatView("AdvancedExportFormatView");
            else
            if (Convert.ToString(hint.config) == "ExportFormatDetailsView")
                view = new ExportFormatDetailsView("ExportFormatDetailsView");
            else
            if (Convert.ToString(hint.config) == "AdvancedExportFormatDetailsView")
                view = new ExportFormatDetailsView("AdvancedExportFormatDetailsView");

            return view;
        }

        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            // Any model type not assignable to ExportFormatModel ranks None, so this factory is
            // never picked for it.
            if (!typeof(ExportFormatModel).IsAssignableFrom(model.GetType()))
                return MvRanking.None;

            return MvRanking.Good;
        }
    }
}
