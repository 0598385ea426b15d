/*
 * Pairs a storyline index with a size; IStorylinePanel.FakeInsertions takes a sequence of these.
 */
namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    internal struct FakeInsertionInfo
    {
        public uint StorylineIndex;
        public double Size;
    }
}
