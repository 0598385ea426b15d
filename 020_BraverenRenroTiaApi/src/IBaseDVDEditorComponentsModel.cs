/*
 * Base for DVD editor component models, adding a document, the editor model and calls to hook and
 * unhook document change handling.
 */
using Braveren.TaltaNia;

namespace Braveren.RenroTia.Api
{
    public interface IBaseDVDEditorComponentsModel : IBaseDVDEditorModel
    {
        IDocument Document
        {
            get;
            set;
        }

        void OnDocumentChangedUIThread(IDocument Document, DocumentChangedEventArgs changedArgs);
        IDVDEditorModel EditorModel { get; }
        void UnHookDocumentChanges();
        void HookDocumentChanges();
    }
}
