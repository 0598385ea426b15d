namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Explicit values keep stored numbers stable.
    /// </summary>
    public enum TitleEditorType
    {
        Create = 0,
        Looks = 1,
        Motion = 2,
        Motion3D = 3,
        LagacyPresets = 4,
        // The editors of rolling/crawling titles and of overtime titles.
        RollCrawlEditor = 5,
        OvertimeTitleEditor = 6,
        // The editors that draw on the primary video surface instead of OpenGL.
        SafeTitleEditor = 7,
        TextEditor = 8,
        EmptyHWPlayer = 9,
    }
}
