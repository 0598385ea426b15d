/*
 * Creates an InlayEditorView for any model, but ranks itself Default only for InlayEditorModel
 * instances.
 */
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.Editors.InlayEditor {
    public class InlayEditorViewFactory : IViewFactory {
        public IView Create(IModel model, MvViewHint hint) {
            return new InlayEditorView();
        }

        public MvRanking GetRanking(IModel model, MvViewHint hint) {
            // Any other model type gets NoAgreement.
            if(!typeof(InlayEditorModel).IsAssignableFrom(model.GetType()))
                return MvRanking.NoAgreement;

            return MvRanking.Default;
        }
    }
}
