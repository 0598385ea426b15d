/*
 * Supplies the upload dialog view: Create always returns a new FileUploadWebUIView, and GetRanking
 * makes that view the choice for FileUploadModel or any subclass.
 */
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.ElromexTools;

namespace Braveren.RenroTia.EditorComponents.Export.FileUpload
{
    /// <summary>
    /// Factory for special Cloudfile upload views
    /// </summary>
    public class FileUploadViewFactory : IViewFactory
    {
        /************************************************************************/
        // IViewFactory
        /************************************************************************/
        public IView Create(IModel model, MvViewHint hint)
        {
            // Neither the model nor the hint is consulted here; GetRanking alone decides when this
            // factory is used.
            return new FileUploadWebUIView();
        }

        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            if (!typeof(FileUploadModel).IsAssignableFrom(model.GetType()))
                return MvRanking.None;

            return MvRanking.Good;
        }
    }
}
