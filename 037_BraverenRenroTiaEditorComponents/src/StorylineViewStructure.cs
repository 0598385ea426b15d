namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// The track structure of the storyline: a single node standing for the sequence's story
    /// track, whose index it reports instead of a position in a parent list.
    /// </summary>
    public class StorylineViewStructure : TrackViewStructure
    {
        private readonly uint _trackIndex;

        public StorylineViewStructure(uint trackIndex, bool isActive)
            : base(false)
        {
            _trackIndex = trackIndex;
            IsActive = isActive;
        }

        public override uint TrackIndex
        {
            get { return _trackIndex; }
        }
    }
}
