using Braveren.RenroTia.Api;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Describes a storyline selection as a start index, an optional end, a focused index and a
    /// selection type.
    /// </summary>
    public class EditActionStorylineSelectionSetParameter : EditActionParameterBase
    {
        private uint _storylineStartIndex;
        /// <summary>
        /// Stays null when the three-argument constructor is used, which marks a selection with no
        /// explicit end.
        /// </summary>
        private uint? _storylineEndIndex;
        private uint _focusedIndex;
        private SelectionType _selectionType;

        /// <summary>
        /// Gets the start of the storyline range
        /// </summary>
        public uint StorylineStartIndex
        {
            get { return _storylineStartIndex; }
        }

        /// <summary>
        /// Gets the end of the storyline range
        /// </summary>
        public uint? StorylineEndIndex
        {
            get { return _storylineEndIndex; }
        }

        /// <summary>
        /// Gets and sets the focused index
        /// </summary>
        public uint FocusedIndex
        {
            get { return _focusedIndex; }
            // Settable by subclasses, whose protected constructor leaves every field at its
            // default value.
            protected set { _focusedIndex = value; }
        }

        /// <summary>
        /// Gets the selection type
        /// </summary>
        public SelectionType SelectionType
        {
            get { return _selectionType; }
        }

        /// <summary>
        /// For subclasses only. Start and focus default to 0, the end to null, and the selection
        /// type to its default value.
        /// </summary>
        protected EditActionStorylineSelectionSetParameter()
        {
        }

        /// <summary>
        /// Initializes a new instance of the EditActionStorylineSelectionSetParameter class
        /// </summary>
        public EditActionStorylineSelectionSetParameter(uint storylineStartIndex, uint focusedIndex, SelectionType selectionType)
        {
            _storylineStartIndex = storylineStartIndex;
            _focusedIndex = focusedIndex;
            _selectionType = selectionType;
        }

        /// <summary>
        /// Initializes a new instance of the EditActionStorylineSelectionSetParameter class
        /// </summary>
        public EditActionStorylineSelectionSetParameter(uint storylineStartIndex, uint storylineEndIndex, uint focusedIndex, SelectionType selectionType)
            : this(storylineStartIndex, focusedIndex, selectionType) // call same constructor as the above constructor - automatically allocates values to _storylineStartIndex, _focusedIndex and _selectionType
        {
            _storylineEndIndex = storylineEndIndex; // apply storylineEndIndex value
        }
    }
}
