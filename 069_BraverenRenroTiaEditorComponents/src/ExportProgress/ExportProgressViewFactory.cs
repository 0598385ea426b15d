using System;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.EditorComponents.Export;
using Braveren.RenroTia.EditorComponents.Export.Tools;

namespace Braveren.RenroTia.EditorComponents.Export.ExportProgress
{
    /// <summary>
    /// This class implements the export progress view factory.
    /// </summary>
    public class ExportProgressViewFactory : IViewFactory
    {
        #region IViewFactory implementation
        /// <summary>
        /// Create the service settings view.
        /// </summary>
        /// <param name="model">The service settings model.</param>
        /// <param name="hint">The view hint.</param>
        /// <returns>The service settings view.</returns>
        public IView Create(IModel model, MvViewHint hint)
        {
            IView view = null;
            // The view is picked by the string in hint.config; any other value gives null.
            if (Convert.ToString(hint.config) == ExportProgressPreviewView.ViewId)
                view = new ExportProgressPreviewView();
            else if (Convert.ToString(hint.config) == ExportPreviewView.ViewId)
                view = new ExportPreviewView();
            return view;
        }

        /// <summary>
        /// Ranking function 
        /// </summary>
        /// <param name="model">The service settings model.</param>
        /// <param name="hint">The view hint.</param>
        /// <returns>Ranking value</returns>
        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            // Any model that is an ExportProgressModel or derives from it is accepted.
            if( !typeof(ExportProgressModel).IsAssignableFrom(model.GetType()) )
                return MvRanking.Unsuitable;

            return MvRanking.ConstraintMatch;
        }
        #endregion
    }
}
