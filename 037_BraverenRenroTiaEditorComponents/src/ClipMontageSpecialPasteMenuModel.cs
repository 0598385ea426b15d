using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Menu model of a timeline clip's montage special-paste entries: the clip its entries act on.
    /// </summary>
    public class ClipMontageSpecialPasteMenuModel : Model
    {
        private ISequenceClipModel _clipModel;

        public ClipMontageSpecialPasteMenuModel(ISequenceClipModel clipModel)
        {
            _clipModel = clipModel;
        }

        public ISequenceClipModel ClipModel
        {
            get { return _clipModel; }
            set
            {
                if (_clipModel != value)
                {
                    _clipModel = value;
                    OnPropertyChanged("ClipModel");
                }
            }
        }
    }
}
