using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents.MatchColorEditor
{
    /// <summary>
    /// One clip given to the match-color editor, with the document it lives in. Its thumbnail's
    /// buttons make it the editor's reference (the colors to match) or its shown target.
    /// </summary>
    public class InputValueProperty
    {
        private readonly MatchColorEditorModel _editor;

        internal InputValueProperty(MatchColorEditorModel editor, IDocument document, IBaseClip clip)
        {
            _editor = editor;
            Document = document;
            Clip = clip;
        }

        public IDocument Document { get; private set; }

        public IBaseClip Clip { get; private set; }

        /// <summary>
        /// True makes this clip the reference, false the target shown beside it.
        /// </summary>
        public void SetAsReferenceOrTarget(bool isReference)
        {
            if (isReference)
                _editor.SetReference(this);
            else
                _editor.SetTarget(this);
        }
    }
}
