using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Holds everything needed to insert source material into the storyline at one index.
    /// </summary>
    public class EditActionStorylineSourceInsertParameter : EditActionParameterBase
    {
        private uint _insertStorylineIndex;
        private object _data;
        private bool _replace;
        private bool _forceScrubbing;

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
        public object Data
        {
            get { return _data; }
        }

        /// <summary>
        /// Gets a value indicating whether to replace clips already present at the insert index
        /// </summary>
        public bool Replace
        {
            get { return _replace; }
        }

        /// <summary>
        /// Gets a value indicating whether to force scrubbing move
        /// </summary>
        public bool ForceScrubbing
        {
            get { return _forceScrubbing; }
        }

        /// <summary>
        /// Replace controls whether clips already at the index are overwritten instead of shifted
        /// aside. ForceScrubbing is passed through unchanged for the action that consumes it.
        /// </summary>
        public EditActionStorylineSourceInsertParameter(uint insertStorylineIndex, object data, bool replace, bool forceScrubbing)
        {
            _insertStorylineIndex = insertStorylineIndex;
            _data = data;
            _replace = replace;
            _forceScrubbing = forceScrubbing;
        }
    }
}
