using Braveren.AppFramework;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// The preview of a seamless transition in the movie editor: a generic preview that edits
    /// through the editor's command sequence.
    /// </summary>
    public class SeamlessTransitionModel : GenericPreviewModel
    {
        public ICommandSequence CommandSequence { get; set; }
    }
}
