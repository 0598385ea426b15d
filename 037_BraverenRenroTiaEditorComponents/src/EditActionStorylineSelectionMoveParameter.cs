using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Gives the storyline index to move the selection to, and whether to copy the clips instead of
    /// moving them.
    /// </summary>
    public class EditActionStorylineSelectionMoveParameter : EditActionParameterBase
    {
        private uint _destinationStorylineIndex;
        private bool _copy;

        /// <summary>
        /// Gets the destination storyline index
        /// </summary>
        public uint DestinationStorylineIndex
        {
            get { return _destinationStorylineIndex; }
        }

        /// <summary>
        /// Gets a value indicating whether the clips are being copied to the destination
        /// </summary>
        public bool Copy
        {
            get { return _copy; }
        }

        /// <summary>
        /// Initializes a new instance of the EditActionStorylineSelectionMoveParameter class
        /// </summary>
        public EditActionStorylineSelectionMoveParameter(uint destinationStorylineIndex)
        {
            _destinationStorylineIndex = destinationStorylineIndex;
        }

        /// <summary>
        /// Initializes a new instance of the EditActionStorylineSelectionMoveParameter class
        /// </summary>
        public EditActionStorylineSelectionMoveParameter(uint destinationStorylineIndex, bool copy)
            : this(destinationStorylineIndex)
        {
            _copy = copy;
        }
    }
}
