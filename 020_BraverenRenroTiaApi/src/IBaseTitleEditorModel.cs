/*
 * Base contract for title editor models: an adapter and a document, document change hooks, init
 * and reset, a typed title command factory and a menu mode flag.
 */
using Braveren.TaltaNia;

namespace Braveren.RenroTia.Api
{
    public interface IBaseTitleEditorModel
    {
        IIMGAdapterModel Adapter { get; set; }
        IDocument Document { get; set; }
        void UnHookDocumentChanges();
        void HookDocumentChanges();
        void InitializeModel();
        void ResetModel();
        void OnTitleChangedUIThread(TitleChangedEventArgs changedArgs);
        T CreateTitleCommand<T>() where T : class, ITitleCommand;
        void CancelLastSimulationCommand();

        bool IsMenuMode { get; set; }
    }
}
