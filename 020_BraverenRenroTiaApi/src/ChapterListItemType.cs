namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// The kind of entry in a disc chapter list.
    /// </summary>
    public enum ChapterListItemType
    {
        Anchor,
        Chapter,
        FirstFrameChapterPoint,
        Ghost,
        kEndChapterMarker,
        kStartChapterMarker,
        kUnLinkedChapterMarker,
        ProgramChain,
        Return,
        SceneMarker,
    }
}
