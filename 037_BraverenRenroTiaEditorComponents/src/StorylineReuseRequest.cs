/*
 * Extends ReuseRequest with a storyline clip index and a gap flag. The base constructor stores the
 * track clip index and track search index as ClipIndex and SearchClipIndex.
 */
namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class StorylineReuseRequest : ReuseRequest, IStorylineReuseRequest
    {
        public uint StorylineClipIndex { get; private set; }

        public bool IsGap { get; private set; }

        public StorylineReuseRequest(uint trackClipIndex, uint trackSearchClipIndex, uint storylineClipIndex, bool isGap) : base(trackClipIndex, trackSearchClipIndex)
        {
            StorylineClipIndex = storylineClipIndex;
            IsGap = isGap;
        }

        public override string ToString()
        {
            // Repeats the base format and appends the two storyline fields, e.g. "Index: 3,
            // SearchIndex: 5, StorylineIndex: 2, IsGap: False".
            return string.Format("Index: {0}, SearchIndex: {1}, StorylineIndex: {2}, IsGap: {3}", ClipIndex, SearchClipIndex, StorylineClipIndex, IsGap);
        }
    }
}
