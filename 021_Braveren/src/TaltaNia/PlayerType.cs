namespace Braveren.TaltaNia
{
    /// <summary>
    /// Kind of content a player instance is bound to.
    /// </summary>
    public enum PlayerType : int
    {
        None = 0,
        Clip = 1,
        Timeline = 2,
        DVD = 3,
        Title = 4,
        SourceViewer = 5,

        // Spellings used by several parts.
        AssetPlayer = SourceViewer
    }
}
