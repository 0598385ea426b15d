using System.ComponentModel;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents.MatchColorEditor
{
    /// <summary>
    /// One clip given to the match-color editor, with the document it lives in. Its thumbnail's
    /// buttons make it the editor's reference (the colors to match) or its shown target.
    /// </summary>
    public class InputValueProperty : INotifyPropertyChanged
    {
        private readonly MatchColorEditorModel _editor;
        private bool _isReference;
        private bool _isTarget;

        internal InputValueProperty(MatchColorEditorModel editor, IDocument document, IBaseClip clip)
        {
            _editor = editor;
            Document = document;
            Clip = clip;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public IDocument Document { get; private set; }

        public IBaseClip Clip { get; private set; }

        public bool IsReference
        {
            get { return _isReference; }
            internal set { if (_isReference != value) { _isReference = value; OnPropertyChanged("IsReference"); } }
        }

        public bool IsTarget
        {
            get { return _isTarget; }
            internal set { if (_isTarget != value) { _isTarget = value; OnPropertyChanged("IsTarget"); } }
        }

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

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
