using Braveren.RenroTia.Api;
using System.Windows;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Carries the storyline index and the dropped data needed to add a filter there.
    /// </summary>
    public class EditActionStorylineAddFilterParameter : EditActionParameterBase
    {
        private uint _insertStorylineIndex;
        private IDataObject _data;

        /// <summary>
        /// Gets the storyline insert index
        /// </summary>
        public uint InsertStorylineIndex
        {
            get { return _insertStorylineIndex; }
        }

        /// <summary>
        /// Gets the data containing the clip to insert and other related data
        /// </summary>
        public IDataObject Data
        {
            get { return _data; }
        }

        /// <summary>
        /// The data is stored as passed, so a null data object is kept as null.
        /// </summary>
        public EditActionStorylineAddFilterParameter(uint storylineClipIndex, IDataObject data)
        {
            _insertStorylineIndex = storylineClipIndex;
            _data = data;
        }
    }
}
