/*
 * Extends the editor-model and command-sequence contracts for the soundstage external editor with
 * selection of variations by name, access to the edited data and its document, and control over
 * the external UI's activation, shutdown and active timer.
 */
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;

namespace Braveren.RenroTia.Editors.SoundstageExtEditor
{
   internal interface ISoundstageExtEditorModel : IEditorModel, ICommandSequenceHolder
   {
      bool SetVariation(string name);
      bool SetSequenceVariation(string name);
      object objData { get; set; }
      IDocument Document { get; }
      IDocumentManager DocumentManager { get; }
      string ProviderName { get; }
      bool Shutdown();
      bool ExtUiActivate();
      bool ExtUiDeactivate();
      void StartActiveTimer();
   }
}
