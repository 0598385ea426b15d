/*
 * Declares what the soundstage editor states need from their model: the edited data and document,
 * the provider and selection names, choosing a variation or sequence variation, shutting down, and
 * saving the song.
 */
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.Editors.SoundstageEditor
{
    interface ISoundstageEditorModel : IEditorModel
    {
        //Properties
        object objData { get; set; }
        IDocument Document { get; }
        IDocumentManager DocumentManager { get; }
        string ProviderName { get; }
        string SelectionName { get; }

        //Functions
        bool SetVariation(string name);
        bool SetSequenceVariation(string name);
        bool Shutdown();
        void SaveSong();
        bool SaveAsSong();
    }
}
