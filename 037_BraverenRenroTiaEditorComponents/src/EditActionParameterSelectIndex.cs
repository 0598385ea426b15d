using Braveren.RenroTia.Api;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Select or Deselect Clip index
    /// </summary>
    public class EditActionParameterSelectIndex : EditActionParameterTrackClipIndex
    {
        private SelectionType _selectionType;

        /// <summary>
        /// Use this construtor to add to select (track index, clip index)
        /// </summary>
        /// <param name="trackIndex"></param>
        /// <param name="clipIndex"></param>
        /// <param name="selectionType"></param>
        public EditActionParameterSelectIndex(uint trackIndex, uint clipIndex, SelectionType selectionType)
            : base(clipIndex, trackIndex, EffectCopyType.CopyNone)
        {
            _selectionType = selectionType;
        }

        public SelectionType SelectionType
        {
            get
            {
                return _selectionType;
            }
        }
    }
}
