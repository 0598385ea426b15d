using Braveren.AppFramework;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.DVDEditorComponents
{
    /// <summary>
    /// Builds the preview, transport and inlay views for a DVD menu preview model, choosing which
    /// one from the hint's config string.
    /// </summary>
    public class DVDMenuPreviewFactory : IViewFactory
    {
        #region IViewFactory interface implementation

        public IView Create(IModel model, MvViewHint hint)
        {
            // A config that is not a string, or any other string, returns null, so no view is
            // created.
            switch (hint.config as string)
            {
                case "DVDMenuPreview":
                    return new DVDMenuPreviewView();
                case "DVDMenuTransport":
                    return new DVDMenuTransportView();
                case "DVDInlay":
                    return new DVDInlayView();
                default:
                    return null;
            }
        }

        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            // IsEquivalentTo checks the exact type, so a subclass of DVDMenuPreviewModel gets
            // Cannot.
            if (typeof(DVDMenuPreviewModel).IsEquivalentTo(model.GetType()))
            {
                return MvRanking.Good;
            }

            return MvRanking.Cannot;
        }

        #endregion IViewFactory interface implementation
    }
}
